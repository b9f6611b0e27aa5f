namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 3 to 6 add panel and tip variants; -1 opens the NPC merchant dialog instead of going to a
    /// location.
    /// </summary>
    public enum LocalType
    {
        OpenCDialogPanel = -1,  //点击后打开npc商人对话ui
        None = 0,
        LocalInner = 1,//访问领地内建设
        LocalWorld = 2,//访问世界地图的内容
        OpenPanel = 3,//点击打开相对应的ui
        LocalInnerOpenPanel = 4, //访问领地内建设
        LocalWorldOpenPanel = 5,//访问世界地图的内容
        LocalWorldTip = 6,//访问世界地图的内容
        LocalOperationActivity = 7,//访问世界地图的内容
    }

    /// <summary>
    /// Values 0 to 5 are explicit, and SHOP_ITEM is the only store-type entry.
    /// </summary>
    public enum MarketTYPE
    {
        MARKET_SOURCE = 0,               //兵源市场
        MARKET_CAPITAL = 1,              //资金市场
        MARKET_HERO_CARD = 2,            // 武将卡市场
        MARKET_REDIF = 3,                //粮资市场
        MARKET_DYNAMIC_RES = 4,          //稀缺资源市场
        SHOP_ITEM = 5                    //道具商店市场
    }
}
