namespace Civilization.GameLogic
{
    /// <summary>
    /// Leading type of the push message (349): 0 registers the push token, the layout the login
    /// sends too.
    /// </summary>
    public enum PushPanelNoticeType
    {
        NoticeType_Token = 0,
    }
}
