/*
 * Loads a Unity scene asynchronously and reports it through the loader events. Start runs a
 * coroutine around SceneManager.LoadSceneAsync in Single mode, which replaces the scenes already
 * loaded. It also adds a per-frame handler that sends progress while someone listens. When the
 * operation ends the loader dispatches Loader_Complete, or Loader_Error with the path and itself
 * in a VarStore.
 */
using Civilization.Core.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace Civilization.GameLogic.LoadUtils
{
    /// <summary>
    /// 场景加载器
    /// 需要加载源：场景
    /// </summary>
    public class SceneLoader : BaseLoader
    {
        private AsyncOperation async;

        public SceneLoader() { }

        public override void Load(string name)
        {
            base.Load(name);
        }

        /// <summary>
        /// 开始加载
        /// </summary>
        public override void Start()
        {
            // The coroutine assigns async before its first yield, so the frame handler that is
            // added next already sees the operation.
            API.UpdateFrame.StartCoroutine( StartLevelAsync(AssetPath));
            API.UpdateFrame.Add(this, OnEnterFrame);
        }

        public override void UnLoad()
        {
            async = null;
        }

        public override object Data
        {
            // The AsyncOperation itself is returned, not a loaded object, because a scene load
            // yields no asset.
            get { return async; }
        }

        void OnEnterFrame(BubbleEventBase evet)
        {
           
            if (HasEventListener(EventId.Loader_progress))
            {
                if (async != null)
                {
                    // weight is never set in this class, so this value is 0 unless the caller
                    // assigned a weight.
                    DispatchEvent(new ProgressEvent(EventId.Loader_progress, async.progress * weight, this));
                }
                else
                {
                    Launch.Helpers.LogHelper.LogWarning("Loader::OnEnterFrame async is null mSceneName = " + AssetPath);
                }
            }
            else
            {
                API.UpdateFrame.Remove(this);
            }
        }

        IEnumerator StartLevelAsync(string scene)
        {
            async = SceneManager.LoadSceneAsync( scene,LoadSceneMode.Single);
            yield return async;
            if (async != null)
            {
                if (async.isDone)
                {
                    DispatchEvent(new ProgressEvent(EventId.Loader_Complete, async.progress * weight, this));
                }
                else
                {
                    Core.Var.VarStore var = Core.Var.VarStore.CreateVarStore();
                    var.AddString(AssetPath);
                    var.AddObject(this);
                    // As in ResLoader, the path is added before the loader, matching the position
                    // LoaderQueue.OnError reads.
                    DispatchEvent(new BubbleEvent(EventId.Loader_Error, var));
                }
            }
            else
            {
                Core.Var.VarStore var = Core.Var.VarStore.CreateVarStore();
                var.AddString(AssetPath);
                var.AddObject(this);
                DispatchEvent(new BubbleEvent(EventId.Loader_Error, var));
            }
            // The frame handler is removed on every outcome, so progress events stop after
            // completion or error.
            API.UpdateFrame.Remove(this);
        }

    }
}
