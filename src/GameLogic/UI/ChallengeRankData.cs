/*
 * Builds a paged challenge-trophy leaderboard on top of RankData. Init resets the next rank to 1.
 * QueryData asks the global rank service for the page that starts at totalItem, and OnRankReceive
 * picks matching replies off the OnReceiveRankChange event. OnResolveRankData unpacks each reply
 * into ChallengeRankInfo objects, whose pipe-separated strings info parses, and hands the list to
 * the receive callback. totalItem is shared state: it is the rank where the next page starts, it
 * grows once per parsed entry, and it keys the pages dictionary that stops a page from being
 * requested twice.
 */
using System;
using System.Collections.Generic;
using Civilization.Core;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Rank;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 挑战奖杯排行榜数据
    /// </summary>
    public class ChallengeRankData : RankData
    {
        /// <summary>
        /// 挑战奖杯排行榜数据构造函数
        /// </summary>
        /// <param name="name"></param>
        /// <param name="recivefunc"></param>
        /// <param name="QUERY_AMOUNT"></param>
        public ChallengeRankData(string name, OnReciveRankInfo recivefunc, int QUERY_AMOUNT = 10)
            : base(name, recivefunc, QUERY_AMOUNT)
        {
            // Subscribed per instance and removed only in Destroy, so every constructed instance
            // must be destroyed or its handler stays registered.
            API.Event.Add(EventDefine.OnReceiveRankChange, OnRankReceive);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init()
        {
            base.Init();
            // Ranks are 1-based, but QueryData passes totalItem - 1 as the offset, so rank 1 is
            // requested at offset 0.
            totalItem = 1;
            CheckRequest(totalItem, 3);
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            API.Event.Remove(EventDefine.OnReceiveRankChange, OnRankReceive);
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        protected override void QueryData()
        {
            // pages is keyed by the first rank of each requested page, so repeated calls for the
            // same start send nothing.
            if (!pages.ContainsKey(totalItem))
            {
                // The page is marked only when the call returns true, so a later QueryData can
                // retry a request that failed.
                if (API.Rank.GetGlobalRank(RECORDNAME, totalItem - 1, PAGE_COUNT))
                {
                    pages[totalItem] = true;
                }
            }
        }

        /// <summary>
        /// 接收排行榜
        /// </summary>
        /// <param name="oEvent"></param>
        private void OnRankReceive(ObjectEvent oEvent)
        {
            if (oEvent == null)
                return;
            VarStore data = oEvent.data;
            if (data == null) return;
            //param0类型 1--玩家个人数据 2--本城 3--本盟 4--本城 5--点击查看数据
            int nDataType = data.GetInt(1);
            string datatype = data.GetString(2);
            // At least 7 values are needed: indexes 1 and 2 are checked here, 3 to 5 hold first
            // item, last item and result flag, and 6 holds the entry count.
            if (datatype.Equals(RECORDNAME) && data.GetCount() >= 7 && nDataType == 5)
            {
                int pos = 3;
                int nFirstItem = data.GetInt(pos++);
                int nLastItem = data.GetInt(pos++);
                int ret = data.GetInt(pos++);
                // Any result other than 1 drops the reply without calling the callback.
                if (ret == 1)
                {
                    // pos is 6 here, the index of the entry count.
                    OnResolveRankData(data, nFirstItem, nLastItem, pos++);
                }
            }
        }

        private void OnResolveRankData(VarStore data, int start, int end, int p)
        {
            // Replies whose first rank was never requested by this instance are ignored.
            if (pages.ContainsKey(start) && pages[start])
            {
                int len = data.GetInt(p++);
                ChallengeRankInfo rank;
                List<object> dataList = new List<object>();
                string tempInfo = string.Empty;
                // Each entry spans three slots, and only the middle one, the info string, is read.
                // With the count at 6 and len 2, the strings are read at 8 and 11.
                for (int i = 0; i < len; i++)
                {
                    rank = new ChallengeRankInfo();
                    // Ranks are numbered in sequence from the page start, so an entry with an
                    // empty string still uses up a rank number but is left out of the list.
                    rank.nRankID = start++;
                    ++p;
                    tempInfo = data.GetString(p++);
                    if (!string.IsNullOrEmpty(tempInfo))
                    {
                        rank.info(tempInfo);
                        dataList.Add(rank);
                    }
                    ++p;
                    // Empty entries count here too. After a first page of 10 entries totalItem is
                    // 11, so the next QueryData asks for offset 10.
                    ++totalItem;
                }
                // The callback is invoked even when dataList is empty.
                if (m_onReciveRankInfo != null)
                    m_onReciveRankInfo(dataList);
            }
        }
    }

    public class ChallengeRankInfo
    {
        public ChallengeRankInfo() { }

        /// <summary>
        /// Sets the display fields directly; nRankID keeps its default of 0.
        /// </summary>
        public ChallengeRankInfo(int nobility, int level, int count, string alliance, int gridAmount, string name)
        {
            this.nNobility = nobility;
            this.nLevel = level;
            this.nCount = count;
            this.strAlliance = alliance;
            this.strName = name;
        }

        public int nRankID { get; set; }//排名

        /// <summary>
        /// 名字
        /// </summary>
        public string strName { get; protected set; }
        /// <summary>
        /// 联盟
        /// </summary>
        public string strAlliance { get; protected set; }

        /// <summary>
        /// 爵位
        /// </summary>
        public int nNobility { get; protected set; }

        /// <summary>
        /// 等级
        /// </summary>
        public int nLevel { get; protected set; }

        /// <summary>
        /// 奖杯数
        /// </summary>
        public int nCount { get; protected set; }

        /// <summary>
        /// Parses "trophies|level|nobility|alliance|name" by position. Non-numeric numbers become
        /// 0, and missing trailing fields keep their earlier values. Empty entries are removed
        /// before indexing, so "120|35|4||A" puts A into strAlliance and leaves strName unchanged.
        /// </summary>
        public void info(string value)
        {
            string[] strIDs = API.StringHelper.Split(value, '|', StringSplitOptions.RemoveEmptyEntries);
            int count = strIDs.Length;
            if (count >= 1)
                nCount = API.StringHelper.IntParse(strIDs[0],0);
            if (count >= 2)
                nLevel = API.StringHelper.IntParse(strIDs[1], 0);
            if (count >= 3)
                nNobility = API.StringHelper.IntParse(strIDs[2], 0);
            if (count >= 4)
                strAlliance = strIDs[3];
            if (count >= 5)
                strName = strIDs[4];
        }

    }
}
