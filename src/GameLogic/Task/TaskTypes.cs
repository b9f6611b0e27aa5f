/*
 * Defines three integer-backed enums for tasks: the condition a task tracks, the stage a task has
 * reached, and the category it belongs to. Criteria values are fixed explicitly, and from 80
 * upward they are grouped in blocks of ten. Status and category values are assigned implicitly
 * from zero in declaration order. Each enum ends with a sentinel member one past its last real
 * value.
 */
namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// Every member before the trailing sentinel carries an explicit number, so adding, removing or
    /// reordering members never changes another member's value. A new criterion therefore needs its
    /// own unused number.
    /// </summary>
    public enum TaskCriteriaTypes
    {
        /// <summary>
        /// Zero is the enum's default value, so an uninitialised field or a cast of 0 reads as no
        /// criterion.
        /// </summary>
        TASK_CRITERIA_TYPE_NONE = 0,
        TASK_CRITERIA_TYPE_BUILD_LEVEL = 1,
        TASK_CRITERIA_TYPE_ARMY_CAPACITY = 2,
        TASK_CRITERIA_TYPE_LAND_OCCUPY = 3,
        TASK_CRITERIA_TYPE_EXCHANGE = 4,
        TASK_CRITERIA_TYPE_SPECAIL_RES_OCC = 5,
        TASK_CRITERIA_TYPE_NOBILITY = 6,
        TASK_CRITERIA_TYPE_CITY_OCCUPY = 7,
        TASK_CRITERIA_TYPE_GUILD_OCCUPY = 8,
        TASK_CRITERIA_TYPE_GUILD_LEVEL = 9,
        TASK_CRITERIA_TYPE_GUILD_NATION = 10,
        TASK_CRITERIA_TYPE_JOIN_GUILD = 11,
        TASK_CRITERIA_TYPE_UNLOCK_AREA = 12,
        TASK_CRITERIA_TYPE_CHALLENGE = 13,
        TASK_CRITERIA_TYPE_HERO_LEVEL = 14,
        TASK_CRITERIA_TYPE_PLAYER_LEVEL = 15,
        TASK_CRITERIA_TYPE_PUB_RECRUIT = 16,
        TASK_CRITERIA_TYPE_CREATE_ARMY = 17,
        TASK_CRITERIA_TYPE_REDIF_RECRUIT = 18,
        TASK_CRITERIA_TYPE_TAXATION = 19,
        TASK_CRITERIA_TYPE_ARMY_CONS = 20,
        TASK_CRITERIA_TYPE_LAND_SWEEP = 21,
        TASK_CRITERIA_TYPE_OUTPUT = 22,
        TASK_CRITERIA_TYPE_FOCUS_PROD = 23,
        TASK_CRITERIA_TYPE_OCC_PLAYER_RES = 24,
        TASK_CRITERIA_TYPE_OCC_PLAYER_CITY = 25,
        TASK_CRITERIA_TYPE_OCC_PLAYER_SPE_RES = 26,
        TASK_CRITERIA_TYPE_CHALLENGE_N = 27,
        TASK_CRITERIA_TYPE_ALL_RES_OUTPUY = 28,
        TASK_CRITERIA_TYPE_GUILD_BUILD = 29,
        TASK_CRITERIA_TYPE_TALENT_POINT = 30,
        TASK_CRITERIA_TYPE_ARMY_ADD_HERO = 31,
        TASK_CRITERIA_TYPE_GUILD_TRANSPORT = 32,
        TASK_CRITERIA_TYPE_TRANSFER_ARMY = 33,
        TASK_CRITERIA_TYPE_OCC_GOLD_MINE = 34,
        TASK_CRITERIA_TYPE_MIGRATE = 35,
        TASK_CRITERIA_TYPE_GOLD_MINE_DURABLE = 36,
        TASK_CRITERIA_TYPE_S_CITY_DURABLE = 37,
        TASK_CRITERIA_TYPE_MARKET_TRADE = 38,
        TASK_CRITERIA_TYPE_MARKET_BUY = 39,
        TASK_CRITERIA_TYPE_HERO_COUNT = 40,
        TASK_CRITERIA_TYPE_GUILD_MEM_OCC_CITY = 41,
        TASK_CRITERIA_TYPE_SOLDIER_LEVEL_UP = 42,
        TASK_CRITERIA_TYPE_STAGE_UP = 43,
        TASK_CRITERIA_TYPE_SKILL_LEVEL_UP = 44,
        TASK_CRITERIA_TYPE_UNLOCK_SOLDIER = 45,
        TASK_CRITERIA_TYPE_FULL_HERO = 46,
        TASK_CRITERIA_TYPE_GUILD_CONTRIBUTION = 47,
        TASK_CRITERIA_TYPE_ARENA_SCORE = 48,
        TASK_CRITERIA_TYPE_EXPLOIT = 49,
        TASK_CRITERIA_TYPE_EXPLOIT_SHOP_BUY = 50,
        TASK_CRITERIA_TYPE_DYNAMIC_RES = 51,
        TASK_CRITERIA_TYPE_SKILLLEVEL_AND_STARHERO = 52,
        TASK_CRITERIA_TYPE_SOLDIERLEVEL_AND_STARHERO = 53,
        TASK_CRITERIA_ARENA_REGION = 54,
        TASK_CRITERIA_PAY_CARD = 55,
        TASK_CRITERIA_TALENT = 56,
        TASK_CRITERIA_HERO_EVOLVE = 57,

        TASK_CRITERIA_DYNAMICRES_COUNT = 58,//拥有稀缺资源滴次数
        TASK_CRITERIA_PAY_SILVER_COUNT = 59,//缴纳物资次数
        TASK_CRITERIA_DECLWARACH_COUNT = 60,//宣战成功次数
        TASK_CRITERIA_SUMTREASUREREWARD_COUNT = 61,//获得宝库奖励总次数
        TASK_CRITERIA_SUMGTREWARDCOUNT_COUNT = 62,//获得宝库奖励总和个数
        TASK_CRITERIA_OVER_RUINS_DV = 63,//通关帕尔提玛
        TASK_CRITERIA_OVER_STRIVEFOR = 64,//逐鹿中原地图开放
        TASK_CRITERIA_OCCUPY_MC = 65,//成功攻打主城
        TASK_CRITERIA_MS_WAR = 66,//总大战通关阶段
        TASK_CRITERIA_PVP_GET_EXPLOIT = 67,//PVE功勋等级
        TASK_CRITERIA_HERO_PRO_ADD = 68,//精通次数
        TASK_CRITERIA_COMBIN_STAR4_HERO = 69,//合成四星武将
        TASK_CRITERIA_COLLECT = 70, // 收集（不能采集大树）
        TASK_CRITERIA_SEARCH = 71,  // 搜索（采购）
        TASK_CRITERIA_SALVAGE = 72, // 采集（大树）
        TASK_CRITERIA_TRAIN = 73, // 训练
        /// <summary>
        /// Last member of the unbroken run 0 to 74; the next member jumps to 80, leaving 75 to 79
        /// unassigned.
        /// </summary>
        TASK_CRITERIA_BEGIN_EVENT = 74,

        /// <summary>
        /// From here members sit in blocks starting on multiples of ten (80, 90, 100 and so on up
        /// to 150), and the rest of each block stays free, for example 83 to 89 and 94 to 99.
        /// </summary>
        TASK_CRITERIA_TRADE_ACCEPT = 80,
        TASK_CRITERIA_TRADE_ARRIVED = 81,
        TASK_CRITERIA_TRADE_EXCHANGE = 82,

        // 商帮相关
        TASK_CRITERIA_SINGULARITY_TASK_A = 90,
        TASK_CRITERIA_SINGULARITY_TASK_B = 91,
        TASK_CRITERIA_SINGULARITY_TASK_C = 92,
        TASK_CRITERIA_SINGULARITY_TASK_D = 93,

        // 采购商新手任务
        TASK_CRITERIA_SALVAGE_TASK_A = 100,
        TASK_CRITERIA_SALVAGE_TASK_B = 101,
        TASK_CRITERIA_SALVAGE_TASK_C = 102,

        // 搜寻商新手任务
        TASK_CRITERIA_SEARCH_TASK_A = 110,
        TASK_CRITERIA_SEARCH_TASK_B = 111,
        TASK_CRITERIA_SEARCH_TASK_C = 112,
        TASK_CRITERIA_SEARCH_TASK_D = 113,
        TASK_CRITERIA_SEARCH_TASK_E = 114,
        TASK_CRITERIA_SEARCH_TASK_F = 115,
        TASK_CRITERIA_SEARCH_TASK_G = 116,

        // 采集商长线任务
        TASK_CRITERIA_BIG_TRE_TASK_A = 120,
        TASK_CRITERIA_BIG_TRE_TASK_B = 121,
        TASK_CRITERIA_BIG_TRE_TASK_C = 122,

        // 野外建筑任务
        TASK_CRITERIA_WILD_BUILDING_A = 130,
        TASK_CRITERIA_WILD_BUILDING_B = 131,
        TASK_CRITERIA_WILD_BUILDING_C = 132, // 前往野外建筑
        TASK_CRITERIA_WILD_BUILDING_D = 133, // 前往采集大树

        // 采集商 训练
        TASK_CRITERIA_SMALL_TRE_A = 140,
        TASK_CRITERIA_SMALL_TRE_B = 141,

        // 采购商新增任务
        TASK_CRITERIA_TRADE_TALK_TASK_A = 150,

        /// <summary>
        /// Receives 151, one above the preceding 150. Because of the gaps between blocks it exceeds
        /// the number of members, so anything sized or bounded by it also covers unassigned values.
        /// </summary>
        TASK_CRITERIA_TYPE_TOTAL,
    };

    /// <summary>
    /// Members take 0 to 5 from their position, so inserting a member anywhere but the end shifts
    /// the value of every member after it.
    /// </summary>
    public enum TaskStatusTypes
    {
        TASK_STATUS_NONE,
        TASK_STATUS_DOING,
        TASK_STATUS_CANSUBMIT,
        TASK_STATUS_FAILED,
        TASK_STATUS_REWARDED,
        /// <summary>
        /// Equals 5, the count of the statuses declared before it.
        /// </summary>
        TASK_STATUS_MAX,
    };

    /// <summary>
    /// Numbered implicitly from 0, so the same insertion rule applies; TASK_TYPE_TOTAL equals 10,
    /// the count of categories before it.
    /// </summary>
    public enum TaskTypes
    {
        TASK_TYPE_NONE,
        TASK_TYPE_MAIN,
        TASK_TYPE_BRANCH,
        TASK_TYPE_SEVEN_LOGIN,
        TASK_TYPE_GROW,
        TASK_TYPE_CONQUER,
        TASK_TYPE_RUINS_BATTLE,
        TASK_TYPE_ACCESS_RESOURCE,
        TASK_TYPE_CONQUERSHOP,
        TASK_TYPE_TRADE_HOUSE_TASK1,
        TASK_TYPE_TOTAL,
    };
}
