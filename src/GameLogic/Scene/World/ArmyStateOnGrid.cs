namespace Civilization.GameLogic.Scene.World
{
	public enum ArmyStateOnGrid
	{
		
		//新采集状态值(此时对象体上string PosName = ""，代表集结的含义)
		GRID_STATUS_UKNOWN = -1,
		/// <summary>
		/// No member has value 1.
		/// </summary>
		GRID_STATUS_NULL = 0,//不用了

		GRID_STATUS_DEFEND = 2,// 停驻
		GRID_STATUS_BATTLE = 3,// 2016 / 12 / 19 # //废弃状态值
		GRID_STATUS_COLLECT = 4,// 采集
		GRID_STATUS_TRAIN = 5,// 加成（训练st）
		GRID_STATUS_SEARCH = 6,// 侦查
		GRID_STATUS_SALVAGE = 7,// 夺取
		GRID_STATUS_TRADE= 8,// 交易
		GRID_STATUS_SEC_DEFEND = 9,//行里驻扎
		GRID_STATUS_SEC_SINGULARITY = 10,//异变之艮 停驻
		GRID_STATUS_SINGULARITY_HUNT = 11,//异变之艮 围猎
		GRID_STATUS_SINGULARITY_SECRETS = 12,//异变之艮 秘境
		GRID_STATUS_SINGULARITY_ADDRESSING = 13,//异变之艮 寻回
		GRID_STATUS_SINGULARITY_PROBE = 14,//异变之艮 探索
		GRID_STATUS_TRADE_TALK_TASK = 15,//交易任务
		GRID_STATUS_MARSH_GAS_COLLECT = 16,

		/// <summary>
		/// MAX is 17, one above the highest state, MARSH_GAS_COLLECT at 16.
		/// </summary>
		MAX = 17
	}
}
