namespace Civilization.GameLogic.Define
{
    /// <summary>
    /// Close requests a panel raises to its service.
    /// </summary>
    public enum CloseEventIDDefine
    {
        /// <summary>
        /// The panel's own close button; the same id as GameEvent.CLOSE_THIS_PANEL.
        /// </summary>
        CloseInEvent = GameEvent.CLOSE_THIS_PANEL,
    }
}
