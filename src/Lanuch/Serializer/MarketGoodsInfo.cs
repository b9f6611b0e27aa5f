/*
 * Stores one offer row as private serialized fields and exposes each through a read-only getter;
 * nothing here parses or validates the values.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// One black-market offer: its weight, what is received and paid, the discount and its text.
    /// </summary>
    [System.Serializable]
    public class MarketGoodsInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mWeight;
        /// <summary>
        /// Each MarketItem keeps its name, icon, colour and hero flag unset until ItemInfo is
        /// called on it.
        /// </summary>
        [SerializeField]
        private MarketItem mGetRes;
        [SerializeField]
        private MarketItem mCostRes;
        [SerializeField]
        private int mDiscount;
        [SerializeField]
        private string mPurchaseDes;

        public int ID { get { return mID; } }
        public int Weight { get { return mWeight; } }
        public MarketItem GetRes { get { return mGetRes; } }
        public MarketItem CostRes { get { return mCostRes; } }
        public int Discount { get { return mDiscount; } }
        public string PurchaseDes { get { return mPurchaseDes; } }
    }
}
