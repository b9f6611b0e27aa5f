/*
 * Arena user codes zero to four; position two is army info, where CS_ARENA_USER has challenge.
 */
namespace Civilization.GameLogic.Service
{
	public enum SC_ARENA_USER
	{
		SC_ARENA_USER_REGISTER          = 0,
		SC_ARENA_USER_JOIN              = 1,
		SC_ARENA_USER_ARMY_INFO         = 2,
		SC_ARENA_USER_RANK              = 3,
		SC_ARENA_GET_REWARD			        = 4
	}
}
