/*
 * Loads Unity assets from asset bundles when BundleHelper reports the name as bundled, and from
 * Resources otherwise. Synchronous calls return the object; asynchronous calls report through
 * AssetCallback. Asynchronous bundle requests for the same name are merged in mLoadMapping, so one
 * bundle load serves every waiting callback; OnAssetLoaded runs those callbacks and then recycles
 * the LoadingInfo. Non-bundle asynchronous requests go to a ResourceLoadAsync, which
 * OnSystemUpdate pumps each frame along with mLoadInfos and the current scene load. The
 * asynchronous methods and OnSystemUnload need OnSystemLoad to have created mLoadAsync first.
 */
using UnityEngine;
using Civilization.Core.Helpers;
using Civilization.GameLogic;
using static Civilization.GameLogic.API;
using Civilization.GameLogic.LoadUtils;
using Civilization.Core.Interface;
using Civilization.Launch.Helpers;
using Civilization.Launch.Core;
using System.Collections.Generic;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;

namespace Civilization.Core.Asset
{
    public class AssetSystem : ISystem
    {
        /// <summary>
        /// Upper bound on how many Resources.LoadAsync requests the update loop keeps running at
        /// once; entries beyond it wait in mLoadInfos with no request until a slot frees.
        /// </summary>
        public int miMaxLoadAsync = 10;
        /// <summary>
        /// Number of requests started by the update loop that have not been seen as done; raised
        /// when one starts and lowered when its isDone is observed.
        /// </summary>
        public int miCurrAsyncCount = 0;
        /// <summary>
        /// Pending Resources loads pumped by OnSystemUpdate; an entry whose resReq is null has not
        /// been started yet.
        /// </summary>
        private List<LoadingInfo> mLoadInfos;
        /// <summary>
        /// Bundle loads in flight, keyed by file name, so a second request for the same name joins
        /// the existing LoadingInfo instead of starting another load.
        /// </summary>
        private Dictionary<string, LoadingInfo> mLoadMapping;
        /// <summary>
        /// Only the latest scene load is tracked; LoadSceneAsync replaces it.
        /// </summary>
        private SceneLoadInfo sceneLoadInfo = null;

        private ResourceLoadAsync mLoadAsync;
        public override void OnSystemCreate()
        {
            SetPrior(4000);
            mLoadMapping = new Dictionary<string,LoadingInfo>();
            mLoadInfos = new List<LoadingInfo>();
        }

        public override void OnSystemLoad()
        {
            mLoadAsync = new ResourceLoadAsync();
        }

        public override void OnSystemUpdate()
        {
            // Example with miMaxLoadAsync 10 and 12 unstarted entries: the first pass starts 10
            // and leaves 2 waiting; later passes finish the done ones, free their slots and start
            // the waiting ones in list order.
            for (int i = 0; i < mLoadInfos.Count; i++)
            {
                LoadingInfo info = mLoadInfos[i];
                if (info.resReq == null)
                {
                    if (miCurrAsyncCount < miMaxLoadAsync)
                    {
                        info.resReq = Resources.LoadAsync(info.strFileName);
                        miCurrAsyncCount++;
                    }
                    // A request started in this pass is not checked for completion until the next
                    // update.
                    continue;
                }
                if (info.resReq.isDone)
                {
                    miCurrAsyncCount--;
                    // resReq is typed as AsyncOperation, so it is cast back to read the asset; if
                    // the cast fails no callbacks run, but the entry is still recycled and
                    // removed.
                    ResourceRequest rq = (info.resReq as ResourceRequest);
                    if(rq != null)
                        OnAssetAsyncLoaded(info.strFileName, rq.asset, info.callback, info.varStores);
                    info.Destroy();
                    mLoadInfos.RemoveAt(i);
                    // Stepping back keeps the loop from skipping the entry that RemoveAt shifted
                    // into slot i.
                    i--;
                }
            }
            // Progress runs every frame until it marks the load finished, which only happens when
            // the scene load has a callback.
            if (sceneLoadInfo != null && !sceneLoadInfo.finished)
                sceneLoadInfo.Progress();

            if (mLoadAsync != null)
                mLoadAsync.Update();
        }

        public override void OnSystemUnload()
        {
            // Pending bundle requests are dropped here without running their callbacks, and their
            // LoadingInfo objects are not returned to the pool.
            mLoadAsync.UnLoad();
            BundleHelper.ClearAllDepends();
            mLoadInfos.Clear();
            mLoadMapping.Clear();
        }

        public override void OnSystemDestroy()
        {
            // After this the system cannot load asynchronously until it is created and loaded
            // again.
            mLoadAsync.Destroy();
            mLoadAsync = null;
            mLoadInfos = null;
            mLoadMapping = null;
        }

        public void LoadSceneAsync(int sceneIndex, SceneLoadCallback callBack)
        {
            // An earlier scene load still being tracked is replaced, so its callback stops
            // receiving progress; Single mode unloads the current scenes when the new one
            // activates.
            sceneLoadInfo = new SceneLoadInfo();
            sceneLoadInfo.SceneIndex = sceneIndex;
            // SceneName holds the scene path from the build settings for this index.
            sceneLoadInfo.SceneName = UnityEngine.SceneManagement.SceneUtility.GetScenePathByBuildIndex(sceneIndex);
            sceneLoadInfo.callback = callBack;
            sceneLoadInfo.sceneOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneIndex, UnityEngine.SceneManagement.LoadSceneMode.Single);
        }
        public UnityEngine.Shader LoadShader(string shaderName)
        {
            if (string.IsNullOrEmpty(shaderName))
            {
                LogHelper.LogWarning("LoadAsset fileName is empty!");
                return null;
            }
            UnityEngine.Shader shaderResult = null;
            // The result is taken from the delegate; if BundleHelper has not invoked it by the
            // time it returns, null is returned.
            Helpers.BundleHelper.LoadShader(shaderName, delegate(UnityEngine.Object o, string strOrignFileName)
            {
                shaderResult = o as UnityEngine.Shader;
            });
            return shaderResult;
        }
        public UnityEngine.Object LoadAsset(string strFileName, Var.VarStore varStore = null)
        {
            if (string.IsNullOrEmpty(strFileName))
            {
                LogHelper.LogWarning("LoadAsset fileName is empty!");
                return null;
            }
            UnityEngine.Object loadObject = null;
            // Bundled assets take priority over Resources; varStore is accepted but not read here.
            if (BundleHelper.IsContainAsset(strFileName))
            {
                //Ab包读取
                Helpers.BundleHelper.LoadAsset(strFileName, delegate(UnityEngine.Object o, string strOrignFileName)
                 {
                     loadObject = o;
                 });
            }
            else
            {
                //Res读取
                loadObject = UnityEngine.Resources.Load(strFileName);
            }
            return loadObject;
        }

        public T LoadAsset<T>(string strFileName, Var.VarStore varStore = null) where T : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(strFileName))
            {
                LogHelper.LogWarning("LoadAsset fileName is empty!");
                return null;
            }
            T loadObject = null;
            if (BundleHelper.IsContainAsset(strFileName))
            {
                //Ab包读取
                Helpers.BundleHelper.LoadAsset<T>(strFileName, delegate(UnityEngine.Object o, string strOrignFileName)
                {
                    loadObject = o as T;
                    // If the bundle yields a GameObject but T is a component type, the T component
                    // on that GameObject is returned, or null if it has none.
                    if (o is T)
                    {
                        loadObject = o as T;
                    }
                    else if (o != null)
                    {
                        GameObject go = o as GameObject;
                        if (go != null)
                        {
                            loadObject = go.GetComponent<T>();
                        }
                    }
                });
            }
            else
            {
                //Res读取
                loadObject = UnityEngine.Resources.Load<T>(strFileName);
            }
            return loadObject;
        }

        public Sprite[] LoadAllSpriteAsset(string strFileName, Var.VarStore varStore = null)
        {
            if (string.IsNullOrEmpty(strFileName))
            {
                LogHelper.LogWarning("LoadAllAsset fileName is empty!");
                return null;
            }
            Sprite[] loadObject = null;
            if (BundleHelper.IsContainAsset(strFileName))
            {
                //Ab包读取
                loadObject = Helpers.BundleHelper.LoadSpriteArrayAsset(strFileName, delegate(UnityEngine.Object o, string strOrignFileName)
                {

                });
            }
            else
            {
                //Res读取
                loadObject = UnityEngine.Resources.LoadAll<Sprite>(strFileName);
            }
            return loadObject;
        }

        public T[] LoadAllAsset<T>(string strFileName, Var.VarStore varStore = null) where T : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(strFileName))
            {
                LogHelper.LogWarning("LoadAllAsset fileName is empty!");
                return null;
            }
            T[] loadObject = null;
            if (BundleHelper.IsContainAsset(strFileName))
            {
            }
            else
            {
                //Res读取
                loadObject = UnityEngine.Resources.LoadAll<T>(strFileName);
                return loadObject;
            }
            return null;
        }

        public void LoadAssetAsync(string strFileName, AssetCallback callback, VarStore varStore = null)
        {
            if (string.IsNullOrEmpty(strFileName))
            {
                return;
            }
            string strRelativePath = API.StringHelper.StringBuilder("Assets/Resources/", strFileName);
            if (BundleHelper.IsContainAsset(strFileName))
            {
                LoadingInfo info;
                // The first request for a name creates the entry and starts the bundle load. Later
                // requests made before OnAssetLoaded runs only append their callback and varStore,
                // at the same index in both lists.
                if (!mLoadMapping.TryGetValue(strFileName, out info))
                {
                    info = LoadingInfo.CreateInfo();
                    info.strFileName = strFileName;
                    info.callback.Add(callback);
                    info.varStores.Add(varStore);
                    mLoadMapping[strFileName] = info;
                    // The entry is stored before the load starts, so OnAssetLoaded finds it even
                    // if the completion callback runs during this call.
                    Helpers.BundleHelper.LoadAsset(strFileName, OnAssetLoaded, true);
                }
                else
                {
                    info.callback.Add(callback);
                    info.varStores.Add(varStore);
                }
            }
            else
            {
                // Names that are not bundled are handed to ResourceLoadAsync together with the
                // callback and varStore.
                mLoadAsync.Load(strFileName, callback, varStore);
            }
        }
        /// <summary>
        /// Merges requests the same way as the non-generic overload, but asks the bundle and
        /// Resources loaders for type T.
        /// </summary>
        public void LoadAssetAsync<T>(string strFileName, AssetCallback callback, VarStore varStore = null) where T : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(strFileName))
            {
                return;
            }
            string strRelativePath = API.StringHelper.StringBuilder("Assets/Resources/", strFileName);
            if (BundleHelper.IsContainAsset(strFileName))
            {
                LoadingInfo info;
                if (!mLoadMapping.TryGetValue(strFileName, out info))
                {
                    info = LoadingInfo.CreateInfo();
                    info.strFileName = strFileName;
                    info.callback.Add(callback);
                    info.varStores.Add(varStore);
                    mLoadMapping[strFileName] = info;
                    Helpers.BundleHelper.LoadAsset<T>(strFileName, OnAssetLoaded, true);
                }
                else
                {
                    info.callback.Add(callback);
                    info.varStores.Add(varStore);
                }
            }
            else
            {
                mLoadAsync.Load<T>(strFileName, callback, varStore);
            }
        }

        /// <summary>
        /// Returns an AsyncOperation the caller can poll, and sets asyncType to say which loader
        /// produced it.
        /// </summary>
        public AsyncOperation LoadAssetAsyncProgress(string strFileName, AssetCallback callback, VarStore varStore, ref ResLoader.AsyncType asyncType)
        {
            if (string.IsNullOrEmpty(strFileName))
            {
                return null;
            }
            if (BundleHelper.IsContainAsset(strFileName))
            {
                LoadingInfo info;
                if (!mLoadMapping.TryGetValue(strFileName, out info))
                {
                    info = LoadingInfo.CreateInfo();
                    info.strFileName = strFileName;
                    info.callback.Add(callback);
                    info.varStores.Add(varStore);
                    mLoadMapping[strFileName] = info;
                    // The LoadingInfo is passed along and its resReq is what this method returns:
                    // whatever the field holds when BundleHelper returns. A joining request gets
                    // the first request's operation.
                    Helpers.BundleHelper.LoadAsset(strFileName, OnAssetLoaded, true, mLoadMapping[strFileName]);
                }
                else
                {
                    info.callback.Add(callback);
                    info.varStores.Add(varStore);
                }
                asyncType = ResLoader.AsyncType.AB;
                return info.resReq;
            }
            else
            {
                asyncType  = ResLoader.AsyncType.Resourece;
                // Each call starts a new Resources request; callback and varStore are not
                // registered on this path, so the caller must read the asset from the returned
                // operation.
                return Resources.LoadAsync(strFileName);
            }
        }

        /// <summary>
        /// Runs every callback queued for a finished Resources load, pairing callback i with
        /// varStore i. Callbacks whose target SafeHelper rejects are skipped, and an exception from
        /// one is logged so the rest still run.
        /// </summary>
        private void OnAssetAsyncLoaded(string strFileName, Object oAsset, List<AssetCallback> callList, List<VarStore> varStores)
        {
            for (int i = callList.Count, iCounter = 0; iCounter < i; iCounter++)
            {
                try
                {
                    AssetCallback callback = callList[iCounter];
                    VarStore varStore = varStores[iCounter];
                    if (callback != null && SafeHelper.IsTargetValid(callback.Target))
                    {
                        callback(oAsset, strFileName, varStore);
                    }
                }
                catch (System.Exception e)
                {
                    LogHelper.LogError("Asset[", strFileName, "]callback Error!", e.ToString());
                }
            }
            // Only the name is removed here; the caller destroys the LoadingInfo.
            mLoadMapping.Remove(strFileName);
        }

        /// <summary>
        /// Completion handler for bundle loads, matched to its request by the original file name; a
        /// name with no entry is ignored.
        /// </summary>
        private void OnAssetLoaded(UnityEngine.Object oAsset, string strOrignFileName)
        {
            LoadingInfo info;
            if (mLoadMapping.TryGetValue(strOrignFileName, out info))
            {
                List<AssetCallback> callback = info.callback;
                List<VarStore> varStores = info.varStores;
                // Callbacks and varStores share indexes, and each callback is guarded the same way
                // as in OnAssetAsyncLoaded.
                for (int i = callback.Count, iCounter = 0; iCounter < i; iCounter++)
                {
                    try
                    {
                        AssetCallback currCallback = callback[iCounter];
                        VarStore varStore = varStores[iCounter];
                        if (currCallback != null && SafeHelper.IsTargetValid(currCallback.Target))
                        {
                            currCallback(oAsset, strOrignFileName, varStore);
                        }
                    }
                    catch (System.Exception e)
                    {
                        LogHelper.LogError("Asset[", strOrignFileName, "]callback Error!", e.ToString());
                    }
                }
                // Removing the name lets a later request start a fresh load; Destroy then clears
                // the lists and returns the LoadingInfo to its pool.
                mLoadMapping.Remove(strOrignFileName);
                info.Destroy();
            }
        }
    }
}
