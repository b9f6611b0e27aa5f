/*
 * Holds hero stage rows and finds the row for a config ID and target stage by linear scan.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class HeroStageSerializer : Serializer
    {
        public const string FileName = "HeroStage";

        [SerializeField]
        private HeroStageInfo[] mArrays = null;

        /// <summary>
        /// 根据传入的卡牌星级得到升阶的配置表
        /// </summary>
        public HeroStageInfo GetHeroStageInfo(string configID, int nStage)
        {
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Both TargetStage and ConfigID must match; the first such row wins, else null.
                if (mArrays[i].TargetStage == nStage && mArrays[i].ConfigID.Equals(configID))
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
