/*
 * Holds the affairs option table as a serialized array and finds one row by ID. Destroy clears the
 * array before calling the base Destroy.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class AffairsOptionSerializer : Serializer
    {
        public const string FileName = "AffairsOption";

        [SerializeField]
        private AffairsOptionInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        /// <summary>
        /// Scans linearly and returns the first non-null row with a matching ID. It returns null
        /// when the array is null or no row matches, so with duplicate IDs only the earliest row is
        /// ever returned.
        /// </summary>
        public AffairsOptionInfo GetAffairsOptionInfo(int id)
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
