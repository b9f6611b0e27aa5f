using UnityEngine;
using System;
using System.Runtime.InteropServices;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils;
using Civilization.Launch.Language;

public class SnailMobileInterface : MonoBehaviour {
#if UNITY_IPHONE
#region 平台SDK初始化
    [DllImport("__Internal")]
    public static extern void 	init(string gameObject,int type,bool isDebuge);
#endregion
#region 广告和统计SDK
    //设置发送消息给哪个GameObject
    [DllImport("__Internal")]
    public static extern void	setGamObject(string gameObject);
    //app版本小于服务器后台配置版本就会提示玩家，并提示玩家去下载最新版本
    [DllImport("__Internal")]
    public static extern void	checkNewVersion(string url);
    //app(游戏)启动时调用
    [DllImport("__Internal")]
    public static extern void	adsOnStart(string meitiId , string account , int gameId);
    //app(游戏)关闭时调用
    [DllImport("__Internal")]
    public static extern void	adsOnStop(string meitiId , string account , int gameId); 

    //事件统计
    [DllImport("__Internal")]
    public static extern void	adsEvent(string eventId , string meitiId , string account , int gameId);
    #endregion
    #region 行为统计SDK
    //初始化行为统计（5）
    [DllImport("__Internal")]
    public static extern void 	actionInit(string url, int gameId, string channelId, string address);
    //网络事件，登陆成功，传递账号，角色名，服务器编号，服务器ip地址，是否登陆成功，起效时间
    //（8）
    [DllImport("__Internal")]
    public static extern void 	actionLogin(string account, string roleName, int serverId, 
                                              string serverIp, bool isSuccess, int actTime);
    [DllImport("__Internal")]
    public static extern void 	actionCreateRole(string roleName, int actTime, bool isSuccess);

    //进入后台（后按Home键，被其他应用切断进入后台)(10,11)

    [DllImport("__Internal")]
    public static extern void 	actionOnStop();
    [DllImport("__Internal")]
    public static extern void 	actionOnStart();

    //激活正常启动(12)
    [DllImport("__Internal")]
    public static extern void 	actionActivate();
    //加载资源(13)
    [DllImport("__Internal")]
    public static extern void 	actionLoadResource(bool isSuccess, int actTime);
    //进入主界面（如，初始化游戏资源到进入主界面算一次launch事件 ）(14)
    [DllImport("__Internal")]
    public static extern void 	actionLaunch();
    //正常退出（如，直接退出游戏，结束应用退出等 ）(15)
    [DllImport("__Internal")]
    public static extern void	actionExit(int putTime);
    //异常退出（如，断网等情况到主界面，主界面被打翻退出游戏某些崩溃的方式，需要应用内捕获，捕获后会自行退出）(16)
    [DllImport("__Internal")]
    public static extern void 	actionOffLine(int putTime);
    //统计自定义事件，事件id事件内容(17)
    [DllImport("__Internal")]
    public static extern void	actionEvent(int eventId, string content);

    //进入游戏场景，调用一次，具体到各个游戏。（如：天涯批发游戏的进入场景）
	[DllImport("__Internal")]
	public static extern void	enterGame();

	//每一帧执行完，传入帧数
	[DllImport("__Internal")]
	public static extern void	sendDeviceFrame(int frame);
    #endregion
    #region 通道SDK换机相关
    [DllImport("__Internal")]
    public static extern void	initChannelSDK();
    [DllImport("__Internal")]
    public static extern void	engineStart();
    //资源更新成功，通调通道
     [DllImport("__Internal")]
    public static extern void 	updateResSuccess();
     #endregion
     #region 异常捕获
     [DllImport("__Internal")]
     public static extern void 	crashInitExceptionCatcher(
     		string errorUrl,
     		string uploadFileUrl,
     		string nativeErrorUrl,
     		string gameId,
     		string channelName,
     		string roleName,
     		string account,
     		string channelID,
     		bool enableSubmitPhoneNumber,
     		string gameFilePath
     		);
     //初始化BugTags时调用，设置账号信息 account
    [DllImport("__Internal")]
    public static extern void 	crashSetAccount(string account);
    //初始化BugTags时调用，设置角色名 roleName
    [DllImport("__Internal")]
    public static extern void 	crashSetRoleName(string roleName);
    //初始化BugTags时调用，设置场景ID sceneid
    [DllImport("__Internal")]
    public static extern void 	crashSetSceneId(string sceneid);
    [DllImport("__Internal")]
    public static extern void 	crashTestJava();
    [DllImport("__Internal")]
    public static extern void 	crashTestNative();
    [DllImport("__Internal")]
    public static extern void 	crashTestIOS();
    //发送数据localUrl,transferUrl
    [DllImport("__Internal")]
    public static extern void 	sendUpdateInfo(string url, string parmess);
    [DllImport("__Internal")]
    public static extern void 	sendKartunToServer(string url, string parmess);
    #endregion
    #region 更穊通信LOG上报
    [DllImport("__Internal")]
    public static extern void 	uploadLogFile(string address, string fileName, string sid, int type);
    [DllImport("__Internal")]
    public static extern void 	uploadLogFileByZip(string address, string fileName, string sid, int zipSize, int type);
    [DllImport("__Internal")]
    public static extern void 	setUploadTraceLogCallback(int funAddress);
    #endregion
    #region 获取设备信息

    [DllImport("__Internal")]
     public static extern string getAppPackage();
       
    [DllImport("__Internal")]
     public static extern string getAppVersion();
    
    [DllImport("__Internal")]
     public static extern string getLifeCycleId();
     
    [DllImport("__Internal")]
     public static extern string getIPAddress();

    [DllImport("__Internal")]
     public static extern string getDeviceID();

    [DllImport("__Internal")]
     public static extern string getDeviceIDFA();
     
    [DllImport("__Internal")]
     public static extern string getProviderName();

    [DllImport("__Internal")]
     public static extern long getAvailableMemorySize();
         
    [DllImport("__Internal")]
     public static extern long getTotalMemorySize();

    [DllImport("__Internal")]
     public static extern int  getBatteryLevel();

    [DllImport("__Internal")]
     public static extern int  getScreenWidth();

    [DllImport("__Internal")]
     public static extern int  getScreenHeight();
     
    [DllImport("__Internal")]
     public static extern string getOSName();
    
    [DllImport("__Internal")]
     public static extern string getOSVersion();
    
    [DllImport("__Internal")]
     public static extern string getDeviceName();
    
    [DllImport("__Internal")]
     public static extern string getNetworkType();

    [DllImport("__Internal")]
     public static extern bool isRoot();

    [DllImport("__Internal")]
     public static extern void openBrowser(string url);	

    [DllImport("__Internal")]
     public static extern void showWebPage(string url,int gravity,int offsetX,int offsetY,double widthPercent,double heightPercent);

    [DllImport("__Internal")]
     public static extern float getFreeDiskSize();

    [DllImport("__Internal")]
     public static extern float getTotalDiskSize();

    [DllImport("__Internal")]
     public static extern string getDataFromDevice(string key);

    [DllImport("__Internal")]
     public static extern void saveDataToDevice(string key,string value,bool isUpdate);

    [DllImport("__Internal")]
     public static extern void gotoRater(string appid);

    [DllImport("__Internal")]
     public static extern string getBroadcastAddress();

    [DllImport("__Internal")]
     public static extern string getNetMask();

    [DllImport("__Internal")]
     public static extern string getArchiture();

    [DllImport("__Internal")]
     public static extern void getDeviceLocation();

    [DllImport("__Internal")]
     public static extern void setCurrLanguage(string lanName);

    [DllImport("__Internal")]
     public static extern string getLanguageTxtForKey(string key);

    [DllImport("__Internal")]
     public static extern void showADWebView(string url);

    [DllImport("__Internal")]
     public static extern bool postIAPinfo(string account,string roleName,string gameid,string serverId,string orderId,string productId ,string price,string quantity, string sign,string httpAddress);

    [DllImport("__Internal")]
     public static extern void setNotification(string title,string message);

    [DllImport("__Internal")]
     public static extern void notifyAt(int triggerHour,int triggerMinute);

    [DllImport("__Internal")]
     public static extern void notifyEverydayAt(int triggerHour,int triggerMinute);

    [DllImport("__Internal")]
     public static extern void notifyAfterMinutes(int minutesDelay);

    [DllImport("__Internal")]
     public static extern void notifyWeeklyAt(int triggerDayOfWeek,int triggerHour,int triggerMinute);

    [DllImport("__Internal")]
     public static extern void cancelAllNotifications();

    [DllImport("__Internal")]
     public static extern void cancelANotification(string title);

    [DllImport("__Internal")]
     public static extern void initDeviceToken();

    [DllImport("__Internal")]
     public static extern string getDeviceToken();

    [DllImport("__Internal")]
     public static extern void startPushService(string apiKey,string host,string port);

    [DllImport("__Internal")]
     public static extern void stopPushService();

    [DllImport("__Internal")]
     public static extern string getMD5FingerPrint();

    [DllImport("__Internal")]
     public static extern string getSHA1FingerPrint();

    [DllImport("__Internal")]
     public static extern string getSerial();

    [DllImport("__Internal")]
     public static extern float getBatteryTemp();

    [DllImport("__Internal")]
     public static extern long getRestSDCardSpace();

    [DllImport("__Internal")]
     public static extern long getTotalSDCardSpace();

    [DllImport("__Internal")]
     public static extern bool isNetworkAvailable();

    [DllImport("__Internal")]
     public static extern bool isInstalledFirst(string appPackage);

    [DllImport("__Internal")]
     public static extern bool isInstalledSecond(string appPackage,string version);

    [DllImport("__Internal")]
     public static extern bool isObox();

    [DllImport("__Internal")]
     public static extern bool isMuchPhone();

    [DllImport("__Internal")]
     public static extern bool isMountedSDCard();

    [DllImport("__Internal")]
     public static extern void dismissWebPage();

    [DllImport("__Internal")]
     public static extern int getResourceId(string name,string type);

    [DllImport("__Internal")]
     public static extern void clearBackgroundProcess();

    [DllImport("__Internal")]
     public static extern bool checkPermissionGranted(string permission);

    [DllImport("__Internal")]
     public static extern void requestPermission(string activity,string permission);

    [DllImport("__Internal")]
     public static extern string getDeviceCID();

    [DllImport("__Internal")]
     public static extern void nslogMessage(string str);

    [DllImport("__Internal")]
     public static extern string getValueFromKeyAnySDK(string plistName,string keyName);

    [DllImport("__Internal")]
     public static extern void U3DCopyToPasteboard(string text);

    [DllImport("__Internal")]
     public static extern bool U3DIsSupportReplay();

    [DllImport("__Internal")]
     public static extern void U3DStartRecording();

    [DllImport("__Internal")]
     public static extern void U3DStopRecording();

    [DllImport("__Internal")]
     public static extern void U3DDiscardRecording();

    [DllImport("__Internal")]
     public static extern void U3DDisplayRecordingContent();

    [DllImport("__Internal")]
     public static extern string U3DGetIPv6(string ipv4);

    [DllImport("__Internal")]
     public static extern bool U3D_IsIPv6();

    [DllImport("__Internal")]
     public static extern int U3DGetCurrentNetworkStatus();

    [DllImport("__Internal")]
     public static extern void U3DInitGameCenter();

    [DllImport("__Internal")]
     public static extern void U3DloadAchieveMents();

    [DllImport("__Internal")]
     public static extern void U3DShowGameCenterWithCatagory(string category);

    [DllImport("__Internal")]
     public static extern void U3DShowBanner(string title,string msg);

    [DllImport("__Internal")]
     public static extern void U3DReportScore(int score,string category);

    [DllImport("__Internal")]
     public static extern void U3DSubmitAllSavedScores();

    [DllImport("__Internal")]
     public static extern void U3DReportAchievement(string identifier,double percentComplete);

    [DllImport("__Internal")]
     public static extern bool U3DUserAuthenticated();

    [DllImport("__Internal")]
     public static extern bool U3DSystemShake();

    [DllImport("__Internal")]
     public static extern bool ShowCGMovie();

    [DllImport("__Internal")]
     public static extern int AnysdkGetLocalSDKLanguageOfUSA();

    [DllImport("__Internal")]
     public static extern void AnysdkSetSDKLanguageForUSA(int lan);
     #endregion
#else
#region 平台SDK初始化
    public static void init(string gameObject,int type,bool isDebuge) { }
#endregion

#region 获取设备信息
    public static void			setGamObject(string gameObject) { }
    public static void			checkNewVersion(string url) {}
    public static void			adsOnStart(string meitiId, string account, int gameId) {}
    public static void			adsOnStop(string meitiId, string account, int gameId) {}
    public static void			adsEvent(string eventId, string meitiId, string account, int gameId) {}

    public static void			actionInit(string url, int gameId, string channelId, string address) {}
    public static void			actionLogin(string account, string roleName, int serverId, 
                                              string serverIp, bool isSuccess, int actTime) {}

    public static void			actionCreateRole(string roleName, int actTime, bool isSuccess) {}
    public static void			actionOnStop() { }
    public static void			actionOnStart() { }
    public static void			actionActivate() { }
    public static void			actionLoadResource(bool isSuccess, int actTime) { }
    public static void			actionLaunch() { }
    public static void			actionExit(int putTime) { }
    public static void			actionOffLine(int putTime) { }
    public static void			actionEvent(int eventId, string content) { }
	public static void			enterGame(){}
	public static void			sendDeviceFrame(int frame){}

    public static void			initChannelSDK() { }
    public static void			engineStart() { }

    public static void 			updateResSuccess() { }
    #endregion
#region 异常捕获
    public static void	crashInitExceptionCatcher(string errorUrl,string uploadFileUrl,string nativeErrorUrl,string gameId,string channelName,string roleName,string account,string channelID,bool enableSubmitPhoneNumber,string gameFilePath) { }
    public static void	crashSetAccount(string account) { }
    public static void	crashSetRoleName(string roleName) { }
    public static void	crashSetSceneId(string sceneid) { }
    public static void	crashTestJava() { }
    public static void	crashTestNative() { }
    public static void	crashTestIOS() { }
    public static void		sendUpdateInfo(string url, string parmess) { }
    public static void		sendKartunToServer(string url, string parmess) { }
#endregion
#region 更改通信上传LOG
    public static void			uploadLogFile(string address, string fileName, string sid, int type) { }
    public static void			uploadLogFileByZip(string address, string fileName, string sid, int zipSize, int type) { }
    public static void			setUploadTraceLogCallback(int funAddress) { }
#endregion
#region 获取设备信息
    public static string			getAppPackage() {
		return string.Empty;
	}
    public static string			getAppVersion() {
		return string.Empty;
	}
    public static string			getLifeCycleId() {
		return string.Empty;
	}
    public static string			getIPAddress() {
		return string.Empty;
	}
    public static string			getDeviceID() {
		return string.Empty;
	}
    public static string			getDeviceIDFA() {
		return string.Empty;
	}
    public static string			getProviderName() {
		return string.Empty;
	}
    public static long				getAvailableMemorySize() {
		return 0;
	}
    public static long				getTotalMemorySize() {
		return 0;
	}
    public static int				getBatteryLevel() {
		return 0;
	}
    public static int				getScreenWidth() {
		return 0;
	}
    public static int				getScreenHeight() {
		return 0;
	}
    public static string			getOSName() {
		return string.Empty;
	}
    public static string			getOSVersion() {
		return string.Empty;
	}
    public static string			getDeviceName() {
		return string.Empty;
	}
    public static string			getNetworkType() {
		return string.Empty;
	}
    public static bool				isRoot() {
		return false;
	}
    public static void				openBrowser(string url) { }
    public static void				showWebPage(string url, int gravity, int offsetX, int offsetY, double widthPercent, double heightPercent) { }
    public static float				getFreeDiskSize() {
		return 0;
	}
    public static float				getTotalDiskSize() {
		return 0;
	}
    public static string			getDataFromDevice(string key) {
		return string.Empty;
	}
    public static void				saveDataToDevice(string key, string value, bool isUpdate) { }
    public static void				gotoRater(string appid) { }
    public static string			getBroadcastAddress() {
		return string.Empty;
	}
    public static string			getNetMask() {
		return string.Empty;
	}
    public static string			getArchiture() {
		return string.Empty;
	}
    public static void				getDeviceLocation() { }
    public static void				setCurrLanguage(string lanName) { }
    public static string			getLanguageTxtForKey(string key) {
		return string.Empty;
	}
    public static void				showADWebView(string url) { }
    public static bool				postIAPinfo(string account, string roleName, string gameid, string serverId, string orderId, string productId, string price, string quantity, string sign, string httpAddress) {
		return false;
	}
    public static void				setNotification(string title, string message) { }
    public static void				notifyAt(int triggerHour, int triggerMinute) { }
    public static void				notifyEverydayAt(int triggerHour, int triggerMinute) { }
    public static void				notifyAfterMinutes(int minutesDelay) { }
    public static void				notifyWeeklyAt(int triggerDayOfWeek, int triggerHour, int triggerMinute) { }
    public static void				cancelAllNotifications() { }
    public static void				cancelANotification(string title) { }
    public static void				initDeviceToken() { }
    public static string			getDeviceToken() {
		return string.Empty;
	}
    public static void				startPushService(string apiKey, string host, string port) { }
    public static void				stopPushService() { }
    public static string			getMD5FingerPrint() {
		return string.Empty;
	}
    public static string			getSHA1FingerPrint() {
		return string.Empty;
	}
    public static string			getSerial() {
		return string.Empty;
	}
    public static float				getBatteryTemp() {
		return 0f;
	}
    public static long				getRestSDCardSpace() {
		return 0;
	}
    public static long				getTotalSDCardSpace() {
		return 0;
	}
    public static bool				isNetworkAvailable() {
		return false;
	}
    public static bool				isInstalledFirst(string appPackage) {
		return false;
	}
    public static bool				isInstalledSecond(string appPackage, string version) {
		return false;
	}
    public static bool				isObox() {
		return false;
	}
    public static bool				isMuchPhone() {
		return false;
	}
    public static bool				isMountedSDCard() {
		return false;
	}
    public static void				dismissWebPage() { }
    public static int				getResourceId(string name, string type) {
		return 0;
	}
    public static void				clearBackgroundProcess() { }
    public static bool				checkPermissionGranted(string permission) {
		return false;
	}
    public static void				requestPermission(string activity, string permission) { }
    public static string			getDeviceCID() {
		return string.Empty;
	}
    public static void				nslogMessage(string str) { }
    public static string			getValueFromKeyAnySDK(string plistName, string keyName) {
		return string.Empty;
	}
    public static void				U3DCopyToPasteboard(string text) { }
    public static bool				U3DIsSupportReplay() {
		return false;
	}
    public static void				U3DStartRecording() { }
    public static void				U3DStopRecording() { }
    public static void				U3DDiscardRecording() { }
    public static void				U3DDisplayRecordingContent() { }
    public static string			U3DGetIPv6(string ipv4) {
		return string.Empty;
	}
    public static bool				U3D_IsIPv6() {
		return false;
	}
    public static int				U3DGetCurrentNetworkStatus() {
		return 0;
	}
    public static void				U3DInitGameCenter() { }
    public static void				U3DloadAchieveMents() { }
    public static void				U3DShowGameCenterWithCatagory(string category) { }
    public static void				U3DShowBanner(string title, string msg) { }
    public static void				U3DReportScore(int score, string category) { }
    public static void				U3DSubmitAllSavedScores() { }
    public static void				U3DReportAchievement(string identifier, double percentComplete) { }
    public static bool				U3DUserAuthenticated() {
		return false;
	}
    public static bool				U3DSystemShake() {
		return false;
	}
    public static bool				ShowCGMovie() {
		return false;
	}
    public static int				AnysdkGetLocalSDKLanguageOfUSA() {
		return 0;
	}
    public static void				AnysdkSetSDKLanguageForUSA(int lan) { }
#endregion

#endif
    #region Unity支持
    public void OnOnCheckFinishedCallback(string str) {
		nslogMessage(str);
    }
    
    public void OnUpdateNetworkSend(string str) {
    	string[] args = GetArgs(str);
    	nslogMessage(args[0] + args[1]);
		uploadLogFileByZip("http://203.0.113.134:8888/bgmgt/api/net/upload",args[1],args[0],50,1);
    }
    
    public void OnUpdateNetworkSendEnd(string str) {
    	nslogMessage(str);
    }

    public void OnUserLocation(string str) {
    	nslogMessage(str);
    }

    public void OnKartunInfoSend(string str) {
    	string[] args = GetArgs(str);
    	nslogMessage(args[0] + args[1]);
		uploadLogFileByZip("http://203.0.113.134:8888/bgmgt/api/kartun/upload", args[1], args[0], 50, 2);
    }
    
    private string[] GetArgs(string args) {
    	string[] args1 = new string[2];
    	if(!string.IsNullOrEmpty(args)) {
    		string[] strs = args.Split('&');
    		for(int i = 0; i < strs.Length; i++) {
    			string[] ss = strs[i].Split('=');
    			string key = string.Empty;
    			string value = string.Empty;
    			if(ss.Length >= 2) {
    				key = ss[0];
    				value = ss[1];
    				if(ss.Length > 2) {
    					for(int j = 2; j < ss.Length; j++) {
    						value += '=' + ss[j];
    					}
    				}
    			}
    			if("id".Equals(key)) {
    				args1[0] = value;
    			}else if("file".Equals(key)) {
    				args1[1] = value;
    			}
    		}
    	}
    	return args1;
    }
    #endregion
}
