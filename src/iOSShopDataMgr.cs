/*
 * Fetches iOS store prices for the payment configs read from XML and retries for entries still
 * missing. After the base rule load, RequestProductData removes each config's ID from the active
 * table and sends all product ids to the SDK as one semicolon-joined string.
 * ChangePaymentConfigList applies the returned prices through SetProductPaymentPrice. It then
 * collects XML configs whose ID is still absent from the active table and requests those again.
 * RequestDataFromiOSCount and lastRequestAppDataTimer bound these retries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Civilization.Core;
using Civilization.Core.Helpers;
using Civilization.Lanuch.Utils;
using Civilization.Launch.Helpers;
using UnityEngine;
using API = Civilization.GameLogic.API;

public class iOSShopDataMgr : ShopDataManager
{
    public iOSShopDataMgr()
    {
    }

    public override void Init()
    {
        base.Init();
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    protected override void LoadShopPayRule()
    {
        // With no pay rules nothing is loaded or requested.
        if (mPayRuleList.Count < 1)
        {
            return;
        }
        base.LoadShopPayRule();
        RequestProductData();
    }

    public override void RequestProductData()
    {
        // Does nothing until the XML table exists.
        if (xmlPaymentConfigDict == null)
        {
            return;
        }
        RequestProductData(xmlPaymentConfigDict);
    }

    public void RequestProductData(DictionaryEx<string, PaymentConfigData> requestPaymentConfigDict)
    {
        if (requestPaymentConfigDict == null)
        {
            return;
        }
        // Requests are throttled to one every 5 seconds of real time. A request that arrives too
        // soon is dropped and not queued; a retry from the product callback for missing prices is
        // let through.
        if (Time.realtimeSinceStartup - lastRequestAppDataTimer < 5f)
        {
            return;
        }
        // The timestamp is stored before the request goes out, so the throttle above measures from
        // the start of the last request.
        lastRequestAppDataTimer = Time.realtimeSinceStartup;
        var str = "TTT RequestProductData: ";
        var list = AllocHelper.CreateList<PaymentConfigData>(0);
        foreach (var data in requestPaymentConfigDict.Values)
        {
            list.Add(data);
            str = API.StringHelper.StringBuilder(new object[]{
                str, 
                " ID: ", 
                data.ID, 
                " - ProductID: ", 
                data.ProductID, 
                " | "
            });
            // Each requested ID is taken out of the active table, so the check in
            // ChangePaymentConfigList treats it as missing until something puts it back. A null
            // active table skips the removal.
            if (paymentConfigDict != null && paymentConfigDict.ContainsKey(data.ID))
            {
                paymentConfigDict.Remove(data.ID);
                str = API.StringHelper.StringBuilder(new object[]{
                    "( paymentConfigDict.Remove: ", 
                    data.ID, 
                    ") | "
                });
            }
        }
        // Null entries are skipped and the trailing separator is removed, so ids A and B give
        // "A;B".
        var builder = new StringBuilder();
        for (var i = 0; i < list.Count; i++)
        {
            if (list[i] == null)
            {
                continue;
            }
            builder.Append(list[i].ProductID);
            builder.Append(';');
        }
        if (builder.Length > 0)
        {
            builder.Remove(builder.Length - 1, 1);
        }
        LogHelper.Log(new object[]{str});
        // ChangePaymentConfigList receives the product info list as the callback.
        Helper.Sdk.Pay.iOSGetProductsList(builder.ToString(), new PaySevice.OnProductListHandler(ChangePaymentConfigList));
    }

    private void ChangePaymentConfigList(List<IAPProductInfo> productInfos)
    {
        // Marks the shop list as fetched even when productInfos is null.
        Is_GetShopList = true;
        if (productInfos != null)
        {
            foreach (var info in productInfos)
            {
                SetProductPaymentPrice(info.PId, info.Price);
            }
        }
        var dictionary = new DictionaryEx<string, PaymentConfigData>();
        // Collects the XML configs whose ID is absent from the active table; these still have no
        // price.
        foreach (var pair in xmlPaymentConfigDict)
        {
            if ((pair.Value != null) && !paymentConfigDict.ContainsKey(pair.Value.ID))
            {
                dictionary.Add(pair.Key, pair.Value);
            }
        }
        // The counter rises on every callback. Starting from 0, callbacks 1 to 9 each request
        // again, and the tenth stops the chain even if prices are still missing.
        var requestDataFromiOSCount = RequestDataFromiOSCount;
        RequestDataFromiOSCount = requestDataFromiOSCount + 1;
        if (RequestDataFromiOSCount < 10)
        {
            if (dictionary.Count > 0)
            {
                // Backdating the timer by 5 s lets the retry pass the throttle at once. With
                // nothing missing the timer is left alone, so the empty request below is throttled
                // if the callback came within 5 s of the last request.
                lastRequestAppDataTimer = Time.realtimeSinceStartup - 5f;
            }
            RequestProductData(dictionary);
        }
    }
}
