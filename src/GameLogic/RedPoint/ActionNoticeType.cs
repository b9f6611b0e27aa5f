namespace Civilization.GameLogic.RedPoint
{
    /// <summary>
    /// Kinds of the server's action notice (FUN_API_NET_CLIENT_CMD_ACTION_NOTICE), read from index
    /// 2 of the notice; each lights the red point of its activity.
    /// </summary>
    public enum ActionNoticeType
    {
        ACTION_NOTICE_TYPE_FIRST_PAY = 0,
        ACTION_NOTICE_TYPE_FUND = 1,
        ACTION_NOTICE_TYPE_GROWTH_FUND = 2,
        ACTION_NOTICE_TYPE_SEVEN_DAY = 3,
        ACTION_NOTICE_TYPE_ARMY_ADJUST = 4,
    }
}
