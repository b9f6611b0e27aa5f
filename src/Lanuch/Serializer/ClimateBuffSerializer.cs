/*
 * Keeps the climate buff rows in a serialized array and answers lookups by integer ID.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class ClimateBuffSerializer : Serializer
    {
        public const string FileName = "ClimateBuff";

        [SerializeField]
        private ClimateBuffInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Matches on ClimateBuffInfo.ID, the integer key, and returns the first such non-null row.
        /// It returns null if none matches or the array is null.
        /// </summary>
        public ClimateBuffInfo GetClimateBuff(int key)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ID == key)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
