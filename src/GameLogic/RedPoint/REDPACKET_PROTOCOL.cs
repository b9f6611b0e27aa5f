namespace Civilization.GameLogic.RedPoint
{
    /// <summary>
    /// Where the fields of the red dot messages start: slot 0 is the packet id, slot 1 the custom
    /// command (409 for the red dot notice, 215 for the activity list), the fields follow at 2.
    /// </summary>
    public static class REDPACKET_PROTOCOL
    {
        public static class _BUBBLE_CS_STOCREDDOT
        {
            public const int _ = 2;
        }

        public static class _BUBBLE_CS_REFRESH_ACTIVITY_LIST
        {
            public const int _ = 2;
        }
    }

    /// <summary>
    /// Kinds of the red dot notice besides ActionNoticeType (0-4) and the welfare pages (10-12).
    /// </summary>
    public enum BubbleConstdefine
    {
        TYPE_NEW_ERA = 5,
        TYPE_WELFARE = 6,
        TYPE_BBS = 7,
    }
}
