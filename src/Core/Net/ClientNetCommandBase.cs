using Civilization.GameLogic.Define;

namespace Civilization.Core.Net
{
    /// <summary>
    /// Server custom message ids the net layer's users register under these names.
    /// </summary>
    public enum ClientNetCommandBase
    {
        // 活动红点通知
        FUN_API_NET_CLIENT_CMD_ACTION_NOTICE = ServerMsgDefine.SERVER_CUSTOMMSG_NEW_NOTIFY,
    }
}
