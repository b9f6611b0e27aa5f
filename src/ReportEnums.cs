/// <summary>
/// Battle report enums: where a report view was opened from, report categories, server sub-message
/// ids, query filters and the attack or defend side.
/// </summary>
public enum ReportFrom
{
    Report_Table = 0,
    World_Chat = 1,
    MainPanel = 2,
    MainTips = 3,
    BattleOver = 4,
    AliBattle = 5,
    ArenaBattle = 6,
    GuideBattle = 7,
    InnerCity = 8,
    GeneralChallenge = 9,
    FormationChallenge = 10,
}

public enum ReportType
{
    BATTLE_REPORT_TYPE_PERSONALLY = 0,
    BATTLE_REPORT_TYPE_LEAGUE = 1,
    BATTLE_REPORT_TYPE_FAVORITES = 2,
    BATTLE_REPORT_TYPE_CHAT = 3,
    GWAR_REPORT_TYPE_GWAR = 4,
    SILVER_STLORAGE_REPORT_TYPE_TREASURE = 5,
}

public enum SCSubMsgReport
{
    SC_SUB_MSG_SEND_INTRO_REPORTS = 1,
    SC_SUB_MSG_SEND_REPORT_DETAIL_INFO = 2,
    SC_SUB_MSG_SEND_REPORT_COLLECT = 3,
    SC_SUB_MSG_SEND_REPORT_NO_COLLECT = 4,
    SC_SUB_MSG_SEND_REPORT_ALL_READ = 5,
    SC_SUB_MSG_SEND_REPORT_DETAIL_CHAT = 6,
    SC_SUB_MSG_SEND_REPORT_OVERLAY = 7,
    /// <summary>
    /// Server report sub-message ids run consecutively from 1 to 8.
    /// </summary>
    SC_SUB_MSG_SEND_REPORT_BY_UID = 8,
}

public enum SendType
{
    /// <summary>
    /// QUERY_BATTLE_REPORT_TYPE at 0 precedes the ALL, ATTACK and DEFEND filters at 1 to 3.
    /// </summary>
    QUERY_BATTLE_REPORT_TYPE = 0,
    QUERY_REPORT_TYPE_ALL = 1,
    QUERY_REPORT_TYPE_ATTACK = 2,
    QUERY_REPORT_TYPE_DEFEND = 3,
}

public enum ShowAttack
{
    Attack = 0,
    Defend = 1,
}
