/*
 * Plain data classes for alliance player info. NationPromInfo holds per-category counts and two
 * flags, and two member record types share one base class.
 */
namespace Civilization.GameLogic.Service
{
	public class NationPromInfo
	{
        public int CityCount;

        public int EliminaCountryCount;
        public int EliminaAllianceCount;
        public int EliminaDuchyCount;
        public int EliminaRealmCount;
        public int EliminaEmpireCount;
        public int EliminaSuperEmpireCount;
        public int EliminaOverlordCount;

        public bool RankLimit;
        public bool Opera;

        public int LvLimitCityCount;
	}

    /// <summary>
    /// Adds a position name, a position type and an operated flag to the fields inherited from
    /// MemberBase.
    /// </summary>
    public class MemberInfo : MemberBase
    {
        public string PositionName;
        public int PositionType;
        public bool Operated;
    }

    /// <summary>
    /// Adds only a Leader integer to the fields inherited from MemberBase.
    /// </summary>
    public class GroupMemberInfo : MemberBase
    {
        public int Leader;
    }
    /// <summary>
    /// Holds the fields common to both member types: name, contribution, exploit and attack-score
    /// totals and weekly values, position, level and main coordinates.
    /// </summary>
    public class MemberBase
    {
        public  string Name;
        public  int TotalContri;
        public  int WeekContri;
        public  int TotalExploit;
        public  int WeekExploit;
        public int Influence;
        public int Area;
        public int MainPosX;
        public int MainPosY;
        public int Identity;
        public string GroupName;
        public int PositionID;
        public long DemiseTime;
        public int Level;
        public int Nobility;
        public int WeekAtkScore;
        public int HistoryAtkScore;
    }
}
