/*
 * Holds hero level rows, using each row's ID as its level, and answers level lookups and
 * experience sums by scanning the array in its stored order.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 卡牌经验等级表
    /// </summary>
    public class HeroLevelSerializer : Serializer
    {
        public const string FileName = "HeroLevel";

        [SerializeField]
        private HeroLevelInfo[] mArrays = null;


        public HeroLevelInfo GetHeroLevelInfo(int level)
        {
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].ID == level)
                {
                    return mArrays[i];
                }
            }
            // Reached only when no row's ID equals the level; it logs an error and returns null.
            Civilization.Launch.Helpers.LogHelper.LogError("CardExpSerializer::GetCardexpInfo mArrays is null");
            return null;
        }
        /// <summary>
        /// 获取升到等级所需经验
        /// </summary>
        public long GetHeroLeveUP(int level, int curLevel)
        {
            long nLevelUPExp = 0;
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Sums Exp over rows with curLevel <= ID <= level, both ends included; e.g.
                // curLevel 3 and level 5 add the Exp of rows 3, 4 and 5.
                if (mArrays[i].ID <= level && mArrays[i].ID >= curLevel)
                {
                    nLevelUPExp += mArrays[i].Exp;
                }
            }
            return nLevelUPExp;

        }
        public HeroLevelInfo GetLevelByExp(long nExp, int level)
        {
            long nLevelUPExp = 0; //总升级额需要的经验值
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].ID >= level)
                {
                    nLevelUPExp += mArrays[i].Exp;
                }
                // Returns the first row at or above level where the running total reaches nExp;
                // e.g. from level 2, with Exp 100, 150 and 200 for rows 2, 3 and 4 and nExp 220,
                // the totals 100 and 250 stop at row 3.
                if (mArrays[i].ID >= level && nLevelUPExp >= nExp)
                {
                    return mArrays[i];
                }

            }
            // If the running total never reaches nExp, the last row in the array is returned.
            return mArrays[mArrays.Length - 1];
        }
        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }
    }
}
