/*
 * Holds the DLotteryRuleInfo rows read from the LotteryRule table and answers lookups on them.
 * OnLogicExportXml allocates mArrays on its first call and then stores each row at its index.
 * Every lookup is a linear scan that returns the earliest matching row. When nothing is loaded, or
 * nothing matches, it returns null, or 0 for the weight queries. Destroy clears the rows before
 * the base cleanup, so DataIsEmpty becomes true again.
 */
namespace Civilization.GameLogic.Xml.Serializer
{
    public class DLotteryRuleSer : XmlSerializer
    {
        [UnityEngine.SerializeField]
        private DLotteryRuleInfo[] mArrays;

        public DLotteryRuleSer()
        {
        }

        public string FileName
        {
            get { return GetXMLName("LotteryRule"); }
        }
        public override void OnLogicExportXml(int iMaxRows, int iRow, Lanuch.XML.XMLNode table)
        {
            // The first call's iMaxRows fixes the array size, and each later iRow must fall below
            // it.
            if (mArrays == null)
            {
                mArrays = new DLotteryRuleInfo[iMaxRows];
            }
            mArrays[iRow] = new DLotteryRuleInfo(table);
        }

        public override bool DataIsEmpty()
        {
            return mArrays == null;
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }
        /// <summary>
        /// Returns the Weight of the first row whose lottery type, reward type and ID all match; a
        /// missing combination gives 0, the same as a row whose stored weight is 0.
        /// </summary>
        public float GetWeight(int lotteryType, int rewardType, int id)
        {
            if (mArrays == null)
            {
                return 0.0f;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].LotteryType == lotteryType && mArrays[i].RewardType == rewardType && mArrays[i].ID == id)
                {
                    return mArrays[i].Weight;
                }
            }

            return 0.0f;
        }
        /// <summary>
        /// Sums Weight over every row of one lottery type. For example, rows of type 1 weighing 10
        /// and 30 give 40, so the 10 row is a quarter of that total. A type with no rows gives 0.
        /// </summary>
        public float GetTotalWeight(int lotteryType)
        {
            if (mArrays == null)
            {
                return 0.0f;
            }
            float totalWeight = 0.0f;
            for (int i = 0; i < mArrays.Length; i++)
            {
                
                if (mArrays[i].LotteryType == lotteryType)
                {
                    totalWeight += mArrays[i].Weight;
                }

            }
            return totalWeight;
        }
        public DLotteryRuleInfo GetByID(int id)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].ID == id)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Several rows can share a lottery or reward type, so these type lookups return only the
        /// earliest such row.
        /// </summary>
        public DLotteryRuleInfo GetByLotteryType(int lotterytype)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].LotteryType == lotterytype)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DLotteryRuleInfo GetByRewardType(int rewardtype)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].RewardType == rewardtype)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DLotteryRuleInfo GetByCount(int count)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].Count == count)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The match uses exact float equality, so a weight that differs only by rounding finds
        /// nothing.
        /// </summary>
        public DLotteryRuleInfo GetByWeight(float weight)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].Weight == weight)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        public DLotteryRuleInfo GetByBroadcast(int broadcast)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].Broadcast == broadcast)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
