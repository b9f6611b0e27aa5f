/*
 * A shared pool of reusable handler lists, reached through the lazily created Instance. GetList
 * takes a list from the queue, or makes a new one when the queue is empty, and fills it with a
 * copy of the given handlers. PushList clears a list and queues it for reuse. EventDispatcher
 * calls the two around each dispatch, so once the pool holds a list its copy needs no new
 * allocation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Civilization.Launch.Delegate;

namespace Civilization.Launch.Event
{
    public class TemporaryListPools
    {
        protected Queue<List<OnBubbleEventHandler>> mPools;
        /// <summary>
        /// Tracks the same lists as the queue so PushList can skip a list already pooled; queuing
        /// one twice would hand the same list to two callers.
        /// </summary>
        protected HashSet<List<OnBubbleEventHandler>> mHashSets;

        public TemporaryListPools()
        {
            mPools = new Queue<List<OnBubbleEventHandler>>();
            mHashSets = new HashSet<List<OnBubbleEventHandler>>();
        }

        static TemporaryListPools temporaryList;

        public static TemporaryListPools Instance
        {
            get
            {
                if(temporaryList == null)
                {
                    temporaryList = new TemporaryListPools();
                }
                return temporaryList;
            }
        }

        private List<OnBubbleEventHandler> PopList()
        {
            if (mPools != null && mPools.Count > 0)
            {
                List<OnBubbleEventHandler> list = mPools.Dequeue();
                if (list != null)
                {
                    list.Clear();
                    mHashSets.Remove(list);
                    return list;
                }
            }
            return new List<OnBubbleEventHandler>();
        }

        public void PushList(List<OnBubbleEventHandler> list)
        {
            if (mPools != null && list != null)
            {
                list.Clear();
                if (!mHashSets.Contains(list))
                {
                    mPools.Enqueue(list);
                    mHashSets.Add(list);
                }
            }
        }

        public List<OnBubbleEventHandler> GetList(List<OnBubbleEventHandler> funcs)
        { 
            List<OnBubbleEventHandler> list = PopList();
            for (int i = 0; i < funcs.Count; i++)
            {
                list.Add(funcs[i]);
            }
            return list;
        }
    }

}
