using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Sub messages of the hero growth request (C2S.CS_GENERAE_OPERATION), as the hero card info
    /// service numbers the same operations.
    /// </summary>
    public enum C2S_General
    {
        CG_ADD_EXP = HeroCardInfoPanelService.CS_SUB_MSG.CS_SUB_MSG_LEVEL_UP_EXP,
        CG_CHANGE_FORMATION = HeroCardInfoPanelService.CS_SUB_MSG.CS_SUB_MSG_FORMATION_UP,
        CG_RESET_FORMATION = HeroCardInfoPanelService.CS_SUB_MSG.CS_SUB_MSG_FORMATION_RESET,
    }

    /// <summary>
    /// Battlefield messages of the general challenge service.
    /// </summary>
    public enum NMSG_TYPE
    {
        NMSG_BATTLE_REWARD = ClientMsgDefine.CLIENT_CUSTOMMSG_BATTLE_FIELD,
        NMSG_DEVILDOM_BATTLE = ServerMsgDefine.SERVER_CUSTOMMSG_BATTLE_FIELD,
    }

    /// <summary>
    /// The general challenge rewards' request and reply.
    /// </summary>
    public static class NormalMsg
    {
        public const int NMessageBase_NTYPE_QUERY_HERO_REWARD = ClientMsgDefine.CLIENT_CUSTOMMSG_GENERAL_REWARD;
        public const int NMessageBase_NTYPE_GET_GENERAL_REWRAD = ServerMsgDefine.SERVER_CUSTOMMSG_GENERAL_REWARD;
    }

    /// <summary>
    /// Replies the daily task and draw rolls services read.
    /// </summary>
    public enum CMDRetCustoms
    {
        DrawRollsCard = NetCommand.SC_SUB_MSG_NEW_RECV_CHALLENGE_MSG_LOTTERY_GET_REWARD,
        DailyAffairsAsk = ServerMsgDefine.SERVER_CUSTOMMSG_DAILY_AFFAIRS,
    }

    /// <summary>
    /// Requests the daily task service sends.
    /// </summary>
    public enum CMD
    {
        DailyAffairsAsk = ClientMsgDefine.CLIENT_CUSTOMMSG_DAILY_AFFAIRS,
    }
}
