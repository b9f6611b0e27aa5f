/*
 * Reads one medal definition from an XML node. It keeps a config ID, a buff ID and two description
 * strings as text. Three integer values (stable and boom increments and a gift era limit) are
 * parsed with 0 as the fallback. Each is set once in the constructor and exposed only through a
 * getter.
 */
using System.Xml;
using UnityEngine;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DMedalInfoInfo : DInfoBase
    {
        private string mConfigID;
        public string ConfigID
        {
            get { return mConfigID; }
        }

        /// <summary>
        /// Field and property keep the lowercase "buff" spelling of the XML attribute name.
        /// </summary>
        private string mbuffID;
        public string buffID
        {
            get { return mbuffID; }
        }

        private int mStableInc;
        public int StableInc
        {
            get { return mStableInc; }
        }

        private int mBoomInc;
        public int BoomInc
        {
            get { return mBoomInc; }
        }

        private int mGiftEraLimit;
        public int GiftEraLimit
        {
            get { return mGiftEraLimit; }
        }

        private string mDesc;
        public string Desc
        {
            get { return mDesc; }
        }

        private string mDesc1;
        public string Desc1
        {
            get { return mDesc1; }
        }

        public DMedalInfoInfo(Lanuch.XML.XMLNode table)
            : base()
        {
            mConfigID = table.GetValue("@ConfigID");
            mbuffID = table.GetValue("@buffID");
            // StableInc and BoomInc are both integers parsed with fallback 0, so a missing
            // attribute reads as no increase.
            mStableInc = API.StringHelper.IntParse(table.GetValue("@StableInc"), 0);
            mBoomInc = API.StringHelper.IntParse(table.GetValue("@BoomInc"), 0);
            // Also parsed with fallback 0, so a missing attribute reads as 0.
            mGiftEraLimit = API.StringHelper.IntParse(table.GetValue("@GiftEraLimit"), 0);
            mDesc = table.GetValue("@Desc");
            mDesc1 = table.GetValue("@Desc1");
        }
    }
}
