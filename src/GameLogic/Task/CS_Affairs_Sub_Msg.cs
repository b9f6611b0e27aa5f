/*
 * Affair sub-codes; GET_CHOOSE is two here but one in SC_Affairs_Sub_Msg.
 */
namespace Civilization.GameLogic.Task
{
	public enum CS_Affairs_Sub_Msg
	{
		CS_AFFAIRS_CHOOSE = 1 ,
		CS_AFFAIRS_GET_CHOOSE = 2 ,
	}
}
