using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Replies of the gate under the names the alliance notice service uses: the friends reply,
    /// which also brings the alliance notices.
    /// </summary>
    public static class S2CGateMsg
    {
        public const int S2C_FRIEND = ServerMsgDefine.SERVER_CUSTOMMSG_FRIEND;
    }

    /// <summary>
    /// Sub-messages of the march request (NetCProtoType.CS_BATTLE) besides the march query (1)
    /// and the pass info (2): a march to a fort along its path.
    /// </summary>
    public enum C2SWarMsg
    {
        WC_START_MARCH = 3,
    }

    /// <summary>
    /// The building reply (recruits and reserves) under the name the recruit service uses.
    /// </summary>
    public enum SERVER_PLAYER_CUSTOM_MSG
    {
        S2C_MSG_RECRUIT = ServerMsgDefine.SERVER_CUSTOMMSG_BUILDING,
    }

    /// <summary>
    /// The challenge reply, as the hero training service reads it.
    /// </summary>
    public enum NetMsgIn
    {
        CHALLENGE_MSG = ServerMsgDefine.SERVER_CUSTOMMSG_CHALLENGE,
    }

    /// <summary>
    /// The challenge request, as the hero training service sends it.
    /// </summary>
    public enum NetMsgOut
    {
        CHALLENGE_MSG = ClientMsgDefine.CLIENT_CUSTOMMSG_CHALLENGE,
    }

    /// <summary>
    /// The main city challenge reply, as the challenge panel registers it.
    /// </summary>
    public static class VarCustomCallbackDefine
    {
        public const int Msg_SC_MajorCityGrandeChallenge = ServerMsgDefine.SERVER_CUSTOMMSG_CHALLENGE;
    }

    /// <summary>
    /// The buff query, as the buff system sends it.
    /// </summary>
    public enum ClientCustomType
    {
        CCT_QUERYBUFF = ClientMsgDefine.CLIENT_CUSTOMMSG_BUFFER,
    }

    /// <summary>
    /// The activity list request (sub-message 7, the list at start) as the main screen sends it.
    /// </summary>
    public enum CUSTOM_MSG
    {
        C2S_GET_SHOW_ACTIVITY_TYPE = ClientMsgDefine.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY,
    }
}
