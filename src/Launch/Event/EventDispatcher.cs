/*
 * Keeps an ordered handler list for each int event type and calls those handlers in registration
 * order when an event of that type is dispatched. AnimationDispatcher owns one and forwards its
 * IEventDispatcher calls to it. Dispatch loops over a pooled copy of the list, so handlers may add
 * or remove listeners without breaking the loop, though a handler removed mid-dispatch is still
 * called in that pass. Destroy empties every list and drops the table.
 */
using System;
using System.Collections.Generic;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;

namespace Civilization.Launch.Event
{
    public class EventDispatcher : IEventDispatcher
    {
        private Dictionary<int, List<OnBubbleEventHandler>> mList;
        public EventDispatcher()
        {
        }

        /// <summary>
        /// Creates the table on first access, including after Destroy has set the field to null.
        /// </summary>
        private Dictionary<int, List<OnBubbleEventHandler>> list
        {
            get { if (mList == null) { mList = new Dictionary<int, List<OnBubbleEventHandler>>(); } return mList; }
        }

        public virtual void Destroy()
        {
            RemoveEventListeners();
            mList = null;
        }

        public void AddEventListener(int type, OnBubbleEventHandler function)
        {
            List<OnBubbleEventHandler> temp = null;
            if (list.ContainsKey(type))
            {
                temp = list[type];
                // Registering the same handler twice for a type has no further effect, so it runs
                // once per dispatch.
                if (!temp.Contains(function))
                {
                    temp.Add(function);
                }
            }
            else
            {
                temp = new List<OnBubbleEventHandler>();
                temp.Add(function);
                list.Add(type, temp);
            }
        }

        public void AddEventListener(EventDefine type, OnBubbleEventHandler function)
        {
            AddEventListener((int)type, function);
        }

        public bool DispatchEvent(BubbleEventBase evet)
        {
            bool result = false;

            if (evet != null && list != null && list.Count > 0)
            {
                int iType = evet.type;
                if (list.ContainsKey(iType))
                {
                    List<OnBubbleEventHandler> temp;
                    temp = list[iType];
                    List<OnBubbleEventHandler> duplicate = TemporaryListPools.Instance.GetList(temp);
                    // True means a list existed for the type, even one emptied by
                    // RemoveEventListener where no handler ran.
                    result = true;

                    foreach (OnBubbleEventHandler fun in duplicate)
                    {
                        // Reset runs before every handler so each one sees the event in the same
                        // state, such as a rewound BubbleEvent payload.
                        evet.Reset();
                        fun(evet);
                    }
                    TemporaryListPools.Instance.PushList(duplicate);
                    duplicate = null;
                }
            }

            return result;
        }
        public bool HasEventListener(int type)
        {
            // Also true for a type whose handlers were all removed, since emptied lists stay in
            // the table.
            return list.ContainsKey(type);
        }
        public void RemoveEventListener(int type, OnBubbleEventHandler function)
        {
            if (list != null && list.Count > 0 && list.ContainsKey(type))
            {
                List<OnBubbleEventHandler> temp = list[type];
                if(temp != null && temp.Count > 0 && temp.Contains(function))
                {
                    temp.Remove(function);
                }
            }
        }

        public void RemoveEventListener(EventDefine type, OnBubbleEventHandler function)
        {
            RemoveEventListener((int)type, function);
        }

        public void RemoveEventListeners()
        {
            try
            {
                if (list != null)
                {
                    foreach (List<OnBubbleEventHandler> temp in list.Values)
                    {
                        temp.Clear();
                    }
                    list.Clear();
                }
            }
            catch (System.Exception e)
            {
                LogHelper.LogError("EventDispatcher::RemoveEventListeners Exception = ", e.Message);
            }
        }
    }
}
