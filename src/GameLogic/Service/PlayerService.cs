namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Sub-messages of the player message, after the notice ones LordPanelService sends (1 and 2).
    /// </summary>
    public static class PlayerService
    {
        public enum SC_SUB_MSG
        {
            SC_SUB_MSG_QUERY_RESLIMIT = 3,
        }
    }
}
