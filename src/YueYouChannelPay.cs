/*
 * Android channel payment with the same two steps as XiaoQiChannelPay but its own wire values.
 * GetOrderIdStr sends the order to the game server tagged with the constant 0, without localising
 * the name first. OnChannelPayMentCallBack, on reply type 1, finds the payment config by order
 * index. It then calls the SDK pay function with the channel order id and signature from the
 * reply, plus a JSON extra field holding the server id.
 */
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using API = Civilization.GameLogic.API;
using Civilization.GameLogic.Net;
using Civilization.Lanuch.SystemText;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Launch.Language;
using Civilization.Launch.Utils;
using LitJson;
using UnityEngine;
using Civilization.GameLogic.Define;

public class YueYouChannelPay : AndroidPay
{
    public const string ChannelId = "android_yueyou";

    public YueYouChannelPay()
    {
    }

    protected override void GetOrderIdStr(string orderId, string param2, string param3)
    {
        if (string.IsNullOrEmpty(orderId))
        {
            var str = API.StringHelper.StringBuilder(new object[]{"ErrorCode", param3});
            API.CommonUI.ShowSystemText(API.Text.GetSysString(str), SystemType.Text, false);
        }
        else if (LaunchInfo.bAndroid)
        {
            // Requires both the Android flag and an Android runtime; elsewhere a valid order id is
            // dropped without a message.
            if (Application.platform == RuntimePlatform.Android)
            {
                var store = VarStore.CreateVarStore();
                store.AddInt(1);
                store.AddString(data.ID);
                store.AddString(orderId);
                // Layout: 1, config ID, order id, constant 0, name as stored (not localised here,
                // unlike XiaoQiChannelPay), callback URL.
                store.AddInt(0);
                store.AddString(data.Name);
                store.AddString(Config.payCallBackURL);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, store);
            }
        }
    }

    protected override void OnChannelPayMentCallBack(VarStore args)
    {
        // Only type 1 replies are handled; a null store or any other type returns without effect.
        if (args == null)
        {
            return;
        }

        var num = 2;
        var num2 = args.GetInt(num++);
        LogHelper.LogWarning(new object[]{"AndroidPay::OnChannelPayMentCallBack type = ", num2});
        if (num2 == 1)
        {
            var orderId = string.Empty;
            // Fixed positions: 3 is the order id, 4 the order index, 6 the channel order id and 7
            // the channel signature. Position 5 is not read.
            orderId = args.GetString(3);
            var orderIndex = string.Empty;
            orderIndex = args.GetString(4);
            var chanelOrderId = string.Empty;
            chanelOrderId = args.GetString(6);
            var chanelSing = string.Empty;
            chanelSing = args.GetString(7);
            LogHelper.LogWarning(new object[]{"AndroidPay::OnChannelPayMentCallBack orderId = ", orderId, " orderIndex = ", orderIndex, " chanelOrderId = ", chanelOrderId, " chanelSing = ", chanelSing});
            if (API.Role.Inited)
            {
                var token = AndroidPay.ResolveToken(GameNetData.ValidateString);
                var str3 = string.Empty;
                var cost = 0f;
                var str5 = string.Empty;
                // An order index with no config logs a warning, and the SDK is never called.
                var paymentConfigData = Helper.shopHelper.GetPaymentConfigData(orderIndex);
                if (paymentConfigData != null)
                {
                    str3 = paymentConfigData.ProductID;
                    // An unparsable MoneyCost becomes 0 through the fallback.
                    cost = API.StringHelper.FloatParse(paymentConfigData.MoneyCost, 0f);
                    str5 = paymentConfigData.Name;
                    API.StringHelper.ResolveMoreLanguage(Language.LanguageVersion, ref str5);
                    // The extra info is a one-key JSON object: for server 12 it is
                    // {"server_id":"12"}.
                    var dicValue = new Dictionary<string, string>();
                    dicValue["server_id"] = API.Role.ServerID.ToString();
                    var extInfo = JsonMapper.ToJson(dicValue);
                    // Same leading arguments as XiaoQiChannelPay: quantity 1 and the localised
                    // name twice. The channel order id and signature follow, and extInfo takes the
                    // string slot left empty there.
                    Helper.Sdk.Pay.ChannelDoPay(orderId, str3, 1, cost, str5, str5, API.Role.AccountUID, string.Empty, Config.payCallBackURL, token, chanelOrderId, chanelSing, string.Empty, extInfo, new PaySevice.OnPayHandler(OnPayHandler));
                }
                else
                {
                    LogHelper.LogWarning(new object[]{"!!!!!!!!!!!!!!!!!!!! BargainSub PaymentConfigData is null"});
                }
            }
            else
            {
                LogHelper.LogWarning(new object[]{"AndroidPay::OnChannelPayMentCallBack API.Role.Inited = ", API.Role.Inited});
            }
        }
    }
}
