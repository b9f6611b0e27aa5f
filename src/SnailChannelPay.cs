/*
 * Starts a purchase with the SDK's ChannelCreateOrderNew call and, when the order id returns,
 * reports it to the server with tag 0. Pay saves the config into data before calling the SDK
 * because GetOrderIdStr reads it later.
 */
using UnityEngine;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Launch;
using Civilization.Launch.Utils;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Net;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.Define;
using API = Civilization.GameLogic.API;


public class SnailChannelPay : AndroidPay
{
    public const string ChannelId = "android_snail";

    public SnailChannelPay()
    {

    }

    public override GamePay.PayResult Pay(PaymentConfigData data)
    {
        this.data = data;
        LogHelper.LogWarning(" GamePay.PayResult Payandroid_snail" + API.Role.Inited);
        if (API.Role.Inited)
        {
            Helper.Sdk.Pay.ChannelCreateOrderNew(
                API.Role.ServerID.ToString(),
                API.Role.AccountID.ToString(),
                API.StringHelper.FloatParse(data.MoneyCost, 0),
                data.ProductID, GetOrderIdStr);
            // SUCCESS here means only that the order request was issued, not that payment
            // completed.
            return GamePay.PayResult.SUCCESS;
        }
        return GamePay.PayResult.CODE_3;
    }

    protected override void GetOrderIdStr(string orderId, string param2, string param3)
    {
        // An empty order id marks a failed creation: param3 joined with "ErrorCode" forms the
        // system-text key shown to the player, and nothing is sent.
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
        vs.AddInt(0);
        vs.AddString(data.Name);
        vs.AddString(Config.payCallBackURL);
        Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, vs);
    }
}
