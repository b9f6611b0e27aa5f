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

public class OfficalChannelPay : AndroidPay
{
    /// <summary>
    /// Domestic official channel; its order call takes no account UID.
    /// </summary>
    public const string ChannelId = "android_offical";

    public OfficalChannelPay()
    {

    }

    public override GamePay.PayResult Pay(PaymentConfigData data)
    {
        this.data = data;
        LogHelper.LogWarning(" GamePay.PayResult Payandroid_offical" + API.Role.Inited);
        if (API.Role.Inited)
        {
            // A copy is localised for the SDK; data.Name keeps its raw value for the server
            // report.
            string nameCn = data.Name;
            API.StringHelper.ResolveMoreLanguage(Language.LanguageVersion, ref nameCn);
            Helper.Sdk.Pay.ChannelCreateOrderOffical(
                API.Role.ServerID.ToString(),
                API.Role.AccountID.ToString(),
                API.StringHelper.FloatParse(data.MoneyCost, 0),
                nameCn, data.ProductID, GetOrderIdStr);
            return GamePay.PayResult.SUCCESS;
        }
        return GamePay.PayResult.CODE_3;
    }

    /// <summary>
    /// An empty orderId shows the param3 error; otherwise the order is reported with channel type
    /// 0.
    /// </summary>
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
}
