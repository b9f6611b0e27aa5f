/*
 * Holds skill upgrade cost rows and finds, by linear scan, the row for a skill level or that row's
 * ConsumeNum.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 英雄技能升级消耗
    /// </summary>
    public class HeroSkillUpgradeSerializer : Serializer
    {
        public const string FileName = "HeroSkillUpgrade";

        [SerializeField]
        private HeroSkillUpgradeInfo[] mArrays;

        public int MaxLevel
        {
            get
            {
                // MaxLevel is the row count, not the largest Level value; it equals the top level
                // when the rows hold levels 1 to N once each.
                if (mArrays != null)
                {
                    return mArrays.Length;
                }
                return 0;
            }
        }
        /// <summary>
        /// 根据技能等级拿取相应升级需要升级卡数量
        /// </summary>
        /// <param name="level">技能等级</param>
        public int GetHeroSkillUpCount(int level)
        {
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (level == mArrays[i].Level)
                {
                    return mArrays[i].ConsumeNum;
                }
            }
            // A level with no row costs 0 cards here, while GetHeroSkillUp returns null for the
            // same level.
            return 0;
        }
        /// <summary>
        /// 根据技能等级拿取相应升级需要升级卡
        /// </summary>
        /// <param name="level">技能等级</param>
        public HeroSkillUpgradeInfo GetHeroSkillUp(int level)
        {
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (level == mArrays[i].Level)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
