/*
 * Runs in-game purchases through Steam microtransactions by exchanging messages with the game
 * server. Init registers for Steam's authorization response and asks the server for the player's
 * currency, and the server's reply reaches SteamUserInfo, which stores it. Pay remembers the
 * product and either asks for the currency again, if it is still unknown, or requests a serial
 * number. When the server confirms an item can be bought, Pay_CanPayItem sends the full Steam
 * order details. A returned payment serial starts the Steam transaction in Pay_PamentSerial, and
 * Steam's authorization response is reported back with the remembered product.
 */
using UnityEngine;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using API = Civilization.GameLogic.API;
/// <summary>
/// steam大块支付
/// </summary>
public class SteamPay : BasePay
{
    /// <summary>
    /// Keeps the registered Steamworks callback referenced for as long as this object lives.
    /// </summary>
    protected Steamworks.Callback<Steamworks.MicroTxnAuthorizationResponse_t> m_GetAuthSessionTicketResponse;
    /// <summary>
    /// Set by Pay and read later by the authorization response handler, so a purchase must go
    /// through Pay first.
    /// </summary>
    protected PaymentConfigData data;
    /// <summary>
    /// Stays empty until SteamUserInfo receives an "OK" reply; Pay checks this to decide whether to
    /// ask for it again.
    /// </summary>
    private string currency = string.Empty;
    public override string Currency
    {
        get
        {
            return currency;
        }
    }
    public override bool Init()
    {
        if (API.Role != null)
        {
            // Returns true whenever a role exists, even if Steam is not initialized; only then are
            // the callback registered and the currency requested.
            if (SteamManager.Initialized)
            {
                m_GetAuthSessionTicketResponse = Steamworks.Callback<Steamworks.MicroTxnAuthorizationResponse_t>.Create(OnGetAuthSessionTicketResponse);
                Steamworks.CSteamID id = Steamworks.SteamUser.GetSteamID();
                string steamId = id.m_SteamID.ToString();
                VarStore _var = VarStore.CreateVarStore();
                // Currency request layout: message type, local Steam ID as a decimal string, and
                // local address.
                _var.AddInt((int)ServerMsgType.GET_CURRENCY_MSG);
                _var.AddString(steamId);
                _var.AddString(Helper.Net.GetLocalAddress());
                Helper.Net.SendCustom(ChargeSigComfig.ProtoIndex, _var);
            }
            return true;
        }
        return false;
    }
    private void OnGetAuthSessionTicketResponse(Steamworks.MicroTxnAuthorizationResponse_t pCallback)
    {
        LogHelper.Log(pCallback.m_unAppID + pCallback.m_ulOrderID);
        VarStore _var = VarStore.CreateVarStore();
        // Reports the Steam order ID together with the product remembered by Pay, in a layout of
        // 1, product ID, order ID, message type and product name.
        _var.AddInt(1);
        _var.AddString(data.ID);
        _var.AddString(pCallback.m_ulOrderID.ToString());
        _var.AddInt((int)ServerMsgType.CREATE_SERIALNUMBER2_WEB);
        _var.AddString(data.Name);
        Helper.Net.SendCustom(ChargeSigComfig.ProtoIndex, _var);
    }

    public override GamePay.PayResult Pay(PaymentConfigData data)
    {
        LogHelper.Log("AppStorePay  Pay  data" + data.ID + "--------------" + data.ProductID);
        this.data = data;
        // Without a currency, this call only requests it and starts no purchase, yet it still
        // returns SUCCESS.
        if (string.IsNullOrEmpty(currency))
        {
            if (SteamManager.Initialized)
            {
                Steamworks.CSteamID id = Steamworks.SteamUser.GetSteamID();
                string steamId = id.m_SteamID.ToString();
                VarStore _var = VarStore.CreateVarStore();
                _var.AddInt((int)ServerMsgType.GET_CURRENCY_MSG);
                _var.AddString(steamId);
                _var.AddString(Helper.Net.GetLocalAddress());
                Helper.Net.SendCustom(ChargeSigComfig.ProtoIndex, _var);
            }
        }
        else
        {
            // The serial-number request carries only the message type and the product ID.
            VarStore _var = VarStore.CreateVarStore();
            _var.AddInt((int)ServerMsgType.CREATE_SERIALNUMBER2_WEB);
            _var.AddString(data.ID);
            Helper.Net.SendCustom(ChargeSigComfig.ProtoIndex, _var);
        }
        return GamePay.PayResult.SUCCESS;
    }
    public override void SteamUserInfo(Civilization.Core.Var.VarStore var, int index)
    {
        base.SteamUserInfo(var, index);
        // Reads the JSON text at the index that follows whatever the base call consumed.
        string userinfo = var.GetString(index++);
        LitJson.JsonData reuslt = LitJson.JsonMapper.ToObject(userinfo);
        string status = reuslt["response"]["result"].ToString();
        // The currency is replaced only when response.result is "OK"; any other result leaves the
        // previous value in place.
        if (!string.IsNullOrEmpty(status)&&status.Equals("OK"))
        {
            currency = reuslt["response"]["params"]["currency"].ToString();
        }
    }
    public override void Pay_CanPayItem(Civilization.Core.Var.VarStore var, int index)
    {
        string name = var.GetString(index++);
        int canPay = var.GetInt(index++);
        // The server's flag must be exactly 1 to go on; any other value only logs a warning.
        if (canPay == 1)
        {
            string ID = Helper.shopHelper.GetAppProduceId(name);
            // Maps the server's item name to an app product ID, and then to the product's config.
            PaymentConfigData pcd = Helper.shopHelper.GetProduceIndexByAppProduceId(ID);
            if (pcd != null)
            {
                string account = API.Role.Account;
                // The Steam ID comes from the account's first '_'-separated part with every "$#"
                // removed; for example, "$#123_x" gives "123".
                var ids = account.Split('_', System.StringSplitOptions.RemoveEmptyEntries);
                if (ids != null && ids.Length > 0)
                {
                    var steamId = ids[0].Replace("$#", string.Empty);
                    if (!string.IsNullOrEmpty(steamId) && SteamManager.Initialized)
                    {
                        VarStore _var = VarStore.CreateVarStore();
                        _var.AddInt((int)ServerMsgType.GO_WITH_STEAM);
                        Steamworks.CSteamID id = Steamworks.SteamUser.GetSteamID();
                        // Despite its name, appId holds the local user's Steam ID read from
                        // SteamUser.
                        string appId = id.m_SteamID.ToString();
                        _var.AddString(appId);
                        _var.AddString(steamId);
                        _var.AddString("1");
                        //注意语言使用2位语言代码
                        string lan = Steamworks.SteamApps.GetCurrentGameLanguage();
                        _var.AddString(Civilization.Launch.Language.Language.GetSteamWebApiLanguageCode(lan));
                        _var.AddString(currency);//货币代码
                        string itemStrId = pcd.SteamID;
                        _var.AddString(itemStrId);
                        _var.AddString("1");
                        // Passed by ref, so the name stored on the cached config object is
                        // rewritten in place.
                        API.StringHelper.ResolveMoreLanguage(Civilization.Launch.Language.Language.LanguageVersion, ref pcd.Name);
                        _var.AddWideStr(pcd.Name);
                        _var.AddString(Config.serverId);
                        _var.AddString(Helper.Net.GetLocalAddress());
                        //交易的额外参数，用于验证
                        _var.AddString(string.Empty);
                        //自定义或特殊用途的参数
                        _var.AddString(string.Empty);
                        // Converts the price to hundredths and truncates; 12.345 becomes 1234.
                        int sp = (int)(pcd.GetSteamPrice() * 100);
                        _var.AddString(sp.ToString());
                        Helper.Net.SendCustom(ChargeSigComfig.ProtoIndex, _var);
                    }
                }
            }
            else
            {
                // Shown when the name maps to no known product config.
                API.CommonUI.ShowSystemText(API.Text.GetSysString(("sys_pay_buy_card_error")), Civilization.Lanuch.SystemText.SystemType.Text);
            }
        }
        else
        {
            LogHelper.LogWarning("Cant buy ShopItem");
        }
    }
    public override void Pay_PamentSerial(Civilization.Core.Var.VarStore var, int index)
    {
        base.Pay_PamentSerial(var, index);
        // An empty serial ends the flow with nothing sent.
        string paymentSerial = var.GetString(index++);
        if (!string.IsNullOrEmpty(paymentSerial))
        {
            string account = API.Role.Account;
            var ids = account.Split('_', System.StringSplitOptions.RemoveEmptyEntries);
            if (ids != null && ids.Length > 0)
            {
                var steamId = ids[0].Replace("$#", string.Empty);
                if (!string.IsNullOrEmpty(steamId) && SteamManager.Initialized)
                {
                    Steamworks.CSteamID id = Steamworks.SteamUser.GetSteamID();
                    string appId = id.m_SteamID.ToString();
                    VarStore _var = VarStore.CreateVarStore();
                    _var.AddInt((int)ServerMsgType.INIT_TRANS_STEAM);
                    // The ID order is the reverse of GO_WITH_STEAM: the account-derived Steam ID
                    // comes first and the local user's Steam ID second.
                    _var.AddString(steamId);
                    _var.AddString(appId);
                    _var.AddString(paymentSerial);
                    Helper.Net.SendCustom(ChargeSigComfig.ProtoIndex, _var);
                }
            }
        }
    }
}
