using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Requests under the names the vitality part uses, as ClientMsgDefine numbers them.
    /// </summary>
    public enum CClientSub
    {
        Activity = ClientMsgDefine.CLIENT_CUSTOMMSG_DAILY_VITALITY,
    }
}
