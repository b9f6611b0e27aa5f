namespace Civilization.GameLogic.Model
{
    /// <summary>
    /// NPC 0 and PLAYER 1 match EnemyType in this namespace.
    /// </summary>
    public enum DataType
    {
        NPC = 0,
        PLAYER = 1,
    }

    public enum ACT_BELONG_TYPE
    {
        /// <summary>
        /// ALL is -1, so it cannot clash with a real category from 0 to 3.
        /// </summary>
        BELONG_TYPE_ALL = -1,  //全部
        BELONG_TYPE_ACTIVITY = 0,  //联盟活动
        BELONG_TYPE_AWARD = 1,  //活动回馈    
        BELONG_TYPE_OTHER = 2,  //其他活动  
        BELONG_TYPE_GIFT = 3,   //联盟礼包
    }

    public enum ACT_DYNAMIC_TYPE
    {
        /// <summary>
        /// NONE is 0 and real types start at 1. Every value is explicit, so gaps stay visible.
        /// </summary>
        DYNAMIC_ACT_TYPE_NONE = 0,
        DYNAMIC_ACT_TYPE_LOGIN = 1,				//连续登陆活动
        DYNAMIC_ACT_TYPE_PAY_TOTAL = 2,			//累计消费活动
        DYNAMIC_ACT_TYPE_PAY_DAILY = 3,			//单日累计充值活动
        DYNAMIC_ACT_TYPE_COST_SILVER_TOTAL = 4,	//银币累计消耗活动
        DYNAMIC_ACT_TYPE_BATTLE = 5,			//战力达标活动
        DYNAMIC_ACT_TYPE_PUBLIC_OFFICE = 6,		//联盟达标活动
        DYNAMIC_ACT_TYPE_VITALITY = 7,			//精力达标活动
        DYNAMIC_ACT_TYPE_VITALITY2 = 8,			//精力达标活动2
        ActiveTask = 9, //小额充值	
        TreasureWelfare = 10, //寻宝活动	
        FanliPart = 11, // 消费返利
        OperationActivity = 12, //运营活动(联盟冒泡)
        Rename = 13,// 改名活动
        DoubleActivity = 14,// 双旦活动
        BigTreasureWelfare = 15,// 大转盘
        CollectPart = 16,// 集字大赢
        RuinsBattle = 17,//遗迹战
        WorldSingularity = 18, //世界异动活动
        BattleArena = 19, //全服战力排行
    };

    public enum GetAwardState
    {
        /// <summary>
        /// UNKOWN 0 is the default of an unset field. Real states are 1 to 3.
        /// </summary>
        ACT_AWARD_STATE_UNKOWN = 0,		// 未定义
        ACT_AWARD_STATE_CANNOT = 1,		// 不能领取
        ACT_AWARD_STATE_GOT = 2,			// 已经领取
        ACT_AWARD_STATE_CAN = 3,			// 可以领取
    };
}
