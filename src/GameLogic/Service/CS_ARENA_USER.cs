/*
 * Arena user action codes run in order from zero for register to four.
 */
namespace Civilization.GameLogic.Service
{
	public enum CS_ARENA_USER
	{
		CS_ARENA_USER_REGISTER = 0,
		CS_ARENA_USER_JOIN = 1,
		CS_ARENA_USER_CHALLENGE = 2,
		CS_ARENA_USER_RANK = 3,
		CS_ARENA_GET_REWARD = 4,
	}
}
