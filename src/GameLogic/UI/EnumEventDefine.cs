using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of the formation challenge panel as its service listens for them.
    /// </summary>
    public enum EnumEventDefine
    {
        AfterShowPanel = NewFormationChallengePanel.AFTER_SHOW_PANEL,
        ClosePanel = DispatchEventDefine.UIEVENT_CLOSE,
    }
}
