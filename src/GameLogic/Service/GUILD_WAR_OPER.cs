/*
 * Guild war operations: remove is zero, add is one and clear is two.
 */
namespace Civilization.GameLogic.Service
{
	public enum GUILD_WAR_OPER
	{
		GUILD_WAR_OPER_REMOVE = 0,
		GUILD_WAR_OPER_ADD = 1,
		GUILD_WAR_OPER_CLEAR = 2,
	}
}
