using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Function switch notices under the names the function switch manager uses, as
    /// ServerMsgDefine numbers them.
    /// </summary>
    public enum EBackCode
    {
        SC_FUNCTION_SWITCH = ServerMsgDefine.SERVER_CUSTOMMSG_SWITCH_STATE,
        SC_UPDATE_LIST = ServerMsgDefine.SERVER_CUSTOMMSG_SWITCH_MODULE_QUERY,
    }
}
