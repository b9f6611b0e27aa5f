/*
 * Holds the loaded MarketGoods table and finds goods rows by integer ID. It returns null when the
 * table is absent or has been destroyed.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class MarketGoodsSerializer : Serializer
    {
        public const string FileName = "MarketGoods";

        [SerializeField]
        private MarketGoodsInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        /// <summary>
        /// A linear scan in table order that returns the first non-null row with a matching ID. It
        /// returns null when no row has that ID, and duplicates after the first are ignored.
        /// </summary>
        public MarketGoodsInfo GetMarketGoodsInfo(int id)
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
