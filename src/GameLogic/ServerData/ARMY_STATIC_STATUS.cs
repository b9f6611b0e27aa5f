/*
 * Army static condition codes: zero means none, and one to three mark conditions.
 */
namespace Civilization.GameLogic.ServerData
{
	public enum ARMY_STATIC_STATUS
	{
		ARMY_STATIC_STATUS_NULL = 0,
		ARMY_STATIC_STATUS_RECRUIT		 = 1,	 //新募状态
		ARMY_STATIC_STATUS_TIRED		 = 2,	 //疲惫（修）状态
		ARMY_STATIC_STATUS_HURT			 = 3,	 //重伤（治疗）状态
	}
}
