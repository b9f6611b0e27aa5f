/*
 * Describes one pending asset load: the file name, an optional AsyncOperation and the callbacks
 * waiting for it, with varStores kept parallel so callback i receives varStore i. Instances are
 * recycled through a static pool: CreateInfo takes the oldest free one or allocates a new one.
 * Destroy clears the instance and returns it, unless the pool already holds miMaxLoadCount
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;

namespace Civilization.Core.Asset
{
    public class LoadingInfo
    {
        public static int miMaxLoadCount = 20;
        public AsyncOperation resReq;
        public List<AssetCallback> callback = new List<AssetCallback>();
        public string strFileName = string.Empty;
        public List<VarStore> varStores = new List<VarStore>();
        public static List<LoadingInfo> mLoadInfos = new List<LoadingInfo>(20);

        /// <summary>
        /// Call Destroy once per instance; a second call would put the same object in the pool
        /// twice.
        /// </summary>
        public void Destroy()
        {
            strFileName = string.Empty;
            callback.Clear();
            varStores.Clear();
            resReq = null;
            CollectInfo(this);
        }

        public static LoadingInfo CreateInfo()
        {
            if (mLoadInfos.Count > 0)
            {
                // Taking from index 0 reuses pooled instances first in, first out.
                LoadingInfo loadInfo = mLoadInfos[0];
                mLoadInfos.RemoveAt(0);
                return loadInfo;
            }
            return new LoadingInfo();
        }

        private static void CollectInfo(LoadingInfo loadInfo)
        {
            if (mLoadInfos.Count >= miMaxLoadCount)
            {
                return;
            }
            mLoadInfos.Add(loadInfo);
        }
    }
}
