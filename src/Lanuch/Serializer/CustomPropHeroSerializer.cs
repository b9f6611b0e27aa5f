/*
 * Keeps CustomPropHeroInfo rows in a serialized array and finds one by integer ID.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CustomPropHeroSerializer : Serializer
    {
        public const string FileName = "CustomPropHero";

        [SerializeField]
        private CustomPropHeroInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Scans in array order, skipping null slots, and returns the first row whose ID equals
        /// key. Otherwise it returns null, including when the array is null.
        /// </summary>
        public CustomPropHeroInfo GetCustomPropHero(int key)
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
