/*
 * Channel handler with no Pay override that customises both callbacks. GetOrderIdStr reports the
 * order with tag 9, a localized name and the SDK's second callback value. When the server answers
 * with a type-1 message, OnChannelPayMentCallBack looks up the product by order index and calls
 * ChannelDoPay, logging each stage.
 */
using UnityEngine;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Launch;
using Civilization.Launch.Language;
using Civilization.Launch.Utils;
using Civilization.Launch.Helpers;
using API = Civilization.GameLogic.API;
using Civilization.GameLogic.Net;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.Define;


public class SharkChannelPay : AndroidPay
{
    public const string ChannelId = "android_shark";

    public SharkChannelPay()
    {

    }

    protected override void GetOrderIdStr(string orderId, string param2, string param3)
    {
        if (string.IsNullOrEmpty(orderId))
        {
            string errorInfo = API.StringHelper.StringBuilder("ErrorCode", param3);
            API.CommonUI.ShowSystemText(API.Text.GetSysString(errorInfo), SystemType.Text);
            return;
        }
        if (!LaunchInfo.bAndroid)
            return;
        if (Application.platform != RuntimePlatform.Android)
            return;
        VarStore vs = VarStore.CreateVarStore();
        vs.AddInt(1);
        vs.AddString(data.ID);
        vs.AddString(orderId);
        vs.AddInt(9);

        //此渠道需要回调数据到SDK
        API.StringHelper.ResolveMoreLanguage(Language.LanguageVersion, ref data.Name);
        // Because data.Name was passed by ref above, the stored config's Name itself is replaced
        // by the localized text before it is sent, and it stays replaced afterwards.
        vs.AddString(data.Name);
        vs.AddString(Config.payCallBackURL);
        // param2 from the SDK callback is appended after the URL; the other channels here do not
        // send it.
        vs.AddString(param2);

        Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, vs);
    }

    protected override void OnChannelPayMentCallBack(VarStore args)
    {
        if (args == null)
            return;
        int index = 2;
        int type = args.GetInt(index++);

        LogHelper.LogWarning("AndroidPay::OnChannelPayMentCallBack type = ", type);
        if (type == 1)
        {
            string orderId = string.Empty;
            // The strings are read at fixed positions 3, 4 and 6, skipping 5; position 2 held the
            // type.
            orderId = args.GetString(3);
            string orderIndex = string.Empty;
            orderIndex = args.GetString(4);
            string msgSign = string.Empty;
            msgSign = args.GetString(6);
            LogHelper.LogWarning("AndroidPay::OnChannelPayMentCallBack orderId = ", orderId, " orderIndex = ", orderIndex, " msgSign = ", msgSign);
            if (API.Role.Inited)
            {
                var token = ResolveToken(GameNetData.ValidateString);
                var productid = string.Empty;
                float amount = 0;
                string des = string.Empty;
                var pconfig = Helper.shopHelper.GetPaymentConfigData(orderIndex);
                if (pconfig != null)
                {
                    productid = pconfig.ProductID;
                    amount = API.StringHelper.FloatParse(pconfig.MoneyCost);
                    des = pconfig.Name;
                    API.StringHelper.ResolveMoreLanguage(Language.LanguageVersion, ref des);
                    // Here msgSign goes in the twelfth slot and the eleventh is left empty, and
                    // the product id is passed as stored, without the rewriting another channel
                    // applies.
                    Helper.Sdk.Pay.ChannelDoPay(orderId, productid, 1, amount, des, des, API.Role.AccountUID, string.Empty,
                        Config.payCallBackURL, token,string.Empty, msgSign, string.Empty, string.Empty, OnPayHandler);
                }
                else
                {
                    LogHelper.LogWarning("!!!!!!!!!!!!!!!!!!!! BargainSub PaymentConfigData is null");
                }
            }
            else
            {
                // A type-1 reply that arrives before the role is initialised is only logged; no
                // payment is started.
                LogHelper.LogWarning("AndroidPay::OnChannelPayMentCallBack API.Role.Inited = ", API.Role.Inited);
            }
        }
    }
}
