namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of the alliance activity panel as its service listens for them.
    /// </summary>
    public enum AllianceActivityBubbleEventType : uint
    {
        /// <summary>
        /// The panel is shown, a frame after it opens.
        /// </summary>
        Create = AllianceActivityPanel.AllianceActivityPanelOnNextFrameShow,
        Close = AllianceActivityPanel.OnCloseAllianceActivityPanel,
        ActivityShowTimeBtnClick = AllianceActivityPanel.OnShowTimeBtnClickEvent,
        ActivityRankBtnClick = AllianceActivityPanel.OnRankBtnClickEvent,
        ActivityRankBtnClick2 = AllianceActivityPanel.OnRankBtnClickEvent2,
        /// <summary>
        /// An activity of the menu is chosen (a row click, or the panel choosing one itself).
        /// </summary>
        ActivityMenuClick = 20001,
    }
}
