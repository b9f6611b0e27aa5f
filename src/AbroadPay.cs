/*
 * Runs the overseas payment flow. Pay stores the chosen product, looks up its name for the current
 * language, and asks the SDK to create an overseas official order. The SDK then calls
 * GetOrderIdStr with the new order ID, and on Android that method reports the order to the game
 * server as a custom pay message. The callback reads the data field that Pay sets, so Pay must run
 * before the order callback arrives.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Launch.Language;
using Civilization.Launch.Utils;
using UnityEngine;
using Civilization.GameLogic.Define;
using API = Civilization.GameLogic.API;

public class AbroadPay : AndroidPay
{
	public AbroadPay ()
	{
	}
	
	public override GamePay.PayResult Pay(PaymentConfigData data)
	{
		this.data = data;
		LogHelper.LogWarning(" GamePay.PayResult Pay Inited = " + API.Role.Inited + " data = " + data.ToString());
		if(API.Role.Inited)
		{
			string payName = data.Name;

			//取多语言版本名
			API.StringHelper.ResolveMoreLanguage(Language.LanguageVersion, ref payName);

			Helper.Sdk.Pay.ChannelCreateOrderOverseaOffical(API.Role.ServerID.ToString(), API.Role.AccountID.ToString(),API.Role.AccountUID, data.ProductID, API.StringHelper.FloatParse(data.MoneyCost,0),payName ,data.ProductID, GetOrderIdStr);
			
			// SUCCESS here only means the order request was sent. The actual order ID comes later
			// through GetOrderIdStr.
			return GamePay.PayResult.SUCCESS;
		}
		else
		{
			return GamePay.PayResult.CODE_3;
		}
	}
	
	protected override void GetOrderIdStr (string orderId, string param2, string param3)
	{
		LogHelper.LogWarning("AbroadPay::GetOrderIdStr orderId = " + orderId + " param2 = " + param2);
		if(string.IsNullOrEmpty(orderId))
			return;
		
		if(!LaunchInfo.bAndroid)
			return;
		
		if(Application.platform == RuntimePlatform.Android)
		{
			// The field order is 1, item ID, order ID, 0, name, callback URL.
			// AppStorePay.OnAppStoreOrder uses the same order for the same message, so the server
			// reads both the same way.
			VarStore envArg = VarStore.CreateVarStore();
			envArg.AddInt(1);
			envArg.AddString(data.ID);
			envArg.AddString(orderId);
			envArg.AddInt(0);
			envArg.AddString(data.Name);
			envArg.AddString(Config.payCallBackURL);
			Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, envArg);
		}
	}
}
