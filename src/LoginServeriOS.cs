using Civilization.Core.Helpers;
using UnityEngine;

/// <summary>
/// Stand-in for the iOS sign-in plugin's wrapper. No sign-in service is here: a login or account
/// change is answered at once through the login callback, and the answer is that nobody is signed
/// in ("1"); a logout ends with nobody signed in ("2"). The network answers are the engine's.
/// </summary>
public class LoginServeriOS
{
    public static void iOSRequestToLogin(string serverid)
    {
        Helper.Sdk.Login.Execute(LoginCallbackDefine.IOS_ON_LOGIN_CALLBACK, string.Empty);
    }

    public static void iOSRequestToLogout(int flag)
    {
    }

    public static void iOSRequestToChangeAccount(string serverid)
    {
        iOSRequestToLogin(serverid);
    }

    public static string U3DGetIPv6(string ipv4)
    {
        return ipv4;
    }

    public static bool U3D_IsIPv6()
    {
        return false;
    }

    public static int U3DGetCurrentNetworkStatus()
    {
        return (int)Application.internetReachability;
    }

    public static void OnLoginFinishedResult(string data, LoginService.OnLoginHandler handler)
    {
        handler("1", string.Empty, string.Empty, string.Empty);
    }

    public static void OnLogoutFinishedResult(string msg, LoginService.OnLogoutHandler handler)
    {
        handler("2", msg);
    }
}
