using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Requests of the fort and taxation services, as ClientMsgDefine numbers them.
    /// </summary>
    public enum NetMessage
    {
        C2S_MSG_TAXATION = ClientMsgDefine.CLIENT_CUSTOMMSG_TAXATION,
        C2S_MSG_FORT = ClientMsgDefine.CLIENT_CUSTOMMSG_FORT,
    }
}
