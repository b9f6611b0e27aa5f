/*
 * Names the callback strings under which payment results arrive: Android order, payment and
 * product-detail events, platform point-consumption, delivery and age-check events, and the iOS
 * product-list, order and pay events. The class has only public static fields and no logic. The
 * fields are not readonly, so reassigning one changes the name every later reader sees.
 */
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.UI;

public class PaymentCallbackDefine
{
	//Android对应字段
	public static string ANDROID_ON_REQUEST_APP_PRICE_RESULT = "OnAndroidRequestAppPriceResult";
    public static string ANDROID_ON_CREATE_ORDER = "onPaymentCreateOrderNo";
    public static string ANDROID_ABROAD_ON_CREATE_ORDER = "onAbroadPaymentCreateOrderNo";
    public static string ANDROID_ON_PAY_SUCCESS = "onPaySuccess";
    public static string ANDROID_ON_PAY_FAIL = "onPayFail";
    public static string ANDROID_ON_PAY_CANCEL = "onPayCancel";
    public static string ANDROID_ON_GET_SKUDETAILS_SUCESSFUL = "OnGetSkuDetailsSucessful";
    public static string ANDROID_ON_GET_SKUDETAILS_FAILURE = "OnGetSkuDetailsFailure";
	public static string PLATFORM_CALLBACK_GALVORIO_PRODUCT_DELIVER = "PLATFORM_CALLBACK_GALVORIO_PRODUCT_DELIVER";
	public static string PLATFORM_CALLBACK_GALVORIO_CONSUME_POINT_SUCCESS = "PLATFORM_CALLBACK_GALVORIO_CONSUME_POINT_SUCCESS";
	public static string PLATFORM_CALLBACK_GALVORIO_CONSUME_POINT_FAILED = "PLATFORM_CALLBACK_GALVORIO_CONSUME_POINT_FAILED";
	public static string PLATFORM_CALLBACK_GALVORIO_ONLINE_TIME_CHECK = "PLATFORM_CALLBACK_GALVORIO_ONLINE_TIME_CHECK";
	public static string PLATFORM_CALLBACK_GALVORIO_CANT_CREATE_ORDER_BY_ADULT_FALSE = "PLATFORM_CALLBACK_GALVORIO_CANT_CREATE_ORDER_BY_ADULT_FALSE";

	//IOS对应字段
	public static string IOS_ON_PRODUCT_LIST = "OnGetProductsListFromAppStore";
	public static string IOS_ON_CREATE_ORDER = "OnGetSnailOrderOfProduct";
	public static string IOS_ON_PAY = "OnPayForProductFinished";
    /// <summary>
    /// Holds the same string as IOS_ON_PAY, so UWP and iOS pay results share one callback name.
    /// </summary>
    public static string UWP_ON_PAY = "OnPayForProductFinished";
}
