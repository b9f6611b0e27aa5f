/*
 * Gives local names to event numbers defined elsewhere, so each value here is only an alias and
 * changes whenever its source changes.
 */
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Event ids that panels and cells raise under a name while their owners listen on the number.
    /// </summary>
    public enum EPanelEventType
    {
        /// <summary>
        /// This name and the next two share DispatchEventDefine.UIEVENT_CLOSE, so they compare
        /// equal as numbers.
        /// </summary>
        TALENT_LEARN_CLOSE_CLICK = DispatchEventDefine.UIEVENT_CLOSE,
    }

    public enum UIEventEnum
    {
        WINDOW_CloseSelf = DispatchEventDefine.UIEVENT_CLOSE,
    }

    public static class AssistEvent
    {
        public const int OnAssistSkillInfoPanelClose = DispatchEventDefine.UIEVENT_CLOSE;
    }

    public static class CityEvent
    {
        public const int OnChooseAssistJob = AssistLearnPanel.ON_CHOICE_ASSIST_JOB;
    }

    public static class DragEventDefine
    {
        /// <summary>
        /// Unlike its neighbours this one is a literal, not tied to any other constant.
        /// </summary>
        public const int OnClickReturn = 0x17fa1;   // FormationService.OnClickPanel
    }

    public enum FreeInternalTreeEventType
    {
        onClickTalentPoint = FreeTalentPointCell.ON_CLICK,
    }

    public enum FreeTalentEventType
    {
        onShowUpgradeEffect = FreeTalentPointCell.ON_SHOW_UNLOCK_EFFECT,
    }

    public enum AllianceDemiseEvent
    {
        RefreshList = AllianceMember.ON_DEMISE_OVER,
    }
}
