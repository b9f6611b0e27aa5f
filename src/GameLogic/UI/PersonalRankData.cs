/*
 * Fetches a personal ranking record page by page and turns each row into a PersonalRankInfo
 * subclass chosen by the record name. Init resets the totalItem cursor to 1 and starts requests.
 * QueryData asks the global ranking for the page at the cursor and records it in pages.
 * OnRankReceive passes only this record's successful rank-count replies to OnResolveRankData,
 * which advances the cursor and hands the parsed list to the callback.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Rank;

namespace Civilization.GameLogic.UI
{
    public class PersonalRankData : RankData
    {
        public PersonalRankData(string name, OnReciveRankInfo recivefunc,int QUERY_AMOUNT = 10)
        :base(name, recivefunc,QUERY_AMOUNT)
        {
        	API.Event.Add(Launch.Event.EventDefine.OnReceiveRankChange,new GameLogic.Delegate.OnEventDelegate(OnRankReceive));
        }
        
        public override void Init()
        {
	        base.Init();
	        this.totalItem = 1;
	        CheckRequest(this.totalItem, 3);
        }

        public override void Destroy()
        {
            base.Destroy();
            API.Event.Remove(Launch.Event.EventDefine.OnReceiveRankChange, new GameLogic.Delegate.OnEventDelegate(OnRankReceive));
        }
        protected override void QueryData()
        {
	        // Because && short-circuits, the request is sent only when the page is not yet in
	        // pages, and the page is marked only if the call returns true.
	        if (!this.pages.ContainsKey(this.totalItem) 
              && API.Rank.GetGlobalRank( RECORDNAME, totalItem - 1, PAGE_COUNT))
	        {
		        this.pages[this.totalItem] = true;
	        }
        }


		void OnRankReceive(ObjectEvent oEvent)
		{
			if (oEvent != null)
			{
				VarStore data = oEvent.data;
				if (data != null)
				{
					int rankType = data.GetInt(1);
					string keyname = data.GetString(2);
					// The rank-change event is shared by every ranking list, so each instance
					// checks the record name before reading the payload.
					if (keyname.Equals(this.RECORDNAME) && data.GetCount() >= 7 && rankType == (int)Launch.Rank.WrankType.RankCount)
					{
						int p = 3;
						int rankstart = data.GetInt(p++);
						int rankend = data.GetInt(p++);
						int code = data.GetInt(p++); 
						if (code == 1)
						{
							OnResolveRankData(data, rankstart, rankend, p++);
						}
					}
				}
			}
		}
		
		void OnResolveRankData(VarStore data, int start, int end, int p)
		{
			if (this.pages.ContainsKey(start) && this.pages[start])
			{
				//获得数据集长度
				int length = data.GetInt(p++);
				PersonalRankInfoBase tmpRankInfo;
				List<object> rank_list = new List<object>();
				string value = string.Empty;
				//解析数据
				for (int i = 0; i < length; i++)
				{
					switch (this.RECORDNAME)
					{
						case "per_exploit_rank_list":
							tmpRankInfo = new PersonalRankInfo_Exploit();
							break;
						case "level_rank_list":
							tmpRankInfo = new PersonalRankInfo_Level();
							break;
						case "cur_atk_value_list":
							tmpRankInfo = new PersonalRankInfo_ConquerScore();
							break;						
						case "grid_amount_rank_list":
							tmpRankInfo = new PersonalRankInfo_GridAmount();
							break;
						case "person_wealth_list":
							tmpRankInfo = new PersonalRankInfo_Treasure();
							break;
						case "tre_unitescore_list":
							tmpRankInfo = new PersonalRankInfo_UniteScore();
							break;
						// Any other record name is parsed with the Nobility layout.
						default:
							tmpRankInfo = new PersonalRankInfo_Nobility();
							break;
					}
					// start++ gives consecutive IDs from the reply's start value, one per row,
					// whether or not the row's value is empty.
					tmpRankInfo.nRankID = start++;
					p++;
					value = data.GetString(p++);
					if (!string.IsNullOrEmpty(value))
					{
						tmpRankInfo.info(value);
						rank_list.Add(tmpRankInfo);
					}
					p++;

					// totalItem moves past every row received, so the next QueryData targets the
					// following page. A reply with zero rows leaves it unchanged, and QueryData
					// then finds that page already in pages and sends nothing.
					totalItem++;
				}
				if (this.m_onReciveRankInfo != null)
				{
					m_onReciveRankInfo(rank_list);
				}
			}
		}
    }
    
        
    
}
