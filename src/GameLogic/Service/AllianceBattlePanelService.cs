/*
 * Keeps the alliance battle panel supplied with two sets of battles. Attack-camp entries are keyed
 * by their defense start position and target-camp entries by their attack start position. Showing
 * the panel sends an opening query and starts a repeating re-query timer, while Stop sends a
 * closing query, cancels every timer and clears the data. Incoming war-info map messages add or
 * clear entries. Each redraw reads a property that copies the dictionary, drops arrived entries
 * and sorts by arrival. Redraws after additions are throttled per camp.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    public class AllianceBattlePanelService : BaseService
    {
        /// <summary>
        /// Sub-message ID written first in every query built by Query.
        /// </summary>
        const int CS_SUB_MSG_GUILD_WAR_SWITCH = 16;
        /// <summary>
        /// The attack dictionary is keyed by defenseStartPos and the defense one by attackStartPos,
        /// so a repeated add for the same position replaces the earlier entry.
        /// </summary>
        Dictionary<Vector2Int, AliBattleData> mAttackBattleDatas = new Dictionary<Vector2Int, AliBattleData>();
        Dictionary<Vector2Int, AliBattleData> mDefenseBattleDatas = new Dictionary<Vector2Int, AliBattleData>();
        /// <summary>
        /// Lists last built by the AttackBattleDatas and DefenseBattleDatas properties; each read
        /// replaces them with new lists.
        /// </summary>
        private List<AliBattleData> mlistAttack;
        private List<AliBattleData> mlistDefense;
        /// <summary>
        /// Filters and orders a list in place. It walks backwards so RemoveAt does not shift
        /// entries not yet visited, converts each arriveTime to local time, removes entries whose
        /// arrival is not later than the local game time, and then sorts by arriveTime.
        /// </summary>
        void UpdateBattleList(List<AliBattleData> aliBattleData)
        {
            if (aliBattleData == null)
            {
                return;
            }
            for (int i = aliBattleData.Count - 1; i >= 0; i--)
            {
                AliBattleData now = aliBattleData[i];
                DateTime startTime = new DateTime(1970, 1, 1).AddSeconds(now.startTime);
                startTime = startTime.AddHours(System.TimeZone.CurrentTimeZone.GetUtcOffset(startTime).TotalHours);
                // Seconds since the Unix epoch are shifted by the local UTC offset at that
                // instant. With an offset of +2 hours, an arriveTime of 3600 becomes 03:00 on the
                // epoch day.
                DateTime endTime = new DateTime(1970, 1, 1).AddSeconds(now.arriveTime);
                endTime = endTime.AddHours(System.TimeZone.CurrentTimeZone.GetUtcOffset(endTime).TotalHours);
                DateTime stampTime = API.GameTime.GetLocalDataTime;
                TimeSpan timeSpan = endTime - stampTime;
                // An entry is removed when no component of the remaining span is positive. For
                // example, 0 days, 0 hours, 0 minutes and -5 seconds removes it, while 0 minutes
                // and 30 seconds keeps it.
                if (timeSpan.Seconds <= 0 && timeSpan.Minutes <= 0 && timeSpan.Hours <= 0 && timeSpan.Days <= 0)
                {
                    aliBattleData.RemoveAt(i);
                }
            }
            aliBattleData.Sort(SortBattleData);
        }
        /// <summary>
        /// Sub-message types of incoming map messages that OnSceneHandler dispatches on.
        /// </summary>
        const int SC_SUB_MSG_GUILD_WAR_SWITCH = 17;
        const int SC_SUB_MSG_GUILD_WAR_INFO = 18;

        private AllianceBattlePanel mPanel = null;

        /// <summary>
        /// Name of the repeating query timer started in OnAfterShowHandler and cancelled in Stop.
        /// </summary>
        string TimerName = "HeartBeat";

        /// <summary>
        /// Names of the one-shot timers that defer a redraw of each camp; the fixed name lets a
        /// pending timer be found and replaced.
        /// </summary>
        const string TragetTimerHandler = "TragetTimerHandler";
        const string AttackTimerHandler = "AttackTimerHandler";

        /// <summary>
        /// Minimum interval between redraws of one camp after additions, measured against
        /// Time.time.
        /// </summary>
        const float refreshGap = 10;

        /// <summary>
        /// Time.time of the last redraw of each camp. Both start at 0, so the first additions after
        /// a load are drawn at once when Time.time is already past the gap.
        /// </summary>
        float lastRefreshTargetTime;
        float lastRefreshAttackTime;

        public AllianceBattlePanelService() : base() { }

        /// <summary>
        /// Ascending by arriveTime, so the soonest arrival is listed first.
        /// </summary>
        int SortBattleData(AliBattleData left, AliBattleData right)
        {
            return left.arriveTime.CompareTo(right.arriveTime);
        }

        /// <summary>
        /// Rebuilt on every read from the dictionary values, so each caller gets a fresh filtered
        /// and sorted snapshot. Entries that have already arrived are removed only from the list
        /// and stay in the dictionary.
        /// </summary>
        public List<AliBattleData> AttackBattleDatas
        {
            get
            {
                if (mlistAttack != null)
                {
                    mlistAttack.Clear();
                }
                mlistAttack = new List<AliBattleData>(mAttackBattleDatas.Values);
                UpdateBattleList(mlistAttack);
                return mlistAttack;
            }
        }
        public List<AliBattleData> DefenseBattleDatas
        {
            get
            {
                if (mlistDefense != null)
                {
                    mlistDefense.Clear();
                }
                mlistDefense = new List<AliBattleData>(mDefenseBattleDatas.Values);
                UpdateBattleList(mlistDefense);
                return mlistDefense;
            }
        }

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanel<AllianceBattlePanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                // Server replies come as map custom messages, so OnSceneHandler is registered for
                // them for as long as the panel is up.
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnSceneHandler);
                // The first query is sent when the panel's show event fires, not here.
                mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnAfterShowHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Timers are cancelled before mPanel is cleared, since ShowAttackTimer and
                // ShowTargetTimer redraw through the panel and OnTimer keeps querying.
                Helper.Timer.DestroyTimer(TimerName);
                Helper.Timer.DestroyTimer(AttackTimerHandler);
                Helper.Timer.DestroyTimer(TragetTimerHandler);
                // Sends the closing query with both flags off.
                Query(false, false);
                mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnAfterShowHandler);
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnSceneHandler);
                Helper.GUI.HidePanel<AllianceBattlePanel>();
                mPanel = null;
                if (mAttackBattleDatas != null)
                {
                    mAttackBattleDatas.Clear();
                }
                if (mDefenseBattleDatas != null)
                {
                    mDefenseBattleDatas.Clear();
                }
                if (mlistAttack != null)
                {
                    mlistAttack.Clear();
                }
                if (mlistDefense != null)
                {
                    mlistDefense.Clear();
                }
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<AllianceBattlePanel>();
                if (mAttackBattleDatas != null)
                {
                    mAttackBattleDatas = null;
                }
                if (mDefenseBattleDatas != null)
                {
                    mDefenseBattleDatas = null;
                }
                if (mlistDefense != null)
                {
                    mlistAttack = null;
                }
                if (mlistAttack != null)
                {
                    mlistAttack = null;
                }
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<AllianceBattlePanelService>();
        }

        private void OnAfterShowHandler(BubbleEventBase bEvent)
        {
            // Sends the opening query with the first flag set; later queries from the timer send
            // first as 0.
            Query(true, true);
            // The check keeps repeated show events from creating a second repeating timer under
            // the same name.
            if (!Helper.Timer.IsHaveTimer(TimerName))
            {
                Helper.Timer.CreateRepeatTimer(TimerName, 200.0f, OnTimer);
            }
        }

        /// <summary>
        /// Message layout: the switch sub-message ID, then 1 or 0 for open, then 1 or 0 for first.
        /// </summary>
        private void Query(bool open, bool first)
        {
            VarStore data = VarStore.CreateVarStore();
            data.AddInt(CS_SUB_MSG_GUILD_WAR_SWITCH);
            data.AddInt(open ? 1 : 0);
            data.AddInt(first ? 1 : 0);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, data);
        }

        private void OnSceneHandler(VarStore args)
        {
            // Reading starts at position 2 with the sub-message type. The type-specific readers
            // continue from the same index by ref, and other types are ignored.
            int index = 2;
            int eventType = args.GetInt(index++);
            switch (eventType)
            {
                case SC_SUB_MSG_GUILD_WAR_SWITCH:
                    OnRecivedWarSwitch(ref index, args);
                    break;
                case SC_SUB_MSG_GUILD_WAR_INFO:
                    OnRecivedWarInfo(ref index, args);
                    break;
            }
        }

        private void OnRecivedWarSwitch(ref int p, VarStore args)
        {

        }

        private void OnRecivedWarInfo(ref int p, VarStore args)
        {
            // The layout continues with an operation code, then the camp and an x, y position. An
            // ADD message adds a count, followed by that many entries.
            switch ((GUILD_WAR_OPER)args.GetInt(p++))
            {
                case GUILD_WAR_OPER.GUILD_WAR_OPER_CLEAR:
                    {
                        GUID_WAR_CAMP camp = (GUID_WAR_CAMP)args.GetInt(p++);
                        int x = args.GetInt(p++);
                        int y = args.GetInt(p++);
                        switch (camp)
                        {
                            case GUID_WAR_CAMP.GUID_WAR_CAMP_ATTACK:
                                // A clear removes at most one attack entry, the first whose
                                // defense start position equals (x, y). The break is required
                                // because the dictionary cannot be enumerated further after
                                // Remove.
                                foreach (var item in mAttackBattleDatas)
                                {
                                    if (item.Value.defenseStartPos.x == x && item.Value.defenseStartPos.y == y)
                                    {
                                        mAttackBattleDatas.Remove(item.Key);
                                        break;
                                    }
                                }
                                // After a clear the panel is redrawn at once, bypassing the
                                // throttle used for additions.
                                mPanel.ShowBattleCells(AttackBattleDatas, camp);
                                break;
                            case GUID_WAR_CAMP.GUID_WAR_CAMP_TARGET:
                                foreach (var item in mDefenseBattleDatas)
                                {
                                    if (item.Value.attackStartPos.x == x && item.Value.attackStartPos.y == y)
                                    {
                                        mDefenseBattleDatas.Remove(item.Key);
                                        break;
                                    }
                                }
                                mPanel.ShowBattleCells(DefenseBattleDatas, camp);
                                break;
                        }
                    }
                    break;
                case GUILD_WAR_OPER.GUILD_WAR_OPER_ADD:
                    {
                        GUID_WAR_CAMP camp = (GUID_WAR_CAMP)args.GetInt(p++);
                        int x = args.GetInt(p++);
                        int y = args.GetInt(p++);
                        // With a size of 0, nothing is read or redrawn.
                        int size = args.GetInt(p++);
                        if (size > 0)
                        {
                            switch (camp)
                            {
                                case GUID_WAR_CAMP.GUID_WAR_CAMP_ATTACK:
                                    {
                                        for (int i = 0; i < size; i++)
                                        {
                                            // The constructor reads one entry's fields and
                                            // advances p past them, so the next iteration starts
                                            // at the following entry.
                                            AliBattleData aliBattleData = new AliBattleData(ref p, args, camp);
                                            if (mAttackBattleDatas.ContainsKey(aliBattleData.defenseStartPos))
                                            {
                                                mAttackBattleDatas[aliBattleData.defenseStartPos] = aliBattleData;
                                            }
                                            else
                                            {
                                                mAttackBattleDatas.Add(aliBattleData.defenseStartPos, aliBattleData);
                                            }
                                        }
                                        // Redraws now if refreshGap has passed since the last
                                        // attack redraw or fewer than 4 entries remain after
                                        // filtering; otherwise a redraw is scheduled. Example:
                                        // last redraw at 100 and an add at 104 with 6 entries
                                        // gives a timer of 10 - 4 = 6, which fires at 110.
                                        if (Time.time - lastRefreshAttackTime >= refreshGap || AttackBattleDatas.Count < 4)
                                        {
                                            lastRefreshAttackTime = Time.time;
                                            mPanel.ShowBattleCells(AttackBattleDatas, camp);
                                        }
                                        else
                                        {
                                            // Any pending deferred redraw is replaced, so a burst
                                            // of additions produces one redraw at the end of the
                                            // gap.
                                            if (Helper.Timer.IsHaveTimer(AttackTimerHandler))
                                            {
                                                Helper.Timer.DestroyTimer(AttackTimerHandler);
                                            }
                                            Helper.Timer.CreateNormalTimer(AttackTimerHandler, refreshGap - (Time.time - lastRefreshAttackTime), ShowAttackTimer);
                                        }

                                    }
                                    break;
                                case GUID_WAR_CAMP.GUID_WAR_CAMP_TARGET:
                                    {
                                        for (int i = 0; i < size; i++)
                                        {
                                            AliBattleData aliBattleData = new AliBattleData(ref p, args, camp);
                                            if (mDefenseBattleDatas.ContainsKey(aliBattleData.attackStartPos))
                                            {
                                                mDefenseBattleDatas[aliBattleData.attackStartPos] = aliBattleData;
                                            }
                                            else
                                            {
                                                mDefenseBattleDatas.Add(aliBattleData.attackStartPos, aliBattleData);
                                            }
                                        }
                                        // Same throttle for the target camp, using its own
                                        // timestamp and timer.
                                        if (Time.time - lastRefreshTargetTime >= refreshGap || DefenseBattleDatas.Count < 4)
                                        {
                                            lastRefreshTargetTime = Time.time;
                                            mPanel.ShowBattleCells(DefenseBattleDatas, camp);
                                        }
                                        else
                                        {
                                            if (Helper.Timer.IsHaveTimer(TragetTimerHandler))
                                            {
                                                Helper.Timer.DestroyTimer(TragetTimerHandler);
                                            }
                                            Helper.Timer.CreateNormalTimer(TragetTimerHandler, refreshGap - (Time.time - lastRefreshTargetTime), ShowTargetTimer);
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Deferred redraw callback. It resets the camp's timestamp so the throttle measures from
        /// this redraw.
        /// </summary>
        private void ShowAttackTimer(VarStore var)
        {
            lastRefreshAttackTime = Time.time;
            mPanel.ShowBattleCells(AttackBattleDatas, GUID_WAR_CAMP.GUID_WAR_CAMP_ATTACK);
        }
        private void ShowTargetTimer(VarStore var)
        {
            lastRefreshTargetTime = Time.time;
            mPanel.ShowBattleCells(DefenseBattleDatas, GUID_WAR_CAMP.GUID_WAR_CAMP_TARGET);
        }

        /// <summary>
        /// Callback of the repeating timer; it repeats the open query without the first flag.
        /// </summary>
        private void OnTimer(VarStore store)
        {
            Query(true, false);
        }
    }
}
