/*
 * Defines server custom message ids as integer constants on ServerMsgDefine, plus a few enums for
 * sub-codes and states. The ids fall into loose numeric blocks, and declaration order does not
 * always follow value. The island message and its enums sit in the nested static class ISLAND_MSG
 * rather than in the main list. As const ints, the ids can be used directly as switch case labels.
 * No two ids here share a value, counting ISLAND_MSG's 428.
 */
namespace Civilization.GameLogic.Define
{
    /// <summary>
    /// An ordinary class that holds only constants and nested types, so its members are reached
    /// through the type name and no instance is needed.
    /// </summary>
    public class ServerMsgDefine
    {
        /// <summary>
        /// ISLAND_MSG is a static nested class, so it cannot be instantiated. Its id 428 falls
        /// between 427 and 429 in the outer list, so reading only the outer constants will not show
        /// that 428 is taken.
        /// </summary>
        public static class ISLAND_MSG
        {
            public const int SERVER_CUSTOMMSG_ISLAND_SERVIVE = 428;//无人岛消息

            //无人岛子消息
            public enum IsLandSurviveState
            {
                /// <summary>
                /// Values are set explicitly, so an int read from a message casts straight to the
                /// matching state. default(IsLandSurviveState) is IS_NONE because it is 0. A number
                /// outside 0 to 4 still casts without error but matches no named member.
                /// </summary>
                IS_NONE = 0,
                IS_PREPARE = 1,
                IS_ENTER = 2,
                IS_BEGIN = 3,
                IS_END = 4
            }

            public enum IsLandSurvivePlayerState
            {
                /// <summary>
                /// In this enum the zero member is ISP_CLOSED and ISP_NULL is 1, so an unset
                /// IsLandSurvivePlayerState field reads as ISP_CLOSED.
                /// </summary>
                ISP_CLOSED = 0,
                ISP_NULL = 1,
                ISP_ENTER = 2,
                ISP_DROP = 3
            }

            /// <summary>
            /// A sub-message id kept as an int constant next to the island enums rather than as an
            /// enum member. Its 0 is unrelated to IS_NONE and ISP_CLOSED, which are also 0.
            /// </summary>
            public const int SC_IS_SUB_MSG_QUERY = 0; //查询无人岛信息
        }

        //自定义消息开始
        public const int SERVER_CUSTOMMSG_SYSINFO = 1;
        public const int SERVER_CUSTOMMSG_SPEECH = 2;
        /// <summary>
        /// Ids 3 through 8 are consecutive VIRTUALREC ids with no gaps, so a new one cannot be
        /// placed inside this run without renumbering. Values 9 to 13 are not defined in this
        /// class.
        /// </summary>
        public const int SERVER_CUSTOMMSG_VIRTUALREC_ADD = 3;
        public const int SERVER_CUSTOMMSG_VIRTUALREC_CLEAR = 4;
        public const int SERVER_CUSTOMMSG_VIRTUALREC_UPDATE = 5; //更新有效数据
        public const int SERVER_CUSTOMMSG_VIRTUALREC_UPDATE_ROW = 6; //更新一行数据
        public const int SERVER_CUSTOMMSG_VIRTUALREC_REMOVE_ROW = 7; //移除一行数据
        public const int SERVER_CUSTOMMSG_VIRTUALREC_ADD_ROW = 8; //添加一行数据
        public const int SERVER_CUSTOMMSG_CLOSE_SERVER = 14;

        public const int SERVER_CUSTOMMSG_SERVER_COMPLETE = 20;//服务器变量拉取完成

        public const int SERVER_CUSTOMMSG_CONNECT_CLOSE = 28;
        public const int SERVER_CUSTOMMSG_BACKGROUND = 29;
        public const int SERVER_CUSTOMMSG_SWITCH_STATE = 31;
        public const int SERVER_CUSTOMMSG_ITEM_INFO = 32;
        public const int SERVER_CUSTOMMSG_DROP_ITEM = 33;

        /// <summary>
        /// 模块查询
        /// </summary>
        public const int SERVER_CUSTOMMSG_SWITCH_MODULE_QUERY = 34;

        /// <summary>
        /// 退出游戏
        /// </summary>
        public const int SERVER_CUSTOMMSG_EXIT_GAME = 35;
        public const int SERVER_CUSTOMMSG_GET_AWARDID = 36;

        /// <summary>
        /// Start of the 2xx block. Values such as 214, 219, 237, 241 and 242 are not defined in
        /// this class.
        /// </summary>
        public const int SERVER_CUSTOMMSG_MAP = 201; //地图子消息
        public const int SERVER_CUSTOMMSG_REGION = 202; //地图子消息
        public const int SERVER_CUSTOMMSG_AREA_UNLOCK = 203; //地图子消息
        public const int SERVER_CUSTOMMSG_BUILDING = 204; //建筑子消息
        public const int SERVER_CUSTOMMSG_CITY_SYN = 205;
        public const int SERVER_CUSTOMMSG_PUB = 206;
        public const int SERVER_CUSTOMMSG_BATTLE_QUEUE = 207;
        public const int SERVER_CUSTOMMSG_CHATROOM = 208;
        public const int SERVER_CUSTOMMSG_BUFFER = 209;
        public const int SERVER_CUSTOMMSG_TASK_MSG = 210;
        public const int SERVER_CUSTOMMSG_LINK = 211;
        public const int SERVER_CUSTOMMSG_DAILY_AFFAIRS = 212;

        public const int SERVER_CUSTOMMSG_WORLD_TREND = 213;
        public const int SERVER_CUSTOMMSG_DYNAMIC_ACTIVITY = 215;

        public const int SERVER_CUSTOMMSG_UNION = 216;
        public const int SERVER_CUSTOMMSG_SUBCITY_NAME_CHANGE = 217;
        public const int SERVER_CUSTOMMSG_MARKET = 218;
        public const int SERVER_CUSTOMMSG_SERVER_PLAYER = 220;
        
        public const int SERVER_CUSTOMMSG_GM_MARCH = 221;
        public const int SERVER_CUSTOMMSG_PRESTIGE = 222;
        /// <summary>
        /// Declared out of numeric order: 225 comes before 223 and 224, so check a new value
        /// against every line, not just its neighbours.
        /// </summary>
        public const int SERVER_CUSTOMMSG_MARCH = 225;
        public const int SERVER_CUSTOMMSG_LOGIN_REWARD = 223;
        public const int SERVER_CUSTOMMSG_ARMY_CAPACITY_REWARD = 224;
        public const int SERVER_CUSTOMMSG_ARENA_CHALLENGE = 226;    // 竞技场挑战消息
        public const int SERVER_CUSTOMMSG_ARENA_REPORT = 227;       // 竞技场战报消息
        public const int SERVER_CUSTOMMSG_RUINS = 228;
        public const int SERVER_CUSTOMMSG_PLAYER_RES = 229;         // 玩家资源
        public const int SERVER_CUSTOMMSG_DAILY_VITALITY = 230;     // 每日活跃任务消息
        public const int SERVER_CUSTOMMSG_HEGEMONY = 231;           // 天下争霸消息
        public const int SERVER_CUSTOMMSG_HERO_CARD_FRAGMENT = 232;  //武将碎片
        public const int SERVER_CUSTOMMSG_HERO_EVOLUTION = 233;   //武将进化
        public const int SERVER_CUSTOMMSG_HERO_WELFARE = 234;   //武将福利
        public const int SERVER_CUSTOMMSG_MIGRATE = 235;
        public const int SERVER_CUSTOMMSG_BIG_TREASURE = 236;   //大转盘系统消息
        public const int SERVER_CUSTOMMSG_SPEED_UPGRADE = 238;   //提速消息
        public const int SERVER_CUSTOMMSG_TRADE_HOUSE = 239;   // 贸易行消息
        public const int SERVER_CUSTOMMSG_SINGULARITY = 240;   //伟人学说消息
        public const int SERVER_CUSTOMMSG_BOND = 243;   // 如果sychroniza进行主动同步羁绊信息

        public const int SERVER_CUSTOMMSG_BATTLE_FIELD = 244;           // 战场消息
        /// <summary>
        /// Start of the 3xx ids. Values 302 to 304 and 306 to 309 are not defined in this class.
        /// </summary>
        public const int SERVER_CUSTOMMSG_ARMY_MGT = 301; //军队管理子消息
        public const int SERVER_CUSTOMMSG_CLIENTFIGHT = 305; //客户端战斗结束的消息
        public const int SERVER_CUSTOMMSG_REPORT = 310; //战报
        public const int SERVER_CUSTOMMSG_BATTLE_RESULT = 311;

        public const int SERVER_CUSTOMMSG_DYNAMIC_RES_BATTLE_RESULT = 312; //动态资源战报

        public const int SERVER_CUSTOMMSG_BIGTREASURE_SEARCH = 313; //大转盘查询

        public const int SERVER_CUSTOMMSG_EXCHANGE_SUCCEED = 314; //兑换成功

        public const int SERVER_CUSTOMMSG_PERSONAL_BUILDING = 315; //个人建筑

        public const int SERVER_CUSTOMMSG_CSSHOP_BUY_SUCCEED = 316; //兑换成功

        public const int SERVER_CUSTOMMSG_GET_TALENTBOOK = 317;
        /// <summary>
        /// The 4xx block runs from 401 to 430, with 410 and 420 not defined here and 428 held by
        /// ISLAND_MSG.
        /// </summary>
        public const int SERVER_CUSTOMMSG_GUILD = 401; //公会
        
   

        /// <summary>
        /// 武将培养
        /// </summary>
        public const int SERVER_CUSTOMMSG_HERO_CULTIVATE = 402;
        public const int SERVER_CUSTOMMSG_FORT = 403;

        /// <summary>
        /// 天赋树
        /// </summary>
        public const int SERVER_CUSTOMMSG_TALENT_TREE = 404;

        public const int SERVER_CUSTOMMSG_SYSTEM_MAIL = 405;

        /// <summary>
        /// 运输子消息
        /// </summary>
        public const int SERVER_CUSTOMMSG_TRANSPORT = 406;

        /// <summary>
        /// 官位子消息
        /// </summary>
        public const int SERVER_CUSTOMMSG_NOBILITY = 407;
        public const int SERVER_CUSTOMMSG_CHALLENGE = 408;
        public const int SERVER_CUSTOMMSG_NEW_NOTIFY = 409;
        public const int SERVER_CUSTOMMSG_INNER_FIGHT = 411;
        public const int SERVER_CUSTOMMSG_GENERAL_REWARD = 412;

        /// <summary>
        /// 玩家子消息
        /// </summary>
        public const int SERVER_CUSTOMMSG_FRIEND = 413;
        /// <summary>
        /// 玩家战略子消息
        /// </summary>
        public const int SERVER_CUSTOMMSG_WAR_STRATAGEM = 414;
        /// <summary>
        /// lai自其他玩家的武将
        /// </summary>
        public const int SERVER_CUSTOMMSG_BIGT_COUNT = 415;

        public const int SERVER_CUSTOMMSG_WAR_WARN = 416; //玩家军队情报子消息
        public const int SERVER_CUSTOMMSG_WAR_FORT = 417;
        public const int SERVER_CUSTOMMSG_CATAPULT = 418; //攻城车子消息
        /// <summary>
        /// 430 sits between 418 and 419 in declaration order, but position has no effect on the
        /// value.
        /// </summary>
        public const int SERVER_CUSTOMMSG_WAR_FORT_INFO = 430; //城防子消息同步
        public const int SERVER_CUSTOMMSG_CATAPULT_RESULT = 419; //攻城车结果
        public const int SERVER_CUSTOMMSG_TALENT_BOOK = 421;
        /// <summary>
        /// 城池战当前状态
        /// </summary>
        public const int SERVER_CUSTOMMSG_SCITY_WAR = 422;

        /// <summary>
        /// 公会宝库事件
        /// </summary>
        public const int SERVER_CUSTOMMSG_GUILD_TRE_DATA = 423;
        /// <summary>
        /// 公会宝库，副本买进次数上限变更
        /// </summary>
        public const int SERVER_CUSTOMMSG_GUILD_TRE_DAYANDWEEK_COUNTCHANGE = 424;

        public const int SERVER_CUSTOMMSG_WONDERWAR_RANKINFO = 425;  //世界奇迹排行帮
        public const int SERVER_CUSTOMMSG_GUILD_PRO = 426; //国王属性变更

        public const int SERVER_CUSTOMMSG_NOTICE = 429;

        public const int SERVER_CUSTOMMSG_QQ_PRO = 427; //QQ属性变更

        /// <summary>
        /// Pay, shop and gift ids jump from 501 to 602, with nothing in between defined here.
        /// </summary>
        public const int SERVER_CUSTOMMSG_PAY = 500;
        public const int SERVER_CUSTOMMSG_SHOP = 501;
        public const int SERVER_CUSTOMMSG_REQUEST_GIFT = 602;
        /// <summary>
        /// The 1xxx ids come in consecutive runs, 1003 to 1007, 1010 to 1012 and 1021 to 1023,
        /// followed by 1111, 1200 and 1300.
        /// </summary>
        public const int SERVER_CUSTOMMSG_SERVER_TIME = 1003;
        public const int SERVER_CUSTOMMSG_CREATE_ROLE = 1004;
        public const int SERVER_CUSTOMMSG_SERVER_SOLDIER_CONSUME = 1005;//同步服务器消费兵数量
        public const int SERVER_CUSTOMMSG_SET_PHOTO = 1006;
        /// <summary>
        /// 道具容器子消息
        /// </summary>
        public const int SERVER_CUSTOMMSG_ITEM_CONTAINER = 1007;
        //城市信息
        public const int SERVER_CUSTOMMSG_CCG_CITYINFO = 1010;
        public const int SERVER_CUSTOMMSG_CCG_UPLEVEL_REC = 1011;
        public const int SERVER_CUSTOMMSG_CCG_CANCEL_UPLEVEL = 1012;
        public const int SERVER_CUSTOMMSG_AJ_SEL_JOB_SUCCEED = 1021;   //开通职业成功,功能入口解锁

        public const int SERVER_CUSTOMMSG_AJ_SKILL_UPDATE = 1022;   //技能更新

        public const int SERVER_CUSTOMMSG_CHANGE_JOB_SUCCEED = 1023;   //切换职业
        public const int SERVER_CUSTOMMSG_MEDAL = 1111;

        /// <summary>
        /// 局部地图细节变更
        /// </summary>
        public const int SERVER_CUSTOMMSG_NEW_MAP_GRIDS = 1200;

        /// <summary>
        /// 新大区消息
        /// </summary>
        public const int SERVER_CUSTOMMSG_NEW_REGION = 1300;


        //自定义消息结束

        public enum SERVER_CUSTOMMSG_BATTLE_FIELD_Enum
        {
            /// <summary>
            /// These sub-codes start at 0, so default(SERVER_CUSTOMMSG_BATTLE_FIELD_Enum) is
            /// SC_ONLINE_REWARD_CAL_ITEM. The enum is declared directly in ServerMsgDefine, not in
            /// ISLAND_MSG.
            /// </summary>
            SC_ONLINE_REWARD_CAL_ITEM = 0,    //在线奖励查询物品数量
            SC_ONLINE_REWARD_GET_REWARD = 1,     //在线奖励领取
        }
    }
}
