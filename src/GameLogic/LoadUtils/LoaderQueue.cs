/*
 * Runs BaseLoader instances one after another and forwards their events as its own. Start takes
 * the first queued loader, listens for its complete, progress and error events and starts it.
 * OnComplete stores the loader by AssetPath and then starts the next loader or, when none is left,
 * dispatches Loader_Complete. Progress from the running loader is re-sent scaled by that loader's
 * weight. The isLoad flag keeps Start from launching a second loader while one is running.
 */
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.LoadUtils
{
    
    /// <summary>
    /// 加载队列
    /// </summary>
    public class LoaderQueue : EventDispatcher
    {
        /// <summary>
        /// Loaders still waiting to run, in order. The running loader has already been removed from
        /// this list.
        /// </summary>
        List<BaseLoader> m_queue = new List<BaseLoader>();

        /// <summary>
        /// The loader started most recently. It keeps that reference after completing, until the
        /// next Start replaces it.
        /// </summary>
        BaseLoader m_loader = null;

        bool isLoad = false;

        /// <summary>
        /// Finished loaders keyed by AssetPath, for GetCompleteLoader. When two loaders share a
        /// path, the one that finished first is kept.
        /// </summary>
        Dictionary<string, BaseLoader> m_queueComplete = new Dictionary<string, BaseLoader>();

        public LoaderQueue()
        {
        }


        public void Add(BaseLoader load)
        {
            if (!m_queue.Contains(load))
            {
                m_queue.Add(load);
            }
            else
            {
                // The same loader instance is rejected, but a different loader with the same path
                // is accepted.
                Launch.Helpers.LogHelper.LogError("readly have Load as well");
            }
        }

        public void Start()
        {
            if (!isLoad)
            {
                isLoad = true;
                // When the queue is empty, completion is reported at once and isLoad is reset, so
                // calling Start with nothing queued still produces a Loader_Complete.
                if (m_queue != null && m_queue.Count > 0)
                {
                    m_loader = m_queue[0];
                    // The loader is removed by reference right after being read at index 0, so the
                    // next Start takes the following entry.
                    m_queue.Remove(m_loader);


                    if(m_loader!=null)
                    {
                        m_loader.AddEventListener(EventId.Loader_Complete, OnComplete);

                        m_loader.AddEventListener(EventId.Loader_progress, OnProgress);

                        m_loader.AddEventListener(EventId.Loader_Error, OnError);
                        m_loader.Start();
                    }             
                
                }
                else
                {
                    isLoad = false;
                    DispatchEvent(new BubbleEvent(EventId.Loader_Complete));
                }
            }
        }

        void OnComplete(BubbleEventBase evet)
        {
            isLoad = false;
            // isLoad is cleared before the next Start call below, because Start does nothing while
            // the flag is set.
            if (m_queueComplete.ContainsKey(m_loader.AssetPath) == false)
            {
                m_queueComplete.Add(m_loader.AssetPath, m_loader);
            }
            m_loader.RemoveEventListener(EventId.Loader_progress, OnProgress);
            m_loader.RemoveEventListener(EventId.Loader_Error, OnError);
            // Listeners are removed before moving on, so late events from this loader no longer
            // reach the queue.
            m_loader.RemoveEventListener(EventId.Loader_Complete, OnComplete);

            if (m_queue.Count > 0)
            {
                Start();
            }
            else
            {
                DispatchEvent(new BubbleEvent(EventId.Loader_Complete));
            }
        }

        void OnProgress(BubbleEventBase evet)
        {
            if (evet != null)
            {
                ProgressEvent e = evet as ProgressEvent;
                if (e != null)
                {
                    float progress = e.progress;

                    // Each loader's own progress is multiplied by its weight. For example, 0.5
                    // progress with weight 1 gives 0.5.
                    DispatchEvent(new ProgressEvent(EventId.Loader_progress, m_loader.weight * progress, m_loader));
                }
            }
        }

        public BaseLoader GetCompleteLoader(string assetPath)
        {
            if (m_queueComplete != null)
            {
                if (m_queueComplete.ContainsKey(assetPath))
                    return m_queueComplete[assetPath];
            }
            return null;
        }

        public void Clear()
        {
            isLoad = false;
            if (m_queue != null)
            {
                // Each queued loader is taken off the list before being destroyed.
                while (m_queue.Count > 0)
                {
                    BaseLoader load = m_queue[0];
                    m_queue.RemoveAt(0);
                    load.Destroy();
                }
                m_queue.Clear();
            }
            if (m_loader != null)
            {
                // m_loader still refers to the last loader even after it completed, so that loader
                // is destroyed here too. Completed loaders stored in the dictionary are only
                // forgotten, not destroyed.
                m_loader.Destroy();
            }
            if (m_queueComplete != null)
            {
                m_queueComplete.Clear();
            }
        }

        public override void Destroy()
        {
            Clear();
            m_queue = null;
            m_loader = null;
            m_queueComplete = null;
            base.Destroy();
        }

        /// <summary>
        /// An error puts the failing loader back at the end of the queue and the queue goes on with
        /// its next loader.
        /// </summary>
        void OnError(BubbleEventBase evet)
        {
            if (evet != null)
            {
                BubbleEvent e = evet as BubbleEvent;
                if (e != null)
                {
                    if (e.data != null)
                    {
                        // Only error events that carry a non-empty VarStore are handled. Any other
                        // error event is ignored and the queue does not move on.
                        if (e.data.GetCount() > 0)
                        {
                            // The loaders add the path string first and themselves second, so
                            // the loader is read at position 1.
                            e.data.Position = 1;
                            BaseLoader loader = e.data.GetObject() as BaseLoader;
                            if (loader != null)
                            {
                                // Add succeeds here because Start had already removed this loader
                                // from m_queue.
                                Add(loader);
                                isLoad = false;
                                Start();
                            }
                        }
                    }
                }
            }
        }
    }
}
