/*
 * Task success codes; the submit and exchange numbers are swapped relative to CS_TaskSubMsg.
 */
namespace Civilization.GameLogic.Task
{
	public enum SC_TaskSubMsg
	{
		SC_TASK_SUB_ACCECPT_SUCCESS		     =1,//! 接任务成功
		SC_TASK_SUB_EXCHANGE_SUCCESS	  	=2,//! 兑换成功
		SC_TASK_SUB_SUBMIT_SUCCESS		      =3,//! 提交任务成功
	}
}
