/*
 * Holds the loaded PercentBuild table and looks up a building's percent at a given level.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class PercentBuildSerializer : Serializer
    {
        public const string FileName = "PercentBuild";

        [SerializeField]
        private PercentBuildInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// The percent of the building at the level, or 0.
        /// </summary>
        public int GetPercent(int buildID, int level)
        {
            // Returns 0 before loading or after Destroy, the same value as a missing row.
            if (mArrays == null)
            {
                return 0;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Both the building ID and the level must match. For example, buildID 3 at level 2
                // returns that row's Percent, while level 4 with no row returns 0. A row whose
                // Percent is 0 cannot be told apart from no row.
                if (mArrays[i] != null && mArrays[i].PercentBuildID == buildID && mArrays[i].BuildLevel == level)
                {
                    return mArrays[i].Percent;
                }
            }
            return 0;
        }
    }
}
