using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Launch
{
    /// <summary>
    /// Which library build the game logic runs from: the one in the package or a downloaded one.
    /// </summary>
    public enum UseLibState
    {
        Local = 0,
        Update = 1,
    }

    /// <summary>
    /// What the launch layer knows about the running client: the platform and channel it was built
    /// for, its library and content versions, its local folders and the texts of the update
    /// screen. The start sets it from the settings file.
    /// </summary>
    public static class LaunchInfo
    {
        // Platform.
        public static bool bEditor;
        public static bool bWin;
        public static bool bMac;
        public static bool bUWP;
        public static bool bAndroid;
        public static bool bIPhone;

        // Channel and region.
        public static bool bSteam;
        public static bool bQQ;
        public static bool bANYSDK;
        public static bool bGM;
        public static bool bInnerPack;
        public static bool bInternet;
        public static bool bMiddleEast;
        public static bool bArab;

        // Versions.
        public static UseLibState useLibState = UseLibState.Local;
        public static string LaunchLibVersion = string.Empty;
        public static string GameLogicLibVersion = string.Empty;
        public static string LocalAssetVersion = string.Empty;

        /// <summary>
        /// Texts of the update screen by key.
        /// </summary>
        public static Dictionary<string, string> UpdateTexts = new Dictionary<string, string>();

        /// <summary>
        /// The update-screen text of the key; the key itself when there is none.
        /// </summary>
        public static string GetUdpateLangage(string key)
        {
            string text;
            if (key != null && UpdateTexts.TryGetValue(key, out text))
            {
                return text;
            }
            return key;
        }

        /// <summary>
        /// Where the downloaded content pack of the given name is kept.
        /// </summary>
        public static string GetAssetbundletPath(string fileName)
        {
            return Application.persistentDataPath + "/AssetBundles/" + fileName;
        }

        /// <summary>
        /// The folder of the client's log files, ending in '/'.
        /// </summary>
        public static string LogPath()
        {
            return Application.persistentDataPath + "/Log/";
        }
    }
}
