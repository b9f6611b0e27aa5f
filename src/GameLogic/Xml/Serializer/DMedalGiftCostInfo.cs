/*
 * Reads one medal gift-cost row from an XML node: color and cost type as integers, the cost as a
 * long and a description string. Numbers are parsed with 0 as the fallback.
 */
using System.Xml;
using UnityEngine;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DMedalGiftCostInfo : DInfoBase
    {
        private int mColor;
        public int Color
        {
            get { return mColor; }
        }

        private int mGiftCostTYPE;
        public int GiftCostTYPE
        {
            get { return mGiftCostTYPE; }
        }

        private long mGiftCost;
        public long GiftCost
        {
            get { return mGiftCost; }
        }

        private string mDesc;
        public string Desc
        {
            get { return mDesc; }
        }

        public DMedalGiftCostInfo(Lanuch.XML.XMLNode table)
            : base()
        {
            mColor = API.StringHelper.IntParse(table.GetValue("@Color"), 0);
            mGiftCostTYPE = API.StringHelper.IntParse(table.GetValue("@GiftCostTYPE"), 0);
            // Parsed as a long, so costs above the int range are kept.
            mGiftCost = API.StringHelper.LongParse(table.GetValue("@GiftCost"), 0);
            mDesc = table.GetValue("@Desc");
        }
    }
}
