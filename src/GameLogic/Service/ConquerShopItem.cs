using Civilization.GameLogic.Model;
using Civilization.GameLogic.UI;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// One ware of the conquer shop: the table row's price and purchase limit, the award it gives
    /// and how often it has been bought, from the "CSShopRec" record.
    /// </summary>
    public class ConquerShopItem
    {
        public int ShopID = 0;
        public int BuyTimes = 0;
        public int MaxBuyTimes = 0;
        public bool TodayCanBuy = true;
        public CSType PriceType = CSType.CST_NONE;
        public int Price = 0;
        public string ItemID = null;
        public string ItemNameStr = null;
        public ItemType ItemType;
        public string ItemResPath = null;
        public int ItemCount = 0;
        public int Color = 0;
    }
}
