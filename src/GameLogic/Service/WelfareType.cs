/*
 * Welfare kinds covering values three to six, listed out of numeric order.
 */
namespace Civilization.GameLogic.Service
{
	public enum WelfareType 
	{
			FirstCharge = 6,					
			Foundation = 5,		
			Invest1 = 3,		
			Invest2 = 4,
	}
}
