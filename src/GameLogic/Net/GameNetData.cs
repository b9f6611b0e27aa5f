namespace Civilization.GameLogic.Net
{
    /// <summary>
    /// What the current connection to the game server was made with and what the server told of
    /// itself: address, account, the login validate string, and the chat server's address.
    /// </summary>
    public static class GameNetData
    {
        public static string ServerIp = string.Empty;

        public static int Port;

        public static int ServerId;

        public static string User = string.Empty;

        public static string Password = string.Empty;

        public static string ValidateString = string.Empty;

        public static string SnailAccount = string.Empty;

        public static string RoleName = string.Empty;

        public static string ChatAddr = string.Empty;

        public static int ChatPort;
    }
}
