/*
 * Shop facade that creates a platform-specific shop data manager (iOS, Android or PC) on system
 * load and forwards product queries to it, returning empty or null results when no manager exists.
 * It also keeps display prices by product id, both in memory and in PlayerPrefs so they persist.
 * PaymentConfigDict filters the manager's payment entries to purchasable pay types. When the
 * prices look mixed or no entry qualifies, it falls back to the XML-loaded set and asks for fresh
 * product data.
 */
using Civilization.Core.Interface;
using Civilization.Core.Helpers;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Launch.Event;
using System.Collections.Generic;
using UnityEngine;
using Civilization.Lanuch.Utils;
using System;
using API = Civilization.GameLogic.API;

public class ShopHelper : BaseHelper
{
    //----------------------------------------------------
    private ShopDataManager shopDataManager;

    //------------------------------------------------------------价格缓存
    private Dictionary<string, string> iOSPriceCache = new Dictionary<string, string>();
    private const string iOS_SHOP_ITEM_SHOWPRICE = "iSIS";
    /// <summary>
    /// Checks memory first, then PlayerPrefs under the prefixed key with dots replaced by
    /// underscores; for example, id "com.x.gem" uses "com_x_gem" after the prefix. A value read
    /// from PlayerPrefs is not added to the memory cache, and a price never saved comes back as
    /// PlayerPrefs' default empty string.
    /// </summary>
    public string GetShowPriceFromCache(string id)
    {
        if (iOSPriceCache == null)
        {
            iOSPriceCache = new Dictionary<string, string>();
        }
        if(iOSPriceCache.ContainsKey(id))
        {
            return iOSPriceCache[id];
        }
        else
        {
            string key = API.StringHelper.StringBuilder(iOS_SHOP_ITEM_SHOWPRICE,id.Replace('.','_'));
            return PlayerPrefs.GetString(key);
        }
    }

    /// <summary>
    /// Writes to both stores, so a later GetShowPriceFromCache finds the value in memory and it
    /// also persists across sessions.
    /// </summary>
    public void SaveShowPrice2Cache(string id, string showPrice)
    {
        if (iOSPriceCache == null)
        {
            iOSPriceCache = new Dictionary<string, string>();
        }
        if(iOSPriceCache.ContainsKey(id))
        {
            iOSPriceCache[id] = showPrice;
        }
        else
        {
            iOSPriceCache.Add(id, showPrice);
        }
        string key = API.StringHelper.StringBuilder(iOS_SHOP_ITEM_SHOWPRICE, id.Replace('.', '_'));
        LogHelper.Log(API.StringHelper.StringBuilder("TTT Save iOS price: ", key, "  -  " , showPrice));
        PlayerPrefs.SetString(key, showPrice);  
    }
    //---------------------------------------------------------------
    protected override void Init(ISystem handler)
    {
        //初始化
        if (LaunchInfo.bIPhone)
        {
            // The platform is chosen from the LaunchInfo flags; anything other than iPhone or
            // Android gets the PC manager.
            shopDataManager = new iOSShopDataMgr();

        }
        else if (LaunchInfo.bAndroid)
        {
            shopDataManager = new AndroidShopDataMgr();
        }
        else
        {
            shopDataManager = new PCShopDataMgr();
        }

        // The manager is created before base.Init runs.
        base.Init(handler);
    }

	/// <summary>
	/// Does nothing before Init or after OnSystemDestroy.
	/// </summary>
	public void InitShopData ()
	{
        if (shopDataManager != null)
        {
            shopDataManager.Init();
        }
	}

    public string GetAppProduceId(string id)
    {
        return shopDataManager != null ? shopDataManager.GetAppProduceId(id) : string.Empty;
    }

    public PaymentConfigData GetProduceIndexByAppProduceId(string id)
    {
        return shopDataManager != null ? shopDataManager.GetProduceIndexByAppProduceId(id) : null;
    }

    public PaymentConfigData GetPaymentConfigData(string orderIndex)
    {
        return shopDataManager != null ? shopDataManager.GetPaymentConfigData(orderIndex) : null;
    }

    public List<MallItemInfo> MallItemInfos
    {
        get
        {
            return shopDataManager != null ? shopDataManager.MallItemInfos : null;
        }
    }

    /// <summary>
    /// Rebuilt on every access; it logs every entry and may trigger a product data request.
    /// </summary>
    public DictionaryEx<string, PaymentConfigData> PaymentConfigDict
    {
        get
        {
            DictionaryEx<string, PaymentConfigData> paymentConfigDataList = new DictionaryEx<string, PaymentConfigData>();
            if (shopDataManager != null)
            {
                bool isNeedRequest = false;
                foreach (var key in shopDataManager.PaymentConfigDict)
                {
                    LogHelper.Log(API.StringHelper.StringBuilder("TTT  ",key.Value.ProductID, " ShowPrice: ",key.Value.ShowPrice));
                }
                // Walks the keys in mList order and compares each entry with every later entry.
                for (int i = 0; i < shopDataManager.PaymentConfigDict.mList.Count; ++i)
                {
                    string key = shopDataManager.PaymentConfigDict.mList[i];
                    PaymentConfigData value = shopDataManager.PaymentConfigDict[key];                    
                    for(int j = i + 1; j < shopDataManager.PaymentConfigDict.mList.Count;++j)
                    {
                        string nextKey = shopDataManager.PaymentConfigDict.mList[j];
                        PaymentConfigData nextValue = shopDataManager.PaymentConfigDict[nextKey];
                        // Two prices longer than one character with different first characters,
                        // such as "$0.99" and "¥6.00", mark the prices as mixed; the walk stops
                        // and a fresh product data request follows.
                        if(!string.IsNullOrEmpty(value.ShowPrice) && !string.IsNullOrEmpty(nextValue.ShowPrice) && value.ShowPrice.Length > 1 && nextValue.ShowPrice.Length > 1 && value.ShowPrice.Substring(0, 1) != nextValue.ShowPrice.Substring(0, 1))
                        {
                            isNeedRequest = true;
                            break;
                        }
                    }
                    if(isNeedRequest)
                    {
                        break;
                    }
                    if (value != null)
                    {
                        // Only Diamond, Card, Plan and Fund entries (pay types 1 to 4) are
                        // returned; Reward (5) is left out.
                        if (value.PayType == (int)PayType.Diamond
                         || value.PayType == (int)PayType.Card
                         || value.PayType == (int)PayType.Plan
                              || value.PayType == (int)PayType.Fund)
                        {
                            paymentConfigDataList.Add(key, value);
                        }
                    }
                }
                // Returns XMLPaymentConfigDict and asks the manager for fresh product data, so the
                // shown prices may change later.
                if (isNeedRequest || paymentConfigDataList.Count == 0)
                {
                    Helper.shopHelper.RequestProductData();
                    return shopDataManager.XMLPaymentConfigDict;
                }
                else
                {
                    return paymentConfigDataList;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Each access to PaymentConfigDict reruns its getter, including the logging and any product
    /// data request, so this loop rebuilds it once per check and once per element.
    /// </summary>
    public List<PaymentConfigData> GetRechargeProductByType(ShopProductData.Shop_Recharge_Type type)
    {
        List<PaymentConfigData> list = AllocHelper.CreateList<PaymentConfigData>();
        if (PaymentConfigDict.Count > 0)
        {
            for (int i = 0; i < PaymentConfigDict.Count; ++i)
            {
                PaymentConfigData data = PaymentConfigDict.GetValue(i);
                if (data.PayType == (int)type)
                {
                    list.Add(data);
                }
            }
        }
        return list;
    }

    public bool RequestProductData()
    {
        if ( shopDataManager != null )
        {
            shopDataManager.RequestProductData();
            return true;
        }
        return false;
    }

	public void ChangeAndroidProductPrice(string strProducts)
	{
        if (shopDataManager != null)
        {
            shopDataManager.ChangeAndroidProductPrice(strProducts);
        }
	}

    /// <summary>
    /// These values must match the integers stored in PaymentConfigData.PayType.
    /// </summary>
    private enum PayType
    {        
        Diamond = 1,        
        Card = 2,        
        Plan = 3,        
        Fund = 4,        
        Reward = 5,
    }

    //------------------------------------------------
    public override void OnSystemLoad()
    {
        // Init runs with a null handler before the base load.
        Init(null);
        base.OnSystemLoad();
    }


    public override void OnSystemUnload()
    {
        base.OnSystemUnload();
    }

    /// <summary>
    /// After this, every accessor returns its empty or null default until Init runs again.
    /// </summary>
    public override void OnSystemDestroy()
    {
        base.OnSystemDestroy();

        if (shopDataManager != null)
        {
            shopDataManager.Destroy();
            shopDataManager = null;
        }
    }

}
