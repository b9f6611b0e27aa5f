using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Tools
{
    /// <summary>
    /// Calls every added function once per Update until its owner is removed. An owner may add
    /// more than one function; Remove drops them all. Functions added or removed while the frame
    /// runs take effect at once: a removed one is not called again, an added one first runs on the
    /// next frame.
    /// </summary>
    public class EnterFrame
    {
        private class FrameFunc
        {
            public IEventDispatcher owner;
            public OnBubbleEventHandler func;
            public bool removed;
        }

        /// <summary>
        /// Set by API.Awake to the API component's own StartCoroutine and StopCoroutine.
        /// </summary>
        public System.Func<IEnumerator, Coroutine> StartCoroutine;
        public System.Action<Coroutine> StopCoroutine;

        private List<FrameFunc> mFuncs = new List<FrameFunc>();
        private BubbleEvent mEvent;

        public EnterFrame()
            : this(DispatchEventDefine.ENTER_FRAME)
        {
        }

        /// <summary>
        /// The functions are called with an event of this type.
        /// </summary>
        protected EnterFrame(int eventType)
        {
            mEvent = new BubbleEvent(eventType);
        }

        public void Add(IEventDispatcher owner, OnBubbleEventHandler func)
        {
            if (owner == null || func == null)
            {
                return;
            }
            FrameFunc item = new FrameFunc();
            item.owner = owner;
            item.func = func;
            mFuncs.Add(item);
        }

        public bool Has(IEventDispatcher owner)
        {
            for (int i = 0; i < mFuncs.Count; i++)
            {
                if (mFuncs[i].owner == owner)
                {
                    return true;
                }
            }
            return false;
        }

        public void Remove(IEventDispatcher owner)
        {
            for (int i = mFuncs.Count - 1; i >= 0; i--)
            {
                if (mFuncs[i].owner == owner)
                {
                    mFuncs[i].removed = true;
                    mFuncs.RemoveAt(i);
                }
            }
        }

        public void Update()
        {
            if (mFuncs.Count == 0)
            {
                return;
            }
            FrameFunc[] funcs = mFuncs.ToArray();
            for (int i = 0; i < funcs.Length; i++)
            {
                if (!funcs[i].removed)
                {
                    funcs[i].func(mEvent);
                }
            }
        }

        public void Destroy()
        {
            for (int i = 0; i < mFuncs.Count; i++)
            {
                mFuncs[i].removed = true;
            }
            mFuncs.Clear();
        }
    }

    /// <summary>
    /// The same, driven from API.LateUpdate.
    /// </summary>
    public class LateEnterFrame : EnterFrame
    {
        public LateEnterFrame()
            : base(DispatchEventDefine.LATE_ENTER_FRAME)
        {
        }
    }

    /// <summary>
    /// The same, driven from API.FixedUpdate.
    /// </summary>
    public class FixedEnterFrame : EnterFrame
    {
        public FixedEnterFrame()
            : base(DispatchEventDefine.FIXED_ENTER_FRAME)
        {
        }
    }
}
