using System;
using Civilization.Lanuch.DownLoad;

namespace Civilization.Launch.Utils
{
    /// <summary>
    /// Whether the client must be updated before entering the game, by what the content server
    /// said at start: a newer client, new content not yet downloaded, or a newer game library.
    /// Versions that match mean no update.
    /// </summary>
    public static class CheckUpdateUtils
    {
        public static void CheckNewVersion(Action<bool> callback)
        {
            string server = DownLoadAssetBundleManager.Instance.ServerAppVersion;
            callback(!string.IsNullOrEmpty(server) && server != Config.LocalVersion);
        }

        /// <summary>
        /// True when the server has content the client lacks: its size in bytes, the server's
        /// address and its content version.
        /// </summary>
        public static bool CheckUpdate(out uint size, out string url, out string version)
        {
            DownLoadAssetBundleManager manager = DownLoadAssetBundleManager.Instance;
            size = manager.GetUpdateSize();
            url = manager.RemotePath;
            version = manager.GetServerVersion();
            return size > 0;
        }

        public static void CheckLibUpdate(Action<bool> callback)
        {
            string server = DownLoadAssetBundleManager.Instance.ServerLibVersion;
            callback(!string.IsNullOrEmpty(server) && server != LaunchInfo.GameLogicLibVersion);
        }

        /// <summary>
        /// The checks answer at once from what the server said at start, so nothing is left open
        /// when a round of checks ends.
        /// </summary>
        public static void CheckEnd()
        {
        }
    }
}
