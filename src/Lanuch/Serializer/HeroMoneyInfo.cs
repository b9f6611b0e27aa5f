/*
 * A row keyed by MoneyID holding four II_ItemInfo values, one each for ThreeColorMoney,
 * FourColorMoney, FiveColorMoney and SixColorMoney, all exposed read-only.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class HeroMoneyInfo
    {
        [SerializeField]
        private int mMoneyID;
        /// <summary>
        /// Each of these is a nested II_ItemInfo serialized as part of this row.
        /// </summary>
        [SerializeField]
        private II_ItemInfo mThreeColorMoney;
        [SerializeField]
        private II_ItemInfo mFourColorMoney;
        [SerializeField]
        private II_ItemInfo mFiveColorMoney;
        [SerializeField]
        private II_ItemInfo mSixColorMoney;

        public int MoneyID { get { return mMoneyID; } }
        public II_ItemInfo ThreeColorMoney { get { return mThreeColorMoney; } }
        public II_ItemInfo FourColorMoney { get { return mFourColorMoney; } }
        public II_ItemInfo FiveColorMoney { get { return mFiveColorMoney; } }
        public II_ItemInfo SixColorMoney { get { return mSixColorMoney; } }
    }
}
