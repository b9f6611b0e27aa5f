/*
 * Times named callbacks against API.GameTime.Time, firing either once (or a set number of times)
 * after a delay, every delay indefinitely, or once per second as a countdown. SetTimer or the
 * static CreateVar overloads record the start time and mode. The owner then calls TriggleEvent
 * each frame with the current time; it compares the time against mfLastTime and, when due, invokes
 * the stored callback with the stored VarStore. Finished timers ask Helper.Timer to destroy them
 * by name, and DestroyTimer only resets fields and marks the timer TS_DELETE. Instances come from
 * a shared static VarHelper and go back to it through Destroy.
 */
using System;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic;
using Civilization.Launch.Helpers;
//计时器 ---------------------
namespace Civilization.Core.Timer
{
    public class Timer
    {
        public enum TimerState
        {
            TS_RUNNING = 0,
            TS_DELETE = 1,
            TS_MAX = 2,
        }

        //计时器名称
        private string mstrTimerName = String.Empty;
        //计时器计算模式
        private byte meMode = (byte)TimerMode.ONCE;
        //计时器开始时间
        private float mfStartTime = 0.0f;
        //计时器持续时间
        private float mfDuration = 0.0f;

        /// <summary>
        /// Time of the last firing, or of setup if none yet; intervals are measured from here, not
        /// from mfStartTime.
        /// </summary>
        private float mfLastTime = 0.0f;

        //延迟时间后更新的次数
        private int miRunTimes = 1;
        //计时器触发回调
        private OnTimerEvent monTimerEvent = null;
        /// <summary>
        /// Used only by the LOOP_COUNT branch of TriggleEvent, which passes it the number of ticks
        /// still remaining.
        /// </summary>
        private OnTimerCountEvent monTimerCountEvent = null;
        //计时器回调参数
        private VarStore moVarStore = null;
        //计时器运行状态
        private TimerState meRunState = TimerState.TS_RUNNING;

        /// <summary>
        /// Shared by every Timer: CreateVar takes instances from it and CollectVar hands them back.
        /// </summary>
        private static VarHelper mTimeVars = new VarHelper(typeof(Timer), 10);

        public Timer() { }

        public Timer(string strName, byte eMode, float fDuration, OnTimerEvent onTimerEvent, VarStore varStore)
        {
            SetTimer(strName, eMode, fDuration, onTimerEvent, varStore);
        }

        /// <summary>
        /// Sets the remaining tick count to the duration truncated, without restarting the timer;
        /// for example, 5.7 gives 5 more ticks.
        /// </summary>
        public void UpdateDurationForCount(float fDuration)
        {
            mfDuration = fDuration;
            miRunTimes = (int)fDuration;
        }

        /// <summary>
        /// Like UpdateDurationForCount, but also restarts mfStartTime so GetElapseTime counts from
        /// now; mfLastTime is left alone, so the next firing is still measured from the previous
        /// one.
        /// </summary>
        public void ResetDuration(float fDuration)
        {
            mfDuration = fDuration;
            miRunTimes = (int)fDuration;
            mfStartTime = API.GameTime.Time;
        }

        /// <summary>
        /// Resets the run count to 1, so in ONCE mode the timer fires a single time; the count
        /// callback field is left as it was.
        /// </summary>
        public void SetTimer(string strName, byte eMode, float fDuration, OnTimerEvent onTimerEvent, VarStore varStore)
        {
            mstrTimerName = strName;
            meMode = eMode;
            mfDuration = fDuration;
            monTimerEvent = onTimerEvent;
            moVarStore = varStore;
            mfStartTime = API.GameTime.Time;
            mfLastTime = mfStartTime;
            meRunState = TimerState.TS_RUNNING;
            miRunTimes = 1;
        }

        /// <summary>
        /// In ONCE mode the timer fires iCount times, mfDuration apart, before it asks to be
        /// destroyed.
        /// </summary>
        public void SetTimer(string strName, byte eMode, float fDuration, int iCount, OnTimerEvent onTimerEvent, VarStore varStore)
        {
            mstrTimerName = strName;
            meMode = eMode;
            miRunTimes = iCount;
            mfDuration = fDuration;
            monTimerEvent = onTimerEvent;
            moVarStore = varStore;
            mfStartTime = API.GameTime.Time;
            mfLastTime = mfStartTime;
            meRunState = TimerState.TS_RUNNING;
        }

        /// <summary>
        /// The tick count is the duration truncated, so a duration of 10.0 gives ten one-second
        /// countdown ticks.
        /// </summary>
        public void SetTimer(string strName, byte eMode, float fDuration, OnTimerCountEvent onTimerEvent, VarStore varStore)
        {
            mstrTimerName = strName;
            meMode = eMode;
            mfDuration = fDuration;
            miRunTimes = (int)fDuration;
            monTimerCountEvent = onTimerEvent;
            moVarStore = varStore;
            mfStartTime = API.GameTime.Time;
            mfLastTime = mfStartTime;
            meRunState = TimerState.TS_RUNNING;
        }

        public string GetTimerName()
        {
            return mstrTimerName;
        }

        public byte GetMode()
        {
            return meMode;
        }

        public float GetStartTime()
        {
            return mfStartTime;
        }

        public float GetDurationTime()
        {
            return mfDuration;
        }

        /// <summary>
        /// Measured from setup or from the last ResetDuration, whichever came later.
        /// </summary>
        public float GetElapseTime()
        {
            return API.GameTime.Time - mfStartTime;
        }

        public TimerState GetRunState()
        {
            return meRunState;
        }

        // 触发计时器回调
        public void TriggleEvent(float fTimeNow)
        {
            // LOOP_COUNT ignores mfDuration as an interval and steps once per second of game time.
            if (meMode == (byte)TimerMode.LOOP_COUNT)
            {
                if (fTimeNow - mfLastTime < 1)
                {
                    return;
                }

                // mfLastTime is set to the current time rather than advanced by one second, so
                // lateness is not made up on later ticks.
                mfLastTime = fTimeNow;

                // Trace with a count of 3: the ticks at +1s, +2s and +3s call back with 2, 1 and
                // 0, and the tick at +4s finds 0 and destroys the timer.
                if (miRunTimes == 0)
                {
                    Helper.Timer.DestroyTimer(mstrTimerName);
                    return;
                }

                //触发之后miRunTimes减一
                miRunTimes = miRunTimes > 0 ? miRunTimes - 1 : 0;

                //执行回调
                if (monTimerCountEvent != null && SafeHelper.IsTargetValid(monTimerCountEvent.Target))
                {
                    monTimerCountEvent(miRunTimes, moVarStore);
                }
            }
            else
            {
                // For example, with a duration of 2 and a first update at 2.03, the timer fires at
                // 2.03 and the next firing needs a time of at least 4.03.
                if (fTimeNow - mfLastTime < mfDuration)
                {
                    return;
                }

                mfLastTime = fTimeNow;

                //删除型计时器
                if (meMode == (byte)TimerMode.ONCE)
                {
                    //执行多少次
                    miRunTimes--;
                    // The state is marked before the callback runs, so IsHaveTimer already reports
                    // the timer as gone inside the callback.
                    if (miRunTimes <= 0)
                    {
                        //所有事件执行完成则删除
                        meRunState = TimerState.TS_DELETE;
                    }

                    //执行回调
                    if (monTimerEvent != null && SafeHelper.IsTargetValid(monTimerEvent.Target))
                    {
                        monTimerEvent(moVarStore);
                    }

                    // The state is checked again after the callback: if the callback recreated a
                    // timer with this name, SetTimer set it back to TS_RUNNING and it is not
                    // destroyed.
                    if (meRunState == TimerState.TS_DELETE)
                    {
                        Helper.Timer.DestroyTimer(mstrTimerName);
                    }
                }
                else
                {
                    //执行回调函数
                    if (monTimerEvent != null && SafeHelper.IsTargetValid(monTimerEvent))
                    {
                        // Modes other than ONCE and LOOP_COUNT never finish on their own; they
                        // fire every mfDuration until something destroys them.
                        monTimerEvent(moVarStore);
                    }
                }
            }
        }

        //每次销毁时候的清楚
        public void DestroyTimer()
        {
            // Only marks the timer TS_DELETE and restores defaults; TimerSystem removes it from
            // its collections on its next update.
            meMode = (byte)TimerMode.ONCE;
            mfDuration = 0.0f;
            monTimerEvent = null;
            monTimerCountEvent = null;
            mfStartTime = 0.0f;
            mfLastTime = mfStartTime;
            meRunState = TimerState.TS_DELETE;
            miRunTimes = 1;
            // The VarStore handed to SetTimer is destroyed here, so the timer owns it once it is
            // passed in.
            if (moVarStore != null)
            {
                moVarStore.Destroy();
                moVarStore = null;
            }
        }

        /// <summary>
        /// Returns the instance to the shared store; unlike DestroyTimer, it does not change any
        /// field.
        /// </summary>
        public void Destroy()
        {
            CollectVar(this);
        }

        public static Timer CreateVar(string strName, byte eMode, float fDuration, OnTimerEvent onTimerEvent, VarStore varStore)
        {
            // If the store yields nothing that is a Timer, null is returned and no setup happens.
            Timer t = mTimeVars.CreateVar() as Timer;
            if (t != null)
                t.SetTimer(strName, eMode, fDuration, onTimerEvent, varStore);
            return t;
        }

        public static Timer CreateVar(string strName, byte eMode, float fDuration, int iCount, OnTimerEvent onTimerEvent, VarStore varStore)
        {
            Timer t = mTimeVars.CreateVar() as Timer;
            if (t != null)
                t.SetTimer(strName, eMode, fDuration, iCount, onTimerEvent, varStore);
            return t;
        }
        public static Timer CreateVar(string strName, byte eMode, float fDuration, OnTimerCountEvent onTimerEvent, VarStore varStore)
        {
            Timer t = mTimeVars.CreateVar() as Timer;
            if (t != null)
                t.SetTimer(strName, eMode, fDuration, onTimerEvent, varStore);
            return t;
        }

        private static void CollectVar(Timer timer)
        {
            mTimeVars.CollectVar(timer);
        }
    }

}
