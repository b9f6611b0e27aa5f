/*
 * Loads one asset asynchronously through Helper.Asset and reports on it with loader events. Start
 * launches a coroutine that requests the asset and waits on the returned AsyncOperation. It also
 * registers a per-frame handler that sends progress for as long as someone listens. When the
 * operation finishes, the loader dispatches Loader_Complete, or Loader_Error with a VarStore
 * holding the path and then the loader. Data hands back the loaded asset from whichever request
 * type was used.
 */
using System;
using Civilization.Core.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using System.Collections;
using Civilization.Launch.Helpers;
using UnityEngine;
using Object = UnityEngine.Object;
namespace Civilization.GameLogic.LoadUtils
{
    /// <summary>
    /// 资源加载器
    /// 需要加载源：资源文件如：prefab,texture,txt
    /// </summary>
    public class ResLoader : BaseLoader
    {
       
        /// <summary>
        /// The running request. It is either an AssetBundleRequest or a ResourceRequest, as
        /// reported through mAsyncType.
        /// </summary>
        private AsyncOperation async;
        public enum AsyncType
        {
            AB =1,
            Resourece = 2,
        }
        /// <summary>
        /// LoadAssetAsyncProgress overwrites this by ref to record which kind of request it
        /// returned. Data uses it to choose the right cast.
        /// </summary>
        ResLoader.AsyncType mAsyncType = ResLoader.AsyncType.Resourece;

        public ResLoader() { ; }

        public ResLoader(string assetpath)
        {
            Load(assetpath);
        }

        public override void Load(string name)
        {
            base.Load(name);
        }

        /// <summary>
        /// 开始加载
        /// </summary>
        public override void Start()
        {
            weight = 1;
            // StartCoroutine runs the coroutine up to its first yield at once, so async is already
            // assigned before the frame handler first runs.
            API.UpdateFrame.StartCoroutine(StartLoadAssetAsync(AssetPath)); ;
            API.UpdateFrame.Add(this, OnEnterFrame);
        }

        public override void UnLoad()
        {
            async = null;
            API.UpdateFrame.Remove(this);
        }

        /// <summary>
        /// Returns null until a request exists, or when the request is not of the type that
        /// mAsyncType names.
        /// </summary>
        public override object Data
        {
            get 
            {
                if (mAsyncType == AsyncType.AB)
                {
                    {
                        AssetBundleRequest request = async as AssetBundleRequest;
                        if (request != null)
                        {
                            return request.asset;
                        }
                    }
                }
                else
                {
                    {
                        ResourceRequest request = async as ResourceRequest;
                        if (request != null)
                        {
                            return request.asset;
                        }
                    }
                }
                return null;
            }
        }

        void OnEnterFrame(BubbleEventBase evet)
        {
            // Progress is sent only while a progress listener exists. Once none is left, the frame
            // handler removes itself.
            if (HasEventListener(EventId.Loader_progress))
            {
                if (async != null)
                {
                    DispatchEvent(new ProgressEvent(EventId.Loader_progress, async.progress * weight, this));
                }
                else
                {
                    LogHelper.LogWarning("Loader::OnEnterFrame async is null mSceneName = " + AssetPath);
                }
            }
            else
            {
                API.UpdateFrame.Remove(this);
            }
        }

        void LoadAsseCallBack(UnityEngine.Object oAsset, string strSerializerName, Core.Var.VarStore varStore)
        {
           
        }
        IEnumerator StartLoadAssetAsync(string scene)
        {
            // The request goes through Helper.Asset with a callback that does nothing. The result
            // is read from async instead.
            async = Core.Helpers.Helper.Asset.LoadAssetAsyncProgress(AssetPath, LoadAsseCallBack,null,ref mAsyncType);
            yield return async;
            if (async != null)
            {
                // A non-null operation that is not done after the yield is treated as a failure.
                if (async.isDone)
                {
                    DispatchEvent(new ProgressEvent(EventId.Loader_Complete, async.progress * weight, this));
                }
                else
                {
                    // The order matters: the path goes in first and the loader second, because
                    // LoaderQueue.OnError reads the loader back from position 1.
                    Core.Var.VarStore var = Core.Var.VarStore.CreateVarStore();
                    var.AddString(AssetPath);
                    var.AddObject(this);
                    DispatchEvent(new BubbleEvent(EventId.Loader_Error,var));
                }
            }
            else
            {
                Core.Var.VarStore var = Core.Var.VarStore.CreateVarStore();
                var.AddString(AssetPath);
                var.AddObject(this);
                DispatchEvent(new BubbleEvent(EventId.Loader_Error, var));
            }
            // Reached on both the success and the error path, so per-frame progress stops once the
            // load has ended.
            API.UpdateFrame.Remove(this);
        }

    }
}
