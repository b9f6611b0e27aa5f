using Civilization.GameLogic.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of the conscription confirm panel as its service listens for them.
    /// </summary>
    public static class ConfirmConscriptPanelEvent
    {
        public const int CONFIRMCONSCRIPT_CONFIRM = ConfirmConscriptPanel.ConfirmConscriptEvent;
        public const int CONFIRMCONSCRIPT_AFTER_SHOW = ConfirmConscriptPanel.AFTER_SHOW_PANEL;
        public const int CONFIRMCONSCRIPT_CLOSE = EUIEventType.CLOSE;
    }
}
