/*
 * Channel handler whose order-id callback reports new orders to the server with tag 0, and which
 * also handles the server's request to consume points for an order. There is no Pay override here,
 * so data must already be set when the callback runs.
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

public class GalvoRioChannelPay : AndroidPay
{
    /// <summary>
    /// The Galvorio channel also consumes points when the server asks for it.
    /// </summary>
    public const string ChannelId = "android_galvorio";

    public GalvoRioChannelPay()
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
        vs.AddInt(0);
        vs.AddString(data.Name);
        vs.AddString(Config.payCallBackURL);
        Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, vs);
    }

    //// 消耗Point

    public override void ConsumeGalvoRioPoint(VarStore var, int index)
    {
        // Reads the order id from the string at the given index and passes it to the SDK consume
        // call; the incremented index is not used afterwards.
        base.ConsumeGalvoRioPoint(var, index);
        string orderId = var.GetString(index++);
        Helper.Sdk.Pay.ConsumeGalvoRioPoint(orderId);
    }
}
