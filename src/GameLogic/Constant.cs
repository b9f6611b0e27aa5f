using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Alliance application answers under the names the application list uses: the guild
    /// message with the accept or refuse sub-type.
    /// </summary>
    public static class Constant
    {
        public enum NATION_APPLY_MSG_TYPE
        {
            NATION_APPLY_MSG_TYPE_AGREE = (int)AllianceService.CS_SUB_MSG.CS_GUILD_ACCEPT_APPLY,
            NATION_APPLY_MSG_TYPE_REFUSE = (int)AllianceService.CS_SUB_MSG.CS_GUILD_REFUSE_APPLY,
        }

        public enum CUST_SYNC_TYPE
        {
            USER_REQ_MSG_OPERATE_INVITE_APPLY = ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD,
        }
    }
}
