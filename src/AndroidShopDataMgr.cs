/*
 * Manages shop data on Android. After the base class loads pay rules, it makes the XML payment
 * config the active config and asks the platform for store prices. Prices come back by one of two
 * routes, depending on the channel. One route is a product list handled by
 * ChangePaymentConfigList. The other is a semicolon-separated string of JSON records handled by
 * ChangeAndroidProductPrice, which passes each productId and price to SetProductPaymentPrice.
 */
using Civilization.Core.Helpers;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils;
using Civilization.Lanuch.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using API = Civilization.GameLogic.API;

public class AndroidShopDataMgr : ShopDataManager
{
	public AndroidShopDataMgr():base()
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

	//请求iap items
	protected override void LoadShopPayRule()
	{
		// With no pay rules, nothing is loaded, not even through the base loader.
		if (mPayRuleList.Count < 1)
			return;
		
		base.LoadShopPayRule();

		if (!LaunchInfo.bIPhone)
		{
			// Builds that are not iPhone use the XML config as the active payment config. Only
			// Android builds then go on to request prices.
			paymentConfigDict = xmlPaymentConfigDict;
			if(LaunchInfo.bAndroid)
			{
				RequestProductData();
			}
			return;
		}
	}
	
	public override void RequestProductData() {
		if(!LaunchInfo.bAndroid) {
			return;
		}
		LogHelper.Log("Request Android ProductData()");
		RequestAndroidAppData(xmlPaymentConfigDict);
	}
	
	/// <summary>
	/// Builds two parallel semicolon lists in dictionary order. Example: entries with IDs "20up98",
	/// "AutoAssist" and any other ID, and ProductIDs p1, p2, p3, give param1 "p1;p2;p3" and param2
	/// "1;2;0". Null entries are skipped in both lists, so the positions stay aligned.
	/// </summary>
	public void RequestAndroidAppData(DictionaryEx<string,PaymentConfigData> requestPaymentConfigDict)
	{
		if(null == requestPaymentConfigDict) {
			return;
		}

		List<PaymentConfigData> valuesList = AllocHelper.CreateList<PaymentConfigData>(0);
		foreach (PaymentConfigData v in requestPaymentConfigDict.Values)
		{
			valuesList.Add(v);
		}

		System.Text.StringBuilder param1 = new System.Text.StringBuilder();
		System.Text.StringBuilder param2 = new System.Text.StringBuilder();
		for(int i = 0; i < valuesList.Count; i++) {
			if(valuesList[i] == null)
				continue;
			
			param1.Append(valuesList[i].ProductID);
			param1.Append(';');
			
			if(valuesList[i].ID.Equals("20up98") || valuesList[i].ID.Equals("30up98")) {
				param2.Append("1");
			} else if(valuesList[i].ID.Equals("AutoAssist")) {
				param2.Append("2");
			} else {
				param2.Append("0");
			}
			param2.Append(';');
		}
		// Removes the trailing ';'. The dictionary needs at least one non-null entry, because
		// StringBuilder.Remove(-1, 1) on an empty builder throws ArgumentOutOfRangeException.
		param1.Remove(param1.Length-1,1);
		param2.Remove(param2.Length-1,1);

		string aa1 = param1.ToString();
		string bb1 = param2.ToString();
		LogHelper.Log("TTT RequestAndroidAppData:  " + API.StringHelper.StringBuilder(aa1, bb1));
		
		// Only the android_galvorio channel gets prices back through ChangePaymentConfigList. Every
		// other channel asks the Java side for SKU details, and the prices return later through
		// ChangeAndroidProductPrice.
		if(Config.strChannelUniqueName.Equals("android_galvorio"))
		{
			//小行星的SDK
			Helper.Sdk.Pay.GetAndroidProductPrice(aa1, bb1, ChangePaymentConfigList);
		}
		else
		{
			// This route sends only the product ID list. The flag list bb1 goes only to the other
			// route.
			SnailSDKUtil.CallStaticRegister("getSkuDetails", "com.renveno.sdk.CPlatformSupport", aa1);
		}
	}

	/// <summary>
	/// For each returned product, every config entry with the same ProductID gets its ShowPrice
	/// set. Products with no matching entry change nothing, and a null list is ignored.
	/// </summary>
	private void ChangePaymentConfigList(List<IAPProductInfo> productInfos)
	{
		if(null != productInfos)
		{
			foreach (IAPProductInfo item in productInfos)
			{
				foreach (PaymentConfigData data in paymentConfigDict.Values)
				{
					if(data.ProductID == item.PId)
					{
						data.ShowPrice = item.Price;
						LogHelper.Log("TTT SetProductPaymentPrice  Name: "+ data.Name + "ProductID: " + data.ProductID + " price = " + data.ShowPrice);
					}
				}
			}
		}
	}
	
	public override void ChangeAndroidProductPrice(string strProducts)
	{
		if(string.IsNullOrEmpty(strProducts))
			return;
		
		//解析json数据
        LogHelper.Log("ChangeAndroidProductPrice(strProducts: " + strProducts); 
		// Example: "{...};{...}" splits into two JSON records, which are parsed and applied one at
		// a time.
		string[] productsInfo = strProducts.Split(new char[]{';'});
		if(null != productsInfo)
		{
			Dictionary<string, string> aDic = new Dictionary<string, string>();
			for (int i = 0; i < productsInfo.Length; i++) 
			{
                LogHelper.Log("ChangeAndroidProductPrice productsInfo[" + i.ToString() + "]: " + productsInfo[i]);
				aDic = ParseGooglePerShopItem(productsInfo[i]);
				if(aDic.ContainsKey("productId") && aDic.ContainsKey("price"))
				{
					SetProductPaymentPrice(aDic["productId"], aDic["price"]);
				}
			}
		}
	}
	
	/// <summary>
	/// Copies eight fields of one product JSON record into a string map. Every field is read with
	/// the indexer, so each record is expected to contain all eight keys.
	/// </summary>
	private Dictionary<string,string> ParseGooglePerShopItem(string value)
	{
		Dictionary<string, string> param = new Dictionary<string, string>();
        LitJson.JsonData jd = LitJson.JsonMapper.ToObject(value);
		param.Add("skuDetailsToken", jd["skuDetailsToken"].ToString());
		param.Add("productId", jd["productId"].ToString());
		param.Add("type", jd["type"].ToString());
		param.Add("price", jd["price"].ToString());
		param.Add("price_amount_micros", jd["price_amount_micros"].ToString());
		param.Add("price_currency_code", jd["price_currency_code"].ToString());
		param.Add("title", jd["title"].ToString());
		param.Add("description", jd["description"].ToString());
		return param;
	}
}
