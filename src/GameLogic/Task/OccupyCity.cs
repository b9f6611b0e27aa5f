/*
 * City level codes start at two, so no member has zero or one.
 */
namespace Civilization.GameLogic.Task
{
	public enum OccupyCity
	{
		SUBCITY = 2,  //城池2级
		EXTRACITY = 3, //城池3级
	}
}
