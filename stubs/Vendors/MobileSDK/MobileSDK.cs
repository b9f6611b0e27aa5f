// Stand-in for the iOS mobile SDK's native entry points (device information, local notifications, web
// views, a device key-value store and the account services). Device questions are answered from this
// machine; notifications, web views and account services have no device or service behind them here,
// so they are accepted and no result comes back, apart from phone binding, which PhoneBinding.cs
// answers, and account deactivation's requests, which AccountDeactivation.cs answers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using UnityEngine;

public static class iOSMobileSDK
{
    private static readonly string lifeCycleId = Guid.NewGuid().ToString("N");

    public static void iOSCheckAppNewVersion(string updateUrl) { }
    public static void iOSSetNotification(string title, string content) { }
    public static void iOSSetNotifyAt(int hour, int minutes) { }
    public static void iOSSetNotifyEverydayAt(int hour, int minutes) { }
    public static void iOSSetNotifyWeeklyAt(int week, int hour, int minutes) { }
    public static void iOSSetNotifyAfterMinutes(int minutes) { }
    public static void iOSCancelANotification(string title) { }
    public static void iOSCancelAllNotifications() { }
    public static void openBrowser(string url) { }
    public static void showNoticeWebView(string url) { }
    public static void showADWebView(string url) { }

    /// <summary>
    /// One id for each run of the program.
    /// </summary>
    public static string iOSGetLifeCycleID() { return lifeCycleId; }

    public static string iOSGetIPAddress()
    {
        UnicastIPAddressInformation a = FirstIPv4();
        return a != null ? a.Address.ToString() : "127.0.0.1";
    }

    public static string iOSGetDeviceNetMask()
    {
        UnicastIPAddressInformation a = FirstIPv4();
        return a != null ? a.IPv4Mask.ToString() : "0.0.0.0";
    }

    public static string iOSGetDeviceID() { return SystemInfo.deviceUniqueIdentifier; }

    /// <summary>
    /// This machine has no advertising id.
    /// </summary>
    public static string iOSGetDeviceIDFA() { return string.Empty; }

    /// <summary>
    /// This machine has no mobile carrier.
    /// </summary>
    public static string iOSGetProviderName() { return string.Empty; }

    public static string iOSGetDeviceType() { return SystemInfo.deviceModel; }

    public static string iOSGetDeviceArchiture() { return RuntimeInformation.ProcessArchitecture.ToString(); }

    public static string iOSGetOSName() { return Environment.OSVersion.Platform.ToString(); }

    public static string iOSGetOSVersion() { return Environment.OSVersion.Version.ToString(); }

    public static bool iOSIsDeviceHasRoot() { return false; }

    public static int iOSGetNetworkType() { return (int)Application.internetReachability; }

    // Sizes are in megabytes.
    public static long iOSGetAppMemorySize() { return Process.GetCurrentProcess().WorkingSet64 >> 20; }

    public static long iOSGetAppMemorySizeByUsingPhys() { return Process.GetCurrentProcess().PrivateMemorySize64 >> 20; }

    public static long iOSGetFreeMemorySize()
    {
        GCMemoryInfo info = GC.GetGCMemoryInfo();
        return (info.TotalAvailableMemoryBytes - info.MemoryLoadBytes) >> 20;
    }

    public static long iOSGetTotalMemorySize() { return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20; }

    public static long iOSGetFreeDiskSize() { return new DriveInfo(Path.GetPathRoot(Application.persistentDataPath)).AvailableFreeSpace >> 20; }

    public static long iOSGetTotalDiskSize() { return new DriveInfo(Path.GetPathRoot(Application.persistentDataPath)).TotalSize >> 20; }

    private static UnicastIPAddressInformation FirstIPv4()
    {
        foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
        {
            if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
            foreach (UnicastIPAddressInformation a in ni.GetIPProperties().UnicastAddresses)
            {
                if (a.Address.AddressFamily == AddressFamily.InterNetwork) return a;
            }
        }
        return null;
    }
}

public static class MobileSDKDllImport
{
    private static readonly Dictionary<string, string> deviceData = new Dictionary<string, string>();

    /// <summary>
    /// Keeps a value for the run; with isUpdate false an existing value stays.
    /// </summary>
    public static void saveDataToDevice(string key, string value, bool isUpdate)
    {
        if (isUpdate || !deviceData.ContainsKey(key)) deviceData[key] = value;
    }

    public static string getDataFromDevice(string key)
    {
        string value;
        return deviceData.TryGetValue(key, out value) ? value : string.Empty;
    }

    // Phone binding answers at once through PhoneBinding (with no code, the first bind sends one); a
    // change of the bound number gets no reply.
    public static int RepeatPhoneNumberFbiSendAndValidateBindingMobileWith(string phone, string code) { return string.IsNullOrEmpty(code) ? PhoneBinding.Send(phone) : PhoneBinding.Check(phone, code); }
    public static int RepeatPhoneNumberBindingSendWith(string phone) { return PhoneBinding.Send(phone); }
    public static int RepeatPhoneNumberBindingValideWith(string phone, string code) { return PhoneBinding.Check(phone, code); }
    public static void BindMobileChangeSendOldWithCallBack(string oldNum) { }
    public static void BindMobileChangeCheckCodeWithCallBack(string oldNum, string code) { }
    public static void BindMobileChangeSendNewWithCallBack(string newNum) { }
    public static void BindMobileChangeWithCallBack(string aid, string newNum, string code) { }
    public static void MatchingRole(string identity, string realName, string account) { AccountDeactivation.MatchingRole(identity, realName, account); }
    public static void DestructionRole(string identity, string realName, string account, string gameid, string serverid, string roletype, string role, string type) { AccountDeactivation.DestructionRole(identity, realName, account, role); }
    public static void QueryRole(string gameid, string account, string serverId) { }
    public static void SignAppleLoginComplete() { AccountDeactivation.SignAppleLoginComplete(); }
    public static void AuthEmailRole(string account) { AccountDeactivation.AuthEmailRole(account); }
    public static void DestructionRoleAccount(string account, string gameid, string serverid, string roletype, string role, string type, string authCode) { AccountDeactivation.DestructionRoleAccount(account, role, authCode); }
}

public static class iOSSnailAnySDK
{
    public static string iOSGetGameVersionAtPlist() { return Application.version; }
    public static void iOSShowUserCentificationView(string aid, string gameId) { }
    public static void iOSShowUserCenterView() { }
}
