namespace Civilization.GameLogic.Net
{
    /// <summary>
    /// Holds the stages of the connection to the game server: the gateway question, the game
    /// socket, the login and the reconnect after a dropped link.
    /// </summary>
    public class ConnectManager
    {
        public NetGatewayConnect Gateway { get; private set; }

        public NetGameConnect ConnectGame { get; private set; }

        public NetLoginConnect LoginGame { get; private set; }

        public NetBlockConnect Block { get; private set; }

        public ConnectManager()
        {
            Gateway = new NetGatewayConnect();
            ConnectGame = new NetGameConnect();
            LoginGame = new NetLoginConnect();
            Block = new NetBlockConnect();
        }

        public void Init()
        {
            ConnectGame.RegistCallback();
            LoginGame.RegistCallback();
        }

        /// <summary>
        /// Back at login: the socket is closed and every handler bound once again.
        /// </summary>
        public void Reset()
        {
            Block.StopConnect();
            ConnectGame.Reset();
            LoginGame.Reset();
        }

        public void Clear()
        {
            Block.StopConnect();
            ConnectGame.UnRegistCallback();
            LoginGame.UnRegistCallback();
        }

        public void Destroy()
        {
            Block.Destroy();
            ConnectGame.Destroy();
            LoginGame.Destroy();
        }
    }
}
