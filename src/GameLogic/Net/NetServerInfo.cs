/*
 * Keeps one shared NetServerInfo per server type, created on first request, and a static record of
 * which type is current, GameServer until SetCurServer changes it. UserLogin reads the user name
 * and password from the current entry.
 */
using System.Collections.Generic;

namespace Civilization.GameLogic.Net
{
    public class NetServerInfo
    {
        private static Dictionary<ServerType, NetServerInfo> mServerList = new Dictionary<ServerType, NetServerInfo>();
        private static ServerType curConnectServerType = ServerType.GameServer;

        public string strServerIP;
        public int iPort;
        public string strUserName;
        public string strPassword;

        public NetServerInfo()
        {
        }

        public enum ServerType
        {
            GameServer,
            FightServer
        }

        private ServerType mServerType;
        public ServerType currentServerType
        {
            get { return mServerType; }
            set { mServerType = value; }
        }

        public static NetServerInfo GetServer(ServerType type)
        {
            // Entries are created lazily and stored, so every call for a type returns the same
            // instance and changes to its fields persist for later callers.
            if (mServerList.ContainsKey(type))
            {
                return mServerList[type];
            }
            else
            {
                NetServerInfo info = new NetServerInfo();
                info.currentServerType = type;
                mServerList.Add(type, info);
                return info;
            }
        }

        public static NetServerInfo SetCurServer(ServerType type)
        {
            curConnectServerType = type;

            return GetServer(curConnectServerType);
        }

        public static NetServerInfo GetCurrentServer()
        {
            return GetServer(curConnectServerType);
        }
    }
}
