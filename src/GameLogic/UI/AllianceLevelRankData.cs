/*
 * Keeps a paged view of the alliance level ranking. Init resets the totalItem cursor to 1 and
 * starts requests. QueryData asks the global ranking for the page at the cursor and records it in
 * pages. OnRankReceive keeps only this record's successful replies and passes them to
 * OnResolveRankData, which builds AllianceRankInfo_Level rows for the callback and moves the
 * cursor past them.
 */
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Core.Timer;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Rank;

namespace Civilization.GameLogic.UI
{
	public class AllianceLevelRankData : RankData
	{		
		public AllianceLevelRankData(OnReciveRankInfo recivefunc,int QUERY_AMOUNT = 10)
		:base("guild_level_rank_list", recivefunc, QUERY_AMOUNT)
		{
        	// The matching Remove is in Destroy; the handler stays subscribed until Destroy runs.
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
		        // The request offset is zero-based (totalItem - 1) while pages is keyed by the
		        // one-based cursor. A page is marked only when the call returns true, so a failed
		        // request is sent again by a later QueryData.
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
				AllianceRankInfoBase tmpRankInfo;
				List<object> rank_list = new List<object>();
				string value = string.Empty;
				//解析数据
				for (int i = 0; i < length; i++)
				{
					tmpRankInfo = new AllianceRankInfo_Level();
					tmpRankInfo.nRankID = start++;
					// Each row takes three slots: one skipped, the value string, then one skipped.
					// With a row count of 2 at index 6, the strings are read from indices 8 and
					// 11.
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
				if (this.m_onReciveRankInfo != null)
				{
					m_onReciveRankInfo(rank_list);
				}
			}
		}
	}
}
