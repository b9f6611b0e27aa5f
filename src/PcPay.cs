/*
 * Desktop purchase flow with two round trips. Pay posts a signed order request to a payment web
 * service. If the service answers with an order number, GetOrderIdStr forwards it to the game
 * server as a custom pay message. When the server replies with a payment serial, Pay_PamentSerial
 * turns the returned JSON object into query parameters and opens a cashier page in the browser.
 * The config given to Pay is kept in the data field because the later steps read it.
 */
using System;
using System.Collections;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Lanuch.SystemText;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Launch.Language;
using Civilization.Launch.Utils;
using LitJson;
using UnityEngine;
using API = Civilization.GameLogic.API;
using System.Web;
using Civilization.GameLogic.Define;

public class PcPay : BasePay
{
    /// <summary>
    /// Holds the last config passed to Pay. GetOrderIdStr reads its ID and Name, so a second Pay
    /// before the first reply arrives changes what the first order sends.
    /// </summary>
    protected PaymentConfigData data;

    /// <summary>
    /// Succeeds only once the role is initialised, and sets nothing up itself.
    /// </summary>
    public override bool Init()
    {
        return API.Role.Inited;
    }

    public override GamePay.PayResult Pay(PaymentConfigData data)
    {
        this.data = data;
        LogHelper.LogWarning(new object[]{" GamePay.PayResult Pay" + API.Role.Inited});
        // Without an initialised role no request is sent and CODE_3 is returned.
        if (API.Role.Inited)
        {
            var accessVersion = "1.0";
            var url = "/api/v1/imprest/create";
            var request = new JsonData();
            request["account"] = API.Role.Account;
            request["accountId"] = API.Role.AccountID.ToString();
            request["issuerId"] = "1";
            request["roleUid"] = API.Role.UniqueId;
            request["gameId"] = Config.gameId;
            request["serverId"] = API.Role.ServerID.ToString();
            request["productCode"] = data.ProductID;
            request["userLang"] = "en";
            request["country"] = "USA";
            var jsonData = new JsonData();
            jsonData["productcode"] = data.ProductID;
            request["ext"] = jsonData.ToJson();
            // Rewrites data.Name in place through ref, so the localised name is sent here and is
            // also what GetOrderIdStr later reads from the same object.
            API.StringHelper.ResolveMoreLanguage(Language.LanguageVersion, ref data.Name);
            request["productName"] = data.Name;
            request["webtype"] = "web";
            // These entries are both the request headers and input to the signature. All of them
            // must be added before signing, and only accessVerify after it.
            var dictionary2 = new System.Collections.Generic.Dictionary<string, string>();
            dictionary2.Add("accessId", Config.accessId);
            dictionary2.Add("accessType", Config.accessType);
            dictionary2.Add("accessPasswd", Config.accessPassword);
            dictionary2.Add("second", API.GameTime.GetServerTimestamp.ToString());
            dictionary2.Add("signVersion", accessVersion);
            dictionary2.Add("Content-Type", "application/json");
            // The signature covers the path, the method, the body text and the headers above, so
            // the body posted below must serialise to the same text.
            var signature = API.Tools.signature(url, "POST", request.ToJson(), dictionary2, null, Config.accessKey);
            dictionary2.Add("accessVerify", signature);
            // The callback runs when the response arrives, so the SUCCESS returned below only
            // means the request was started.
            API.Tools.StartUnityWebRequestPost(API.StringHelper.StringBuilder(new object[]{Config.uscloudUrl, url}), request.ToJson(), dictionary2, delegate (bool result, string value) {
                if (result)
                {
                    var jsonObj = JsonMapper.ToObject(value);
                    // A reply without a code field is dropped with no message to the player.
                    if ((jsonObj != null) && jsonObj.ContainsKey("code"))
                    {
                        var str = jsonObj["code"].ToString();
                        // Only code "success" with a data object goes on, and only if data has an
                        // orderno. Any other outcome, including success without data, shows the
                        // reply's message text.
                        if (str.Equals("success") && jsonObj.ContainsKey("data"))
                        {
                            var obj2 = jsonObj["data"];
                            if (obj2.ContainsKey("orderno"))
                            {
                                this.GetOrderIdStr(obj2["orderno"].ToString(), obj2.ToJson(), null);
                            }
                        }
                        else
                        {
                            var message = jsonObj["message"].ToString();
                            API.CommonUI.ShowSystemText(message, SystemType.Text, false);
                        }
                    }
                }
                else
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("sys_pay_buy_card_error"), SystemType.Text, false);
                }
            });
            return GamePay.PayResult.SUCCESS;
        }
        return GamePay.PayResult.CODE_3;
    }

    /// <summary>
    /// param2 carries the service's whole data object as JSON and is forwarded unchanged. param3
    /// only feeds the error text key and is null when called from Pay.
    /// </summary>
    private void GetOrderIdStr(string orderId, string param2, string param3)
    {
        // An empty order id shows the localised text looked up under "ErrorCode" joined with
        // param3.
        if (string.IsNullOrEmpty(orderId))
        {
            var str = API.StringHelper.StringBuilder(new object[]{"ErrorCode", param3});
            API.CommonUI.ShowSystemText(API.Text.GetSysString(str), SystemType.Text, false);
        }
        else
        {
            // The field order is the layout the server reads: 1, config ID, order id, the constant
            // 6, name, service data JSON, callback URL.
            var store = VarStore.CreateVarStore();
            store.AddInt(1);
            store.AddString(data.ID);
            store.AddString(orderId);
            store.AddInt(6);
            store.AddString(data.Name);
            store.AddString(param2);
            store.AddString(Config.payCallBackURL);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, store);
        }
    }

    /// <summary>
    /// Reads two strings after the type field. Only the second, a JSON object, is used to build the
    /// cashier URL.
    /// </summary>
    public override void Pay_PamentSerial(VarStore args, int index)
    {
        base.Pay_PamentSerial(args, index);
        var str = args.GetString(index++);
        var str2 = args.GetString(index++);
        var data = JsonMapper.ToObject(str2);
        if (data != null)
        {
            var url = "/payment/page";
            var str4 = API.StringHelper.StringBuilder(new object[]{Config.cashierUrl, url, "?"});
            // Every key becomes a query parameter. Values are URL-encoded, keys are appended as
            // they are, and each pair ends in '&', so {"a":"1 2"} gives "...?a=1+2&".
            foreach (var str5 in ((IDictionary)data).Keys)
            {
                str4 = API.StringHelper.StringBuilder(new object[]{str4, str5, "=", HttpUtility.UrlEncode(data[str5.ToString()].ToString()), "&"});
            }
            Application.OpenURL(str4);
        }
    }
}
