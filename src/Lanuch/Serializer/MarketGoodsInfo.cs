using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class MarketGoodsInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private string mWeight;
        [SerializeField]
        private List<int> mGetRes;
        [SerializeField]
        private string mCostRes;
        [SerializeField]
        private string mDiscount;
        [SerializeField]
        private string mPurchaseDes;

        public int ID { get { return mID; } }
        public string Weight { get { return mWeight; } }
        public List<int> GetRes { get { return mGetRes; } }
        public string CostRes { get { return mCostRes; } }
        public string Discount { get { return mDiscount; } }
        public string PurchaseDes { get { return mPurchaseDes; } }
    }
}
