using System;
using System.IO;
using UnityEngine;

namespace Civilization.Launch
{
    /// <summary>
    /// Reads the downloaded content files: the resource list and the content packs, from the
    /// folder the downloads go to. A file that is not there gives empty content or no pack.
    /// </summary>
    public class BundleLoad : MonoBehaviour
    {
        public delegate void OnABConfigCallBack(string content, Action callBack);

        public delegate void OnBundleCallBack(AssetBundle ab, params object[] args);

        /// <summary>
        /// Hands the text of the resource list (empty when there is none) and callBack to
        /// onConfig.
        /// </summary>
        public void ReadResourceListXml(string fileName, OnABConfigCallBack onConfig, Action callBack)
        {
            string content = string.Empty;
            string path = LaunchInfo.GetAssetbundletPath(fileName);
            if (File.Exists(path))
            {
                content = File.ReadAllText(path);
            }
            if (onConfig != null)
            {
                onConfig(content, callBack);
            }
        }

        /// <summary>
        /// Hands the content pack of the name (null when it is not there) and args to onBundle.
        /// </summary>
        public void LoadAB(string abName, OnBundleCallBack onBundle, params object[] args)
        {
            AssetBundle ab = LoadAB(abName);
            if (onBundle != null)
            {
                onBundle(ab, args);
            }
        }

        /// <summary>
        /// The content pack of the name; null when it is not there.
        /// </summary>
        public AssetBundle LoadAB(string abName)
        {
            string path = LaunchInfo.GetAssetbundletPath(abName);
            if (File.Exists(path))
            {
                return AssetBundle.LoadFromFile(path);
            }
            return null;
        }
    }
}
