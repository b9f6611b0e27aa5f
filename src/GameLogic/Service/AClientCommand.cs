using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Requests of the hero talent service, as ClientMsgDefine numbers them.
    /// </summary>
    public enum AClientCommand
    {
        CLIENT_QUERY_INNERTALENTLVCHANGE = ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_BOOK,
    }
}
