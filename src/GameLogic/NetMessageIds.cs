using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    // Custom message ids that the services name in their own words. Each is the number that
    // ClientMsgDefine (sent) or ServerMsgDefine (received) gives the same message.

    /// <summary>
    /// Armies, alliances and the tavern. The tavern's info arrives as the pub reply.
    /// </summary>
    public static class NetConst
    {
        public const int C2S_MSG_ARMY = ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT;
        public const int S2C_MSG_ARMY = ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT;
        public const int C2S_MSG_GUILD = ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD;
        public const int S2C_MSG_GUILD = ServerMsgDefine.SERVER_CUSTOMMSG_GUILD;
        public const int C2S_MSG_REFRESH_TAVERNPOOL = ClientMsgDefine.CLIENT_CUSTOMMSG_PUB;
        public const int C2S_MSG_TAVERN_INFO = ServerMsgDefine.SERVER_CUSTOMMSG_PUB;
    }

    /// <summary>
    /// The server time and friends requests.
    /// </summary>
    public static class CustomMessageID
    {
        public const int M2L_SERVER_TIME_MSG = ClientMsgDefine.CLIENT_CUSTOMMSG_GET_SERVERTIME;
        public const int M2L_CUSTOM_MSG = ClientMsgDefine.CLIENT_CUSTOMMSG_FRIEND;
    }

    /// <summary>
    /// The server time and friends replies.
    /// </summary>
    public static class GameMessageID
    {
        public const int C2M_SERVER_TIME = ServerMsgDefine.SERVER_CUSTOMMSG_SERVER_TIME;
        public const int C2M_FRIEND_MSG = ServerMsgDefine.SERVER_CUSTOMMSG_FRIEND;
    }

    /// <summary>
    /// City migration and its reply.
    /// </summary>
    public static class NetMsgDefine
    {
        public const int CM_CHANGE_CITY = ClientMsgDefine.CLIENT_CUSTOMMSG_CITY_MIGRATION;
        public const int SM_CHANGE_CITY = ServerMsgDefine.SERVER_CUSTOMMSG_MIGRATE;
    }

    /// <summary>
    /// Trade house tasks, challenge rewards and hero growth requests.
    /// </summary>
    public static class C2S
    {
        public const int C2S_TRADE = ClientMsgDefine.CLIENT_CUSTOMMSG_TRADE_HOUSE;
        public const int CS_GENERAL_CHALLENGE_OPERATION = ClientMsgDefine.CLIENT_CUSTOMMSG_GENERAL_REWARD;
        public const int CS_GENERAE_OPERATION = ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE;
    }

    /// <summary>
    /// Alliance requests and their replies.
    /// </summary>
    public static class CustomIndex
    {
        public const int RESID_ALLIANCE_ACTION = ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD;
        public const int RESID_ALLIANCE_INFO_BACK = ServerMsgDefine.SERVER_CUSTOMMSG_GUILD;
    }

    /// <summary>
    /// The army capacity reward.
    /// </summary>
    public static class CustomMessageId
    {
        public const int CS_CUSTOM_MESSAGE_ACTIVITY_REWARD = ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_CAPACITY_REWARD;
        public const int SC_CUSTOM_MESSAGE_ACTIVITY_REWARD = ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_CAPACITY_REWARD;
    }

    /// <summary>
    /// Free talents come with the talent books; the special tavern with the pub.
    /// </summary>
    public static class NetCustomCMD
    {
        public const int SPO_C_QUERY_MONARCH_FREE_TALENT = ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_BOOK;
        public const int SPO_C_TALENT_TREE_INFO = ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_BOOK;
        public const int SPO_C_QUERY_SP_PUB_INFO = ClientMsgDefine.CLIENT_CUSTOMMSG_PUB;
        public const int SPO_PUB_MSG = ServerMsgDefine.SERVER_CUSTOMMSG_PUB;
    }
}
