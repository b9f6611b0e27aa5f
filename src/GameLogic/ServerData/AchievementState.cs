/*
 * Achievement states; zero means the reward is already claimed, and NONE is three, not zero.
 */
namespace Civilization.GameLogic.ServerData
{
	public enum AchievementState
	{
		ACHIEVEMENT_STATE_AWD_RECIEVE = 0,	//奖励已领取
		ACHIEVEMENT_STATE_DOING = 1, 	   	//进行中
		ACHIEVEMENT_STATE_DONE = 2,			//已完成
		ACHIEVEMENT_STATE_NONE = 3,          //领取状态

	}
}
