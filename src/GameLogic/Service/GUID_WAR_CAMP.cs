/*
 * War camp side codes: zero for the attacking side and one for the target.
 */
namespace Civilization.GameLogic.Service
{
	public enum GUID_WAR_CAMP
	{
		GUID_WAR_CAMP_ATTACK = 0,
		GUID_WAR_CAMP_TARGET = 1,
	}
}
