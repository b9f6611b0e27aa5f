using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.Net
{
    /// <summary>
    /// Custom message ids under the names some services send and receive them by.
    /// </summary>
    public enum ENetWorkCmd
    {
        C2S_JOIN_EVENT = ClientMsgDefine.CLIENT_CUSTOMMSG_AREA_UNLOCK,
        C2S_CLIENT_ACT = ClientMsgDefine.CLIENT_CUSTOMMSG_LOGIN_REWARD,
        C2G_CUSTOM = ClientMsgDefine.CLIENT_CUSTOMMSG_PLAYER,
        C2S_ALLIANCE = ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD,
        SC_RESFORCE_GET = ServerMsgDefine.SERVER_CUSTOMMSG_AREA_UNLOCK,
        SC_CLIENT = ServerMsgDefine.SERVER_CUSTOMMSG_LOGIN_REWARD,
        S2C_ALLIANCE = ServerMsgDefine.SERVER_CUSTOMMSG_GUILD,
    }
}
