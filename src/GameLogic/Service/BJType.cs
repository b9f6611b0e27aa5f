namespace Civilization.GameLogic.Service
{
	public enum BJType
	{
		/// <summary>
		/// BJ_MAX equals 3, the count of the values before it.
		/// </summary>
		BJ_NONE = 0,		// 无资源
		BJ_NORMAL,			// 普通资源
		BJ_LUXURY,			// 奢侈资源
		BJ_MAX,				// 最大值
	}
}
