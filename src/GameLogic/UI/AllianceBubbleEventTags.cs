namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of the alliance member and group rows to their lists; the lists hand them on as they
    /// are, so each carries the id the member panel listens for.
    /// </summary>
    public enum AllianceBubbleEventTags
    {
        ViewMemberInfo = AllianceMember.ON_CLICK_NAME,
        OpenCityUI = AllianceMember.ON_CLICK_MAINPOS,
        Manager = AllianceMember.ON_CLICK_MANAGER,
        GroupSwitch = AllianceMember.ON_CLICK_GROUP_NAME,
    }
}
