using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Custom messages under the names the red points use, as ClientMsgDefine and ServerMsgDefine
    /// number them.
    /// </summary>
    public enum Custom_Command
    {
        /// <summary>
        /// Asks for the activity list (the login activity's request).
        /// </summary>
        CM_ASK_SHOW_TASK = ClientMsgDefine.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY,
        CM_ACT_GET_AWARD_CLIENT_GET_RESP = ServerMsgDefine.SERVER_CUSTOMMSG_DYNAMIC_ACTIVITY,
        /// <summary>
        /// The alliance red point's request after an alliance notice.
        /// </summary>
        CM_ASK_SHOW_REDPOINT = ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD,
        /// <summary>
        /// Red point notices arrive as the new-notify message.
        /// </summary>
        CM_UPDATE_REDPOINT = ServerMsgDefine.SERVER_CUSTOMMSG_NEW_NOTIFY,
    }
}
