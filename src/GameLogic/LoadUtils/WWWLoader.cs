/*
 * Fetches a URL or file path with Unity's WWW class and reports through the loader events. Start
 * runs a coroutine that creates the WWW object and waits for it. It also adds a per-frame handler
 * that sends progress while progress listeners exist. Loader_Complete or Loader_Error is
 * dispatched once the request ends, and UnLoad disposes the WWW object.
 */
using Civilization.Core.Event;
using Civilization.Launch.Event;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Civilization.GameLogic.LoadUtils
{
    /// <summary>
    /// 文件加载器
    /// </summary>
    public class WWWLoader : BaseLoader
    {     
        public WWWLoader() { }

        public override void Load(string url)
        {
            base.Load(url);
        }

        public override void UnLoad()
        {
            if (mWWW!=null)
            {
                mWWW.Dispose();
                mWWW = null;
            }
            API.UpdateFrame.Remove(this);
        }

        public override void Destroy()
        {         
            base.Destroy();
        }

        /// <summary>
        /// Created in StartWWWLoad, and disposed and set to null by UnLoad.
        /// </summary>
        private WWW mWWW;

        public override void Start()
        {
            API.UpdateFrame.StartCoroutine(StartWWWLoad());
            API.UpdateFrame.Add(this, OnEnterFrame);
         
        }

        public override object Data
        {
            // The WWW object itself is returned, so callers read its text, bytes or other results
            // from it directly.
            get { return mWWW; }
        }

        void OnEnterFrame(BubbleEventBase e)
        {
            if (HasEventListener(EventId.Loader_progress))
            {
                // mWWW is assigned before the coroutine's first yield, so it is already set by the
                // time this handler runs.
                DispatchEvent(new ProgressEvent(EventId.Loader_progress, mWWW.progress * weight,this));
            }
            else
            {
                API.UpdateFrame.Remove(this);
            }
        }

        IEnumerator StartWWWLoad()
        {
            mWWW = new WWW(AssetPath);
            yield return mWWW;
            // A non-null error string decides failure. A request that merely returns empty content
            // still counts as complete.
            if (mWWW.error!=null)
            {
                 // This error event is a ProgressEvent without a VarStore, so its data does not
                 // take the path-then-loader form that LoaderQueue.OnError reads.
                 DispatchEvent(new ProgressEvent(EventId.Loader_Error, mWWW.progress * weight,this));
            }
            else
            {
                DispatchEvent(new ProgressEvent(EventId.Loader_Complete, mWWW.progress * weight, this));
            }
            API.UpdateFrame.Remove(this);
        }
    }
}
