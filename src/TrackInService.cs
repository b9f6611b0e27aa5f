/*
 * Forwards startup, login, crash and log-upload tracking to native SDK code. The Android path
 * calls SnailSDKUtil with a method name and a Java class name, and the iOS path calls
 * TrackServeriOS or LaunchiOS. The bAndroid and bIPhone flags are tested separately, so a call
 * does nothing when neither is set. On Android, calls that report a result first store the
 * caller's delegate in a field and then call native code. The native side later answers with a
 * message named in TrackInCallbackDefine. CreateService routes that message to a private handler,
 * which parses the parts from GetAndroidStr and invokes the stored delegate.
 */
using UnityEngine;

/// <summary>
/// Holds one delegate field per callback shape rather than one per request, so requests of the same
/// shape share a field.
/// </summary>
public class TrackInService : IPlatformService
{
    /// <summary>
    /// Receives the level parsed with int.Parse from the first part of the native trim-memory
    /// message.
    /// </summary>
    public delegate void OnTrackTrimMemoryHandler(int level); // 内存不足时回调
    /// <summary>
    /// Shared by update-info and kartun results. isSuccess comes from bool.Parse of the first part
    /// and result is the second part as text.
    /// </summary>
    public delegate void OnTrackCommonTwoParamsHandler(bool isSuccess, string result);
    /// <summary>
    /// Shared by the three log-upload methods. The third argument is int.Parse of the third message
    /// part.
    /// </summary>
    public delegate void OnTrackCommonThreeParamsHandler(bool isSuccess, string result, int type);

    /// <summary>
    /// Each field keeps only the latest delegate passed on Android. A second request of the same
    /// shape replaces it before the first answer arrives, so that answer reaches the newer
    /// delegate. Fields are not reset after a callback, so a repeated native message invokes the
    /// same delegate again.
    /// </summary>
    public OnTrackTrimMemoryHandler mOnTrackTrimMemoryHandler = null;
    public OnTrackCommonTwoParamsHandler mOnTrackCommonTwoParamsHandler = null;
    public OnTrackCommonThreeParamsHandler mOnTrackCommonThreeParamsHandler = null;

    /// <summary>
    /// Fills the message-to-handler table. Until this runs, native answers for these names have no
    /// registered handler.
    /// </summary>
    public override void CreateService()
    {
        // 内存消息警告
        RegisterHandler(TrackInCallbackDefine.ON_TRIM_MEMORY_LISTENER, OnTrimMemoryListener);
        RegisterHandler(TrackInCallbackDefine.ON_SEND_UPDATE_INFO, OnSendUpdateInfo);
        RegisterHandler(TrackInCallbackDefine.ON_SEND_KARTUN_TO_SERVER, OnSendkartunToServer);
        RegisterHandler(TrackInCallbackDefine.ON_UPLOAD_LOG_FILE, OnUploadLogFile);
        RegisterHandler(TrackInCallbackDefine.ON_UPLOAD_LOG_FILE_BY_ZIP, OnUploadLogFileByZip);
        RegisterHandler(TrackInCallbackDefine.ON_SYNC_UPLOAD_LOG_FILE_BY_ZIP, OnSyncUploadLogFileByZip);

        // Base setup runs only after all six registrations are in place.
        base.CreateService();
    }


    /** get the mediaid for track
       * @return the mediaid for track
       */
    public string AdsTrackGetMediaID()
    {
        // Stays string.Empty when neither flag is set, so callers get an empty string rather than
        // null from that case.
        string result = string.Empty;

        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            result = SnailSDKUtil.CallStaticResult<string>("getMediaID", null);
        }
        // Tested after the Android branch, so if both flags were set the iOS value would replace
        // the Android one.
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            result = LaunchiOS.iOSGetMediaID();
        }

        return result;
    }

    /**
    * 上传游戏启动数据
    * @param mediaID: 媒体ID   
    * @param account: 玩家账号   
    * @param gameid: 游戏id,网页游戏时传0    
    */
    public void AdsTrackOnStart(string mediaID, string account, string gameid)
    {
        // gameid is parsed inside each branch. int.Parse throws on null, on non-numeric text such
        // as "abc", or on values beyond int range such as "99999999999", and nothing is parsed
        // when neither flag is set. The web-game value "0" becomes 0.
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("adsOnStart", "com.renveno.mobilesdk.platform.MobileSDKUtil", mediaID, account, int.Parse(gameid));
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackADSOnStart(mediaID, account, int.Parse(gameid));
        }
    }

    /**
     * 上传游戏退出数据
     * @param mediaID: 媒体ID   
     * @param account: 玩家账号   
     * @param gameid: 游戏id,网页游戏时传0    
     */
    public void AdsTrackOnStop(string mediaID, string account, string gameid)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            // Same argument handling as AdsTrackOnStart, including the int.Parse of gameid on each
            // path.
            SnailSDKUtil.CallStaticRegister("adsOnStop", "com.renveno.mobilesdk.platform.MobileSDKUtil", mediaID, account, int.Parse(gameid));
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackADSOnStop(mediaID, account, int.Parse(gameid));
        }
    }

    /**
     * 广告效果埋码，仅在4.0.30及以下渠道联运的版本中使用，  4.0.31我方内部包因支持消息模块，不使用此方法。
     * @param eventid：消息id
     * @param mediaID: 媒体ID   
     * @param account: 玩家账号   
     * @param gameid: 游戏id,网页游戏时传0    
     */
    public void AdsTrackEvent(string eventid, string mediaID, string account, string gameid)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            // eventid passes through as a string on both paths; only gameid is converted to int.
            SnailSDKUtil.CallStaticRegister("adsEvent", "com.renveno.mobilesdk.platform.MobileSDKUtil", eventid, mediaID, account, int.Parse(gameid));
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTarckADSEvent(eventid, mediaID, account, int.Parse(gameid));
        }
    }

    /** 初始化渠道统计
     * @param 游戏id
     * @param 渠道id
     * @param 统计服务器地址
     * @param abroad: 海外版需传true   
     */
    public void MobileTrackActionInit(string gameid, string channelid, string address, bool abroad)
    {
        // Android splits setup into two native calls. actionInit gets the parsed game id and
        // channel id, and dataCollectInit gets the address and the abroad flag.
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("actionInit", "com.renveno.mobilesdk.platform.MobileSDKUtil", int.Parse(gameid), channelid);
            SnailSDKUtil.CallStaticRegister("dataCollectInit", "com.renveno.mobilesdk.platform.MobileSDKUtil", address, abroad);
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            // iOS gets the parsed game id, channel id and address, but not the abroad flag.
            TrackServeriOS.iOSTrackActionInit(int.Parse(gameid), channelid, address);
        }
    }

    /** 代码执行到登录之前，进行渠道统计的update时间统计初始化
     */
    public void MobileTrackActionOnStart()
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            // Pairs with actionOnStop in MobileTrackActionOnStop; the two calls bound the timed
            // stage on the native side.
            SnailSDKUtil.CallStaticRegister("actionOnStart", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackActionOnStart();
        }
    }

    /**
     * 代码执行到登录初始化方法之后,进行统计OnStop，对加载时间二分阶段耗时进行统计。
     */
    public void MobileTrackActionOnStop()
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("actionOnStop", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackActionOnStop();
        }
    }



    /** 标记游戏引擎初始化，在执行到unity引擎区域初始化之前调用。
	 */
    public void MobileTrackEngineStart()
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("engineStart", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackEngineStart();
        }
    }

    /**  渠道二分阶段统计，代码执行到渠道初始化之后调用  */
    public void MobileTrackInitChannel()
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("initChannelSDK", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackInitChannelSDK();
        }
    }

    /** 游戏资源加载进度条开始时调用  */
    public void MobileTrackActionActivate()
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("actionActivate", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackActionActivate();
        }
    }

    /** 游戏资源加载完成结束调用  */
    public void MobileTrackActionLaunch()
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("actionLaunch", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackActionLaunch();
        }
    }

    /// <summary>
    /// Reports a completed resource update with no arguments. Like the other markers, it only
    /// forwards the event and returns nothing.
    /// </summary>
    public void MobileTrackUpdateResSuccess()
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("updateResSuccess", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackUpdateResSuccess();
        }
    }

    /** 标记游戏资源加载结束，在下载完本地组装完成之后调用。
     * @param 是否成功
     * @param 下载耗时
     */
    public void MobileTrackActionLoadResource(bool isSuccess, int actTime)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            // isSuccess and actTime pass through unchanged; this method neither checks nor
            // converts the time value.
            SnailSDKUtil.CallStaticRegister("actionLoadResource", "com.renveno.mobilesdk.platform.MobileSDKUtil", isSuccess, actTime);
        }

        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackActionLoadResource(isSuccess, actTime);
        }
    }

    /** 标记出现创建角色信息界面时调用。
     * @param rolename 角色昵称
     * @param 是否成功
     * @param 创建角色耗时
     */
    public void MobileTrackActionCreateRole(string rolename, bool isSuccess, int actTime)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            // Android receives rolename, actTime, isSuccess, while iOS receives rolename,
            // isSuccess, actTime. Each order matches what its native method is called with here,
            // so they differ on purpose and must not be aligned with each other.
            SnailSDKUtil.CallStaticRegister("actionCreateRole", "com.renveno.mobilesdk.platform.MobileSDKUtil", rolename, actTime, isSuccess);
        }

        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackActionCreateRole(rolename, isSuccess, actTime);
        }
    }

    /** 标记登录服务器。
     * @param account 账号
     * @param roleName 角色昵称
     * @param serverId 服务器ID
     * @param serverIp 服务器地址
     * @param isSuccess 是否成功
     * @param actTime 登录耗时
     */
    public void MobileTrackActionLogin(string account, string roleName, int serverId, string serverIp, bool isSuccess, int actTime)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            // When Track is true, the Android path logs all arguments as one warning. The labels
            // and values are joined with no separators, so account "a" and serverId 7 produce
            // "accountaRoleName…ServerID7…".
            if (Track)
            {
                Debug.LogWarning("account" + account + "RoleName" + roleName + "ServerID" + serverId + "ServerIPD" + serverIp + "isSuccess" + isSuccess + "actTime" + actTime);
            }
            // serverId is sent as an int on both paths, unlike the string server ids used by other
            // tracking calls.
            SnailSDKUtil.CallStaticRegister("actionLogin", "com.renveno.mobilesdk.platform.MobileSDKUtil", account, roleName, serverId, serverIp, isSuccess, actTime);
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackActionLogin(account, roleName, serverId, serverIp, isSuccess, actTime);
        }
    }

    /** 标记进入游戏。
     */
    public void MobileTrackEnterGame()
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("enterGame", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackEnterGame();
        }
    }

    /** 退出游戏，用于标记该次游戏的可玩时间。
     * @param actTime 本次游戏时间
		 */
    public void MobileTrackActionExit(int actTime)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("actionExit", "com.renveno.mobilesdk.platform.MobileSDKUtil", actTime);
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackActionExit(actTime);
        }
    }

    /** 进入后台统计在线时长
     * @param actTime 本次游戏时间
     */
    public void MobileTrackActionOffLine(int actTime)
    {
        // Only iOS reports background time; on Android this method does nothing.
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackActionOffLine(actTime);
        }
    }

    /** 游戏心跳。
     * @param frame 用户心跳
		 */
    public void MobileTrackDeviceFrame(int frame)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            // Every call reaches native code; this method does no throttling, so the call rate is
            // set by whoever calls it.
            SnailSDKUtil.CallStaticRegister("sendDeviceFrame", "com.renveno.mobilesdk.platform.MobileSDKUtil", frame);
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackSendDeviceFrame(frame);
        }
        
    }

    /** 统计消息数据。
     * @param eventid 消息id
     * @param content 消息具体内容
		 */
    public void MobileTrackActionEvent(int eventid, string content)
    {
        // iOS only; on Android the event id and content are dropped.
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackActionEvent(eventid, content);
        }
    }

    /**
     * 内存不足警告
     */
    public void MobileTrackTrimMemory(OnTrackTrimMemoryHandler handler)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            // Stored only on Android; on iOS the handler is ignored and never invoked. Later
            // ON_TRIM_MEMORY_LISTENER messages reach this delegate through OnTrimMemoryListener.
            mOnTrackTrimMemoryHandler = handler;

            SnailSDKUtil.CallStaticRegister("unityTrimMemoryListener", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
    }

    /**
    * TLOOG初始化崩溃采集, 上传接口sdk用
    * @param errorUrl  错误码上传地址
    * @param uploadFileUrl 日志上传地址
    * @param nativeErrorUrl native错误上传地址
    * @param gameid    sdk分配给游戏的游戏id
    * @param channelName  平台联运渠道的名称
    * @param rolename 角色名
    * @param account 账号
    * @param channelid sdk分配给游戏的渠道id
     * @param enbaleSubmitPhoneNumber 平台是否有提交手机号码
     * @param gameFilePath 游戏包目录的路径
     */
    public void MobileTrackCrashInit(string errorUrl, string uploadFileUrl, string nativeErrorUrl,
        string gameid, string channelName, string rolename, string account, string channelid, bool enbaleSubmitPhoneNumber, string gameFilePath)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            // Android receives only gameid as the raw string (not parsed, unlike other calls),
            // channelName, channelid, the phone-number flag and gameFilePath. The three URLs,
            // rolename and account are used only on the iOS path.
            SnailSDKUtil.CallStaticRegister("crashInitExceptionCatcher", "com.renveno.mobilesdk.platform.MobileSDKUtil", gameid, channelName, channelid, enbaleSubmitPhoneNumber, gameFilePath);
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackCrashInit(errorUrl, uploadFileUrl, nativeErrorUrl,gameid, channelName, rolename, account, channelid, enbaleSubmitPhoneNumber, gameFilePath);
        }
    }

    /**
     * 设置账号
     * @param account
     */
    public void MobileTrackCrashSetAccount(string account)
    {
        // Each crash setter forwards one string unchanged and does no check for null or empty
        // values.
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("crashSetAccount", "com.renveno.mobilesdk.platform.MobileSDKUtil", account);
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackCrashSetAccount(account);
        }
    }

    /**
     * 设置角色名称
     * @param rolename
     */
    public void MobileTrackCrashSetRoleName(string rolename)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("crashSetRoleName", "com.renveno.mobilesdk.platform.MobileSDKUtil", rolename);
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackCrashhSetRoleName(rolename);
        }
    }

    /**
     * 设置场景id
     * @param sceneId
     */
    public void MobileTrackCrashSetSceneId(string sceneId)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("crashSetSceneId", "com.renveno.mobilesdk.platform.MobileSDKUtil", sceneId);
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackCrashSetSceneId(sceneId);
        }
    }

    /**
     * 生成本地崩溃
     */
    public void MobileTrackCrashTestNative()
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("crashTestNative", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackCrashTestNative();
        }
    }

    /**
     * 生成java崩溃
     */
    public void MobileTrackCrashTestPlatform()
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            // The Android and iOS branches call different native test methods, crashTestJava and
            // iOSTrackCrashTestIOS.
            SnailSDKUtil.CallStaticRegister("crashTestJava", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackCrashTestIOS();
        }
    }

    /**
     * 上报游戏资源升级接口 --- 在所有文件都已经下载完成之后调用。
     */
    public void MobileTrackCrashUpdateInfo(string uploadUrl, string filePath, OnTrackCommonTwoParamsHandler handler)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            // The delegate is stored before the native call, so it is in place when
            // ON_SEND_UPDATE_INFO comes back. Android sends only filePath; uploadUrl is used only
            // on iOS.
            mOnTrackCommonTwoParamsHandler = handler;

            SnailSDKUtil.CallStaticRegister("sendUpdateInfo", "com.renveno.mobilesdk.platform.MobileSDKUtil", filePath);
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackCrashSendUpdateInfo(uploadUrl, filePath);
        }
    }

    /**
     * 异步方式上传反作弊kartun文件。
     * 
     * @param uploadUrl:上传url
     * @param filePath: 文件名称
     */
    public void MobileTrackCrashKartunToServer(string uploadUrl, string filePath, OnTrackCommonTwoParamsHandler handler)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            // Writes the same field as MobileTrackCrashUpdateInfo, so if both requests are
            // pending, both answers go to this handler.
            mOnTrackCommonTwoParamsHandler = handler;

            SnailSDKUtil.CallStaticRegister("sendkartunToServer", "com.renveno.mobilesdk.platform.MobileSDKUtil", uploadUrl, filePath);
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackCrashSendKartunToServer(uploadUrl, filePath);
        }
    }

    /**
     * 上传日志文件。
     * 
     * @param uploadUrl:filename
     * @param 文件路径
     * @param fileid：文件唯一标识（无后缀名）
     * @param type: 文件类型
     */
    public void MobileTrackCrashUploadLogFile(string uploadUrl, string filename, string fileid, int type, OnTrackCommonThreeParamsHandler handler)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            // All three log-upload methods write this field. The last caller's handler receives
            // every later ON_UPLOAD_LOG_FILE, ON_UPLOAD_LOG_FILE_BY_ZIP and
            // ON_SYNC_UPLOAD_LOG_FILE_BY_ZIP answer.
            mOnTrackCommonThreeParamsHandler = handler;

            SnailSDKUtil.CallStaticRegister("uploadLogFile", "com.renveno.mobilesdk.platform.MobileSDKUtil", uploadUrl, filename, fileid, type);
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackCrashUploadLogFile(uploadUrl, filename, fileid, type);
        }
    }

    /**
     * 上传日志文件。
     * 
     * @param uploadUrl:filename
     * @param 文件路径
     * @param fileid：文件唯一标识（无后缀名）
     * @param zipsize: zip文件大小
     * @param type: 文件类型
     */
    public void MobileTrackCrashUploadLogFileByZip(string uploadUrl, string filename, string fileid, int zipsize, int type, OnTrackCommonThreeParamsHandler handler)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            mOnTrackCommonThreeParamsHandler = handler;

            // zipsize and type pass through as ints; no size check is made here.
            SnailSDKUtil.CallStaticRegister("uploadLogFileByZip", "com.renveno.mobilesdk.platform.MobileSDKUtil", uploadUrl, filename, fileid, zipsize, type);
        }
        if (Civilization.Launch.LaunchInfo.bIPhone)
        {
            TrackServeriOS.iOSTrackCrashUploadLogFileByZip(uploadUrl, filename, fileid, zipsize, type);
        }
    }

    /**
     * 同步方式上传日志文件，在停留在闪屏界面时调用。
     * 
     * @param uploadUrl:filename
     * @param 文件路径
     * @param fileid：文件唯一标识（无后缀名）
     * @param zipsize: zip文件大小
     * @param type: 文件类型
     */
    public void MobileTrackCrashSyncUploadLogFileByZip(string uploadUrl, string filename, string fileid, int zipsize, int type, OnTrackCommonThreeParamsHandler handler)
    {
        // Android only. On iOS neither the upload nor the handler storage happens, so the handler
        // is never called there.
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            mOnTrackCommonThreeParamsHandler = handler;

            SnailSDKUtil.CallStaticRegister("syncUploadLogFileByZip", "com.renveno.mobilesdk.platform.MobileSDKUtil", uploadUrl, filename, fileid, zipsize, type);
        }
    }

    // 内存不足通知
    private void OnTrimMemoryListener(string msg)
    {
        // A message is forwarded only on Android and only after MobileTrackTrimMemory stored a
        // handler; otherwise it is dropped.
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            if (mOnTrackTrimMemoryHandler != null)
            {
                // The first part must be integer text: "15" gives level 15, while an empty or
                // non-numeric part makes int.Parse throw before the delegate runs.
                string[] ss = GetAndroidStr(msg);
                mOnTrackTrimMemoryHandler(int.Parse(ss[0]));
            }
        }
    }

    private void OnSendUpdateInfo(string msg)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            if (mOnTrackCommonTwoParamsHandler != null)
            {
                string[] ss = GetAndroidStr(msg);
                // bool.Parse accepts "true" or "false" in any letter case and throws on text such
                // as "1". A message with fewer than two parts throws IndexOutOfRangeException. For
                // example, parts ["True", "ok"] call the handler with (true, "ok").
                mOnTrackCommonTwoParamsHandler(bool.Parse(ss[0]), ss[1]);
            }
        }
    }

    private void OnSendkartunToServer(string msg)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            if (mOnTrackCommonTwoParamsHandler != null)
            {
                string[] ss = GetAndroidStr(msg);
                // Parses exactly like OnSendUpdateInfo into the same shared delegate, so the
                // delegate alone cannot tell which request answered.
                mOnTrackCommonTwoParamsHandler(bool.Parse(ss[0]), ss[1]);
            }
        }
    }

    private void OnUploadLogFile(string msg)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            if (mOnTrackCommonThreeParamsHandler != null)
            {
                string[] ss = GetAndroidStr(msg);
                // Needs at least three parts with an integer third part. For example, ["false",
                // "timeout", "2"] calls the handler with (false, "timeout", 2).
                mOnTrackCommonThreeParamsHandler(bool.Parse(ss[0]), ss[1], int.Parse(ss[2]));
            }
        }
    }

    private void OnUploadLogFileByZip(string msg)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            if (mOnTrackCommonThreeParamsHandler != null)
            {
                string[] ss = GetAndroidStr(msg);
                // Same three-part parsing and shared delegate as OnUploadLogFile.
                mOnTrackCommonThreeParamsHandler(bool.Parse(ss[0]), ss[1], int.Parse(ss[2]));
            }
        }
    }

    private void OnSyncUploadLogFileByZip(string msg)
    {
        if (Civilization.Launch.LaunchInfo.bAndroid)
        {
            if (mOnTrackCommonThreeParamsHandler != null)
            {
                string[] ss = GetAndroidStr(msg);
                // Same three-part parsing. Because the synchronous zip upload shares this
                // delegate, an answer here may reach a handler set by another upload method.
                mOnTrackCommonThreeParamsHandler(bool.Parse(ss[0]), ss[1], int.Parse(ss[2]));
            }
        }
    }

}
