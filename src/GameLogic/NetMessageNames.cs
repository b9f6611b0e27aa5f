using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Requests of the free talent and free speed-up services, as ClientMsgDefine numbers them.
    /// </summary>
    public enum eSendType
    {
        ACTION_TALENT_GROUP_INFO = ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_TREE,
        MANUAL_OPERATION_FINISH = ClientMsgDefine.CLIENT_CUSTOMMSG_SPEED_UPGRADE,
    }

    /// <summary>
    /// Replies the free talent service reads, as ServerMsgDefine numbers them.
    /// </summary>
    public enum eRecievedCMD
    {
        ACTION_TALENT_GROUP_ACK = ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_TREE,
    }

    /// <summary>
    /// Talent tree sub types: the free talent query, the same 5 the hero card info service sends.
    /// </summary>
    public enum TALENTMODE
    {
        TALENTMODE_QUERYON = 5,
    }

    /// <summary>
    /// Hero welfare replies under the name the welfare page uses.
    /// </summary>
    public enum SERVER_CUSTOM_MSG_TYPE
    {
        SS_CHALLENGE_MSG_HERO_WELFARE = ServerMsgDefine.SERVER_CUSTOMMSG_HERO_WELFARE,
    }

    /// <summary>
    /// Daily vitality replies under the name the vitality part uses.
    /// </summary>
    public enum S2CClientSub
    {
        Activity = ServerMsgDefine.SERVER_CUSTOMMSG_DAILY_VITALITY,
    }

    /// <summary>
    /// Guide requests under the name the guide service uses.
    /// </summary>
    public enum MsgCustomType
    {
        CS_MSG_GUIDE = ClientMsgDefine.CLIENT_CUSTOMMSG_GUIDE,
    }

    /// <summary>
    /// Battle report requests under the name the report red point uses.
    /// </summary>
    public enum CS_MAINID
    {
        CS_MAINID_REPORT = ClientMsgDefine.CLIENT_CUSTOMMSG_QUERY_BATTLE_REPORT,
    }

    /// <summary>
    /// Alliance requests of the member panel: its queries are guild sub messages.
    /// </summary>
    public enum Protocal
    {
        MailGroupSend = ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD,
    }

    /// <summary>
    /// Map war fort requests: the war fort query the map's tile buffs also send.
    /// </summary>
    public static class C2SMapActionMsg
    {
        public const int C2S_MAP_WAR_FORT = ClientMsgDefine.CLIENT_CUSTOMMSG_WAR_FORT_EFFECT;
    }

    /// <summary>
    /// Market messages under the names the market service uses, as ClientMsgDefine and
    /// ServerMsgDefine number them.
    /// </summary>
    public static class NetCustomDataHelper
    {
        public static class enumNetCustomType
        {
            public const int Msg_MarkeTrade_C2S = ClientMsgDefine.CLIENT_CUSTOMMSG_MARKET;
            public const int Msg_MarKetExchange_S2C = ServerMsgDefine.SERVER_CUSTOMMSG_MARKET;
        }
    }

    /// <summary>
    /// Hero cultivate sub messages of the formation info service: upgrade is the card info
    /// services' FORMATION_UP; switching the formation in use takes the next number.
    /// </summary>
    public enum EnumFormationData
    {
        CS_Fomation_Msg_Upgrade_Fomation = 16,
        CS_Fomation_Msg_Switch_Use_Fomation = 18,
    }

    /// <summary>
    /// Server player child messages: recruit updates follow the lord panel's notice children.
    /// </summary>
    public enum SERVER_PLAYER_CUSTOM_CHILD
    {
        S2C_CHILD_RECRUIT_UPDATE = 3,
    }

    /// <summary>
    /// The formation army message under the name the fort formation panel saves its formation
    /// with, as the formation panel sends the same request.
    /// </summary>
    public enum ClientCustomAction
    {
        ClientCustomAction_ModifyCustom = ClientMsgDefine.CLIENT_CUSTOMMSG_FORMATION_ARYM,
    }

    /// <summary>
    /// Control values of the push token registration (message 349): the fifth int, sent as 0 by
    /// the login token registrations.
    /// </summary>
    public enum CtlPushSet
    {
        INFO = 0,
    }

    /// <summary>
    /// Battlefield reward modes (message 143): the idle rewards won since the last ask
    /// (CLIENT_CUSTOMMSG_BATTLE_FIELD_Enum.CS_ONLINE_REWARD_CAL_ITEM, answered by its 0).
    /// </summary>
    public static class NBattlefieldMode
    {
        public enum NBATTLEFIELD_REWARD_MODE
        {
            NMSG_BATTLEFIELD_REWARD_MODE_GUAJI = 0,
        }
    }

    /// <summary>
    /// Requests no ClientMsgDefine entry numbers: the system tip list of a panel, next after the
    /// push message.
    /// </summary>
    public static class RemoteMessage
    {
        public const int CSID_LOCAL_EVENT_SYSTEMTIP_LIST_REQ = ClientMsgDefine.CLIENT_CUSTOMMSG_PUSH + 1;
    }
}
