/*
 * Keeps CustomRecHeroInfo rows in a serialized array and answers lookups by integer ID.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CustomRecHeroSerializer : Serializer
    {
        public const string FileName = "CustomRecHero";

        [SerializeField]
        private CustomRecHeroInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Returns the earliest non-null row with a matching ID, so a duplicated ID hides later
        /// rows. A null array or a miss gives null.
        /// </summary>
        public CustomRecHeroInfo GetCustomRecHeroInfo(int key)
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
