namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of the alliance member and group rows to their lists; only these names carry them,
    /// numbered in order.
    /// </summary>
    public enum AllianceBubbleEventTags
    {
        ViewMemberInfo,
        OpenCityUI,
        Manager,
        GroupSwitch,
    }
}
