namespace Civilization.GameLogic.Service
{
	public enum ChallengeState
	{
		/// <summary>
		/// Implicit values 0 to 7, following the order of a battle.
		/// </summary>
		CHALLENGE_NONE,				//战斗无状态
		CHALLENGE_MARCH,			//战斗行军中状态
		CHALLENGE_DOING,			//战斗战斗中状态
		CHALLENGE_DELAY_RET,    //延迟返回
		CHALLENGE_RETURN,			//战斗返回中状态
		CHALLENGE_FINISH,			//战斗结束状态
		CHALLENGE_BATTLE_ROUTER, //战斗路由
		CHALLENGE_STATUS_MAX		//最大值
	}
}
