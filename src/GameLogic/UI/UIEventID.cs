using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events that recruiting, ranking, record and selection panels raise to their services.
    /// </summary>
    public enum UIEventID
    {
        CLICK_HEROBG,
        CLICK_HEROGETCARD,
        ON_PANEL_CLOSE,
        OPEN_DROPCARDSLIST,
        OPEN_HEROCARDINFO,
        OPEN_PUBINTERACT,
        OPEN_SHOP,
        /// <summary>
        /// RankPanel.CLICK_SHOWALLIANCE.
        /// </summary>
        SELECTED_ALLIANCE = 1001,
        /// <summary>
        /// RankPanel.CLICK_SHOWPERSONAL.
        /// </summary>
        SELECTED_PERSONAL = 1002,
        /// <summary>
        /// The confirm button: RecruitPanel.RecruitSoldier, QQWelfarePanel.ClosePanelEvent.
        /// </summary>
        OK = 10001,
        /// <summary>
        /// The panel has been shown (IPanel.OnShow).
        /// </summary>
        AFTER_SHOW = DispatchEventDefine.PANELEVENT_SHOW,
        /// <summary>
        /// The panel asks to be closed.
        /// </summary>
        CLOSE = DispatchEventDefine.UIEVENT_CLOSE,
    }
}
