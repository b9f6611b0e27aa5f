/// <summary>
/// Shop enums: plus item kinds bounded by MIN and MAX markers, market and shop sub-message ids,
/// shop tabs and shop kinds.
/// </summary>
internal enum PlusItemType
{
    PLUSITEM_TYPE_MIN = 0,
    PLUSITEM_TYPE_PROBABILITY_FREE = 1,
    PLUSITEM_TYPE_PREFERENTIAL_PAY = 2,
    /// <summary>
    /// MIN 0 and MAX 3 bracket the two real kinds, 1 and 2.
    /// </summary>
    PLUSITEM_TYPE_MAX = 3,
}

public enum S2C_MARKET_SBU
{
    S2C_MARKET_SBU_QUERY_INFO = 1,
    S2C_MARKET_SBU_BUY = 2,
}

public enum S2C_SHOP_MSG
{
    S2C_SUB_MSG_SHOP_BUY = 1,
}

internal enum SC_SHOP_MSG
{
    SC_SHOP_BUY_ITEM_SUCCEED = 0,
    SC_SHOP_UPDATE_PLUS_ITEM = 1,
    SC_SHOP_BUY_PLUS_ITEM_SUCCEED = 2,
    SC_SHOP_BUY_PLUS_ITEM_STATUS = 3,
}

public enum ShopTabType
{
    PRODUCT = 0,
    RECHARGE = 1,
    VIPLV = 2,
    MAX = 3,
}

public enum ShopType
{
    SHOP_TYPE_NONE = 0,
    SHOP_TYPE_EXPLOIT = 1,
    SHOP_TYPE_ARENA = 2,
    SHOP_TYPE_MAX = 3,
}
