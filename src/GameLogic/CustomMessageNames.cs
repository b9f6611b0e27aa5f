using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    // Further custom message ids under the names their services use, each the number that
    // ClientMsgDefine (sent) or ServerMsgDefine (received) gives the same message.

    /// <summary>
    /// March info, world map queries and the region battle position.
    /// </summary>
    public static class Msg
    {
        public static class CS_MAIN_MSG_ID
        {
            public const int CS_MSG_CUSTOM_START = ClientMsgDefine.CLIENT_CUSTOMMSG_MARCH;
            public const int CS_MSG_QUERY_CUSTOM_START = ClientMsgDefine.CLIENT_CUSTOMMSG_MAP;
        }

        public static class MsgCustomOp
        {
            public const int G2C_REGIONBATTLE_SET_POSITION = ClientMsgDefine.CLIENT_CUSTOMMSG_REGION;
        }
    }

    /// <summary>
    /// Alliance panel requests.
    /// </summary>
    public static class UITypeDefine
    {
        public const int kAllianceUI = ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD;
    }

    /// <summary>
    /// The challenge result and the big reward query.
    /// </summary>
    public static class PacketType
    {
        public const int CUSTOM2_SC_CHALLENGE_RESULT = ServerMsgDefine.SERVER_CUSTOMMSG_CHALLENGE;
        public const int CUSTOM2_SC_CHALLENGE_QUERY_BIG_REWARD = ClientMsgDefine.CLIENT_CUSTOMMSG_CHALLENGE;
    }

    /// <summary>
    /// Building replies, among them the recruiting of reserves.
    /// </summary>
    public static class SubOperationType
    {
        public const int AddRecruitingredifMsg = ServerMsgDefine.SERVER_CUSTOMMSG_BUILDING;
    }

    /// <summary>
    /// Battle report replies.
    /// </summary>
    public static class SC_MAINID
    {
        public const int SC_MAINID_REPORT = ServerMsgDefine.SERVER_CUSTOMMSG_REPORT;
    }

    /// <summary>
    /// Hero challenge replies, the answers to C2S.CS_GENERAL_CHALLENGE_OPERATION.
    /// </summary>
    public static class S2C
    {
        public const int SC_GENERAL_CHALLENGE_OPERATION = ServerMsgDefine.SERVER_CUSTOMMSG_GENERAL_REWARD;
    }

    /// <summary>
    /// The delayed battle reward query.
    /// </summary>
    public static class ProtoCommand
    {
        public const int ViewBattleReward = ClientMsgDefine.CLIENT_CUSTOMMSG_DELAY_BT_REWARD;
    }

    /// <summary>
    /// War fort requests.
    /// </summary>
    public static class C2SGateMsg
    {
        public const int C2S_WARFORT = ClientMsgDefine.CLIENT_CUSTOMMSG_FORT;
    }
}
