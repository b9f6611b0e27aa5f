/*
 * Plain data holders for shop, mall, gift and card entries. Only MallItemInfo has logic: its
 * ButtonType setter maps zero to 101. SpecialItemInfo extends it with more display and sale
 * fields.
 */
using System;
using System.Collections.Generic;
using Civilization;
using Civilization.GameLogic.ServerData;

public class MysteriousData
{
    /// <summary>
    /// Holds untyped entries, so readers must cast each element. It starts as an empty list rather
    /// than null.
    /// </summary>
    public List<object> Items = new List<object>();
    public int RefreshTimes;
    public int FreeTimes;
    public int RefreshPrice;
}

public class MysteriousItem
{
    public int Index;
    public int SellID;
    public bool canBuy;
    public int disCount;
}

public class MysteriousItemInfo
{
    public int SellID;
    public string ItemID;
    public CapitalType CapitalType;
    public int Price;
    public int Amount;
    public int ColorLevel;
}

public class GoodData
{
    public int index;
    public string itemConfig;
    public int itemColor;
    public int itemAmount;
    public int price;
    public int diamond;
    public float discount;
    public bool canBuy;
    public bool condition;
}

public class MallItemInfo
{
    public string productId;
    public string ItemID;
    public CapitalType CapitalType;
    /// <summary>
    /// Null until assigned, unlike the Items list above, and can hold several prices for one entry.
    /// </summary>
    public int[] Price;
    public int Amount;
    public int LimitNum;
    public int Show;
    public bool bYunying;
    /// <summary>
    /// Every new instance, including each SpecialItemInfo, starts bound.
    /// </summary>
    public bool bBind = true;
    private int mButtonType;

    /// <summary>
    /// Setting 0 stores 101, so after any set the value read back is never 0. An instance whose
    /// ButtonType was never set still reads 0 from the field default.
    /// </summary>
    public int ButtonType
    {
        get
        {
            return this.mButtonType;
        }
        set
        {
            this.mButtonType = value;
            if (this.mButtonType == 0)
            {
                this.mButtonType = 101;
            }
        }
    }
}

public class VipGiftData
{
    public int lv;
    public string productId;
    public string conifgId;
}

/// <summary>
/// Inherits the ButtonType rule and the bBind default, and adds iPrice and Discount next to the
/// base Price array.
/// </summary>
public class SpecialItemInfo : MallItemInfo
{
    public string strName;
    public int iGrade;
    public int iPrice;
    public string strDesc;
    public string strGoods;
    public long strAddedTime;
    public long strShelfTime;
    public int iBuyNum;
    public int iType;
    public int mianDan;
    public int Discount;
    public string strIconPath;
}

public class CardItem
{
    public string ID;
    public int Silver;
    public int BindGold;
}
