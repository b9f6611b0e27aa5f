/*
 * Reads one donation award row keyed by a string ConfigID: contribution, guild experience,
 * keepNum, capital, a drop ID and a description, all set once in the constructor.
 */
using Civilization.Lanuch.Utils;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;
using UnityEngine;
using Civilization.Lanuch;


namespace Civilization.GameLogic.Xml.Serializer
{
    public class DDonateAwardInfo : DInfoBase
    {
        private string mConfigID;
        public string ConfigID { get { return mConfigID; } }
        private int mContribution;
        public int Contribution { get { return mContribution; } }
        private int mGuildExp;
        public int GuildExp { get { return mGuildExp; } }
        private int mkeepNum;
        public int keepNum { get { return mkeepNum; } }
        private int mCapital;
        public int Capital { get { return mCapital; } }
        private int mDropID;
        public int DropID { get { return mDropID; } }
        private string mDesc;
        public string Desc { get { return mDesc; } }

        public DDonateAwardInfo(XMLNode table)
        {
			// ConfigID and Desc stay raw strings, and the numeric attributes take 0 as their
			// IntParse default. keepNum is read from an attribute whose name starts with a
			// lowercase letter, so the XML column has to match that case.
			mConfigID = table.GetValue("@ConfigID");
			mContribution = API.StringHelper.IntParse(table.GetValue("@Contribution"), 0);
			mGuildExp = API.StringHelper.IntParse(table.GetValue("@GuildExp"), 0);
			mkeepNum = API.StringHelper.IntParse(table.GetValue("@keepNum"), 0);
			mCapital = API.StringHelper.IntParse(table.GetValue("@Capital"), 0);
			mDropID = API.StringHelper.IntParse(table.GetValue("@DropID"), 0);
			mDesc = table.GetValue("@Desc");
        }

    }
}
