/*
 * Reads one lottery item rule from an XML node: ID, reward type and count as integers, the item as
 * a string, and a float weight. Numeric values use 0 as the parse fallback. Each field is set once
 * in the constructor and exposed through a getter only.
 */
using System.Xml;
using UnityEngine;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DLotteryItemRuleInfo : DInfoBase
    {
        private int mID;
        public int ID
        {
            get { return mID; }
        }

        private int mRewardType;
        public int RewardType
        {
            get { return mRewardType; }
        }

        private string mItem;
        public string Item
        {
            get { return mItem; }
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

        public DLotteryItemRuleInfo(Lanuch.XML.XMLNode table)
            : base()
        {
            mID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
            mRewardType = API.StringHelper.IntParse(table.GetValue("@RewardType"), 0);
            mItem = table.GetValue("@Item");
            mCount = API.StringHelper.IntParse(table.GetValue("@Count"), 0);
            // Weight is parsed as a float, so fractional weights are kept rather than truncated.
            mWeight = API.StringHelper.FloatParse(table.GetValue("@Weight"), 0f);
        }
    }
}
