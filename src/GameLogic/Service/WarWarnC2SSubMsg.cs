/*
 * War warning sub-codes; the zero member shares its name with the zero member of C2SWarFortSubMsg.
 */
namespace Civilization.GameLogic.Service
{
	public enum WarWarnC2SSubMsg
	{
		C2SWF_SELECT_EFFECT = 0,
		C2SWW_QUERY_WAR_WARN_INFO = 1,
	}
}
