// Stand-in for the iOS tracking SDK's native entry points (ads, action, crash and channel tracking). No
// tracking service can be reached here: each call is accepted and nothing is sent.
public static class TrackServerDllImport
{
    public static void adsEvent(string eventid, string mediaid, string account, int gameid) { }
    public static void adsOnStart(string mediaid, string account, int gameid) { }
    public static void adsOnStop(string mediaid, string account, int gameid) { }
    public static void actionInit(int gameid, string channelid, string trackAddress) { }
    public static void actionLaunch() { }
    public static void engineStart() { }
    public static void initChannelSDK() { }
    public static void actionActivate() { }
    public static void updateResSuccess() { }
    public static void actionLoadResource(bool isSuccess, int actTime) { }
    public static void actionCreateRole(string rolename, bool isSuccess, int actTime) { }
    public static void actionLogin(string account, string rolename, int serverid, string serverip, bool isSuccess, int actTime) { }
    public static void enterGame() { }
    public static void actionExit(int actTime) { }
    public static void actionOffLine(int actTime) { }
    public static void actionOnStart() { }
    public static void actionOnStop() { }
    public static void sendDeviceFrame(int frame) { }
    public static void actionEvent(int eventid, string content) { }
    public static void crashInitExceptionCatcher(string errorUrl, string uploadFileUrl, string nativeErrorUrl, string gameid, string channelName, string rolename, string account, string channelid, bool enbaleSubmitPhoneNumber, string gameFilePath) { }
    public static void crashSetAccount(string account) { }
    public static void crashSetRoleName(string rolename) { }
    public static void crashSetSceneId(string sceneid) { }
    public static void crashTestNative() { }
    public static void crashTestIOS() { }
    public static void sendUpdateInfo(string uploadUrl, string filePath) { }
    public static void sendKartunToServer(string uploadUrl, string filePath) { }
    public static void uploadLogFile(string uploadUrl, string filename, string fileid, int type) { }
    public static void uploadLogFileByZip(string uploadUrl, string filename, string fileid, int zipsize, int type) { }
    public static void trackCreateRole(string serverId) { }
    public static void trackCreateRoleId(string roleId) { }
    public static void trackRoleLevel(int level) { }
    public static void ChannelTrackPurchase(string type, string name, string id, int num, string channel, string currency, int price, bool isSuccess) { }
    public static void trackVIPLevel(int level, string roleId) { }
}
