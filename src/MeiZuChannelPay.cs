/*
 * Channel handler with a two-step flow. GetOrderIdStr receives a '|'-joined order string from the
 * SDK, splits it, and reports the order index, tag 3, and the extra uid and signature fields to
 * the server. When the server answers with a type-1 callback, OnChannelPayMentCallBack looks up
 * the product config by order index, rewrites the product id into the short form passed to the
 * SDK, and calls ChannelDoPay with OnPayHandler as the result handler.
 */
using System;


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


/// <summary>
/// 魅族的特殊渠道
/// </summary>
public class MeiZuChannelPay : AndroidPay
{
    public const string ChannelId = "android_meizu";

    public MeiZuChannelPay()
    {

    }

    protected override void GetOrderIdStr(string orderId, string param2, string param3) {
        // Among these channels, only this one checks data; if the callback arrives with no stored
        // config, it returns before showing any error.
        if (data == null)
            return;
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

        // Three fields are read in the form uid|index|sign: for "u1|12|s9", app_uid is u1,
        // orderIndex is 12 and msgSign is s9, and an empty field leaves its variable as the empty
        // string.
        string[] array = orderId.Split('|');
        string app_uid = string.Empty;
        string orderIndex = string.Empty;
        string msgSign = string.Empty;
        if (!string.IsNullOrEmpty(array[0]))
            app_uid = array[0];
        if (!string.IsNullOrEmpty(array[1]))
            orderIndex = array[1];
        if (!string.IsNullOrEmpty(array[2]))
            msgSign = array[2];

        VarStore vs = VarStore.CreateVarStore();
        vs.AddInt(1);
        vs.AddString(data.ID);
        // The order slot carries the parsed index, not the raw string, and the uid and signature
        // are appended after the callback URL.
        vs.AddString(orderIndex);
        vs.AddInt(3);
        vs.AddString(data.Name);
        vs.AddString(Config.payCallBackURL);
        vs.AddString(app_uid);
        vs.AddString(msgSign);
        Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, vs);
    }

    protected override void OnChannelPayMentCallBack(VarStore args)
    {
        if (args == null)
            return;
        // The type int sits at position 2; the string fields are then read at fixed positions 3,
        // 4, 6 and 7, so position 5 is skipped.
        int index = 2;
        int type = args.GetInt(index++);
        if (type == 1)
        {
            string orderId = string.Empty;
            orderId = args.GetString(3);
            string orderIndex = string.Empty;
            orderIndex = args.GetString(4);
            string msgSign = string.Empty;
            msgSign = args.GetString(6);
            string chanelSing = string.Empty;
            chanelSing = args.GetString(7);
            if (API.Role.Inited)
            {
                var token = ResolveToken(GameNetData.ValidateString);
                var productid = string.Empty;
                float amount = 0;
                string des = string.Empty;

                var pconfig = Helper.shopHelper.GetPaymentConfigData(orderIndex);
                if(pconfig != null)
                {
                    productid = pconfig.ProductID;
                    amount = API.StringHelper.FloatParse(pconfig.MoneyCost);
                    des = pconfig.Name;
                    API.StringHelper.ResolveMoreLanguage(Language.LanguageVersion, ref des);
                    ////x3那边需要这样的格式
                    if (productid.Contains("product_point"))
                        productid = productid.Replace("product_point", "money");
                    // The steps run in sequence on the same string: "herocity_level1" becomes
                    // "hc_level1" here and then "hc_1" after the level step below.
                    if (productid.Contains("herocity"))
                        productid = productid.Replace("herocity", "hc");
                    if (productid.Contains("level"))
                        productid = productid.Replace("level", string.Empty);
                    if (productid.Contains("onemonty"))
                        productid = productid.Replace("onemonty", "om");
                    if (productid.Contains("oneweek"))
                        productid = productid.Replace("oneweek", "ow");
                    if (productid.Contains("autoassist"))
                        productid = productid.Replace("autoassist", "aa");
                    // The quantity is fixed at 1 and the localized name fills both description
                    // slots; msgSign and chanelSing go in the eleventh and twelfth slots, a layout
                    // that differs from the other channels' ChannelDoPay calls.
                    Helper.Sdk.Pay.ChannelDoPay(orderId, productid, 1, amount, des, des, API.Role.AccountUID, string.Empty,
                        Config.payCallBackURL, token,
                        msgSign, chanelSing, string.Empty, string.Empty, OnPayHandler);
                }
                else
                {
                    LogHelper.LogWarning("!!!!!!!!!!!!!!!!!!!! BargainSub PaymentConfigData is null");
                }
            }
        }
    }
}
