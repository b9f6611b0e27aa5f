/*
 * Runs queued load actions one at a time, driven by a repeating timer named "ConfigLoader". On
 * each tick it does one of three things: it waits while an action is in flight, it starts the next
 * action with OnActionCompleted as that action's callback, or, once the queue is empty, it stops
 * the timer, calls the callback given to StartLoader and clears itself. An action that never calls
 * its callback leaves mbLoading set, so the queue stops advancing.
 */
using Civilization.Core.Helpers;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;
using System.Collections.Generic;
using System;
namespace Civilization.GameLogic.LoadUtils
{
    public class ConfigLoader
    {
        public delegate void OnLoadConfigAction(OnActionCallback call);
        private bool mbLoading = false;
        private OnActionCallback mOnCompleted;

        /// <summary>
        /// This field is static, so every ConfigLoader instance shares one queue, and Clear on any
        /// instance empties it for all of them.
        /// </summary>
        private static Queue<OnLoadConfigAction> mLoader = AllocHelper.CreateQueue<OnLoadConfigAction>();
        int miLoadedCount = 0;
        public ConfigLoader() { }  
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
                // Percentage of actions finished so far. For example, 3 finished with 1 still
                // queued gives 3*100/4 = 75.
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
            if (Helper.Timer.IsHaveTimer("ConfigLoader"))
            {
                Helper.Timer.DestroyTimer("ConfigLoader");
            }
            // Any earlier timer with this name is removed first, so calling StartLoader again does
            // not leave two tick handlers running.
            Helper.Timer.CreateRepeatTimer("ConfigLoader", 0,OnTimerHandle, null);     
        }

        void OnTimerHandle(VarStore varStore)
        {
            if (mbLoading)
                return;
            if (mLoader.Count == 0)
            {
                Helper.Timer.DestroyTimer("ConfigLoader");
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
            // The flag is set before the action is invoked. An action that finishes synchronously
            // calls OnActionCompleted at once, and that call clears the flag again.
            mbLoading = true;
            loaderAction(OnActionCompleted);
        }
    }
}
