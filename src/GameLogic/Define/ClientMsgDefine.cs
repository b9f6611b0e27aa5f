/*
 * Assigns the integer ids for client custom messages, grouped roughly by hundreds: 10 and 20 for
 * server status, 101 to 143 for map, city and world features, 201 to 210 for army and battle, 301
 * to 349 for guild, hero and event features, 503 to 558 for system and role actions, 600 to 603
 * for payment and shop, 701 to 728 for city offices and gift bundles, and 1200 and 1300 for march
 * and region updates. Some ids come with separate sub-type values, as the nested enum and
 * ISLAND_MSG show. Every value is a const, so it is fixed into each compiled caller, and a changed
 * number only reaches another assembly once that assembly is rebuilt.
 */
namespace Civilization.GameLogic.Define
{
  /// <summary>
  /// Contains only constants and nested types, and all of them are read through the type name, so
  /// no instance is ever needed.
  /// </summary>
  public  class ClientMsgDefine
  {
     
		//---------------------------------------------------------------------------------------------------------
		//服务器状态数据
		public const int CLIENT_CUSTOMMSG_SERVER_STATUS										= 10;
		// 服务器继续
		public const int CLIENT_CUSTOMMSG_CONTINUE_ON_READY									= 20;
		//系统
		//服务器时间
		public const int CLIENT_CUSTOMMSG_GET_SERVERTIME									= 503;
		public const int CLIENT_CUSTOMMSG_CREATE_ROLE   									= 556;		// 角色创建

		public const int CLIENT_CUSTOMMSG_ITEM_CONTAINER									= 558;		// 扩展物品容器帐号元宝
		//------------------------------------------------------------------------------------------------------------------------
		// 图层消息
		public const int CLIENT_CUSTOMMSG_MAP                                               = 101;
        // 区域消息
        public const int CLIENT_CUSTOMMSG_REGION                                            = 102;
		// 信息消息
		public const int CLIENT_CUSTOMMSG_AREA_UNLOCK												        = 103;
        /// <summary>
        /// Id 104 has no label of its own; it sits between the area unlock id (103) and the
        /// redefinition id (105).
        /// </summary>
        public const int CLIENT_CUSTOMMSG_BUILDING                                          = 104;
        // 玩家的城池和要塞的信息(Redifinition)
        public const int CLIENT_CUSTOMMSG_REDIF                                             = 105;
        // 同步城池信息
        public const int CLIENT_CUSTOMMSG_CITY_SYN                                          = 106;
        // PUB游戏信息
        public const int CLIENT_CUSTOMMSG_PUB                                               = 107;
		//副本战报
		public const int CLIENT_CUSTOMMSG_BATTLE_QUEUE														      = 108;
        //征收
        public const int CLIENT_CUSTOMMSG_TAXATION                                          = 109;
        // 市场
        public const int CLIENT_CUSTOMMSG_MARKET                                            = 110;
        // 聊天房间
        public const int CLIENT_CUSTOMMSG_CHAT_ROOM                                         = 111;
        // buffer
        public const int CLIENT_CUSTOMMSG_BUFFER                                            = 112;
        // 任务信息
        public const int CLIENT_CUSTOMMSG_TASK_MSG                                          = 113;
        // 连接
        public const int CLIENT_CUSTOMMSG_LINK                                              = 114;
        /// <summary>
        /// Ids 115 and 116 have no label; 117 is not assigned anywhere in this class, so the next
        /// id after them is 118.
        /// </summary>
        public const int CLIENT_CUSTOMMSG_DAILY_AFFAIRS                                    = 115;
        public const int CLIENT_CUSTOMMSG_WORLD_TREND                                       = 116;
		//动态活动
        public const int CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY                                  = 118;
        //公会
        public const int CLIENT_CUSTOMMSG_UNION                                             = 119;
		// 新手引导
		public const int CLIENT_CUSTOMMSG_GUIDE															  = 120;
		// 公会城池改名
		public const int CLIENT_CUSTOMMSG_SUBCITY_NAME_CHANGE								  = 122;
		// 城池迁城
		public const int CLIENT_CUSTOMMSG_CITY_MIGRATION											  = 123;
		// 行军
		public const int CLIENT_CUSTOMMSG_MARCH   														  = 124;
		// 城主信息
		public const int CLIENT_CUSTOMMSG_PLAYER  														  = 125;
		//GM推送行军
		public const int CLIENT_CUSTOMMSG_GM_MARCH  													  = 127;
		//登陆奖励
		public const int CLIENT_CUSTOMMSG_LOGIN_REWARD											  = 128;
		//兵力容量奖励
		public const int CLIENT_CUSTOMMSG_ARMY_CAPACITY_REWARD							  = 129;
		// 比武场
		public const int CLIENT_CUSTOMMSG_ARENA_CHALLENGE											  =	131;
		// 比武场挑战报告
		public const int CLIENT_CUSTOMMSG_ARENA_REPORT												  = 132;
		// 遗迹信息
		public const int CLIENT_CUSTOMMSG_RUINS																  = 133;
		// 玩家的资源信息
		public const int CLIENT_CUSTOMMSG_PLAYER_RES													  = 134;
		// 每日体力
		public const int CLIENT_CUSTOMMSG_DAILY_VITALITY											  = 135;
		// 称霸数据刷新
		public const int CLIENT_CUSTOMMSG_HEGEMONY														  = 136;
		// 手机绑定
		public const int CLIENT_CUSTOMMSG_PHONE_BIND													  = 137;
		// 加速升级
		public const int CLIENT_CUSTOMMSG_SPEED_UPGRADE												  = 138;
		//搜索结果信息
		public const int CLIENT_CUSTOMMSG_BATTLE_FIELD												  = 143;
        //交易屋
        public const int CLIENT_CUSTOMMSG_TRADE_HOUSE                                               = 140;
        //千员染指
        public const int CLIENT_CUSTOMMSG_SINGULARITY                                               = 141;
        /// <summary>
        /// Id 142 follows 140 and 141, while 143 is declared above them, so this block is not in
        /// numeric order and an id has to be found by its value, not by its position.
        /// </summary>
        public const int CLIENT_CUSTOMMSG_BOND                                               = 142;
        //军队管理
        public const int CLIENT_CUSTOMMSG_ARMY_MGT																  = 201;
		// 客户端战斗
		public const int CLIENT_CUSTOMMSG_CLIENTFIGHT															= 205;
		// 查询战报
		public const int CLIENT_CUSTOMMSG_QUERY_BATTLE_REPORT											= 210;
		// 公会相关
		public const int CLIENT_CUSTOMMSG_GUILD																		= 301;

		//英雄培养
		public const int CLIENT_CUSTOMMSG_HERO_CULTIVATE													= 302;
		//公会寨
		public const int CLIENT_CUSTOMMSG_FORT																	  = 303;
		//天赋
		public const int CLIENT_CUSTOMMSG_TALENT_TREE														    = 304;
		//系统邮件
		public const int CLIENT_CUSTOMMSG_SYSTEM_MAIL														    = 305;
		//流放活动
		public const int CLIENT_CUSTOMMSG_TRANSPORT															  = 307;
		//爵位
		public const int CLIENT_CUSTOMMSG_NOBILITY															  = 308;
		//讨伐(挑战)
		public const int CLIENT_CUSTOMMSG_CHALLENGE															  = 309;
		//延迟的战报
		public const int CLIENT_CUSTOMMSG_DELAY_BT_REWARD												  = 310;
		//凯旋分配响应
		public const int CLIENT_CUSTOMMSG_RECEIVE_AWARD													  = 312;
		//好友
		public const int CLIENT_CUSTOMMSG_FRIEND																  = 313;
		//通用领取奖励接口
		public const int CLIENT_CUSTOMMSG_GENERAL_REWARD													= 314;
		//风格
		public const int CLIENT_CUSTOMMSG_STYLE																	  = 315;
		//头像框
		public const int CLIENT_CUSTOMMSG_HEAD_FRAME														    = 316;
		//英雄进化
		public const int CLIENT_CUSTOMMSG_HERO_EVOLUTION														  = 317;
        //新英雄消息
        public const int CLIENT_CUSTOMMSG_LOTTERY                                                           = 318;
        //英雄福利
        public const int CLIENT_CUSTOMMSG_HERO_WELFARE                                                      = 319;
        //英雄特训
        public const int CLIENT_CUSTOMMSG_HERO_TRAIN                                                        = 320;
        /// <summary>
        /// Id 321 has no label; it lies in the hero group between hero training (320) and the big
        /// chest count query (322).
        /// </summary>
        public const int CLIENT_CUSTOMMSG_WAR_STRATAGEM                                                     = 321;
        //问大宝箱数量
        public const int CLIENT_CUSTOMMSG_ASK_BIGT_COUNT                                                    = 322;
		//定远城战瞭望塔
		public const int CLIENT_CUSTOMMSG_WAR_WARN_EFFECT												  = 323;
		//定远城战投石车
		public const int CLIENT_CUSTOMMSG_CATAPULT															  = 324;
		//公会定远功能加成
		public const int CLIENT_CUSTOMMSG_WAR_FORT_EFFECT												  = 325;
		//请求宝箱信息
		public const int CLIENT_CUSTOMMSG_ASK_CATAPULT_INFO											  = 326;
		//请求公会定远功能加成信息
		public const int CLIENT_CUSTOMMSG_ASK_WAR_FORT_INFO											  = 327;

        /// <summary>
        /// Sub-type values 0 and 1 whose name ties them to CLIENT_CUSTOMMSG_BATTLE_FIELD (143); the
        /// explicit numbers keep each member's value fixed if members are reordered or new ones are
        /// added.
        /// </summary>
        public enum CLIENT_CUSTOMMSG_BATTLE_FIELD_Enum
        {
            CS_ONLINE_REWARD_CAL_ITEM =0,
            CS_ONLINE_REWARD_GET_REWARD =1,
        }

		//天赋书信息
		public const int CLIENT_CUSTOMMSG_TALENT_BOOK														    = 327;
		//定远城战积分排名
		public const int CLIENT_CUSTOMMSG_SCITY_WAR															  = 328;

		// 宝箱预览
		public const int CLIENT_CUSTOMMSG_BIGTREASURE_SEARCH												= 330;
		// 兑换
		public const int CLIENT_CUSTOMMSG_ASK_EXCHANGE											        = 331;
		//个人建筑
		public const int CLIENT_CUSTOMMSG_PERSONAL_BUILDING												  = 332;
		//CS商店购买
		public const int CLIENT_CUSTOMMSG_ASK_CSSHOP_BUY										        = 333;
		//寻找世界树
		public const int CLIENT_CUSTOMMSG_ASK_FIND_GUILDTRE										      = 334;
		//请求世界树数据
		public const int CLIENT_CUSTOMMSG_ASK_UPDATE_GUILDTRE_DATA						        = 335;
		//奇观战传送到位面
		public const int CLIENT_CUSTOMMSG_ASK_TRANSFER_WW										          = 336;
		//原地传送
		public const int CLIENT_CUSTOMMSG_ASK_TRANSFER_TP										          = 337;
		//奇观战排名数据
		public const int CLIENT_CUSTOMMSG_ASK_WONDERWAR_RANK									        = 338;
		//公会守卫世界
		public const int CLIENT_CUSTOMMSG_ASK_GUILD_PRO											          = 339;
		//打开超值礼包
		public const int CLIENT_CUSTOMMSG_ASK_OPENUI_SUPER_WELFARE					          = 342;
		//删除红点
		public const int CLIENT_CUSTOMMSG_ASK_ASK_DEL_REDNOTE								                = 343;
		//取消新数据更新
		public const int CLIENT_CUSTOMMSG_CANCEL_NEWNOTIFY									          = 344;
		//作战地图,阵型编辑器
		public const int CLIENT_CUSTOMMSG_FORMATION_ARYM									          = 345;
		//英雄装备
		public const int CLIENT_CUSTOMMSG_HERO_EQUIPMENT									          = 346;
		//英雄装备融合
		public const int CLIENT_CUSTOMMSG_EQUIPMENT_MERGE									          = 347;
		//勋章
		public const int CLIENT_CUSTOMMSG_MEDAL												          = 348;
        /// <summary>
        /// Id 349 is the highest in the 300 group, which has gaps: 329 is unused, and 340 and 341
        /// are skipped, so the ids jump from 339 to 342.
        /// </summary>
        public const int CLIENT_CUSTOMMSG_PUSH                                              = 349; 

        // 修改头像
        public const int CLIENT_CUSTOMMSG_SET_PHOTO                                         = 557;
		//------------平台充值--------------
		//充值
		public const int CLIENT_CUSTOMMSG_PAY																  = 600;
		//商城
		public const int CLIENT_CUSTOMMSG_SHOP																  = 601;
		//礼包
		public const int CLIENT_CUSTOMMSG_REQUEST_GIFT														  = 602;
		//修改玩家名字
		public const int CLIENT_CUSTOMMSG_CHANGE_NAME														  = 603;
		
		//--------------dynamicville--------------
		public const int CLIENT_CUSTOMMSG_CCG_ASK_INFO														  = 703;	// 城建局
		/// <summary>
		/// The level-up request (701) and its cancel (702) are declared after 703, so this group is
		/// not in ascending order either; both belong with the office query above them.
		/// </summary>
		public const int CLIENT_CUSTOMMSG_ASK_CCG_UPLEVEL													  = 701;								
		public const int CLIENT_CUSTOMMSG_CANCEL_UPLEVEL													  = 702;									
		/// <summary>
		/// Id 704 is unused; 705 to 710 cover assist post selection, taking and leaving office,
		/// event handling, the event reward and job change.
		/// </summary>
		public const int CLIENT_CUSTOMMSG_SELECT_ASSIST														  = 705;	// 事务职位管理
		public const int CLIENT_CUSTOMMSG_OM_ASK_TAKEOFFICE													  = 706;
		public const int CLIENT_CUSTOMMSG_OM_ASK_RELIEVE													  = 707;
		public const int CLIENT_CUSTOMMSG_PROC_EVENT														  = 708;	// 事务职位处理事件玩法
		public const int CLIENT_CUSTOMMSG_DRAW_AJEVENT_GIFT													  = 709;	// 领取事务事件奖励
		public const int CLIENT_CUSTOMMSG_CHANGE_JOB														  = 710;	// 转职
		/// <summary>
		/// Ids 721 to 728 claim gift bundles; 726 to 728 repeat the new-player, daily and level
		/// gifts under separate ids that carry the FORQQ suffix.
		/// </summary>
		public const int CLIENT_CUSTOMMSG_BJ_NEW_HAND_DRAW													  = 721;	// 新手限时礼包领取
		public const int CLIENT_CUSTOMMSG_BJ_EVERYDAY_GIFT													  = 722;	// 每日豪华礼包
		public const int CLIENT_CUSTOMMSG_BJ_LUXURY_GIFT													  = 723;	// 超值礼包
		public const int CLIENT_CUSTOMMSG_BJ_YEARCARD_GIFT													  = 724;	// 年卡礼包
		public const int CLIENT_CUSTOMMSG_BJ_LEVEL_GIFT														  = 725;	// 等级礼包
		public const int CLIENT_CUSTOMMSG_BJ_NEW_HAND_DRAW_FORQQ											  = 726;	// 新手限时礼包领取
		public const int CLIENT_CUSTOMMSG_BJ_NEW_EVERYDAY_FORQQ												  = 727;	// 每日豪华礼包领取 for qq
		public const int CLIENT_CUSTOMMSG_BJ_LEVEL_DRAW_FORQQ												  = 728;	// 等级礼包领取 for qq
	

		//--------------------行军------------------------------
		public const int CLIENT_CUSTOMMSG_NEW_MAP_GRIDS														  = 1200; // 行军更新
		public const int CLIENT_CUSTOMMSG_NEW_REGION														  = 1300;	// 新的区域消息
        // 任务封装利用 type 减少消息号处理最大值 20
		// 架构中同一时间最大的type只能有10个,如果使用相同的消息号,现只用了2个,其中一个是获取其他玩家任务信息,请注意
        public static class ISLAND_MSG
        {
            /// <summary>
            /// Id 139 is kept inside ISLAND_MSG instead of beside 138 and 140, so callers have to
            /// qualify it as ClientMsgDefine.ISLAND_MSG.CLIENT_CUSTOMMSG_ISLAND_SURVIVE.
            /// </summary>
            public const int CLIENT_CUSTOMMSG_ISLAND_SURVIVE = 139;//领取山洞生性框供

            /// <summary>
            /// These sub-type values start again at 0 and only have meaning together with id 139,
            /// since the nested enum above also uses 0 and 1.
            /// </summary>
            public const int CS_IS_SUB_MSG_QUERY = 0;//查询精灵山洞信息
            public const int CS_IS_SUB_MSG_GIVE_UP = 1;//放弃精灵山洞
        }
    }
}
