/*
 * Same paged request and event flow as the alliance level ranking, but for any alliance ranking
 * record whose name is passed in. The record name also selects which AllianceRankInfo subclass
 * parses each row, since each subclass reads the pipe-separated fields in its own order. Replies
 * for other records or other rank types are ignored, and so are replies with a code other than 1
 * or with a start that QueryData never recorded.
 */
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Core.Timer;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Rank;

namespace Civilization.GameLogic.UI
{
	public class AllianceRankData : RankData
	{
		public AllianceRankData(string name, OnReciveRankInfo recivefunc,int QUERY_AMOUNT = 10)
		:base(name, recivefunc, QUERY_AMOUNT)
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
	        if (!this.pages.ContainsKey(this.totalItem))
	        {
		        if (API.Rank.GetGlobalRank(RECORDNAME, totalItem - 1, PAGE_COUNT))
		        {
                    pages[totalItem] = true;
		        }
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
					// The count check guarantees indices 0 to 6 exist: type at 1, record name at
					// 2, start at 3, end at 4, result code at 5 and row count at 6.
					if (keyname.Equals(this.RECORDNAME) && data.GetCount() >= 7 && rankType == (int)Launch.Rank.WrankType.RankCount)
					{
						int p = 3;
						int rankstart = data.GetInt(p++);
						int rankend = data.GetInt(p++);
						int code = data.GetInt(p++); 
						if (code == 1)
						{
							// p++ passes 6, the row-count slot; the incremented p is not read
							// afterwards.
							OnResolveRankData(data, rankstart, rankend, p++);
						}
					}
				}
			}
		}
		
		void OnResolveRankData(VarStore data, int start, int end, int p)
		{
			// Only a start equal to a cursor value that QueryData stored in pages is accepted; the
			// request itself sent that value minus one.
			if (this.pages.ContainsKey(start) && this.pages[start])
			{
				//获得数据集长度
				int length = data.GetInt(p++);
				AllianceRankInfoBase tmpRankInfo;
				List<object> rank_list = new List<object>();
				string value = string.Empty;
				//解析数据
				for (int i = 0; i < length; i++)
				{
					switch (this.RECORDNAME)
					{
						case "union_rank_list":
							tmpRankInfo = new AllianceRankInfo_Union();
							break;

						case "famouscity_rank_list":
							tmpRankInfo = new AllianceRankInfo_City();
							break;

						case "exploit_rank_list":
							tmpRankInfo = new AllianceRankInfo_Exploit();
							break;

						case "tre_score_rank_list":							
                            tmpRankInfo = new AllianceRankInfo_UniteScore();
							break;

                        // Record names not listed above are parsed with the Union layout.
                        default:
                            tmpRankInfo = new AllianceRankInfo_Union();
                            break;
					}
					// Rank IDs and totalItem advance even for rows with an empty value, which are
					// left out of rank_list. This keeps IDs tied to row positions: a page starting
					// at 11 whose second row is empty yields IDs 11 and 13.
					tmpRankInfo.nRankID = start++;
					p++;
					value = data.GetString(p++);
					if (!string.IsNullOrEmpty(value))
					{
						tmpRankInfo.info(value);
						rank_list.Add(tmpRankInfo);
					}
					p++;

					totalItem++;
				}
				// The callback receives only this page's rows, which may be an empty list.
				if (this.m_onReciveRankInfo != null)
				{
					m_onReciveRankInfo(rank_list);
				}
			}
		}
	}
}
