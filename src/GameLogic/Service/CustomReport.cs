namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Reporting a player, sent on the player message (ENetWorkCmd.C2G_CUSTOM).
    /// </summary>
    public static class CustomReport
    {
        /// <summary>
        /// Sub-messages of the player message besides the notice change (1) and the notice and
        /// profile query (2).
        /// </summary>
        public enum ECustomReport
        {
            CUTSOM_REPORT = 3,
        }
    }
}
