/*
 * Passes payment requests from game code to the native payment layer of Android, iPhone or UWP and
 * routes native answers back. CreateService ties callback names to private handlers, chosen by the
 * LaunchInfo platform flags, and then calls base.CreateService. Each public request first stores
 * the caller's delegate in one of three fields (product list, order creation or payment) and then
 * calls SnailSDKUtil, PayServeriOS or InterOp. The matching callback later reads that field, so a
 * newer request of the same kind replaces the older delegate. Orders are created first and paid
 * afterwards. The Galvorio callbacks send parsed native results to the game server or show a
 * message.
 */
using System.Collections.Generic;
using Civilization.Launch;
using Civilization.GameLogic;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.UI;
using Civilization.Lanuch;

// Main Purpose of Payment Service
//      Creation of Payment Services on iOS, Android and UWP
//      Registering of all events to be processed when payment activity occurs
//      Initializing of the payment service
//      Handling of Order Creation and Payment from iOS(appstore), Android(googleplay) and UWP(windows app store)

//Workflow
//      Client sends request to our payment server to create order app-side
//          -> Receive callback on OnCreateOrderCallback() from underlying SDK
//      Client sends serial number then starts Payment process
//          -> Receive callback on OnPayCallback() from underlying SDK

public class PaySevice : IPlatformService
{
    #region fields
    /// <summary>
    /// Receives products with their prices; on Android it is called once per product with a
    /// one-item list, and on iPhone it is passed to PayServeriOS together with the raw callback
    /// data.
    /// </summary>
    public delegate void OnProductListHandler(List<IAPProductInfo> list);
    /// <summary>
    /// On Android the three arguments are the first three fields GetAndroidStr splits out of the
    /// native callback data; on iPhone PayServeriOS receives this handler with the raw data.
    /// </summary>
    public delegate void OnCreateOrderHandler(string param1, string param2, string param3);
    /// <summary>
    /// On Android only status is filled; snailorderid and errmsg are always empty strings there.
    /// </summary>
    public delegate void OnPayHandler(string status, string snailorderid, string errmsg);

    /// <summary>
    /// Each of these three fields holds one pending caller at a time: a request overwrites it and
    /// nothing clears it after a callback, so a later callback of the same kind reaches the last
    /// stored delegate.
    /// </summary>
    private OnProductListHandler onProductListHandler;
    private OnCreateOrderHandler onCreateOrderHandler;
    private OnPayHandler onPayHandler;
    #endregion fields

    #region constructors

    public PaySevice() { }
    
    #endregion constructors

    #region methods
    /// <summary>
    /// The platform checks are separate ifs, so each flag that is set adds its own registrations;
    /// every registration happens before base.CreateService is called.
    /// </summary>
    public override void CreateService()
    {
        // 安卓注册
        if (LaunchInfo.bAndroid)
        {
            // Do register -> Do Execute( Pre-Constructed HandlerDic)
            RegisterHandler(PaymentCallbackDefine.ANDROID_ON_REQUEST_APP_PRICE_RESULT, OnAndroidRequestAppPriceResult);
            // Android and iOS share OnCreateOrderCallback, which checks the platform flags itself
            // to choose how to read the data.
            RegisterHandler(PaymentCallbackDefine.ANDROID_ON_CREATE_ORDER,             OnCreateOrderCallback);

            // 支付回调
            RegisterHandler(PaymentCallbackDefine.ANDROID_ON_PAY_SUCCESS,        OnPayCallback);
            // Success, fail and cancel all go to OnPayCallback, which cannot tell which name
            // fired; the outcome reaches the caller only as the first field of the data.
            RegisterHandler(PaymentCallbackDefine.ANDROID_ON_PAY_FAIL,           OnPayCallback);
            RegisterHandler(PaymentCallbackDefine.ANDROID_ON_PAY_CANCEL,         OnPayCallback);

            // The Galvorio callbacks use no caller delegate: their handlers parse the data and
            // then message the game server or the player directly.
            RegisterHandler(PaymentCallbackDefine.PLATFORM_CALLBACK_GALVORIO_PRODUCT_DELIVER, OnPlatformCallbackGalvorioProductDeliver);
            RegisterHandler(PaymentCallbackDefine.PLATFORM_CALLBACK_GALVORIO_CONSUME_POINT_SUCCESS, OnPlatformCallbackGalvorioConsumePointSuccess);
            RegisterHandler(PaymentCallbackDefine.PLATFORM_CALLBACK_GALVORIO_CONSUME_POINT_FAILED, OnPlatformCallbackGalvorioConsumePointFailed);
            RegisterHandler(PaymentCallbackDefine.PLATFORM_CALLBACK_GALVORIO_ONLINE_TIME_CHECK, OnPlatformCallbackGalvorioOnlineTimeCheck);
            RegisterHandler(PaymentCallbackDefine.PLATFORM_CALLBACK_GALVORIO_CANT_CREATE_ORDER_BY_ADULT_FALSE, OnPlatformCallbackGalvorioCantCreateOrderByAdultFalse);
        }

        // 苹果注册
        if (LaunchInfo.bIPhone)
        {
            // iOS registers a product-list callback here, while Android product prices arrive
            // through the app-price callback registered above.
            RegisterHandler(PaymentCallbackDefine.IOS_ON_PRODUCT_LIST,  OnGetProductsListCallback);
            RegisterHandler(PaymentCallbackDefine.IOS_ON_CREATE_ORDER,  OnCreateOrderCallback);
            RegisterHandler(PaymentCallbackDefine.IOS_ON_PAY,           OnPayCallback);
        }
        
        // Window注册
        if (LaunchInfo.bUWP)
        {

            // UWP registers only the pay callback; no order-creation callback exists for UWP.
            RegisterHandler(PaymentCallbackDefine.UWP_ON_PAY,           OnPayCallback);
        }

        base.CreateService();
    }

    
    #region UWP
    /// <summary>
    /// Stores the handler, opens a modal wait panel and passes the serial to native code; the UWP
    /// branch of OnPayCallback does not call the stored handler.
    /// </summary>
    public void UWPDoPay(string serial, OnPayHandler handler)
    {
        onPayHandler = handler;
        //打开等待窗口
        API.CommonUI.OpenWaitPanel(99999999, SystemWaitPanel.PANEL_TYPE.TYPE_TIPS_MODAL);
        InterOp.SendMessageToNative(2, serial);
    }

    #endregion

    #region Android


   
    /// <summary>
    /// 通过渠道创建订单 - 海外正式服版(注意extra的格式)
    /// </summary>
    /// <param name="serverId"></param>
    /// <param name="accountID"></param>
    /// <param name="price"></param>
    /// <param name="name"></param>
    /// <param name="extra"></param>
    /// <param name="handler"></param>
    public void ChannelCreateOrderOverseaOffical(string serverId, string accountID, string accountUid, string productId, float price,
        string name, string extra, OnCreateOrderHandler handler)
    {
        // Logged only when Track is set; the handler is reported as present or absent rather than
        // printed.
        if (Track) LogHelper.LogWarning(
            "ServerID:", serverId,
            "AccountID:", accountID,
            "exTra:", extra,
            "Handler:", handler != null);
        // Stored before the native call and regardless of platform, so it is already in place when
        // the create-order callback arrives; off Android it is stored but no order is requested.
        onCreateOrderHandler = handler;

        if (LaunchInfo.bAndroid)
        {
            // The native method name and argument order must match the Android side; the result
            // comes back through the ANDROID_ON_CREATE_ORDER callback into OnCreateOrderCallback.
            SnailSDKUtil.CallStaticRegister("createOrderOverseaOffical", null, serverId, accountID, accountUid, productId, price, name, extra);
        }
    }

    /// <summary>
    /// 通过渠道创建订单 - 正式服版(注意extra的格式)
    /// </summary>
    /// <param name="serverId"></param>
    /// <param name="accountID"></param>
    /// <param name="price"></param>
    /// <param name="name"></param>
    /// <param name="extra"></param>
    /// <param name="handler"></param>
    public void ChannelCreateOrderOffical(string serverId, string accountID, float price,
        string name, string extra, OnCreateOrderHandler handler)
    {
        if (Track) LogHelper.LogWarning(
            "ServerID:", serverId,
            "AccountID:", accountID,
            "exTra:", extra,
            "Handler:", handler != null);
        onCreateOrderHandler = handler;

        if (LaunchInfo.bAndroid)
        {
            // Same flow as the oversea variant but without accountUid and productId, calling
            // createOrderOffical instead.
            SnailSDKUtil.CallStaticRegister("createOrderOffical", null, serverId, accountID, price, name, extra);
        }
    }

    /// <summary>
    /// 通过渠道创建订单(新) - 游戏里配置了产品价格
    /// </summary>
    /// <param name="serverId"></param>
    /// <param name="accountID"></param>
    /// <param name="extra"></param>
    /// <param name="handler"></param>
    public void ChannelCreateOrderNew(string serverId, string accountID, float price, string extra, OnCreateOrderHandler handler)
    {
        if (Track) LogHelper.LogWarning(
            "ServerID:", serverId,
            "AccountID:", accountID,
            "exTra:", extra,
            "Handler:", handler != null);
        onCreateOrderHandler = handler;

        if (LaunchInfo.bAndroid)
        {
            // This variant passes a game-configured price but no product name.
            SnailSDKUtil.CallStaticRegister("createOrderNew", null, serverId, accountID, price, extra);
        }
    }

    /// <summary>
    /// 通过渠道创建订单(旧) - API动态获取产品价格并传入
    /// </summary>
    /// <param name="serverId"></param>
    /// <param name="accountID"></param>
    /// <param name="extra"></param>
    /// <param name="handler"></param>
    public void ChannelCreateOrder(string serverId, string accountID, string extra, OnCreateOrderHandler handler)
    {
        if (Track) LogHelper.LogWarning(
            "ServerID:", serverId,
            "AccountID:", accountID,
            "exTra:", extra,
            "Handler:", handler != null);
        onCreateOrderHandler = handler;

        if (LaunchInfo.bAndroid)
        {
            // The oldest variant sends no price at all; only server, account and extra reach
            // native code.
            SnailSDKUtil.CallStaticRegister("createOrder", null, serverId, accountID, extra);
        }
    }

    /// <summary>
    /// 支付
    /// </summary>
    /// <param name="serial"></param>
    public void ChannelDoPay(
        string serial,
        string productId,
        int amout,
        float price,
        string productName,
        string desc,
        string userId,
        string fontUrl,
        string backUrl,
        string token,
        string channelOrder,
        string signature,
        string extra,
        string jsonStr)
    {
        // This overload stores no handler, so the pay callback goes to whatever onPayHandler an
        // earlier request stored.
        if (LaunchInfo.bAndroid)
        {
            // Passes jsonStr as a fourteenth argument after extra; the overload without jsonStr
            // calls the same native doPay with thirteen.
            SnailSDKUtil.CallStaticRegister("doPay", null, serial, productId, amout, price, 
                productName, desc, userId, fontUrl, backUrl, token, channelOrder, signature, extra, jsonStr);
        }
    }

    /// <summary>
    /// 支付
    /// </summary>
    /// <param name="serial"></param>
    public void ChannelDoPay(
        string serial,
        string productId,
        int amout,
        float price,
        string productName,
        string desc,
        string userId,
        string fontUrl,
        string backUrl,
        string token,
        string channelOrder,
        string signature,
        string extra,
        string jsonStr,
        OnPayHandler handler)
    {
        // Sets the handler before delegating so it is in place when the pay callback arrives; it
        // is set even off Android, where no payment starts.
        onPayHandler = handler;
        ChannelDoPay(serial, productId, amout, price, productName, desc, userId, fontUrl, backUrl, token, channelOrder, signature, extra, jsonStr);
    }
    
    /// <summary>
    /// 支付
    /// </summary>
    /// <param name="serial"></param>
    public void ChannelDoPay(
        string serial,
        string productId,
        int amout,
        float price,
        string productName,
        string desc,
        string userId,
        string fontUrl,
        string backUrl,
        string token,
        string channelOrder,
        string signature,
        string extra)
    {
        if (LaunchInfo.bAndroid)
        {
            // Same native doPay call as the jsonStr overload, with that last argument left off.
            SnailSDKUtil.CallStaticRegister("doPay", null, serial, productId, amout, price, 
                productName, desc, userId, fontUrl, backUrl, token, channelOrder, signature, extra);
        }
    }

    /// <summary>
    /// 支付
    /// </summary>
    /// <param name="serial"></param>
    public void ChannelDoPay(
        string serial,
        string productId,
        int amout,
        float price,
        string productName,
        string desc,
        string userId,
        string fontUrl,
        string backUrl,
        string token,
        string channelOrder,
        string signature,
        string extra,
        OnPayHandler handler)
    {
        // Handler-storing wrapper of the overload without jsonStr, with the same ordering as the
        // jsonStr wrapper above.
        onPayHandler = handler;
        ChannelDoPay(serial, productId, amout, price, productName, desc, userId, fontUrl, backUrl, token, channelOrder, signature, extra);
    }

    // 华为渠道消耗补偿
    public void ConsumeGalvoRioPoint(string purchaseToken)
    {
        if (LaunchInfo.bAndroid)
        {
            // On Android this passes the purchase token to native ConsumeGalvoRioPoint; on other
            // platforms the method does nothing.
            SnailSDKUtil.CallStaticRegister("ConsumeGalvoRioPoint", null, purchaseToken);
        }
    }

    #region GooglePlay

    /// <summary>
    /// 获取安卓商店产品价格
    /// </summary>
    /// <param name="pids"></param>
    /// <param name="types"></param>
    public void GetAndroidProductPrice(string pids, string types, OnProductListHandler handler)
    {
        // Unlike the iOS methods, the handler is stored before the platform check, so it is
        // replaced on every platform.
        onProductListHandler = handler;

        if (LaunchInfo.bAndroid)
        {
            // pids and types go through unchanged; prices come back as a JSON array handled by
            // OnAndroidRequestAppPriceResult.
            SnailSDKUtil.CallStaticRegister("GetProductPrice", null, pids, types);
        }
    }

    #endregion GooglePlay

    #endregion Android

    #region iOS

    /// <summary>
    /// 初始化计费功能
    /// </summary>
    /// <param name="appid"></param>
    public void iOSInitPayFunction(string appid)
    {
        if (LaunchInfo.bIPhone)
        {
            // Forwards the app id only on iPhone; elsewhere nothing happens.
            PayServeriOS.InitPayFunctionForiOS(appid);
        }
    }

    /// <summary>
    /// 获取AppStore产品列表, ios内购先要获取产品列表
    /// </summary>
    /// <param name="pids"></param>
    public void iOSGetProductsList(string pids, OnProductListHandler handler)
    {
        if (LaunchInfo.bIPhone)
        {
            // The assignment sits inside the platform check, so on other platforms the earlier
            // handler is kept.
            onProductListHandler = handler;

            // The answer arrives through IOS_ON_PRODUCT_LIST into OnGetProductsListCallback.
            PayServeriOS.iOSGetProductsList(pids);
        }
    }

    /// <summary>
    /// 请求创建订单
    /// </summary>
    /// <param name="aID"></param>
    /// <param name="cID"></param>
    /// <param name="serverID"></param>
    /// <param name="productID"></param>
    public void iOSCreateOrder(string aID, string cID, string serverID, string productID, OnCreateOrderHandler handler)
    {
        if (LaunchInfo.bIPhone)
        {
            onCreateOrderHandler = handler;

            // The order answer comes back through IOS_ON_CREATE_ORDER into OnCreateOrderCallback,
            // which hands the data and handler to PayServeriOS.
            PayServeriOS.iOSGetSnailOrder(aID, cID, serverID, productID);
        }
    }

    /// <summary>
    /// 产品购买, ios内购要先创建订单再请求购买
    /// </summary>
    /// <param name="productID"></param>
    /// <param name="gameServerID"></param>
    /// <param name="snailOrderID"></param>
    /// <param name="extend"></param>
    public void iOSDoPay(string productID, string gameServerID, string snailOrderID, string acoountID, string extend)
    {
        if (LaunchInfo.bIPhone)
        {
            // This overload keeps whatever onPayHandler is already stored.
            PayServeriOS.iOSPayForProduct(productID, gameServerID, snailOrderID, acoountID, extend);
        }
    }


    /// <summary>
    /// 产品购买, ios内购要先创建订单再请求购买
    /// </summary>
    /// <param name="productID"></param>
    /// <param name="gameServerID"></param>
    /// <param name="snailOrderID"></param>
    /// <param name="extend"></param>
    public void iOSDoPay(string productID, string gameServerID, string snailOrderID, string acoountID, string extend,
        OnPayHandler handler)
    {
        if (LaunchInfo.bIPhone)
        {
            // The handler is set only on iPhone, just before the purchase call, so other platforms
            // keep the earlier one.
            onPayHandler = handler;
            PayServeriOS.iOSPayForProduct(productID, gameServerID, snailOrderID, acoountID, extend);
        }
    }
    
    public void iOSSaveUserInfoForPayInAppStore(string account, string aid, string serverid, string gameid)
    {
        if (LaunchInfo.bIPhone)
        {
            // Pass-through to PayServeriOS on iPhone only, like the clear method below.
            PayServeriOS.iOSSaveUserInfoForPayInAppStore(account, aid, serverid, gameid);
        }
    }

    public void iOSClearUserInfoForPayInAppStore()
    {
        if (LaunchInfo.bIPhone)
        {
            PayServeriOS.iOSClearUserInfoForPayInAppStore();
        }
    }

    #endregion iOS

    #region CallBack

    /// <summary>
    /// 苹果获取产品列表信息
    /// </summary>
    /// <param name="data"></param>
    private void OnGetProductsListCallback(string data)
    {
        // The message is logged on every platform, before the platform check.
        LogHelper.Log(API.StringHelper.StringBuilder("TTT OnGetProductsListCallback"));
        // Parsing the App Store data is left to PayServeriOS, which also receives the handler;
        // without a handler the data is ignored.
        if (LaunchInfo.bIPhone && isDelegateNotEmpty(onProductListHandler))
        {
            PayServeriOS.OnGetProductsListFromAppStore(data, onProductListHandler);
        }
    }

    //调用下单需要传传递值 param1 cpOrderID, param2 guID,param 3 sName
    /// <summary>
    /// 创建订单回调
    /// </summary>
    /// <param name="data"></param>
    private void OnCreateOrderCallback(string data)
    {
        // Android and iPhone are checked separately; on Android GetAndroidStr must yield at least
        // three fields, since fewer would make the indexing below throw.
        if (LaunchInfo.bAndroid && isDelegateNotEmpty(onCreateOrderHandler))
        {
            var result = GetAndroidStr(data);

            // For example, with fields a, b and c the handler is called as (a, b, c); any further
            // fields are ignored.
            onCreateOrderHandler.Invoke(result[0], result[1], result[2]);
        }

        if (LaunchInfo.bIPhone && isDelegateNotEmpty(onCreateOrderHandler))
        {
            PayServeriOS.OnGetSnailOrderOfProduct(data, onCreateOrderHandler);
        }
    }

    /// <summary>
    /// 安卓获取应用价格结果
    /// </summary>
    /// <param name="result"></param>
    private void OnAndroidRequestAppPriceResult(string result)
    {
        if (LaunchInfo.bAndroid)
        {
            // A result that is not a JSON array is ignored without calling the handler.
            LitJson.JsonData jsonResult = LitJson.JsonMapper.ToObject(result);

            if (jsonResult.IsArray)
            {
                int len = jsonResult.Count;
                for (int i = 0; i < len; ++i)
                {
                    // A new list is built inside the loop, so the handler runs once per product
                    // with a one-item list: an array of three products gives three calls, not one
                    // call with three items.
                    List<IAPProductInfo> ipList = new List<IAPProductInfo>();

                    // Each element must have PRODUCTID and PRICE keys; the other three
                    // IAPProductInfo fields are left empty.
                    string pid = jsonResult[i]["PRODUCTID"].ToString();
                    string price = jsonResult[i]["PRICE"].ToString();

                    IAPProductInfo ipInfo = new IAPProductInfo(pid, string.Empty, string.Empty, price, string.Empty);

                    ipList.Add(ipInfo);

                    if (onProductListHandler != null)
                    {
                        onProductListHandler(ipList);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 支付回调
    /// </summary>
    /// <param name="data"></param>
    private void OnPayCallback(string data)
    {
        if (LaunchInfo.bAndroid && isDelegateNotEmpty(onPayHandler))
        {
            // Only the first field reaches the handler, as status; which of success, fail or
            // cancel fired is carried only by that value.
            var result = GetAndroidStr(data);

            onPayHandler(result[0], string.Empty, string.Empty); // 整个过程不建立snailOrderID，直接通信
        }

        if (LaunchInfo.bIPhone && isDelegateNotEmpty(onPayHandler))
        {
            // iPhone data is parsed by PayServeriOS, which also gets the handler to call.
            PayServeriOS.OnPayForProductFinished(data, onPayHandler);
        }

        // UWP is checked, but nothing is called here, so the handler stored by UWPDoPay is not
        // invoked.
        if (LaunchInfo.bUWP && isDelegateNotEmpty(onPayHandler))
        {
            //  这里不需要做什么，收到回调后，服务器会收到支付通知，刷新服务器即可
        }
    }

    #region GalvoRio


    /// <summary>
    /// 华为支付成功,发货成功回调
    /// </summary>
    /// <param name="data"></param>
    private void OnPlatformCallbackGalvorioProductDeliver(string data)
    {
        if (LaunchInfo.bAndroid)
        {
            var result = GetAndroidStr(data);

            // The data must split into exactly four fields, read as signature, purchase token,
            // delivery status and amount; any other count sends nothing.
            if (result != null && result.Length == 4)
            {
                string signature = result[0];
                string purchaseToken = result[1];
                string deliverStatus = result[2];
                string amount = result[3];

                VarStore vs = VarStore.CreateVarStore();
                // Values are added in a fixed order: the protocol id first, then the three
                // strings, then the amount converted to an int.
                vs.AddInt((int)SandBoxDefine.PLATFORM_PROTOCOL.PlATFORM_CALLBACK_GALVORIO_PRODUCT_DELIVER);
                vs.AddString(signature);
                vs.AddString(purchaseToken);
                vs.AddString(deliverStatus);
                vs.AddInt(amount.IntParse());

                // Sent under the shared platform-callback command; the protocol id added first
                // tells which callback it is.
                Helper.Net.SendCustom((int)CommandID.CMD_GAME_PLATFORM_CALLBACK, vs);
            }
        }
    }

    /// <summary>
    /// 华为消费积分成功回调
    /// </summary>
    /// <param name="data"></param>
    private void OnPlatformCallbackGalvorioConsumePointSuccess(string data)
    {
        if (LaunchInfo.bAndroid)
        {
            var result = GetAndroidStr(data);

            // Exactly two fields are required; the first is not read and only the purchase token
            // is sent.
            if (result != null && result.Length == 2)
            {
                string purchaseToken = result[1];
             
                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt((int)SandBoxDefine.PLATFORM_PROTOCOL.PlATFORM_CALLBACK_GALVORIO_CONSUME_POINT_SUCCESS);
                vs.AddString(purchaseToken);

                Helper.Net.SendCustom((int)CommandID.CMD_GAME_PLATFORM_CALLBACK, vs);
            }
        }
    }

    /// <summary>
    /// 华为消费积分失败回调
    /// </summary>
    /// <param name="data"></param>
    private void OnPlatformCallbackGalvorioConsumePointFailed(string data)
    {
  
    }

    /// <summary>
    /// 华为在线时长校验成功回调
    /// </summary>
    /// <param name="data"></param>
    private void OnPlatformCallbackGalvorioOnlineTimeCheck(string data)
    {
        if (LaunchInfo.bAndroid)
        {
            var result = GetAndroidStr(data);

            // 一定要拿到3个数值才做判定，否则不予没做
            if (result != null && result.Length == 3)
            {
                // Game time, read as local time, decides both the weekend and the night checks.
                System.DateTime curDateTime = API.GameTime.GetLocalDataTime;
                // The second field is the check result and the third the minutes played; the first
                // field is not read.
                int mCheckResult = result[1].IntParse();
                int lMinute = result[2].IntParse();
                bool bIsWeekend = false;
                bool bIsPeriod = false;
                

                //计算时段
                if (curDateTime.DayOfWeek == System.DayOfWeek.Sunday || curDateTime.DayOfWeek == System.DayOfWeek.Saturday)
                {
                    // Saturday and Sunday count as weekend, which lifts the limit from 90 to 180
                    // minutes.
                    bIsWeekend = true;
                }

                // Night is any hour from 22 through 7, for example 22:00 is night but 8:00 is
                // not.
                if (curDateTime.Hour >= 22 || curDateTime.Hour < 8)
                {
                    bIsPeriod = true;
                }


                // mCheckResult 为 0 表示不通过
                if (mCheckResult == 0)
                {
                    // The checks run in order and stop at the first match: weekday over 90
                    // minutes, then over 180 on any day, then night hours. For example, Saturday
                    // at 15:00 with 120 minutes shows nothing, Tuesday with 100 minutes hits the
                    // first branch, and Sunday at 23:00 with 30 minutes hits the night branch.
                    // Every branch shows the same message, with TipsCallBack attached.
                    if (!bIsWeekend && lMinute > 90)
                    {
                        API.CommonUI.ShowMsgBox(API.Text.GetSysString("ErrorCode55011"), MessageBoxType.OK, TipsCallBack, null, TipsCallBack);
                        LogHelper.Log("1.5hour limit!!!", lMinute);
                    }
                    else if (lMinute > 180)
                    {
                        API.CommonUI.ShowMsgBox(API.Text.GetSysString("ErrorCode55011"), MessageBoxType.OK, TipsCallBack, null, TipsCallBack);
                        LogHelper.Log("3hour limit!!!", lMinute);
                    }
                    else if (bIsPeriod)
                    {
                        API.CommonUI.ShowMsgBox(API.Text.GetSysString("ErrorCode55011"), MessageBoxType.OK, TipsCallBack, null, TipsCallBack);
                        LogHelper.Log("Period limit!!!", curDateTime.Hour);
                    }                  
                }
            }
        }
    }

    /// <summary>
    /// Ignores its argument and always goes back to login.
    /// </summary>
    void TipsCallBack(VarStore var)
    {
        //返回登录
        API.Setting.BackToLogin();
    }


    /// <summary>
    /// 华为在线时长校验不允许创建订单回调
    /// </summary>
    /// <param name="data"></param>
    private void OnPlatformCallbackGalvorioCantCreateOrderByAdultFalse(string data)
    {
        // Runs on any platform and ignores data; it only shows a system text.
        string strMsg = API.Text.GetSysString("ErrorCode96015");

        API.CommonUI.ShowSystemText(strMsg, Civilization.Lanuch.SystemText.SystemType.Text, false);
    }



    #endregion GalvoRio

    #endregion CallBack
   

    
    #endregion methods
}
