/*
 * Bridges platform login callbacks into the game. LoginCallbackDefine holds the callback names
 * each platform reports, and LoginService maps those names to its private handlers when
 * CreateService runs. The public Channel* methods store the caller's delegate in a field and then
 * start the platform request. The platform's later callback finds that stored delegate and invokes
 * it with a result code: "2" for success, "1" for failure or "0" for cancel. Platform-specific
 * work is gated by LaunchInfo flags, and the iOS network helpers fall back to plain values or
 * Unity reachability on other platforms.
 */
using System;

using Civilization.Core.Net;
using API = Civilization.GameLogic.API;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Language;
using Civilization.Launch.Utils;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using UnityEngine;
using Civilization.GameLogic.Define;

public class LoginCallbackDefine
{
	//Android对应字段
	public static string ANDROID_ON_LOGIN_SUCCESS = "onLoginSuccess";
	public static string ANDROID_ON_LOGIN_FAIL = "onLoginFail";
	public static string ANDROID_ON_LOGIN_CANCEL = "onLoginCancel";
	public static string ANDROID_ON_LOGOUT_SUCCESS = "onLogoutSuccess";
	public static string ANDROID_ON_LOGOUT_FAIL = "onLogoutFail";
	public static string ANDROID_ON_SWITCH_SUCCESS = "onSwitchAccountSuccess";
	public static string ANDROID_ON_SWITCH_FAIL = "onSwitchAccountFail";
	
	//IOS对应字段
	public static string IOS_ON_LOGIN_CALLBACK = "OnLoginFinishedResult"; 
	public static string IOS_ON_LOGOUT_CALLBACK = "OnLogoutFinishedResult";
	public static string IOS_ON_INTERNET_CALLBACK = 	"OnInternetConnectionChangeResult";

    //UWP对应字段
    public static string UWP_ON_LOGIN_CALLBACK = "OnLoginFinishedResult";
    public static string UWP_ON_LOGOUT_CALLBACK = "OnLogoutFinishedResult";
    public static string UWP_ON_GET_PUSH_TOKEN = "OnGetPushToken";
}

public class LoginService : IPlatformService
{
	public delegate void OnLoginHandler(string result, string account, string password, string loginString);
	/// <summary>
	/// Shared by the login and account-change paths, and read by the Android, iOS and UWP result
	/// handlers alike; whichever call assigned it last receives the next login result.
	/// </summary>
	public OnLoginHandler onLoginHandler;
	
	public delegate void OnLogoutHandler(string result, string msg);
	public OnLogoutHandler onLogoutHandler;
	
	public delegate void OnSwitchAccountHandler(string result, string msg);
	public OnSwitchAccountHandler onSwitchAccountHandler;
    private string mUWPPushToken = string.Empty;
	/// <summary>
	/// Set only by U3D_IsIPv6 on iOS; OnInternetConnectionChange invokes it when the iOS
	/// connection-change callback fires.
	/// </summary>
	private Action onInternetConnectionChange;

    /// <summary>
    /// UWP推送Token
    /// </summary>
    public string UWPPushToken
    {
        get
        {
            return mUWPPushToken;
        }
    }
	
	/// <summary>
	/// 注册各平台回调
	/// </summary>
	public override void CreateService()
	{
		// The three flags are tested independently, so every flag that is true adds its own set of
		// handlers before base.CreateService is called.
		if (LaunchInfo.bAndroid)
		{
			RegisterHandler(LoginCallbackDefine.ANDROID_ON_LOGIN_SUCCESS, OnLoginSuccess);
			RegisterHandler(LoginCallbackDefine.ANDROID_ON_LOGIN_FAIL, OnLoginFail);
			RegisterHandler(LoginCallbackDefine.ANDROID_ON_LOGIN_CANCEL, OnLoginCancel);
			RegisterHandler(LoginCallbackDefine.ANDROID_ON_LOGOUT_SUCCESS, OnLogoutSuccess);
			RegisterHandler(LoginCallbackDefine.ANDROID_ON_LOGOUT_FAIL, OnLogoutFail);
			RegisterHandler(LoginCallbackDefine.ANDROID_ON_SWITCH_SUCCESS, OnSwitchAccountSuccess);
			RegisterHandler(LoginCallbackDefine.ANDROID_ON_SWITCH_FAIL, OnSwitchAccountFail);
		}
		
		if (LaunchInfo.bIPhone)
		{
			RegisterHandler(LoginCallbackDefine.IOS_ON_LOGIN_CALLBACK, OnLoginResult);
			RegisterHandler(LoginCallbackDefine.IOS_ON_LOGOUT_CALLBACK, OnLogoutResult);
			RegisterHandler(LoginCallbackDefine.IOS_ON_INTERNET_CALLBACK, OnInternetConnectionChange);
		}
		
		if (LaunchInfo.bUWP)
		{
			RegisterHandler(LoginCallbackDefine.UWP_ON_LOGIN_CALLBACK, OnUWPLoginResult);
			RegisterHandler(LoginCallbackDefine.UWP_ON_GET_PUSH_TOKEN, OnUWPPushToken);
		}

		base.CreateService();
	}
	
	public void setChannelLogoutCallback(OnLogoutHandler handler)
	{
		if (Track)
		{
			LogHelper.LogWarning("setChannelLogoutCallback" + (handler != null));
		}
		
		// Assigning null clears the stored callback, so later logout results have no delegate to
		// reach.
		onLogoutHandler = handler;
	}
	
	public void setChannelLoginCallback(OnLoginHandler handler)
	{
		if (Track)
		{
			LogHelper.LogWarning("setChannelLoginCallback" + (handler != null));
		}
		
		onLoginHandler = handler;
	}
	
	public void setChannelSwitchAccountCallback(OnSwitchAccountHandler handler)
	{
		// Only Android stores the switch-account handler; on other platforms the call is ignored
		// and the previous handler stays in place.
		if (LaunchInfo.bAndroid)
		{
			if (Track)
			{
				LogHelper.LogWarning("setChannelSwitchAccountCallback" + (handler != null));
			}
			
			onSwitchAccountHandler = handler;
		}
	}

    public void ChannelDoLogin(string serverid, OnLoginHandler handler)
    {
        // Stored before any platform request, so a callback that arrives immediately can already
        // find it.
        onLoginHandler = handler;
        if (LaunchInfo.bAndroid)
        {
            if (Track)
            {
                LogHelper.LogWarning("ChannelDoLogin" + (handler != null));
            }

            Civilization.Core.Net.ServerInfo serInfo = Civilization.Core.Net.ServerStateManager.GetInstance().GetServerByServerId(serverid);

            // The server's special type is pushed to the SDK only when the server id resolves and
            // no channel unique name is configured; an unknown server id skips this step, and
            // login still proceeds.
            if (serInfo != null && string.IsNullOrEmpty(Config.strChannelUniqueName))
            {
                SnailSDKUtil.CallStaticRegister("setOverseasMigrationHome", "com.renveno.sdk.CPlatformSupport", (int)serInfo.mSpecialType);

            }
            
            SnailSDKUtil.CallStaticRegister("login");
        }

        if (LaunchInfo.bIPhone)
        {
            LoginServeriOS.iOSRequestToLogin(serverid);
        }

        if (LaunchInfo.bUWP)
        {
            API.CommonUI.OpenWaitPanel(99999999, SystemWaitPanel.PANEL_TYPE.TYPE_TIPS_MODAL);
            LoginServerUWP.UWPRequestToLogin();
        }
    }
	
	public void ChannelDoLogout(int flag, OnLogoutHandler handler)
	{
	    onLogoutHandler = handler;
		if(LaunchInfo.bAndroid)
		{
			if (Track)
			{
				LogHelper.LogWarning("ChannelDoLogout" + (handler != null) + "  flag=" + flag);
			}
			
			SnailSDKUtil.CallStaticRegister("logout");
		}
		
		if (LaunchInfo.bIPhone)
		{
			LoginServeriOS.iOSRequestToLogout(flag);
		}
		
		// On non-ANYSDK builds the handler gets success code "2" right away, without waiting for a
		// platform result; on Android the registered logout callbacks can invoke the same stored
		// handler again.
		if (!LaunchInfo.bANYSDK && handler != null)
		{
			handler("2", string.Empty);
		}
	}
	
	public void ChannelSwitchAccount(string serverid, OnSwitchAccountHandler handler)
	{
        // This lookup and the migration call run before any platform check, so they happen on
        // every platform.
        Civilization.Core.Net.ServerInfo serInfo = Civilization.Core.Net.ServerStateManager.GetInstance().GetServerByServerId(serverid);

        if (serInfo != null && string.IsNullOrEmpty(Config.strChannelUniqueName))
        {
            SnailSDKUtil.CallStaticRegister("setOverseasMigrationHome", "com.renveno.sdk.CPlatformSupport", (int)serInfo.mSpecialType);

        }
        onSwitchAccountHandler = handler;
		if(LaunchInfo.bAndroid)
		{
			if (Track)
			{
				LogHelper.LogWarning("ChannelDoLogout" + (handler != null) + "  serverid=" + serverid);
			}
			
			SnailSDKUtil.CallStaticRegister("switchAccount");
		}
		
		if (LaunchInfo.bIPhone)
		{
			// iOS has no separate switch callback: the account change reuses the stored login
			// delegate, and its outcome arrives through OnLoginResult rather than
			// onSwitchAccountHandler.
			iOSChangeAccount(serverid, onLoginHandler);
		}
	}
	
	public void iOSChangeAccount(string serverid, OnLoginHandler handler)
	{
		if (LaunchInfo.bIPhone)
		{
			onLoginHandler = handler;
			LoginServeriOS.iOSRequestToChangeAccount(serverid);
		}
	}
	
	public string U3DGetIPv6(string ipv4)
	{
		if (LaunchInfo.bIPhone)
		{
			return LoginServeriOS.U3DGetIPv6(ipv4);
		}
		
		// Off iOS the IPv4 string is returned unchanged.
		return ipv4;
	}
	
	public bool U3D_IsIPv6(Action change)
	{
		if (LaunchInfo.bIPhone)
		{
			onInternetConnectionChange = change;
			return LoginServeriOS.U3D_IsIPv6();
		}
		
		return false;
	}
	
	public NetStateType U3DGetCurrentNetworkStatus()
	{
		if (LaunchInfo.bIPhone)
		{
			return (NetStateType)LoginServeriOS.U3DGetCurrentNetworkStatus();
		}
		
		// Unity's reachability enum is cast straight to NetStateType, so the numeric values of the
		// two enums must line up.
		return (NetStateType)Application.internetReachability;
	}

    private void OnUWPLoginResult(string data)
    {
        if (LaunchInfo.bUWP && isDelegateNotEmpty(onLoginHandler))
        {
            LoginServerUWP.OnLoginFinishedResult(data, onLoginHandler);
        }
    }

    private void OnUWPPushToken(string data)
    {
        LogHelper.Log("OnUWPPushToken:  ", data);
        // The token is stored before the message is built and before NoticeToken is raised, so
        // anything reading UWPPushToken afterwards sees the new value.
        mUWPPushToken = data;
        // Fields are written in this fixed order: five ints, all 0 except the second, which
        // carries the language version, then the token string.
        VarStore varStore=VarStore.CreateVarStore();
        varStore.AddInt(0);//距离
        varStore.AddInt((int) Language.LanguageVersion);
        varStore.AddInt(0);//用户ID
        varStore.AddInt(0);//平台
        varStore.AddInt(0);//服务器ID
        varStore.AddString(Helper.Sdk.Login.UWPPushToken);
        Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PUSH, varStore);


        Civilization.GameLogic.API.Event.Send(EventDefine.NoticeToken, null);
    }

	private void OnLoginResult(string data)
	{
		if (LaunchInfo.bIPhone && isDelegateNotEmpty(onLoginHandler))
		{
			LoginServeriOS.OnLoginFinishedResult(data, onLoginHandler);
		}
	}
	
	private void OnLogoutResult(string msg)
	{
		if (LaunchInfo.bIPhone && isDelegateNotEmpty(onLogoutHandler))
		{
			LoginServeriOS.OnLogoutFinishedResult(msg, onLogoutHandler);
		}
	}
	
	private void OnInternetConnectionChange(string msg)
	{
		if (onInternetConnectionChange != null)
		{
			onInternetConnectionChange();
		}
	}
	
	private void OnLoginSuccess(string data)
	{
		if (Track)
		{
			LogHelper.LogWarning("OnLoginSuccess:  ", data);
		}
		
		if (LaunchInfo.bAndroid && isDelegateNotEmpty(onLoginHandler))
		{
            // GetAndroidStr may return null. This success path skips the callback on null; the fail and
            // cancel paths below report empty strings instead.
            string[] str_lst = GetAndroidStr(data);
		    // Indexes 0 to 2 are read, so a non-null parse result must hold at least three
		    // entries.
		    if (str_lst != null)
		        onLoginHandler("2", str_lst[0], str_lst[1], str_lst[2]);
		}
	}

	private void OnLoginFail(string data)
	{
		if (Track)
		{
			LogHelper.LogWarning("OnLoginFail:  ", data);
		}
		
		if (LaunchInfo.bAndroid && isDelegateNotEmpty(onLoginHandler))
		{
			string[] str_lst = GetAndroidStr(data);
			if (str_lst == null)
				onLoginHandler("1", string.Empty, string.Empty, string.Empty);
			else
				onLoginHandler("1", str_lst[0], str_lst[1], str_lst[2]);
		}
	}

	private void OnLoginCancel(string data)
	{
		if (Track)
		{
			LogHelper.LogWarning("OnLoginCancel:  ", data);
		}
		
		if (LaunchInfo.bAndroid && isDelegateNotEmpty(onLoginHandler))
		{
			string[] str_lst = GetAndroidStr(data);
			if (str_lst == null)
				onLoginHandler("0", string.Empty, string.Empty, string.Empty);
			else
				onLoginHandler("0", str_lst[0], str_lst[1], str_lst[2]);
		}
	}

	private void OnLogoutSuccess(string msg)
	{
		if (LaunchInfo.bAndroid && isDelegateNotEmpty(onLogoutHandler))
		{
			string[] str_lst = GetAndroidStr(msg);
			// Logout and switch results forward only the first parsed string, or an empty string
			// when parsing returned null.
			onLogoutHandler("2", str_lst == null ? string.Empty : str_lst[0]);
		}
	}

	private void OnLogoutFail(string msg)
	{
		if (LaunchInfo.bAndroid && isDelegateNotEmpty(onLogoutHandler))
		{
			string[] str_lst = GetAndroidStr(msg);
			onLogoutHandler("1", str_lst == null ? string.Empty : str_lst[0]);
		}
	}
	
	private void OnSwitchAccountSuccess(string msg)
	{
		if (LaunchInfo.bAndroid && isDelegateNotEmpty(onSwitchAccountHandler))
		{
			string[] str_lst = GetAndroidStr(msg);
			onSwitchAccountHandler("2", str_lst == null ? string.Empty : str_lst[0]);
		}
	}

	private void OnSwitchAccountFail(string msg)
	{
		if (LaunchInfo.bAndroid && isDelegateNotEmpty(onSwitchAccountHandler))
		{
			string[] str_lst = GetAndroidStr(msg);
			onSwitchAccountHandler("1", str_lst == null ? string.Empty : str_lst[0]);
		}
	}
}
