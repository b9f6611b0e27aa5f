using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using UnityEngine;

namespace Civilization.Launch.Core
{
    /// <summary>
    /// Loads from Resources in the background: each Load starts a request, and Update calls back,
    /// in the order the requests were made, every one that has finished.
    /// </summary>
    public class ResourceLoadAsync
    {
        private class Request
        {
            public string strFileName;
            public ResourceRequest request;
            public AssetCallback callback;
            public VarStore varStore;
        }

        private readonly List<Request> mRequests = new List<Request>();

        public void Load(string strFileName, AssetCallback callback, VarStore varStore)
        {
            Add(strFileName, Resources.LoadAsync(strFileName), callback, varStore);
        }

        public void Load<T>(string strFileName, AssetCallback callback, VarStore varStore) where T : Object
        {
            Add(strFileName, Resources.LoadAsync<T>(strFileName), callback, varStore);
        }

        private void Add(string strFileName, ResourceRequest request, AssetCallback callback, VarStore varStore)
        {
            Request r = new Request();
            r.strFileName = strFileName;
            r.request = request;
            r.callback = callback;
            r.varStore = varStore;
            mRequests.Add(r);
        }

        /// <summary>
        /// A callback whose target is gone is skipped.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < mRequests.Count; i++)
            {
                Request r = mRequests[i];
                if (r.request != null && !r.request.isDone)
                {
                    continue;
                }
                mRequests.RemoveAt(i);
                i--;
                if (r.callback != null && SafeHelper.IsTargetValid(r.callback.Target))
                {
                    r.callback(r.request != null ? r.request.asset : null, r.strFileName, r.varStore);
                }
            }
        }

        /// <summary>
        /// Drops the requests not yet called back.
        /// </summary>
        public void UnLoad()
        {
            mRequests.Clear();
        }

        public void Destroy()
        {
            mRequests.Clear();
        }
    }
}
