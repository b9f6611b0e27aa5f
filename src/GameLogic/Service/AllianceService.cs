/*
 * Client-side service for the player's legion: it sends guild requests to the server, turns the
 * server's guild custom-message replies into events, keeps nation and city colour tables for the
 * map, and supplies display strings and member sort orders to the alliance panels. Start registers
 * OnAllianceHandler for the guild custom message and OnAllianceInfo for the SC_GUILD_GUILD_INFO
 * event; the handler reads the subcommand at index 2 and either re-sends the whole VarStore as an
 * event or updates the colour dictionaries itself. Opening the panel goes through
 * LaunchPanelService, which stores the in-city flag and sends CS_GUILD_GUILD_INFO. The reply
 * returns through the handler as an event, and OnAllianceInfo parses it into an AllianceInfo and
 * opens AlliancePanelService. Create must run before any colour reply arrives, because the
 * dictionaries are built there; Stop empties them and Destroy drops them.
 */
using System;
using System.Collections.Generic;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using Civilization.GameLogic.ServerData;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// The lifecycle runs through the BaseService overrides: Create builds the colour dictionaries,
    /// Start subscribes the handlers, Stop unsubscribes them and empties the dictionaries, and
    /// Destroy releases them.
    /// </summary>
    public class AllianceService : BaseService
    {
        /// <summary>
        /// Backing set for CityFilter. It is built on first read and is set back to null by
        /// Destroy, so the next read after Destroy starts with an empty set.
        /// </summary>
        private HashSet<int> _cityFilter;
        /// <summary>
        /// Lazily created set of int city IDs; callers add to and read from it directly, because
        /// this getter never returns null.
        /// </summary>
        public HashSet<int> CityFilter
        {
            get
            {
                if (_cityFilter == null)
                {
                    _cityFilter = new HashSet<int>();
                }

                return _cityFilter;
            }
        }
        //军团长
        public static int LeaderID
        {
            // Position ID of the legion leader (1). This numbering is separate from
            // IdentityDefine, where the leader is 3.
            get
            {
                return 1;
            }
        }

        //普通成员
        public static int MemberID
        {
            // Position ID of an ordinary member (0). PosCompare checks MemberBase.PositionID
            // against this value to move ordinary members behind every other position.
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Server-to-client guild subcommands, read as the int at index 2 of the guild custom
        /// message. OnAllianceHandler handles only some of them and drops the rest in its default
        /// branch. The value 79 is not assigned.
        /// </summary>
        public enum SC_SUB_MSG
        {
            SC_GUILD_CREATE_RESULT = 0,
            SC_GUILD_SEARCH_RESULT = 1,//搜索结果
            SC_GUILD_APPLY_RESULT = 2,//申请结果
            SC_GUILD_CANCEL_APPLY = 3,	//取消申请
            SC_GUILD_ACCEPT_RESULT = 4,//接受加入的结果
            SC_GUILD_REFUSE_RESULT = 5,//拒绝加入的结果
            SC_GUILD_GUILD_INFO = 6,	//自己公会的信息
            SC_GUILD_MEMBER_LIST = 7,	//成员列表
            SC_GUILD_APPLY_LIST = 8,//申请成员列表
            SC_GUILD_NOTICE_RESULT = 9,//公告的结果
            SC_GUILD_QUIT_RESULT = 10,	//退出的结果
            SC_GUILD_FIRE_RESULT = 11,	//开除成员的结果
            SC_GUILD_DISMISS_RESULT = 12,	//解散的结果
            SC_GUILD_LEAVE_GUILD = 13,

            SC_GUILD_ASSIGN_POS = 14,	//分配职位的结果
            SC_GUILD_CREATE_POS = 15,	//创建新职位
            SC_GUILD_DELETE_POS = 16,	//删除职位
            SC_GUILD_BE_ASSIGN_POS = 17,	//我被任命一个职位
            SC_GUILD_LEAVE_POS_RESULT = 18,	//离开职位结果
            SC_GUILD_EXPEL_POS_RESULT = 19,	//开除职位结果
            SC_GUILD_BE_EXPEL_POS = 20,	//开除通知
            SC_GUILD_MODIFY_PRIV = 21,	//修改权限结果
            SC_GUILD_BE_MODIFY_PRIV = 22,	//修改权限通知, 即权限组修改了, 包括公会长, 报给其它在线人员
            SC_GUILD_REPLACE_POS_RESULT = 23,	//替换职位结果
            SC_GUILD_BE_REPLACE_POS = 24,	//被替换通知, 替换前所在的权限组
            SC_GUILD_GET_REPLACE_POS = 25,	//获得替换职位, 替换后所在的权限组
            SC_GUILD_BECOME_GROUP_LEADER = 26,	//你成为了一个成员组的组长
            SC_GUILD_BE_REPLACE_GROUP_LEADER = 27,	//你被替换成另一个成员组的成员
            SC_GUILD_BE_MOVE_TO_GROUP_RESULT = 28,	//移动到某个组的结果

            SC_GUILD_BE_MOVE_TO_GROUP = 29,	//通知某人是移动到某个组
            SC_GUILD_BE_MOVE_OUT_GROUP_RESULT = 30,	//移除某个组结果

            SC_GUILD_BE_MOVE_OUT_GROUP = 31,	//通知被移除
            SC_GUILD_BE_CLEAR_GROUP = 32,	//通知组被清空, 给组内的人员

            SC_GUILD_IDENTITY_CHANGE_RESULT = 33,	//更改职位权限结果
            SC_GUILD_IDENTITY_BE_CHANGE = 34,	//如果座标改变就通知别人

            //查询
            SC_GUILD_RESPONSE_POS_INFO = 35,	//返回所有的职位权限信息
            SC_GUILD_RESPONSE_POS_RIGHT = 36,	//返回我的权限信息
            SC_GUILD_RESPONSE_GROUP_NUM_INFO = 37,	//返回成员数量表
            SC_GUILD_RESPONSE_GROUP_MEM_INFO = 38,	//返回所有成员信息, 当然不包括军团长
            SC_GUILD_MEMBER_NAME = 39,	//改名通知
            SC_GUILD_RESPONSE_ASSIGN_POS_INFO = 40,	//查询军团职位时返回军团员信息

            SC_GUILD_DEMISE_HEADER = 41,	//禅让官职
            SC_GUILD_BE_DEMISE_HEADER = 42,	//被禅让官职
            SC_GUILD_CANCEL_DEMISE_RESULT = 43,	//取消禅让官职结果
            SC_GUILD_DEMISE_INFO = 44,	//禅让官职时限通知的消息
            SC_GUILD_CLEAR_GROUP_RESULT = 45,	//清空组结果 
            SC_GUILD_RESPONSE_GUILD_LOG = 46,	//接收军团日志

            SC_GUILD_REQUEST_RELATION_RESULT = 47,	//申请外交关系结果
            SC_GUILD_CANCEL_REQUEST_RELATION = 48,	//消除外交关系申请
            SC_GUILD_MAKE_RELATION_RESULT = 49,	//答复外交关系成功结果
            SC_GUILD_REFUSE_RELATION_RESULT = 50,	//拒绝外交关系结果
            SC_GUILD_CANCEL_RELATION_RESULT = 51,	//取消外交关系结果
            SC_GUILD_REQUEST_GUILD_CITY_INFO = 52,	//返回军团城市信息
            SC_GUILD_REQUEST_GUILD_RELATION_INFO = 53,	//返回军团的外交关系信息
            SC_GUILD_REQUEST_RELATION_APPLY_INFO = 54,	//返回军团外交关系申请信息
            SC_GUILD_REQUEST_OTHER_GUILD_INFO = 55, //返回其他军团信息（外交关系用）
            SC_GUILD_REQUEST_DEMISE = 56,	//申请禅让传位
            SC_GUILD_CANCEL_DEMISE = 57,	//取消禅让传位

            SC_GUILD_QUERY_PASS_RIGHT = 58,	//返回免战牌数量
            SC_GUILD_BUY_PASS_RIGHT = 59,	//购买免战牌,星星消耗会被更新

            //国家升级部要求请求和操作返回
            SC_GUILD_ESTABLISH_CONDITION = 60,	//国家升级条件请求
            SC_GUILD_ESTABLISH_OPERATE_RESULT = 61,	//国家升级操作请求

            //国家升阶操作请求和结果返回
            SC_GUILD_STATE_UPGRADE_CONDITION = 62,	//国家升阶条件请求
            SC_GUILD_ESTABLISH_STATE_UPGRADE = 63,  //国家升阶操作结果

            SC_GUILD_QUERY_SHOW_POSITION_INFO = 64,	//站点状态变化，军团职位最新奖励
            SC_GUILD_STATE_COLOUR = 65,	//通知客户端当前服务器中所有的国家颜色
            SC_GUILD_STATE_USED_COLOUR = 66,	//客户端返回服务器时，服务器通知所有已经被抢注过的国家颜色
            SC_GUILD_MSG_STATE_DOWNGRAD_GUILD = 67,//通知客户端取消抢注过颜色
            SC_GUILD_STATE_REGION_COLOUR = 68,  //村庄颜色

            SC_GUILD_QUERY_GUILD_GRID_INFO=69,	//返回军团格子信息
            SC_GUILD_REQUEST_GUILD_BUILD_INFO=70,	//请求军团科技列表 军团拥有科技列表
            SC_GUILD_QUERY_GUILD_GRID_LIMIT_INFO=71,	//军团升级，返回格子增加数量
            SC_GUILD_QUERY_GUILD_ACTIVITY_INFO=72,	//活动信息
            SC_GUILD_REQUEST_GUILD_PART_REGION_ROUTE=73,	//返回部分连接军团路线
            SC_GUILD_REMOVE_GUILD_PART_REGION_ROUTE=74,	//军团路线被毁坏

            SC_GUILD_LIST_LUCK_GIFT=75,	//军团成员抽奖列表
            SC_GUILD_REQUEST_LUCK_GIFT=76,	//军团成员抽奖结果

            SC_GUILD_RETURN=77,	//返回

            SC_GUILD_DECL_WAR_CONDITION=78,//军团PVP

            SC_GUILD_QUERY_SHOP_WARES_RESULT = 80,
            SC_GUILD_QUERY_SHOP_ONE_WARES_RESULT = 81,
            SC_GUILD_QUERY_CAN_BUY_SHOP_WARES_RESULT = 82,
            SC_GUILD_QUERY_BUY_SHOP_WARES_SUCCE = 83,
            SC_GUILD_QUERY_SHOP_UPDATE_NOTICE = 84,

            SC_GUILD_NATION_SHOP_UNITINFO = 85,
        }

        /// <summary>
        /// Client-to-server guild subcommands, written as the first int of each outgoing guild
        /// custom message, for example by QueryAllianceInfo and OnSendGetChosedClr.
        /// </summary>
        public enum CS_SUB_MSG
        {
            CS_GUILD_CREATE = 0,	//建立公会
            CS_GUILD_GUILD_LIST = 1,	//搜索公会
            CS_GUILD_SEARCH = 2,	//搜索一个指定的公会
            CS_GUILD_APPLY_JOIN = 3,	//申请加入公会
            CS_GUILD_CANCEL_APPLY_JOIN = 4,	//取消申请加入公会
            CS_GUILD_ACCEPT_APPLY = 5,	//管理员批准申请加入
            CS_GUILD_REFUSE_APPLY = 6,	//管理员拒绝申请加入
            CS_GUILD_GUILD_INFO = 7,	//请求公会的信息
            /// <summary>
            /// These four aliases reuse the values of the members they name (1, 2, 3 and 7), so
            /// switching on both names of a pair would not compile.
            /// </summary>
            CS_GUILD_QUERY_GUILDLIST = CS_GUILD_GUILD_LIST,
            CS_GUILD_QUERY_GUILD = CS_GUILD_SEARCH,
            CS_GUILD_APPLY_GUILD = CS_GUILD_APPLY_JOIN,
            CS_GUILD_QUERY_INFO = CS_GUILD_GUILD_INFO,
            CS_GUILD_MEMBER_LIST = 8,	//请求特定公会的成员列表
            CS_GUILD_APPLY_LIST = 9,	//请求加入申请列表
            CS_GUILD_QUIT = 10,	//退出公会
            CS_GUILD_FIRE = 11,	//开除成员
            CS_GUILD_DISMISS = 12,	//解散公会
            CS_GUILD_NOTICE = 13,	//公会公告
            CS_GUILD_MEMBER_NAME = 14,	//公会成员昵称

            CS_GUILD_ASSIGN_POS = 15,	//设置成员职位, 升职
            CS_GUILD_MODIFY_PRIV = 16,	//客户端第一次打开权限选择时还有当公会拥有职位名或权限发生改变时客户端会再次提交请求

            CS_GUILD_CREATE_POS = 17,	//创建新职位

            CS_GUILD_MOVE_TO_GROUP = 18,	//移动到某个组, 第3个值需要的参数
            CS_GUILD_REPLACE_POS = 19,	//参2,3是单个对应关系.参4是成员组长对调.4和5是相互移动成员对应关系.

            CS_GUILD_MOVE_OUT_GROUP = 20,	//移出成员, 再入默认组
            CS_GUILD_CLEAR_GROUP_MEMBER = 21,	//清空某个组的所有成员

            CS_GUILD_IDENTITY_CHANGE = 22,	//修改我的选择身份, 修改后请向客户端发送消息通知他人

            CS_GUILD_LEAVE_POS = 23,	//放弃我的职位
            CS_GUILD_EXPEL_POS = 24,	//移除别人的职位
            CS_GUILD_DELETE_POS = 25,	//删除职位

            //查询
            CS_GUILD_REQUEST_POS_INFO = 26,	//请求所有的职位权限信息
            CS_GUILD_REQUEST_POS_RIGHT = 27,	//请求我的权限信息
            CS_GUILD_REQUEST_GROUP_NUM = 28,	//请求成员数量表
            CS_GUILD_REQUEST_GROUP_MEM_DATA = 29,	//请求所有成员信息
            CS_GUILD_REQUEST_POS_ASSIGN_INFO = 30,	//请求军团职位分配信息, 传1时为只有军团员

            CS_GUILD_DO_DEMISE = 31,	//申请禅让传位
            CS_GUILD_CANCEL_DEMISE = 32,	//取消禅让申请

            CS_GUILD_DEMISE_INFO = 33,	//客户端再次打开禅让面板时请求

            CS_GUILD_REQUEST_GUILD_LOG = 34,	//客户端打开军团日志时请求

            CS_GUILD_REQUEST_MAKE_RELAITIONSHIP = 35,	//申请为盟友或中立或宣战或被统治
            CS_GUILD_CANCEL_REQUEST_RELAITIONSHIP = 36,	//消除外交关系申请
            CS_GUILD_MAKE_RELAITIONSHIP = 37,	//答复建立关系
            CS_GUILD_REFUSE_RELAITIONSHIP = 38,	//拒绝外交关系
            CS_GUILD_CANCEL_RELAITIONSHIP = 39,	//取消外交关系
            CS_GUILD_REQUEST_GUILD_CITY_INFO = 40,	//请求军团城市信息
            CS_GUILD_REQUEST_GUILD_RELATION_INFO = 41,	//请求军团的外交关系信息
            CS_GUILD_REQUEST_RELATION_APPLY_INFO = 42,	//请求外交关系申请信息
            CS_GUILD_REQUEST_GUILD_RELATION = 43,//请求特定公会关系信息

            CS_GUILD_QUERY_PASS_RIGHT = 44,	//请求免战牌数量
            CS_GUILD_BUY_PASS_RIGHT = 45,	//购买改变星星值

            CS_GUILD_ESTABLISH_STATE_COND = 46, //军团总部等级
            CS_GUILD_ESTABLISH_STATE = 47,      //国家升级

            //国家升阶查询和升阶请求发送
            CS_GUILD_ESTABLISH_STATE_UPGRADE_COND = 48,
            CS_GUILD_ESTABLISH_STATE_UPGRADE = 49,

            CS_GUILD_QUERY_SHOW_POSITION_INFO = 50,	//查询据点数量符合的所有成员最新奖励职位
            CS_GUILD_STATE_COLOUR = 51,	//客户端请求当前服务器中国家颜色
            CS_GUILD_STATE_CHOOSED_COLOUR = 52,	//客户端选择抢注一个国家颜色
            CS_GUILD_STATE_REGION_COLOUR = 53,  //客户端请求获得当前地区的村庄默认颜色

            CS_GUILD_QUERY_GUILD_GRID=54,	//查询军团格子信息
            CS_GUILD_REQUEST_GUILD_BUILD_INFO=55,	//查询军团科技信息
            CS_GUILD_QUERY_GUILD_LITMI_INFO=56,	//查询军团飞地个数
            CS_GUILD_QUERY_GUILD_ACTIVITY_INFO=57,	//查询活动信息
            CS_GUILD_REQUEST_GUILD_PART_REGION_ROUTE=58,	//请求部分军团路线连接
            CS_GUILD_REQUEST_GUILD_START_ASSEMBLY=59,	//集结
            CS_GUILD_REQUEST_GUILD_CANCEL_ASSEMBLY=60,	//取消集结
            CS_GUILD_QUERY_GUILD_S_CITY_LEVELUP=61,	//州城升级
            CS_GUILD_QUERY_INIT_RELATION_INFO=62,	//查询军团城市信息回复
            CS_GUILD_QUERY_GUILD_WONDER_LEVELUP=63,	//军团城建造

            CS_GUILD_REQUEST_LUCK_GIFT_LIST=64,	//军团成员抽奖列表
            CS_GUILD_REQUEST_LUCK_GIFT=65,	//军团成员抽奖

            CS_GUILD_REQUEST_SETTING=66,	//军团设置查询
            CS_GUILD_REQUEST_PVP_CONDITION=67,	//PVP发起条件
            CS_GUILD_REQUEST_PVP_START=68,	//发起PVP

            CS_GUILD_BUY_SHOP_WARES = 69, //军团商店购买
            CS_GUILD_QUERY_SHOP_WARES = 70, //军团商店查询
        }

        //职位权限定义
        public enum IdentityDefine
        {
            /// <summary>
            /// IDENTITY_MIN (-1) lies below every real identity. VOTE_WAY derives its values from
            /// IDENTITY_LEADER.
            /// </summary>
            IDENTITY_MIN = -1,
            NORMAL_MEMBER = 0,	//普通成员
            ELITE_MEMBER = 1,	//精锐成员
            CORE_MEMBER = 2,	//公会核心成员
            IDENTITY_LEADER = 3,	//军团长
        };


        //军团成员身份属性定义
        public enum MemberIdentity
        {
            /// <summary>
            /// Uses the same numbers as IdentityDefine, so a cast between the two enums keeps the
            /// meaning of each value.
            /// </summary>
            IDENTITY_MIN = -1,
            NORMAL_MEMBER = 0,	//普通成员
            ELITE_MEMBER = 1,	//精锐成员
            CORE_MEMBER = 2,	//公会核心成员
            IDENTITY_LEADER = 3,	//军团长
        };

        //军团升级条件枚举类型
        public enum BuildNationCondition
        {
            /// <summary>
            /// Numbering starts at 1, so a zero read from a message matches none of these
            /// conditions.
            /// </summary>
            ESTABLISH_COND_S_CITY = 1,	//都城等级
            ESTABLISH_COND_LEVEL = 2,	//军团等级
            ESTABLISH_COND_HEADER = 3,	//军团长
            ESTABLISH_COND_OPERA = 4,	//请求返回
            /// <summary>
            /// Has no explicit value and therefore follows ESTABLISH_COND_OPERA as 5.
            /// </summary>
            ESTABLISH_COND_LEVEL_COUNT, //要点占有量
        };


        //军团路线信息
        public enum RelationAction
        {
            /// <summary>
            /// Action codes for a diplomacy operation, running from 0 (cancel) to 3 (refuse).
            /// </summary>
            GUILD_RELATION_OP_CANCEL = 0,	//取消
            GUILD_RELATION_OP_REQUEST_RELATION = 1,	//申请
            GUILD_RELATION_OP_MAKE_RELATION = 2,	//建立
            GUILD_RELATION_OP_REFUSE_RELATION = 3,	//拒绝
        };

        /// <summary>
        /// Numeric relation kinds. GUILD_RELATION_MAX (5) is one above the highest real relation,
        /// GET_AFFILIATE (4).
        /// </summary>
        public enum RelationType
        {
            GUILD_RELATION_NULL = 0,
            GUILD_RELATION_FRIEND = 1,	//友好
            GUILD_RELATION_ENEMY = 2,	//宣战
            GUILD_RELATION_AFFILIATED = 3,	//统治
            GUILD_RELATION_GET_AFFILIATE = 4,	//被统治
            GUILD_RELATION_MAX = 5,	//最大值
        };

        /// <summary>
        /// Relation kinds in a relation request's result, numbered as RelationType.
        /// </summary>
        public enum RELATION_TYPE
        {
            /// <summary>
            /// Equals RelationType.GUILD_RELATION_FRIEND (1), and the enemy entry below equals
            /// GUILD_RELATION_ENEMY (2), so a RelationType value casts straight to this enum.
            /// </summary>
            ALLIANCE_RELATION_TYPE_FRIENDLY = RelationType.GUILD_RELATION_FRIEND,
            ALLIANCE_RELATION_TYPE_ENEMY = RelationType.GUILD_RELATION_ENEMY,
        }

        /// <summary>
        /// A member's identity as the leader or the member chosen to take over as leader.
        /// </summary>
        public enum VOTE_WAY
        {
            /// <summary>
            /// Equals IDENTITY_LEADER, which is 3.
            /// </summary>
            GUILD_POS_HEADER = IdentityDefine.IDENTITY_LEADER,
            /// <summary>
            /// One above the leader identity, so it is 4, a value that no IdentityDefine member
            /// uses.
            /// </summary>
            GUILD_POS_HEADER_SELECT = IdentityDefine.IDENTITY_LEADER + 1,
        }

        /// <summary>
        /// Kind of a member's position ("id;name;type"): guild positions are named by the
        /// position table.
        /// </summary>
        public enum POS_TYPE
        {
            /// <summary>
            /// The only position kind defined, with value 0.
            /// </summary>
            POS_GUILD = 0,
        }

        //查询成员选项
        public enum MemberType
        {
            /// <summary>
            /// Selects whether a member query covers every member (0) or only members who belong to
            /// a group (1).
            /// </summary>
            TOTAL = 0,//全部成员
            INGROUP = 1 //组织成员
        }

        #region 军团标题name
        /// <summary>
        /// Maps API.Role.GuildState to one of three title strings. States 0–1 give the plain
        /// alliance title, 2–3 give AllianceNation100, and 4 and above give AllianceNation103.
        /// </summary>
        public string GuildTitleName
        {
            get
            {
                // Example: GuildState 3 falls into the 2/3 case and returns AllianceNation100,
                // while GuildState 5 returns AllianceNation103.
                switch (API.Role.GuildState)
                {
                    case 0: //无国家
                    case 1: //部落
                        {
                            return API.Text.GetUIString("UI_Main_Func_Alliance");
                        }
                    case 2: //公国
                    case 3: //王国
                        {
                            return API.Text.GetUIString("AllianceNation100");
                        }
                    case 4: //帝国
                    case 5: //超级国家
                    case 6: //神国
                        {
                            return API.Text.GetUIString("AllianceNation103");
                        }
                    // Any state outside 0–6, including negative values, gets the same text as the
                    // top states.
                    default:
                        {
                            return API.Text.GetUIString("AllianceNation103");
                        }
                }
            }
        }
        #endregion

        #region 军团状态name
        /// <summary>
        /// Returns the state name for the player's own GuildState by delegating to GetGuildName.
        /// </summary>
        public string GuildStateName
        {
            get
            {
                return GetGuildName(API.Role.GuildState);
            }
        }

        /// <summary>
        /// Gives one string per state: 0 and 1 share the alliance title, and 2 through 6 map to
        /// AllianceNation101 through AllianceNation105.
        /// </summary>
        public string GetGuildName(int level)
        {
            switch (level)
            {
                case 0: //无国家
                case 1: //部落
                    {
                        return API.Text.GetUIString("UI_Main_Func_Alliance");
                    }
                case 2: //公国
                    {
                        return API.Text.GetUIString("AllianceNation101");
                    }
                case 3: //王国
                    {
                        return API.Text.GetUIString("AllianceNation102");
                    }
                case 4: //帝国
                    {
                        return API.Text.GetUIString("AllianceNation103");
                    }
                case 5: //超级国家
                    {
                        return API.Text.GetUIString("AllianceNation104");
                    }
                case 6: //神国
                    {
                        return API.Text.GetUIString("AllianceNation105");
                    }
                // Levels above 6, and negative levels, reuse the name for level 6.
                default:
                    {
                        return API.Text.GetUIString("AllianceNation105");
                    }
            }
        }
        #endregion

        #region 外交关系转为字符串
        /// <summary>
        /// Returns the localized name of a diplomacy relation, or an empty string for a relation
        /// with no case here.
        /// </summary>
        public string GetGuildRelation(eGuideRelation eGuideRelation)
        {
            string result = string.Empty;
            switch (eGuideRelation)
            {
                case eGuideRelation.GUILD_RELATION_FRIEND:
                    {
                        result = API.Text.GetUIString("AllianceDiplomacy010");
                    }
                    break;
                case eGuideRelation.GUILD_RELATION_ENEMY:
                    {
                        result = API.Text.GetUIString("AllianceDiplomacy011");
                    }
                    break;
                case eGuideRelation.GUILD_RELATION_AFFILIATED:
                    {
                        result = API.Text.GetUIString("AllianceDiplomacy012");
                    }
                    break;
                case eGuideRelation.GUILD_RELATION_GET_AFFILIATE:
                    {
                        result = API.Text.GetUIString("AllianceDiplomacy013");
                    }
                    break;
                // GUILD_RELATION_NULL and any other value leave result empty, so callers get
                // string.Empty rather than a key lookup.
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Read-only view of the in-city flag most recently passed to LaunchPanelService.
        /// </summary>
        public bool InInderCity
        {
            get { return bInInerCity; }
        }
        #endregion

        /// <summary>
        /// Set only by LaunchPanelService. OnAllianceInfo and OnAllianceReturn read it to decide
        /// whether MainPanelService must be stopped, and OnAllianceInfo also passes it to the
        /// panel.
        /// </summary>
        private bool bInInerCity;

        private int mLevel;
        /// <summary>
        /// Legion level from the last info reply that OnAllianceInfo parsed. It is not updated
        /// while one of the panels that make that handler return early is running.
        /// </summary>
        public int Level
        {
            get { return mLevel; }
            private set { mLevel = value; }
        }
        //军团状态   0未加入   2自由人   6玩家有军团,军团无国家 8军团有国家 
        public int State;

        /// <summary>
        /// 已被使用颜色
        /// </summary>
        private Dictionary<string, int> mNationUsedClr = null;
        /// <summary>
        /// Nation name to colour ID. OnChoseClrRlt and OnUsedClrRlt insert or overwrite entries,
        /// and OnDowngradeGuild removes them. The map is null before Create and after Destroy.
        /// </summary>
        public Dictionary<string, int> NationUsedClr { get { return mNationUsedClr; } }

        /// <summary>
        /// Region ID to display colour, filled by OnAllianceColorHandler. An entry for a region is
        /// overwritten whenever that region arrives again.
        /// </summary>
        private Dictionary<ushort, Color> mAllianceCityIds = null; // 保存联盟城市颜色信息
		public Dictionary<ushort, Color> AllianceCityColors { get { return mAllianceCityIds; } }

        /// <summary>
        /// Serializers fetched on first use and then reused; see GetCityNameByID and
        /// GetAllianceClrByID.
        /// </summary>
        private WorldAreaSerializer mWorldAreaSerial = null;
        private NationColorSerializer mClrSeri = null;

        /// <summary>
        /// Builds the two colour dictionaries, but only when the base Create succeeds. The message
        /// handlers index them without null checks, so this must run before Start.
        /// </summary>
        public override bool Create()
        {

            if (base.Create())
            {
                // Both maps start empty; the server fills them through colour replies.
                mNationUsedClr = new Dictionary<string, int>();
                mAllianceCityIds = new Dictionary<ushort, Color>();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Subscribes the handlers once the base Start succeeds. Stop must remove exactly these
        /// three subscriptions.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                //注册换回回调函数 treelist
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, OnAllianceHandler);
                //收到军团信息回包
                API.Event.Add(EventDefine.SC_GUILD_GUILD_INFO, OnAllianceInfo);

                // Watches the role's GuildName property so that gaining a legion can switch the UI
                // from the create panel to the alliance panel.
                API.Role.BindProp("GuildName", OnGuildNameChange, false);

                return true;
            }
            return false;
        }

        #region 事件监听
        //监听军团名变化
        private void OnGuildNameChange()
        {
            // An empty name means the player has no legion, so there is no panel to switch.
            if(string.IsNullOrEmpty(API.Role.GuildName))
            {
                return;
            }
            else
            {
                //关闭加入军团界面
                if (API.UIService.StateRunning<CreatAlliancePanelService>())
                {
                    // Closes the create/join panel once the player has a legion name. The main
                    // alliance panel is then requested only if it is not already open.
                    API.UIService.Close<CreatAlliancePanelService>();
                    //还没打开军团界面
                    if (!API.UIService.StateRunning<AlliancePanelService>())
                    {
                        // Goes through the data-service registry rather than this instance, and
                        // passes false as the in-city flag, so OnAllianceInfo will stop
                        // MainPanelService.
                        API.DataService.Get<AllianceService>().LaunchPanelService(false);
                    }
                }
            }
        }
        #endregion

        #region 生命周期函数
        /// <summary>
        /// Undoes Start and empties the colour maps without dropping them, so a later Start can
        /// fill them again.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                // Clearing rather than nulling keeps the handlers from failing if a colour reply
                // arrives after a restart.
                mNationUsedClr.Clear();
                mAllianceCityIds.Clear();


                // Unsubscribes in the reverse order of Start; leaving one behind would let a
                // stopped service keep reacting.
                API.Event.Remove(EventDefine.SC_GUILD_GUILD_INFO, OnAllianceInfo);
                //解除协议回调函数
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, OnAllianceHandler);
                API.Role.UnBindProp("GuildName", OnGuildNameChange);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drops the colour dictionaries and the city filter after the base Destroy succeeds. Any
        /// colour handler that runs after this would fail on the null maps.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (mNationUsedClr != null)
                    mNationUsedClr = null;

                if (mAllianceCityIds != null)
                    mAllianceCityIds = null;

                // The filter is cleared and nulled; CityFilter will build a fresh set on its next
                // read.
                if (_cityFilter!=null)
                {
                    _cityFilter.Clear();
                    _cityFilter = null;

                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Restarts the subscriptions after a base Reset. Stop runs before Start so the handlers
        /// are not registered twice, and it also empties the colour maps.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
                // Start is called without a VarStore, so it receives its default null.
                Stop();
                Start();
                return true;
            }
            return false;
        }
        #endregion

        #region 外部调用开启军团界面
        /// <summary>
        /// Stores the in-city flag before sending the info request, because the flag is read when
        /// the reply reaches OnAllianceInfo and OnAllianceReturn.
        /// </summary>
        public void LaunchPanelService(bool bInInerCity)
        {
            this.bInInerCity = bInInerCity;
            //联盟请求
            QueryAllianceInfo();

        }
        //关闭打开的界面
        public void ClosePanelService()
        {
            // Closes the alliance panel and the member panel, each only if it is running, so
            // calling this with neither open does nothing.
            if (API.UIService.StateRunning<AlliancePanelService>())
            {
                API.UIService.Close<AlliancePanelService>();
            }

            if (API.UIService.StateRunning<AllianceMemberService>())
            {
                API.UIService.Close<AllianceMemberService>();
            }
        }
        #endregion
        #region 回调函数
        /// <summary>
        /// Entry point for guild custom messages from the server. Index 2 holds the subcommand, so
        /// p starts at 2 and is 3 after the read. Most cases forward the whole VarStore as an event
        /// so each listener parses it, while the colour cases parse here starting from p.
        /// </summary>
        private void OnAllianceHandler(VarStore args)
        {
            //军团协议回包
            int p = 2;

            //获取协议子命令
            int msgType = args.GetInt(p++);
            //这里把收到的军团回包信息全部发送给界面，然后界面再做分发
            switch (msgType)
            {
                //收到军团信息通知界面
                case (int)SC_SUB_MSG.SC_GUILD_GUILD_INFO:
                    // OnAllianceInfo, subscribed in Start, receives this event; it re-reads the
                    // payload from index 3.
                    API.Event.Send(EventDefine.SC_GUILD_GUILD_INFO, args);
                    break;
                //查询公告回包
                case (int)SC_SUB_MSG.SC_GUILD_NOTICE_RESULT:
                    API.Event.Send(EventDefine.SC_GUILD_NOTICE_RESULT, args);
                    break;
                //查询成员回包
                case (int)SC_SUB_MSG.SC_GUILD_MEMBER_LIST:
                    API.Event.Send(EventDefine.SC_GUILD_MEMBER_LIST, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_APPLY_LIST:
                    // The apply-list event is forwarded first. If the alliance panel is open, a
                    // fresh info request follows, and OnAllianceInfo returns at once for that
                    // reply because the panel is running.
                    API.Event.Send(EventDefine.SC_GUILD_APPLY_LIST, args);
                    {
                        if (API.UIService.StateRunning<AlliancePanelService>())
                        {
                            //刷新军团
                            QueryAllianceInfo();
                        }
                    }
                    break;
                //接受
                case (int)SC_SUB_MSG.SC_GUILD_ACCEPT_RESULT:
                    API.Event.Send(EventDefine.SC_GUILD_ACCEPT_RESULT, args);
                    break;
                //拒绝
                case (int)SC_SUB_MSG.SC_GUILD_REFUSE_RESULT:
                    API.Event.Send(EventDefine.SC_GUILD_REFUSE_RESULT, args);
                    break;
                //解散
                case (int)SC_SUB_MSG.SC_GUILD_DISMISS_RESULT:
                    API.Event.Send(EventDefine.SC_GUILD_DISMISS_RESULT, args);
                    break;
                //开除成员
                case (int)SC_SUB_MSG.SC_GUILD_FIRE_RESULT:
                    API.Event.Send(EventDefine.SC_GUILD_FIRE_RESULT, args);
                    break;
                //退出
                case (int)SC_SUB_MSG.SC_GUILD_QUIT_RESULT:
                    API.Event.Send(EventDefine.SC_GUILD_QUIT_RESULT, args);
                    break;
                //设置职位结果
                case (int)SC_SUB_MSG.SC_GUILD_ASSIGN_POS:
                    API.Event.Send(EventDefine.SC_GUILD_ASSIGN_POS, args);
                    break;
                //创建职位结果
                case (int)SC_SUB_MSG.SC_GUILD_CREATE_POS:
                    API.Event.Send(EventDefine.SC_GUILD_CREATE_POS, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_DELETE_POS:
                    API.Event.Send(EventDefine.SC_GUILD_DELETE_POS, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_BE_ASSIGN_POS:
                    API.Event.Send(EventDefine.SC_GUILD_BE_ASSIGN_POS, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_LEAVE_POS_RESULT:
                    API.Event.Send(EventDefine.SC_GUILD_LEAVE_POS_RESULT, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_EXPEL_POS_RESULT:
                    API.Event.Send(EventDefine.SC_GUILD_EXPEL_POS_RESULT, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_BE_EXPEL_POS:
                    API.Event.Send(EventDefine.SC_GUILD_BE_EXPEL_POS, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_MODIFY_PRIV:
                    API.Event.Send(EventDefine.SC_GUILD_MODIFY_PRIV, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_BE_MODIFY_PRIV:
                    API.Event.Send(EventDefine.SC_GUILD_BE_MODIFY_PRIV, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_REPLACE_POS_RESULT:
                    API.Event.Send(EventDefine.SC_GUILD_REPLACE_POS_RESULT, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_BE_REPLACE_POS:
                    API.Event.Send(EventDefine.SC_GUILD_BE_REPLACE_POS, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_GET_REPLACE_POS:
                    API.Event.Send(EventDefine.SC_GUILD_GET_REPLACE_POS, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_BECOME_GROUP_LEADER:
                    API.Event.Send(EventDefine.SC_GUILD_BECOME_GROUP_LEADER, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_BE_REPLACE_GROUP_LEADER:
                    API.Event.Send(EventDefine.SC_GUILD_BE_REPLACE_GROUP_LEADER, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_BE_MOVE_TO_GROUP_RESULT:
                    API.Event.Send(EventDefine.SC_GUILD_BE_MOVE_TO_GROUP_RESULT, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_BE_MOVE_TO_GROUP:
                    API.Event.Send(EventDefine.SC_GUILD_BE_MOVE_TO_GROUP, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_BE_MOVE_OUT_GROUP_RESULT:
                    API.Event.Send(EventDefine.SC_GUILD_BE_MOVE_OUT_GROUP_RESULT, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_BE_MOVE_OUT_GROUP:
                    API.Event.Send(EventDefine.SC_GUILD_BE_MOVE_OUT_GROUP, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_BE_CLEAR_GROUP:
                    API.Event.Send(EventDefine.SC_GUILD_BE_CLEAR_GROUP, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_IDENTITY_CHANGE_RESULT:
                    API.Event.Send(EventDefine.SC_GUILD_IDENTITY_CHANGE_RESULT, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_IDENTITY_BE_CHANGE:
                    API.Event.Send(EventDefine.SC_GUILD_IDENTITY_BE_CHANGE, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_RESPONSE_POS_INFO:
                    API.Event.Send(EventDefine.SC_GUILD_RESPONSE_POS_INFO, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_RESPONSE_POS_RIGHT:
                    API.Event.Send(EventDefine.SC_GUILD_RESPONSE_POS_RIGHT, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_RESPONSE_GROUP_NUM_INFO:
                    API.Event.Send(EventDefine.SC_GUILD_RESPONSE_GROUP_NUM_INFO, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_RESPONSE_GROUP_MEM_INFO:
                    API.Event.Send(EventDefine.SC_GUILD_RESPONSE_GROUP_MEM_INFO, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_RESPONSE_ASSIGN_POS_INFO:
                    API.Event.Send(EventDefine.SC_GUILD_RESPONSE_ASSIGN_POS_INFO, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_DEMISE_HEADER:
                    API.Event.Send(EventDefine.SC_GUILD_DEMISE_HEADER, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_BE_DEMISE_HEADER:
                    API.Event.Send(EventDefine.SC_GUILD_BE_DEMISE_HEADER, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_CANCEL_DEMISE_RESULT:
                    API.Event.Send(EventDefine.SC_GUILD_CANCEL_DEMISE_RESULT, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_DEMISE_INFO:
                    API.Event.Send(EventDefine.SC_GUILD_DEMISE_INFO, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_CLEAR_GROUP_RESULT:
                    API.Event.Send(EventDefine.SC_GUILD_CLEAR_GROUP_RESULT, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_RESPONSE_GUILD_LOG:
                    API.Event.Send(EventDefine.SC_GUILD_RESPONSE_GUILD_LOG, args);
                    break;
                //申请外交关系结果
                case (int)SC_SUB_MSG.SC_GUILD_REQUEST_RELATION_RESULT:
                    API.Event.Send(EventDefine.SC_GUILD_REQUEST_RELATION_RESULT, args);
                    break;
                //消除外交关系申请
                case (int)SC_SUB_MSG.SC_GUILD_CANCEL_REQUEST_RELATION:
                    API.Event.Send(EventDefine.SC_GUILD_CANCEL_REQUEST_RELATION, args);
                    break;
                //答复外交关系成功结果
                case (int)SC_SUB_MSG.SC_GUILD_MAKE_RELATION_RESULT:
                    API.Event.Send(EventDefine.SC_GUILD_MAKE_RELATION_RESULT, args);
                    break;
                //拒绝外交关系结果
                case (int)SC_SUB_MSG.SC_GUILD_REFUSE_RELATION_RESULT:
                    API.Event.Send(EventDefine.SC_GUILD_REFUSE_RELATION_RESULT, args);
                    break;
                //取消外交关系结果
                case (int)SC_SUB_MSG.SC_GUILD_CANCEL_RELATION_RESULT:
                    API.Event.Send(EventDefine.SC_GUILD_CANCEL_RELATION_RESULT, args);
                    break;
                //返回军团城市信息
                case (int)SC_SUB_MSG.SC_GUILD_REQUEST_GUILD_CITY_INFO:
                    API.Event.Send(EventDefine.SC_GUILD_REQUEST_GUILD_CITY_INFO, args);
                    break;
                //返回军团的外交关系信息
                case (int)SC_SUB_MSG.SC_GUILD_REQUEST_GUILD_RELATION_INFO:
                    API.Event.Send(EventDefine.SC_GUILD_REQUEST_GUILD_RELATION_INFO, args);
                    break;
                //返回军团外交关系申请信息
                case (int)SC_SUB_MSG.SC_GUILD_REQUEST_RELATION_APPLY_INFO:
                    API.Event.Send(EventDefine.SC_GUILD_REQUEST_RELATION_APPLY_INFO, args);
                    break;
                //前段请求特定军团信息，返回特定军团信息
                case (int)SC_SUB_MSG.SC_GUILD_REQUEST_OTHER_GUILD_INFO:
                    API.Event.Send(EventDefine.SC_GUILD_REQUEST_OTHER_GUILD_INFO, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_REQUEST_DEMISE:
                    API.Event.Send(EventDefine.SC_GUILD_REQUEST_DEMISE, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_CANCEL_DEMISE:
                    API.Event.Send(EventDefine.SC_GUILD_CANCEL_DEMISE, args);
                    break;
                case (int)SC_SUB_MSG.SC_GUILD_QUERY_SHOW_POSITION_INFO:
                    // This subcommand is forwarded under a differently named event,
                    // SC_GUILD_POSITION.
                    API.Event.Send(EventDefine.SC_GUILD_POSITION, args);
                    break;
                //返回已被占领国家颜色
                case (int)SC_SUB_MSG.SC_GUILD_STATE_COLOUR:
                    // The colour helpers receive p (3) so they read the payload right after the
                    // subcommand.
                    OnChoseClrRlt(p, args);
                    break;
                //返回已被抢注颜色
                case (int)SC_SUB_MSG.SC_GUILD_STATE_USED_COLOUR:
                    OnUsedClrRlt(p, args);
                    break;
                //降级事件响应
                case (int)SC_SUB_MSG.SC_GUILD_MSG_STATE_DOWNGRAD_GUILD:
                    OnDowngradeGuild(p, args);
                    break;
                //返回联盟城市颜色
                case (int)SC_SUB_MSG.SC_GUILD_STATE_REGION_COLOUR:
                    // Region colours are stored in mAllianceCityIds; no event is raised for them
                    // here.
                    OnAllianceColorHandler(p, args);
                    break;
                //返回军团格子信息
                case (int)SC_SUB_MSG.SC_GUILD_QUERY_GUILD_GRID_INFO:
                    API.Event.Send(EventDefine.SC_GUILD_QUERY_GRID, args);
                    break;
                // The server answers with this subcommand when the player has no legion info to
                // show, and the create/join panel is opened instead.
                case (int)SC_SUB_MSG.SC_GUILD_RETURN:
                    OnAllianceReturn();
                    break;
                // Unhandled subcommands are dropped without any event.
                default:
                    break;

            }
        }

        #endregion
        #region 处理村庄信息
        /// <summary>
        /// 解析城市信息
        /// </summary>
        /// <param name="strCityID">城市ID</param>
        /// <returns>城市名称</returns>
        public string parseCityName(string strCityID)
        {

            // An empty or null ID list returns the UICollect11 text in place of any region name.
            if (string.IsNullOrEmpty(strCityID))
            {
                return API.Text.GetUIString("UICollect11");
            }
            GameConfigSerializer gameConfigSerializer = API.Serial.GetSerializer<GameConfigSerializer>();
            // Without the config serializer no limit can be read, so an empty string is returned.
            if (gameConfigSerializer == null)
                return string.Empty;
            string gameInfo = gameConfigSerializer.GetGameConfigById("AllianceRegionCount");
            // AllianceRegionCount caps how many names are joined. If it is missing or does not
            // parse, the cap becomes 0, and the join stops after the first name.
            int gameInfoValue = API.Tools.IntParse(gameInfo, 0);

            string strRegionName = string.Empty;
            // Input is a comma-separated list of region IDs, such as "12,0,35".
            string[] strCity = strCityID.Split(new char[] { ',' });
            string str = string.Empty;
            int count = 0;
            if (strCity.Length > 0)
            {
                for (int i = 0; i < strCity.Length; i++)
                {
                    int iCityID = API.Tools.IntParse(strCity[i], 0);
                    // An ID of 0, or a part that does not parse, stands for the UICollect11 text
                    // rather than a region.
                    if (iCityID == 0)
                    {
                        str = API.Text.GetUIString("UICollect11");
                    }
                    else
                    {
                        str = API.Text.GetRegionString(API.Text.GetRegionNameByID(iCityID));
                    }
                    //当玩家建造“军团城市建造令”时，客户端不能显示字符串“军团城市”，只能显示具体的区域名称
                    if (str.Contains("SuperRegion"))
                    {
                        // Names containing "SuperRegion" are skipped and not counted, so only
                        // specific area names appear.
                        continue;
                    }
                    // Empty lookups are skipped and do not count toward the cap.
                    if (!string.IsNullOrEmpty(str))
                    {
                        //拼接城市名称
                        if (string.IsNullOrEmpty(strRegionName))
                        {
                            strRegionName = str;
                        }
                        else
                        {
                            // Names are joined with the "、" separator.
                            strRegionName = API.StringHelper.StringBuilder(strRegionName, "、", str);
                        }
                        // Example with a cap of 2 and "12,0,35": the name of region 12 is taken
                        // first, then the UICollect11 text makes count 2, "…" is appended and
                        // region 35 is never read.
                        if (++count >= gameInfoValue)
                        {
                            strRegionName = API.StringHelper.StringBuilder(strRegionName, "…");
                            break;
                        }
                    }
                }
            }
            // Returns an empty string if every entry was skipped.
            return strRegionName;
        }

        #endregion
        #region 处理国家信息

        /// <summary>
        /// 解析国家信息
        /// </summary>
        /// <param name="StateName"></param>
        /// <returns></returns>
        public string parseStateName(string StateName)
        {
            // Parses a comma-separated list of region IDs and joins their names the same way
            // parseCityName does. An empty input returns UICollect11.
            if (string.IsNullOrEmpty(StateName))
            {
                return API.Text.GetUIString("UICollect11");
            }
            GameConfigSerializer gameConfigSerializer = API.Serial.GetSerializer<GameConfigSerializer>();
            if (gameConfigSerializer == null)
                return string.Empty;
            string gameInfo = gameConfigSerializer.GetGameConfigById("AllianceRegionCount");
            int gameInfoValue = API.Tools.IntParse(gameInfo, 0);

            string strRegionName = string.Empty;
            // Every listed ID is joined; unlike parseCityName, this loop applies no count cap and
            // adds no "…".
            string[] strState = StateName.Split(new char[] { ',' });
            string str = string.Empty;
            int i = 0;
            if (strState.Length > 0)
            {
                for (i = 0; i < strState.Length; i++)
                {
                    int iStateID = API.Tools.IntParse(strState[i], 0);
                    if (iStateID == 0)
                    {
                        str = API.Text.GetUIString("UICollect11");
                    }
                    else
                    {
                        str = API.Text.GetRegionString(API.Text.GetRegionNameByID(iStateID));
                    }
                    //当玩家建造“军团城市建造令”时，客户端不能显示字符串“军团城市”，只能显示具体的区域名称
                    if (str.Contains("SuperRegion"))
                    {
                        // Names containing "SuperRegion" are left out of the joined text.
                        continue;
                    }
                    if (!string.IsNullOrEmpty(str))
                    {
                        //拼接城市名称
                        if (string.IsNullOrEmpty(strRegionName))
                        {
                            strRegionName = str;
                        }
                        else
                        {
                            // Joined with "、". Entries that resolve to empty strings add nothing.
                            strRegionName = API.StringHelper.StringBuilder(strRegionName, "、", str);
                        }
                    }
                }
            }
            // Example: "4,0" gives the name of region 4, then "、", then the UICollect11 text.
            return strRegionName;
        }
        #endregion
        #region 通过城市ID获取城市名
        /// <summary>
        /// 通过城市ID获取城市名
        /// </summary>
        /// <param name="regionID"></param>
        /// <returns></returns>
        public string GetCityNameByID(int regionID)
        {
            // Returns the area name from WorldAreaSerializer, or an empty string when the
            // serializer is unavailable.
            string szCityName = string.Empty;

            // The serializer is fetched on first use and kept. A failed fetch leaves the field
            // null, so the next call tries again.
            if (mWorldAreaSerial == null)
            {
                mWorldAreaSerial = API.Serial.GetSerializer<WorldAreaSerializer>();
            }
            if (mWorldAreaSerial != null)
            {
                szCityName = mWorldAreaSerial.GetAreaNameById(regionID);
            }

            return szCityName;
        }
        #endregion
        #region 通过城市type获取城市类型    
        /// <summary>
        /// 通过城市type获取城市类型
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetStrTypeByCityType(int type)
        {
            // Chooses a type label by numeric range: 1–8 give AllianceCity005, 101–147 give
            // AllianceCity011, and anything else, such as 0 or 9, gives AllianceCity012.
            string strCityType = string.Empty;
            //府
            if (type >= 1 && type <= 8)
            {
                strCityType = API.Text.GetUIString("AllianceCity005");
            }
            else if (type >= 101 && type <= 147)
            {
                strCityType = API.Text.GetUIString("AllianceCity011");
            }
            else
            {
                strCityType = API.Text.GetUIString("AllianceCity012");
            }
            return strCityType;
        }

        /// <summary>
        /// Maps the four basic resource kinds and the guild mine to fixed text keys.
        /// </summary>
        public string GetStrTypeByResBlockType(int type)
        {
            switch ((ResType)type)
            {
                case ResType.RESOURCE_TYPE_CROP:
                    return API.Text.GetUIString("Res_130");

                case ResType.RESOURCE_TYPE_WOOD:
                    return API.Text.GetUIString("Res_230");

                case ResType.RESOURCE_TYPE_METAL:
                    return API.Text.GetUIString("Res_330");

                case ResType.RESOURCE_TYPE_STONE:
                    return API.Text.GetUIString("Res_430");

                case ResType.RESOURCE_TYPE_GUILD_MINE:
                    return API.Text.GetUIString("Res_100");

                default:
                    // Other types build the key from the number itself, so type 7 looks up "Res_7"
                    // through GetStringPlus.
                    return API.Text.GetStringPlus(API.StringHelper.StringBuilder("Res_", type.ToString()));
            }
        }
        #endregion

        #region 转变职位
        /// <summary>
        /// Localizes a position key. For the position-1 description key, the legion state is added
        /// as a suffix so the title follows the state.
        /// </summary>
        public string ConvertGuildPos(string pos)
        {
            if (string.IsNullOrEmpty(pos))
                return string.Empty;

            // Only keys containing "PositionID1_Desc" get the state suffix; all other keys are
            // looked up as given.
            if (pos.Contains("PositionID1_Desc"))
            {
                //军团等级默认为1级，避免后端发送的军团等级为0
                int AllianceLevel = API.Role.GuildState >= 1 ? API.Role.GuildState : 1;
                // Example: with GuildState 0 the key becomes "PositionID1_Desc_1", because the
                // level is raised to at least 1; with GuildState 4 it becomes
                // "PositionID1_Desc_4".
                return API.Text.GetUIString(API.StringHelper.StringBuilder(pos, "_", AllianceLevel));
            }
            // An empty or null pos never reaches this line; it returned string.Empty at the top.
            return API.Text.GetUIString(API.StringHelper.StringBuilder(pos));
        }
        #endregion

        #region 返回职位与权限
        //Type;Desc;lv;
        public Dictionary<int, string> PositionName(string strPosition)
        {
            // Result map from position type ID to display name. An empty or null input returns it
            // empty.
            Dictionary<int, string> name = new Dictionary<int, string>();
            if (string.IsNullOrEmpty(strPosition))
            {
                return name;
            }

            string strName = string.Empty;
            // Entries are separated by commas, and each entry holds its fields separated by
            // semicolons.
            string[] list = strPosition.Split(new char[] { ',' });
            for (int i = 0; i < list.Length; i++)
            {
                string[] temp = list[i].Split(new char[] { ';' });
                // Entries with fewer than three fields are skipped without any error.
                if (temp.Length > 2)
                {
                    int iTypeID = API.Tools.IntParse(temp[0], 0);
                    strName = temp[1];
                    int lv = API.Tools.IntParse(temp[2], 0);
                    // The position config is fetched again for every entry. When it is missing,
                    // the name from the string is kept.
                    PositionConfSerializer config = API.Serial.GetSerializer<PositionConfSerializer>();
                    if (config != null)
                    {
                        // Level 0 means the name is taken from the position config's Desc for this
                        // type ID. Other levels keep the name sent in the string.
                        if (lv == 0)
                        {
                            PositionConfInfo positionInfo = config.GetPositionConfInfoByID(iTypeID);
                            if (positionInfo != null)
                            {
                                strName = API.Text.GetUIString(positionInfo.Desc);
                            }
                        }
                    }

                    // The name is passed through ConvertGuildPos only while this service is
                    // running, so position 1 picks up its state-specific title.
                    if (API.DataService.StateRunning<AllianceService>())
                    {
                        strName = API.DataService.Get<AllianceService>().ConvertGuildPos(strName);
                    }

                    // If a type ID appears twice, the first entry wins and later ones are ignored.
                    if (!name.ContainsKey(iTypeID))
                    {
                        name.Add(iTypeID, strName);
                    }
                }
            }
            return name;
        }
        #endregion

        #region 领取已被占领的颜色
        /// <summary>
        /// 领取已被占领的颜色
        /// </summary>
        public void OnSendGetChosedClr()
        {
            // Sends only the CS_GUILD_STATE_CHOOSED_COLOUR subcommand, with no arguments after it.
            // The result comes back as SC_GUILD_STATE_COLOUR through OnChoseClrRlt.
            VarStore args = VarStore.CreateVarStore();
            args.AddInt((int)CS_SUB_MSG.CS_GUILD_STATE_CHOOSED_COLOUR);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, args);
        }

        /// <summary>
        /// Reads the result code, nation name and colour ID in that order, starting at p (3).
        /// </summary>
        private void OnChoseClrRlt(int p, VarStore args)
        {

            //国家选择结果
            int iCCResult = args.GetInt(p++);
            // The name is read even on failure so the fields stay in the same order as the
            // message.
            string strNationName = args.GetWideStr(p++);
            int iNationColorID = args.GetInt(p++);

            //选择成功
            if (iCCResult == 1)
            {
                // Only a result of 1 stores the colour. The name is inserted or its colour
                // overwritten, so repeats never throw.
                if (mNationUsedClr.ContainsKey(strNationName))
                    mNationUsedClr[strNationName] = iNationColorID;
                else
                {
                    mNationUsedClr.Add(strNationName, iNationColorID);
                }
            }

            // The map and minimap are refreshed even when the choice failed.
            API.MapTools.UpdateCountyState();//更新地图内容
            if (API.UIService.StateRunning<MainPanelService>())
            {
                API.UIService.Get<MainPanelService>().ForcedUpdateMiniMap(); //强制刷新小地图
            }
        }

        /// <summary>
        /// 获得已被使用颜色返回
        /// </summary>
        /// <param name="p"></param>
        /// <param name="args"></param>
        private void OnUsedClrRlt(int p, VarStore args)
        {
            //被使用过的国家颜色数量
            int iNationColorNum = args.GetInt(p++);
            // The payload is a count followed by that many pairs of name and colour ID. For
            // example, a count of 2 reads name, id, name, id.
            string strNationName = string.Empty;
            int iNationColorID = 0;
            // A count of zero or less skips the loop and changes no entries, although the map
            // refresh below still runs.
            for (int i = 0; i < iNationColorNum; i++)
            {
                strNationName = args.GetWideStr(p++);
                iNationColorID = args.GetInt(p++);
                // Inserts or overwrites each listed name. Names already stored but absent from
                // this reply are kept.
                if (mNationUsedClr.ContainsKey(strNationName))
                    mNationUsedClr[strNationName] = iNationColorID;
                else
                {
                    mNationUsedClr.Add(strNationName, iNationColorID);
                }
            }
            // Redraws the map and forces a minimap update so the new colours appear.
            API.MapTools.UpdateCountyState();//更新地图内容
            if (API.UIService.StateRunning<MainPanelService>())
            {
                API.UIService.Get<MainPanelService>().ForcedUpdateMiniMap(); //强制刷新小地图
            }
        }
        #endregion

        #region 国家降级结果
        /// <summary>
        /// 国家降级结果
        /// </summary>
        /// <param name="p"></param>
        /// <param name="args"></param>
        private void OnDowngradeGuild(int p, VarStore args)
        {
            // Reads the downgraded nation's name, then an int count that follows it in the
            // message.
            string strNationName = args.GetWideStr(p++);
            // Removing the name frees its colour in mAllianceCityIds' sibling map NationUsedClr; a
            // name that is not present is skipped by the check.
            int iCount = args.GetInt(p++);

            //并请删除已选国家颜色
            if (mNationUsedClr.ContainsKey(strNationName))
                mNationUsedClr.Remove(strNationName);

            // Redraws the map and minimap so the freed colour disappears.
            API.MapTools.UpdateCountyState();//更新地图内容
            if (API.UIService.StateRunning<MainPanelService>())
            {
                API.UIService.Get<MainPanelService>().ForcedUpdateMiniMap(); //强制刷新小地图
            }
        }
        #endregion

        #region 联盟城市颜色返回
        /// <summary>
        /// 联盟城市颜色返回
        /// </summary>
        /// <param name="p"></param>
        /// <param name="args"></param>
        private void OnAllianceColorHandler(int p, VarStore args)
        {
            // Payload layout: a count, then for each entry a region ID, a colour ID and a guild
            // name, all read in order from p.
            int count = args.GetInt(p++);
            // Colours are looked up through the registered service instance. If none is
            // registered, the whole payload is ignored and the map stays unchanged.
            AllianceService allianceService = API.DataService.Get<AllianceService>();
            if (allianceService != null)
            {
                for (int i = 0; i < count; ++i)
                {
                    // The int is cast to ushort without a check, so an ID of 65536 would be stored
                    // under key 0.
                    ushort RegionId = (ushort)args.GetInt(p++);
                    int ClrId = args.GetInt(p++);
                    string strGuildName = args.GetWideStr(p++);
                    // The owning guild's relation decides whether the palette colour or the fixed
                    // relation colour is used.
                    eGuideRelation relation = API.DataService.Get<WorldRegionService>().GetRelationByAllianceName(strGuildName);
                    // Fixed colour with components (168/255, 0, 0) and alpha 180/255, used for
                    // regions held by a guild whose relation is ENEMY.
                    Color RelationColor = new Color((float)168 / 255f, (float)0 / 255f, (float)0, 180f / 255f);//外交关系颜色
                    // Both branches pick the same colour; one overwrites an existing region and
                    // the other adds a new one, so a repeated region ID never throws. An unknown
                    // colour ID gives Color.clear.
                    if (mAllianceCityIds.ContainsKey(RegionId))
                    {
                        Color color = allianceService.GetAllianceClrByID(ClrId);
                        if (relation == eGuideRelation.GUILD_RELATION_ENEMY)
                        {
                            mAllianceCityIds[RegionId] = RelationColor;
                        }
                        else
                        {
                            mAllianceCityIds[RegionId] = color;
                        }

                    }
                    else
                    {
                        Color color = allianceService.GetAllianceClrByID(ClrId);
                        if (relation == eGuideRelation.GUILD_RELATION_ENEMY)
                        {
                            mAllianceCityIds.Add(RegionId, RelationColor);
                        }
                        else
                        {
                            mAllianceCityIds.Add(RegionId, color);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Static helper that reads this service's State through the data-service registry, then
        /// looks up the UI text for the key.
        /// </summary>
        public static string ConvertUIString(string UIString)
        {
            //军团状态0未加入1自由人2军团无国家状态3军团有国家状态
            int iPointAllicanceStatus = 0;
            string allianceText = string.Empty;
            iPointAllicanceStatus = API.DataService.Get<AllianceService>().State;
            // An empty suffix is appended, so the text returned is the one for UIString itself.
            return API.Text.GetUIString(API.StringHelper.StringBuilder(UIString, allianceText));
        }
        #region 发送请求军团信息消息
        /// <summary>
        /// Sends the CS_GUILD_GUILD_INFO subcommand with no further arguments. The server answers
        /// with SC_GUILD_GUILD_INFO, which reaches OnAllianceInfo, or with SC_GUILD_RETURN.
        /// </summary>
        private void QueryAllianceInfo()
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt((int)CS_SUB_MSG.CS_GUILD_GUILD_INFO); //军团消息
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, args);
        }
        #endregion
        /// <summary>
        /// Opens the create/join panel in place of the alliance panel. MainPanelService is stopped
        /// unless the request came from inside the city, which matches what OnAllianceInfo does.
        /// </summary>
        private void OnAllianceReturn()
        {
            API.UIService.Open<CreatAlliancePanelService>(null);

            if (!bInInerCity)
            {
                API.UIService.Stop<MainPanelService>();
            }
        }
        /// <summary>
        /// Builds an AllianceInfo from the info reply and opens the alliance panel. It returns at
        /// once while any of the four alliance panels below is running, so State and Level keep
        /// their old values in that case.
        /// </summary>
        private void OnAllianceInfo(ObjectEvent oEvent)
        {
            if (API.UIService.StateRunning<AlliancePanelService>())
            {
                return;
            }

            if (API.UIService.StateRunning<AllianceBuildPanelService>())
            {
                return;
            }

            if (API.UIService.StateRunning<AllianceBuildUPanelSvr>())
            {
                return;
            }

            if (API.UIService.StateRunning<AllianceFortMainPanelService>())
            {
                return;
            }

            // The event carries the same VarStore that OnAllianceHandler forwarded; a null payload
            // is ignored.
            VarStore args = oEvent.data;
            if (args == null) return;
            // Index 2 held the subcommand, so the fields start at 3. They must be read in exactly
            // the order the server writes them, and one missed read would shift every later field.
            int p = 3;
            //军团名称
            AllianceInfo m_AllianceInfo = new AllianceInfo();
            // Text fields use GetWideStr, the experience total uses GetInt64, and the remaining
            // fields are ints.
            m_AllianceInfo.Name = args.GetWideStr(p++);
            //军团长
            m_AllianceInfo.LeaderName = args.GetWideStr(p++);
            //军团等级
            m_AllianceInfo.Level = args.GetInt(p++);
            //当前成员人数
            m_AllianceInfo.CurrentNum = args.GetInt(p++);
            //最大成员人数
            m_AllianceInfo.MaxNum = args.GetInt(p++);
            //当前军团经验
            m_AllianceInfo.CurrentExp = args.GetInt64(p++);
            //最大军团经验
            m_AllianceInfo.MaxExp = args.GetInt(p++);
            //公告
            m_AllianceInfo.Notice = args.GetWideStr(p++);
            //申请人数
            m_AllianceInfo.ApplyNum = args.GetInt(p++);
            //权限移交
            m_AllianceInfo.UnderLeaderTrans = args.GetInt(p++);
            //国家状态
            m_AllianceInfo.State = args.GetInt(p++);
            //外交关系申请数量
            m_AllianceInfo.DiplomacyApplyNum = args.GetInt(p++);
            //颜色
            m_AllianceInfo.ColorId = args.GetInt(p++);
            //所属区域
            m_AllianceInfo.shortName = args.GetWideStr(p++);
            //城市数量
            m_AllianceInfo.CityCount = args.GetInt(p++);
            m_AllianceInfo.Region = args.GetInt(p++);
            //申请门槛等级
            m_AllianceInfo.PlayerApplyLv = args.GetInt(p++);
            //申请盟友开关
            m_AllianceInfo.CloseDiplomacy = args.GetInt(p++);
            //集结令数量
            m_AllianceInfo.AllianceOrderAmount = args.GetInt(p++);
            //古国
            m_AllianceInfo.AncientCountry = args.GetInt(p++);
            //记录当前国家状态
            State = m_AllianceInfo.State;
            // The panel receives the info object first and the in-city flag second.
            VarStore oVs = VarStore.CreateVarStore();
            oVs.AddObject(m_AllianceInfo);
            oVs.AddBool(bInInerCity);
            
            // The panel is not opened while the fort confirmation panel is running, but State has
            // already been updated above.
            if(!API.UIService.StateRunning<AlliancePanelService>()&& !API.UIService.StateRunning<ChooseFortSurePanelService>())
            {
                API.UIService.Open<AlliancePanelService>(oVs);
            }
            // Level is updated even when the panel was not opened.
            Level = m_AllianceInfo.Level;
            // Outside the city, the main HUD service is stopped while the alliance panel is shown.
            if (!bInInerCity)
            {
                API.UIService.Stop<MainPanelService>();
            }
        }
        //是否加入军团
        public bool IsJoinAlliance()
        {
            // A player counts as in a legion exactly when the role's GuildName is non-empty.
            string allianceName = API.Role.GuildName;
            if (!string.IsNullOrEmpty(allianceName))
            {
                return true;
            }

            return false;
        }
        #region 获得联盟颜色
        /// <summary>
        /// Returns the palette colour for a nation colour ID, or Color.clear when the serializer or
        /// the entry is missing.
        /// </summary>
        public Color GetAllianceClrByID(int id)
        {
            if (mClrSeri == null)
            {
                // Init runs only on the call that first fetches the serializer, so the table is
                // not initialized twice.
                mClrSeri = API.Serial.GetSerializer<NationColorSerializer>();
                if (mClrSeri != null)
                {
                    mClrSeri.Init();
                }
            }
            // A failed fetch leaves mClrSeri null, so each later call retries the fetch and Init.
            if (mClrSeri == null)
            {
                return Color.clear;
            }
            // The colour ID comes from server messages; an ID with no entry yields Color.clear
            // instead of throwing.
            NationColorInfo clr = mClrSeri.GetClr(id);
            if (clr == null)
            {
                return Color.clear;
            }
            return clr.Color;
        }
        #endregion
        #region  军团成员排序            
        /// <summary>
        /// Primary sort keys for member lists. Each comparison below sorts higher values first and
        /// falls back through other keys until PosCompare settles ties.
        /// </summary>
        public enum MemberSortType
        {
            //默认排序规则：职位优先
            Default,
            //等级排序
            Level,
            //战功排序
            AtkScore,
            //勋章排序
            Exploit,
            //贡献排序
            Nobility,
        }

        /// <summary>
        /// Sorts in place. A null list is ignored, and a type with no case leaves the order
        /// unchanged.
        /// </summary>
        public void SortMembersList(List<GroupMemberInfo> memberList, MemberSortType type)
        {
            if (memberList == null)
            {
                return;
            }

            // The comparers take MemberBase, so one set serves both list types. List.Sort is not
            // stable, so members whose comparison returns 0 may end up in any order.
            switch (type)
            {
                case MemberSortType.Default:
                    memberList.Sort(DefaultCompare);
                    break;

                case MemberSortType.Level:
                    memberList.Sort(LevelCompare);
                    break;

                case MemberSortType.AtkScore:
                    memberList.Sort(WeekAtkScoreCompare);
                    break;

                case MemberSortType.Exploit:
                    memberList.Sort(WeekExploitCompare);
                    break;

                case MemberSortType.Nobility:
                    memberList.Sort(NobilityCompare);
                    break;
            }
        }

        /// <summary>
        /// Same dispatch as the GroupMemberInfo overload, for MemberInfo lists.
        /// </summary>
        public void SortMembersList(List<MemberInfo> memberList, MemberSortType type)
        {
            if (memberList == null)
            {
                return;
            }

            switch (type)
            {
                case MemberSortType.Default:
                    memberList.Sort(DefaultCompare);
                    break;

                case MemberSortType.Level:
                    memberList.Sort(LevelCompare);
                    break;

                case MemberSortType.AtkScore:
                    memberList.Sort(WeekAtkScoreCompare);
                    break;

                case MemberSortType.Exploit:
                    memberList.Sort(WeekExploitCompare);
                    break;

                case MemberSortType.Nobility:
                    memberList.Sort(NobilityCompare);
                    break;
            }
        }

        //默认排序规则：职位优先
        private int DefaultCompare(MemberBase left, MemberBase right)
        {
            // Default order: position first (with total contribution inside the same position),
            // then weekly contribution, then total contribution, then position again.
            int res = PosCompare(left, right);
            if (res != 0)
            {
                return res;
            }

            res = WeekContriCompare(left, right);

            return res;
        }

        //职位排序 普通成员排在最后，同职位按历史贡献大小排名
        private int PosCompare(MemberBase left, MemberBase right)
        {
            // Sorts lower position IDs first, but ID 0 (MemberID) always goes last. Examples:
            // positions 0 and 2 give 1, so the member moves after; 1 and 3 give -1; 3 and 0 give
            // -1; 3 and 1 give 1.
            if (left.PositionID < right.PositionID)
            {
                if (left.PositionID == MemberID)
                {
                    return 1;
                }
                if (right.PositionID == MemberID)
                {
                    return -1;
                }
                return -1;
            }
            else if (left.PositionID > right.PositionID)
            {
                if (left.PositionID == MemberID)
                {
                    return 1;
                }
                if (right.PositionID == MemberID)
                {
                    return -1;
                }
                return 1;
            }
            else
            {
                // Within the same position, the higher total contribution comes first. Equal
                // totals give 0.
                if (left.TotalContri > right.TotalContri)
                {
                    return -1;
                }
                if (left.TotalContri < right.TotalContri)
                {
                    return 1;

                }
            }
            return 0;
        }

        //周贡献
        private int WeekContriCompare(MemberBase left, MemberBase right)
        {
            // Higher weekly contribution first; ties fall back to total contribution and then
            // position.
            if (left.WeekContri > right.WeekContri)
            {
                return -1;
            }
            if (left.WeekContri < right.WeekContri)
            {
                return 1;
            }

            //周贡献相同时按军团贡献排序
            return TotalContriCompare(left, right);
        }

        //军团贡献
        private int TotalContriCompare(MemberBase left, MemberBase right)
        {
            // Higher total contribution first; ties fall back to PosCompare. That cannot loop,
            // because PosCompare returns without calling another comparer.
            if (left.TotalContri > right.TotalContri)
            {
                return -1;
            }
            if (left.TotalContri < right.TotalContri)
            {
                return 1;
            }

            //军团贡献一样，按职位排序
            return PosCompare(left, right);
        }

        //周功勋
        private int WeekAtkScoreCompare(MemberBase left, MemberBase right)
        {
            // Higher weekly attack score first; ties go to the historical score.
            if (left.WeekAtkScore > right.WeekAtkScore)
            {
                return -1;
            }
            if (left.WeekAtkScore < right.WeekAtkScore)
            {
                return 1;
            }

            return TotalAtkScoreCompare(left, right);
        }
        //总功勋
        private int TotalAtkScoreCompare(MemberBase left, MemberBase right)
        {
            // Higher historical attack score first; ties fall back to position.
            if (left.HistoryAtkScore > right.HistoryAtkScore)
            {
                return -1;
            }
            if (left.HistoryAtkScore < right.HistoryAtkScore)
            {
                return 1;
            }

            return PosCompare(left, right);
        }
        //等级
        private int LevelCompare(MemberBase left, MemberBase right)
        {
            // Higher level first; ties fall back to total contribution and then position.
            if (left.Level > right.Level)
            {
                return -1;
            }
            if (left.Level < right.Level)
            {
                return 1;
            }

            return TotalContriCompare(left, right);
        }
        //爵位
        private int NobilityCompare(MemberBase left, MemberBase right)
        {
            // Higher nobility first; ties fall back to total exploit and then position.
            if (left.Nobility > right.Nobility)
            {
                return -1;
            }
            if (left.Nobility < right.Nobility)
            {
                return 1;
            }
            return TotalExploitCompare(left, right);
        }
        //周勋章
        private int WeekExploitCompare(MemberBase left, MemberBase right)
        {
            // Higher weekly exploit first; ties fall back to total exploit.
            if (left.WeekExploit > right.WeekExploit)
            {
                return -1;
            }
            if (left.WeekExploit < right.WeekExploit)
            {
                return 1;
            }
            return TotalExploitCompare(left, right);
        }

        //勋章
        private int TotalExploitCompare(MemberBase left, MemberBase right)
        {
            // Higher total exploit first; ties fall back to position, so ordinary members sort
            // last among equals.
            if (left.TotalExploit > right.TotalExploit)
            {
                return -1;
            }
            if (left.TotalExploit < right.TotalExploit)
            {
                return 1;
            }
            return PosCompare(left, right);
        }

        #endregion
    }
}
