using System.Collections.Generic;
using UnityEngine;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;

namespace Civilization.GameLogic.Tools
{
    /// <summary>
    /// Work that runs off the main thread. Execute runs on a worker; the owner is told on the main
    /// thread through DispatchEventDefine.THREAD_JOB_COMPLETE with a ThreadJobEvent.
    /// </summary>
    public abstract class ThreadJob : EventDispatcher
    {
        public abstract void Execute();

        /// <summary>
        /// Asks a queued or running job to end early; Execute is expected to check its own flag.
        /// </summary>
        public virtual void Stop()
        {
        }
    }

    /// <summary>
    /// Runs pushed jobs one after another on a worker, in the order pushed. A job equal to one
    /// still waiting is not queued twice. Each finished job, stopped or not, raises
    /// THREAD_JOB_COMPLETE on the main thread in the Update after it ends.
    /// </summary>
    public class ThreadPools : MonoBehaviour
    {
        private List<ThreadJob> mWaiting = new List<ThreadJob>();
        private ThreadJob mRunning;
        private System.Threading.Tasks.Task mTask;

        public void Push(ThreadJob job)
        {
            if (job == null || mWaiting.Contains(job))
            {
                return;
            }
            mWaiting.Add(job);
        }

        /// <summary>
        /// Stops every waiting and running job of type T. They still run out their Execute and
        /// raise their completion, so their owners can clean up.
        /// </summary>
        public void Stop<T>() where T : ThreadJob
        {
            for (int i = 0; i < mWaiting.Count; i++)
            {
                if (mWaiting[i] is T)
                {
                    mWaiting[i].Stop();
                }
            }
            if (mRunning is T)
            {
                mRunning.Stop();
            }
        }

        private void Update()
        {
            if (mTask != null && mTask.IsCompleted)
            {
                ThreadJob job = mRunning;
                mRunning = null;
                mTask = null;
                job.DispatchEvent(new ThreadJobEvent(DispatchEventDefine.THREAD_JOB_COMPLETE, job));
            }
            if (mTask == null && mWaiting.Count > 0)
            {
                mRunning = mWaiting[0];
                mWaiting.RemoveAt(0);
                ThreadJob running = mRunning;
                mTask = System.Threading.Tasks.Task.Run(delegate { running.Execute(); });
            }
        }

        private void OnDestroy()
        {
            for (int i = 0; i < mWaiting.Count; i++)
            {
                mWaiting[i].Stop();
            }
            mWaiting.Clear();
            if (mRunning != null)
            {
                mRunning.Stop();
            }
        }
    }
}
