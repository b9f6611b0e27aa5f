namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Event ids that panels share.
    /// </summary>
    public static class GameConst
    {
        /// <summary>
        /// The panel's close button was clicked.
        /// </summary>
        public const int BUTTON_CLOSE = 99001;
    }
}
