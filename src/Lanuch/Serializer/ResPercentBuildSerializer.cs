/*
 * Maps a resource type to a building id by scanning the ResPercentBuild rows. The first matching
 * row decides, and 0 stands for no row or no data.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class ResPercentBuildSerializer : Serializer
    {
        public const string FileName = "ResPercentBuild";

        [SerializeField]
        private ResPercentBuildInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// The building that adds to the resource type, or 0.
        /// </summary>
        public int GetFuncBuildType(int resType)
        {
            if (mArrays == null)
            {
                return 0;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ResType == resType)
                {
                    // Only the first row for a resource type counts, and its BuildID is returned.
                    // A stored BuildID of 0 looks the same as no match.
                    return mArrays[i].BuildID;
                }
            }
            return 0;
        }
    }
}
