/*
 * Exposes device queries, local notifications, storage, version checks and account operations
 * behind one IPlatformService, choosing per call from the LaunchInfo platform flags. Android work
 * goes through static calls on a native helper class, iOS work through the iOSMobileSDK and
 * DllImport bindings, and desktop work through Unity APIs; when no branch matches, a fixed default
 * is returned. Asynchronous requests are split in two: a public method stores the caller's
 * delegate in a field and starts the native call, then the native side answers by callback name.
 * CreateService maps those names to private methods that parse the reply and invoke the stored
 * delegate. Each field keeps only the latest delegate of its kind.
 */
using System;
using System.Net.NetworkInformation;
using UnityEngine;
using Civilization.GameLogic.UI;
using Civilization.Core.Var;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Utils;
using Civilization.Launch.Utils;
using static Civilization.GameLogic.API;
using API = Civilization.GameLogic.API;
using LitJson;

/// <summary>
/// Holds at most one pending delegate per request kind; most platform methods are plain
/// pass-throughs with a per-platform fallback value.
/// </summary>
public class AidedService : IPlatformService
{

    public delegate void CheckNewVersionHandler(string message);

    /// <summary>
    /// Receives the success flag, result code and free size parsed from the three string parts of
    /// the Android reply.
    /// </summary>
    public delegate void ClearBackgroundProcessHandler(bool isSucess, int resultCode, int freeSize);

    public delegate void OnAuthemailRoleHandler(JsonData data);

    public delegate void OnBindNewMobileChangeResultHandler(JsonData data);

    public delegate void OnCheckOldMobileNumberResultHandler(JsonData data);

    public delegate void OnDestructionRoleAccount(JsonData data);

    public delegate void OnDestructionRoleResultHandler(JsonData data);

    public delegate void OnGetNewMobileVerifyCodeResultHandler(JsonData data);

    public delegate void OnGetOldMobileVerifyCodeResultHandler(JsonData data);

    public delegate void OnMatchingRoleResultHandler(JsonData data);

    public delegate void OnQueryRoleResultHandler(JsonData data);

    public delegate void OnSignAppleLoginHandler(JsonData data);

    /// <summary>
    /// Shared by RequestPermission and RequestPermissionNew, since both store into the same field.
    /// </summary>
    public delegate void RequestPermissionHandler(bool isSucess, string permission);

    public delegate void iOSGetBindMobileOrEmailStatusReaultHandler(JsonData data);

    /// <summary>
    /// Each delegate field is overwritten by the next request of its kind and is never cleared, so
    /// a reply goes to whichever caller asked last, and a reply with no stored delegate is dropped.
    /// </summary>
    private CheckNewVersionHandler mCheckNewVersionHandler;

    private ClearBackgroundProcessHandler mClearBackgroundProcessHandler;

    private RequestPermissionHandler mRequestPermissionHandler;

    private OnGetOldMobileVerifyCodeResultHandler mOnGetOldMobileVerifyCodeResultHandler;

    private OnCheckOldMobileNumberResultHandler mOnCheckOldMobileNumberResultHandler;

    private OnGetNewMobileVerifyCodeResultHandler mOnGetNewMobileVerifyCodeResultHandler;

    private OnBindNewMobileChangeResultHandler mOnBindNewMobileChangeResultHandler;

    /// <summary>
    /// Set by iOSGetBindMobileOrEmailStatus and read by OnGetBindMobileOrEmail, in the same way as
    /// the prefixed fields.
    /// </summary>
    private iOSGetBindMobileOrEmailStatusReaultHandler bindStatusHandler;

    private OnMatchingRoleResultHandler mOnMatchingRoleResultHandler;

    private OnDestructionRoleResultHandler mOnDestructionRoleResultHandler;

    private OnQueryRoleResultHandler mOnQueryRoleResultHandler;

    private OnSignAppleLoginHandler mOnSignAppleLoginHandler;

    private OnAuthemailRoleHandler mOnAuthemailRoleHandler;

    private OnDestructionRoleAccount mOnDestructionRoleAccount;

    /// <summary>
    /// Nothing is set up here; callback routing is registered only when CreateService runs.
    /// </summary>
    public AidedService() : base()
    {
    }

    public override void CreateService()
    {
        // Each name is the one the native side reports with, and is bound to the private method
        // that parses that reply.
        RegisterHandler("onCheckNewVersion", OnCheckNewVersionUpdate);
        RegisterHandler("onClearBackgroundProcessFinish", OnClearBackgroundProcess);
        RegisterHandler("onRequestPermission", OnRequestPermission);
        // Both permission callback names reach the same method, so a reply to either request
        // variant goes to the single stored permission delegate.
        RegisterHandler("onRequestPermissionNew", OnRequestPermission);
        RegisterHandler("OnGetOldMobileVerifyCodeResult", OnGetOldMobileVerifyCodeResult);
        RegisterHandler("OnCheckOldMobileNumberResult", OnCheckOldMobileNumberResult);
        RegisterHandler("OnGetNewMobileVerifyCodeResult", OnGetNewMobileVerifyCodeResult);
        RegisterHandler("OnBindNewMobileChangeResult", OnBindNewMobileChangeResult);
        RegisterHandler("OnGetBindMobileOrEmail", OnGetBindMobileOrEmail);
        RegisterHandler("OnMatchingRoleResult", OnMatchingRoleResult);
        RegisterHandler("OnDestructionRoleResult", OnDestructionRoleResult);
        RegisterHandler("OnQueryRoleResult", OnQueryRoleResult);
        RegisterHandler("OnSignAppleLoginComplete", OnSignAppleLoginComplete);
        RegisterHandler("OnAuthemailRole", OnAuthEmailRole);
        RegisterHandler("OnDestructionRoleAccount", OnDestructionRoleAccountResult);
        // The base setup runs only after every name above is registered.
        base.CreateService();
    }

    public void CheckNewVersionUpdate(string updateUrl, CheckNewVersionHandler handler)
    {
        // GM builds skip the version check on every platform.
        if (LaunchInfo.bGM) return;
        if (LaunchInfo.bAndroid)
        {
            // With a handler, the delegate is stored first and the callback variant is requested,
            // so the reply reaches OnCheckNewVersionUpdate.
            if (handler != null)
            {
                mCheckNewVersionHandler = handler;
                SnailSDKUtil.CallStaticRegister("checkNewVersion", "com.renveno.mobilesdk.platform.MobileSDKUtil", updateUrl);
            }

            // A null handler selects the variant without a callback, so nothing is stored; the two
            // checks exclude each other.
            if (handler == null)
            {
                SnailSDKUtil.CallStaticRegister("checkNewVersionNoCallback", "com.renveno.mobilesdk.platform.MobileSDKUtil", updateUrl);
            }
        }

        if (LaunchInfo.bIPhone)
        {
            // On iOS only the URL is passed; the handler is not stored on this path.
            iOSMobileSDK.iOSCheckAppNewVersion(updateUrl);
        }

        if (LaunchInfo.bWin || LaunchInfo.bUWP)
        {
            // Reuses a loader already in the scene, creating one on a new GameObject only if none
            // exists.
            var webStreamLoader = UnityEngine.Object.FindObjectOfType<WebStreamLoader>();
            if (webStreamLoader == null)
            {
                var go = new GameObject("WebStreamLoader");
                webStreamLoader = go.AddComponent<WebStreamLoader>();
            }
            // The desktop path reads Config.ClientInstallUrl instead of updateUrl and reports to
            // OnNewVersionHander, not to the handler.
            string clientUrl = Config.ClientInstallUrl;
            webStreamLoader.ReadStream(clientUrl, OnNewVersionHander, null);
        }
    }

    /// <summary>
    /// Desktop download callback: parses the remote JSON and, if its appversion is newer than the
    /// local version, shows an update dialog whose confirm action quits or opens the apppath URL.
    /// </summary>
    static void OnNewVersionHander(string strUrl, WebLoadStatus eLoadStatus, string strContent, VarStore varStore)
    {
        bool bForceUpdate = false;
        // Any status other than success logs a warning and returns before the content is looked
        // at.
        if (eLoadStatus != WebLoadStatus.WLS_SUCCESS)
        {
            LogHelper.LogWarning("Remote Version.json download failed .");
            return;
        }

        if (!string.IsNullOrEmpty(strContent))
        {
            var json = JsonMapper.ToObject(strContent);
            if (json != null && json.Count > 0)
            {
     
                // The reply must carry the isforce, apppath and appversion keys.
                var isforce = json["isforce"];
                var forceUpdatePath = json["apppath"];
                var appversion = json["appversion"];

                // Both the flag and the path are needed to act; otherwise only a parse warning is
                // logged.
                if (isforce != null && forceUpdatePath != null)
                {
                    // Parsed with a default of false, so an unparsable flag gives the optional
                    // dialog.
                    bool isForceUpdate = API.StringHelper.BoolParse(isforce.ToString(), false);
                    // The dialog appears only when the remote version is strictly newer, e.g.
                    // local 1.2.3 against remote 1.2.4; equal or older versions show nothing.
                    if (AidedService.CheckAppVersion(Config.LocalVersion, appversion.ToString()))
                    {
                        if (isForceUpdate)
                        {
                            // The forced case offers only OK. On confirm, bSteam builds set
                            // ForceQuit and quit the application; other builds open the apppath
                            // URL.
                            API.CommonUI.ShowMsgBox(API.Text.GetUIString("Force_Update_Desc"), MessageBoxType.OK, (varMsgBoxCb) =>
                            {
                                if (LaunchInfo.bSteam)
                                {
                                    Civilization.GameLogic.API.ForceQuit = true;
                                    Application.Quit();
                                }
                                else
                                {
                                    Application.OpenURL(forceUpdatePath.ToString());
                                }
                            }, null, null, null, string.Empty, string.Empty, string.Empty, false, true);
                        }
                        else
                        {
                            // The optional case offers OK and Cancel and passes false as the last
                            // argument; otherwise the callback matches the forced one.
                            API.CommonUI.ShowMsgBox(API.Text.GetUIString("Force_Update_Desc"), MessageBoxType.OK_CANCEL, (varMsgBoxCb) =>
                            {
                                if (LaunchInfo.bSteam)
                                {
                                    Civilization.GameLogic.API.ForceQuit = true;
                                    Application.Quit();
                                }
                                else
                                {
                                    Application.OpenURL(forceUpdatePath.ToString());
                                }
                            }, null, null, null, string.Empty, string.Empty, string.Empty, false, false);
                        }
                    }
                }
                else
                {
                    LogHelper.LogWarning("Remote Version.json parse error .");
                }
            }
            else
            {
                LogHelper.LogWarning("Remote Version.json parse error .");
            }
        }
        else
        {
            LogHelper.LogWarning("Remote Version.json is empty .");
        }
    }

    /// <summary>
    /// 检查app 版本   1.2.3      1.2.4   返回ture 否则 false
    /// </summary>
    public static bool CheckAppVersion(string localversion, string remoteversion)
    { 
        // Empty entries are dropped, so "1..2" splits to ["1","2"], the same as "1.2".
        string[] localParts = API.StringHelper.Split(localversion, '.', StringSplitOptions.RemoveEmptyEntries);
        string[] remoteParts = API.StringHelper.Split(remoteversion, '.', StringSplitOptions.RemoveEmptyEntries);
        // The shorter version is padded with zeros, so "1.2" and "1.2.0" compare equal and give
        // false.
        int maxLength = Mathf.Max(localParts.Length, remoteParts.Length);

        for (int i = 0; i < maxLength; i++)
        {
            // A part that does not parse as an integer counts as 0, e.g. "1.x" is compared as 1.0.
            int localNumber = i < localParts.Length ? API.StringHelper.IntParse(localParts[i], 0) : 0;
            int remoteNumber = i < remoteParts.Length ? API.StringHelper.IntParse(remoteParts[i], 0) : 0;

            // The first differing part decides, and parts compare as numbers: local 1.2.9 against
            // remote 1.2.10 gives 10 > 9, so true; local 1.3.0 against remote 1.2.10 stops at 2 <
            // 3 and gives false.
            if (remoteNumber > localNumber)
            {
                return true;
            }
            else if(remoteNumber < localNumber)
            { 
                return false;
            }
        }
        
        // Every part was equal, so the remote version is not newer.
        return false; 
    }

    public void SetNotification(string title, string content)
    {
        // The Android and iOS checks are independent ifs; any other platform does nothing.
        if (LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("setNotification", "com.renveno.mobilesdk.platform.MobileSDKUtil", title, content);

        }

        if (LaunchInfo.bIPhone)
        {
            iOSMobileSDK.iOSSetNotification(title, content);
        }
    }

    public void NotifyAt(int hour, int minutes)
    {
        if (LaunchInfo.bAndroid)
        {
            // Hour and minutes go to the native side unchanged; no range check is made here.
            SnailSDKUtil.CallStaticRegister("notifyAt", "com.renveno.mobilesdk.platform.MobileSDKUtil", hour, minutes);
        }

        if (LaunchInfo.bIPhone)
        {
            iOSMobileSDK.iOSSetNotifyAt(hour, minutes);
        }
    }

    public void NotifyEverydayAt(int hour, int minutes)
    {
        if (LaunchInfo.bAndroid)
        {
            // Repeating daily schedule; arguments pass through unchanged, as in NotifyAt.
            SnailSDKUtil.CallStaticRegister("notifyEverydayAt", "com.renveno.mobilesdk.platform.MobileSDKUtil", hour, minutes);
        }

        if (LaunchInfo.bIPhone)
        {
            iOSMobileSDK.iOSSetNotifyEverydayAt(hour, minutes);
        }
    }

    public void NotifyWeeklyAt(int week, int hour, int minutes)
    {
        if (LaunchInfo.bAndroid)
        {
            // The week value is forwarded as given, with no mapping or range check on this side.
            SnailSDKUtil.CallStaticRegister("notifyWeeklyAt", "com.renveno.mobilesdk.platform.MobileSDKUtil", week, hour, minutes);
        }

        if (LaunchInfo.bIPhone)
        {
            iOSMobileSDK.iOSSetNotifyWeeklyAt(week, hour, minutes);
        }
    }

    public void NotifyAfterMinutes(int minutes)
    {
        if (LaunchInfo.bAndroid)
        {
            // Delay in minutes, forwarded unchanged on both mobile platforms.
            SnailSDKUtil.CallStaticRegister("notifyAfterMinutes", "com.renveno.mobilesdk.platform.MobileSDKUtil", minutes);
        }

        if (LaunchInfo.bIPhone)
        {
            iOSMobileSDK.iOSSetNotifyAfterMinutes(minutes);
        }
    }

    public void CancelANotification(string title)
    {
        // Cancelling by title exists only on iOS; on Android the only cancel here is
        // CancelAllNotifications.
        if (LaunchInfo.bIPhone)
        {
            iOSMobileSDK.iOSCancelANotification(title);
        }
    }

    public void CancelAllNotifications()
    {
        if (LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("cancelAllNotifications", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (LaunchInfo.bIPhone)
        {
            iOSMobileSDK.iOSCancelAllNotifications();
        }
    }

    public void StartRemotePushService(string apiKey, string host, string port)
    {
        // Remote push is started only on Android; the key, host and port are passed as strings.
        if (LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("startPushService", "com.renveno.mobilesdk.platform.MobileSDKUtil", apiKey, host, port);
        }
    }

    public void StopRemotePushService()
    {
        if (LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("stopPushService", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
    }

    public string GetAppPackageVersion()
    {
        // Empty unless a platform branch sets it.
        string appPackageVersion = string.Empty;
        if (LaunchInfo.bAndroid)
        {
            appPackageVersion = SnailSDKUtil.CallStaticResult<string>("getAppVersion", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (LaunchInfo.bIPhone)
        {
            appPackageVersion = iOSSnailAnySDK.iOSGetGameVersionAtPlist();
        }
        if (LaunchInfo.bWin || LaunchInfo.bUWP)
        {
            // Desktop builds report Config.LocalVersion, the same value the update check compares
            // against.
            appPackageVersion = Config.LocalVersion;
        }
        return appPackageVersion;
    }

    public void ShowUserCentificationView(string aid, string gameId)
    {
        if (LaunchInfo.bIPhone)
        {
            iOSSnailAnySDK.iOSShowUserCentificationView(aid, gameId);
        }
    }

    public void ShowUserCenterView()
    {
        if (LaunchInfo.bIPhone)
        {
            iOSSnailAnySDK.iOSShowUserCenterView();
        }
        if (LaunchInfo.bAndroid)
        {
            // On Android the user center opens through the channel tracking helper rather than the
            // native helper class.
            Civilization.Core.Helpers.Helper.Sdk.TrackChannel.ChannelEnterUserCenter();
        }
    }

    public string GetLifeCycleID()
    {
        // Returns an empty string on platforms other than Android and iOS.
        string lifecycleId = string.Empty;
        if (LaunchInfo.bAndroid)
        {
            lifecycleId = SnailSDKUtil.CallStaticResult<string>("getLifeCycleId", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (LaunchInfo.bIPhone)
        {
            lifecycleId = iOSMobileSDK.iOSGetLifeCycleID();
        }

        return lifecycleId;
    }

    public string GetMD5FingerPrint()
    {
        // Only Android supplies a fingerprint; elsewhere the result is empty.
        string finger = string.Empty;
        if (LaunchInfo.bAndroid)
        {
            finger = SnailSDKUtil.CallStaticResult<string>("getMD5FingerPrint", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        return finger;
    }

    public string GetSHA1FingerPrint()
    {
        string finger = string.Empty;
        if (LaunchInfo.bAndroid)
        {
            finger = SnailSDKUtil.CallStaticResult<string>("getSHA1FingerPrint", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        return finger;
    }

    public string GetIPAddress()
    {
        // Empty string off mobile.
        string ip = string.Empty;
        if (LaunchInfo.bAndroid)
        {
            ip = SnailSDKUtil.CallStaticResult<string>("getIPAddress", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (LaunchInfo.bIPhone)
        {
            ip = iOSMobileSDK.iOSGetIPAddress();
        }

        return ip;
    }

    public string GetSerial()
    {
        string serial = string.Empty;
        if (LaunchInfo.bAndroid)
        {
            serial = SnailSDKUtil.CallStaticResult<string>("getSerial", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        return serial;
    }

    public string GetDeviceID()
    {
        // Android and iOS ask the native side; bWin uses the first usable MAC address; UWP without
        // bWin returns empty.
        string deviceId = string.Empty;
        if (LaunchInfo.bAndroid)
        {
            deviceId = SnailSDKUtil.CallStaticResult<string>("getDeviceID", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (LaunchInfo.bIPhone)
        {
            deviceId = iOSMobileSDK.iOSGetDeviceID();
        }
        if (LaunchInfo.bWin)
        {
            deviceId = GetPcMacAddress();

        }
        return deviceId;
    }

    /// <summary>
    /// Returns the physical address of the adapter described as "en0", or else of the first adapter
    /// with a non-empty address, as hex digits with no separators.
    /// </summary>
    public static string GetPcMacAddress()
    {
        var mac = string.Empty;
        var adapters = NetworkInterface.GetAllNetworkInterfaces();
        foreach (var a in adapters)
        {
            // Each adapter's description is logged while searching.
            UnityEngine.Debug.Log(a.Description);
            // A match on "en0" stops the loop even if its address is empty.
            if (a.Description == "en0")
            {
                mac = a.GetPhysicalAddress().ToString();
                break;
            }
            else
            {
                mac = a.GetPhysicalAddress().ToString();
                // Stops at the first non-empty address; if all are empty, the last adapter's empty
                // address is returned, and no adapters gives empty too.
                if (mac != string.Empty)
                {
                    break;
                }

            }
        }

        return mac;
    }

    public string GetIDFA()
    {
        // Only iOS supplies a value; elsewhere the result is empty.
        string imei = string.Empty;
        if (LaunchInfo.bIPhone)
        {
            imei = iOSMobileSDK.iOSGetDeviceIDFA();
        }

        return imei;
    }

    public string GetProviderName()
    {
        string operatorName = string.Empty;
        if (LaunchInfo.bAndroid)
        {
            operatorName = SnailSDKUtil.CallStaticResult<string>("getProviderName", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (LaunchInfo.bIPhone)
        {
            operatorName = iOSMobileSDK.iOSGetProviderName();
        }

        return operatorName;
    }

    public long GetAppMemorySize()
    {
        // Stays 0 only if the iOS call returns 0; every other platform takes the Unity value.
        long appUsedMemorySize = 0;
        if (LaunchInfo.bIPhone)
        {
            appUsedMemorySize = iOSMobileSDK.iOSGetAppMemorySize();
            // The native value is divided by 1024 twice with integer division, e.g. 157286400
            // becomes 150.
            appUsedMemorySize = appUsedMemorySize / 1024 / 1024;
        }
        else
        {
            // Off iOS this is Unity's total system memory in megabytes, not the app's own usage.
            appUsedMemorySize = SystemInfo.systemMemorySize;
        }

        return appUsedMemorySize;
    }

    public long GetAppMemorySizeByPhysFootprint()
    {
        long appUsedMemorySize = 0;
        if (LaunchInfo.bIPhone)
        {
            // Same conversion as GetAppMemorySize, but from the physical-footprint query.
            appUsedMemorySize = iOSMobileSDK.iOSGetAppMemorySizeByUsingPhys();
            appUsedMemorySize = appUsedMemorySize / 1024 / 1024;
        }
        else
        {
            // Off iOS this falls back to total system memory in megabytes.
            appUsedMemorySize = SystemInfo.systemMemorySize;
        }

        return appUsedMemorySize;
    }

    public int GetAvailableMemorySize()
    {
        // Off mobile the result stays int.MaxValue.
        int availableMemorySize = int.MaxValue;
        if (LaunchInfo.bAndroid)
        {
            availableMemorySize = SnailSDKUtil.CallStaticResult<int>("getAvailableMemorySize", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (LaunchInfo.bIPhone)
        {
            // The iOS value is narrowed to int.
            availableMemorySize = (int)iOSMobileSDK.iOSGetFreeMemorySize();
        }

        return availableMemorySize;
    }

    public int GetTotalMemorySize()
    {
        // The checks form an else-if chain, so exactly one source is used; desktop falls back to
        // system memory in megabytes.
        int totalMemorySize = 0;
        if (LaunchInfo.bAndroid)
        {
            totalMemorySize = SnailSDKUtil.CallStaticResult<int>("getTotalMemorySize", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        else if (LaunchInfo.bIPhone)
        {
            totalMemorySize = (int)iOSMobileSDK.iOSGetTotalMemorySize();
        }
        else
        {
            totalMemorySize = SystemInfo.systemMemorySize;
        }

        return totalMemorySize;
    }

    public float GetBatteryTemp()
    {
        // float.MinValue is returned off Android, where no temperature is read.
        float batteryTemp = float.MinValue;
        if (LaunchInfo.bAndroid)
        {
            batteryTemp = SnailSDKUtil.CallStaticResult<float>("getBatteryTemp", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        return batteryTemp;
    }

    public float GetBatteryLevel()
    {
        // Unity's value is in the range 0 to 1, or -1 where the level is unknown.
        return SystemInfo.batteryLevel;
    }

    public BatteryStatus GetBatteryStatus()
    {
        return SystemInfo.batteryStatus;
    }

    public int GetRestSDCardSpace()
    {
        // Off mobile the result is the constant 1024*1024 = 1048576.
        int restSdCardSpace = 1024*1024;
        if (LaunchInfo.bAndroid)
        {
            restSdCardSpace = SnailSDKUtil.CallStaticResult<int>("getRestSDCardSpace", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (LaunchInfo.bIPhone)
        {
            restSdCardSpace = (int)iOSMobileSDK.iOSGetFreeDiskSize();
        }

        return restSdCardSpace;

    }

    public int GetTotalSDCardSpace()
    {
        // Off mobile the result stays int.MaxValue.
        int totalSdCardSpace = int.MaxValue;
        if (LaunchInfo.bAndroid)
        {
            totalSdCardSpace = SnailSDKUtil.CallStaticResult<int>("getTotalSDCardSpace", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (LaunchInfo.bIPhone)
        {
            totalSdCardSpace = (int)iOSMobileSDK.iOSGetTotalDiskSize();
        }

        return totalSdCardSpace;
    }

    public int GetScreenWidth()
    {
        // Only Android reports a width; other platforms get 0.
        int screenWitdh = 0;
        if (LaunchInfo.bAndroid)
        {
            screenWitdh = SnailSDKUtil.CallStaticResult<int>("getScreenWidth", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        return screenWitdh;
    }

    public int GetScreenHeight()
    {
        int screenHeight = 0;
        if (LaunchInfo.bAndroid)
        {
            screenHeight = SnailSDKUtil.CallStaticResult<int>("getScreenHeight", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        return screenHeight;
    }

    public string[] GetAllApps()
    {
        // Off Android the result is null, not an empty array, so callers must check for null.
        string[] allApps = null;
        if (LaunchInfo.bAndroid)
        {
            allApps = SnailSDKUtil.CallStaticResult<string[]>("getAllApps", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        return allApps;
    }

    public bool IsRoot()
    {
        // False unless Android or iOS reports otherwise.
        bool isRoot = false;
        if (LaunchInfo.bAndroid)
        {
            isRoot =  SnailSDKUtil.CallStaticResult<bool>("isRoot", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (LaunchInfo.bIPhone)
        {
            isRoot = iOSMobileSDK.iOSIsDeviceHasRoot();
        }

        return isRoot;
    }

    public int GetNetworkType()
    {
        int netWorkType = 0;
        if (LaunchInfo.bAndroid)
        {
            // The native value comes back as a string; int.Parse throws if it is null or not an
            // integer.
            netWorkType = int.Parse(SnailSDKUtil.CallStaticResult<string>("getNetworkType", "com.renveno.mobilesdk.platform.MobileSDKUtil"));
            return netWorkType;
        }
        else if (LaunchInfo.bIPhone)
        {
            netWorkType = iOSMobileSDK.iOSGetNetworkType();
            return netWorkType;
        }
        else if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            netWorkType = 0;
            return netWorkType;
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            netWorkType = 2;
            return netWorkType;
        }
        netWorkType = 1;
        return netWorkType;
    }

    public string GetOSName()
    {
        string osName = string.Empty;
        if (LaunchInfo.bAndroid)
        {
            osName = SnailSDKUtil.CallStaticResult<string>("getOSName", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (LaunchInfo.bIPhone)
        {
            osName = iOSMobileSDK.iOSGetOSName();
        }

        return osName;
    }

    public string GetOSVersion()
    {
        string osVersion = string.Empty;
        if (LaunchInfo.bAndroid)
        {
            osVersion = SnailSDKUtil.CallStaticResult<string>("getOSVersion", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (LaunchInfo.bIPhone)
        {
            osVersion = iOSMobileSDK.iOSGetOSVersion();
        }

        return osVersion;
    }

    public string GetDeviceNameOrType()
    {
        // Each branch returns directly; every non-mobile platform, including UWP and the editor,
        // reports "windows".
        if (LaunchInfo.bAndroid)
        {
            return SnailSDKUtil.CallStaticResult<string>("getDeviceName", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (LaunchInfo.bIPhone)
        {
            return iOSMobileSDK.iOSGetDeviceType();
        }

        return "windows";
    }

    public bool IsMountedSDCard()
    {
        // true---为默认值，适应unity编辑器;
        bool isMounted = true ;
        if (LaunchInfo.bAndroid)
        {
            isMounted = SnailSDKUtil.CallStaticResult<bool>("isMountedSDCard", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        return isMounted;
    }

    public bool IsNetworkAvailable()
    {
        // True off Android, so other platforms always report a usable network.
        bool netAvaible = true;
        if (LaunchInfo.bAndroid)
        {
            netAvaible = SnailSDKUtil.CallStaticResult<bool>("isNetworkAvailable", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        return netAvaible;
    }

    public bool IsInstalledFirst(string appPackage)
    {
        // False off Android, whatever package is named.
        bool isInstallfFirst = false;
        if (LaunchInfo.bAndroid)
        {
            isInstallfFirst = SnailSDKUtil.CallStaticResult<bool>("isInstalledFirst", "com.renveno.mobilesdk.platform.MobileSDKUtil", appPackage);
        }

        return isInstallfFirst;
    }

    public bool IsInstalledSecond(string appPackage, string version)
    {
        // False off Android; the version is passed with the package only on Android.
        bool isInstallfSecond = false;
        if (LaunchInfo.bAndroid)
        {
            isInstallfSecond = SnailSDKUtil.CallStaticResult<bool>("isInstalledSecond", "com.renveno.mobilesdk.platform.MobileSDKUtil", appPackage, version);
        }

        return isInstallfSecond;
    }

    public bool IsObox()
    {
        // The Android result is returned as is; other platforms get false.
        bool isObox = false;
        if (LaunchInfo.bAndroid)
        {
            isObox = SnailSDKUtil.CallStaticResult<bool>("isObox", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        return isObox;
    }

    public bool IsMuchPhone()
    {
        // False off Android.
        bool isMuchPhone = false;
        if (LaunchInfo.bAndroid)
        {
            isMuchPhone = SnailSDKUtil.CallStaticResult<bool>("isMuchPhone", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        return isMuchPhone;

    }

    public void OpenBrowser(string url)
    {
        // Android and iOS use native browser calls; bWin and bUWP hand the URL to
        // Application.OpenURL.
        if (LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("openBrowser", "com.renveno.mobilesdk.platform.MobileSDKUtil", url);
        }
        if (LaunchInfo.bIPhone)
        {
            iOSMobileSDK.openBrowser(url);
        }

        if (LaunchInfo.bWin || LaunchInfo.bUWP)
        {
            Application.OpenURL(url);
        }
    }

    public void ShowNoticeWebView(string url)
    {
        // iOS only; other platforms do nothing.
        if (LaunchInfo.bIPhone)
        {
            iOSMobileSDK.showNoticeWebView(url);
        }
    }

    public void ShowAdWebView(string url)
    {
        // iOS only, like ShowNoticeWebView.
        if (LaunchInfo.bIPhone)
        {
            iOSMobileSDK.showADWebView(url);
        }
    }

    /// <summary>
    /// The name and type are passed to the native call; off Android the id is 0.
    /// </summary>
    public int GetPlatformResourceId(string resourceName, string resourceType)
    {
        int resourceId = 0;
        if (LaunchInfo.bAndroid)
        {
            resourceId =  SnailSDKUtil.CallStaticResult<int>("getResourceId", "com.renveno.mobilesdk.platform.MobileSDKUtil", resourceName, resourceType);
        }

        return resourceId;
    }

    public void ClearBackgroundProcess(ClearBackgroundProcessHandler handler)
    {
        // The delegate is stored on every platform, but only Android starts the work, so elsewhere
        // it is never invoked.
        mClearBackgroundProcessHandler = handler;
        if (LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("clearBackgroundProcess", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
    }

    public void RequestPermission(string permisson, RequestPermissionHandler handler)
    {
        // Shares mRequestPermissionHandler with RequestPermissionNew, so whichever is called last
        // gets the next reply to either request.
        mRequestPermissionHandler = handler;
        if (LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("requestPermission", "com.renveno.mobilesdk.platform.MobileSDKUtil", permisson);
        }
    }

    public void RequestPermissionNew(string permission, RequestPermissionHandler handler)
    {
        // Uses the same field and callback method as RequestPermission; only the native entry
        // point differs.
        mRequestPermissionHandler = handler;
        if (LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("requestPermissionNew", "com.renveno.mobilesdk.platform.MobileSDKUtil", permission);
        }

    }

    public void StartIllegalAppWatcher(string[] illegalInstallApp, string[] illegalRunningApp)
    {
        if (LaunchInfo.bAndroid)
        {
            // Both arrays are passed as given; nothing is copied or checked here.
            SnailSDKUtil.CallStaticRegister("startIllegalAppWatcher", "com.renveno.mobilesdk.platform.MobileSDKUtil", illegalInstallApp, illegalRunningApp);
        }
    }

    public void StopIllegalAppWatcher()
    {
        if (LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("stopIllegalAppWatcher", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
    }

    public bool IsUpgradeInstall()
    {
        bool isUpgradeInstall = false;
        if (LaunchInfo.bAndroid)
        {
            // False off Android.
            isUpgradeInstall = SnailSDKUtil.CallStaticResult<bool>("isUpgradeInstall", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        return isUpgradeInstall;
    }

    public void CheckNewPatch(string url)
    {
        if (LaunchInfo.bAndroid)
        {
            // No delegate is stored, so any result is not routed through this class.
            SnailSDKUtil.CallStaticRegister("checkNewPatch", "com.renveno.mobilesdk.platform.MobileSDKUtil", url);
        }
    }

    public int GetCpuCores()
    {
        // 默认 2核 双cpu
        int cpuCounts = 2;
        if (LaunchInfo.bAndroid)
        {
            // Off Android the result stays 2.
            cpuCounts = SnailSDKUtil.CallStaticResult<int>("getCpuCores", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        return cpuCounts;
    }

    public void InstallApp(string apkName)
    {
        if (LaunchInfo.bAndroid)
        {
            SnailSDKUtil.CallStaticRegister("installApp", "com.renveno.mobilesdk.platform.MobileSDKUtil", apkName);
        }
    }

    public string GetMacAddress()
    {
        // Android only; desktop MAC lookup is GetPcMacAddress.
        string macAddress = string.Empty;
        if (LaunchInfo.bAndroid)
        {
            macAddress = SnailSDKUtil.CallStaticResult<string>("getMacAddress", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        return macAddress;
    }

    public void PutPastPadString(string text)
    {
        if (LaunchInfo.bAndroid)
        {
            // Android only; the text is ignored elsewhere.
            SnailSDKUtil.CallStaticRegister("putPastPadString", "com.renveno.mobilesdk.platform.MobileSDKUtil", text);
        }
    }

    public string PullPastPadString()
    {
        string copyString = string.Empty;
        if (LaunchInfo.bAndroid)
        {
            // Empty off Android.
            copyString = SnailSDKUtil.CallStaticResult<string>("pullPastPadString", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        return copyString;
    }

    public string GetCpuModel()
    {
        string cpuModel = String.Empty;
        if (LaunchInfo.bAndroid)
        {
            // Empty off Android.
            cpuModel = SnailSDKUtil.CallStaticResult<string>("getCpuModel", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }

        return cpuModel;
    }

    public string GetCpuFrameworkOrArchiture()
    {
        // "armv7" is returned on platforms other than Android and iOS.
        string cpuModel = "armv7";
        if (LaunchInfo.bAndroid)
        {
            cpuModel = SnailSDKUtil.CallStaticResult<string>("getCpuFramework", "com.renveno.mobilesdk.platform.MobileSDKUtil");
        }
        if (LaunchInfo.bIPhone)
        {
            cpuModel = iOSMobileSDK.iOSGetDeviceArchiture();
        }

        return cpuModel;
    }

    public static bool HasKey(string key)
    {
        // On UWP these PlayerPrefs wrappers bypass storage: HasKey is false, getters return the
        // caller's default, and setters return early.
        if (LaunchInfo.bUWP)
        {
            return false;
        }
        return PlayerPrefs.HasKey(key);
    }

    public static float GetFloat(string key, float defaultValue)
    {
        if (LaunchInfo.bUWP)
        {
            return defaultValue;
        }
        return PlayerPrefs.GetFloat(key, defaultValue);
    }
    public static void SetFloat(string key, float value)
    {
        // Returns before writing on UWP, so a later GetFloat there still yields the default.
        if (LaunchInfo.bUWP)
        {
            return;
        }
        PlayerPrefs.SetFloat(key,value);
    }

    public static int GetInt(string key, int defaultValue)
    {
        if (LaunchInfo.bUWP)
        {
            return defaultValue;
        }
        return PlayerPrefs.GetInt(key, defaultValue);
    }
    public static void SetInt(string key, int value)
    {
        if (LaunchInfo.bUWP)
        {
            return;
        }
        PlayerPrefs.SetInt(key, value);
    }
    public void SaveDataToDevice(string key, string value, bool isUpdate)
    {
        // The checks run in order, so a build with bEditor set uses PlayerPrefs even if bIPhone is
        // also set; isUpdate matters only on iOS.
        if (LaunchInfo.bAndroid || LaunchInfo.bWin || LaunchInfo.bEditor)
        {
            PlayerPrefs.SetString(key, value);
        }
        else if (LaunchInfo.bIPhone)
        {
            MobileSDKDllImport.saveDataToDevice(key, value, isUpdate);
        }
        else if (LaunchInfo.bUWP)
        {

        }
    }
    public string GetDataFromDevice(string key,string defaultValue = "")
    {
        // The PlayerPrefs branch ignores defaultValue and uses PlayerPrefs' own default for a
        // missing key.
        if (LaunchInfo.bAndroid || LaunchInfo.bWin || LaunchInfo.bEditor)
        {
            return PlayerPrefs.GetString(key);
        }
        else if (LaunchInfo.bIPhone)
        {
            return MobileSDKDllImport.getDataFromDevice(key);
        }
        else if (LaunchInfo.bUWP)
        {

        }
        // defaultValue is returned only on UWP or when no platform flag matches.
        return defaultValue;
    }


    public string GetDeviceNetworkMask()
    {
        string netMask = "0.0.0.0";
        if (LaunchInfo.bIPhone)
        {
            netMask = iOSMobileSDK.iOSGetDeviceNetMask();
        }

        return netMask;
    }
    #region 处理android平台回调

    private void OnCheckNewVersionUpdate(string data)
    {
        // A reply with no stored delegate is ignored; only the first part of the split reply is
        // passed on.
        if (mCheckNewVersionHandler != null)
        {
            string[] str = GetAndroidStr(data);
            mCheckNewVersionHandler(str[0]);
        }
    }
    
   
    private void OnClearBackgroundProcess(string data)
    {
        if (mClearBackgroundProcessHandler != null)
        {
            string[] strRet = GetAndroidStr(data);
            // Needs three parts, e.g. ["true","0","512"] gives (true, 0, 512); fewer parts or
            // non-numeric values throw before the delegate runs.
            mClearBackgroundProcessHandler(bool.Parse(strRet[0]), int.Parse(strRet[1]), int.Parse(strRet[2]));
        }
    }

    private void OnRequestPermission(string data)
    {
        if (mRequestPermissionHandler != null)
        {
            string[] str = GetAndroidStr(data);
            // Needs two parts: a bool flag and the permission name.
            mRequestPermissionHandler(bool.Parse(str[0]), str[1]);
        }
    }

    private void OnGetOldMobileVerifyCodeResult(string data)
    {
        if (mOnGetOldMobileVerifyCodeResultHandler != null)
        {
            // The whole reply is parsed as JSON; malformed text throws before the delegate is
            // called, and the delegate stays stored for any later reply.
            JsonData setData = JsonMapper.ToObject(data);
            mOnGetOldMobileVerifyCodeResultHandler(setData);
        }
    }
    private void OnCheckOldMobileNumberResult(string data)
    {
        if (mOnCheckOldMobileNumberResultHandler != null)
        {
            // Same pattern as the other JSON replies: parse, then call the delegate from the last
            // BindMobileChangeCheckCodeWithCallBack.
            JsonData setData = JsonMapper.ToObject(data);
            mOnCheckOldMobileNumberResultHandler(setData);
        }
    }
    private void OnGetNewMobileVerifyCodeResult(string data)
    {
        if (mOnGetNewMobileVerifyCodeResultHandler != null)
        {
            // Reply to BindMobileChangeSendNewWithCallBack.
            JsonData setData = JsonMapper.ToObject(data);
            mOnGetNewMobileVerifyCodeResultHandler(setData);
        }
    }
    private void OnBindNewMobileChangeResult(string data)
    {
        if (mOnBindNewMobileChangeResultHandler != null)
        {
            // Reply to BindMobileChangeWithCallBack, the last step of the mobile change.
            JsonData setData = JsonMapper.ToObject(data);
            mOnBindNewMobileChangeResultHandler(setData);
        }
    }
    private void OnGetBindMobileOrEmail(string data)
    {
        if (bindStatusHandler != null)
        {
            // Reaches the delegate stored by iOSGetBindMobileOrEmailStatus.
            JsonData setData = JsonMapper.ToObject(data);
            bindStatusHandler(setData);
        }
    }
    private void OnMatchingRoleResult(string data)
    {
        if (mOnMatchingRoleResultHandler != null)
        {
            // Reaches the delegate stored by MatchingRole.
            JsonData setData = JsonMapper.ToObject(data);
            mOnMatchingRoleResultHandler(setData);
        }
    }
    private void OnDestructionRoleResult(string data)
    {
        if (mOnDestructionRoleResultHandler != null)
        {
            // Reaches the delegate stored by DestructionRole.
            JsonData setData = JsonMapper.ToObject(data);
            mOnDestructionRoleResultHandler(setData);
        }
    }
    private void OnQueryRoleResult(string data)
    {
        if (mOnQueryRoleResultHandler != null)
        {
            // Reaches the delegate stored by QueryRole.
            JsonData setData = JsonMapper.ToObject(data);
            mOnQueryRoleResultHandler(setData);
        }
    }

    private void OnAuthEmailRole(string data)
    {
        if (mOnAuthemailRoleHandler != null)
        {
            // Reaches the delegate stored by AuthEmailRole.
            JsonData setData = JsonMapper.ToObject(data);
            mOnAuthemailRoleHandler(setData);
        }
    }

    private void OnDestructionRoleAccountResult(string data)
    {
        if (mOnDestructionRoleAccount != null)
        {
            // Reaches the delegate stored by DestructionRoleAccount, which is separate from the
            // DestructionRole delegate.
            JsonData setData = JsonMapper.ToObject(data);
            mOnDestructionRoleAccount(setData);
        }
    }

    private void OnSignAppleLoginComplete(string data)
    {
        if (mOnSignAppleLoginHandler != null)
        {
            // Reaches the delegate stored by SignAppleLoginComplete.
            JsonData setData = JsonMapper.ToObject(data);
            mOnSignAppleLoginHandler(setData);
        }

    }
    #endregion

    #region 处理ios平台回调

    public int RepeatPhoneNumberFbiSendAndValidateBindingMobileWith(string phone, string code)
    {
        // Unlike the callback methods, these return the native int at once; -1 is returned off
        // iOS.
        int result = -1;
        if (LaunchInfo.bIPhone)
        {
            result = MobileSDKDllImport.RepeatPhoneNumberFbiSendAndValidateBindingMobileWith(phone,code);
        }

        return result;
    }

    public int RepeatPhoneNumberBindingSendWith(string phone)
    {
        // -1 off iOS, otherwise the native result.
        int result = -1;
        if (LaunchInfo.bIPhone)
        {
            result = MobileSDKDllImport.RepeatPhoneNumberBindingSendWith(phone);
        }

        return result;
    }

    public int RepeatPhoneNumberBindingValideWith(string phone, string code)
    {
        // -1 off iOS, otherwise the native result.
        int result = -1;
        if (LaunchInfo.bIPhone)
        {
            result = MobileSDKDllImport.RepeatPhoneNumberBindingValideWith(phone, code);
        }

        return result;
    }
    
    /// <summary>
    /// 向老手机发送验证码
    /// </summary>
    public void BindMobileChangeSendOldWithCallBack(string oldNum, OnGetOldMobileVerifyCodeResultHandler handler)
    {
        // The delegate is stored on every platform, but only iOS starts the request, so elsewhere
        // it is never called.
        mOnGetOldMobileVerifyCodeResultHandler = handler;
        if (LaunchInfo.bIPhone)
        {
            MobileSDKDllImport.BindMobileChangeSendOldWithCallBack(oldNum);
        }
    }

    public void BindMobileChangeCheckCodeWithCallBack(string oldNum, string code, OnCheckOldMobileNumberResultHandler handler)
    {
        // Each step of the mobile change keeps its own delegate field, so the steps' handlers
        // coexist; this class does not enforce their order.
        mOnCheckOldMobileNumberResultHandler = handler;
        if (LaunchInfo.bIPhone)
        {
            MobileSDKDllImport.BindMobileChangeCheckCodeWithCallBack(oldNum, code);
        }
    }

    public void BindMobileChangeSendNewWithCallBack(string newNum, OnGetNewMobileVerifyCodeResultHandler handler)
    {
        // The new number gets its own delegate field, separate from the old-number steps.
        mOnGetNewMobileVerifyCodeResultHandler = handler;
        if (LaunchInfo.bIPhone)
        {
            MobileSDKDllImport.BindMobileChangeSendNewWithCallBack(newNum);
        }
    }

    public void BindMobileChangeWithCallBack(string aid, string newNum, string code, OnBindNewMobileChangeResultHandler handler)
    {
        // The aid is passed with the new number and code to the native bind call.
        mOnBindNewMobileChangeResultHandler = handler;
        if (LaunchInfo.bIPhone)
        {
            MobileSDKDllImport.BindMobileChangeWithCallBack(aid, newNum, code);
        }
    }

    public void iOSGetBindMobileOrEmailStatus(iOSGetBindMobileOrEmailStatusReaultHandler handler)
    {
        bindStatusHandler = handler;
        if (LaunchInfo.bIPhone)
        {
            // This request goes through the SnailAnySDKDllImport binding, while most iOS account
            // calls here use MobileSDKDllImport.
            SnailAnySDKDllImport.AnysdkGetBindMobileOrEmailStatus();
        }
    }

    public void MatchingRole(string identity, string realName, string account, OnMatchingRoleResultHandler handler)
    {
        // Like the other account calls, the delegate is stored before the iOS check.
        mOnMatchingRoleResultHandler = handler;
        if (LaunchInfo.bIPhone)
        {
            MobileSDKDllImport.MatchingRole(identity, realName, account);
        }
    }

    public void DestructionRole(string identity, string realName, string account, string gameid, string serverid, string roletype, string role, string type, OnDestructionRoleResultHandler handler)
    {
        mOnDestructionRoleResultHandler = handler;
        if (LaunchInfo.bIPhone)
        {
            // The eight strings are forwarded in parameter order.
            MobileSDKDllImport.DestructionRole(identity, realName, account, gameid, serverid, roletype, role, type);
        }
    }

    public void QueryRole(string gameid, string account, string serverId, OnQueryRoleResultHandler handler)
    {
        // The reply arrives later through OnQueryRoleResult.
        mOnQueryRoleResultHandler = handler;
        if (LaunchInfo.bIPhone)
        {
            MobileSDKDllImport.QueryRole(gameid, account, serverId);
        }
    }

    public void SignAppleLoginComplete(OnSignAppleLoginHandler handler)
    {
        // No arguments are sent; the result arrives through the OnSignAppleLoginComplete callback
        // name.
        mOnSignAppleLoginHandler = handler;
        if (LaunchInfo.bIPhone)
        {
            MobileSDKDllImport.SignAppleLoginComplete();
        }
    }

    public void AuthEmailRole(string account, OnAuthemailRoleHandler handler)
    {
        // The reply arrives later through OnAuthEmailRole.
        mOnAuthemailRoleHandler = handler;
        if (LaunchInfo.bIPhone)
        {
            MobileSDKDllImport.AuthEmailRole(account);
        }
    }

    public void DestructionRoleAccount(string account, string gameid, string serverid, string roletype, string role, string type, string authCode, OnDestructionRoleAccount handler)
    {
        // Uses its own delegate field, apart from DestructionRole's.
        mOnDestructionRoleAccount = handler;
        if (LaunchInfo.bIPhone)
        {
            MobileSDKDllImport.DestructionRoleAccount(account, gameid, serverid, roletype, role, type, authCode);
        }
    }


    #endregion

}
