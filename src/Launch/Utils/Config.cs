using System.Collections.Generic;

namespace Civilization.Launch.Utils
{
    /// <summary>
    /// The client's settings: channel and account-service ids, the addresses of the resource
    /// server and web services, version numbers, and the notices shown at login. The start fills
    /// them from the settings file before anything reads them.
    /// </summary>
    public static class Config
    {
        public enum EnumArea
        {
            Area_China = 0,
            Area_Taiwan = 1,
            Area_International = 2,
        }

        /// <summary>
        /// Resource type of a table row; 0 means the row yields no resource.
        /// </summary>
        public static class TRes
        {
            public const int None = 0;
        }

        /// <summary>
        /// One entry of the notice board: an announcement (Type 1) or an activity (Type 0).
        /// </summary>
        public class ActivityInfo
        {
            public int Type;
            public int Index;
            public string Name = string.Empty;
            public string Text = string.Empty;
            public string Icon = string.Empty;
            public bool IsNew;
            public bool IsRead;
            public bool Select;
        }

        public static EnumArea Area = EnumArea.Area_China;
        public static bool bInternational;

        /// <summary>
        /// The domestic server, where the settings panel offers logging out in place of repair.
        /// </summary>
        public static bool bChina;

        // Channel, game and account-service ids.
        public static string gameId = string.Empty;
        public static string appid = string.Empty;
        public static string appkey = string.Empty;
        public static string mediaId = string.Empty;
        public static string ChannelID = string.Empty;
        public static string ChannelAppID = string.Empty;
        public static bool ChannelDebugMode;
        public static string ChannelOpenApi = string.Empty;
        public static string strChannelName = string.Empty;
        public static string strChannelUniqueName = string.Empty;
        public static string accessId = string.Empty;
        public static string accessKey = string.Empty;
        public static string accessPassword = string.Empty;
        public static string accessType = string.Empty;
        public static bool bAppleID;
        public static bool debugModel;
        public static string AddressId = string.Empty;

        // The chosen server.
        public static string serverId = string.Empty;
        public static string serverName = string.Empty;

        // Versions.
        public static string LocalVersion = string.Empty;
        public static string LocalNumberVersion = string.Empty;
        public static string InstallationVersion = string.Empty;
        public static bool isVerifyVersion;
        public static bool bForeUpdate;
        public static string bForeUpdatePath = string.Empty;

        // Resource server, one address by domain name and one by IP.
        public static string ResServerDomain = string.Empty;
        public static string ResServerIP = string.Empty;

        // Web services.
        public static string ClientInstallUrl = string.Empty;
        public static string IntroductionUrl = string.Empty;
        public static string payCallBackURL = string.Empty;
        public static string cashierUrl = string.Empty;
        public static string passportUrl = string.Empty;
        public static string uscloudUrl = string.Empty;
        public static string strShowAppAdUrl = string.Empty;
        public static string NoticeUrl = string.Empty;
        // The GM tools' menu (GMPanelService).
        public static string GMConfigUrl = string.Empty;
        public static string pushServiceIP = string.Empty;
        public static string pushServicePOST = string.Empty;
        public static string errorLogUrl = string.Empty;
        public static string errorLogUrlId = string.Empty;
        public static string NativeErrorUrl = string.Empty;
        public static string NewDumpUrl_Android = string.Empty;
        public static string NewDumpUrl_IOS = string.Empty;
        public static bool ErrorLogPhoneOpen;
        public static bool mbEnableCatcher;

        // Shop.
        public static string strShopItemFullName = string.Empty;
        public static string mstrShopData = string.Empty;

        // Display.
        public static bool bDisplayFps;
        public static bool bWriteFps;
        public static bool bOpenFCM;

        /// <summary>
        /// The languages the player may choose, by LanguageType number.
        /// </summary>
        public static Dictionary<int, string> LanguageInfo = new Dictionary<int, string>();

        /// <summary>
        /// Watched app lists by key ("1", "2").
        /// </summary>
        public static Dictionary<string, List<string>> accInfo = new Dictionary<string, List<string>>();

        public static Dictionary<int, ActivityInfo> AnnouncementDic = new Dictionary<int, ActivityInfo>();
        public static Dictionary<int, ActivityInfo> ActivityDic = new Dictionary<int, ActivityInfo>();

        public static string strDeviceCid { get; private set; } = string.Empty;
        public static string strDeviceIDFA { get; private set; } = string.Empty;

        public static void SetDeviceCid(string cid)
        {
            strDeviceCid = cid ?? string.Empty;
        }

        public static void SetDeviceIDFA(string idfa)
        {
            strDeviceIDFA = idfa ?? string.Empty;
        }

        /// <summary>
        /// Keeps the shop list text that the resource server sent.
        /// </summary>
        public static void SetShopList(string shopData)
        {
            mstrShopData = shopData ?? string.Empty;
        }

        /// <summary>
        /// Takes the notice board: an XML text whose Announcement and Activity elements carry Index,
        /// Name, Text, Icon and New. A text that cannot be read leaves the board as it was.
        /// </summary>
        public static void SetServerNotice(string data)
        {
            Civilization.Lanuch.XML.XMLNode root;
            try
            {
                root = new Civilization.Lanuch.XML.XMLParser().Parse(data);
            }
            catch (System.Xml.XmlException e)
            {
                Civilization.Launch.Helpers.LogHelper.LogWarning("Config::SetServerNotice ", e.Message);
                return;
            }
            AnnouncementDic = ReadNotices(root.GetNodeList("Notices>0>Announcement"), 1);
            ActivityDic = ReadNotices(root.GetNodeList("Notices>0>Activity"), 0);
        }

        private static Dictionary<int, ActivityInfo> ReadNotices(Civilization.Lanuch.XML.XMLNodeList nodes, int type)
        {
            Dictionary<int, ActivityInfo> dic = new Dictionary<int, ActivityInfo>();
            if (nodes == null)
            {
                return dic;
            }
            foreach (Civilization.Lanuch.XML.XMLNode node in nodes)
            {
                ActivityInfo info = new ActivityInfo();
                info.Type = type;
                int.TryParse(node.GetValue("@Index"), out info.Index);
                info.Name = node.GetValue("@Name") ?? string.Empty;
                info.Text = node.GetValue("@Text") ?? string.Empty;
                info.Icon = node.GetValue("@Icon") ?? string.Empty;
                info.IsNew = node.GetValue("@New") == "1";
                dic[info.Index] = info;
            }
            return dic;
        }

        /// <summary>
        /// Marks the notice of the type (1 announcement, 0 activity) and index as read.
        /// </summary>
        public static void SetActivityRead(int type, int index)
        {
            Dictionary<int, ActivityInfo> dic = type == 1 ? AnnouncementDic : type == 0 ? ActivityDic : null;
            if (dic == null)
            {
                return;
            }
            foreach (ActivityInfo info in dic.Values)
            {
                if (info.Index == index)
                {
                    info.IsRead = true;
                }
            }
        }

        /// <summary>
        /// The resource server's root, by domain name or by IP, ending in '/'.
        /// </summary>
        public static string GetResServerPath(bool bDomainAddress)
        {
            return bDomainAddress ? ResServerDomain : ResServerIP;
        }

        /// <summary>
        /// Where the content packs are downloaded from.
        /// </summary>
        public static string GetABCdnPath(bool bDomainAddress)
        {
            return GetResServerPath(bDomainAddress) + "AssetBundles/";
        }

        /// <summary>
        /// The folder of the content version file (patchbase.ini) on the resource server.
        /// </summary>
        public static string GetRemoatepatchbasePath(bool bDomainAddress)
        {
            return GetResServerPath(bDomainAddress) + "patchbase/";
        }
    }
}
