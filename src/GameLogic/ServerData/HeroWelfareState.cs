namespace Civilization.GameLogic.ServerData
{
	public enum HeroWelfareState //英雄卡福利领取状态
	{
		/// <summary>
		/// Values are not in claim order: 1 means claimed and 2 means claimable.
		/// </summary>
		HERO_WELFARE_STATE_NO_GET = 0,//不可领取
		HERO_WELFARE_STATE_GET = 1,//已领取
		HERO_WELFARE_STATE_CAN_GET = 2,//可领取
	}
}
