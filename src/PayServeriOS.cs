using System.Collections.Generic;
using Civilization.Core.Helpers;

/// <summary>
/// Stand-in for the iOS App Store billing plugin's wrapper. No store is here: every request is
/// answered at once through the pay callbacks, with no products, no store order and nothing
/// paid ("1", no order id).
/// </summary>
public class PayServeriOS
{
    public static void InitPayFunctionForiOS(string appid)
    {
    }

    public static void iOSGetProductsList(string pids)
    {
        Helper.Sdk.Pay.Execute(PaymentCallbackDefine.IOS_ON_PRODUCT_LIST, string.Empty);
    }

    public static void iOSGetSnailOrder(string aID, string cID, string serverID, string productID)
    {
        Helper.Sdk.Pay.Execute(PaymentCallbackDefine.IOS_ON_CREATE_ORDER, string.Empty);
    }

    public static void iOSPayForProduct(string productID, string gameServerID, string snailOrderID, string acoountID, string extend)
    {
        Helper.Sdk.Pay.Execute(PaymentCallbackDefine.IOS_ON_PAY, string.Empty);
    }

    public static void iOSSaveUserInfoForPayInAppStore(string account, string aid, string serverid, string gameid)
    {
    }

    public static void iOSClearUserInfoForPayInAppStore()
    {
    }

    public static void OnGetProductsListFromAppStore(string data, PaySevice.OnProductListHandler handler)
    {
        handler(new List<IAPProductInfo>());
    }

    public static void OnGetSnailOrderOfProduct(string data, PaySevice.OnCreateOrderHandler handler)
    {
        handler(string.Empty, string.Empty, string.Empty);
    }

    public static void OnPayForProductFinished(string data, PaySevice.OnPayHandler handler)
    {
        handler("1", string.Empty, string.Empty);
    }
}
