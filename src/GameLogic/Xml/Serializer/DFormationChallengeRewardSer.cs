/*
 * Keeps the FormationChallengeReward rows in an array filled row by row on export, and picks
 * rewards per difficulty. Beaten-army rewards (type 1) are chosen by a kill count, and the
 * clearance reward is type 2. GetMinConditionNum builds on GetConqueArmyInfo.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFormationChallengeRewardSer : XmlSerializer
    {
        [SerializeField]
        private DFormationChallengeRewardInfo[] mArrays;

        public string FileName
        {
            get
            {
                return GetXMLName("FormationChallengeReward");
            }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DFormationChallengeRewardInfo[iMaxRows];
            }
            mArrays[iRow] = new DFormationChallengeRewardInfo(table);
        }

        public override bool DataIsEmpty()
        {
            return mArrays == null;
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        /// <summary>
        /// Reward type of the rows paid for beaten armies; the clearance rows have type 2.
        /// </summary>
        private const int REWARD_CONQUE_ARMY = 1;
        private const int REWARD_CLEARANCE = 2;

        /// <summary>
        /// The next beaten-army reward of the difficulty, the first whose ConditionNum is above
        /// killCount; the last one once all are reached.
        /// </summary>
        public DFormationChallengeRewardInfo GetConqueArmyInfo(int difficultID, int killCount)
        {
            if (mArrays == null)
            {
                return null;
            }
            DFormationChallengeRewardInfo last = null;
            for (int i = 0; i < mArrays.Length; i++)
            {
                DFormationChallengeRewardInfo info = mArrays[i];
                if (info == null || info.DifficultID != difficultID || info.RewardType != REWARD_CONQUE_ARMY)
                {
                    continue;
                }
                // Rows are tried in table order, and the first whose threshold is above killCount
                // wins. For example, with type 1 rows at 5, 10 and 20, a killCount of 7 returns
                // the 10 row, and 25 returns the 20 row as the last one seen.
                if (killCount < info.ConditionNum)
                {
                    return info;
                }
                last = info;
            }
            return last;
        }

        /// <summary>
        /// The beaten armies counted toward the next reward: killCount, capped at its condition.
        /// </summary>
        public int GetMinConditionNum(int difficultID, int killCount)
        {
            DFormationChallengeRewardInfo info = GetConqueArmyInfo(difficultID, killCount);
            if (info == null)
            {
                // With no matching reward, the count is returned unchanged.
                return killCount;
            }
            // Continuing the example: 7 against the 10 row gives 7, and 25 against the 20 row
            // gives 20.
            return System.Math.Min(killCount, info.ConditionNum);
        }

        public DFormationChallengeRewardInfo GetClearanceReward(int difficultID)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Only the first type 2 row for the difficulty is returned; the result is null
                // when there is none.
                if (mArrays[i] != null && mArrays[i].DifficultID == difficultID && mArrays[i].RewardType == REWARD_CLEARANCE)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
