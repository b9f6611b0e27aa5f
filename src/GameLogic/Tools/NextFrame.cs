using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;

namespace Civilization.GameLogic.Tools
{
    /// <summary>
    /// Runs each added function once, with its VarStore, on the given number of Updates later; a
    /// count of 0 or less runs on the next Update. Remove drops the function from everything still
    /// waiting; functions already due in the running Update are called even if one of them removes
    /// another, so each scheduling runs once.
    /// </summary>
    public class NextFrame
    {
        private class FrameCall
        {
            public int frames;
            public OnNextEnterFrameDelegate func;
            public VarStore data;
        }

        private List<FrameCall> mWaiting = new List<FrameCall>();
        private List<FrameCall> mDue = new List<FrameCall>();

        public void Add(int frames, OnNextEnterFrameDelegate func, VarStore data = null)
        {
            if (func == null)
            {
                return;
            }
            FrameCall call = new FrameCall();
            call.frames = frames;
            call.func = func;
            call.data = data;
            mWaiting.Add(call);
        }

        /// <summary>
        /// Runs on the next Update.
        /// </summary>
        public void Next(OnNextEnterFrameDelegate func, VarStore data)
        {
            Add(1, func, data);
        }

        public void Remove(OnNextEnterFrameDelegate func)
        {
            for (int i = mWaiting.Count - 1; i >= 0; i--)
            {
                if (mWaiting[i].func == func)
                {
                    mWaiting.RemoveAt(i);
                }
            }
        }

        public void Update()
        {
            if (mWaiting.Count == 0)
            {
                return;
            }
            mDue.Clear();
            for (int i = 0; i < mWaiting.Count; )
            {
                FrameCall call = mWaiting[i];
                call.frames--;
                if (call.frames <= 0)
                {
                    mDue.Add(call);
                    mWaiting.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            FrameCall[] due = mDue.ToArray();
            mDue.Clear();
            for (int i = 0; i < due.Length; i++)
            {
                due[i].func(due[i].data);
            }
        }

        public void Destroy()
        {
            mWaiting.Clear();
            mDue.Clear();
        }
    }
}
