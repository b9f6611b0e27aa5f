/*
 * Each level tier gets a code from one to four, and None is zero.
 */
namespace Civilization.GameLogic.ServerData
{
	public enum DRankChaLevel
	{
		None = 0,
		Lv50 = 1,
		Lv60 = 2,
		Lv70 = 3,
		Lv80 = 4,
	}
}
