/*
 * Holds tactical point rows and finds one by PointID with a linear scan.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 战术点挂点数值表
    /// </summary>
    public class HeroPointSerializer : Serializer
    {
        public const string FileName = "HeroPoint";

        [SerializeField]
        private HeroPointInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public HeroPointInfo Get(int pointID)
        {
            // A null array, as after Destroy, yields null without scanning; otherwise the first
            // matching row or null is returned.
            if (mArrays == null)
                return null;
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].PointID == pointID)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
