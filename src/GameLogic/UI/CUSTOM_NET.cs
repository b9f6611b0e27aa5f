using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Message ids the login activity part sends.
    /// </summary>
    public enum CUSTOM_NET
    {
        REQ_LOGIN_REWARD = ClientMsgDefine.CLIENT_CUSTOMMSG_LOGIN_REWARD,
    }
}
