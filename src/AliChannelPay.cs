/*
 * Starts a purchase by asking the payment SDK to create an order, then reports the returned order
 * id to the game server. Pay stores the product config in data before the SDK call because
 * GetOrderIdStr, passed as the callback, reads data.ID and data.Name when the order id comes back.
 */
using UnityEngine;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Launch;
using Civilization.Launch.Language;
using Civilization.Launch.Utils;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Net;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.Define;
using API = Civilization.GameLogic.API;


public class AliChannelPay : AndroidPay
{
    public const string ChannelId = "android_4399";

    public AliChannelPay()
    {

    }

    public override GamePay.PayResult Pay(PaymentConfigData data)
    {
        this.data = data;
        LogHelper.LogWarning(" GamePay.PayResult Payandroid_4399" + API.Role.Inited);
        if (API.Role.Inited)
        {
            Helper.Sdk.Pay.ChannelCreateOrderNew(
                API.Role.ServerID.ToString(),
                API.Role.AccountID.ToString(),
                API.StringHelper.FloatParse(data.MoneyCost, 0),
                data.ProductID, GetOrderIdStr);
            // SUCCESS means only that the order request went out; the order id arrives later in
            // GetOrderIdStr.
            return GamePay.PayResult.SUCCESS;
        }
        return GamePay.PayResult.CODE_3;
    }

    protected override void GetOrderIdStr(string orderId, string param2, string param3)
    {
        // An empty order id marks a failed creation: param3 joined with "ErrorCode" forms the
        // system-text key shown to the player.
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
        vs.AddInt(4);
        vs.AddString(data.Name);
        vs.AddString(Config.payCallBackURL);
        Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, vs);
    }
}
