namespace Civilization.GameLogic.ServerData
{
	public enum SubMarchState
	{
		/// <summary>
		/// Zero stands for the outbound march, not for an unset state.
		/// </summary>
		PURPOSE_SUB_TYPE_NULL         = 0,	//空值（出征）
		PURPOSE_SUB_TYPE_MARCH        = 1,	//行军
		PURPOSE_SUB_TYPE_RETURN       = 2,	//返回
		PURPOSE_SUB_TYPE_PRE_FIGHT    = 3,	//战斗准备
		PURPOSE_SUB_TYPE_FIGHT_CD     = 4,	//战斗冷却	
		PURPOSE_SUB_TYPE_FIGHTING     = 5,	//战斗中
		PURPOSE_SUB_TYPE_STAY         = 6,	//驻扎
	}
}
