/*
 * Loads lottery item rules, each tying an item to a reward type with a weight and a count, and
 * answers lookups and draw-chance queries. GetSubPercentByItem treats all rows of one reward type
 * as a pool and divides the item's weight by the pool's total weight. The other lookups return the
 * first row that matches one field.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    //表格
    public class DLotteryItemRuleSer : XmlSerializer
    {
        [SerializeField]
        private DLotteryItemRuleInfo[] mArrays;
        public string FileName { get { return GetXMLName("LotteryItemRule"); } }

        override public void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
                mArrays = new DLotteryItemRuleInfo[iMaxRows];

            mArrays[iRow] = new DLotteryItemRuleInfo(table);
        }
        
        override public bool DataIsEmpty()
        {
            return mArrays == null;
        }

        override public void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public DLotteryItemRuleInfo GetByID(int id)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].ID == id)
                    return mArrays[i];
            }
            return null;
        }

        public DLotteryItemRuleInfo GetByRewardType(int rewardtype)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].RewardType == rewardtype)
                    return mArrays[i];
            }
            return null;
        }

        /// <summary>
        /// 根据物品id获取该物品的出现概率
        /// 出现概率需要一个列表中物品的权重除以物品总权重来得到
        /// </summary>
        /// <returns></returns>
        public float GetSubPercentByItem(int rewardType, string item, ref float totalWeight, ref float thisWeight)
        {
            // Example: reward type 2 with rows A weight 10, B weight 30 and C weight 60 gives A a
            // chance of 10/100 = 0.1, with totalWeight 100 and thisWeight 10. If the item appears
            // twice in the pool, the later row's weight is used. Without data, the ref arguments
            // are left as passed and 0 is returned.
            if (mArrays == null)
                return 0;
            thisWeight = 0;
            totalWeight = 0;
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Item == item && mArrays[i].RewardType == rewardType)
                    thisWeight = mArrays[i].Weight;
                if (mArrays[i].RewardType == rewardType)
                    totalWeight += mArrays[i].Weight;
            }
            // An empty pool, or weights summing to zero, gives 0 instead of dividing by zero.
            // thisWeight and totalWeight are still reported.
            if (totalWeight == 0)
                return 0;
            return thisWeight / totalWeight;
        }

        /// <summary>
        /// Both item and reward type must match, because the same item can sit in several pools.
        /// </summary>
        public DLotteryItemRuleInfo GetByItem(int rewardType, string item)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Item == item && mArrays[i].RewardType == rewardType)
                    return mArrays[i];
            }
            return null;
        }

        public DLotteryItemRuleInfo GetByCount(int count)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Count == count)
                    return mArrays[i];
            }
            return null;
        }

        /// <summary>
        /// Compares floats exactly, so only an exactly equal stored weight matches.
        /// </summary>
        public DLotteryItemRuleInfo GetByWeight(float weight)
        {
            if (mArrays == null)
                return null;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Weight == weight)
                    return mArrays[i];
            }
            return null;
        }
    }
}
