/*
 * Keeps EffectInfo rows in a serialized array and finds one by integer ID.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class EffectSerializer : Serializer
    {
        public const string FileName = "Effect";

        [SerializeField]
        private EffectInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Walks the array from the start, skipping null slots, and returns the first row whose ID
        /// equals key; otherwise it returns null.
        /// </summary>
        public EffectInfo GetEffectInfo(int key)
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
