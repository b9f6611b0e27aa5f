using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.Net
{
    /// <summary>
    /// Server custom message ids under the names some services register for them.
    /// </summary>
    public enum NetReciveID
    {
        SC_Custom_Nobility = ServerMsgDefine.SERVER_CUSTOMMSG_NOBILITY,
        SC_Custom_Notice = ServerMsgDefine.SERVER_CUSTOMMSG_NOTICE,
    }
}
