/*
 * Holds one draw roll kind row read from XML. The class is marked [Serializable], but only its
 * five string fields carry [SerializeField]. Unity's serializer therefore keeps ID, ItemID, Name,
 * Desc and Items, but not CanBuy, Price, BuyTimes or LotteryType, which are set only by the XML
 * constructor.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using System;

namespace Civilization.GameLogic.Xml.Serializer
{
    [Serializable]
    public class DrawRollsKindInfo
    {
        [UnityEngine.SerializeField]
        private string mID;
        [UnityEngine.SerializeField]
        private string mItemID;
        [UnityEngine.SerializeField]
        private string mName;
        [UnityEngine.SerializeField]
        private string mDesc;
        /// <summary>
        /// Items is kept as the unparsed attribute string; this class does not split it into
        /// entries.
        /// </summary>
        [UnityEngine.SerializeField]
        private string mItems;

        private bool mCanBuy;
        private int mPrice;
        private int mBuyTimes; // 最大购买次数
        private int mLotteryType;

        public DrawRollsKindInfo(XMLNode table)
        {
            mID = table.GetValue("@ID");
            mItemID = table.GetValue("@ItemID");
            mName = table.GetValue("@Name");
            mDesc = table.GetValue("@Desc");
            mItems = table.GetValue("@Items");
            // CanBuy goes through API.StringHelper.BoolParse and is the only boolean attribute
            // here. Price, BuyTimes and LotteryType are parsed as integers.
            mCanBuy = API.StringHelper.BoolParse(table.GetValue("@CanBuy"));
            mPrice = API.StringHelper.IntParse(table.GetValue("@Price"));
            mBuyTimes = API.StringHelper.IntParse(table.GetValue("@BuyTimes"));
            mLotteryType = API.StringHelper.IntParse(table.GetValue("@LotteryType"));
        }

        public string ID
        {
            get { return mID; }
        }

        public string ItemID
        {
            get { return mItemID; }
        }

        public string Name
        {
            get { return mName; }
        }

        public string Desc
        {
            get { return mDesc; }
        }

        public string Items
        {
            get { return mItems; }
        }

        public bool CanBuy
        {
            get { return mCanBuy; }
        }

        public int Price
        {
            get { return mPrice; }
        }

        public int BuyTimes
        {
            get { return mBuyTimes; }
        }

        public int LotteryType
        {
            get { return mLotteryType; }
        }
    }
}
