using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Trade house task requests of the task service. The operation code is the first value.
    /// </summary>
    public enum DNResMsgType
    {
        CODE_C2S_REQ_TRADE_HOUSE_NEW_TASK = ClientMsgDefine.CLIENT_CUSTOMMSG_NEW_REGION + 1,
        CODE_C2S_REQ_TRADE_HOUSE_SELECT_OPT = ClientMsgDefine.CLIENT_CUSTOMMSG_NEW_REGION + 2,
    }
}
