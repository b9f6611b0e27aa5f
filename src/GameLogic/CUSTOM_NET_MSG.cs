using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Alliance building requests under the name the alliance building panel uses: the fort
    /// message alliance buildings are built through.
    /// </summary>
    public enum CUSTOM_NET_MSG
    {
        C2G_ALLIANCE_OPERATION_BUILD = ClientMsgDefine.CLIENT_CUSTOMMSG_FORT,
    }
}
