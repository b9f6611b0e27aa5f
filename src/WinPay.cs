/*
 * Runs PC purchases through the server and the QQ channel helper. Pay requests a serial number for
 * the product and remembers it. When the server confirms an item can be bought, Pay_CanPayItem
 * sends the payment parameters, with the price and item text converted into the channel's format.
 * Pay_OrderBack parses the channel's JSON reply and, on success, reports the token and URL
 * parameters for the remembered product. Pay_PamentSerial wraps the returned serial in a JSON buy
 * request and opens it through mQQMsgHelper.
 */
using System;
using UnityEngine;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using LitJson;
using API = Civilization.GameLogic.API;
using System.Web;
/// <summary>
/// Win平台的支付
/// </summary>
public class WinPay : BasePay
{
    protected PaymentConfigData data;
    public override bool Init()
    {
        if (API.Role != null)
        {
            return true;
        }
        return false;
    }
    public override void Pay_OrderBack(Civilization.Core.Var.VarStore var, int index)
    {
        base.Pay_OrderBack(var, index);
        string res = var.GetString(index++);
        JsonData reuslt = JsonMapper.ToObject(res);
        // A reply without "ret" is ignored without any message.
        if (reuslt.ContainsKey("ret"))
        {
            //获取成功，跳转至支付页。
            string status = reuslt["ret"].ToString();
            if ("0".Equals(status))
            {
                //ret=0 && url_params   main.paySignComfig( message ) 下发支付页 url_params 信息
                string url = reuslt["url_params"].ToString();
                string token = reuslt["token"].ToString();

                // Layout: 1, product ID, token, message type, product name and URL parameters; it
                // uses data stored by Pay.
                VarStore _var = VarStore.CreateVarStore();
                _var.AddInt(1);
                _var.AddString(data.ID);
                _var.AddString(token);
                _var.AddInt((int)ServerMsgType.CREATE_ORDER2_WEB);
                _var.AddString(data.Name);
                _var.AddString(url);
                Helper.Net.SendCustom(ChargeSigComfig.ProtoIndex, _var);
            }
            else
            {
                //获取错误码失败
                API.CommonUI.ShowSystemText(API.Text.GetSysString(API.StringHelper.StringBuilder("QQ_ErrorCode", status)), Civilization.Lanuch.SystemText.SystemType.Text);
            }
        }
    }
  
    public override void Pay_PamentSerial(VarStore var, int index)
    {
        base.Pay_PamentSerial(var, index);
        var offerId = var.GetString(index++);
        var paymentSerial = var.GetString(index++);
        //code 3 的意思是打开pc版的支付地址(mq处理)
        if (!string.IsNullOrEmpty(paymentSerial))
        {
            JsonData jd = new JsonData();
            jd["action"] = "buy";
            jd["appid"] = Config.ChannelAppID;
            jd["goodstokenurl"] = paymentSerial;
            // openid and openkey are left out of the JSON when there is no helper.
            if (Helper.mQQMsgHelper != null)
            {
                jd["openid"] = Helper.mQQMsgHelper.openID;
                jd["openkey"] = Helper.mQQMsgHelper.openKey;
            }
            jd["sandbox"] = Config.ChannelDebugMode;
            // The JSON text is URL-encoded before being passed on.
            string js = HttpUtility.UrlEncode(jd.ToJson());
            // The page is opened only on the QQ launch path and when the helper exists.
            if (LaunchInfo.bQQ && Helper.mQQMsgHelper != null)
            {
                Helper.mQQMsgHelper.OpenPayUrl(js);
            }
        }
    }

    public override GamePay.PayResult Pay(PaymentConfigData data)
    {
        this.data = data;
        LogHelper.Log("AppStorePay  Pay  data" + data.ID + "--------------" + data.ProductID);
        VarStore _var = VarStore.CreateVarStore();
        // Only the message type and the product ID are sent.
        _var.AddInt((int)ServerMsgType.CREATE_SERIALNUMBER2_WEB);
        _var.AddString(data.ID);
        Helper.Net.SendCustom(ChargeSigComfig.ProtoIndex, _var);
        return GamePay.PayResult.SUCCESS;
    }
    public override void Pay_CanPayItem(VarStore var, int index)
    {
        string name = var.GetString(index++);
        int canPay = var.GetInt(index++);
        if (canPay == 1)
        {
            string id = Helper.shopHelper.GetAppProduceId(name);
            PaymentConfigData pcd = Helper.shopHelper.GetProduceIndexByAppProduceId(id);
            if (pcd != null)
            {
                // A MoneyCost that does not parse becomes 0, so the price sent would be 0.
                int t = API.StringHelper.IntParse(pcd.MoneyCost, 0);
                var _var = Civilization.Core.Var.VarStore.CreateVarStore();
                _var.AddInt((int)ServerMsgType.PAYMENT_PARAMETERS);

                _var.AddString(Helper.mQQMsgHelper.openID);
                _var.AddString(Helper.mQQMsgHelper.openKey);
                _var.AddString("qqgame");
                _var.AddString(Helper.mQQMsgHelper.pfkey);
                //商品配置的价格转化为 元宝，10元宝 = 1人民币
                _var.AddString((t * 10).ToString());
                //商品描述拆分 1:商品ID 2:元宝 3:个数 组合方式为用 * 隔开 *前为QQ要求缺一不可
                _var.AddString(API.StringHelper.StringBuilder(pcd.ID, "*", (t * 10).ToString(),"*", "1"));
                //商品名称 猜测用于QQ支付页面显示  因为此处固化转化 将  \n 和 额外空格删除了
                string item_name = pcd.Name;
                API.StringHelper.ResolveMoreLanguage(Civilization.Launch.Language.Language.LanguageVersion, ref item_name);
                // The name is doubled around "*" and all whitespace is then removed, so "Big Box"
                // becomes "BigBox*BigBox".
                string item_name_format = API.StringHelper.StringBuilder(item_name, "*", item_name);
                item_name_format = item_name_format.Replace("\n", string.Empty).Replace(" ", string.Empty).Replace("\t", string.Empty).Replace("\r", string.Empty);
                _var.AddWideStr(item_name_format);
                _var.AddString("http://images.example/pc/hero2-logo.png");
                //游戏区服ID 需要在此处转化为QQ支付所需整数部分
                string xyxid = Config.serverId.Substring(4);
                _var.AddString(API.StringHelper.IntParse(xyxid, 0).ToString());//1-C 5-C     9001 9005 9021
                Helper.Net.SendCustom(ChargeSigComfig.ProtoIndex, _var);
            }
            else
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString(("sys_pay_buy_card_error")), Civilization.Lanuch.SystemText.SystemType.Text);
            }
        }
        else
        {
            LogHelper.LogWarning("Cant buy ShopItem");
        }
    }
}
