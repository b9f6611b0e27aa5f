namespace Civilization.GameLogic
{
    /// <summary>
    /// A battle's outcome as the server sends it. The UI strings UI_BattleResult_1 to _5 name
    /// Win, Failure, Draw, ALL_DIE and NoFight in that order.
    /// </summary>
    public enum FightResultType
    {
        NULL = 0,
        Win = 1,
        Failure = 2,
        Draw = 3,
        ALL_DIE = 4,
        NoFight = 5,
        Strike = 6,
    }

    /// <summary>
    /// Whether a battle report's battle took the place it was fought over.
    /// </summary>
    public enum AttackResult
    {
        BATTLE_REPORT_NOT_OCCUPY = 0,
        BATTLE_REPORT_IS_OCCUPY = 1,
        BATTLE_REPORT_IGNORE_OCCUPY = 2,
    }

    /// <summary>
    /// The state of a report's unfold arrow in the report list.
    /// </summary>
    public enum BattleReportArrowState
    {
        None = 0,
        AlreadyGetServerInfo = 1,
        ClickShowSubItem = 2,
    }

    /// <summary>
    /// The kind of spy search going on for barbarians; none until one starts.
    /// </summary>
    public enum SpyType
    {
        NONE = 0,
    }
}
