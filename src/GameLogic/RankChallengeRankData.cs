/*
 * Fetches a challenge leaderboard in pages and turns server replies into rank entries for
 * registered callbacks. QueryData asks for a page starting at totalItem and marks it in pages.
 * Replies arrive through the OnReceiveRankChange event, which the constructor subscribes to and
 * Destroy removes, and OnRankReceive reads each reply by slot position. Range replies are parsed
 * only for a start already marked in pages; each entry's packed text is split by SetInfo, and the
 * resulting list goes to the callback registered for that request type.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.Core.Var;

namespace Civilization.GameLogic
{
    public class RankChaRankData : Rank.RankData
    {
        public const string RANKCHALLENGE_NAME                  = "rank_challenge_list";                           //排行榜赛通
        public RankChaRankData(string name, Dictionary<Rank.GlobalRankREQ, Rank.RankData.OnReciveRankInfo> recivefuncDic, int QUERY_AMOUNT = 10) : base(name, recivefuncDic, QUERY_AMOUNT)
        {
			API.Event.Add(EventDefine.OnReceiveRankChange, OnRankReceive);
        }
        public override void Init()
        {
            base.Init();

            // Paging is 1-based here: totalItem is the rank of the next entry to fetch, so the
            // first request asks for offset 0.
            totalItem = 1;

            CheckRequest(totalItem, 3);
        }
        public override void Destroy()
        {
            base.Destroy();
            API.Event.Remove(EventDefine.OnReceiveRankChange, OnRankReceive);
        }

        protected override void QueryData()
        {
            // Each page is keyed by its first rank and requested once. The key is stored only when
            // the request call returns true, so a failed call can be retried on the next query.
            if (!pages.ContainsKey(totalItem) && API.Rank.GetGlobalRank(RECORDNAME, totalItem - 1, PAGE_COUNT) == true)
            {
                pages[totalItem] = true;
            }
        }
        void OnRankReceive(ObjectEvent oEvent)
        {
            if (oEvent == null)
                return;

            VarStore data = oEvent.data;
            if (data == null)
                return;
            // Fields are read by position from slot 1: request type, list name, then type-specific
            // values. Replies for another list name are ignored.
            int index = 1;
            Rank.GlobalRankREQ type = (Rank.GlobalRankREQ)data.GetInt(index++);
            string name = data.GetString(index++);
            if (name.Equals(RECORDNAME) && data.GetCount() >= 3)
            {
                if (type == Rank.GlobalRankREQ.REQ_GET_SCORE)
                {
                    // One slot before the version is skipped. A version-1 score reply is read but
                    // produces no result.
                    index++;
                    int version = data.GetInt(index++);
                    if (version == 1)
                    {

                    }
                }
                else if (type == Rank.GlobalRankREQ.REQ_GET_RANK)
                {
                    index++;
                    int version = data.GetInt(index++);
                    if (version == 1)
                    {
						// A single-rank reply carries the rank and one packed info string,
						// delivered as a one-item list.
						RankChallengeInfo_Rank baseData = new RankChallengeInfo_Rank();
                        baseData.nRankID = data.GetInt(index++);
                        baseData.SetInfo(data.GetString(index++));
                        List<object> list = new List<object>();
                        list.Add(baseData);

                        if (m_onReciveRankInfoDic != null && m_onReciveRankInfoDic.ContainsKey(type) && m_onReciveRankInfoDic[type] != null)
                        {
                            m_onReciveRankInfoDic[type](list);
                        }

                    }
                }
                else if (type == Rank.GlobalRankREQ.REQ_GET_RANGE)
                {
                    int start = data.GetInt(index++);
                    int end = data.GetInt(index++);
                    int version = data.GetInt(index++);
                    if (version == 1)
                    {
                        // index++ passes the slot right after the version, which holds the entry
                        // count.
                        OnResolveRankData(type, data, start, end, index++);
                    }
                }
            }
        }

        void OnResolveRankData(Rank.GlobalRankREQ type, VarStore data, int start, int end, int p)
        {
            // Only pages this instance marked in QueryData are processed, so a reply whose start
            // was never requested is dropped.
            if (pages.ContainsKey(start) && pages[start] == true)
            {
                int count = data.GetInt(p++);
                List<object> list = new List<object>();
                string baseData = string.Empty;
                RankChallengeInfoBase item = null;
                for (int i = 0; i < count; i++)
                {
                    // Only RANKCHALLENGE_NAME produces an item. For any other record name, item
                    // stays null and no entry slots are read.
                    switch (RECORDNAME)
                    {
                        case RANKCHALLENGE_NAME:
                            item = new RankChallengeInfo_Rank();
                            break;
                        default:
                            break;
                    }
                    if (item != null)
                    {
                        // Each entry takes three slots, with the info string in the middle. Ranks
                        // are numbered from start, so start 1 with count 10 gives ranks 1 to 10.
                        item.nRankID = start++;
                        p++;
                        baseData = data.GetString(p++);
                        // An entry with an empty info string is left out, but its rank number is
                        // still used up.
                        if (!string.IsNullOrEmpty(baseData))
                        {
                            item.SetInfo(baseData);
                            list.Add(item);
                        }
                        p++;
                    }

                    // totalItem advances once per entry, including skipped ones. In the example
                    // above it becomes 11, so the next query asks for offset 10.
                    totalItem++;
                }
                // The callback fires even when the list is empty.
                if (m_onReciveRankInfoDic != null && m_onReciveRankInfoDic.ContainsKey(type) && m_onReciveRankInfoDic[type] != null)
                {
                    m_onReciveRankInfoDic[type](list);
                }
            }
        }

    }

    /// <summary>
    /// Holds one leaderboard row. The base SetInfo does nothing, so subclasses decide how the
    /// packed string maps to fields.
    /// </summary>
    public class RankChallengeInfoBase
    {
        public RankChallengeInfoBase()
        {

        }
        public RankChallengeInfoBase(int rankChallengeVecNum, int level, string name)
        {
            RankChallengeVecNum = rankChallengeVecNum;
            nLevel = level;
            Name = name;
        }
        public int nRankID { get; set; }
        public int RankChallengeVecNum { get; protected set; }
        public int nLevel { get; protected set; }
        public string Name { get; protected set; }
        public int HeadIcon { get; protected set; }
        public int HeadFrame { get; protected set; }
        public virtual void SetInfo(string value)
        {
        }
    }

    public class RankChallengeInfo_Rank : RankChallengeInfoBase
    {
        public RankChallengeInfo_Rank()
        {
        }
        /// <summary>
        /// Fields are taken by position from the '|'-separated text: vec num, level, name, head
        /// icon, head frame. Fields missing at the end keep their current values.
        /// </summary>
        public override void SetInfo(string value)
        {
            string[] keyArrary = API.StringHelper.Split(value, '|', System.StringSplitOptions.RemoveEmptyEntries);
            int count = keyArrary.Length;
            if (count >= 1)
                RankChallengeVecNum = API.StringHelper.IntParse(keyArrary[0], 0);
            if (count >= 2)
                nLevel = API.StringHelper.IntParse(keyArrary[1], 0);
            if (count >= 3)
                Name = keyArrary[2];
            if (count >= 4)
                HeadIcon = API.StringHelper.IntParse(keyArrary[3], 0);
            if (count >= 5)
                HeadFrame = API.StringHelper.IntParse(keyArrary[4], 0);

        }
    }

}
