namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Which personal battle reports a list shows or a query asks for. The attack and defend values
    /// are those of a report's sub type (0 attack, 1 defend).
    /// </summary>
    public enum AttackType
    {
        BATTLE_REPORT_SUB_TYPE_ATTACK = 0,
        BATTLE_REPORT_SUB_TYPE_DEFEND = 1,
        ALL = 2,
        LAST = 3,
    }

    /// <summary>
    /// The kind of battle a report or a fight belongs to: a challenge exercise, an unlock fight or
    /// an arena fight.
    /// </summary>
    public enum BattleType
    {
        BT_NONE = 0,
        BT_YANWU = 1,
        BT_UNLOCK = 2,
        BT_ARENA = 3,
    }
}
