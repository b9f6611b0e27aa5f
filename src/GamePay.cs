/*
 * Routes purchases to one platform-specific BasePay implementation and passes server pay
 * notifications on to it. Init picks the implementation, registers OnGamePayCallBack for custom
 * message 500, then returns the implementation's own Init result. Pay checks the connection and a
 * non-null config before handing off. It calls SetPlatform again, so mPay exists even if Init
 * never ran. Server replies arrive as a VarStore whose int at position 2 selects the mPay handler
 * that reads the rest of the arguments.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Lanuch.SystemText;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils;
using UnityEngine;
using API = Civilization.GameLogic.API;

public class GamePay
{
    /// <summary>
    /// Created lazily by SetPlatform. Pay, GetCurrency and the server callback all go through it,
    /// and the latter two do nothing useful while it is null.
    /// </summary>
    public BasePay mPay;

    public bool Init()
    {
        // Must run first, because the return line calls mPay.Init and needs the field set.
        this.SetPlatform();
        API.Recived.RegistCustomCallback(500, new Civilization.GameLogic.Net.NetReciveManager.OnCustom(this.OnGamePayCallBack));
        return this.mPay.Init();
    }

    private void SetPlatform()
    {
        // Builds an implementation only when none is set, so repeated calls from Init and Pay keep
        // the first choice.
        if (this.mPay == null)
        {
            LogHelper.LogWarning(new object[]{"Config.bAppStore" + LaunchInfo.bIPhone, " Config.strChannelUniqueName = ", Config.strChannelUniqueName});
            // Flags are tested in a fixed order and the first true one wins. A build flagged both
            // iPhone and Android gets the iPhone class, and one matching no flag falls through to
            // PcPay.
            if (LaunchInfo.bIPhone)
            {
                this.mPay = new AppStorePay();
            }
            else if (LaunchInfo.bAndroid)
            {
                // On Android the channel string selects the class by exact, case-sensitive match,
                // and any unlisted channel gets AbroadPay.
                switch (Config.strChannelUniqueName)
                {
                case "android_galvorio":
                    this.mPay = new GalvoRioChannelPay();
                    break;
                case "android_official_oversea":
                    this.mPay = new InternationalOfficalChannelPay();
                    break;
                case "android_official_oversea_cafebazaar":
                    this.mPay = new InternationalCafebazaarChannelPay();
                    break;
                case "android_official_oversea_myket":
                    this.mPay = new InternationalMyketChannelPay();
                    break;
                case "android_official_oversea_Arab":
                    this.mPay = new InternationalArabChannelPay();
                    break;
                default:
                    this.mPay = new AbroadPay();
                    break;
                }
            }
            else if (LaunchInfo.bQQ)
            {
                this.mPay = new WinPay();
            }
            else if (LaunchInfo.bSteam)
            {
                this.mPay = new SteamPay();
            }
            else if (LaunchInfo.bUWP)
            {
                this.mPay = new UWPPay();
            }
            else
            {
                this.mPay = new PcPay();
            }
        }
    }

    /// <summary>
    /// Returns CODE_1 for a missing connection or null data without touching mPay. Otherwise the
    /// result is whatever the chosen implementation returns.
    /// </summary>
    public GamePay.PayResult Pay(PaymentConfigData data)
    {
        // When offline the player sees a message box before the CODE_1 return, while a null config
        // is only logged.
        if (!LaunchInfo.bInternet)
        {
            var text = API.Text.GetUIString("PayPlatformRestrict");
            API.CommonUI.ShowMsgBox(text, MessageBoxType.OK, null, null, null, null, string.Empty, string.Empty, string.Empty, false, false);
            return GamePay.PayResult.CODE_1;
        }
        if (data == null)
        {
            LogHelper.LogWarning(new object[]{"GamePay::Pay data is null "});
            return GamePay.PayResult.CODE_1;
        }
        // Covers a Pay call that comes before Init.
        this.SetPlatform();
        return this.mPay.Pay(data);
    }

    /// <summary>
    /// Returns an empty string rather than null until an implementation has been chosen.
    /// </summary>
    public string GetCurrency()
    {
        if (this.mPay == null)
        {
            return string.Empty;
        }
        return this.mPay.Currency;
    }

    private void OnGamePayCallBack(VarStore args)
    {
        // Notifications that arrive before an implementation exists are dropped.
        if (this.mPay == null)
        {
            return;
        }
        // Position 2 holds the notification type. The post-increment moves index to 3, so each
        // handler starts reading its own fields at 3.
        var index = 2;
        var num2 = (PayShopCallBack) args.GetInt(index++);
        LogHelper.LogWarning(new object[]{"OnGamePayCallBack = ", num2});
        // Types not listed here fall through with no action, and each listed type maps to exactly
        // one mPay handler.
        switch (num2)
        {
        case PayShopCallBack.SC_PAY_RESPOND_ORDER:
            this.mPay.Pay_RespondOrder(args, index);
            break;
        case PayShopCallBack.SC_PAY_PAYMENT_SERIAL:
            this.mPay.Pay_PamentSerial(args, index);
            break;
        case PayShopCallBack.SC_PAY_TENCENT_BALANCE:
            this.mPay.Pay_TencentBlance(args, index);
            break;
        case PayShopCallBack.SC_PAY_FRIST_BUY:
            this.mPay.Pay_FirstBuy(args, index);
            break;
        case PayShopCallBack.SC_BUY_CARD_SUCCEED:
            this.mPay.Pay_BuyCardSucceed(args, index);
            break;
        case PayShopCallBack.SC_PAY_CAN_PAY_ITEM:
            this.mPay.Pay_CanPayItem(args, index);
            break;
        case PayShopCallBack.SC_PAY_GET_IDFA:
            this.mPay.Pay_GetIdfa(args, index);
            break;
        case PayShopCallBack.SC_GET_QQ_ORDER:
            this.mPay.Pay_OrderBack(args, index);
            break;
        case PayShopCallBack.NOTIFY_CONSUME_GALVORIO_POINT:
            this.mPay.ConsumeGalvoRioPoint(args, index);
            break;
        case PayShopCallBack.SC_STEAM_USERINFO:
            this.mPay.SteamUserInfo(args, index);
            break;
        }
    }

    /// <summary>
    /// In this document CODE_1 marks a refused call in GamePay.Pay and CODE_3 a role that is not
    /// yet initialised in PcPay. PcPay returns SUCCESS once the order request has been started.
    /// </summary>
    public enum PayResult
    {
        SUCCESS = 0,
        CODE_1 = 1,
        CODE_2 = 2,
        CODE_3 = 3,
    }
}
