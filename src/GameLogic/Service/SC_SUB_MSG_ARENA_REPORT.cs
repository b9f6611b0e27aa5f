/*
 * Arena report sub-codes skip six and seven, jumping from five to eight for the lookup by UID.
 */
namespace Civilization.GameLogic.Service
{
	public enum SC_SUB_MSG_ARENA_REPORT
	{
		SC_SUB_MSG_ARENA_REPORT_LIST = 1,
		SC_SUB_MSG_ARENA_REPORT_INFO = 2,
		SC_SUB_MSG_ARENA_REPORT_COLLECT = 3,
		SC_SUB_MSG_ARENA_REPORT_NO_COLLECT = 4,
		SC_SUB_MSG_ARENA_REPORT_ALL_READ = 5,
		SC_SUB_MSG_ARENA_REPORT_BY_UID = 8
	}
}
