using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Replies the hero talent service listens for, as ServerMsgDefine numbers them.
    /// </summary>
    public enum AServerCommand
    {
        SERVER_QUERY_GETTALENTFREEINFO = ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_BOOK,
    }
}
