namespace Civilization.GameLogic.Define
{
    /// <summary>
    /// Events a panel raises to its service.
    /// </summary>
    public enum GameEvent
    {
        /// <summary>
        /// The panel asks to be closed; the services listen for 99001.
        /// </summary>
        CLOSE_THIS_PANEL = 99001,
    }
}
