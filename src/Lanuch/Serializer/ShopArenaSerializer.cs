/*
 * Holds the ShopArena rows and returns the first one whose Index matches, or null.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class ShopArenaSerializer : Serializer
    {
        public const string FileName = "ShopArena";

        [SerializeField]
        private ShopArenaInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public ShopArenaInfo GetShopExploitInfo(int index)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Matches on Index, not on ID. Two rows that share an ID but have different Index
                // values are told apart here.
                if (mArrays[i] != null && mArrays[i].Index == index)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
