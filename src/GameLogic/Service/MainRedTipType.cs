/*
 * Red tip kinds with a single member, REPORTRED, valued zero.
 */
namespace Civilization.GameLogic.Service
{
	public enum MainRedTipType
	{
		REPORTRED = 0,
	}
}
