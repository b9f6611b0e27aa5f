namespace Civilization.GameLogic.Scene.World
{
  /// <summary>
  /// Values are shared with the server, so never renumber an existing member. Negative values mark
  /// tiles that are not land.
  /// </summary>
  public enum CityType
  {
	//oldlogic data
	CONF_CITY_TYPE_ALLIANCEGOLD	= -2,
	CONF_CITY_TYPE_OCEAN = -1,
	/// <summary>
	/// Zero is the default for an uninitialised CityType field, so it reads as empty ground.
	/// </summary>
	CONF_CITY_TYPE_NULL	= 0,             //空地
	CONF_CITY_TYPE_C_0 = 1,
	CONF_CITY_TYPE_C_1 = 2,
	CONF_CITY_TYPE_C_2 = 3,
	CONF_CITY_TYPE_C_3 = 4,
	CONF_CITY_TYPE_C_4 = 5,
	CONF_CITY_TYPE_A = 6,					//A级城池
	CONF_CITY_TYPE_B = 7,					//B级城池
	CONF_CITY_TYPE_S = 8,					//S级城池
	CONF_CITY_TYPE_WONDER = 9,              // 奇迹
	CONF_CITY_TYPE_RUIN = 10,               // 遣迹
	CONF_CITY_TYPE_MOUNTAIN = 11,           // 山地
	CONF_CITY_TYPE_RIVER = 12,              // 河流
	CONF_CITY_TYPE_LAKE = 13,               // 湖泊
	CONF_CITY_TYPE_SEA = 14,                // 大海
	CONF_CITY_TYPE_EXPLORE_AREA = 15,       // 探索区域
	CONF_CITY_TYPE_ISLAND = 16,             // 孤岛
	CONF_CITY_TYPE_BRIDGE = 17,             // 桥梁
	CONF_CITY_TYPE_PORT = 18,               // 港口
	CONF_CITY_TYPE_WONDER_1 = 19,				// 奇迹1
	CONF_CITY_TYPE_WONDER_2 = 20,				// 奇迹2
	CONF_CITY_TYPE_WONDER_3 = 21,				// 奇迹3
	CONF_CITY_TYPE_WONDER_4 = 22,				// 奇迹4
	CONF_CITY_TYPE_WONDER_5 = 23,				// 奇迹5
	CONF_CITY_TYPE_WONDER_6 = 24,				// 奇迹6
	CONF_CITY_TYPE_WONDER_7 = 25,				// 奇迹7
	CONF_CITY_TYPE_WONDER_8 = 26,				// 奇迹8
	CONF_CITY_TYPE_WONDER_9 = 27,				// 奇迹9
	CONF_CITY_TYPE_WONDER_10 = 28,				// 奇迹10
	CONF_CITY_TYPE_WONDER_11 = 29,				// 奇迹11
	CONF_CITY_TYPE_WONDER_12 = 30,				// 奇迹12
	CONF_CITY_TYPE_WONDER_13 = 31,				// 奇迹13
	CONF_CITY_TYPE_WONDER_14 = 32,				// 奇迹14
	CONF_CITY_TYPE_WONDER_15 = 33,				// 奇迹15
	CONF_CITY_TYPE_WONDER_16 = 34,				// 奇迹16
	CONF_CITY_TYPE_WONDER_17 = 35,				// 奇迹17
	CONF_CITY_TYPE_WONDER_18 = 36,				// 奇迹18
	CONF_CITY_TYPE_WONDER_19 = 37,				// 奇迹19
	CONF_CITY_TYPE_WONDER_20 = 38,				// 奇迹20
	CONF_CITY_TYPE_WONDER_21 = 39,				// 奇迹21
	CONF_CITY_TYPE_WONDER_22 = 40,				// 奇迹22
	CONF_CITY_TYPE_WONDER_23 = 41,				// 奇迹23
	CONF_CITY_TYPE_WONDER_24 = 42,				// 奇迹24
	CONF_CITY_TYPE_WONDER_25 = 43,				// 奇迹25
	CONF_CITY_TYPE_WONDER_26 = 44,				// 奇迹26
	CONF_CITY_TYPE_WONDER_27 = 45,				// 奇迹27
	CONF_CITY_TYPE_WONDER_28 = 46,				// 奇迹28
	CONF_CITY_TYPE_WONDER_29 = 47,				// 奇迹29
	CONF_CITY_TYPE_WONDER_30 = 48,				// 奇迹30

	/// <summary>
	/// Values 49 to 59 are unused, between the last wonder and this one.
	/// </summary>
	CONF_CITY_TYPE_BIG_TREASURE = 60,		// 巨宝
	CONF_CITY_TYPE_GOLD	= 100,		// 银币矿
	/// <summary>
	/// Equals 101, one above the gold mine. Comparisons against it rely on GOLD staying at 100.
	/// </summary>
	CONF_CITY_TYPE_MIN = CONF_CITY_TYPE_GOLD + 1,

	CONF_CITY_TYPE_SEA_FORT = 117,					// 海军要塞
	CONF_CITY_TYPE_GUARD_BARRACK = 119,		//军团驻地
	CONF_CITY_TYPE_GUARD_BARRACK_S = 120,	//近卫军团驻地
	CONF_CITY_TYPE_FORT = 121,					// 要塞
	CONF_CITY_TYPE_PRODUCT = 122,				// 物品保护产生
	/// <summary>
	/// Implicit values follow PRODUCT at 122, so CASTLE through RES_HOLY are 123 to 130. Inserting
	/// a member here shifts every value after it.
	/// </summary>
	CONF_CITY_TYPE_CASTLE,						// 英雄堡垒
	CONF_CITY_TYPE_INFO,						// 侦察图标
	CONF_CITY_TYPE_ARENA,						// 擂台
	CONF_CITY_TYPE_WARNNING,					// 警戒图标
	CONF_CITY_TYPE_MILITARY,					// 军事要塞
	CONF_CITY_TYPE_BIGWARNNING,					// 大警戒图标
	CONF_CITY_TYPE_SPRING_HOLY,					// 春泉圣地
	CONF_CITY_TYPE_RES_HOLY,					// 复苏圣地
	/// <summary>
	/// Explicit values resume at 143, so 131 to 142 are unused.
	/// </summary>
	CONF_CITY_TYPE_WAR_WARNNING = 143,		// 战时警戒图标
	CONF_CITY_TYPE_WAR_FORT = 144,			// 战时要塞
	CONF_CITY_TYPE_CATAPULT = 145,			// 投石车陷阱
	CONF_CITY_TYPE_COMMAND_POST = 146,			// 军团司令部
	CONF_CITY_TYPE_BARRACKS = 147,			// 军营
	// 联盟中心建筑，前后端都要添加
	CONF_CITY_TYPE_ALLIANCE_MAX = CONF_CITY_TYPE_BARRACKS,	// 联盟建筑的结尾

	/// <summary>
	/// Set to 148, one above ALLIANCE_MAX at 147, so the alliance and personal ranges do not
	/// overlap.
	/// </summary>
	CONF_CITY_TYPE_PERSONAL_MIN = 148,		//个人建筑类型最小值


	/// <summary>
	/// Shares the value 160 with HSHYD, so casting 160 back to a name may give either one.
	/// </summary>
	CONF_CITY_TYPE_WILD_BUILDING_MIN = 160,	//野外建筑最小值，跟王城，国都区别开
		CONF_CITY_TYPE_WILD_BUILDING_HSHYD = 160,	//荒圣豪宅
		CONF_CITY_TYPE_WILD_BUILDING_HSHYZ = 161,	//荒圣豪宅
		CONF_CITY_TYPE_WILD_BUILDING_HSHYX = 162,	//荒圣豪宅
		CONF_CITY_TYPE_WILD_BUILDING_Shitoucity = 174,	//石头国
		CONF_CITY_TYPE_WILD_BUILDING_XLY = 175,	//昔兰尼
	/// <summary>
	/// The wild-building range is 160 to 176. Values 163 to 173 are unused inside it.
	/// </summary>
	CONF_CITY_TYPE_WILD_BUILDING_MAX = 176,	//野外建筑最大值


	CONF_CITY_TYPE_PERSONAL_SHIPYARD = 180,		//个人建筑类型船坞
	CONF_CITY_TYPE_PERSONAL_SINGULARITY = 181,		//个人建筑类型奇点
	CONF_CITY_TYPE_PERSONAL_FARM2 = 196,		//浅绿农场
	CONF_CITY_TYPE_PERSONAL_TREE2 = 197,		//浅绿树
	CONF_CITY_TYPE_PERSONAL_STONE2 = 198,		//浅绿石头
	CONF_CITY_TYPE_PERSONAL_IRON2 = 199,		//浅绿铁矿
	CONF_CITY_TYPE_PERSONAL_WARNNING = 200,
	/// <summary>
	/// Implicit values count up from 202: TREE is 203 and so on, up to CHRISTMAS_TREE at 249.
	/// Adding more than one member before TRADE_HOUSE collides with its 251, and C# allows that
	/// without an error.
	/// </summary>
	CONF_CITY_TYPE_PERSONAL_FARM = 202,
	CONF_CITY_TYPE_PERSONAL_TREE,
	CONF_CITY_TYPE_PERSONAL_STONE,
	CONF_CITY_TYPE_PERSONAL_IRON,
	CONF_CITY_TYPE_PERSONAL_TREE_SUPER1, //特级个人资源树木1.0
	CONF_CITY_TYPE_PERSONAL_TREE_SUPER2, //特级个人资源树木2.0
	CONF_CITY_TYPE_PERSONAL_TREE_SUPER3, //特级个人资源树木3.0
	CONF_CITY_TYPE_PERSONAL_TREE_SUPER4, //特级个人资源树木4.0
	CONF_CITY_TYPE_PERSONAL_FARM_SUPER1, //特级个人资源农庄1.0
	CONF_CITY_TYPE_PERSONAL_FARM_SUPER2, //特级个人资源农庄2.0
	CONF_CITY_TYPE_PERSONAL_FARM_SUPER3, //特级个人资源农庄3.0
	CONF_CITY_TYPE_PERSONAL_FARM_SUPER4, //特级个人资源农庄4.0
	CONF_CITY_TYPE_PERSONAL_IRON_SUPER1, //特级个人资源铁矿1.0
	CONF_CITY_TYPE_PERSONAL_STONE_SUPER1, //特级个人资源石料1.0
	CONF_CITY_TYPE_PERSONAL_CHINESE_GARDEN, //个人建筑类型，中国园林
	CONF_CITY_TYPE_PERSONAL_CHINESE_GARDEN_S, //个人建筑类型，中国园林（空闲状态）
	CONF_CITY_TYPE_PERSONAL_JAPANESE_GARDEN, //日本庭院
	CONF_CITY_TYPE_PERSONAL_JAPANESE_GARDEN_S,
	CONF_CITY_TYPE_PERSONAL_EUROPEAN_GARDEN, //欧式庭院
	CONF_CITY_TYPE_PERSONAL_EUROPEAN_GARDEN_S,
	CONF_CITY_TYPE_PERSONAL_TAOIST_TEMPLE, //道观
	CONF_CITY_TYPE_PERSONAL_TAOIST_TEMPLE_S,
	CONF_CITY_TYPE_PERSONAL_CHURCH, //教堂
	CONF_CITY_TYPE_PERSONAL_CHURCH_S,
	CONF_CITY_TYPE_PERSONAL_ARMY_FARM, //军农
	CONF_CITY_TYPE_PERSONAL_COTTON,	//棉花
	CONF_CITY_TYPE_PERSONAL_TUNGSTEN, //钨
	CONF_CITY_TYPE_PERSONAL_SALTPETER, //硝酸盐
	CONF_CITY_TYPE_PERSONAL_ASPHALT, //沥青
	CONF_CITY_TYPE_PERSONAL_SULFUR, //硫
	CONF_CITY_TYPE_PERSONAL_GRANITE, //花岗岩
	CONF_CITY_TYPE_PERSONAL_LION, //狮子
	CONF_CITY_TYPE_PERSONAL_WILDDOG, //野狗
	CONF_CITY_TYPE_PERSONAL_WILDHORSE, //野马
	CONF_CITY_TYPE_PERSONAL_BEAR, //熊
	CONF_CITY_TYPE_PERSONAL_TIGER, //老虎
	CONF_CITY_TYPE_PERSONAL_SUCROSE, //蔗糖
	CONF_CITY_TYPE_PERSONAL_SALT, //食盐
	CONF_CITY_TYPE_PERSONAL_SILVER, //银
	CONF_CITY_TYPE_PERSONAL_TOWN, //城区
	CONF_CITY_TYPE_PERSONAL_BUDDHIST_TEMPLE, //寺庙
	CONF_CITY_TYPE_PERSONAL_BUDDHIST_TEMPLE_S, //寺庙空闲
	CONF_CITY_TYPE_PERSONAL_MOSQUE, //清真寺
	CONF_CITY_TYPE_PERSONAL_MOSQUE_S,
	CONF_CITY_TYPE_PERSONAL_SHRINE, //神社
	CONF_CITY_TYPE_PERSONAL_SHRINE_S,
	CONF_CITY_TYPE_LIGHTHOUSE, //灯塔
	CONF_CITY_TYPE_CHRISTMAS_TREE, //圣诞树
	CONF_CITY_TYPE_TRADE_HOUSE = 251, //贸易行
	/// <summary>
	/// Implicit value 252, one above TRADE_HOUSE. It must stay below WALL at 253.
	/// </summary>
	CONF_CITY_TYPE_PERSONAL_Max, //个人建筑类型最大值
	CONF_CITY_TYPE_WALL = 253,				// 墙体
	CONF_CITY_TYPE_BLOCK = 255,
  }

  /// <summary>
  /// 地图中地块资源类型
  /// </summary>
  public enum LandType
  {
    /// <summary>
    /// Only values 1 to 5 carry the OldNation prefix. Values 6 and up belong to newer servers.
    /// </summary>
    None = 0,
    //老服国家
    OldNation_China = 1,
    OldNation_Rome = 2,
    OldNation_Egypt = 3,
    OldNation_Persia = 4,
    OldNation_Wild = 5,
    //新服
    NotOldNation_Wild = 6,
    NewPlayer = 7,
    GuildFight = 8,
    NewLand = 9,
    Neutral = 10,
  }

  public enum TileAds
  {
    /// <summary>
    /// Ownership of a tile, as seen from the local player.
    /// </summary>
    GRID_BELONG_NULL = 0,   /// 默认

    GRID_BELONG_SELF = 1,   /// 自己建筑

    GRID_BELONG_ALLIANCE    =     2,  //属于同盟     /// 联盟建筑

    GRID_BELONG_FRIEND_ALLIANCE   = 3,  ///友盟

    GRID_BELONG_EMENY_ALLIANCE    =     4,  //属于敌盟联盟

    GRID_BELONG_OTHER       = 5,    /// 其他建筑

    GRID_BELONG_NOT_IN_ALLIANCE    =     6,  //无联盟

    GRID_BELONG_NEUTRAL_ALLIANCE  = 7, //属于中立联盟
  }

  /// <summary>
  /// 地块状态
  /// </summary>
  public enum TileState
  {
    GRID_STATUS_UKNOWN = -1,         /// 未知

    GRID_STATUS_NULL = 0,            /// 空闲

    GRID_STATUS_PROTECT = 1,         /// 保护状态

    GRID_STATUS_DEFEND = 2,          /// 防守状态

    GRID_STATUS_BATTLE = 3,          /// 战斗状态

    GRID_STATUS_COLLECT = 4,         /// 采集

    GRID_STATUS_TRAIN = 5,           /// 训练

    GRID_STATUS_SEARCH = 6,          /// 探索

    GRID_STATUS_SALVAGE = 7,         /// 劫掠

    GRID_STATUS_TRADE = 8,         /// 交易状态

    GRID_STATUS_SEC_DEFEND = 9,    /// 次级防守
    /// <summary>
    /// Both this member and SINGULARITY equal 10, so a value of 10 never tells the two apart.
    /// </summary>
    GRID_STATUS_SEC_SINGULARITY = 10, //次级奇点信号
    GRID_STATUS_SINGULARITY = 10, //奇点信号

    GRID_STATUS_SINGULARITY_HUNT = 11, //奇点信号狩猎
    GRID_STATUS_SINGULARITY_SECRETS = 12, //奇点信号探秘
    GRID_STATUS_SINGULARITY_ADDRESSING = 13, //奇点信号定位
    GRID_STATUS_SINGULARITY_PROBE = 14, //奇点信号探测
  }

  public enum MarchLayerType
  {
    NONE = 0,
    GROUND = 1, // 陆地
    WATER = 2,  // 水下
  }

  /// <summary>
  /// The two BOAT states are used only for landings from the main island onto islands.
  /// </summary>
  public enum MarchFSMType
  {
    NONE = 0,
    ARMY_IDLE = 1, //等待
    ARMY_MOVE = 2, //行军
    ARMY_ATTACK = 3, //攻击
    BOAT_MOVE = 4, //主岛登陆岛屿
    BOAT_ATTACK = 5, //主岛登陆岛屿攻击
  }
}
