/*
 * War warning sub-message codes, with a single member valued zero.
 */
namespace Civilization.GameLogic.Service
{
	public enum S2CWarWarnSubMsg
	{
		S2CWW_QUERY_WAR_WARN_INFO				 = 0,
	}
}
