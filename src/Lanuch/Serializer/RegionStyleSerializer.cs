/*
 * Maps a region ID to its style number by scanning the RegionStyle rows in order. It returns 0
 * when the rows are missing or the region is not listed.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class RegionStyleSerializer : Serializer
    {
        public const string FileName = "RegionStyle";

        [SerializeField]
        private RegionStyleInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// The style of the region, or 0.
        /// </summary>
        public int getRegionStyleId(int regionID)
        {
            if (mArrays == null)
            {
                return 0;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].RegionID == regionID)
                {
                    // Returns the Style field rather than the row. A listed region with Style 0
                    // therefore reads the same as a missing region.
                    return mArrays[i].Style;
                }
            }
            return 0;
        }
    }
}
