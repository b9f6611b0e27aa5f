namespace Civilization.GameLogic.ServerData
{

  /// <summary>
  /// 资源类型
  /// </summary>
  public enum ResType
  {
    /// <summary>
    /// Value bands: 1 to 4 are base resources, 11 to 71 are soldier types, 131 to 139 are gathering
    /// and scouting types, 163 to 173 are special resources and experience.
    /// </summary>
    None = -1,
    RESOURCE_TYPE_LEVEL1                = 0,        /// 一级资源

    RESOURCE_TYPE_CROP                  = 1,    //粮食
    RESOURCE_TYPE_WOOD                  = 2,    //木头
    RESOURCE_TYPE_METAL                 = 3,    //金属
    RESOURCE_TYPE_STONE                 = 4,    //铁

    //军队
    RESOURCE_TYPE_SOLDIER_START   = 11,   //! 开始类型

    RESOURCE_TYPE_FISH   = 15,   //! 鱼类

    RESOURCE_TYPE_SOLDIER_END     = 71,   //! 结束类型

    //个人矿数量，固定100
    RESOURCE_TYPE_GUILD_MINE            = 100, //! 联盟矿点

    //联盟援助
    CITY_RESOURCE_TYPE_REDIF_INFANTRY = 101, //步兵
    CITY_RESOURCE_TYPE_REDIF_CAVALRY = 102,  //骑兵
    CITY_RESOURCE_TYPE_REDIF_ARCHER  = 103,  //弓兵

    //采集资源类型  
    RESOURCE_TYPE_GRAIN                 = 131,          /// 谷物
    RESOURCE_TYPE_TIMBER                = 132,          /// 木材
    RESOURCE_TYPE_IRON_ORE              = 133,          /// 金属
    RESOURCE_TYPE_ROCK_ORE              = 134,          /// 石料

    //侦查资源类型
    RESOURCE_TYPE_SILVER_COIN           = 135,          /// 银币

    //士兵
    RESOURCE_TYPE_INFANTRY              = 136,          /// 步兵
    RESOURCE_TYPE_CAVALRY               = 137,          /// 骑兵
    RESOURCE_TYPE_ARCHER                = 138,          /// 弓兵
    RESOURCE_TYPE_ROBBERS               = 139,          //土匪

    //稀有资源
    RESOURCE_TYPE_PRECIOUS              = 140,          //稀有资源
    RESOURCE_TYPE_ATK_RES               = 163,          //特殊资源-攻
    RESOURCE_TYPE_DEF_RES               = 164,          //特殊资源-防
    RESOURCE_TYPE_DEVELOP_RES           = 165,          //特殊资源-开发
    RESOURCE_TYPE_POLICY_RES            = 166,          //特殊资源-政策

    RESOURCE_TYPE_SPRING_ADVANCED       = 170,          //特殊资源-高级圣水
    RESOURCE_TYPE_SPRING                = 171,          //特殊资源-圣水
    RESOURCE_TYPE_EXP                   = 172,          //军队经验
    RESOURCE_TYPE_EXP2                  = 173,          //英雄经验

    //坐骑点数  
    RESOURCE_TYPE_MOUNT                 = 210,          //坐骑点数
    /// <summary>
    /// One above MOUNT, so valid values stay below 211.
    /// </summary>
    RESOURCE_TYPE_MAX                   = 211                 

  }
}
