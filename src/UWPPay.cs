/*
 * Starts an in-game purchase on UWP through two calls. When the role is initialized, Pay builds a
 * signed order-creation URL from config credentials, the account and server IDs and a network
 * adapter address, then starts GetOrder as a coroutine. If the reply carries an order number,
 * GetOrderIdStr packs it with the chosen item's fields into a VarStore message for the game
 * server. Later, Pay_PamentSerial reads the server's reply and passes the item and UWP product IDs
 * and the cost to the SDK's UWP pay call. The data field is set by Pay and read only after the
 * request returns, so Pay must run first.
 */
using Civilization.Core.Var;
using UnityEngine;
using LitJson;
using Civilization.Core.Helpers;
using Civilization.Launch.Utils;
using System.Collections;
using Civilization.Launch.Helpers;
using UnityEngine.Networking;
using API = Civilization.GameLogic.API;
public class UWPPay : BasePay {
    /// <summary>
    /// Set by Pay and read by GetOrderIdStr once the order request returns; it stays null until Pay
    /// has run.
    /// </summary>
    protected PaymentConfigData data;
    public override bool Init()
    {
        return API.Role.Inited;
    }
    static string GetMacAddress()
    {
        string physicalAddress = "127.0.0.1";
        System.Net.NetworkInformation.NetworkInterface[] nice = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
        foreach (System.Net.NetworkInformation.NetworkInterface adaper in nice)
        {
            Civilization.Launch.Helpers.LogHelper.Log(adaper.Description);
            if (adaper.Description == "en0")
            {
                physicalAddress = adaper.GetPhysicalAddress().ToString();
                break;
            }
            else
            {
                physicalAddress = adaper.GetPhysicalAddress().ToString();
                if (physicalAddress != string.Empty)
                    break;
            }
        }
        return physicalAddress;
    }
    /// <summary>
    /// Returns SUCCESS as soon as the coroutine is started, before any order exists. It returns
    /// CODE_3 when the role is not initialized.
    /// </summary>
    public override GamePay.PayResult Pay(PaymentConfigData data)
    {
        this.data = data;
        LogHelper.LogWarning(" GamePay.PayResult Pay" + API.Role.Inited);
        if (API.Role.Inited)
        {
            var aid = API.Role.AccountID.ToString();
            var nPartnerId = "803";
            var gserverId = API.Role.ServerID.ToString();
            var sClientIp = GetMacAddress();
            var extends = string.Empty;
            var extendInfo = string.Empty;
            var paymentId = string.Empty;
            var returnType = "json";
            // The values are joined without separators, in the same order as the query parameters,
            // with the access key appended last. The key itself is never placed in the URL.
            var sVerifyStr = Civilization.Lanuch.Utils.LaunchUtils.GetStringMd5(API.StringHelper.StringBuilder(Civilization.Launch.Utils.Config.accessId, 
                Civilization.Launch.Utils.Config.accessPassword, 
                Civilization.Launch.Utils.Config.accessType, 
                aid,
                nPartnerId, 
                gserverId, 
                sClientIp, 
                extends,
                extendInfo,
                paymentId,
                returnType,                
                Civilization.Launch.Utils.Config.accessKey));
            // The empty extends, extendInfo and paymentId values are still sent as empty
            // parameters.
            var url = API.StringHelper.StringBuilder(Civilization.Launch.Utils.Config.uscloudUrl,
                "/passport/login/createImprestOrder.do",
                "?accessId=",Civilization.Launch.Utils.Config.accessId,
                "&accessPasswd=",Civilization.Launch.Utils.Config.accessPassword,
                    "&accessType=", Civilization.Launch.Utils.Config.accessType,
                "&aid=", aid, 
                "&nPartnerId=", nPartnerId, "&gserverId=",
                gserverId, "&sClientIp=", sClientIp, "&extends=", extends, "&extendInfo=", extendInfo, "&paymentId=", paymentId, "&returnType=", returnType, "&sVerifyStr=", sVerifyStr);
            LogHelper.Log(API.StringHelper.StringBuilder(Civilization.Launch.Utils.Config.uscloudUrl, "/passport/login/createImprestOrder.do"));
            // Pay does not wait for this coroutine, so the order outcome arrives only through
            // GetOrder.
            API.UpdateFrame.StartCoroutine.Invoke(GetOrder(url));
            return GamePay.PayResult.SUCCESS;
        }
        return GamePay.PayResult.CODE_3;
    }
    private IEnumerator GetOrder(string path)
    {
        UnityWebRequest www = UnityWebRequest.Get(path);
        yield return www.SendWebRequest();
        // Network and HTTP failures are only logged, and the player sees no message.
        if (www.isNetworkError || www.isHttpError)
        {
            LogHelper.Log(www.error);
        }
        else
        {
            LogHelper.Log(www.downloadHandler.text);
            var clientPayData = JsonMapper.ToObject(www.downloadHandler.text);
            // An empty JSON object is ignored. Only a msgcode of "1" continues to the order step,
            // and any other code shows the reply's message text.
            if (clientPayData.Count > 0)
            {
                if (clientPayData["msgcode"].ToString() == "1")
                {
                    var orderNo = clientPayData["orderNo"].ToString();
                    GetOrderIdStr(orderNo, string.Empty, string.Empty);
                }
                else
                {
                    var message = clientPayData["message"].ToString();
                    API.CommonUI.ShowSystemText(message, Civilization.Lanuch.SystemText.SystemType.Text);
                }
            }
        }
    }
    void GetOrderIdStr(string orderId,
        string param2, string param3)
    {
        // GetOrder always passes an empty param3, so the looked-up system string key is just
        // "ErrorCode".
        if (string.IsNullOrEmpty(orderId))
        {
            string sb = API.StringHelper.StringBuilder("ErrorCode", param3);
            API.CommonUI.ShowSystemText(API.Text.GetSysString(sb), Civilization.Lanuch.SystemText.SystemType.Text);
            return;
        }
        // The values are appended positionally, so this order is the message layout: the int 1,
        // item ID, order ID, message type, item name, item ID again, then the callback URL.
        Civilization.Core.Var.VarStore _var = Civilization.Core.Var.VarStore.CreateVarStore();
        _var.AddInt(1);
        _var.AddString(data.ID);
        _var.AddString(orderId);
        _var.AddInt((int)ServerMsgType.CREATE_ORDER2_WEB);
        _var.AddString(data.Name);
        _var.AddString(data.ID);
        _var.AddString(Config.payCallBackURL);
        Helper.Net.SendCustom(ChargeSigComfig.ProtoIndex, _var);
    }
    /// <summary>
    /// After the base call, the index points at the item ID and then the payment order ID, which
    /// are read in sequence. The SDK pay call runs only if a config exists for that ID and has a
    /// non-empty UWPID. It receives "iapID,UWPID,MoneyCost", for example "a,b,6".
    /// </summary>
    public override void Pay_PamentSerial(VarStore var, int index)
    {
        base.Pay_PamentSerial(var, index);
        var iapID = var.GetString(index++);
        var payOrderId = var.GetString(index++);
        PaymentConfigData pcd = Civilization.Core.Helpers.Helper.shopHelper.GetPaymentConfigData(payOrderId);
        if (pcd != null && !string.IsNullOrEmpty(pcd.UWPID))
        {
            Civilization.Core.Helpers.Helper.Sdk.Pay.UWPDoPay(API.StringHelper.StringBuilder(iapID,",", pcd.UWPID , "," , pcd.MoneyCost), OnPayHandler);
        }
    }

    public void OnPayHandler(string status, string snailorderid, string errmsg)
    {

    }
}
