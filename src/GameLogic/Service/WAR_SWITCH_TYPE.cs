/*
 * War switch states with implicit values: OPEN is zero and CLOSE is one.
 */
namespace Civilization.GameLogic.Service
{
	public enum WAR_SWITCH_TYPE
	{
          
                OPEN, //开
                CLOSE //关
        };
}
