using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The map message's city declaration query and the replies the city styles read, as
    /// ClientMsgDefine and ServerMsgDefine number them. The declaration check's sub message, which
    /// no define numbers, takes the first value.
    /// </summary>
    public enum ECustomCallback
    {
        CityDeclare,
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
