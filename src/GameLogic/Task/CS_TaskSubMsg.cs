namespace Civilization.GameLogic.Task
{
	public enum CS_TaskSubMsg
	{
		/// <summary>
		/// NONE and TOTAL bound the real sub-messages, 1 to 3.
		/// </summary>
		CS_TASK_SUB_NONE	  = 0, //! 无实际意义,用于统计任务总值  
		CS_TASK_SUB_ACCEPT    = 1, //! 接任务
		CS_TASK_SUB_SUBMIT    = 2, //! 提交任务
		CS_TASK_SUB_EXCHANGE  = 3, //! 兑换
		CS_TASK_SUB_TOTAL = 4, //任务总值
	}
}
