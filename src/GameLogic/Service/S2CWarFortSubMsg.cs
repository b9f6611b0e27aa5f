/*
 * Sub-message codes zero to two for war fort queries.
 */
namespace Civilization.GameLogic.Service
{
	public enum S2CWarFortSubMsg
	{
		S2CWF_QUERY_WAR_FORT_INFO            = 0,
		S2CWF_QUERY_ALL_WAR_FORT_INFO        = 1,
		S2CWF_QUERY_RECRUIT_INFO			 = 2,
	}
}
