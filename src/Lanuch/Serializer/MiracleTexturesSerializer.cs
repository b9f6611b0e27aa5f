/*
 * Holds the loaded MiracleTextures table and returns a row by ID. Lookups give null before the
 * table loads, after Destroy, and for unknown IDs.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class MiracleTexturesSerializer : Serializer
    {
        public const string FileName = "MiracleTextures";

        [SerializeField]
        private MiracleTexturesInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        /// <summary>
        /// Scans rows in table order and returns the first non-null one whose ID matches. Null
        /// entries are skipped rather than dereferenced.
        /// </summary>
        public MiracleTexturesInfo GetInfo(int id)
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
