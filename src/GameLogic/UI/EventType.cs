namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Click events the panels pass to their services; CE_CLICK carries the row or button event
    /// the panel re-sends (LocalItemCell.JumpTo, LoginActivityPanel.GETLOGINACTIVITYAWARD).
    /// </summary>
    public static class EventType
    {
        public const int CE_CLICK = 10001;
    }
}
