/*
 * Reads one lottery rule from an XML node: ID, lottery type, reward type, count and broadcast as
 * integers, and weight as a float. Each numeric value is parsed with 0 as the fallback. The values
 * are set once in the constructor and exposed only through getters.
 */
using System.Xml;
using UnityEngine;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DLotteryRuleInfo : DInfoBase
    {
        private int mID;
        public int ID
        {
            get { return mID; }
        }

        private int mLotteryType;
        public int LotteryType
        {
            get { return mLotteryType; }
        }

        private int mRewardType;
        public int RewardType
        {
            get { return mRewardType; }
        }

        private int mCount;
        public int Count
        {
            get { return mCount; }
        }

        private float mWeight;
        public float Weight
        {
            get { return mWeight; }
        }

        private int mBroadcast;
        public int Broadcast
        {
            get { return mBroadcast; }
        }

        public DLotteryRuleInfo(Lanuch.XML.XMLNode table)
            : base()
        {
            mID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
            mLotteryType = API.StringHelper.IntParse(table.GetValue("@LotteryType"), 0);
            mRewardType = API.StringHelper.IntParse(table.GetValue("@RewardType"), 0);
            mCount = API.StringHelper.IntParse(table.GetValue("@Count"), 0);
            // The only floating-point field in this rule.
            mWeight = API.StringHelper.FloatParse(table.GetValue("@Weight"), 0f);
            mBroadcast = API.StringHelper.IntParse(table.GetValue("@Broadcast"), 0);
        }
    }
}
