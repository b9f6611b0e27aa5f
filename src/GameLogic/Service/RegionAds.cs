namespace Civilization.GameLogic.Service
{
	public enum RegionAds
	{
		/// <summary>
		/// Implicit values 0 to 3, in the order shown.
		/// </summary>
		None = 0,							//空
		Mine,								//自己领地
		Other,								//其他
		Ally,								//盟友
	};
}
