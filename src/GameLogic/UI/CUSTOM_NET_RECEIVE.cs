using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Message ids the login activity part listens for.
    /// </summary>
    public enum CUSTOM_NET_RECEIVE
    {
        RECEIVE_SERVER_CODE_LOGIN_REWARD = ServerMsgDefine.SERVER_CUSTOMMSG_LOGIN_REWARD,
    }
}
