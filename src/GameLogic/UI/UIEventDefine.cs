using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of panels and their lists as their services name them.
    /// </summary>
    public static class UIEventDefine
    {
        public const int BUBBLE_OFF_COLLECT_GOTO = CollectPosPanel.CLICK_GOTO;
        public const int BUBBLE_OFF_COLLECT_SHARE = CollectPosPanel.CLICK_SHARE;
        public const int BUBBLE_OFF_COLLECT_DELETE = CollectPosPanel.CLICK_DELETE;
        public const int BUBBLE_OFF_COLLECT_SUB = CollectPosSubPanel.CLICK_COLLECT;
        /// <summary>
        /// The draw rolls panel's close button.
        /// </summary>
        public const int BUBBLE_OFF_COMMONTITLEFUNC01 = CommonDrawRollsPanel.DrawRollsPanelOnClickEvent;
        public const int DRAWROLLS_EVENT_GETREWARD = CommonDrawRollsPanel.DrawRollsPanelOnGetRewardEvent;
        public const int SelectGeneralBack = TrainGeneralPanel.SelectGeneralBackEvent;
        public const int OnTrainGeneralPanelOnShow = TrainGeneralPanel.TrainGeneralPanelOnShow;
        public const int OnSingleBtnClick = TrainGeneralPanel.SingleBtnClickEvent;
        public const int OnContinueBtnClick = TrainGeneralPanel.ContinueBtnClickEvent;
        /// <summary>
        /// A row of the saved army list asks for its army (ArmyPanel.QUERYARMYINFO).
        /// </summary>
        public const int UIEVENT_ARMYFOMATION_QUERYARMYINFO = ArmyPanel.QUERYARMYINFO;
        /// <summary>
        /// The panel has been shown (IPanel.OnShow).
        /// </summary>
        public const int ON_SHOW_VIEW_AFTER = DispatchEventDefine.PANELEVENT_SHOW;
        public const int UI_SHOW_FADE_ANIM_FINISH = DispatchEventDefine.PANELEVENT_SHOW;
        /// <summary>
        /// The panel asks to be closed.
        /// </summary>
        public const int CLOSE_VIEW = DispatchEventDefine.UIEVENT_CLOSE;
        public const int BUBBLE_OFF_COMMONSAVE01 = DispatchEventDefine.UIEVENT_CLOSE;
        public const int Home_CloseHeroUpPanel = DispatchEventDefine.UIEVENT_CLOSE;
        public const int UIEVENT_ARMYFOMATION_CLOSESAVEARMYPANEL = DispatchEventDefine.UIEVENT_CLOSE;
    }
}
