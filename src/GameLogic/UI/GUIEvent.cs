using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of the alliance fort entrance and diplomacy panels as their services listen for them.
    /// </summary>
    public enum GUIEvent
    {
        SendMsg = AllianceDiplomacyPanel.SEND_CSMSG_ALLIANCE,
        Click = AllianceFortEntrancePanel.CLICK_QUERYEXTEND,
        ClickAllianceName = AllianceDiplomacyPanel.ON_CLICK_ALLIANCENAME,
        ShowPanel = DispatchEventDefine.PANELEVENT_SHOW,
        Close = DispatchEventDefine.UIEVENT_CLOSE,
    }
}
