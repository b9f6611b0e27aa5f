/*
 * Same one-at-a-time action queue as ConfigLoader, driven by a repeating timer named
 * "MapResLoader". Each tick waits for the action in flight, starts the next one with
 * OnActionCompleted as its callback, or, when the queue is empty, stops the timer, calls the
 * StartLoader callback and clears the queue. It keeps its own static queue, separate from
 * ConfigLoader's.
 */
using Civilization.Core.Helpers;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;
using System.Collections.Generic;
using System;
namespace Civilization.GameLogic.LoadUtils
{
    public class MapResLoader
    {
        public delegate void OnLoadConfigAction(OnActionCallback call);
        private bool mbLoading = false;
        private OnActionCallback mOnCompleted;

        /// <summary>
        /// This queue is static, so all MapResLoader instances add to and clear one shared queue.
        /// </summary>
        private static Queue<OnLoadConfigAction> mLoader = AllocHelper.CreateQueue<OnLoadConfigAction>();
        int miLoadedCount = 0;
        public MapResLoader() { }  
        public void AddCall(OnLoadConfigAction onAction)
        {
            if(onAction==null)
            {
                return;
            }
            mLoader.Enqueue(onAction);
        }

        public void OnActionCompleted()
        {
            GC.Collect();//call GC.Collect after loading a big sandbox item
            mbLoading = false;
            miLoadedCount++;

            int total = miLoadedCount + mLoader.Count;
            int config = 0;
            if (total==0)
            {
                config = 100;
            }
            else
            {
                // Share of actions done as a percentage. For example, 2 finished and 2 queued
                // gives 2*100/4 = 50.
                config = (miLoadedCount* 100 / total);
            }    
            if(config>100)
            {
                config = 100;
            }
        }

        public void Clear()
        {
            mOnCompleted = null;
            mLoader.Clear();
        }

        public void StartLoader(OnActionCallback callback)
        {
            mOnCompleted = callback;
            if (Helper.Timer.IsHaveTimer("MapResLoader"))
            {
                Helper.Timer.DestroyTimer("MapResLoader");
            }
            // Destroying any existing "MapResLoader" timer first means a restart leaves exactly
            // one repeating handler.
            Helper.Timer.CreateRepeatTimer("MapResLoader", 0,OnTimerHandle, null);     
        }

        void OnTimerHandle(VarStore varStore)
        {
            if (mbLoading)
                return;
            if (mLoader.Count == 0)
            {
                Helper.Timer.DestroyTimer("MapResLoader");
                // The completion callback runs before Clear, and Clear sets mOnCompleted back to
                // null.
                mOnCompleted();
                Clear();
                return;
            }
            OnLoadConfigAction loaderAction = mLoader.Dequeue();
            if (loaderAction == null)
            {
                mbLoading = false;
                return;
            }
            // The busy flag is raised before the action runs, so a callback that arrives
            // synchronously can lower it again straight away.
            mbLoading = true;
            loaderAction(OnActionCompleted);
        }
    }
}
