using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Building construction notices under the name the main city scene uses.
    /// </summary>
    public enum CUSTOM_MESSAGE
    {
        CM_MOVESERVICE = ServerMsgDefine.SERVER_CUSTOMMSG_BUILDING,
    }
}
