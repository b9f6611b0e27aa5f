/*
 * Keeps a process-wide cache of loaded AssetBundles keyed by file path, plus a list of bundle
 * names that must never be unloaded. Callers store bundles with SetBundleCache and read them back
 * with GetBundleCache or HadBundleCache. The clear methods unload bundles with Unload(false),
 * which leaves assets already loaded from them alive, and drop their entries. Protection is
 * matched on AssetBundle.name rather than on the path key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Core.Asset
{
    public class BundleCache
    {
        /// <summary>
        /// The 200 is only an initial capacity; the dictionary grows as needed.
        /// </summary>
        private static Dictionary<string, AssetBundle> mAllBundleCachaeDic = new Dictionary<string, AssetBundle>(200);
        private static List<string> mCommonResList = new List<string>();

        /// <summary> 添加到屏蔽类 不释放的包 </summary>
        public static void AddComCacheRes(string comName)
        {
            // Duplicate names are ignored, so each name appears once.
            if (!mCommonResList.Contains(comName))
            {
                mCommonResList.Add(comName);
            }
        }

        public static void ClearComCacheRes()
        {
            // Clearing protection unloads nothing; formerly protected bundles are released only by
            // a later clear call.
            mCommonResList.Clear();
        }

        public static void SetBundleCache(string strFilePath, AssetBundle bundle)
        {
            // Storing under a path already present overwrites the entry without unloading the
            // previous bundle.
            mAllBundleCachaeDic[strFilePath] = bundle;
        }

        /// <summary> 获取 BundleCache </summary>
        public static AssetBundle GetBundleCache(string strFilePath)
        {
            AssetBundle cacheInfo = null;
            mAllBundleCachaeDic.TryGetValue(strFilePath, out cacheInfo);
            // Null when the path is not cached.
            return cacheInfo;
        }

        /// <summary> 判断是否存在Bundle </summary>
        public static bool HadBundleCache(string strFilePath)
        {
            return mAllBundleCachaeDic.ContainsKey(strFilePath);
        }

        /// <summary> 释放某一个bundlecache </summary>
        public static void ClearBundleCache(string strFilePath)
        {
            AssetBundle bundle = null;
            if (!mAllBundleCachaeDic.TryGetValue(strFilePath, out bundle))
            {
                return;
            }
            if (bundle != null)
            {
                if (IsCommonRes(bundle.name))
                {
                    // A protected bundle keeps both its loaded state and its cache entry.
                    return;
                }
                try
                {
                    // Unload errors are swallowed so the entry is still removed.
                    bundle.Unload(false);
                }
                catch (System.Exception)
                {
                }
                bundle = null;
            }

            // Entries holding a null bundle are removed as well.
            mAllBundleCachaeDic.Remove(strFilePath);
        }

        /// <summary> 卸载所有bundle cache </summary>
        public static void ClearAllBundleCache()
        {
            if (mAllBundleCachaeDic.Count < 1)
            {
                return;
            }
            List<string> removeKeys = new List<string>();
            foreach (KeyValuePair<string, AssetBundle> pair in mAllBundleCachaeDic)
            {
                AssetBundle bundle = pair.Value;
                if (bundle != null)
                {
                    try
                    {
                        if (IsCommonRes(bundle.name))
                        {
                            continue;
                        }
                        else
                        {
                            bundle.Unload(false);
                        }
                    }
                    catch (System.Exception)
                    { }
                }

                removeKeys.Add(pair.Key);
            }
            // Entries of protected bundles are kept; those bundles stay loaded and are still
            // returned by GetBundleCache.
            foreach (string key in removeKeys)
            {
                mAllBundleCachaeDic.Remove(key);
            }
        }

        /// <summary> 判断是否是公共的资源，存放不允许释放的特殊资源 </summary>
        private static bool IsCommonRes(string strName)
        {
            if (!string.IsNullOrEmpty(strName))
            {
                if (mCommonResList != null && mCommonResList.Contains(strName))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
