/*
 * Holds soldier camp level rows and finds one by CampLevel.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 士兵阵营等级信息的序列化实体类
    /// </summary>
    public class HeroTrainingSerializer : Serializer
    {
        public const string FileName = "HeroTraining";

        [SerializeField]
        private HeroTrainingInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// 根据士兵阵营等级 获得 士兵阵营等级详细信息
        /// </summary>
        public HeroTrainingInfo GetHeroTrainingInfo(int level)
        {
            HeroTrainingInfo info = null;

            if (mArrays != null)
            {
                HeroTrainingInfo i = null;
                for (int j = 0; j < mArrays.Length; j++)
                {
                    i = mArrays[j];
                    // The loop does not stop at a match, so when CampLevel values repeat the last
                    // matching row is returned. Null rows are skipped, and a null array gives
                    // null.
                    if (i != null && i.CampLevel == level)
                    {
                        info = i;
                    }

                }
            }
            return info;
        }
    }
}
