/*
 * Holds one alliance's entry in a ranking and fills it from a pipe-separated string. Each subclass
 * reads the first five fields in its own order, with its ranked value first. It then hands the
 * rest to ReadDefaultValue, which reads members, name, colour and region from positions 5 to 8 in
 * every layout. A property is set only when the string has enough parts, so a short string leaves
 * later properties unchanged.
 */
using System;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;



namespace Civilization.GameLogic.UI
{
    public class AllianceRankInfoBase
    {
        public AllianceRankInfoBase()
        {}

        /// <summary>
        /// nRankID is publicly settable and is assigned by the rank data classes from the row
        /// position. The other properties have protected setters and are filled by the subclasses'
        /// info.
        /// </summary>
        public int nRankID { get; set; }
        public int nRankNobility { get; protected set; }
        public int nLevel { get; protected set; }
        public int nCityCounts { get; protected set; }
        public long nExploit { get; protected set; }
        public int nMember { get; protected set; }
        public string strName { get; protected set; }
        public int nColor { get; protected set; }
        public string strRegionName { get; protected set; }
        public int nUniteScore { get; protected set; }

        public virtual void info(string value){ }

        /// <summary>
        /// length is the part count from the caller's split. Nine parts fill all four values; seven
        /// parts set nMember and strName but leave nColor and strRegionName unchanged.
        /// </summary>
        protected void ReadDefaultValue(ref string[] str, int length)
        {
            if (length >= 6) nMember = API.StringHelper.IntParse(str[5]);
            if (length >= 7) strName = str[6];
            if (length >= 8) nColor = API.StringHelper.IntParse(str[7]);
            if (length >= 9) strRegionName = str[8];
        }

    }

    //联盟爵位
    public class AllianceRankInfo_Union : AllianceRankInfoBase
    {
        

        public AllianceRankInfo_Union() { }

        public override void info(string value)
        {
            // For "3|12|5|8000|40" this gives nobility 3, level 12, cities 5, exploit 8000 and
            // unite score 40; ReadDefaultValue then sets nothing, because length is 5.
            string[] str = API.StringHelper.Split(value, '|');
            int length = str.Length;
            if (length >= 1) nRankNobility = API.StringHelper.IntParse(str[0]);
            if (length >= 2) nLevel = API.StringHelper.IntParse(str[1]);
            if (length >= 3) nCityCounts = API.StringHelper.IntParse(str[2]);
            if (length >= 4) nExploit = API.StringHelper.LongParse(str[3]);
            if (length >= 5) nUniteScore = API.StringHelper.IntParse(str[4]);
            ReadDefaultValue(ref str, length);
        }
    }

    //联盟等级
    public class AllianceRankInfo_Level : AllianceRankInfoBase
    {
        

        public AllianceRankInfo_Level() { }

        public override void info(string value)
        {
            string[] str = API.StringHelper.Split(value, '|');
            int length = str.Length;
            // Level comes first here, then nobility, the reverse of the Union layout; positions 2
            // to 4 match it.
            if (length >= 1) nLevel = API.StringHelper.IntParse(str[0]);
            if (length >= 2) nRankNobility = API.StringHelper.IntParse(str[1]);
            if (length >= 3) nCityCounts = API.StringHelper.IntParse(str[2]);
            if (length >= 4) nExploit = API.StringHelper.LongParse(str[3]);
            if (length >= 5) nUniteScore = API.StringHelper.IntParse(str[4]);
            ReadDefaultValue(ref str, length);
        }
    }

    //名城数量
    public class AllianceRankInfo_City : AllianceRankInfoBase
    {
      
        public AllianceRankInfo_City() { }

        public override void info(string value)
        {
            string[] str = API.StringHelper.Split(value, '|');
            int length = str.Length;
            // City count comes first, then nobility and level; exploit and unite score keep the
            // shared positions 3 and 4.
            if (length >= 1) nCityCounts = API.StringHelper.IntParse(str[0]);
            if (length >= 2) nRankNobility = API.StringHelper.IntParse(str[1]);
            if (length >= 3) nLevel = API.StringHelper.IntParse(str[2]);
            if (length >= 4) nExploit = API.StringHelper.LongParse(str[3]);
            if (length >= 5) nUniteScore = API.StringHelper.IntParse(str[4]);
            ReadDefaultValue(ref str, length);
        }
    }

    //联盟战功
    public class AllianceRankInfo_Exploit : AllianceRankInfoBase
    {
        
        public AllianceRankInfo_Exploit() { }

        public override void info(string value)
        {
            string[] str = API.StringHelper.Split(value, '|');
            int length = str.Length;
            // Exploit is parsed as a long to match its property type. It leads this layout, and
            // city count moves to position 3.
            if (length >= 1) nExploit = API.StringHelper.LongParse(str[0]);
            if (length >= 2) nRankNobility = API.StringHelper.IntParse(str[1]);
            if (length >= 3) nLevel = API.StringHelper.IntParse(str[2]);
            if (length >= 4) nCityCounts = API.StringHelper.IntParse(str[3]);
            if (length >= 5) nUniteScore = API.StringHelper.IntParse(str[4]);
            ReadDefaultValue(ref str, length);
        }
    }

    //联盟统一分
    public class AllianceRankInfo_UniteScore : AllianceRankInfoBase
    {
        
        public AllianceRankInfo_UniteScore() { }

        public override void info(string value)
        {
            string[] str = API.StringHelper.Split(value, '|');
            int length = str.Length;
            // Unite score comes first, then level, nobility and city count, with exploit last at
            // position 4.
            if (length >= 1) nUniteScore = API.StringHelper.IntParse(str[0]);
            if (length >= 2) nLevel = API.StringHelper.IntParse(str[1]);
            if (length >= 3) nRankNobility = API.StringHelper.IntParse(str[2]);
            if (length >= 4) nCityCounts = API.StringHelper.IntParse(str[3]);
            if (length >= 5) nExploit = API.StringHelper.LongParse(str[4]);
            ReadDefaultValue(ref str, length);
        }
    }
}
