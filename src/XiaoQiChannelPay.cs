/*
 * Android channel payment in two steps. GetOrderIdStr forwards an order id to the game server as a
 * custom pay message tagged with the constant 8 and the localised product name.
 * OnChannelPayMentCallBack handles the server's reply of type 1. It looks up the payment config by
 * the order index, then passes order, price, name, token and the reply's signature and account
 * strings to the SDK pay call, with OnPayHandler as the result callback.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using API = Civilization.GameLogic.API;
using Civilization.GameLogic.Net;
using Civilization.Lanuch.SystemText;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Launch.Language;
using Civilization.Launch.Utils;
using UnityEngine;
using Civilization.GameLogic.Define;

public class XiaoQiChannelPay : AndroidPay
{
    public const string ChannelId = "android_x7";

    public XiaoQiChannelPay()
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
            // Sends only when the Android flag is set and the app runs on an Android device;
            // otherwise a valid order id does nothing.
            if (Application.platform == RuntimePlatform.Android)
            {
                var store = VarStore.CreateVarStore();
                store.AddInt(1);
                store.AddString(data.ID);
                store.AddString(orderId);
                // Layout: 1, config ID, order id, constant 8, localised name, callback URL.
                store.AddInt(8);
                // Localises data.Name in place, so the shared config object keeps the localised
                // name afterwards.
                API.StringHelper.ResolveMoreLanguage(Language.LanguageVersion, ref data.Name);
                store.AddString(data.Name);
                store.AddString(Config.payCallBackURL);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, store);
            }
        }
    }

    protected override void OnChannelPayMentCallBack(VarStore args)
    {
        // Null input is ignored, and so is any type other than 1 below.
        if (args == null)
        {
            return;
        }

        // The type sits at position 2, as in GamePay. The later fields are read at the fixed
        // positions 3, 4, 6 and 7 rather than through num.
        var num = 2;
        var num2 = args.GetInt(num++);
        LogHelper.LogWarning(new object[]{"AndroidPay::OnChannelPayMentCallBack type = ", num2});
        if (num2 == 1)
        {
            var orderId = string.Empty;
            orderId = args.GetString(3);
            var orderIndex = string.Empty;
            orderIndex = args.GetString(4);
            var msgSign = string.Empty;
            msgSign = args.GetString(6);
            var account = string.Empty;
            account = args.GetString(7);
            LogHelper.LogWarning(new object[]{"AndroidPay::OnChannelPayMentCallBack orderId = ", orderId, " orderIndex = ", orderIndex, " msgSign = ", msgSign, " account = ", account});
            // Without an initialised role only a warning is logged and the SDK is not called.
            if (API.Role.Inited)
            {
                // The token is derived from the network validate string on each call.
                var token = AndroidPay.ResolveToken(GameNetData.ValidateString);
                var str3 = string.Empty;
                var cost = 0f;
                var str5 = string.Empty;
                // The order index from position 4 is the key into the shop's payment configs. An
                // unknown index logs a warning and the purchase stops there.
                var paymentConfigData = Helper.shopHelper.GetPaymentConfigData(orderIndex);
                if (paymentConfigData != null)
                {
                    str3 = paymentConfigData.ProductID;
                    // MoneyCost is parsed as a float with 0 as the fallback, so an unparsable cost
                    // is sent as 0.
                    cost = API.StringHelper.FloatParse(paymentConfigData.MoneyCost, 0f);
                    str5 = paymentConfigData.Name;
                    API.StringHelper.ResolveMoreLanguage(Language.LanguageVersion, ref str5);
                    // Passes quantity 1 and the localised name twice. The signature and account
                    // from positions 6 and 7 fill the channel-specific slots.
                    Helper.Sdk.Pay.ChannelDoPay(orderId, str3, 1, cost, str5, str5, API.Role.AccountUID, string.Empty, Config.payCallBackURL, token, msgSign, account, string.Empty, string.Empty, new PaySevice.OnPayHandler(OnPayHandler));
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
