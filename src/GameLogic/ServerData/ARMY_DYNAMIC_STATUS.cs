namespace Civilization.GameLogic.ServerData
{
	/// <summary>
	/// There is no member for 3 or 19, so those values from the server have no name.
	/// </summary>
	public enum ARMY_DYNAMIC_STATUS
	{
		ARMY_DYNAMIC_STATUS_NULL		 = 0,	 //无状态
		ARMY_DYNAMIC_STATUS_MARCH		 = 1,	 //行军状态.
		ARMY_DYNAMIC_STATUS_RETURN		 = 2,	 //返回状态
		ARMY_DYNAMIC_STATUS_DEFEND		 = 4,	 //驻守状态
		ARMY_DYNAMIC_STATUS_BUILD		 = 5,	 //建城状态
		ARMY_DYNAMIC_STATUS_TRAIN		 = 6,	 //训练状态
		ARMY_DYNAMIC_STATUS_STORE		 = 7,	 //储存状态
		ARMY_DYNAMIC_STATUS_PRE_FIGHT	 = 8,	 //战斗准备
		ARMY_DYNAMIC_STATUS_FIGHT_CD	 = 9,	 //战斗冷却
		ARMY_DYNAMIC_STATUS_FIGHT		 = 10,	 //战斗状态
		ARMY_DYNAMIC_STATUS_YANWU		 = 11,	 //巡逻状态(联盟驻扎)
		ARMY_DYNAMIC_STATUS_COLLECT		 = 12,  //采集状态
		ARMY_DYNAMIC_STATUS_DRILL		 = 13,  //操练状态
		ARMY_DYNAMIC_STATUS_SEARCH		 = 14,  //探险状态
		ARMY_DYNAMIC_STATUS_SALVAGE      = 15,  //掠夺状态
		/// <summary>
		/// Values 16 to 18 match the trade members of MarchType, but MarchType numbers them 17 to
		/// 19, so do not cast between the two enums.
		/// </summary>
		ARMY_DYNAMIC_STATUS_TRADE_HOME_TO_SRC      = 16,  //商贸回家至资源点
		ARMY_DYNAMIC_STATUS_TRADE_SRC_TO_DST       = 17,  //商贸资源点至寄售所
		ARMY_DYNAMIC_STATUS_TRADE_DST_TO_SRC       = 18,  //商贸寄售所至资源点
		ARMY_DYNAMIC_STATUS_TRADE_SEA_DEFEND     = 20,  //商贸驻扎至寄售所

		ARMY_DYNAMIC_STATUS_SINGULARITY = 21,									//奇点增幅
		ARMY_DYNAMIC_STATUS_HUNT = 22,											//狩猎
		ARMY_DYNAMIC_STATUS_SECRETS = 23,										//探秘
		ARMY_DYNAMIC_STATUS_ADDRESSING = 24,									//定位
		ARMY_DYNAMIC_STATUS_PROBE = 25,											//探测
		ARMY_DYNAMIC_STATUS_TRADE_TALK_TASK_SRC_TO_DST = 26,					//商贸洽谈劫色
		ARMY_DYNAMIC_STATUS_TRADE_TALK_TASK_DST_TO_SRC = 27,					//商贸洽谈回程

	}
}
