/*
 * Holds the buff table as a serialized array and finds one buff by its string ID. Destroy clears
 * the array so that later lookups return null.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class BufferSerializer : Serializer
    {
        public const string FileName = "Buffer";

        [SerializeField]
        private BufferInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public BufferInfo GetBufferInfo(string key)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // The string == operator compares values, so a different string instance with the
                // same text still matches. A null key matches a row whose BuffID is null.
                if (mArrays[i] != null && mArrays[i].BuffID == key)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
