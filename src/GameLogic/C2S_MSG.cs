using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Item and award replies under the names the drop item service uses, as ServerMsgDefine
    /// numbers them.
    /// </summary>
    public enum C2S_MSG
    {
        WORLD_MSG_DROP_ITEM = ServerMsgDefine.SERVER_CUSTOMMSG_DROP_ITEM,
        WORLD_MSG_GET_AWARD_S2C = ServerMsgDefine.SERVER_CUSTOMMSG_GET_AWARDID,
        WORLD_MSG_DIP_GET_TALENTBOOK = ServerMsgDefine.SERVER_CUSTOMMSG_GET_TALENTBOOK,
        WORLD_MSG_S2C_ITEM_CONTAINER = ServerMsgDefine.SERVER_CUSTOMMSG_ITEM_CONTAINER,
    }
}
