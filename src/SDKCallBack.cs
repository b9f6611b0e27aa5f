/*
 * Receives result strings from the Android side of the platform SDK and forwards them to the
 * inherited CallBack, each under a fixed key. Every handler first cuts its message into
 * comma-separated fields with GetAndroidStr and then passes some or all of them on. Paired
 * success, fail and cancel events share one key and differ only in the status code placed before
 * the fields. Login events take their codes from LoginStatus, while every other paired event uses
 * the nested AndroidCallBackStatus, and the two tables give different codes to the same outcome. A
 * successful login also asks the shop helper for product data once the login result has been
 * forwarded.
 */
using UnityEngine;
using System;
using Civilization.Core.Helpers;
using Civilization.Launch;
using Civilization.Launch.Helpers;
/// <summary>
/// Status codes used only by the three login callbacks; success is "2" and cancel is "0", the
/// reverse of AndroidCallBackStatus.
/// </summary>
public class LoginStatus
{
    public const string STATUS_SUCCESS = "2";
    public const string STATUS_FAIL = "1";
    public const string STATUS_CANCEL = "0";
}
public class AndroidCallBack : PlatformCallBack
{
    //初始回调
    public void OnCallbackFunc(string str)
    {
        // The init message is forwarded as received, without being parsed into fields.
        CallBack("init", str);
    }
    #region 账号系统
    //登陆成功的回调
    public void onLoginSuccessCallback(string loginSuccessStr)
    {
        // GetAndroidStr always returns at least three entries, so reading indexes 0 to 2 below
        // cannot go out of range, though the entries may be null.
        string[] stringArray = GetAndroidStr(loginSuccessStr);
        CallBack("AnySdkLoginStr", LoginStatus.STATUS_SUCCESS, stringArray[0], stringArray[1], stringArray[2]);
        //拉取当前的支付列表  对于HTML5 在openID获取后拉取 以规避列表订单处理 需将openID写入token
        if (LaunchInfo.bAndroid && Helper.shopHelper != null)
        {
            // Runs only after the login result has been handed to CallBack, and it is skipped off
            // Android or while shopHelper is still null.
            LogHelper.Log("onLoginSuccessCallback", loginSuccessStr, "Request Android ProductData()");
            Helper.shopHelper.RequestProductData();
        }
    }
    //登陆失败的回调
    public void onLoginFailCallback(string loginFailStr)
    {
        string[] stringArray = GetAndroidStr(loginFailStr);
        // Shares the success key, so one receiver tells success, failure and cancel apart by the
        // status argument alone.
        CallBack("AnySdkLoginStr", LoginStatus.STATUS_FAIL, stringArray[0], stringArray[1], stringArray[2]);
    }
    //登陆取消的回调
    public void onLoginCancelCallback(string loginCancelStr)
    {
        string[] stringArray = GetAndroidStr(loginCancelStr);
        CallBack("AnySdkLoginStr", LoginStatus.STATUS_CANCEL, stringArray[0], stringArray[1], stringArray[2]);
    }
    //注销成功
    public void onLogoutSuccessCallback(string logoutSuccessStr)
    {
        string[] stringArray = GetAndroidStr(logoutSuccessStr);
        // Logout and the handlers after it use AndroidCallBackStatus, so success is sent as "0"
        // here but as "2" on login.
        CallBack("AnySdkLogoutStr", AndroidCallBackStatus.STATUS_SUCCESS, stringArray[0]);

    }
    //注销失败
    public void onLogoutFailCallback(string logoutFailStr)
    {
        string[] stringArray = GetAndroidStr(logoutFailStr);
        CallBack("AnySdkLogoutStr", AndroidCallBackStatus.STATUS_FAIL, stringArray[0]);
    }
    //切换帐号成功
    public void onSwitchAccountSuccessCallback(string switchAccSuccessStr)
    {
        string[] stringArray = GetAndroidStr(switchAccSuccessStr);
        CallBack("AnySdkSwitchAccStr", AndroidCallBackStatus.STATUS_SUCCESS, stringArray[0]);
    }
    //切换帐号失败
    public void onSwitchAccountFailCallback(string switchAccFailStr)
    {
        string[] stringArray = GetAndroidStr(switchAccFailStr);
        CallBack("AnySdkSwitchAccStr", AndroidCallBackStatus.STATUS_FAIL, stringArray[0]);
    }
    //创建订单号的回调
    public void onPaymentCreateOrderNoCallback(string onPayOrderStr)
    {
        string[] stringArray = GetAndroidStr(onPayOrderStr);
        Debug.LogWarning("==============onPaymentCreateOrderNoCallback:" + stringArray[0]);
        // No status code is sent; only the first field, the created order number, is forwarded.
        CallBack("AnySdkCreateOnderNoStr", stringArray[0]);
    }
    #endregion

    #region 支付系统
    //支付成功的回调
    public void onPaySuccessCallback(string onPaySuccessStr)
    {
        string[] stringArray = GetAndroidStr(onPaySuccessStr);
        // All three payment outcomes use one key and forward only the first parsed field.
        CallBack("AnySdkOnPayStr", AndroidCallBackStatus.STATUS_SUCCESS, stringArray[0]);
    }
    //支付失败的回调
    public void onPayFailCallBack(string onPayFailStr)
    {
        string[] stringArray = GetAndroidStr(onPayFailStr);
        CallBack("AnySdkOnPayStr", AndroidCallBackStatus.STATUS_FAIL, stringArray[0]);
    }
    //支付取消的回调
    public void onPayCancelCallback(string onPayCancelStr)
    {
        string[] stringArray = GetAndroidStr(onPayCancelStr);
        CallBack("AnySdkOnPayStr", AndroidCallBackStatus.STATUS_CANCEL, stringArray[0]);
    }
    #endregion

    #region 账户绑定
    /// <summary>
    /// Each bind target has its own key shared by its success and fail handlers, and only the first
    /// field is forwarded.
    /// </summary>
    public void onBindMobileSuccessCallback(string onBindStr)
    {
        string[] stringArray = GetAndroidStr(onBindStr);
        CallBack("AnySdkOnBindMobile", AndroidCallBackStatus.STATUS_SUCCESS, stringArray[0]);
    }
    public void onBindMobileFailCallback(string onBindStr)
    {
        string[] stringArray = GetAndroidStr(onBindStr);
        CallBack("AnySdkOnBindMobile", AndroidCallBackStatus.STATUS_FAIL, stringArray[0]);
    }
    public void onBindEmailSuccessCallback(string onBindStr)
    {
        string[] stringArray = GetAndroidStr(onBindStr);
        CallBack("AnySdkOnBindEmail", AndroidCallBackStatus.STATUS_SUCCESS, stringArray[0]);
    }
    public void onBindEmailFailCallback(string onBindStr)
    {
        string[] stringArray = GetAndroidStr(onBindStr);
        CallBack("AnySdkOnBindEmail", AndroidCallBackStatus.STATUS_FAIL, stringArray[0]);
    }
    public void onBindAccountSuccessCallback(string onBindStr)
    {
        string[] stringArray = GetAndroidStr(onBindStr);
        CallBack("AnySdkOnBindAccount", AndroidCallBackStatus.STATUS_SUCCESS, stringArray[0]);
    }
    public void onBindAccountFailCallback(string onBindStr)
    {
        string[] stringArray = GetAndroidStr(onBindStr);
        CallBack("AnySdkOnBindAccount", AndroidCallBackStatus.STATUS_FAIL, stringArray[0]);
    }
    #endregion

    #region 推送推送功能

    //获取gcmId回调
    public void OnGetGcmIDCallback(string getGcmIDStr)
    {
        string[] stringArray = GetAndroidStr(getGcmIDStr);
        // Forwarded without a status code, like the other single-result handlers below.
        CallBack("AnySdkGetGcmIDStr", stringArray[0]);

    }

    #endregion
    #region 6.0新增功能

    public void OnfacebookInviteFriendCallback(string result)
    {
        // Logs both the raw message and the parsed first field, which helps compare input and
        // output when the parsing looks off.
        Debug.LogWarning("=====onfacebookInviteFriendCallback=====" + result);
        string[] stringArray = GetAndroidStr(result);
        Debug.LogWarning("=====onfacebookInviteFriendCallback=====" + stringArray[0]);
        CallBack("AnySdkFaceBookInviteFriendStr", stringArray[0]);
    }

    #region VKontakte
    public void OnVkShareCallback(string result)
    {
        string[] stringArray = GetAndroidStr(result);
        CallBack("AnySdkVKShareStr", stringArray[0]);
    }
    #endregion

    #region twitter
    public void OnTwitterShareCallback(string result)
    {
        string[] stringArray = GetAndroidStr(result);
        CallBack("AnySdkTwitterShareStr", stringArray[0]);
    }
    #endregion

    public void OnVkApplyFriendsCallback(string args)
    {
        string[] stringArray = GetAndroidStr(args);
        // Forwards two fields; any third field is dropped.
        CallBack("AnySdkVKApplyFriendStr", stringArray[0], stringArray[1]);
    }

    public void OnVkRequsetFriendsListCallback(string args)
    {
        string[] stringArray = GetAndroidStr(args);
        CallBack("AnySdkVKRequestFriendsListStr", stringArray[0]);
    }

    public void OnVkOnRequsetInstallFriendsListCallback(string args)
    {
        string[] stringArray = GetAndroidStr(args);
        CallBack("AnySdkVKRequestInstallFriendsListStr", stringArray[0]);
    }

    public void OnVkOnRequsetDownLoadFileCallback(string args)
    {
        string[] stringArray = GetAndroidStr(args);
        // Forwards all three padded fields.
        CallBack("AnySdkVKRequestDownLoadFileStr", stringArray[0], stringArray[1], stringArray[2]);
    }
    //扫描结果
    public void OnQrCodeCallback(string scanResult)
    {
        string[] stringArray = GetAndroidStr(scanResult);
        CallBack("AnySdkQrcodeStr", stringArray[0]);
    }
    #endregion

    #region 版本更新
    //开始更新之前先检查版本

    public void OnCheckNewVersionCallback(string json)
    {
        string[] stringArray = GetAndroidStr(json);
        // From here on, the handlers pass the whole array, so a message with more than three
        // fields reaches CallBack with every field.
        CallBack("checkNewVersionStr", stringArray);
    }
    #endregion


    #region 3.9.9后新增API
    //低内存
    public void OnUnityTrimMemoryListenerCallback(string json)
    {
        string[] stringArray = GetAndroidStr(json);
        CallBack("trimMemoryListenerStr", stringArray);
    }

    //发送升级信息
    public void OnSendUpdateInfoCallback(string json)
    {
        string[] stringArray = GetAndroidStr(json);
        CallBack("sendUpdateInfoStr", stringArray);
    }

    //上传kartun到服务器
    public void OnSendkartunToServerCallback(string json)
    {
        string[] stringArray = GetAndroidStr(json);
        CallBack("sendkartunToServerStr", stringArray);
    }

    //上传日志文件
    public void OnUploadLogFileCallback(string json)
    {
        string[] stringArray = GetAndroidStr(json);
        CallBack("uploadLogFileStr", stringArray);
    }
    //上传压缩后的日志文件
    public void OnUploadLogFileByZipCallback(string json)
    {
        string[] stringArray = GetAndroidStr(json);
        CallBack("uploadLogFileByZipStr", stringArray);
    }
    //上传同步压缩后的日志文件
    public void OnSyncUploadLogFileByZipCallback(string json)
    {
        string[] stringArray = GetAndroidStr(json);
        CallBack("syncUploadLogFileByZipStr", stringArray);
    }
    //清理后台进程完成
    public void OnClearBackgroundProcessFinishCallback(string json)
    {
        string[] stringArray = GetAndroidStr(json);
        CallBack("clearBackgroundProcessStr", stringArray);
    }


    #region 增加权限申请回调
    public void OnRequestPermissionCallback(string json)
    {
        string[] stringArray = GetAndroidStr(json);
        CallBack("requestPermissionStr", stringArray);
    }

    #endregion
    #endregion

    #region 增加选择语言回调
    public void OnDealSelectLanguageCallback(string json)
    {
        string[] stringArray = GetAndroidStr(json);
        CallBack("showSelectLanguageDialogStr", stringArray);
    }

    public void OnDealSelectLanguageAtLaunchCallback(string json)
    {
        string[] stringArray = GetAndroidStr(json);
        CallBack("showSelectLanguageDialogAtLaunchStr", stringArray);
    }
    #endregion

    #region 自定义扫描回调
    public void OnScanCallback(string json)
    {
        string[] stringArray = GetAndroidStr(json);
        CallBack("showScanStr", stringArray);
    }

    #endregion
    #region 异步获取手机网络状态回调
    public void OnGetNetworkTypeAsyncCallback(string json)
    {
        string[] stringArray = GetAndroidStr(json);
        CallBack("getNetworkTypeAsyncStr", stringArray);
    }
    #endregion
    #region 解释androidStr
    /// <summary>
    /// Strips a fixed wrapper from the message and splits the rest on commas. The result has at
    /// least three entries: missing ones are empty strings after a parse, but all three stay null
    /// when the input is null or too short.
    /// </summary>
    private string[] GetAndroidStr(string args)
    {
        // Returned unchanged, with three null entries, when the input fails the length check
        // below.
        string[] data = new string[3];
        //去除字符串中{code: }
        if (!string.IsNullOrEmpty(args) && args != null && args.Length - 11 > 0)
        {
            // Drops the first 9 characters and the last 2, which needs a length of at least 12;
            // for a 14-character input, the characters at indexes 9 to 11 are kept.
            string msg = args.Substring(9, args.Length - 11);

            //字符串分解
            string[] arry = msg.Split(',');
            // More than three fields skips padding, and the split array itself is returned with
            // its full length.
            if (arry.Length > data.Length)
            {
                return arry;
            }
            for (int i = 0; i < arry.Length; i++)
            {
                data[i] = arry[i];
            }
            // Pads the missing slots; for a body "a,b", the result is ["a", "b", ""].
            if (data.Length > arry.Length)
            {
                for (int i = arry.Length; i < data.Length; i++)
                {
                    data[i] = string.Empty;
                }
            }
        }

        return data;
    }
    #endregion
    /// <summary>
    /// Status codes for every non-login callback; the fields are static and assignable, not
    /// constants.
    /// </summary>
    public class AndroidCallBackStatus
    {
        public static string STATUS_SUCCESS = "0";
        public static string STATUS_FAIL = "1";
        public static string STATUS_CANCEL = "2";
        public static string STATUS_IGNORE = "3";
    }

}
