/*
 * Sub-message codes for war fort requests, numbered zero to four in order.
 */
namespace Civilization.GameLogic.Service
{
	public enum C2SWarFortSubMsg
	{
		C2SWF_SELECT_EFFECT = 0,
		C2SWF_QUERY_WAR_FORT_INFO = 1,
		C2SWF_QUERY_ALL_WAR_FORT_INFO = 2,
		C2SWF_QUERY_GROUP_RECRUIT_INFO = 3,
		C2S_CONSCRIPT = 4,
	}
}
