/*
 * Keeps CorpsCostInfo rows in a serialized array and finds the cost row for a soldier type.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CorpsCostSerializer : Serializer
    {
        public const string FileName = "CorpsCost";

        [SerializeField]
        private CorpsCostInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// key is compared with SoldierType, not with an ID. The first non-null match wins, and a
        /// null array or no match gives null.
        /// </summary>
        public CorpsCostInfo GetCorpsCostInfo(int key)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].SoldierType == key)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
