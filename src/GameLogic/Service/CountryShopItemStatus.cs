/*
 * Shop ware states from zero to five; zero means buyable, so a default or unset value reads as
 * buyable.
 */
namespace Civilization.GameLogic.Service
{
	public enum CountryShopItemStatus
	{
		GUILD_SHOP_WARES_STATE_CAN_BUY = 0,         //可购买
		GUILD_SHOP_WARES_STATE_LOCK = 1,            //锁定
		GUILD_SHOP_WARES_STATE_IS_BUY = 2,          //已经购买(按联盟存储)
		GUILD_SHOP_WARES_STATE_NO_COUNT = 3,        //购买次数到
		GUILD_SHOP_WARES_STATE_NO_BUY = 4,         //未购买
		GUILD_SHOP_WARES_STATE_NO_STOCK = 5,        //无库存
	}
}
