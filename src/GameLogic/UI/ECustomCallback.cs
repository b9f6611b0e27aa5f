using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The map message's city declaration query and the replies the city styles read, as
    /// ClientMsgDefine and ServerMsgDefine number them; the declaration check is the map
    /// message's forced-declaration query, asked and answered under one sub message.
    /// </summary>
    public enum ECustomCallback
    {
        CityDeclare = Service.WorldSceneService.CS_SUB_MSG_FORCEFULLY_DECLARE_QUERY,
        QueryCustom = ClientMsgDefine.CLIENT_CUSTOMMSG_MAP,
        CityQueryDeclare = ServerMsgDefine.SERVER_CUSTOMMSG_MAP,
        Abandon = ServerMsgDefine.SERVER_CUSTOMMSG_MAP,
    }

    /// <summary>
    /// The map message, as the tile styles send their requests on it.
    /// </summary>
    public enum PointPackage
    {
        SINGLE_OPT_INNER_REQ = ECustomCallback.QueryCustom,
    }

    /// <summary>
    /// Sub messages of the tile styles' map requests.
    /// </summary>
    public enum PlayerRequestsInnerEnum
    {
        CHECK_CAN_DECLARE = ECustomCallback.CityDeclare,
    }
}
