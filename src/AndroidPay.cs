/*
 * Base class for Android channel payments. Pay records the product and asks the channel SDK to
 * create an order, passing the subclass's GetOrderIdStr as the callback. When the server later
 * sends a pay serial, Pay_PamentSerial forwards the VarStore to OnChannelPayMentCallBack. That
 * method reads the order and signature fields, looks up the product by its index string, localizes
 * the name and calls ChannelDoPay. Init, Pay and the payment callback all depend on
 * API.Role.Inited.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using API = Civilization.GameLogic.API;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Launch.Language;
using Civilization.Launch.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AndroidPay : BasePay 
{
	/// <summary>
	/// Pay sets this field and the subclasses' order callbacks read it. It holds only the most
	/// recent product requested, so a later Pay call replaces it.
	/// </summary>
	protected PaymentConfigData data;

	public override bool Init()
	{
		return API.Role.Inited;
	}

	public override GamePay.PayResult Pay( PaymentConfigData data )
	{
		this.data = data;
		LogHelper.LogWarning(" GamePay.PayResult Pay" +API.Role.Inited );
		if(API.Role.Inited)
		{
			Helper.Sdk.Pay.ChannelCreateOrder(API.Role.ServerID.ToString(), API.Role.AccountID.ToString(),data.ProductID, GetOrderIdStr);
			return GamePay.PayResult.SUCCESS;
		}
		else
		{
			return GamePay.PayResult.CODE_3;
		}
	}

	protected abstract void GetOrderIdStr(string orderId, string param2, string param3);

    public override void Pay_PamentSerial(VarStore var,int index)
    {
		OnChannelPayMentCallBack(var);
    }

	protected virtual void OnChannelPayMentCallBack(VarStore args)
	{
		if(args == null)
			return;

		// The type is read from slot 2. The other fields are read from fixed slots 3, 4, 6 and 7,
		// so slot 5 is never read.
		int index = 2;
		int type = args.GetInt(index++);

		LogHelper.LogWarning("AndroidPay::OnChannelPayMentCallBack type = " + type);
		// Only type 1 is handled; any other type is logged and then ignored.
		if(type == 1)
		{
			string orderId = string.Empty;
			orderId = args.GetString(3);	// 小米定制的游戏方订单号
			string orderIndex = string.Empty;
			orderIndex = args.GetString(4);	// 购买物品（充值）的 ID，需客户端解码
			string chanelOrderId = string.Empty;
			chanelOrderId = args.GetString(6);	// 小米定制的用户支付订单号
			string chanelSing = string.Empty;
			chanelSing = args.GetString(7);	// 渠道方的订单签名
			
			LogHelper.LogWarning("AndroidPay::OnChannelPayMentCallBack orderId = " + orderId + " orderIndex = " + orderIndex
			                     + " chanelOrderId = " + chanelOrderId + " chanelSing = " + chanelSing);
			if(API.Role.Inited) 
			{
				// param3 is the part of the validate string after its marker. It is empty when the
				// marker is absent.
				string param3 = ResolveToken(Civilization.GameLogic.Net.GameNetData.ValidateString);
					string productId = string.Empty;
					float price = 0f;
					string productName = string.Empty;
					PaymentConfigData paymentData = Helper.shopHelper.GetPaymentConfigData(orderIndex);
					if(paymentData != null) 
					{
						productId = paymentData.ProductID;
						price = API.StringHelper.FloatParse(paymentData.MoneyCost, 0);
						productName = paymentData.Name;
						
						API.StringHelper.ResolveMoreLanguage(Language.LanguageVersion, ref productName);
						
                        Helper.Sdk.Pay.ChannelDoPay(orderId, productId, 1, price, productName, productName, API.Role.AccountUID, string.Empty, Config.payCallBackURL, param3,
                            chanelOrderId, chanelSing, string.Empty, string.Empty , OnPayHandler);

					}
					else 
					{
						LogHelper.LogWarning("!!!!!!!!!!!!!!!!!!!! BargainSub PaymentConfigData is null");
					}
			}else {
				LogHelper.LogWarning("AndroidPay::OnChannelPayMentCallBack API.Role.Inited = " + API.Role.Inited);
			}
		}
	}

	/// <summary>
	/// Returns everything after the first "$tjxm$" marker, or an empty string when there is no
	/// marker. For example, "abc$tjxm$XYZ" gives index 3; removing 3+6=9 characters leaves "XYZ". A
	/// null value throws at IndexOf.
	/// </summary>
	public static string ResolveToken(string value)
	{
		int index = value.IndexOf("$tjxm$");
		string strValue = string.Empty;
		if (index > -1)
		{
			strValue = value.Remove(0, index + "$tjxm$".Length);
		}
		return strValue;
	}
	 
	public void OnPayHandler(string status,string snailorderid,string errmsg) {
    }

}
