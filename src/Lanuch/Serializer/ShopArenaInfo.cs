/*
 * One ShopArena row: ids, a grade level, a weight, two MarketItem values for cost and result, a
 * discount and a purchase text. All are exposed read-only.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class ShopArenaInfo
    {
        /// <summary>
        /// No setters or constructor exist, so every value here comes only from Unity's
        /// deserialization of the private fields.
        /// </summary>
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mIndex;
        [SerializeField]
        private int mGradeLevel;
        [SerializeField]
        private int mWeight;
        [SerializeField]
        private MarketItem mCostRes;
        [SerializeField]
        private MarketItem mGetRes;
        [SerializeField]
        private int mDiscount;
        [SerializeField]
        private string mPurchaseDes;

        public int ID { get { return mID; } }
        public int Index { get { return mIndex; } }
        public int GradeLevel { get { return mGradeLevel; } }
        public int Weight { get { return mWeight; } }
        /// <summary>
        /// The property returns the field itself, not a copy.
        /// </summary>
        public MarketItem CostRes { get { return mCostRes; } }
        public MarketItem GetRes { get { return mGetRes; } }
        public int Discount { get { return mDiscount; } }
        public string PurchaseDes { get { return mPurchaseDes; } }
    }
}
