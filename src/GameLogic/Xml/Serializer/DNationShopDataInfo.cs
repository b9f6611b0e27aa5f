/*
 * Reads one nation-shop entry from an XML node. It holds nine integer settings: ID, award ID,
 * goods type, rate, join limit, exploit count, money type and amount, and attacked-city count.
 * Each is parsed with 0 as the fallback. All are set once in the constructor and exposed only
 * through getters.
 */
using System.Xml;
using UnityEngine;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DNationShopDataInfo : DInfoBase
    {
        private int mID;
        public int ID
        {
            get { return mID; }
        }

        private int mAwardId;
        public int AwardId
        {
            get { return mAwardId; }
        }

        private int mGoodsType;
        public int GoodsType
        {
            get { return mGoodsType; }
        }

        private int mRate;
        public int Rate
        {
            get { return mRate; }
        }

        private int mJoinLimit; 
        public int JoinLimit
        {
            get { return mJoinLimit; }
        }

        private int mExploitNum;
        public int ExploitNum
        {
            get { return mExploitNum; }
        }

        private int mMoneyType;
        public int MoneyType
        {
            get { return mMoneyType; }
        }

        private int mMoneyNum;
        public int MoneyNum
        {
            get { return mMoneyNum; }
        }
        private int mAtkCityNum;
        public int AtkCityNum
        {
            get { return mAtkCityNum; }
        }

        public DNationShopDataInfo(Lanuch.XML.XMLNode table)
            : base()
        {
            // Every attribute here goes through the same integer parse, so a missing or unparsable
            // one becomes 0 rather than raising an error.
            mID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
            mAwardId = API.StringHelper.IntParse(table.GetValue("@AwardId"), 0);
            mGoodsType = API.StringHelper.IntParse(table.GetValue("@GoodsType"), 0);
            mRate = API.StringHelper.IntParse(table.GetValue("@Rate"), 0);
            // JoinLimit, ExploitNum and AtkCityNum are stored as plain counts.
            mJoinLimit = API.StringHelper.IntParse(table.GetValue("@JoinLimit"), 0);
            mExploitNum = API.StringHelper.IntParse(table.GetValue("@ExploitNum"), 0);
            // MoneyType and MoneyNum are kept as two separate integer values.
            mMoneyType = API.StringHelper.IntParse(table.GetValue("@MoneyType"), 0);
            mMoneyNum = API.StringHelper.IntParse(table.GetValue("@MoneyNum"), 0);
            // Read last; the order of these assignments does not matter since none depends on
            // another.
            mAtkCityNum = API.StringHelper.IntParse(table.GetValue("@AtkCityNum"), 0);
        }
    }
}
