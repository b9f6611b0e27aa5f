/*
 * Builds and caches local folder paths for interaction messages, private chat data, region version
 * data and guide data. All of them sit in the folder above Application.dataPath except the guide
 * path, which is under StreamingAssets. Each property builds its string on first read and returns
 * the cached copy afterwards, with an empty string marking "not built yet". Paths that include the
 * role's UniqueId, ServerID or InnerCityStyle keep the values from the first read, so Reset must
 * run before they are read for another role.
 */
using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 本地文件存储路径管理
    /// </summary>
    public class LocalPathDefine
    {
        /// <summary>
        /// 本地元数据版本文件存储路径
        /// </summary>
        static string _localPubPath = string.Empty;
        /// <summary>
        /// 本地元数据版本文件存储路径
        /// </summary>
        public static string mLocalPubPath
        {
            // Per-role folder: appends the UniqueId and a trailing slash to the PubInterMsg root,
            // so each role's messages are kept apart.
            get
            {
                if (string.IsNullOrEmpty(_localPubPath))
                    _localPubPath = API.StringHelper.StringBuilder(UnityEngine.Application.dataPath, "/../TempPubInter/PubInterMsg/", API.Role.UniqueId, "/");
                return _localPubPath;
            }
        }

        static string _localPubPathRoot = string.Empty;
        /// <summary>
        /// 本地公共交互元数据存储路径
        /// </summary>
        public static string mLocalPubPathRoot
        {
            get
            {
                // Parent of the per-role folders above. It has no trailing slash and no role ID,
                // so it is the same for every role.
                if (string.IsNullOrEmpty(_localPubPathRoot))
                    _localPubPathRoot = API.StringHelper.StringBuilder(UnityEngine.Application.dataPath, "/../TempPubInter/PubInterMsg");
                return _localPubPathRoot;
            }
        }
        static string _localRootPath = string.Empty;
        /// <summary>
        /// 交互消息元数据存储路径
        /// </summary>
        public static string mLocalRootPath
        {
            get
            {
                // Same per-role layout as mLocalPubPath, but under TempChat/SecretMsg;
                // mLocalSecretPathRoot is its parent folder.
                if (string.IsNullOrEmpty(_localRootPath))
                    _localRootPath = UnityEngine.Application.dataPath + "/../TempChat/SecretMsg/" + API.Role.UniqueId + "/";
                return _localRootPath;
            }
        }
        static string _localSecretPathRoot = string.Empty;
        /// <summary>
        /// 私聊数据缓存路径
        /// </summary>
        public static string mLocalSecretPathRoot
        {
            get
            {
                if (string.IsNullOrEmpty(_localSecretPathRoot))
                    _localSecretPathRoot = UnityEngine.Application.dataPath + "/../TempChat/SecretMsg";
                return _localSecretPathRoot;
            }
        }
        static string _NewlocalRegionVersionPath = string.Empty;
        /// <summary>
        /// 区域版本缓存路径
        /// </summary>
        public static string mNewLocalRegionVersionPath
        {
            get
            {
                if (string.IsNullOrEmpty(_NewlocalRegionVersionPath))
                    _NewlocalRegionVersionPath = UnityEngine.Application.dataPath + "/../TempRegion/NewRegionVersion/";
                return _NewlocalRegionVersionPath;
            }
        }
        static string _NewlocalRegionDataPath = string.Empty;
        /// <summary>
        /// 元数据缓存路径
        /// </summary>
        public static string mNewLocalRegionDataPath
        {
            get
            {
                // The folder name joins ServerID and UniqueId with an underscore, so the same role
                // ID on two servers gets two folders.
                if (string.IsNullOrEmpty(_NewlocalRegionDataPath))
                    _NewlocalRegionDataPath = UnityEngine.Application.dataPath + "/../TempRegion/NewRegionVersion/" + API.Role.ServerID + "_" + API.Role.UniqueId + "/";
                return _NewlocalRegionDataPath;
            }
        }
        static string _localRegionVersionPath = string.Empty;
        /// <summary>
        /// 区域版本缓存路径
        /// </summary>
        public static string mLocalRegionVersionPath
        {
            get
            {
                if (string.IsNullOrEmpty(_localRegionVersionPath))
                    _localRegionVersionPath = UnityEngine.Application.dataPath + "/../TempRegion/RegionVersion/";
                return _localRegionVersionPath;
            }
        }
        static string _localRegionDataPath = string.Empty;
        /// <summary>
        /// 元数据缓存路径
        /// </summary>
        public static string mLocalRegionDataPath
        {
            get
            {
                // Unlike the other data paths, this one has no trailing slash; it ends with the
                // UniqueId followed by a fixed suffix.
                if (string.IsNullOrEmpty(_localRegionDataPath))
                    _localRegionDataPath = UnityEngine.Application.dataPath + "/../TempRegion/RegionVersion/" + API.Role.UniqueId + "_2";
                return _localRegionDataPath;
            }
        }

        static string _localGuideDataPath = string.Empty;
        /// <summary>
        /// 引导数据缓存路径
        /// </summary>
        public static string mlocalGuideDataPath
        {
            get
            {
                if (string.IsNullOrEmpty(_localGuideDataPath))
                    _localGuideDataPath = UnityEngine.Application.dataPath + "/StreamingAssets/TempGuide/" + ((BuildStyle)API.Role.InnerCityStyle).ToString() + "/";

                return _localGuideDataPath;
            }
        }

        /// <summary>
        /// 重置所有路径
        /// </summary>
        public static void Reset()
        {
            // Clears every cached path, so the next read of each property rebuilds it from the
            // current role and Application.dataPath.
            _NewlocalRegionVersionPath = string.Empty;
            _NewlocalRegionDataPath = string.Empty;
            _localGuideDataPath = string.Empty;
            _localRegionDataPath = string.Empty;
            _localRegionVersionPath = string.Empty;
            _localRootPath = string.Empty;
            _localPubPath = string.Empty;
            _localPubPathRoot = string.Empty;
            _localSecretPathRoot = string.Empty;
        }
    }
}
