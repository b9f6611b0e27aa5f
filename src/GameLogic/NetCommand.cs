using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Custom messages under the names the common message, bookmark and draw rolls services use,
    /// each the number ClientMsgDefine (sent) or ServerMsgDefine (received) gives the same message.
    /// </summary>
    public enum NetCommand
    {
        /// <summary>
        /// The draw rolls reward reply; no define numbers it, so it takes the first value.
        /// </summary>
        SC_SUB_MSG_NEW_RECV_CHALLENGE_MSG_LOTTERY_GET_REWARD,
        SC_EVENT_MSG_SYSTEM_INFO = ServerMsgDefine.SERVER_CUSTOMMSG_SYSINFO,
        SC_SEND_MSG_NOTIFY_CLOSE_DOWN = ServerMsgDefine.SERVER_CUSTOMMSG_CLOSE_SERVER,
        /// <summary>
        /// The server closes the connection, with its reason.
        /// </summary>
        SC_EVENT_MSG_DISCONNECT_CLIENT_RESON = ServerMsgDefine.SERVER_CUSTOMMSG_CONNECT_CLOSE,
        SC_EVENT_MSG_APP_TO_BACKGROUND = ServerMsgDefine.SERVER_CUSTOMMSG_BACKGROUND,
        /// <summary>
        /// Bookmarks go on the region message: sub message 2 adds, 3 deletes.
        /// </summary>
        CS_SEND_MSG_UED_HAND_COMMONSAVE_POINT = ClientMsgDefine.CLIENT_CUSTOMMSG_REGION,
        CS_SEND_MSG_DEL_MY_COMMONSAVE_POINT = ClientMsgDefine.CLIENT_CUSTOMMSG_REGION,
        SC_RECV_MSG_WORLD_REGION_INFO = ServerMsgDefine.SERVER_CUSTOMMSG_REGION,
        CS_SEND_MSG_NEW_CHALLENGE_LOTTERY_GET_LOTTERY = ClientMsgDefine.CLIENT_CUSTOMMSG_LOTTERY,
    }
}
