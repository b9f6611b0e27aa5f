namespace Civilization.GameLogic.Service
{
	public enum AcquirGetWay
	{
		/// <summary>
		/// Implicit values 0 to 3, in the order shown.
		/// </summary>
		PubRecruit = 0,      //公共招募
		Map,                //地图
		HeroWelfare,        //英雄福利
		NationShop,			//国家商店
	}
}
