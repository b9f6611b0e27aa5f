/*
 * Keeps EffectTypeInfo rows in a serialized array and finds a row by its EffectID.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class EffectTypeSerializer : Serializer
    {
        public const string FileName = "EffectType";

        [SerializeField]
        private EffectTypeInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        /// <summary>
        /// id is compared with EffectID. The first non-null match wins, and a null array or no
        /// match returns null.
        /// </summary>
        public EffectTypeInfo GetEffectTypeInfo(int id)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].EffectID == id)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
