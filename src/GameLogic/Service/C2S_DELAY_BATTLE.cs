/*
 * Delay battle sub-codes: one for getting a reward and two for playing video.
 */
namespace Civilization.GameLogic.Service
{
	public enum C2S_DELAY_BATTLE
	{
		C2S_DELAY_BATTLE_REWARD_GET_REWARD = 1,
		C2S_DELAY_BATTLE_INFORM_PLAY_VIDEO = 2,
	}
}
