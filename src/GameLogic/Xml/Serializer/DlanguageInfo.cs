/*
 * Reads one language row from an XML node. It parses nationid and RewardType as integers with 0 as
 * the fallback. It keeps prefixion1, nationname, prefixion2 and filenamelist as raw strings. All
 * values are set once in the constructor and exposed through lowercase getters that match the
 * attribute names.
 */
using System.Xml;
using UnityEngine;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DlanguageInfo : DInfoBase
    {
        // nationid
        private int mnationid;
        /// <summary>
        /// Parsed as an integer, unlike the other lowercase fields, which stay strings.
        /// </summary>
        public int nationid
        {
            get { return mnationid; }
        }
        // prefixion1
        private string mprefixion1;
        public string prefixion1
        {
            get { return mprefixion1; }
        }
        // nationname
        private string mnationname;
        public string nationname
        {
            get { return mnationname; }
        }
        // prefixion2
        private string mprefixion2;
        public string prefixion2
        {
            get { return mprefixion2; }
        }
        // filenamelist
        private string mfilenamelist;
        /// <summary>
        /// Kept as one unsplit string exactly as read.
        /// </summary>
        public string filenamelist
        {
            get { return mfilenamelist; }
        }
        //RewardType
        private int mRewardType;
        public int RewardType
        {
            get { return mRewardType; }
        }
        public DlanguageInfo(Lanuch.XML.XMLNode table)
            : base()
        {
            // Each assignment reads the attribute with the same name as the field, so renaming one
            // side breaks the lookup.
            mnationid = API.StringHelper.IntParse(table.GetValue("@nationid"), 0);
            mprefixion1 = table.GetValue("@prefixion1");
            mnationname = table.GetValue("@nationname");
            mprefixion2 = table.GetValue("@prefixion2");
            mfilenamelist = table.GetValue("@filenamelist");
            mRewardType = API.StringHelper.IntParse(table.GetValue("@RewardType"), 0);
        }
    }
}
