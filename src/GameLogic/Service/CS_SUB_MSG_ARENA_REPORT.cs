/*
 * Arena report sub-codes one to four; the numbering differs from SC_SUB_MSG_ARENA_REPORT, where
 * collect is three.
 */
namespace Civilization.GameLogic.Service
{
	public enum CS_SUB_MSG_ARENA_REPORT
	{
		CS_SUB_MSG_ARENA_REPORT_LIST = 1,
		CS_SUB_MSG_ARENA_REPORT_INFO = 2,
		CS_SUB_MSG_ARENA_REPORT_READ_ALL = 3,
		CS_SUB_MSG_ARENA_REPORT_COLLECT = 4
	}
}
