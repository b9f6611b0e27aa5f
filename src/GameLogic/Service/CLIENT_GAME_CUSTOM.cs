using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Requests of the reserve troop recruiting panel, as ClientMsgDefine numbers them.
    /// </summary>
    public enum CLIENT_GAME_CUSTOM
    {
        C2S_MSG_RECRUIT = ClientMsgDefine.CLIENT_CUSTOMMSG_REDIF,
    }
}
