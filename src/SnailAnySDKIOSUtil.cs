using System.Runtime.InteropServices;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Core.Helpers;

public class SnailAnySDKIOSUtil {
#if UNITY_IPHONE
	#region 平台初始化
	[DllImport("__Internal")]
	public static extern void initAnysdk(string gameObject);
	
	[DllImport("__Internal")]
	public static extern string U3DgetChannelUniqueName();
	
	[DllImport("__Internal")]
	public static extern string U3DGetChannelName();

	[DllImport("__Internal")]
	public static extern string getChannelAddress(string plistName);
	
	[DllImport("__Internal")]
	public static extern string getChannelAnySDK(string plistName);

	[DllImport("__Internal")]
	public static extern void U3DSetGameRoleUid(string gameUID);
	#endregion
	
	#region 平台SDK登录相关
	[DllImport("__Internal")]
	public static extern void callInitFunction(string appId, string appKey, string gameId, string pId, string channelId, bool isDebuge);
	
	[DllImport("__Internal")]
	public static extern void callAnysdkLoginFunction();
	
	[DllImport("__Internal")]
	public static extern void callAnysdkLoginOutFunction(int flag);
	
	[DllImport("__Internal")]
	public static extern void callAnysdkCreateOrderNoFunction(string serverId, string account, string extra);

	public void InitCallBack(string str) {
        Civilization.Launch.Helpers.LogHelper.Log("--------InitCallBack---------");
		Civilization.Launch.Helpers.LogHelper.Log(str);
	}
	public void LoginCallBack(string str) {
        Civilization.Launch.Helpers.LogHelper.Log("--------LoginCallBack---------");
		Civilization.Launch.Helpers.LogHelper.Log(str);
	}
	public void LoginOutCallBack(string str) {
        Civilization.Launch.Helpers.LogHelper.Log("--------LoginOutCallBack---------");
		Civilization.Launch.Helpers.LogHelper.Log(str);
	}
	public void LoginCancelCallBacK(string str) {
        Civilization.Launch.Helpers.LogHelper.Log("--------LoginCancelCallBacK---------");
	}
	public void CreateOrderCallBack(string str) {
        Civilization.Launch.Helpers.LogHelper.Log("--------CreateOrderCallBack---------");
		Civilization.Launch.Helpers.LogHelper.Log(str);
	}
	public void IAPProductInfoCallBack(string str) {
        Civilization.Launch.Helpers.LogHelper.Log("--------IAPProductInfoCallBack---------");
		Civilization.Launch.Helpers.LogHelper.Log(str);
	}
	public void DoPayCallBack(string str) {
        Civilization.Launch.Helpers.LogHelper.Log("--------DoPayCallBack---------");
		Civilization.Launch.Helpers.LogHelper.Log(str);
	}
	#endregion
	#region 平台SDK相关
	[DllImport("__Internal")]
	public static extern void	commonAnysdkExpandedFunc(int type,string param);
	
	[DllImport("__Internal")]
	public static extern void	U3DshowUserCenter();
	
	[DllImport("__Internal")]
	public static extern void	U3DSetRecommendMessage(string gameName,string serverName,string downloadUrl);
	
	[DllImport("__Internal")]
	public static extern void	U3DShowFloatMeno(string gameID , string gameArea , string serverID);
	
	[DllImport("__Internal")]
	public static extern void	U3DHideFloatMeno();
	// 苹果手机t365生成订单号
	[DllImport("__Internal")]
	public static extern void	U3DAppStorePayInit(string messageObjName,string sAgentid);
	#endregion
	#region 微信相关
	[DllImport("__Internal")]
	public static extern void	U3DWeChatRegister(string appID);
	
	[DllImport("__Internal")]
	public static extern int	U3DWeChatCheck();
	
	[DllImport("__Internal")]
	public static extern void	U3DWeChatShare(string title, string content, string image, string url);
	
	[DllImport("__Internal")]
	public static extern void	U3DWChatShare(string title, string content, string image, string url);
	[DllImport("__Internal")]
	public static extern void	U3DWChatShareImage(string title, string content, string image, string url);
	[DllImport("__Internal")]
	public static extern void	U3DWChatShareFriendImage(string title, string content, string image, string url);
	#endregion
	#region Sina微博相关
	[DllImport("__Internal")]
	public static extern void	u3dWeiboShareImage(string title, string imagePath);
	
	[DllImport("__Internal")]
	public static extern int	isWeiboAppInstalled();
	
	[DllImport("__Internal")]
	public static extern void	u3dWeiboShare(string title, string content, string image, string url);
	#endregion
	#region facebook相关
	[DllImport("__Internal")]
	public static extern void	U3DFBSharePicLink(string text,string linkUrl,string picUrl);
	
	[DllImport("__Internal")]
	public static extern void	U3DFacebookInviteFriends(string linkUrl, string picUrl);
	#endregion
	#region 设备相关
	//获取当前设备亮度
	[DllImport("__Internal")]
	public static extern float	U3DGetCurrentDeviceBrightness();
	
	[DllImport("__Internal")]
	public static extern void	U3DSetDeviceBrightness(float light);
	#endregion
	
	[DllImport("__Internal")]
	public static extern void	U3DVKShare(string title,string desc,string link,string picUrl);
	
	[DllImport("__Internal")]
	public static extern void	u3dShowNaverCafe();
	
	[DllImport("__Internal")]
	public static extern void	u3dOpenEmail();

	[DllImport("__Internal")]
	public static extern void	trackRoleLevel(int level);

	[DllImport("__Internal")]
	public static extern void	trackVIPLevel(int level,string roleID);
	
	[DllImport("__Internal")]
	public static extern void	U3DSetFormUrl(string formUrl);
	
	[DllImport("__Internal")]
	public static extern void U3DSetOfficialUrl(string officialUrl);

	[DllImport("__Internal")]
	public static extern void U3DSetCustomerServiceEmail(string email);

	[DllImport("__Internal")]
	public static extern void U3DSetAgreementUrl(string agreementUrl);

	[DllImport("__Internal")]
	public static extern void U3DSetPolicyUrl(string policyUrl);
#else
	#region 平台初始化
	public static void initAnysdk(string gameObject) { }
	public static string U3DgetChannelUniqueName() {
		return string.Empty;
	}
	public static string U3DGetChannelName() {
		return string.Empty;
	}
	public static string getChannelAddress(string plistName) {
		return string.Empty;
	}
	public static string getChannelAnySDK(string plistName) {
		return string.Empty;
	}	
	public static void U3DSetGameRoleUid(string gameUID){
	}
	#endregion
	
	#region 平台登录相关
	public static void callInitFunction(string appId, string appKey, string gameId, string pId, string channelId, bool isDebuge) { }
	public static void callAnysdkLoginFunction() { }
	public static void callAnysdkLoginOutFunction(int flag) { }
	public static void callAnysdkCreateOrderNoFunction(string serverId, string account, string extra) { }

	public void InitCallBack(string str) { }
	public void LoginCallBack(string str) { }
	public void LoginOutCallBack(string str) { }
	public void LoginCancelCallBacK(string str) { }
	public void CreateOrderCallBack(string str) { }
	public void IAPProductInfoCallBack(string str) { }
	public void DoPayCallBack(string str) { }
	#endregion
	#region 平台SDK相关
	public static void		commonAnysdkExpandedFunc(int type, string param) { }
	public static void		U3DshowUserCenter() { }
	public static void		U3DSetRecommendMessage(string gameName, string serverName, string downloadUrl) { }
	public static void		U3DShowFloatMeno(string gameID , string gameArea , string serverID) { }
	public static void		U3DHideFloatMeno() { }
	public static void		U3DAppStorePayInit(string messageObjName, string sAgentid) { }
	#endregion
	#region 微信相关
	public static void		U3DWeChatRegister(string appID) { }
	public static int		U3DWeChatCheck() {
		return 0;
	}
	public static void		U3DWeChatShare(string title,string content, string image,string url) { }
	public static void		U3DWChatShare(string title, string content, string image, string url) { }
	public static void		U3DWChatShareImage(string title, string content, string image, string url) { }
	public static void		U3DWChatShareFriendImage(string title, string content, string image, string url) { }
	#endregion
	#region sina微博相关
	public static void		u3dWeiboShareImage(string title, string imagePath) { }
	public static int		isWeiboAppInstalled() {
		return 0;
	}
	public static void		u3dWeiboShare(string title, string content, string image, string url) { }
	#endregion
	#region facebook相关
	public static void		U3DFBSharePicLink(string text, string linkUrl, string picUrl) { }
	public static void		U3DFacebookInviteFriends(string linkUrl, string picUrl) { }
	#endregion
	#region 设备相关
	//获取当前设备亮度
	public static float		U3DGetCurrentDeviceBrightness()	 {
		return 0f;
	}
	public static void		U3DSetDeviceBrightness(float light) {}
	#endregion
	public static void		U3DVKShare(string title, string desc, string link, string picUrl) { }
	public static void		u3dShowNaverCafe() { }
	public static void		u3dOpenEmail() { }
	public static void trackRoleLevel(int level) { }

	public static void trackVIPLevel(int level, string roleID) { }
	public static void U3DSetFormUrl(string formUrl) { }
	public static void		U3DSetOfficialUrl(string officialUrl) { }
	public static void U3DSetCustomerServiceEmail(string email) { }
	public static void U3DSetAgreementUrl(string agreementUrl) { }
	public static void U3DSetPolicyUrl(string policyUrl) { }
#endif
}
