/*
 * Plain data holders for item prices, consignment listings and trade records. None has behaviour,
 * and CommissionSellItem has no members.
 */
using System.Collections.Generic;
using Civilization;

public class ShopItemPublicData
{
    public string ID;
    public int BuyPrice;
    public int BuyType;
    public int SellPrice;
    public int SellType;
}

public class SellItem
{
    public string SellerName;
    public string ItemName;
    public int Num;
    /// <summary>
    /// Stored as long, unlike Num, so a total beyond int range still fits.
    /// </summary>
    public long TotalPrice;
    public int Status;
    public long SellTime;
    public string RandomStr;
    public int Row;
}

public class CommisionSellData
{
    /// <summary>
    /// Untyped and not initialised, so it stays null until filled, and readers must cast each
    /// element.
    /// </summary>
    public List<object> SellItemList;
    public int TotalCount;
    public int code;
}

class CommissionSellItem
{
}

public class ItemPropData
{
    public string BasePackage;
    public string ModifyAddPackage;
    public int BattleAbility;
    public int ColorLevel;
    public int PropPercent;
    public string PropPackage;
}

public class ItemRecord
{
    public string ItemName;
    public int Num;
    public string SellerName;
    public string BuyerName;
    public long Time;
    public long Price;
    public string RandomStr;
}
