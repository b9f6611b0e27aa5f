/*
 * Finds and connects to a game server in two stages. ConnectToGateway opens a text socket to the
 * chosen server, asks it for a member server along with the client version, and starts a
 * half-second polling timer. The text socket callbacks only record the outcome in
 * miRecieveMemberType and update the current server's address. On each tick the timer reads that
 * field: on success it calls ConnecToMember to open the game connection, and on error it closes
 * the wait panel and shows a message. ConnecToMember can also be called directly with a stored
 * NetServerInfo, which skips the gateway step.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils;
using SysUtils;
using UnityEngine;
namespace Civilization.GameLogic.Net
{
    public class NetGatewayConnect
    {
        /// <summary>
        /// Outcome of the gateway exchange; the socket callbacks write it, and CheckConnectToMember
        /// consumes it and resets it to None.
        /// </summary>
        private enum GatewayState
        {
            None = 0,

            Succeed = 1,

            VersionError = 2,

            ConnectError = -1,

            ConnectNameError = -2,
        }

        private GatewayState miRecieveMemberType = GatewayState.None;

        private const string CheckServerListenKey = "CheckServerListen";

        public bool ConnectToGateway(string strServerIP, int iPort, string strUserName, string strPassword)
        {
            LogHelper.Log("ConnectTo :: ", strServerIP, " ", iPort, " ", strUserName);

            // An empty IP, or one ServerStateManager does not know, returns false before any state
            // changes or the timer starts.
            if (!string.IsNullOrEmpty(strServerIP))
            {
                Core.Net.ServerInfo serverInfo = Core.Net.ServerStateManager.GetInstance().GetServerByIP(strServerIP);
                if (serverInfo == null)
                {
                    return false;
                }
                // Makes a GameServer entry current and stores the credentials on it; the gateway
                // reply later replaces only its IP and port.
                NetServerInfo netServerInfo = NetServerInfo.SetCurServer(NetServerInfo.ServerType.GameServer);
                netServerInfo.strServerIP = strServerIP;
                netServerInfo.iPort = iPort;
                netServerInfo.strUserName = strUserName;
                netServerInfo.strPassword = strPassword;

                GameNetData.ValidateString = string.Empty;

                Config.serverName = serverInfo.Name;

                // Polling starts before the socket connects, so whatever outcome a callback sets
                // is picked up on a later tick.
                Helper.Timer.CreateRepeatTimer(CheckServerListenKey, 0.5f, CheckConnectToMember);

                ClientNet.TextSock additional = new ClientNet.TextSock(OnTextSockConnected, OnTextSockConnectFailed, OnTextSockRecieveData);
                // Returns the text socket's Connect result; the member-server outcome arrives
                // later through the callbacks and the timer.
                return additional.Connect(netServerInfo.strServerIP, netServerInfo.iPort);
            }
            return false;
        }

        private void OnTextSockConnected(ClientNet.TextSock textSock)
        {
            LogHelper.Log("OnTextSockConnected");
			// Sent once the gateway socket opens; the local version lets the gateway answer with
			// version_error.
			string strEncodedCmdMsg = "svrlist " + Config.LocalNumberVersion;
			if (!textSock.Send(strEncodedCmdMsg))
            {
                LogHelper.LogWarning("textSock Send failed");
            }
        }

        private void OnTextSockConnectFailed(ClientNet.TextSock textSock)
        {
            LogHelper.Log("OnTextSockConnectFailed:", textSock);
			textSock.Disconnect();
			// Reported as a connect failure on the next poll tick.
			miRecieveMemberType = GatewayState.ConnectError;
        }

        private void OnTextSockRecieveData(ClientNet.TextSock textSock, ref VarStore args)
        {
			// Empty replies are ignored and leave the state unchanged, so polling continues;
			// commands other than svrlist and version_error are ignored too.
			int iCount = args.GetCount();
			if (iCount <= 0)
            {
                LogHelper.LogWarning("OnTextSockRecieveData param null");
				return;
            }

            string strCmdType = args.GetString(0);

            if (strCmdType.Equals("svrlist"))
            {
                // Reply fields by position: name, IP, port, and a busy value that is only logged.
                string strServerName = args.GetString(1);
                string strServerIp = args.GetString(2);
                int iPort = args.GetInt(3);
                int iBusy = args.GetInt(4);
                LogHelper.LogWarning(strServerName, "|", strServerIp, "|", iPort, "|", iBusy);
                // The gateway socket closes as soon as the list reply arrives, because the game
                // connection goes to the returned address.
                textSock.Disconnect();

                NetServerInfo netServerInfo = NetServerInfo.GetCurrentServer();
                netServerInfo.strServerIP = strServerIp;
                netServerInfo.iPort = iPort;

                // An empty server name counts as failure, even though the address has already been
                // written to the current server.
                if (string.IsNullOrEmpty(strServerName))
                {
                    miRecieveMemberType = GatewayState.ConnectNameError;
                }
                else
                {
                    miRecieveMemberType = GatewayState.Succeed;
                }
            }
            else if (strCmdType.Equals("version_error"))
            {
                miRecieveMemberType = GatewayState.VersionError;
            }
        }

        private void CheckConnectToMember(VarStore varStore)
        {
            // While the state is None, the timer keeps running and checks again every half second.
            switch (miRecieveMemberType)
            {
                case GatewayState.Succeed:
                    // Each outcome resets the state and destroys the timer before acting, so it is
                    // handled once.
                    miRecieveMemberType = GatewayState.None;
                    Helper.Timer.DestroyTimer(CheckServerListenKey);
                    ConnecToMember(NetServerInfo.GetCurrentServer());
                    break;
                case GatewayState.ConnectNameError:
                case GatewayState.ConnectError:
                    miRecieveMemberType = GatewayState.None;
                    Helper.Timer.DestroyTimer(CheckServerListenKey);
                    API.CommonUI.CloseWaitPanel();
                    API.CommonUI.ShowMsgBox(API.Text.GetSysString("sys_connectFailed"), MessageBoxType.OK);
                    break;
                case GatewayState.VersionError:
                    miRecieveMemberType = GatewayState.None;
                    Helper.Timer.DestroyTimer(CheckServerListenKey);
                    API.CommonUI.CloseWaitPanel();
                    API.CommonUI.ShowMsgBox(API.Text.GetSysString("sys_connect_version"), MessageBoxType.OK);
                    break;
                default:
                    break;
            }
        }

        public bool ConnecToMember(NetServerInfo server)
        {
            return ConnecToMember(server.strServerIP, server.iPort, server.strUserName, server.strPassword);
        }

        private bool ConnecToMember(string strServerIP, int iPort, string strUserName, string strPassword)
        {
            LogHelper.Log("ConnecToMember :: ", strServerIP, " ", iPort, " ", strUserName);

            // The target and credentials are stored in GameNetData before connecting, whatever the
            // result.
            GameNetData.ServerIp = strServerIP;
			GameNetData.User = strUserName;
			GameNetData.Password = strPassword;
			GameNetData.Port = iPort;

			// Login info for fxVerify is recorded only when Helper.Net.Connect returns true.
			if (Helper.Net.Connect(strServerIP, iPort, GetNetSysInfo()))
			{
				ClientNet.fxVerify.SetLoginInfo(strServerIP, iPort);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Maps a network type to the descriptor string passed to Helper.Net.Connect: the GPRS
		/// types give the mobile string, WIFI gives "Wifi,Cable", and anything else gives
		/// "Unreachable". The type is set to WIFI within this method.
		/// </summary>
		private string GetNetSysInfo()
		{
			NetStateType netType = NetStateType.WIFI;
			if (netType == NetStateType.GPRS2 ||
                netType == NetStateType.GPRS3 ||
                netType == NetStateType.GPRS4)
			{
				return "2G,3G,4G";
			}
			else if (netType == NetStateType.WIFI)
			{
				return "Wifi,Cable";
			}
			else
			{
				return "Unreachable";
			}
		}
    }
}
