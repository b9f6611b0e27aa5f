/*
 * Holds one player's entry in a personal ranking and fills it from a pipe-separated string of up
 * to twelve fields. Each subclass puts its ranked value first and orders the rest in its own
 * layout. A property is set only when the string has enough parts, so missing trailing fields keep
 * their previous values. Wealth is never kept as a number: it is parsed as a long and stored as
 * the string that API.Tools.CurrencyToString returns.
 */
using System;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.UI
{
    public class PersonalRankInfoBase
    {
        public PersonalRankInfoBase()
        {}

        /// <summary>
        /// Builds an entry from values without parsing a string; nRankID and strPersonWealth are
        /// not set here and keep their defaults.
        /// </summary>
        public PersonalRankInfoBase(int rankNobility, int level, int playerCityCount, long exploit,int gridAmount, string name, int uniteScore, BJType bj_type, int bj_level, int bj_isyear, int conquerScore)
        {
            nRankNobility = rankNobility;
            nLevel = level;
            nPlayerCityCounts = playerCityCount;
            nExploitCur = exploit;
            nGridAmount = gridAmount;
            strName = name;
            nTre_UnitScore = uniteScore;
            nBJ_Type = bj_type;
            nBJ_Level = bj_level;
            nBJ_IsYear = bj_isyear;
            nConquerScore = conquerScore;
        }

        /// <summary>
        /// Only nRankID is publicly settable; the data classes assign it from the row position,
        /// while the other properties are written by the constructors and info.
        /// </summary>
        public int nRankID { get; set; }
        public int nRankNobility { get; protected set; }
        public int nLevel { get; protected set; }
        public int nPlayerCityCounts { get; protected set; }
        public long nExploitCur { get; protected set; }
        public int nGridAmount { get; protected set; }
        public string strName { get; protected set; }
        /// <summary>
        /// Holds text already formatted for display, unlike the numeric properties beside it.
        /// </summary>
        public string strPersonWealth { get; protected set; }
        public int nTre_UnitScore { get; protected set; }
        /// <summary>
        /// Filled by casting the parsed int directly; a C# enum cast keeps integers that match no
        /// named member.
        /// </summary>
        public BJType nBJ_Type { get; protected set; }
        public int nBJ_Level { get; protected set; }
        public int nBJ_IsYear { get; protected set; }
        public int nConquerScore { get; protected set; }
        
        /// <summary>
        /// Does nothing in the base class, so a plain PersonalRankInfoBase keeps its values after
        /// info; subclasses override it with their field order.
        /// </summary>
        public virtual void info(string value){ }

    }

    //个人爵位
    public class PersonalRankInfo_Nobility : PersonalRankInfoBase
    {
        public PersonalRankInfo_Nobility() { }

        public override void info(string value)
        {
            // The layout is nobility, exploit, level, city count, grid amount, name, wealth and
            // unite score, then the three BJ values and conquer score at positions 8 to 11. For
            // "4|900|30" only nobility 4, exploit 900 and level 30 are set.
            string[] str = API.StringHelper.Split(value, '|');
            int length = str.Length;
            if (length >= 1) nRankNobility = API.StringHelper.IntParse(str[0]);
            if (length >= 2) nExploitCur = API.StringHelper.LongParse(str[1]);
            if (length >= 3) nLevel = API.StringHelper.IntParse(str[2]);
            if (length >= 4) nPlayerCityCounts = API.StringHelper.IntParse(str[3]);
            if (length >= 5) nGridAmount = API.StringHelper.IntParse(str[4]);
            if (length >= 6) strName = str[5];
            // The wealth field is parsed as a long and converted to display text by
            // CurrencyToString before it is stored.
            if (length >= 7) strPersonWealth = API.Tools.CurrencyToString(API.StringHelper.LongParse(str[6]));
            if (length >= 8) nTre_UnitScore = API.StringHelper.IntParse(str[7]);
            if (length >= 9) nBJ_Type = (BJType)API.StringHelper.IntParse(str[8]);
            if (length >= 10) nBJ_Level = API.StringHelper.IntParse(str[9]);
            if (length >= 11) nBJ_IsYear = API.StringHelper.IntParse(str[10]);
            if (length >= 12) nConquerScore = API.StringHelper.IntParse(str[11]);
        }
    }

    //个人战功
    public class PersonalRankInfo_Exploit : PersonalRankInfoBase
    {
        public PersonalRankInfo_Exploit() { }

        public override void info(string value)
        {
            string[] str = API.StringHelper.Split(value, '|');
            int length = str.Length;
            // Same as the Nobility layout except that exploit and nobility swap places at
            // positions 0 and 1; positions 2 to 11 are identical.
            if (length >= 1) nExploitCur = API.StringHelper.LongParse(str[0]);
            if (length >= 2) nRankNobility = API.StringHelper.IntParse(str[1]);
            if (length >= 3) nLevel = API.StringHelper.IntParse(str[2]);
            if (length >= 4) nPlayerCityCounts = API.StringHelper.IntParse(str[3]);
            if (length >= 5) nGridAmount = API.StringHelper.IntParse(str[4]);
            if (length >= 6) strName = str[5];
            if (length >= 7) strPersonWealth = API.Tools.CurrencyToString(API.StringHelper.LongParse(str[6]));
            if (length >= 8) nTre_UnitScore = API.StringHelper.IntParse(str[7]);
            if (length >= 9) nBJ_Type = (BJType)API.StringHelper.IntParse(str[8]);
            if (length >= 10) nBJ_Level = API.StringHelper.IntParse(str[9]);
            if (length >= 11) nBJ_IsYear = API.StringHelper.IntParse(str[10]);
            if (length >= 12) nConquerScore = API.StringHelper.IntParse(str[11]);

        }
    }

    //个人等级
    public class PersonalRankInfo_Level : PersonalRankInfoBase
    {
        public PersonalRankInfo_Level() { }

        public override void info(string value)
        {
            string[] str = API.StringHelper.Split(value, '|');
            int length = str.Length;
            // Level comes first, then nobility and exploit; from city count at position 3 onward
            // the layout matches Nobility.
            if (length >= 1) nLevel = API.StringHelper.IntParse(str[0]);
            if (length >= 2) nRankNobility = API.StringHelper.IntParse(str[1]);
            if (length >= 3) nExploitCur = API.StringHelper.LongParse(str[2]);
            if (length >= 4) nPlayerCityCounts = API.StringHelper.IntParse(str[3]);
            if (length >= 5) nGridAmount = API.StringHelper.IntParse(str[4]);
            if (length >= 6) strName = str[5];
            if (length >= 7) strPersonWealth = API.Tools.CurrencyToString(API.StringHelper.LongParse(str[6]));
            if (length >= 8) nTre_UnitScore = API.StringHelper.IntParse(str[7]);
            if (length >= 9) nBJ_Type = (BJType)API.StringHelper.IntParse(str[8]);
            if (length >= 10) nBJ_Level = API.StringHelper.IntParse(str[9]);
            if (length >= 11) nBJ_IsYear = API.StringHelper.IntParse(str[10]);
            if (length >= 12) nConquerScore = API.StringHelper.IntParse(str[11]);

        }
    }

    //名城数量
    public class PersonalRankInfo_CityCount : PersonalRankInfoBase
    {
        public PersonalRankInfo_CityCount() { }

        public override void info(string value)
        {
            string[] str = API.StringHelper.Split(value, '|');
            int length = str.Length;
            // City count comes first, then nobility, exploit and level; grid amount and everything
            // after it keep the shared positions 4 to 11.
            if (length >= 1) nPlayerCityCounts = API.StringHelper.IntParse(str[0]);
            if (length >= 2) nRankNobility = API.StringHelper.IntParse(str[1]);
            if (length >= 3) nExploitCur = API.StringHelper.LongParse(str[2]);
            if (length >= 4) nLevel = API.StringHelper.IntParse(str[3]);
            if (length >= 5) nGridAmount = API.StringHelper.IntParse(str[4]);
            if (length >= 6) strName = str[5];
            if (length >= 7) strPersonWealth = API.Tools.CurrencyToString(API.StringHelper.LongParse(str[6]));
            if (length >= 8) nTre_UnitScore = API.StringHelper.IntParse(str[7]);
            if (length >= 9) nBJ_Type = (BJType)API.StringHelper.IntParse(str[8]);
            if (length >= 10) nBJ_Level = API.StringHelper.IntParse(str[9]);
            if (length >= 11) nBJ_IsYear = API.StringHelper.IntParse(str[10]);
            if (length >= 12) nConquerScore = API.StringHelper.IntParse(str[11]);

        }
    }

    //辖地总数
    public class PersonalRankInfo_GridAmount : PersonalRankInfoBase
    {
        public PersonalRankInfo_GridAmount() { }

        public override void info(string value)
        {
            string[] str = API.StringHelper.Split(value, '|');
            int length = str.Length;
            // Grid amount comes first and city count moves to position 4; name, wealth, unite
            // score, the BJ values and conquer score stay at positions 5 to 11.
            if (length >= 1) nGridAmount = API.StringHelper.IntParse(str[0]);
            if (length >= 2) nRankNobility = API.StringHelper.IntParse(str[1]);
            if (length >= 3) nExploitCur = API.StringHelper.LongParse(str[2]);
            if (length >= 4) nLevel = API.StringHelper.IntParse(str[3]);
            if (length >= 5) nPlayerCityCounts = API.StringHelper.IntParse(str[4]);
            if (length >= 6) strName = str[5];
            if (length >= 7) strPersonWealth = API.Tools.CurrencyToString(API.StringHelper.LongParse(str[6]));
            if (length >= 8) nTre_UnitScore = API.StringHelper.IntParse(str[7]);
            if (length >= 9) nBJ_Type = (BJType)API.StringHelper.IntParse(str[8]);
            if (length >= 10) nBJ_Level = API.StringHelper.IntParse(str[9]);
            if (length >= 11) nBJ_IsYear = API.StringHelper.IntParse(str[10]);
            if (length >= 12) nConquerScore = API.StringHelper.IntParse(str[11]);
        }
    }

    //个人财富
    public class PersonalRankInfo_Treasure : PersonalRankInfoBase
    {
        public PersonalRankInfo_Treasure() { }

        public override void info(string value)
        {
            string[] str = API.StringHelper.Split(value, '|');
            int length = str.Length;
            // Wealth leads this layout, so the other fields shift: grid, nobility, exploit, level
            // and city count fill positions 1 to 5, and name moves to 6. Unite score, the BJ
            // values and conquer score remain at positions 7 to 11.
            if (length >= 1) strPersonWealth = API.Tools.CurrencyToString(API.StringHelper.LongParse(str[0]));
            if (length >= 2) nGridAmount = API.StringHelper.IntParse(str[1]);
            if (length >= 3) nRankNobility = API.StringHelper.IntParse(str[2]);
            if (length >= 4) nExploitCur = API.StringHelper.LongParse(str[3]);
            if (length >= 5) nLevel = API.StringHelper.IntParse(str[4]);
            if (length >= 6) nPlayerCityCounts = API.StringHelper.IntParse(str[5]);
            if (length >= 7) strName = str[6];
            if (length >= 8) nTre_UnitScore = API.StringHelper.IntParse(str[7]);
            if (length >= 9) nBJ_Type = (BJType)API.StringHelper.IntParse(str[8]);
            if (length >= 10) nBJ_Level = API.StringHelper.IntParse(str[9]);
            if (length >= 11) nBJ_IsYear = API.StringHelper.IntParse(str[10]);
            if (length >= 12) nConquerScore = API.StringHelper.IntParse(str[11]);
        }
    }

    //个人统一分
    public class PersonalRankInfo_UniteScore : PersonalRankInfoBase
    {
        public PersonalRankInfo_UniteScore() { }

        public override void info(string value)
        {
            string[] str = API.StringHelper.Split(value, '|');
            int length = str.Length;
            // Unite score comes first, followed by grid, nobility, exploit, level and city count,
            // then name at 6 and wealth at 7; the BJ values and conquer score keep positions 8 to
            // 11.
            if (length >= 1) nTre_UnitScore = API.StringHelper.IntParse(str[0]);
            if (length >= 2) nGridAmount = API.StringHelper.IntParse(str[1]);
            if (length >= 3) nRankNobility = API.StringHelper.IntParse(str[2]);
            if (length >= 4) nExploitCur = API.StringHelper.LongParse(str[3]);
            if (length >= 5) nLevel = API.StringHelper.IntParse(str[4]);
            if (length >= 6) nPlayerCityCounts = API.StringHelper.IntParse(str[5]);
            if (length >= 7) strName = str[6];
            if (length >= 8) strPersonWealth = API.Tools.CurrencyToString(API.StringHelper.LongParse(str[7]));

            if (length >= 9) nBJ_Type = (BJType)API.StringHelper.IntParse(str[8]);
            if (length >= 10) nBJ_Level = API.StringHelper.IntParse(str[9]);
            if (length >= 11) nBJ_IsYear = API.StringHelper.IntParse(str[10]);
            if (length >= 12) nConquerScore = API.StringHelper.IntParse(str[11]);

        }
    }

    //个人征伐指数
    public class PersonalRankInfo_ConquerScore : PersonalRankInfoBase
    {
        public PersonalRankInfo_ConquerScore() { }

        public override void info(string value)
        {
            string[] str = API.StringHelper.Split(value, '|');
            int length = str.Length;
            // Conquer score comes first, then nobility, exploit, level, city count and grid. Name,
            // wealth, unite score and the BJ values each sit one place later than in the Nobility
            // layout, at 6, 7, 8 and 9 to 11.
            if (length >= 1) nConquerScore = API.StringHelper.IntParse(str[0]);
            if (length >= 2) nRankNobility = API.StringHelper.IntParse(str[1]);
            if (length >= 3) nExploitCur = API.StringHelper.LongParse(str[2]);
            if (length >= 4) nLevel = API.StringHelper.IntParse(str[3]);
            if (length >= 5) nPlayerCityCounts = API.StringHelper.IntParse(str[4]);
            if (length >= 6) nGridAmount = API.StringHelper.IntParse(str[5]);
            if (length >= 7) strName = str[6];
            if (length >= 8) strPersonWealth = API.Tools.CurrencyToString(API.StringHelper.LongParse(str[7]));
            if (length >= 9) nTre_UnitScore = API.StringHelper.IntParse(str[8]);
            if (length >= 10) nBJ_Type = (BJType)API.StringHelper.IntParse(str[9]);
            if (length >= 11) nBJ_Level = API.StringHelper.IntParse(str[10]);
            if (length >= 12) nBJ_IsYear = API.StringHelper.IntParse(str[11]);

        }
    }
}
