/*
 * Arena result codes with success at 0 and failures numbered upward, plus report list kinds and
 * attack side filters for arena reports.
 */
namespace Civilization.GameLogic.Model
{
    public enum ARENA_ERROR
    {
        ARENA_ERROR_SUCCESS = 0,
        ARENA_ERROR_FAILED = 1, //失败
        ARENA_ERROR_PLAYER_NOTEXIST = 2, //玩家不存在
        ARENA_ERROR_ARMY_NOTEXIST = 3, //部队不存在
        ARENA_ERROR_ARMY_NOTFULL = 4, //部队不足5只
        ARENA_ERROR_SYS_SETTLING = 5, //系统结算中
        ARENA_ERROR_CANNOT_REGISTER = 6, //不能报名
        ARENA_ERROR_REGISTER_EXIST = 7, //已经报名
        ARENA_ERROR_REGISTER_NOTEXIST = 8, //没有报名
        ARENA_ERROR_ARENA_NOTOPEN = 9, //竞技场没开启
        ARENA_ERROR_REWARD_NOTEXIST = 10, //领取的奖励不存在
    }

    public enum ArenaReportType
    {
        ARENA_REPORT_TYPE_NONE = -1,
        ARENA_REPORT_TYPE_PERSONALLY = 0,	//个人战报
        ARENA_REPORT_TYPE_FAVORITES = 1,	//收藏战报
        ARENA_REPORT_TYPE_CHAT = 2,	//分享过的战报(聊天中的战报)
        /// <summary>
        /// MAX is one past the last real type, 2, and NONE at -1 also sits outside the valid range.
        /// </summary>
        ARENA_REPORT_TYPE_MAX = 3,
    }

    public enum ArenaAttackType
    {
        /// <summary>
        /// ALL at 0 sits beside the two side-specific subtypes 1 and 2.
        /// </summary>
        ALL = 0,
        ARENA_REPORT_SUB_TYPE_ATTACK = 1,	//我攻击的战报，本人为攻击方
        ARENA_REPORT_SUB_TYPE_DEFEND = 2,	//被当前账户攻击的战报
    }
}
