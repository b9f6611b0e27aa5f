using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of the army choosing, training and system panels as their services listen for them.
    /// Each takes the id its panel raises it with; the tips and wait panels' own, which only these
    /// names carry, are numbered in order.
    /// </summary>
    public enum EventID
    {
        SYSTEMTIPS_OPENED,
        SYSTEMTIPS_DONE,
        SYSTEMWAIT_PANEL_ON_SHOW,
        NETWORK_TIMEOUT,
        EVENT_STUDYSINGULARITY = ChooseArmyPanel.CLICK_STUDY_SINGULARITY,
        EVENT_SHOWARMYINFO = ChooseArmyPanel.CLICK_SHOWARMYGENERAL,
        EVENT_TRANSPORT = ChooseArmyPanel.CLICK_SHOW_TRANSPORT,
        EVENT_AVTIVE_GUIDE = ChooseArmyPanel.CLICK_CREATE_ARMY,
        RET_SELECT_HERO = STrainGeneralPanel.SelectGeneralBackEvent,
        BTN_PANEL_ON_SHOW = STrainGeneralPanel.STrainGeneralPanelOnShow,
        SINGLE_BTN_SELECT_CLICK = STrainGeneralPanel.SingleBtnClickEvent,
        FINISH_PANEL_UI = SystemBroadCastPanel.OnFinish,
        REPAIR_BUTTON = SystemSettingPanel.REPAIR_GAME_DATA,
        REPLAY_SWITCHKIT = SystemSettingPanel.REPLAYKIT_SWITCH,
        SYSYBROADCAST_STRAT = DispatchEventDefine.PANELEVENT_START,
        EVENT_PANEL_INTO = DispatchEventDefine.PANELEVENT_SHOW,
        SYSTEMBROADCAST_OPENED = DispatchEventDefine.PANELEVENT_SHOW,
        EVENT_SURE_BUTTONUP = DispatchEventDefine.UIEVENT_CLOSE,
        CLOSE_PANEL_UI = DispatchEventDefine.UIEVENT_CLOSE,
    }
}
