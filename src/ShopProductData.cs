/*
 * Keeps a static two-level index of shop items for the shop UI. The outer key is ButtonType / 100
 * and the inner key is ButtonType % 100, so ButtonType 305 lands in category 3, sub-category 5.
 * InitShopData rebuilds the index from Helper.shopHelper.MallItemInfos, appends a recharge
 * category one above the highest category, then raises onShopDataChange. Time-limited items from a
 * server VarStore are kept in mSpecialList and merged into the same index with bYunying set;
 * DeleteYunyingData removes them and RefreshYunyingHasBuy updates their bought count.
 */
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Utils;
using Civilization.Launch.Helpers;
using LitJson;


public class ShopProductData 
{
    public enum Shop_Recharge_Type
    {
        MONEY = 1,//钱
        CARD = 2,//月卡
        GIFT = 3,//特惠礼包
    }
    //shop ui右侧数据
    public static DictionaryEx<int,DictionaryEx<int, List<MallItemInfo>>> mProductDic = AllocHelper.CreateDictionaryEx<int, DictionaryEx<int, List<MallItemInfo>>>();
    public static int RechargeKey;          //充值的key
    public static int RechargeIndex = 0;    //充值的下标
    public static int VipIndex = 1;    //VIP的下标

    public static System.Action onShopDataChange = null;    //商城信息派发的回调接口

    /// <summary>
    /// Returns without touching the index when the item list is null or empty, and skips null
    /// items. Otherwise it clears mProductDic first, so special items added earlier are gone until
    /// ListAdd2mProductDic runs again.
    /// </summary>
    public static  void InitShopData()
    {
        List<MallItemInfo> list = Helper.shopHelper.MallItemInfos;
        if (null == list ||  list.Count == 0)
        {
            LogHelper.LogWarning("shop item null");
            return;
        }

        mProductDic.Clear();
        RechargeKey = 0;
        int maxkey = 0;

        int count = list.Count;
        for (int i = 0; i < count; i++)
        {
            MallItemInfo mall = list[i];
            if (null == mall)
            {
                continue;
            }

            //商品的key = 大分类 * 100 + 小分类
            int productKey = mall.ButtonType;
            int big = productKey / 100;
            int small = productKey % 100;
            if (big > maxkey)
            {
                maxkey = big;
            }
            Add2mProductDic(big,small, mall);
        }
        //处理充值商品信息
        RechargeKey = maxkey + 1;
        // With categories 1 and 3 in use, RechargeKey becomes 4; if every ButtonType is below 100,
        // maxkey stays 0 and RechargeKey is 1. The recharge category holds two null lists, at
        // RechargeIndex 0 and VipIndex 1, so readers must expect null there.
        mProductDic.Add(RechargeKey, AllocHelper.CreateDictionaryEx<int, List<MallItemInfo>>());
        mProductDic[RechargeKey].Add(RechargeIndex, null);
        mProductDic[RechargeKey].Add(VipIndex, null);

        if (null != onShopDataChange)
        {
            onShopDataChange();
        }
    }

    /// <summary>
    /// Creates the category and sub-category buckets on first use and appends to them, so items
    /// keep insertion order and the same item can be added twice.
    /// </summary>
    static void Add2mProductDic(int big, int small, MallItemInfo info)
    {
        if (null == info)
        {
            return;
        }
        if (!mProductDic.ContainsKey(big))
        {
            mProductDic.Add(big, AllocHelper.CreateDictionaryEx<int, List<MallItemInfo>>());
        }
        if (!mProductDic[big].ContainsKey(small))
        {
            mProductDic[big].Add(small, AllocHelper.CreateList<MallItemInfo>(0));
        }
        mProductDic[big][small].Add(info);
    }
    //传入的key 是不是 充值的key
    public static bool bRechargeKey(int key)
    {
        // RechargeKey is 0 until InitShopData has got past its empty-list check.
        return (key == RechargeKey);
    }

    //========================================限时礼包==========================================================
    private static List<SpecialItemInfo> mSpecialList = AllocHelper.CreateList<SpecialItemInfo>(0);

    /// <summary>
    /// Reads the special item packet: the count sits at slot 3 and each item then takes 14
    /// consecutive slots, so item 0 starts at slot 4 and item 1 at slot 18. Old special items are
    /// removed and mSpecialList cleared first, so each packet replaces the previous one; a count of
    /// 0 or less leaves none.
    /// </summary>
    public static void AddSpecialShopGoods(VarStore args)
    {
        DeleteYunyingData();//先清除
        int index = 2;
        mSpecialList.Clear();
        int Length = args.GetInt(++index);
        if (Length > 0)
        {

            for (int j = 0; j < Length; j++)
            {
                SpecialItemInfo statementSpecial = new SpecialItemInfo();
                // Every special item gets fixed values: bYunying marks it for DeleteYunyingData
                // and RefreshYunyingHasBuy, and ButtonType 201 files it under category 2,
                // sub-category 1.
                statementSpecial.bYunying = true;
                statementSpecial.strIconPath = "Item/401/PItem4010014";
                statementSpecial.ButtonType = 201;
                statementSpecial.Amount = 1;
                statementSpecial.productId = args.GetString(++index);
                statementSpecial.strName = args.GetWideStr(++index);
                statementSpecial.iGrade = args.GetInt(++index);
                statementSpecial.iPrice = args.GetInt(++index);
                statementSpecial.strDesc = args.GetWideStr(++index);

                statementSpecial.LimitNum = args.GetInt(++index);
                statementSpecial.strGoods = args.GetString(++index);
                statementSpecial.strAddedTime = args.GetInt64(++index);
                statementSpecial.strShelfTime = args.GetInt64(++index);
                statementSpecial.iBuyNum = args.GetInt(++index);
                statementSpecial.iType = args.GetInt(++index);
                statementSpecial.mianDan = args.GetInt(++index);
                statementSpecial.Discount = args.GetInt(++index);
                statementSpecial.CapitalType = (CapitalType)args.GetInt(++index);

                mSpecialList.Add(statementSpecial);
            }
            ListAdd2mProductDic();
        }
    }

    /// <summary>
    /// Appends each item of mSpecialList to the index without checking for copies already there, so
    /// a second call with no DeleteYunyingData in between lists each item twice.
    /// </summary>
    public static void ListAdd2mProductDic()
    {
        if (null != mSpecialList && mSpecialList.Count > 0)
        {
            for (int i = 0; i < mSpecialList.Count; ++i)
            {
                SpecialItemInfo info = mSpecialList[i];
                if (null != info)
                {
                    Add2mProductDic(info.ButtonType / 100, info.ButtonType % 100, info);
                }
            }
        }
    }

    /// <summary>
    /// Removes bYunying items from the lists it visits, then drops lists left empty and categories
    /// left with no lists. Each list is walked from its end so that RemoveAt does not shift an
    /// unvisited item into an index already passed.
    /// </summary>
    public static void DeleteYunyingData()
    {
        for (int i = mProductDic.Count -1; i >= 0; --i)
        {
            if (bRechargeKey(i))
            {//若是充值就跳过
                continue;
            }
            DictionaryEx<int, List<MallItemInfo>> ddlist = mProductDic.GetValue(i);
            if (null != ddlist && ddlist.Count > 0)
            {
                for (int j = ddlist.Count - 1; j >= 0; --j)
                {
                    List<MallItemInfo> list = ddlist.GetValue(j);
                    if (null != list && list.Count > 0)
                    {
                        for (int k = list.Count -1; k >= 0; --k)
                        {
                            if (list[k].bYunying)
                            {
                                list.RemoveAt(k);
                            }
                        }
                        if (list.Count == 0)
                        {
                            ddlist.Remove(ddlist.GetKey(j));
                        }
                    }
                }
                if (ddlist.Count == 0)
                {
                    mProductDic.Remove(mProductDic.GetKey(i));
                }
            }
        }
    }

    /// <summary>
    /// Adds num to iBuyNum on the first bYunying SpecialItemInfo whose productId matches, searching
    /// backwards from the last category, sub-category and item, then stops; with no match nothing
    /// changes.
    /// </summary>
    public static void RefreshYunyingHasBuy(string id, int num)
    {

        for (int i = mProductDic.Count-1; i >=0; --i)
        {
            DictionaryEx<int, List<MallItemInfo>> ddlist = mProductDic.GetValue(i);
            if (null != ddlist && ddlist.Count > 0)
            {
                for (int j = ddlist.Count-1; j >= 0 ; --j)
                {
                    List<MallItemInfo> list = ddlist.GetValue(j);
                    if (null != list && list.Count > 0 )
                    {
                        for (int k = list.Count-1; k >= 0 ; --k)
                        {
                            if (list[k].bYunying && list[k].productId == id)
                            {
                                SpecialItemInfo info = list[k] as SpecialItemInfo;
                                if (null != info)
                                {
                                    info.iBuyNum += num;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
