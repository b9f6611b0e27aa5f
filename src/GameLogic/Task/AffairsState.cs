namespace Civilization.GameLogic.Task
{
	public enum AffairsState //任务状态
	{
		/// <summary>
		/// Zero means the task has not been claimed.
		/// </summary>
		AFFAIRS_STATE_NO 	= 0 , //未领取
		AFFAIRS_STATE_RECEIVE 	    = 1 , //已领取
	}
}
