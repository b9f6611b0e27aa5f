/*
 * Holds the build detail tile table as a serialized array and finds one row by ID. Destroy clears
 * the array first and then calls the base Destroy.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class BuildDetailTileSerializer : Serializer
    {
        public const string FileName = "BuildDetailTile";

        [SerializeField]
        private BuildDetailTileInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        /// <summary>
        /// Scans linearly and returns the first non-null row with a matching ID. It returns null
        /// when the array is null or nothing matches.
        /// </summary>
        public BuildDetailTileInfo GetBuildDetailTileInfo(int id)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ID == id)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
