namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of the alliance application rows to their list; only these names carry them,
    /// numbered in order.
    /// </summary>
    public static class EventTypeUI
    {
        public const int EventTypeClickOnNameApply = 0;
        public const int EventTypeClickOnMainPos = 1;
        public const int EventTypeSendMsgApply = 2;
    }
}
