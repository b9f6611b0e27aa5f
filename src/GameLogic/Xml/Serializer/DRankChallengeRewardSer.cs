/*
 * Loads the RankChallengeReward table into two containers: an array in row order, and a dictionary
 * that groups the same rows by DifficultID in load order. The array backs the plain GetBy lookups.
 * GetData, GetNextData and GetRankData read the dictionary lists and depend on their order.
 * GetData returns the last qualifying row and GetNextData the first one past the count, so they
 * mean "highest reached" and "next threshold" only when each difficulty's rows run in ascending
 * ConditionNum. DataIsEmpty needs both containers, and Destroy clears every list before dropping
 * the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DRankChallengeRewardSer : XmlSerializer
    {
        [SerializeField]
        DRankChallengeRewardInfo[] mArrays;

        /// <summary>
        /// Filled only in OnLogicExportXml, alongside mArrays; each list keeps its rows in the
        /// order they were loaded.
        /// </summary>
        [SerializeField]
        Dictionary<int, List<DRankChallengeRewardInfo>> mDic;

        public string FileName
        {
            get 
            { 
                return GetXMLName("RankChallengeReward"); 
            }
        }

        /// <summary>
        /// Each row is stored twice: in its array slot and appended to its difficulty's list.
        /// </summary>
        public override void OnLogicExportXml( int iMaxRows, int iRow, Lanuch.XML.XMLNode table )
        {
        	if( mArrays == null )
        	{
                mArrays = new DRankChallengeRewardInfo[iMaxRows];
        	}

            var item = new DRankChallengeRewardInfo(table);
        	mArrays[iRow] = item;

            if (mDic == null)
                mDic = new Dictionary<int, List<DRankChallengeRewardInfo>>();

            // Creates the difficulty's list the first time that DifficultID appears, so later rows
            // with the same ID append instead of failing on Add.
            if (!mDic.ContainsKey(item.DifficultID))
            {
                mDic.Add(item.DifficultID, new List<DRankChallengeRewardInfo>());
            }
            mDic[item.DifficultID].Add(item);
        }

        public override bool DataIsEmpty()
        {
            // Reports empty if either container is missing.
            return mArrays == null || mDic == null;
        }

        public override void Destroy()
        {
            mArrays = null;
            if (mDic != null)
            {
                // Empties each list before clearing the dictionary, so a caller still holding a
                // list from GetByDifficultID is unaffected, since that method builds its own list.
                foreach (var val in mDic)
                    val.Value.Clear();

                mDic.Clear();
                mDic = null;
            }

            base.Destroy();
        }

        //获取当前难度下已达成条件的奖励信息
        public DRankChallengeRewardInfo GetData(int difficultid, int conditionNum, int rewardType)
        {
            // Scans the difficulty's list from the end and returns the last row of rewardType
            // whose ConditionNum is at most conditionNum. With thresholds 5, 10 and 20 and
            // conditionNum 12, it returns the 10 row; below 5 it returns null.
            if (mDic == null || !mDic.ContainsKey(difficultid))
                return null;
            var rewards = mDic[difficultid];
            for (int a = rewards.Count - 1; a >= 0; a--)
            {
                if (rewards[a].RewardType == rewardType && rewards[a].ConditionNum <= conditionNum)
                    return rewards[a];
            }
            return null;
        }

        //获取当前难度下一条件奖励信息
        public DRankChallengeRewardInfo GetNextData(int difficultid, int conditionNum, int rewardType)
        {
            // Scans forward for the first row of rewardType whose ConditionNum is greater than
            // conditionNum. With thresholds 5, 10 and 20 and conditionNum 12, it returns the 20
            // row; from 20 upward it returns null.
            if (mDic == null || !mDic.ContainsKey(difficultid))
                return null;
            var rewards = mDic[difficultid];
            for (int a = 0; a < rewards.Count; a++)
            {
                if (rewards[a].RewardType == rewardType && conditionNum < rewards[a].ConditionNum)
                    return rewards[a];
            }
            return null;
        }

        //获取排名奖励信息（排名以及击破军队数）
        public DRankChallengeRewardInfo GetRankData(int rank, int conqueArmy)
        {
            // Rank rewards are always read from difficulty 0 with reward type 1, whatever the
            // caller's difficulty.
            int difficultID = 0;
            int rewardtype = 1;//排名奖励
            if (mDic == null || !mDic.ContainsKey(difficultID))
                return null;
            var rewards = mDic[difficultID];
            for (int a = 0; a < rewards.Count; a++)
            {
                if (rewards[a].RewardType == rewardtype)
                {
                    //100名以外
                    if (rank > 100)
                    {
                        //击破军队数不足10
                        if (conqueArmy < 10)
                        {
                            // Outside the top 100 with fewer than 10 armies broken, the match is
                            // the row whose ConditionNum is 0.
                            if (rewards[a].ConditionNum == 0)
                                return rewards[a];
                        }
                        else
                        {
                            // Outside the top 100 with 10 or more armies broken, the match is the
                            // row whose ConditionNum is -10; here 0 and -10 serve as markers, not
                            // rank limits.
                            if (rewards[a].ConditionNum == -10)
                                return rewards[a];
                        }
                    }
                    else
                    {
                        // Inside the top 100, the first row whose ConditionNum is at least the
                        // rank wins. With limits 1, 3, 10 and 100, rank 5 gets the 10 row, which
                        // relies on ascending order in the table.
                        if (rank <= rewards[a].ConditionNum)
                            return rewards[a];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a new list of every row with this DifficultID from the array. It returns null
        /// before loading, and an empty list for a difficulty with no rows.
        /// </summary>
        public List<DRankChallengeRewardInfo> GetByDifficultID(int diff)
        {
            if(mArrays == null)
            {
                return null ;
            }

            List<DRankChallengeRewardInfo> arr = new List<DRankChallengeRewardInfo>();
            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].DifficultID == diff )
                {
                    arr.Add(mArrays[i]);
                }
            }
            return arr;
        }

        /// <summary>
        /// Returns the first row with this ConditionNum in load order, whatever its difficulty or
        /// reward type.
        /// </summary>
        public DRankChallengeRewardInfo GetByConditionNum(int conditionnum)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].ConditionNum == conditionnum )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DRankChallengeRewardInfo GetByRewardType(int rewardtype)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].RewardType == rewardtype )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DRankChallengeRewardInfo GetByRewardID(int rewardid)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].RewardID == rewardid )
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
