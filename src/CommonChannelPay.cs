/*
 * Generic channel handler that overrides only the order-id callback. When the SDK returns an order
 * id, it forwards the product id, order id, tag 0, product name and callback URL to the server.
 * There is no Pay override here, so data must already be set when the callback runs.
 */
using UnityEngine;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Launch;
using Civilization.Launch.Utils;
using Civilization.GameLogic.Net;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.Define;
using API = Civilization.GameLogic.API;

/// <summary>
/// 通用的渠道处理
/// </summary>
public class CommonChannelPay : AndroidPay
{
    public CommonChannelPay()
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
        // Nothing is sent unless both the launch flag and the runtime platform say Android;
        // failing either check returns early.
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
