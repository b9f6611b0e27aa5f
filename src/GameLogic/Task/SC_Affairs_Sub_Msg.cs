/*
 * Affair sub-codes one and two, with choose success taking two.
 */
namespace Civilization.GameLogic.Task
{
	public enum SC_Affairs_Sub_Msg
	{
		SC_AFFAIRS_GET_CHOOSE = 1 ,
		SC_AFFAIRS_CHOOSE_SUC = 2 ,
	}
}
