using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Requests under the names the research and city renaming services use, as ClientMsgDefine
    /// numbers them.
    /// </summary>
    public enum COMMANDID
    {
        /// <summary>
        /// The map message, answered on the map reply the research service reads.
        /// </summary>
        CD_INFO = ClientMsgDefine.CLIENT_CUSTOMMSG_MAP,
        CD_ACTION_CHANGE_CITYNAME = ClientMsgDefine.CLIENT_CUSTOMMSG_SUBCITY_NAME_CHANGE,
    }

    /// <summary>
    /// Requests under the names the treasure search panel and the pay service use.
    /// </summary>
    public enum CommandID
    {
        CS_BIG_TREASURE_SEARCH = ClientMsgDefine.CLIENT_CUSTOMMSG_BIGTREASURE_SEARCH,
        CMD_GAME_PLATFORM_CALLBACK = ClientMsgDefine.CLIENT_CUSTOMMSG_PAY,
    }

    /// <summary>
    /// Requests of the fort choosing and skin services, as ClientMsgDefine numbers them.
    /// </summary>
    public static class NetCProtoType
    {
        public const int WC_WAR_FORT = ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_WAR_FORT_INFO;
        /// <summary>
        /// A march to the chosen fort along its path.
        /// </summary>
        public const int CS_BATTLE = ClientMsgDefine.CLIENT_CUSTOMMSG_MARCH;
        public const int CS_DRESSUP = ClientMsgDefine.CLIENT_CUSTOMMSG_STYLE;
    }

    /// <summary>
    /// Replies the fort choosing services read, as ServerMsgDefine numbers them.
    /// </summary>
    public static class NetSProtoType
    {
        public const int WCS_WAR_FORT = ServerMsgDefine.SERVER_CUSTOMMSG_WAR_FORT_INFO;
    }

    /// <summary>
    /// Hero talent replies under the name the soldier services use.
    /// </summary>
    public enum GS2C
    {
        TalentTreeRsp = ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_TREE,
    }

    /// <summary>
    /// Red point notices under the name the red points use: the new-notify message.
    /// </summary>
    public enum MsgID
    {
        Msg_ID_BUBBLE_CHANGE = ServerMsgDefine.SERVER_CUSTOMMSG_NEW_NOTIFY,
    }
}
