/*
 * Runs the iOS App Store payment flow, driven by server messages. Pay sends the item ID to the
 * server, and the server answers through Pay_CanPayItem and Pay_PamentSerial. Both map game item
 * IDs to store product IDs through shopHelper. GetProductOrder asks the SDK for an order, and its
 * callback OnAppStoreOrder reports that order back to the server. PurchasedTransaction starts the
 * store purchase and stores orderId→pid in ProductOrder, which AppStoreDoPayHandle later uses to
 * report the purchase for tracking.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils;
using Civilization.Lanuch.SystemText;
using System.Collections.Generic;
using UnityEngine;
using Civilization.GameLogic.Define;
using API = Civilization.GameLogic.API;

public class AppStorePay : BasePay 
{
	/// <summary>
	/// Unlike AndroidPay, this checks only that a role object exists, not Inited. It saves the
	/// account, the unique ID and the last server IP on the device for store payments.
	/// </summary>
	public override bool Init()
	{
		if (API.Role != null)
		{
			string strAccount = API.Role.Account;
			string strUniqueId = API.Role.UniqueId;
			string LastLoginSeverIP = Helper.Sdk.Aided.GetDataFromDevice("ServerIP", string.Empty);
			Helper.Sdk.Pay.iOSSaveUserInfoForPayInAppStore(strAccount, strUniqueId, LastLoginSeverIP,Config.gameId);
			return true;
		}
		return false;
	}

	public override GamePay.PayResult Pay(PaymentConfigData data)
	{
		LogHelper.Log("AppStorePay  Pay  data" + data.ID +
		              "--------------" + data.ProductID);
		VarStore envArg = VarStore.CreateVarStore();
		// Sends type 7 with only the item ID. The order report in OnAppStoreOrder uses type 1 with
		// more fields.
		envArg.AddInt(7);
		envArg.AddString(data.ID);
		Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, envArg);
		return GamePay.PayResult.SUCCESS;
	}

    public override void Pay_PamentSerial(VarStore var,int index)
    {
        // Reads the order ID and then the item ID from consecutive slots starting at index. The
        // item ID must map to a store product ID; if the mapping is empty, an error text is shown
        // and nothing is bought.
        string orderId = var.GetString(index++);
        string sId = var.GetString(index++);	// 购买物品的 ID
		
        string aId = Helper.shopHelper.GetAppProduceId(sId);
        LogHelper.Log("TTTT收到服务器发送订单@@@@orderId：" + orderId + "sId" + sId + "sPid" + aId );
        if (!string.IsNullOrEmpty(aId))
            PurchasedTransaction(aId, orderId);
        else
            API.CommonUI.ShowSystemText(API.Text.GetSysString("sys_pay_buy_card_error"), SystemType.Text, false);
    }

    public override void Pay_CanPayItem(VarStore var,int index)
    {
        string iID = var.GetString(index++);
        int flag = var.GetInt(index++);
        // Flag 1 means the item may be bought; any other value only logs a warning.
        if (flag == 1)
        {
            string sID = Helper.shopHelper.GetAppProduceId(iID);
            if (!string.IsNullOrEmpty(sID))
                GetProductOrder(sID);
            else API.CommonUI.ShowSystemText(API.Text.GetSysString("sys_pay_buy_card_error"), SystemType.Text, false);
        }else LogHelper.LogWarning("Cant buy ShopItem");
    }

	//新的接口 需要拿到api产品Id ， 苹果计费ID
    public bool GetProductOrder(string pid)
    {
        // Orders are created only on real iPhone builds. In the editor or on other platforms no
        // order is made, but the method still returns true.
        if (LaunchInfo.bIPhone && !LaunchInfo.bEditor)
        {
            int channelID = API.Role.ServerID;
            int accountID = API.Role.AccountID;
            Helper.Sdk.Pay.iOSCreateOrder(accountID.ToString(), Config.strDeviceCid, channelID.ToString(), pid, OnAppStoreOrder);
        }
        return true;
    }

	//新的接口 
	public static void OnAppStoreOrder(string pid,string orderId,string errorStr)
	{
		LogHelper.LogWarning("@@@@接收苹果订单保存@@@@orderId：" + orderId + "pid" + pid);
		// Both pid and orderId must be non-empty for the order to be reported. Otherwise, the
		// system text shown is looked up by a key built from "ErrorCode" and errorStr.
		if(!string.IsNullOrEmpty(pid) && !string.IsNullOrEmpty(orderId))
		{
			//iap ID 小行星配置的iapId
			PaymentConfigData data = Helper.shopHelper.GetProduceIndexByAppProduceId(pid);
			if(null != data)
			{
				//游戏逻辑ID 如 20up98,崩溃了从小行星拿的硬编码
				VarStore envArg = VarStore.CreateVarStore();
				// Uses the same field layout as AbroadPay.GetOrderIdStr, so the server reads both
				// order reports the same way.
				envArg.AddInt(1);
				envArg.AddString(data.ID);
				envArg.AddString(orderId);
				envArg.AddInt(0);
				envArg.AddString(data.Name);
				envArg.AddString(Config.payCallBackURL);
				Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, envArg);
			}
			else 
			{
				LogHelper.LogWarning("@@@@接收苹果订单保存@@@@orderId：PaymentConfigData is null.");
			}
		}else {
			string code = API.StringHelper.StringBuilder("ErrorCode", errorStr);
			API.CommonUI.ShowSystemText(API.Text.GetSysString(code), SystemType.Text, false);
			LogHelper.LogWarning("@@@@保存订单号失败@@@@");
		}
	}

	//预留iOS充值回调Id,回传小行星，判断是否充值成功
	private Dictionary<string, string> ProductOrder = new Dictionary<string, string>();
	/// <summary>
	/// Records orderId→pid in the ProductOrder map declared just above, so the SDK's pay callback
	/// can find which product an order was for. Nothing runs in the editor, but the method always
	/// returns true.
	/// </summary>
	public bool PurchasedTransaction(string pid,string orderId)
	{
		if(!LaunchInfo.bEditor)
		{
			int channelID = API.Role.ServerID;
			int accountID = API.Role.AccountID;
			
			LitJson.JsonData info = new LitJson.JsonData();
			info["CID"] = Config.strDeviceCid;
			info["IDFA"] = Config.strDeviceIDFA;
			info["roleUid"] = API.Role.UniqueId;
			info["useAid"] = "true";
			// If an order ID is already present, it keeps its first pid; the purchase is still
			// started.
			if(!ProductOrder.ContainsKey(orderId))
			{
				ProductOrder.Add(orderId, pid);
			}
			Helper.Sdk.Pay.iOSDoPay(pid, channelID.ToString(), orderId, accountID.ToString(), info.ToJson(),AppStoreDoPayHandle);
		}
		return true;
	}

	//Anysdk内部充值回调，不是小行星的回调
	private void AppStoreDoPayHandle(string status,string snailorderid,string errmsg)
	{
		LogHelper.LogWarning("App充值回调snailorderid：" + snailorderid);
		
		// Only callbacks whose SDK order ID matches an orderId stored by PurchasedTransaction are
		// tracked.
		if(ProductOrder.ContainsKey(snailorderid))
		{
			string pid = ProductOrder[snailorderid];
			if(!string.IsNullOrEmpty(pid))
			{
				PaymentConfigData data = Helper.shopHelper.GetProduceIndexByAppProduceId(pid);
				if(null != data)
				{
					
					// Localizes through ref, so the shared config entry keeps the localized name
					// afterwards.
					API.StringHelper.ResolveMoreLanguage(Civilization.Launch.Language.Language.LanguageVersion, ref data.Name);
					// MoneyCost is parsed as an integer here, with a fallback of 0, while the
					// Android paths parse it as a float.
					Helper.Sdk.TrackChannel.ChannelTrackPurchase(data.ID, data.Name, data.ID, 1, "appstore", "￥", API.StringHelper.IntParse(data.MoneyCost,0), true);
				}
			}
		}
	}

	public static void OnAppStoreTransactionFail(string orderId)
	{
		LogHelper.LogWarning("@@@@苹果购买失败，订单号：" + orderId);
	}
}
