/*
 * Content kinds: one for task and two for reward, while zero matches no kind.
 */
namespace Civilization.GameLogic.Task
{
	public enum ContentType
	{
		CONTENT_TYPE_TASK = 1,//内容是任务
		CONTENT_TYPE_REWARD = 2,//内容是奖励
	}
}
