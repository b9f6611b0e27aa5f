/*
 * Two choice states; zero means choosable, so default values read as choosable.
 */
namespace Civilization.GameLogic.Task
{
	public enum AffairsChooseState
	{
		AFFAIRS_CAN_CHOOSE	= 0 , //任务可选择
		AFFAIRS_CANNOT_CHOOSE = 1 , //任务不可选择
	}
}
