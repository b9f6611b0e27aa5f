using UnityEngine;

/// <summary>
/// Command names sent to or received from native platform code; each value must match the native
/// side exactly, character for character, or the call silently finds no handler.
/// </summary>
public class MethodDefine
{
    #region Common method

    /// <summary>
    /// The init.
    /// </summary>
    public const string INIT = "init";

    #endregion Common method



    #region AnySdk method

    /// <summary>
    /// The any sdk login string.
    /// </summary>
    public const string ANYSDK_LOGIN_STR = "AnySdkLoginStr";

    /// <summary>
    /// The any sdk log out string.
    /// </summary>
    public const string ANYSDK_LOGOUT_STR = "AnySdkLogoutStr";

    /// <summary>
    /// The any sdk switch ACC string.
    /// </summary>
    public const string ANYSDK_SWITCHACC_STR = "AnySdkSwitchAccStr";

    /// <summary>
    /// The any sdk createorder string.
    /// </summary>
    public const string ANYSDK_CREATEORDER_STR = "AnySdkCreateOnderNoStr";

    /// <summary>
    /// The any sdk on pay string.
    /// </summary>
    public const string ANYSDK_ONPAY_STR = "AnySdkOnPayStr";

    /// <summary>
    /// The any sdk on bind mobile.
    /// </summary>
    public const string ANYSDK_ONBIND_MOBILE_STR = "AnySdkOnBindMobile";

    /// <summary>
    /// The any sdk on bind email.
    /// </summary>
    public const string ANYSDK_ONBIND_EMAIL_STR = "AnySdkOnBindEmail";

    /// <summary>
    /// The any sdk on bind account.
    /// </summary>
    public const string ANYSDK_ONBIND_ACC_STR = "AnySdkOnBindAccount";

    /// <summary>
    /// The any sdk get gcm i d string.
    /// </summary>
    public const string ANYSDK_GETGCMID_STR = "AnySdkGetGcmIDStr";

    /// <summary>
    /// The any sdk face book invite friend string.
    /// </summary>
    public const string ANYSDK_FACEBOOKINVITEFRIEND_STR = "AnySdkFaceBookInviteFriendStr";


    /// <summary>
    /// The any sdk vk share string.
    /// </summary>
    public const string ANYSDK_VKSHARE_STR = "AnySdkVKShareStr";


    /// <summary>
    /// The any sdk twitter share string.
    /// </summary>
    public const string ANYSDK_TWITTERSHARE_STR = "AnySdkTwitterShareStr";

    /// <summary>
    /// The any sdk vk apply friend string.
    /// </summary>
    public const string ANYSDK_VKAPPLYFRIENDS_STR = "AnySdkVKApplyFriendStr";

    /// <summary>
    /// The any sdk vk request friends list string.
    /// </summary>
    public const string ANYSDK_VKREQUESTFRIENDSLIST_STR = "AnySdkVKRequestFriendsListStr";

    /// <summary>
    /// The any sdk vk request install friends list string.
    /// </summary>
    public const string ANYSDK_VKREQUESTINSTALLFRIENDSLIST_STR = "AnySdkVKRequestInstallFriendsListStr";


    /// <summary>
    /// The any sdk vk request down load file string.
    /// </summary>
    public const string ANYSDK_VKREQUESTDOWNLOADFILE_STR = "AnySdkVKRequestDownLoadFileStr";

    /// <summary>
    /// The any sdk qr code string.
    /// </summary>
    public const string ANYSDK_QRCODE_STR = "AnySdkQrcodeStr";

    #endregion AnySdk method

    #region Android mode method

    //Android main activity class name
    public const string ANDROID_JAVA_MAINACTIVITY = "com.renveno.anysdk.MainActivity";
    //Android unity player class name
    public const string ANDROID_JAVA_UNITYPLAYER = "com.unity3d.player.UnityPlayer";
    //Android unity player object name
    public const string ANDROID_UNITYPLAYER_OBJECT = "currentActivity";
    //Android unity player object name
    public const string INIT_GAME_OBJECT = "initGameObject";
    //Android game engine get channel name 
    public const string GET_CHANNEL_NAME = "getChannelUniqueName";
    //Android game engine get channel adress Id 
    public const string GET_CHANNEL_ADRESSID = "getChannelAdressId";
    //Android game engine get channel AnySdk Id 
    public const string GET_CHANNEL_ANYSDK = "getChannelAnySDK";
    /// <summary>
    /// The string value differs from the constant name; the value is what native code sees, so keep
    /// it as is.
    /// </summary>
    public const string SET_DEBUG_MODE = "setDebugModel";
    //Android game engine get media id
    public const string GET_MEDIA_ID = "getMediaID";
    //Android game engine get channel login 
    public const string CHANNEL_LOGIN = "login";
    //Android game engine get channel login out 
    public const string CHANNEL_LOGOUT = "logout";
    //Android game engine get channel login payment
    public const string CHANNEL_DO_PAY = "doPay";
    //Android game engine  create order
    public const string CHANNEL_CREATE_ORDER = "createOrder";
    //Android game engine exit game
    public const string CHANNEL_EXIT_GAME = "callExitGame";
    //Android game engine has checked whether the switch account function
    public const string CHANNEL_HAS_SWITCH_ACCOUNT = "hasSwitchAccount";
    //Android game engine call
    public const string CHANNEL_SWITCH_ACCOUNT = "switchAccount";
    //Android game engine subminiate account 
    public const string CHANNEL_SUBMINT_LOGIN = "callectSubmitLogin";
    //Android game engine create role 
    public const string CHANNEL_CREATE_ROLE = "callCreateRoleFunction";
    //Android game engine role level uping 
    public const string CHANNEL_ROLE_LEVELUP = "callRoleLevelUpFunction";
    //Android game engine jump into the channel 's barter 
    public const string CHANNEL_ENTER_USERCENTER = "enterUserCenterFunction";
    //Android game engine send task
    public const string CHANNEL_ROLE_SUBMIT_TASK = "roleSubmitTaskFunction";
    //Android game engine role cost
    public const string CHANNEL_ROLE_COST = "roleCostFunction";
    //Android game engine role rank
    public const string CHANNEL_ROLE_RANK = "roleRankFunction";
    //Android game engine get friends number
    public const string CHANNEL_FRIEND_NUMBER = "friendNumFunction";
    //Android game engine get launch success
    public const string CHANNEL_LAUNCH_SUCCESS = "launchSuccessFunction";
    //Android game engine  launch fail
    public const string CHANNEL_LAUNCH_FAIL = "launchFailFunction";
    //Android game engine move file to
    public const string MOVE_FILE_TO = "moveFileTo";

    /// <summary>
    /// The set window brightness.
    /// </summary>
    public const string SET_WINDOW_BRIGHTNESS = "setWindowBrightness";

    /// <summary>
    /// The get window brightness.
    /// </summary>
    public const string GET_WINDOW_BRIGHTNESS = "getWindowBrightness";

    /// <summary>
    /// The set screen brightness.
    /// </summary>
    public const string SET_SCREEN_BRIGHTNESS = "setScreenBrightness";

    /// <summary>
    /// The get screen brightness.
    /// </summary>
    public const string GET_SCREEN_BRIGHTNESS = "getScreenBrightness";

    /// <summary>
    /// The set close CG video.
    /// </summary>
    public const string SET_CLOSE_CGVIDEO = "setCloseCGVideo";

    /// <summary>
    /// The set toast location.
    /// </summary>
    public const string SET_TOAST_LOCATION = "setToastLocation";

    /// <summary>
    /// The set CG start.
    /// </summary>
    public const string SET_CGSTART = "setCGStart";

    /// <summary>
    /// The set CG end.
    /// </summary>
    public const string SET_CGEND = "setCGEnd";

    /// <summary>
    /// The android on close CG video.
    /// </summary>
    public const string ON_CLOSE_CGVIDEO = "onCloseCGVideo";

    /// <summary>
    /// The get gcmID.
    /// </summary>
    public const string GET_GCMID = "getGcmID";

    /// <summary>
    /// The start google GCM service.
    /// </summary>
    public const string START_GOOGLE_GCMSERVICE = "startGoogleGCMService";

    /// <summary>
    /// The get over sea channelId.
    /// </summary>
    public const string GET_OVERSEA_CHANNELID = "getOverSeaChannelId";

    /// <summary>
    /// The overseas get phone deviceID.
    /// </summary>
    public const string GET_PHONE_DEVICEID = "getPhoneDeviceID";

    /// <summary>
    /// The overseas open browser.
    /// </summary>
    public const string OVERSEA_OPEN_BROWSER = "openBrowser";

    /// <summary>
    /// The overseas show notice.
    /// </summary>
    public const string SHOW_NOTICE = "showNotice";

    /// <summary>
    /// The overseas dismiss notice.
    /// </summary>
    public const string DISMISS_NOTICE = "dismissNotice";

    /// <summary>
    /// The overseas share FB local image.
    /// </summary>
    public const string SHARE_FBLOCALIMAGE = "shareFBLocalImage";

    /// <summary>
    /// The overseas share FB text.
    /// </summary>
    public const string SHARE_FBTEXT = "shareFBText";

    /// <summary>
    /// The overseas face book invite friend.
    /// </summary>
    public const string FACEBOOK_INVITEFRIEND = "facebookInviteFriend";

    /// <summary>
    /// The android send google play award to player.
    /// </summary>
    public const string UNLOCK_GOOGLEAWARD = "unLockGoogleAward";

    /// <summary>
    /// The overseas show achievments.
    /// </summary>
    public const string ONSHOW_ACHIEVEMENTS = "onShowAchievements";

    /// <summary>
    /// The vk share.
    /// </summary>
    public const string VK_SHARE = "vkShare";

    /// <summary>
    /// The twitter share.
    /// </summary>
    public const string TWITTER_SHARE = "twitterShare";

    ////////Normal/////////

    /// <summary>
    /// The get system language.
    /// </summary>
    public const string GET_SYSTEMLANGUAGE = "getSystemLanguage";

    /// <summary>
    /// The re start main game.
    /// </summary>
    public const string RESTART_MAINGAME = "reStartMainGame";

    /// <summary>
    /// The set billinglanguage.
    /// </summary>
    public const string SETBILLINGLANGUAGE = "setBillingLanguage";

    /// <summary>
    /// The call vip level up function.
    /// </summary>
    public const string CALL_VIPLEVELUP_FUNCTION = "callVipLevelUpFunction";

    /// <summary>
    /// The call action ads event function.
    /// </summary>
    public const string CALL_ACTIONADSEVENT_FUNCTION = "callActionAdsEventFunction";


    /// <summary>
    /// The vk apply friend.
    /// </summary>
    public const string APPLY_VKFRIENDS = "applyVkFriends";

    /// <summary>
    /// The vk request install friends list.
    /// </summary>
    public const string REQUEST_VKINSTALLFRIENDSLIST = "requestVkInstallFriendsList";

    /// <summary>
    /// The vk request friends list.
    /// </summary>
    public const string REQUEST_VKFRIENDSLIST = "requestVkFriendsList";

    /// <summary>
    /// The vk down load img file.
    /// </summary>
    public const string DOWNLOAD_IMGFILE = "downLoadImgFile";

    /// <summary>
    /// The glink start home.
    /// </summary>
    public const string GLINK_STARTHOME = "glinkStartHome";

    /// <summary>
    /// The enter bind email button.
    /// </summary>
    public const string ENTER_BINDEMAIL_BUTTON = "enterBindEmailButton";

    /// <summary>
    /// The enter modify password button.
    /// </summary>
    public const string ENTER_MODIFYPWD_BUTTON = "enterModifyPwdButton";

    /// <summary>
    /// The enter custom service button.
    /// </summary>
    public const string ENTER_CUSTOMSERVICE_BUTTON = "enterCustomServiceButton";

    /// <summary>
    /// The control Oversea FloatView.
    /// </summary>
    public const string CONTROL_OVERSEA_FLOATVIEW = "controlOverseaFloatView";

    /// <summary>
    /// The start qr code.
    /// </summary>
    public const string START_QRCODE = "startQrCode";

    /// <summary>
    /// The check new version string.
    /// </summary>
    public const string CHECK_NEW_VERSION_STR = "checkNewVersionStr";

    /// <summary>
    /// The send update info string.
    /// </summary>
    public const string SEND_UPDATE_INFO_STR = "sendUpdateInfoStr";

    /// <summary>
    /// The send kartun to server string.
    /// </summary>
    public const string SEND_KARTUN_TO_SERVER_STR = "sendkartunToServerStr";

    /// <summary>
    /// The up load log file string.
    /// </summary>
    public const string UP_LOAD_LOG_FILE_STR = "uploadLogFileStr";

    /// <summary>
    /// The up load log file by zip string.
    /// </summary>
    public const string UP_LOAD_LOG_FILE_BY_ZIP_STR = "uploadLogFileByZipStr";

    /// <summary>
    /// The sync upload logfile zip string.
    /// </summary>
    public const string SYNC_UPLOAD_LOGFILE_ZIP_STR = "syncUploadLogFileByZipStr";

    /// <summary>
    /// The unity trim memory string.
    /// </summary>
    public const string UNITY_TRIM_MEMORY_STR = "trimMemoryListenerStr";

    /// <summary>
    /// The request permission string.
    /// </summary>
    public const string REQUEST_PERMISSION_STR = "requestPermissionStr";

    /// <summary>
    /// The clear background process string.
    /// </summary>
    public const string CLEAR_BACKGROUND_PROCESS_STR = "clearBackgroundProcessStr";

    /// <summary>
    /// The show select language dialog string.
    /// </summary>
    public const string SHOW_SELECT_LANGUAGE_DIALOG_STR = "showSelectLanguageDialogStr";

    /// <summary>
    /// The show select language launch string.
    /// </summary>
    public const string SHOW_SELECT_LANGUAGE_LAUNCH_STR = "showSelectLanguageDialogAtLaunchStr";

    /// <summary>
    /// The start scan.
    /// </summary>
    public const string SHOW_SCAN_STR = "showScanStr";

    /// <summary>
    /// The Get network type Async.
    /// </summary>
    public const string GET_NET_WORK_TYPE_STR = "getNetworkTypeAsyncStr";

    #endregion Android Method

    #region Android MobileSDK Class Define

    /// <summary>
    /// The call android class.
    /// </summary>
    public const string CALL_ANDROID_CLASS = "com.snail.mobilesdk.platform.MobileSDKUtil";

    /// <summary>
    /// The check new version.
    /// </summary>
    public const string CHECK_NEW_VERSION = "checkNewVersion";

    /// <summary>
    /// The check new version no callback.
    /// </summary>
    public const string CHECK_NEW_VERSION_NO_CALLBACK = "checkNewVersionNoCallback";

    /// <summary>
    /// The ads on start.
    /// </summary>
    public const string ADS_ONSTART = "adsOnStart";

    /// <summary>
    /// The ads on stop.
    /// </summary>
    public const string ADS_ONSTOP = "adsOnStop";

    /// <summary>
    /// The ads on event.
    /// </summary>
    public const string ADS_ONEVENT = "adsEvent";

    /// <summary>
    /// The action init.
    /// </summary>
    public const string ACTION_INIT = "actionInit";

    /// <summary>
    /// The action activate.
    /// </summary>
    public const string ACTION_ACTIVATE = "actionActivate";

    /// <summary>
    /// The action launch.
    /// </summary>
    public const string ACTION_LAUNCH = "actionLaunch";

    /// <summary>
    /// The action load resource.
    /// </summary>
    public const string ACTION_LOAD_RESOURCE = "actionLoadResource";

    /// <summary>
    /// The action login.
    /// </summary>
    public const string ACTION_LOGIN = "actionLogin";

    /// <summary>
    /// The action create role.
    /// </summary>
    public const string ACTION_CREATE_ROLE = "actionCreateRole";

    /// <summary>
    /// The action on stop.
    /// </summary>
    public const string ACTION_ON_STOP = "actionOnStop";

    /// <summary>
    /// The action on start.
    /// </summary>
    public const string ACTION_ON_START = "actionOnStart";

    /// <summary>
    /// The action exit.
    /// </summary>
    public const string ACTION_EXIT = "actionExit";

    /// <summary>
    /// The action enter game.
    /// </summary>
    public const string ACTION_ENTER_GAME = "enterGame";

    /// <summary>
    /// The action send device frame.
    /// </summary>
    public const string ACTION_SEND_DEVICE_FRAME = "sendDeviceFrame";

    /// <summary>
    /// The crash init.
    /// </summary>
    public const string CRASH_INIT = "crashInitExceptionCatcher";

    /// <summary>
    /// The crash set account.
    /// </summary>
    public const string CRASH_SET_ACCOUNT = "crashSetAccount";

    /// <summary>
    /// The crash set role name.
    /// </summary>
    public const string CRASH_SET_ROLENAME = "crashSetRoleName";

    /// <summary>
    /// The crash set scene id.
    /// </summary>
    public const string CRASH_SET_SCENEID = "crashSetSceneId";

    /// <summary>
    /// The crash test java.
    /// </summary>
    public const string CRASH_TEST_JAVA = "crashTestJava";

    /// <summary>
    /// The crash test native.
    /// </summary>
    public const string CRASH_TEST_NATIVE = "crashTestNative";

    /// <summary>
    /// The sendUpdateInfo
    /// </summary>
    public const string SEND_UPDATE_INFO = "sendUpdateInfo";

    /// <summary>
    /// The sendKartunToServer.
    /// </summary>
    public const string SEND_KARTUN_TO_SERVER = "sendkartunToServer";

    /// <summary>
    /// the upload log file
    /// </summary>
    public const string UP_LOAD_LOG_FILE = "uploadLogFile";

    /// <summary>
    /// The up load log file by zip.
    /// </summary>
    public const string UP_LOAD_LOG_FILE_BY_ZIP = "uploadLogFileByZip";

    /// <summary>
    /// The sync upload logfile zip.
    /// </summary>
    public const string SYNC_UPLOAD_LOGFILE_ZIP = "syncUploadLogFileByZip";

    /// <summary>
    /// The set notification.
    /// </summary>
    public const string SET_NOTIFICATION = "setNotification";

    /// <summary>
    /// The notifyAt.
    /// </summary>
    public const string NOTIFYAT = "notifyAt";

    /// <summary>
    /// The notify everyday at.
    /// </summary>
    public const string NOTIFY_EVERYDAY_AT = "notifyEverydayAt";

    /// <summary>
    /// The notify weekly at.
    /// </summary>
    public const string NOTIFY_WEEKLY_AT = "notifyWeeklyAt";

    /// <summary>
    /// The notify after minutes.
    /// </summary>
    public const string NOTIFY_AFTERMINUTES = "notifyAfterMinutes";

    /// <summary>
    /// The start push service.
    /// </summary>
    public const string START_PUSH_SERVER = "startPushService";

    /// <summary>
    /// The stop push service.
    /// </summary>
    public const string STOP_PUSH_SERVER = "stopPushService";

    /// <summary>
    /// The cancel all notification.
    /// </summary>
    public const string CANCEL_ALL_NOTIFICATION = "cancelAllNotifications";

    /// <summary>
    /// native memory waning trim
    /// </summary>
    public const string UNITY_TRIM_MEMORY = "unityTrimMemoryListener";

    /// <summary>
    /// The request permission.
    /// </summary>
    public const string REQUEST_PERMISSION = "requestPermission";

    /// <summary>
    /// The get app package.
    /// </summary>
    public const string GET_APP_PACKAGE = "getAppPackage";

    /// <summary>
    /// The get app version.
    /// </summary>
    public const string GET_APP_VERSION = "getAppVersion";

    /// <summary>
    /// The get life cycle id.
    /// </summary>
    public const string GET_LIFECYCLE_ID = "getLifeCycleId";

    /// <summary>
    /// The get cert md5 finger print.
    /// </summary>
    public const string GET_MD5FINGER_PRINT = "getMD5FingerPrint";

    /// <summary>
    /// The get cert sha1 finger print.
    /// </summary>
    public const string GET_SHA1FINGER_PRINT = "getSHA1FingerPrint";

    /// <summary>
    /// The get I p address.
    /// </summary>
    public const string GET_IP_ADDRESS = "getIPAddress";

    /// <summary>
    /// The get serial.
    /// </summary>
    public const string GET_SERIAL = "getSerial";

    /// <summary>
    /// The get device ID.
    /// </summary>
    public const string GET_DEVICE_ID = "getDeviceID";

    /// <summary>
    /// The get screen width.
    /// </summary>
    public const string GET_SCREEN_WIDTH = "getScreenWidth";

    /// <summary>
    /// The get screen height.
    /// </summary>
    public const string GET_SCREEN_HEIGHT = "getScreenHeight";

    /// <summary>
    /// The get provider name.
    /// </summary>
    public const string GET_PROVIDER_NAME = "getProviderName";

    /// <summary>
    /// The get available memory size.
    /// </summary>
    public const string GET_AVAILABLE_MEMORYSIZE = "getAvailableMemorySize";

    /// <summary>
    /// The get total memory size.
    /// </summary>
    public const string GET_TOTAL_MEMORYSIZE = "getTotalMemorySize";

    /// <summary>
    /// The get battery temp.
    /// </summary>
    public const string GET_BATTERY_TEMP = "getBatteryTemp";

    /// <summary>
    /// The get battery level.
    /// </summary>
    public const string GET_BATTERY_LEVEL = "getBatteryLevel";

    /// <summary>
    /// The get rest SD card space.
    /// </summary>
    public const string GET_RESTSD_CARDSPACE = "getRestSDCardSpace";

    /// <summary>
    /// The get total SD card space.
    /// </summary>
    public const string GET_TOTALSD_CARDSPACE = "getTotalSDCardSpace";

    /// <summary>
    /// The get all apps.
    /// </summary>
    public const string GET_ALL_APPS = "getAllApps";

    /// <summary>
    /// The is root.
    /// </summary>
    public const string IS_ROOT = "isRoot";

    /// <summary>
    /// The get network type.
    /// </summary>
    public const string GET_NETWORK_TYPE = "getNetworkType";

    /// <summary>
    /// The is mounted sd card.
    /// </summary>
    public const string IS_MOUNTED_SDCARD = "isMountedSDCard";

    /// <summary>
    /// The network available.
    /// </summary>
    public const string IS_NETWORK_AVAILABLE = "isNetworkAvailable";

    /// <summary>
    /// The is obox.
    /// </summary>
    public const string IS_OBOX = "isObox";

    /// <summary>
    /// The is much phone.
    /// </summary>
    public const string IS_MUCH_PHONE = "isMuchPhone";

    /// <summary>
    /// The Af os gooleplay first install
    /// </summary>
    public const string IS_INSTALLED_FIRST = "isInstalledFirst";

    /// <summary>
    /// The shuame first install
    /// </summary>
    public const string IS_INSTALLED_SECOND = "isInstalledSecond";

    /// <summary>
    /// The get phone OS.
    /// </summary>
    public const string GET_OS_NAME = "getOSName";

    /// <summary>
    /// The get OS version.
    /// </summary>
    public const string GET_OS_VERSION = "getOSVersion";

    /// <summary>
    /// The get device name.
    /// </summary>
    public const string GET_DEVICE_NAME = "getDeviceName";

    /// <summary>
    /// The get resource id.
    /// </summary>
    public const string GET_RESOURCE_ID = "getResourceId";

    /// <summary>
    /// The open browser.
    /// </summary>
    public const string OPEN_BROWSER = "openBrowser";

    /// <summary>
    /// The show web page.
    /// </summary>
    public const string SHOW_WEB_PAGE = "showWebPage";

    /// <summary>
    /// The dismiss web page.
    /// </summary>
    public const string DISMISS_WEBPAGE = "dismissWebPage";

    /// <summary>
    /// The clear background process.
    /// </summary>
    public const string CLEAR_BACKGROUND_PROCESS = "clearBackgroundProcess";



    /// <summary>
    /// Lord Of Kingdom Function Group
    /// </summary>
    public const string STARTILLEGAL_APP_WATCHER = "startIllegalAppWatcher";

    /// <summary>
    /// The stop illegal app watcher.
    /// </summary>
    public const string STOP_ILLEGAL_APP_WATCHER = "stopIllegalAppWatcher";


    /// <summary>
    /// Like every constant here, the value is matched literally by native code, so renaming the
    /// constant is harmless but changing the string is not.
    /// </summary>
    public const string IS_UPGRADE_INSTALL = "isUpgradeInstall";

    #region Multi language select

    /// <summary>
    /// The get selectd language.
    /// </summary>
    public const string GET_SELECTD_LANGUAGE = "getSelectedLanguage";



    /// <summary>
    /// The show select language dialog.
    /// </summary>
    public const string SHOW_SELECT_LANGUAGE_DIALOG = "showSelectLanguageDialog";

    /// <summary>
    /// The show select language launch.
    /// </summary>
    public const string SHOW_SELECT_LANGUAGE_LAUNCH = "showSelectLanguageDialogAtLaunch";


    #endregion // Multi langugae Select END

    /// <summary>
    /// The check new patch.
    /// </summary>
    public const string CHECK_NEW_PATCH = "checkNewPatch";

    #region Performance

    /// <summary>
    /// The get cpu cores.
    /// </summary>
    public const string GET_CPU_CORES = "getCpuCores";


    #endregion Performance


    /// <summary>
    /// The install app.
    /// </summary>
    public const string INSTALL_APP = "installApp";


    #region Data Reportor The Constaint

    /// <summary>
    /// The data collect init.
    /// </summary>
    public const string DATA_COLLECT_INIT = "dataCollectInit";

    /// <summary>
    /// The get mac address.
    /// </summary>
    public const string GET_MAC_ADDRESS = "getMacAddress";

    /// <summary>
    /// The put paste pad string.
    /// </summary>
    public const string PUT_PASTPAD_STRING = "putPastPadString";

    /// <summary>
    /// The pull paste pad string.
    /// </summary>
    public const string PULL_PASTPAD_STRING = "pullPastPadString";

    /// <summary>
    /// The get cpu model.
    /// </summary>
    public const string GET_CPU_MODEL = "getCpuModel";

    /// <summary>
    /// The get cpu framework.
    /// </summary>
    public const string GET_CPU_FRAMEWORK = "getCpuFramework";


    #endregion Data Reportor The Constaint


    #region Qr code scan 

    /// <summary>
    /// The qr code scan.
    /// </summary>
    public const string SCAN = "scan";


    #endregion Qr Code Scan



    #region volume key

    /// <summary>
    /// The get audio volume.
    /// </summary>
    public const string GET_MUSIC_VOLUME = "getMusicVolume";

    /// <summary>
    /// The get system volume.
    /// </summary>
    public const string GET_SYSTEM_VOLUME = "getSystemVolume";

    /// <summary>
    /// The get audio mode.
    /// </summary>
    public const string GET_AUDIO_MODE = "getAudioMode";

    #endregion // Android Volume


    /// <summary>
    /// The init channel SDK.
    /// </summary>
    public const string INIT_CHANNEL_SDK = "initChannelSDK";

    /// <summary>
    /// The engine start.
    /// </summary>
    public const string ENGINE_START = "engineStart";

    /// <summary>
    /// The update res success.
    /// </summary>
    public const string UPDATE_RES_SUCCESS = "updateResSuccess";

    /// <summary>
    /// The get network type async.
    /// </summary>
    public const string GET_NETWORK_TYPE_ASYNC = "getNetworkTypeAsync";

    #endregion Android

    #region iOS method

    /// <summary>
    /// The iOS check new version.
    /// </summary>
    public const string IOS_CHECK_NEW_VERSION = "CheckNewVersion";

    /// <summary>
    /// The iOS update network send.
    /// </summary>
    public const string IOS_UPDATE_NETWORK_SEND = "UpdateNetworkSend";

    /// <summary>
    /// The iOS user location.
    /// </summary>
    public const string IOS_USER_LOCATION = "UserLocation";

    /// <summary>
    /// The iOS memory warning.
    /// </summary>
    public const string Memory_Warning = "MemoryWarning";

    /// <summary>
    /// The iOS internet connection change.
    /// </summary>
    public const string INTERNET_CONNECTION_CHANGE = "InternetConnectionChange";

    #region ios anysdk method - Init reciving method

    /// <summary>
    /// The iOS anysdk init.
    /// </summary>
    public const string IOS_ANYSDK_INIT = "AnySDKInit";

    /// <summary>
    /// The iOS anysdk login.
    /// </summary>
    public const string IOS_ANYSDK_LOGIN = "AnySDKLogin";

    /// <summary>
    /// The iOS anysdk logout.
    /// </summary>
    public const string IOS_ANYSDK_LOGOUT = "AnySDKLogout";

    /// <summary>
    /// The iOS anysdk Log cancel.
    /// </summary>
    public const string IOS_ANYSDK_LOGCANCEL = "AnySDKLogCancel";

    /// <summary>
    /// The iOS anysdk create order.
    /// </summary>
    public const string IOS_ANYSDK_CREATEORDER = "AnySDKCreateOrder";

    /// <summary>
    /// The iOS anysdk product info.
    /// </summary>
    public const string IOS_ANYSDK_IAPPRODUCTINFO = "AnySDKIAPProductInfo";

    /// <summary>
    /// The iOS anysdk dopay.
    /// </summary>
    public const string IOS_ANYSDK_DOPAY = "AnySDKDopay";

    /// <summary>
    /// The iOS anysdk order I d.
    /// </summary>
    public const string IOS_APPSTORE_ORDERID = "AppStoreOrderID";

    /// <summary>
    /// The iOS app store products info.
    /// </summary>
    public const string IOS_APPSTORE_PRODUCTSINFO = "AppStoreProductsInfo";

    /// <summary>
    /// The iOS anysdk wechat share.
    /// </summary>
    public const string IOS_ANYSDK_WECHATSHARE = "AnySDKWechatShare";

    /// <summary>
    /// The iOS anysdk weibo share.
    /// </summary>
    public const string IOS_ANYSDK_WEIBOSHARE = "AnySDKWeiboShare";

    /// <summary>
    /// The iOS anysdk scan result.
    /// </summary>
    public const string IOS_ANYSDK_QRSCANRESULT = "AnySDKQRScanResult";

    /// <summary>
    /// The iOS anysdk bind mobile status.
    /// </summary>
    public const string IOS_ANYSDK_BINDMOBILESTATUS = "AnySDKBindMobileStatus";

    /// <summary>
    /// The iOS anysdk bind mobile success.
    /// </summary>
    public const string IOS_ANYSDK_BINDMOBILESUCCESS = "AnySdkBindMobileSuccess";

    //////////Normal/////////

    /// <summary>
    /// The iOS anysdk fb invite firends.
    /// </summary>
    public const string IOS_ANYSDK_FBINVITEFRIENDS = "AnySDKFBInviteFirends";
    #endregion ios anysdk method

    /// <summary>
    /// The iOS anysdk CG play finished.
    /// </summary>
    public const string IOS_ANYSDK_CGPLAYFINISHED = "AnySDKCGPlayFinished";

    /// <summary>
    /// Android game engine start recording 
    /// </summary>
    public const string START_RECORDING = "StartRecordIng";

    /// <summary>
    /// Android game engine  stop recording
    /// </summary>
    public const string STOP_RECORDING = "StopRecordIng";

    #endregion iOS method
}
