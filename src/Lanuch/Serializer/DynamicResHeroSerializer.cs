/*
 * Keeps DynamicResHeroInfo rows in a serialized array and finds a row by its resource type.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class DynamicResHeroSerializer : Serializer
    {
        public const string FileName = "DynamicResHero";

        [SerializeField]
        private DynamicResHeroInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// key is matched against ResType rather than an ID. The first non-null match is returned,
        /// or null if none matches or the array is null.
        /// </summary>
        public DynamicResHeroInfo GetResourceInfoByType(int key)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ResType == key)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
