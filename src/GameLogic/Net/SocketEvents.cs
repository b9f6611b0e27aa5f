namespace Civilization.GameLogic.Net
{
    /// <summary>
    /// Custom message ids of the connection itself, beside the heartbeat (17, NetSystem).
    /// </summary>
    public static class SocketEvents
    {
        // 客户端切到后台
        public const int ONAPPLICATIONPAUSE = 18;
    }
}
