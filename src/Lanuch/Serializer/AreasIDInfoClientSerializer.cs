/*
 * Holds the client area table as a serialized array of AreasidinfoclientInfo and finds one row by
 * ID. Destroy clears the array so that later lookups return null.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class AreasIDInfoClientSerializer : Serializer
    {
        public const string FileName = "AreasIDInfoClient";

        [SerializeField]
        private AreasidinfoclientInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        /// <summary>
        /// Scans linearly, skips null rows and returns the first row whose ID equals id, or null
        /// when there is none.
        /// </summary>
        public AreasidinfoclientInfo GetAreasClientInfo(int id)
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
