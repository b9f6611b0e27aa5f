/*
 * Holds the loaded MainCitySceneConfig table and returns the row for the main city or for a
 * sub-city by its MainCity flag. Lookups return null when nothing has loaded yet or after Destroy.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class MainCitySceneConfigSerializer : Serializer
    {
        public const string FileName = "MainCitySceneConfig";

        [SerializeField]
        private MainCitySceneConfigInfo[] mArrays = null;

        public override void Destroy()
        {
            // Dropping the array first makes every later lookup take the null branch.
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// The scene setting of the main city or of a sub-city.
        /// </summary>
        public MainCitySceneConfigInfo GetMainCitySceneConfigInfo(bool bMainCity)
        {
            if (mArrays == null)
            {
                return null;
            }
            // A linear scan that returns the first row whose flag matches. With rows [sub, main],
            // passing true returns index 1, and later rows with the same flag are never reached.
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].MainCity == bMainCity)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
