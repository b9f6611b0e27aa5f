/*
 * Keeps every logic timer by unique name, in a list for per-frame iteration and in a dictionary
 * for lookup by name. OnSystemUpdate calls TriggleEvent on each running timer and removes timers
 * marked TS_DELETE from both collections. Destroying a timer by name only marks it, so removal is
 * deferred to the next update. If a timer with the same name is still waiting for removal,
 * creating one reuses the same instance in place. OnSystemCreate must run before the other
 * members, because it allocates both collections.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.Core.Interface;
using Civilization.GameLogic;
using Civilization.Launch.Helpers;

namespace Civilization.Core.Timer
{
    public class MSGID_TimerSystem
    {
        public const int TimerAddLogic = 1;     //增加逻辑计时器
        public const int TimerAddSystem = 2;     //增加系统计时器
        public const int TimerDelLogic = 3;     //删除逻辑计时器
        public const int TimerDelSystem = 4;     //删除系统计时器
    }

    public class TimerSystem : ISystem
    {
        //需要在逻辑层跟新的计时器
        private List<Timer> mLogicUpdateTimers = null;
        //所有的计时器字典，用于快速查找
        private Dictionary<string, Timer> mLogicTimerMaps = null;

        public TimerSystem() { }

        public override void OnSystemCreate()
        {
            SetPrior(3000);
            // Both collections are allocated here rather than in the constructor, so no other
            // member works before OnSystemCreate.
            mLogicUpdateTimers = AllocHelper.CreateList<Timer>();
            mLogicTimerMaps = AllocHelper.CreateDictionary<string, Timer>();
        }

        public override void OnSystemLoad() { }

        // Tick函数
        public override void OnSystemUpdate()
        {
            // The time is read once, so every timer in this pass compares against the same value.
            float fTimeNow = API.GameTime.Time;

            // Count is re-read on each pass, so timers a callback adds during this loop are
            // visited in the same loop.
            for (int i = 0; i < mLogicUpdateTimers.Count; i++)
            {
                //确定不会出现空的timers
                var timer = mLogicUpdateTimers[i];
                if (timer == null)
                {
                    continue;
                }

                var eRunState = timer.GetRunState();
                // A timer marked for deletion is removed from both collections, and i is stepped
                // back; after removing index 2, the element that moved into slot 2 is checked next
                // instead of being skipped.
                if (eRunState == Timer.TimerState.TS_DELETE)
                {
                    var strTimerName = timer.GetTimerName();

                    mLogicTimerMaps.Remove(strTimerName);
                    mLogicUpdateTimers.RemoveAt(i);
                    i--;
                }
                else
                {
                    timer.TriggleEvent(fTimeNow);
                }
            }
        }

        public override void OnSystemUnload()
        {
            mLogicUpdateTimers.Clear();
            mLogicTimerMaps.Clear();
        }

        public override void OnSystemDestroy()
        {
            if (mLogicUpdateTimers != null)
                mLogicUpdateTimers.Clear();

            if (mLogicTimerMaps != null)
                mLogicTimerMaps.Clear();
        }

        /// <summary>
        /// Returns false when the name is empty or no timer has that name; the lookup includes
        /// timers marked for deletion.
        /// </summary>
        public bool UpdateDurationForCount(string strName, float fDuration)
        {
            if (string.IsNullOrEmpty(strName))
                return false;

            Timer timer = null;
            mLogicTimerMaps.TryGetValue(strName, out timer);
            if (timer != null)
            {
                timer.UpdateDurationForCount(fDuration);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Restarts the timer's start time as well as setting its count; returns false for an
        /// unknown or empty name.
        /// </summary>
        public bool ResetDuration(string strName, float fDuration)
        {
            if (string.IsNullOrEmpty(strName))
                return false;

            Timer timer = null;
            mLogicTimerMaps.TryGetValue(strName, out timer);
            if (timer != null)
            {
                timer.ResetDuration(fDuration);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A name that is running returns false. A name marked TS_DELETE but not yet removed is set
        /// up again in place and keeps its slot in the list and map. A new name is added to both
        /// collections.
        /// </summary>
        public bool CreateLogicTimer(string strTimerName, byte eMode, float fDuration, OnTimerEvent onEvent, VarStore varStore)
        {
            if (string.IsNullOrEmpty(strTimerName))
                return false;

            Timer timer = null;
            mLogicTimerMaps.TryGetValue(strTimerName, out timer);
            if (timer != null)
            {
                if (timer.GetRunState() == Timer.TimerState.TS_DELETE)
                {
                    timer.SetTimer(strTimerName, eMode, fDuration, onEvent, varStore);
                    return true;
                }
             
                return false;
            }

            timer = Timer.CreateVar(strTimerName, eMode, fDuration, onEvent, varStore);
            mLogicTimerMaps.Add(strTimerName, timer);
            mLogicUpdateTimers.Add(timer);

            return true;
        }

        /// <summary>
        /// Same rules as the other CreateLogicTimer overloads, with iCount giving how many times a
        /// ONCE timer fires.
        /// </summary>
        public bool CreateLogicTimer(string strTimerName, byte eMode, float fDuration, int iCount, OnTimerEvent onEvent, VarStore varStore)
        {
            if (string.IsNullOrEmpty(strTimerName))
                return false;

            Timer timer = null;
            mLogicTimerMaps.TryGetValue(strTimerName, out timer);
            if (timer != null)
            {
                if (timer.GetRunState() == Timer.TimerState.TS_DELETE)
                {
                    timer.SetTimer(strTimerName, eMode, fDuration, iCount, onEvent, varStore);
                    return true;
                }

                return false;
            }

            timer = Timer.CreateVar(strTimerName, eMode, fDuration, iCount, onEvent, varStore);
            mLogicTimerMaps.Add(strTimerName, timer);
            mLogicUpdateTimers.Add(timer);

            return true;
        }

        public bool CreateLogicTimer(string strTimerName, byte eMode, float fDuration, OnTimerCountEvent onEvent, VarStore varStore, bool runImmediately = false)
        {
            if (string.IsNullOrEmpty(strTimerName))
                return false;

            // The callback fires with the truncated duration before the name is checked, so it
            // runs even if creation then returns false. With a duration of 3, the callback
            // receives 3 here and then 2, 1 and 0 from the timer.
            if (runImmediately && onEvent!=null)
            {
                onEvent((int)fDuration, varStore);
            }

            Timer timer = null;
            mLogicTimerMaps.TryGetValue(strTimerName, out timer);
            if (timer != null)
            {
                if (timer.GetRunState() == Timer.TimerState.TS_DELETE)
                {
                    timer.SetTimer(strTimerName, eMode, fDuration, onEvent, varStore);
                    return true;
                }

                return false;
            }

            timer = Timer.CreateVar(strTimerName, eMode, fDuration, onEvent, varStore);
            mLogicTimerMaps.Add(strTimerName, timer);
            mLogicUpdateTimers.Add(timer);

            return true;
        }

        /// <summary>
        /// Marks the timer TS_DELETE; OnSystemUpdate removes it later. Empty or unknown names are
        /// ignored.
        /// </summary>
        public void DestroyLogicTimer(string strTimerName)
        {
            if (string.IsNullOrEmpty(strTimerName))
                return;

            Timer timer = null;
            if (mLogicTimerMaps.TryGetValue(strTimerName, out timer))
            {
                timer.DestroyTimer();
            }
        }

        public void DestroyLogicTimerByPrefix(string strPrefixName)
        {
            if (string.IsNullOrEmpty(strPrefixName))
                return;

            // Timers are only marked, and the dictionary is not changed, so enumerating it here
            // does not throw.
            foreach (var item in mLogicTimerMaps)
            {
                if (item.Key.StartsWith(strPrefixName))
                {
                    item.Value.DestroyTimer();
                }
            }
        }

        // 销毁所有的Timer
        public void ClearTimers()
        {
            // Unlike DestroyLogicTimer, this empties both collections right away instead of
            // waiting for the next update.
            for (int i = 0; i < mLogicUpdateTimers.Count; i++)
            {
                var timer = mLogicUpdateTimers[i];
                if (timer == null)
                {
                    continue;
                }
                timer.DestroyTimer();
            }
            mLogicTimerMaps.Clear();
            mLogicUpdateTimers.Clear();
        }

        //是否存在名称为strTimerName的timer
        public bool IsHaveTimer(string strTimerName)
        {
            if (string.IsNullOrEmpty(strTimerName))
                return false;

            Timer timer;
            if (mLogicTimerMaps.TryGetValue(strTimerName, out timer))
            {
                // A timer marked for deletion but not yet removed counts as absent.
                if (timer.GetRunState() != Timer.TimerState.TS_DELETE)
                    return true;
            }

            return false;
        }

        public bool IsHaveTimerPrefix(string strPrefix)
        {
            if (string.IsNullOrEmpty(strPrefix))
                return false;

            foreach (var item in mLogicTimerMaps)
            {
                // A name matches when it starts with the prefix; timers marked for deletion are
                // skipped.
                if (item.Key.StartsWith(strPrefix) && item.Value.GetRunState() != Timer.TimerState.TS_DELETE)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
