/*
 * Channel handler with the full order flow. Pay stores the config in data and asks the SDK to
 * create an order, and GetOrderIdStr reports the returned order id to the server with tag 4. When
 * the server answers with a type-1 message, OnChannelPayMentCallBack looks up the product by order
 * index and calls ChannelDoPay with the channel's signature and account values, logging each
 * stage.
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


public class UCChannelPay : AndroidPay
{
    public const string ChannelId = "android_uc";

    public UCChannelPay()
    {

    }

    public override GamePay.PayResult Pay(PaymentConfigData data)
    {
        this.data = data;
        LogHelper.LogWarning(" GamePay.PayResult Payandroid_uc" + API.Role.Inited);
        if (API.Role.Inited)
        {
            Helper.Sdk.Pay.ChannelCreateOrderNew(
                API.Role.ServerID.ToString(),
                API.Role.AccountID.ToString(),
                API.StringHelper.FloatParse(data.MoneyCost, 0),
                data.ProductID, GetOrderIdStr);
            // SUCCESS means only that the order request was issued; the CODE_3 below means the
            // role was not initialised.
            return GamePay.PayResult.SUCCESS;
        }
        return GamePay.PayResult.CODE_3;
    }

    protected override void OnChannelPayMentCallBack(VarStore args)
    {
        if (args == null)
            return;
        int index = 2;
        // Position 2 holds the type; index is advanced, but the fields below are read by fixed
        // positions.
        int type = args.GetInt(index++);

        LogHelper.LogWarning("AndroidPay::OnChannelPayMentCallBack type = ", type);
        if (type == 1)
        {
            string orderId = string.Empty;
            // For a type-1 reply, strings are read at 3, 4, 6 and 7: order id, order index used
            // for the config lookup, signature and account; position 5 is not read.
            orderId = args.GetString(3);
            string orderIndex = string.Empty;
            orderIndex = args.GetString(4);
            string chanelSing = string.Empty;
            chanelSing = args.GetString(6);
            string ucAccount = string.Empty;
            ucAccount = args.GetString(7);
            LogHelper.LogWarning("AndroidPay::OnChannelPayMentCallBack orderId = ", orderId, " orderIndex = ", orderIndex, " chanelSing = ", chanelSing,
                " ucAccount = ", ucAccount);
            if (API.Role.Inited)
            {
                var token = ResolveToken(GameNetData.ValidateString);
                var productid = string.Empty;
                float amount = 0;
                string des = string.Empty;
                // If no config matches the order index, only a warning is logged and no payment is
                // started.
                var pconfig = Helper.shopHelper.GetPaymentConfigData(orderIndex);
                if (pconfig != null)
                {
                    productid = pconfig.ProductID;
                    amount = API.StringHelper.FloatParse(pconfig.MoneyCost);
                    des = pconfig.Name;
                    API.StringHelper.ResolveMoreLanguage(Language.LanguageVersion, ref des);
                    // The signature and account go in the twelfth and thirteenth slots with the
                    // eleventh empty; the product id is sent as stored, without rewriting.
                    Helper.Sdk.Pay.ChannelDoPay(orderId, productid, 1, amount, des, des, API.Role.AccountUID, string.Empty,
                        Config.payCallBackURL, token,string.Empty, chanelSing, ucAccount, string.Empty, OnPayHandler);
                }
                else
                {
                    LogHelper.LogWarning("!!!!!!!!!!!!!!!!!!!! BargainSub PaymentConfigData is null");
                }
            }
            else
            {
                // Before the role is initialised, a type-1 reply is only logged.
                LogHelper.LogWarning("AndroidPay::OnChannelPayMentCallBack API.Role.Inited = ", API.Role.Inited);
            }
        }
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
        // Tag 4 differs from the 0 sent by most channels here.
        vs.AddInt(4);
        vs.AddString(data.Name);
        vs.AddString(Config.payCallBackURL);
        Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, vs);
    }
}
