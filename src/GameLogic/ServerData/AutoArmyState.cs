/*
 * Automatic army modes; valid ones run from AS_DEFEND up to, but not including, AS_MAX.
 */
namespace Civilization.GameLogic.ServerData
{
  public enum AutoArmyState
	{
		AS_NONE = -1,

		AS_DEFEND = 0,		// 防御
		AS_SWEEP = 1,		// 扫荡攻击
		AS_FIGHT = 2,		// 战斗攻击

		AS_MAX = 3
	}
}
