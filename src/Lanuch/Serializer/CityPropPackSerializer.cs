/*
 * Keeps CityPropPackInfo rows in a serialized array and finds a pack by integer ID.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CityPropPackSerializer : Serializer
    {
        public const string FileName = "CityPropPack";

        [SerializeField]
        private CityPropPackInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Scans linearly, skipping null slots, and returns the first pack whose ID equals key. It
        /// returns null when none matches or the array is null.
        /// </summary>
        public CityPropPackInfo GetPackInfo(int key)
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
