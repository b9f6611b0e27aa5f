using ClientNet;

namespace Civilization.GameLogic.Net
{
    /// <summary>
    /// The connection events of the game socket that NetGameConnect listens to.
    /// </summary>
    public static class SockCallbackType
    {
        public const int CLOSE = NetEventCode.on_close;

        public const int CONNECT_BLOCK = NetEventCode.on_connect_block;

        public const int CONNECT_FAIL = NetEventCode.on_connect_fail;

        public const int CONNECTED = NetEventCode.on_connected;
    }
}
