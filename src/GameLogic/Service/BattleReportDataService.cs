/*
 * Caches battle reports on the client and answers UI queries about them. Personal reports come
 * through a record object whose add and update callbacks refresh an open overview panel, group
 * reports by flow id to count wins, and may pop up a demo panel or the main panel's last-report
 * view. Alliance, favorite, detail and sub-report data arrive as server custom messages, which
 * OnReportHandler dispatches into dictionaries keyed by report UID. Several send methods first set
 * mSelectReportUnit or mQueryUID, because the collect handlers and the detail handler apply their
 * reply to whatever those fields hold when it arrives. Getters return cached data when they have
 * it; otherwise they fire a request and return null, and the UI reacts to the events sent when the
 * data lands.
 */
using System;
using System.Collections.Generic;
using List = System.Collections.Generic.List<object>;
using Dictionary = System.Collections.Generic.Dictionary<object, object>;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Civilization.GameLogic.Service
{
    public class BattleReportDataService : BaseService
    {
        /// <summary>
        /// Source of personal reports; it is created and subscribed in Create, then unsubscribed,
        /// destroyed and set to null in Destroy, which is why the getters check it for null.
        /// </summary>
        public ReportPersonallyRec reportPersonallyRecord { get; private set; }

        /// <summary>
        /// Set true when a demo panel popup is scheduled, and cleared only when the timer actually
        /// opens the panel; if a report panel is open when the timer fires, it stays true.
        /// </summary>
        public bool NeedShowBattleDemoPanel { get; private set; }

        /// <summary>
        /// Unit that the next collect or uncollect reply and the sub-report arrival event apply to.
        /// SendReportCollect, SendRequstReportDetail(BattleReportUnit) and SendQuerySubReport all
        /// overwrite it, so the last of these calls wins.
        /// </summary>
        private BattleReportUnit mSelectReportUnit = null;

        /// <summary>
        /// Key under which the next SC_SUB_MSG_SEND_REPORT_DETAIL_INFO reply is handed to
        /// ReciveReportDetailInfo; the SendRequstReportDetail overloads set it.
        /// </summary>
        private string mQueryUID;

        /// <summary>
        /// Expand state of personal reports by UID; league and favorite units keep the same state
        /// on their own mItemArrowState instead. ClearExtendState empties it completely for the
        /// personal type.
        /// </summary>
        private Dictionary<string, BattleReportArrowState> mPersonArrowStateDic = new Dictionary<string, BattleReportArrowState>();

        /// <summary>
        /// Alliance reports: the dictionary dedupes by UID and serves lookups, and the list holds
        /// the same units sorted newest first for GetReports.
        /// </summary>
        private Dictionary<string, BattleReportUnit> mAlliance_ReportDic = new Dictionary<string, BattleReportUnit>();
        private List<BattleReportUnit> mAlliance_ReportList = new List<BattleReportUnit>();

        /// <summary>
        /// Favorites: a dictionary by UID for lookups and a list in display order; server-sent
        /// favorites are appended in arrival order, while ones collected locally are inserted at
        /// the front.
        /// </summary>
        private Dictionary<string, BattleReportUnit> mCollectDic = new Dictionary<string, BattleReportUnit>();
        private List<BattleReportUnit> mCollect_ReportList = new List<BattleReportUnit>();

        /// <summary>
        /// Detail objects by report UID, filled by ReciveReportDetailInfo; a present key makes the
        /// detail request methods skip the server call.
        /// </summary>
        private Dictionary<string, BattleReportDetail> mDetailDic = new Dictionary<string, BattleReportDetail>();

        /// <summary>
        /// Sub-report lists by parent UID; each list is replaced as a whole when a new overlay
        /// reply for that parent arrives.
        /// </summary>
        private Dictionary<string, List<BattleReportUnit>> mSubReportDicByFatherUID = new Dictionary<string, List<BattleReportUnit>>();
        /// <summary>
        /// Every sub report by its own UID; a later reply for the same UID overwrites the stored
        /// unit.
        /// </summary>
        private Dictionary<string, BattleReportUnit> mSubReportDic = new Dictionary<string, BattleReportUnit>();

        /// <summary>
        /// Personal reports grouped by flow id, one entry per UID, used to count wins among reports
        /// of the same flow.
        /// </summary>
        private Dictionary<int, List<BattleReportUnit>> mFlowReportDic = new Dictionary<int, List<BattleReportUnit>>();

        //子报告与父报告索引
        private Dictionary<string, string> mParentRelationDic = new Dictionary<string, string>();

        /// <summary>
        /// Timer name; because the name is reused, scheduling a new demo popup cancels the one
        /// still pending.
        /// </summary>
        private string mShowBattleDemoTimer = "ShowBattleDemoTimer";

        /// <summary>
        /// Registration happens only when base.Create succeeds; otherwise this method registers
        /// nothing and returns the result of calling base.Create again.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                reportPersonallyRecord = new ReportPersonallyRec();
                reportPersonallyRecord.RegistCallback(OnPersonalReportRecordChange);

                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_REPORT, OnReportHandler);

                return true;
            }

            return base.Create();
        }

        /// <summary>
        /// Callback from the personal record. Only UPDATE and ADD are handled; other modes do
        /// nothing.
        /// </summary>
        private void OnPersonalReportRecordChange(RecordMode mode, Record<BaseReportData> record, BaseReportData item, int row)
        {
            switch (mode)
            {
                // An updated report is pushed into the overview panel only while that panel is
                // running, as a FightTurnSceneData opened from the report table followed by the
                // report's unit.
                case RecordMode.UPDATE:
                    //强制刷新最新试玩报告
                    if (item != null && API.UIService.StateRunning<BattleOverViewPanelService>())
                    {
                        var data = new FightTurnSceneData(FightTurnSceneData.OpenType.None, ReportFrom.Report_Table);
                        var var = VarStore.CreateVarStore();
                        var.AddObject(data);
                        var.AddObject(item.ReportUnitData);
                        API.UIService.Get<BattleOverViewPanelService>().RefreshPanel(var);
                    }
                    break;

                // ADD repeats the overview refresh, then files the report under its flow and
                // decides whether to pop it up.
                case RecordMode.ADD:
                    //强制刷新最新试玩报告
                    if (item != null && API.UIService.StateRunning<BattleOverViewPanelService>())
                    {
                        var data = new FightTurnSceneData(FightTurnSceneData.OpenType.None, ReportFrom.Report_Table);
                        var var = VarStore.CreateVarStore();
                        var.AddObject(data);
                        var.AddObject(item.ReportUnitData);
                        API.UIService.Get<BattleOverViewPanelService>().RefreshPanel(var);
                    }

                    //统计相同关卡的战斗报告
                    if (item != null)
                    {
                        // The flow list is created on first use, and the unit is appended only if
                        // no report with the same UID is already in it, so repeated ADDs for one
                        // report don't inflate the win count.
                        BattleReportUnit unit = item.ReportUnitData;
                        if (!mFlowReportDic.ContainsKey((int)item.flowId))
                        {
                            mFlowReportDic.Add((int)item.flowId, new List<BattleReportUnit>());
                        }
                        List<BattleReportUnit> report_list = mFlowReportDic[(int)item.flowId];
                        bool exist = false;
                        for (int i = 0; i < report_list.Count; ++i)
                        {
                            if (report_list[i].mstrBrrColUid == unit.mstrBrrColUid)
                            {
                                exist = true;
                                break;
                            }
                        }
                        if (!exist)
                        {
                            report_list.Add(unit);
                        }

                        // The win count is the number of reports in the flow whose result is 1,
                        // recomputed over the whole list; for results 1, 0, 1 it is 2. It is
                        // written onto the incoming unit even when that unit was a duplicate and
                        // was not stored.
                        int count = 0;
                        for (int i = 0; i < report_list.Count; ++i)
                        {
                            //战斗结果
                            if (report_list[i].mBrrColResult == 1)
                            {
                                count++;
                            }
                        }
                        unit.mWinCount = count;

                        //新战报才弹出报告
                        if (API.GameTime.GetServerTimestamp - unit.mBrrColDate > 3)
                        {
                            return;
                        }
                        // In the main city scene, a BT_YANWU report of a formation-new or
                        // formation-rank challenge schedules the demo panel, but only while
                        // neither the report panel nor the overview panel is open.
                        if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
                        {
                            if (!API.UIService.StateRunning<BattleReportPanelService>() && !API.UIService.StateRunning<BattleOverViewPanelService>()
                                && unit.mBattleType == BattleType.BT_YANWU)
                            {
                                if (unit.challengeType == ChallengeType.CHALLENGE_FORMATION_NEW || unit.challengeType == ChallengeType.CHALLENGE_FORMATION_RANK)
                                {
                                    NeedShowBattleDemoPanel = true;
                                    // Destroying the pending timer first means a burst of new
                                    // reports opens the demo panel once, for the last of them, one
                                    // 0.3 delay after it arrived.
                                    if (Helper.Timer.IsHaveTimer(mShowBattleDemoTimer))
                                    {
                                        Helper.Timer.DestroyTimer(mShowBattleDemoTimer);
                                    }
                                    var var = VarStore.CreateVarStore();
                                    var.AddInt(unit.mFlowId);
                                    var.AddInt((int)unit.challengeType);
                                    // The store carries the flow id and then the challenge type,
                                    // in that order, for BattleDemoPanelService.
                                    Helper.Timer.CreateNormalTimer(mShowBattleDemoTimer, 0.3f, ShowBattleDemoTimer, var);
                                }
                            }
                        }
                        else if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                        {
                            // In the main scene the report goes to the main panel's last-report
                            // display instead, if that service exists.
                            MainPanelService mainPanelService = API.UIService.Get<MainPanelService>();
                            if (mainPanelService != null)
                            {
                                mainPanelService.ShowLastReport(unit);
                            }
                        }
                    }
                    break;
            }

        }
        
        /// <summary>
        /// Runs when the delay ends. The panel check is repeated because a report or overview panel
        /// may have opened in the meantime; if one did, nothing opens and NeedShowBattleDemoPanel
        /// stays true. The panel receives a clone of the timer's store.
        /// </summary>
        private void ShowBattleDemoTimer(VarStore var)
        {
            if (!API.UIService.StateRunning<BattleReportPanelService>() && !API.UIService.StateRunning<BattleOverViewPanelService>())
            {
                API.UIService.Open<BattleDemoPanelService>(var.Clone());
                NeedShowBattleDemoPanel = false;
            }
        }

        /// <summary>
        /// Start asks the record for personal reports and subscribes to the scene-load event that
        /// Stop removes; if base.Start fails, base.Start is called again and its result returned.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                //开始请求玩家战报
                reportPersonallyRecord.QueryData();

                API.Event.Add(EventDefine.MainCitySceneServiceLoadCompleteEvent, MainCitySceneServiceLoadComplete);

                return true;
            }

            return base.Start(varStore);
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Event.Remove(EventDefine.MainCitySceneServiceLoadCompleteEvent, MainCitySceneServiceLoadComplete);

                return true;
            }

            return base.Stop();
        }

        /// <summary>
        /// Restarts through Stop and then Start, which queries personal reports again; the cached
        /// alliance, favorite, detail and sub-report data are kept.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
                Stop();
                Start();
                return true;
            }

            return base.Reset();
        }

        /// <summary>
        /// Unregisters the server callback, releases the record and sets every collection to null
        /// through DestroyArr. After that, the null checks in lookups such as
        /// GetBattleReportUnitByUID make them return null.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_REPORT, OnReportHandler);

                if (reportPersonallyRecord != null)
                {
                    reportPersonallyRecord.UnRegistCallback(OnPersonalReportRecordChange);
                    reportPersonallyRecord.Destory();
                    reportPersonallyRecord = null;
                }

                DestroyArr(ref mPersonArrowStateDic);

                DestroyArr(ref mAlliance_ReportDic);
                DestroyArr(ref mAlliance_ReportList);
                DestroyArr(ref mCollectDic);
                DestroyArr(ref mCollect_ReportList);
                DestroyArr(ref mDetailDic);

                DestroyArr(ref mSubReportDicByFatherUID);
                DestroyArr(ref mSubReportDic);
                DestroyArr(ref mFlowReportDic);

                DestroyArr(ref mParentRelationDic);

                return true;
            }

            return base.Destroy();
        }

        /// <summary>
        /// The ref parameter lets each overload set the caller's field to null. The nested lists
        /// are cleared first, so anyone holding one of those list instances, such as a list
        /// returned by GetReportUnitDataByFlowID, sees it emptied.
        /// </summary>
        private void DestroyArr(ref Dictionary<int, List<BattleReportUnit>> arr)
        {
            if (arr != null)
            {
                foreach (var ele in arr)
                {
                    if (ele.Value != null)
                    {
                        ele.Value.Clear();
                    }
                }
                arr.Clear();
                arr = null;
            }
        }

        /// <summary>
        /// Flat collections need no inner clearing: each is cleared, then the field is set to null.
        /// </summary>
        private void DestroyArr(ref Dictionary<string, BattleReportDetail> arr)
        {
            if (arr != null)
            {
                arr.Clear();
                arr = null;
            }
        }

        private void DestroyArr(ref Dictionary<string, BattleReportUnit> arr)
        {
            if (arr != null)
            {
                arr.Clear();
                arr = null;
            }
        }

        private void DestroyArr(ref Dictionary<string, List<BattleReportUnit>> arr)
        {
            if (arr != null)
            {
                foreach (var ele in arr)
                {
                    if (ele.Value != null)
                    {
                        ele.Value.Clear();
                    }
                }
                arr.Clear();
                arr = null;
            }
        }

        private void DestroyArr(ref Dictionary<string, string> arr)
        {
            if (arr != null)
            {
                arr.Clear();
                arr = null;
            }
        }

        private void DestroyArr(ref List<BattleReportUnit> arr)
        {
            if (arr != null)
            {
                arr.Clear();
                arr = null;
            }
        }

        private void DestroyArr(ref Dictionary<string, BattleReportArrowState> arr)
        {
            if (arr != null)
            {
                arr.Clear();
                arr = null;
            }
        }
        //信息
        private void OnReportHandler(VarStore args)
        {
            // Index 2 holds the sub-message type; each case reads its payload from index 3 on.
            int where = 2;
            int subMsgType = args.GetInt(where++);
            switch ((SCSubMsgReport)subMsgType)
            {
                //战报-概述
                case SCSubMsgReport.SC_SUB_MSG_SEND_INTRO_REPORTS:
                    {
                        DecodeReportListVar(args);
                    }
                    break;

                //战报-详细
                case SCSubMsgReport.SC_SUB_MSG_SEND_REPORT_DETAIL_INFO:
                    {
                        // The detail reply is stored under mQueryUID, the UID from the most recent
                        // detail request.
                        ReciveReportDetailInfo(mQueryUID, args);
                    }
                    break;

                //战报设置-全部已读
                case SCSubMsgReport.SC_SUB_MSG_SEND_REPORT_ALL_READ:
                    {
                        // Local read flags change only here, when the server confirms;
                        // SendReportRead itself changes nothing.
                        ResetAllUnread();
                    }
                    break;

                //战报设置-收藏
                case SCSubMsgReport.SC_SUB_MSG_SEND_REPORT_COLLECT:
                    {
                        // The collect replies name no report; they are applied to
                        // mSelectReportUnit, which SendReportCollect set before sending.
                        SetReportCollectState(ref mSelectReportUnit, true);
                    }
                    break;

                //战报设置-取消收藏
                case SCSubMsgReport.SC_SUB_MSG_SEND_REPORT_NO_COLLECT:
                    {
                        SetReportCollectState(ref mSelectReportUnit, false);
                    }
                    break;

                //试玩战报详细信息
                case SCSubMsgReport.SC_SUB_MSG_SEND_REPORT_DETAIL_CHAT:
                    {
                        // A single report arrives together with its detail. The twelve summary
                        // fields are read from index 3 in the same order as in
                        // DecodeReportListVar, which leaves the index at 15.
                        BattleReportUnit unit = new BattleReportUnit();
                        unit.mBrrColDate = args.GetInt64(where++);
                        unit.mstrBrrColUid = args.GetString(where++);
                        unit.mBrrColSubType = args.GetInt(where++);
                        unit.mBrrColPosX = args.GetInt(where++);
                        unit.mBrrColPosY = args.GetInt(where++);
                        unit.mBrrColResult = args.GetInt(where++);
                        unit.mBrrColIsRead = args.GetInt(where++);
                        unit.mBrrColIsCollect = args.GetInt(where++);
                        unit.mOccupyState = (AttackResult)args.GetInt(where++);

                        // One is subtracted from the server's count, so 3 becomes 2 and 1 becomes
                        // 0; the listing code looks for sub reports only when the result is above
                        // 0.
                        unit.mSubItemNums = args.GetInt(where++) - 1;
                        unit.mFlowId = args.GetInt(where++);
                        string jObj = args.GetWideStr(where++);
                        unit.SetItemInfo(jObj, false);

                        var arg = VarStore.CreateVarStore();

                        // Three zero ints come before the detail payload so that it starts at
                        // index 3 in the new store, the same offset it has in a
                        // SC_SUB_MSG_SEND_REPORT_DETAIL_INFO message passed on unchanged.
                        arg.AddInt(0);
                        arg.AddInt(0);
                        arg.AddInt(0);
                        where = 15;

                        // Round data, addition, name and player id sit at indices 15 to 18;
                        // setting the index back to 15 matches where the twelve reads ended.
                        string roundJson = args.GetWideStr(where++);
                        string addition = args.GetString(where++);
                        string name = args.GetString(where++);
                        string playerID = args.GetString(where++);

                        arg.AddWideStr(roundJson);
                        arg.AddString(addition);
                        arg.AddString(name);
                        arg.AddString(playerID);
                        // The rebuilt store ends with the UID, the unit object and the unit's
                        // playerID, and it is stored under the unit's own UID rather than
                        // mQueryUID.
                        arg.AddString(unit.mstrBrrColUid);
                        arg.AddObject(unit);
                        arg.AddString(unit.playerID);
                        ReciveReportDetailInfo(unit.mstrBrrColUid, arg);
                    }
                    break;

                //服务器接收到子报告
                case SCSubMsgReport.SC_SUB_MSG_SEND_REPORT_OVERLAY:
                    {
                        // Sub reports for one parent: a count and the parent UID, then that many
                        // units laid out like the summary entries.
                        List<BattleReportUnit> subReportUnits = new List<BattleReportUnit>();

                        int count = args.GetInt(where++);
                        string parentUID = args.GetString(where++);
                        for (int i = 0; i < count; ++i)
                        {
                            BattleReportUnit unit = new BattleReportUnit();

                            unit.mBrrColDate = args.GetInt64(where++);
                            unit.mstrBrrColUid = args.GetString(where++);
                            unit.mBrrColSubType = args.GetInt(where++);
                            unit.mBrrColPosX = args.GetInt(where++);
                            unit.mBrrColPosY = args.GetInt(where++);
                            unit.mBrrColResult = args.GetInt(where++);
                            unit.mBrrColIsRead = args.GetInt(where++);
                            unit.mBrrColIsCollect = args.GetInt(where++);
                            unit.mOccupyState = (AttackResult)args.GetInt(where++);

                            unit.mSubItemNums = args.GetInt(where++) - 1;
                            unit.mFlowId = args.GetInt(where++);
                            string jObj = args.GetWideStr(where++);
                            unit.SetItemInfo(jObj, false);

                            unit.mIsFatherItem = false;
                            unit.mstrFatherBrrColUid = parentUID;
                            // subItemIndex counts down from count - 1, so 3 units get 2, 1 and 0.
                            // SortReportDataBySubIndex orders them by descending subItemIndex,
                            // which keeps them in arrival order.
                            unit.subItemIndex = (count - 1 - i);
                            subReportUnits.Add(unit);

                            //缓存子战报与父战报索引
                            if (mParentRelationDic != null && !mParentRelationDic.ContainsKey(unit.mstrBrrColUid))
                            {
                                // The first parent recorded for a sub UID is kept; later replies
                                // do not change it.
                                mParentRelationDic.Add(unit.mstrBrrColUid, parentUID);
                            }

                            // 子战报索引
                            if (mSubReportDic.ContainsKey(unit.mstrBrrColUid))
                            {
                                mSubReportDic[unit.mstrBrrColUid] = unit;
                            }
                            else
                            {
                                mSubReportDic.Add(unit.mstrBrrColUid, unit);
                            }
                        }

                        // 针对父类缓存
                        subReportUnits.Sort(SortReportDataBySubIndex);

                        // Because the whole list is replaced, sub reports missing from a newer
                        // reply drop out of this parent's list, although they stay in
                        // mSubReportDic and mParentRelationDic.
                        if (mSubReportDicByFatherUID.ContainsKey(parentUID))
                        {
                            mSubReportDicByFatherUID[parentUID] = subReportUnits;
                        }
                        else
                        {
                            mSubReportDicByFatherUID.Add(parentUID, subReportUnits);
                        }

                        // The arrival event, carrying the parent UID, fires only if the parent is
                        // still mSelectReportUnit. SendQuerySubReport sets that field, so a
                        // collect or detail request on another unit made in between suppresses the
                        // event.
                        if (mSelectReportUnit != null && mSelectReportUnit.mstrBrrColUid == parentUID)
                        {
                            VarStore arg = VarStore.CreateVarStore();
                            arg.AddString(parentUID);
                            API.Event.Send(EventDefine.Reserved_Message_Define_7, arg);
                        }

                    }
                    break;
            }
        }

        /// <summary>
        /// Reads a batch of summary entries. Personal entries are parsed only to move the index
        /// forward and are then dropped, because personal reports are served from
        /// reportPersonallyRecord. Alliance and favorite entries are added unless their UID is
        /// already cached, and entries of any other type are parsed and dropped.
        /// </summary>
        public void DecodeReportListVar(VarStore args)
        {
            int where = 3;
            ReportType sourceType = (ReportType)args.GetInt(where++);
            AttackType attackType = (AttackType)args.GetInt(where++);
            int amount = args.GetInt(where++);
            bool needNotifyUI = false;
            for (int i = 0; i < amount; ++i)
            {
                BattleReportUnit newReportUnit = new BattleReportUnit();
                newReportUnit.mBrrSourceType = (int)sourceType;
                newReportUnit.mBrrColDate = args.GetInt64(where++);
                newReportUnit.mstrBrrColUid = args.GetString(where++);
                newReportUnit.mBrrColSubType = args.GetInt(where++);
                newReportUnit.mBrrColPosX = args.GetInt(where++);
                newReportUnit.mBrrColPosY = args.GetInt(where++);
                newReportUnit.mBrrColResult = args.GetInt(where++);
                newReportUnit.mBrrColIsRead = args.GetInt(where++);
                newReportUnit.mBrrColIsCollect = args.GetInt(where++);
                newReportUnit.mOccupyState = (AttackResult)args.GetInt(where++);

                // Same minus one as in the other messages: a server count of 1 means no sub items.
                newReportUnit.mSubItemNums = args.GetInt(where++) - 1;
                newReportUnit.mFlowId = args.GetInt(where++);

                string jObj = args.GetWideStr(where++);
                newReportUnit.SetItemInfo(jObj, false);

                // Only league entries carry an extra wide-string player name. It is read before
                // the personal continue, so the index stays aligned for the next entry.
                if (sourceType == ReportType.BATTLE_REPORT_TYPE_LEAGUE)
                {
                    newReportUnit.mPlayerName = args.GetWideStr(where++);
                }

                if (sourceType == ReportType.BATTLE_REPORT_TYPE_PERSONALLY)
                {
                    continue;
                }
                if (sourceType == ReportType.BATTLE_REPORT_TYPE_LEAGUE)
                {
                    if (!mAlliance_ReportDic.ContainsKey(newReportUnit.mstrBrrColUid))
                    {
                        mAlliance_ReportDic.Add(newReportUnit.mstrBrrColUid, newReportUnit);
                        mAlliance_ReportList.Add(newReportUnit);
                        // The list is re-sorted after every insert, so it stays newest first
                        // whatever order the server's batches arrive in.
                        mAlliance_ReportList.Sort(SortReportDataByTime);
                        needNotifyUI = true;
                    }
                }
                else if (sourceType == ReportType.BATTLE_REPORT_TYPE_FAVORITES)
                {
                    // Favorites are appended without sorting, which keeps the server's order.
                    if (!mCollectDic.ContainsKey(newReportUnit.mstrBrrColUid))
                    {
                        mCollectDic.Add(newReportUnit.mstrBrrColUid, newReportUnit);
                        mCollect_ReportList.Add(newReportUnit);
                        needNotifyUI = true;
                    }
                }
            }

            // The UI is notified once per message, and only if at least one new report was cached;
            // the event carries the source type, the attack type and an empty string.
            if (needNotifyUI)
            {
                VarStore arg = VarStore.CreateVarStore();
                arg.AddInt((int)sourceType);
                arg.AddInt((int)attackType);
                arg.AddString(string.Empty);
                API.Event.Send(EventDefine.Reserved_Message_Define_6, arg);
            }
        }

        /// <summary>
        /// Stores or replaces the detail for a report and broadcasts it. The UID is passed by ref
        /// to the BattleReportDetail constructor, and the key used afterwards is whatever the
        /// variable holds once the constructor returns.
        /// </summary>
        public void ReciveReportDetailInfo(string battleUid, VarStore args)
        {
            BattleReportDetail detailUnit = new BattleReportDetail(ref battleUid, args);

            if (detailUnit == null)
            {
                return;
            }

            if (!mDetailDic.ContainsKey(battleUid))
            {
                mDetailDic.Add(battleUid, detailUnit);
            }
            else
            {
                mDetailDic[battleUid] = detailUnit;
            }

            // The event carries only the detail object, not the key it was stored under.
            VarStore arg = VarStore.CreateVarStore();
            arg.AddObject(detailUnit);
            API.Event.Send(EventDefine.Reserved_Message_Define_8, arg);
        }

        //全部已读
        public bool ResetAllUnread()
        {
            // Marks every cached alliance and favorite report as read and returns whether any flag
            // changed; personal reports are left to their record. The all-read reply handler
            // ignores the return value.
            bool isChange = false;
            bool isAllianceChange = false;
            bool isCollectChange = false;

            isAllianceChange = SetReportReadState(mAlliance_ReportDic);
            isCollectChange = SetReportReadState(mCollectDic);

            if (isChange || isAllianceChange || isCollectChange)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true if at least one unit had mBrrColIsRead 0; a null dictionary returns false.
        /// </summary>
        private bool SetReportReadState(Dictionary<string, BattleReportUnit> reportList)
        {
            bool isChange = false;
            if (reportList != null)
            {
                foreach (var ele in reportList)
                {
                    if (ele.Value.mBrrColIsRead == 0)
                    {
                        ele.Value.mBrrColIsRead = 1;
                        isChange = true;
                    }
                }
            }

            return isChange;
        }

        /// <summary>
        /// Applies a collect or uncollect reply to the selected unit: its own flag, the alliance
        /// entry with the same UID, and the favorites collections. A null selection returns here
        /// without sending an event.
        /// </summary>
        private void SetReportCollectState(ref BattleReportUnit reportUnit, bool collect)
        {
            if (reportUnit == null)
            {
                return;
            }

            reportUnit.mBrrColIsCollect = collect ? 1 : 0;

            // The alliance entry is updated by UID because it may be a different object from the
            // selected one, for example when the selection came from favorites or from the
            // personal record.
            SetReportCollectState(reportUnit.mstrBrrColUid, collect, mAlliance_ReportDic);

            // Uncollect removes the UID from the dictionary and the first matching list entry. The
            // flag on the stored favorite object is cleared as well, because that object can
            // differ from reportUnit.
            if (mCollectDic.ContainsKey(reportUnit.mstrBrrColUid) && !collect)
            {
                mCollectDic[reportUnit.mstrBrrColUid].mBrrColIsCollect = 0;

                mCollectDic.Remove(reportUnit.mstrBrrColUid);

                for (int i = 0; i < mCollect_ReportList.Count; ++i)
                {
                    if (mCollect_ReportList[i].mstrBrrColUid == reportUnit.mstrBrrColUid)
                    {
                        mCollect_ReportList.RemoveAt(i);
                        break;
                    }
                }
            }
            else if (!mCollectDic.ContainsKey(reportUnit.mstrBrrColUid) && collect)
            {
                // A newly collected report goes to the front of the favorites list, and the object
                // stored is reportUnit itself.
                mCollectDic.Add(reportUnit.mstrBrrColUid, reportUnit);
                mCollect_ReportList.Insert(0, reportUnit);
            }

            // The event is sent whether or not the favorites collections changed.
            VarStore arg = VarStore.CreateVarStore();
            arg.AddObject(reportUnit);
            API.Event.Send(EventDefine.Reserved_Message_Define_5, arg);
        }

        /// <summary>
        /// Does nothing for a null dictionary or an unknown UID.
        /// </summary>
        private void SetReportCollectState(string uid, bool collect, Dictionary<string, BattleReportUnit> reportList)
        {
            if (reportList != null && reportList.ContainsKey(uid))
            {
                reportList[uid].mBrrColIsCollect = collect ? 1 : 0;
            }
        }

        /// <summary>
        /// Comparison for List.Sort that puts the newer mBrrColDate first; if either unit is null,
        /// the pair compares equal.
        /// </summary>
        private int SortReportDataByTime(BattleReportUnit l, BattleReportUnit r)
        {
            if (l == null || r == null)
            {
                return 0;
            }
            return r.mBrrColDate.CompareTo(l.mBrrColDate);
        }

        /// <summary>
        /// Orders by descending subItemIndex; if either unit is null, the pair compares equal.
        /// </summary>
        private int SortReportDataBySubIndex(BattleReportUnit l, BattleReportUnit r)
        {
            if (l == null || r == null)
            {
                return 0;
            }
            return r.subItemIndex.CompareTo(l.subItemIndex);
        }

        /// <summary>
        /// Asks the server for a batch of summaries; the reply comes back as
        /// SC_SUB_MSG_SEND_INTRO_REPORTS and is read by DecodeReportListVar.
        /// </summary>
        public void SendRequstSimpleReport(ReportType reportType, AttackType attackType, int startIndex, int queryAmount)
        {
            VarStore arg = VarStore.CreateVarStore();
            arg.AddInt((int)CS_SUB_MSG_REPORT.CS_REPORT_REQ_QUERY_SIMPLE);
            arg.AddInt((int)reportType);
            arg.AddInt((int)attackType);
            arg.AddInt(startIndex);
            arg.AddInt(queryAmount);

            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_QUERY_BATTLE_REPORT, arg);
        }

        /// <summary>
        /// Returns false only for an empty UID or when no cache holds a unit with that UID.
        /// </summary>
        public bool SendRequstReportDetail(string battleUID)
        {
            if (string.IsNullOrEmpty(battleUID))
            {
                return false;
            }

            // mQueryUID is set even when the detail is already cached; in that case true is
            // returned and no request is sent.
            mQueryUID = battleUID;
            // A null mDetailDic, as after Destroy, also returns true without sending.
            if (mDetailDic == null || mDetailDic.ContainsKey(battleUID))
            {
                return true;
            }

            return SendRequstReportDetail(GetBattleReportUnitByUID(battleUID));
        }

        /// <summary>
        /// Requests the detail unless it is already cached; either way the unit becomes
        /// mSelectReportUnit. mQueryUID is set only when a request goes out.
        /// </summary>
        public bool SendRequstReportDetail(BattleReportUnit reportUnit)
        {
            if (reportUnit == null || mDetailDic == null)
            {
                return false;
            }

            mSelectReportUnit = reportUnit;

            if (mDetailDic.ContainsKey(reportUnit.mstrBrrColUid))
            {
                return true;
            }

            mQueryUID = reportUnit.mstrBrrColUid;

            VarStore arg = VarStore.CreateVarStore();
            // The request layout depends on the source type: GWAR reports add the unit's playerID,
            // league reports add the wide-string player name, and all others send only the type
            // and the UID.
            if (reportUnit.mBrrSourceType == (int)ReportType.GWAR_REPORT_TYPE_GWAR)
            {
                arg.AddInt((int)CS_SUB_MSG_REPORT.CS_REPORT_REQ_QUERY_DETAIL);
                arg.AddInt(reportUnit.mBrrSourceType);
                arg.AddString(reportUnit.mstrBrrColUid);
                arg.AddString(reportUnit.playerID);
            }
            else if (reportUnit.mBrrSourceType == (int)ReportType.BATTLE_REPORT_TYPE_LEAGUE)
            {
                arg.AddInt((int)CS_SUB_MSG_REPORT.CS_REPORT_REQ_QUERY_DETAIL);
                arg.AddInt(reportUnit.mBrrSourceType);
                arg.AddString(reportUnit.mstrBrrColUid);
                arg.AddWideStr(reportUnit.mPlayerName);
            }
            else
            {
                arg.AddInt((int)CS_SUB_MSG_REPORT.CS_REPORT_REQ_QUERY_DETAIL);
                arg.AddInt(reportUnit.mBrrSourceType);
                arg.AddString(reportUnit.mstrBrrColUid);
            }

            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_QUERY_BATTLE_REPORT, arg);

            return true;
        }

        /// <summary>
        /// Always sends, with no cache check and no unit, so mSelectReportUnit is left unchanged.
        /// </summary>
        public bool SendRequstReportDetail(ReportType sourceType, string battleUID)
        {
            VarStore arg = VarStore.CreateVarStore();
            arg.AddInt((int)CS_SUB_MSG_REPORT.CS_REPORT_REQ_QUERY_DETAIL);
            arg.AddInt((int)sourceType);
            arg.AddString(battleUID);

            mQueryUID = battleUID;

            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_QUERY_BATTLE_REPORT, arg);
            return true;
        }

        /// <summary>
        /// The server's all-read reply triggers ResetAllUnread; local flags change only then.
        /// </summary>
        public void SendReportRead()
        {
            VarStore arg = VarStore.CreateVarStore();
            arg.AddInt((int)CS_SUB_MSG_REPORT.CS_REPORT_REQ_ALL_READ);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_QUERY_BATTLE_REPORT, arg);
        }

        /// <summary>
        /// The request carries no collect-or-uncollect flag. Which state is applied depends on the
        /// reply subtype the server sends back, and it is applied to the unit stored here.
        /// </summary>
        public void SendReportCollect(BattleReportUnit reportUnit)
        {
            if (reportUnit == null)
            {
                return;
            }

            mSelectReportUnit = reportUnit;

            VarStore arg = VarStore.CreateVarStore();
            arg.AddInt((int)CS_SUB_MSG_REPORT.CS_REPORT_REQ_COLLECT);
            arg.AddString(reportUnit.mstrBrrColUid);
            arg.AddInt(reportUnit.mBrrSourceType);

            // The player name is sent only for league reports that have one.
            if (reportUnit.mBrrSourceType == (int)ReportType.BATTLE_REPORT_TYPE_LEAGUE && !string.IsNullOrEmpty(reportUnit.mPlayerName))
            {
                arg.AddWideStr(reportUnit.mPlayerName);
            }

            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_QUERY_BATTLE_REPORT, arg);
        }

        /// <summary>
        /// Requests a parent's sub reports; the reply is the overlay message handled in
        /// OnReportHandler.
        /// </summary>
        private void SendQuerySubReport(BattleReportUnit unit)
        {
            if (unit == null)
            {
                return;
            }

            mSelectReportUnit = unit;

            VarStore arg = VarStore.CreateVarStore();
            arg.AddInt((int)CS_SUB_MSG_REPORT.CS_REPORT_REQ_OVERLAY);

            // The treasure report type is sent as 0; every other source type is sent unchanged.
            arg.AddInt(unit.mBrrSourceType == (int)ReportType.SILVER_STLORAGE_REPORT_TYPE_TREASURE ? 0 : unit.mBrrSourceType);
            arg.AddString(unit.mstrBrrColUid);

            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_QUERY_BATTLE_REPORT, arg);
        }

        /// <summary>
        /// Searches the personal record, then sub reports, then alliance reports, then favorites,
        /// and the first match wins. A UID cached in several places therefore resolves to the
        /// personal or sub-report object.
        /// </summary>
        public BattleReportUnit GetBattleReportUnitByUID(string battleUID)
        {
            if (reportPersonallyRecord != null)
            {
                BattleReportUnit unit = reportPersonallyRecord.GetUnitDataByBattleUID(battleUID);
                if (unit != null)
                {
                    return unit;
                }
            }

            if (mSubReportDic != null && mSubReportDic.ContainsKey(battleUID))
            {
                return mSubReportDic[battleUID];
            }

            if (mAlliance_ReportDic != null && mAlliance_ReportDic.ContainsKey(battleUID))
            {
                return mAlliance_ReportDic[battleUID];
            }

            if (mCollectDic != null && mCollectDic.ContainsKey(battleUID))
            {
                return mCollectDic[battleUID];
            }
            return null;
        }

        /// <summary>
        /// Returns an empty string when the UID has never arrived as a sub report.
        /// </summary>
        public string GetParentReportUID(string subBattleUid)
        {
            if (mParentRelationDic.ContainsKey(subBattleUid))
            {
                return mParentRelationDic[subBattleUid];
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns null when the UID has no recorded parent or no cache holds that parent.
        /// </summary>
        public BattleReportUnit GetParentReport(string subBattleUid)
        {
            string parentUID = GetParentReportUID(subBattleUid);
            if (string.IsNullOrEmpty(parentUID))
            {
                return null;
            }

            return GetBattleReportUnitByUID(parentUID);
        }

        /// <summary>
        /// 返回子战报（异步请求服务器数据）
        /// </summary>
        /// <param name="parentBattleReportUnit"></param>
        public List<BattleReportUnit> GetSubReports(BattleReportUnit parentBattleReportUnit)
        {
            if (parentBattleReportUnit == null)
            {
                return null;
            }

            // A cached list is returned as the stored instance, so any change the caller makes
            // alters the cache. On a miss a request goes out and null is returned; the sub reports
            // arrive later through the overlay reply and its event.
            if (mSubReportDicByFatherUID != null && mSubReportDicByFatherUID.ContainsKey(parentBattleReportUnit.mstrBrrColUid))
            {
                return mSubReportDicByFatherUID[parentBattleReportUnit.mstrBrrColUid];
            }

            SendQuerySubReport(parentBattleReportUnit);

            return null;
        }

        /// <summary>
        /// Returns the cached detail only if its own UID matches the unit's; otherwise a request is
        /// sent, and null is returned until ReciveReportDetailInfo stores the result and raises its
        /// event.
        /// </summary>
        public BattleReportDetail GetDetailInfo(BattleReportUnit battleReportUnit)
        {
            if (mDetailDic == null || battleReportUnit == null)
            {
                return null;
            }

            if (mDetailDic.ContainsKey(battleReportUnit.mstrBrrColUid))
            {
                BattleReportDetail detail = mDetailDic[battleReportUnit.mstrBrrColUid];
                if (detail != null && detail.mstrBrrColUid == battleReportUnit.mstrBrrColUid)
                {
                    return detail;
                }
            }

            SendRequstReportDetail(battleReportUnit);
            return null;
        }

        /// <summary>
        /// Builds the personal list: up to 50 units from the record, newest first, filtered by
        /// attack type, with each expanded parent followed directly by its sub reports.
        /// </summary>
        public List<BattleReportUnit> GetPersonalReports(AttackType attackType, bool autoExtendUnread = false, string exntendBattleUID = "")
        {
            List<BattleReportUnit> retlist = new List<BattleReportUnit>();
            List<BattleReportUnit> subList = null;
            List<BattleReportUnit> retPersonalList = null;

            if (reportPersonallyRecord != null)
            {
                reportPersonallyRecord.QueryData();
                // QueryData runs on every call before the 50 units are read, and the arrow state
                // dictionary is passed in with the request.
                retPersonalList = reportPersonallyRecord.GetUnitDataByCount(50, mPersonArrowStateDic);
                retPersonalList.Sort(SortReportDataByTime);

                for (int i = 0; i < retPersonalList.Count; ++i)
                {
                    // Sub type 0 counts as attack and 1 as defend; ALL keeps every unit, and any
                    // other attack type keeps none.
                    if (attackType == AttackType.ALL)
                    {
                        retlist.Add(retPersonalList[i]);
                    }
                    else if (attackType == AttackType.BATTLE_REPORT_SUB_TYPE_DEFEND && retPersonalList[i].mBrrColSubType == 1)
                    {
                        retlist.Add(retPersonalList[i]); ;
                    }
                    else if (attackType == AttackType.BATTLE_REPORT_SUB_TYPE_ATTACK && retPersonalList[i].mBrrColSubType == 0)
                    {
                        retlist.Add(retPersonalList[i]);
                    }
                    else
                    {
                        continue;
                    }

                    // Only parents with sub items can expand. A parent is marked expanded when it
                    // is the requested UID, or when autoExtendUnread is set and the parent is
                    // unread.
                    if (retPersonalList[i].mSubItemNums > 0)
                    {
                        string battleUID = retPersonalList[i].mstrBrrColUid;
                        if ((autoExtendUnread && retPersonalList[i].mBrrColIsRead == 0) || retPersonalList[i].mstrBrrColUid == exntendBattleUID)
                        {
                            if (!mPersonArrowStateDic.ContainsKey(battleUID))
                            {
                                mPersonArrowStateDic.Add(battleUID, BattleReportArrowState.AlreadyGetServerInfo);
                            }
                            else
                            {
                                mPersonArrowStateDic[battleUID] = BattleReportArrowState.AlreadyGetServerInfo;
                            }
                        }

                        // Expanded parents fetch their sub reports; this may only send a request
                        // and add nothing on this call.
                        if (mPersonArrowStateDic.ContainsKey(battleUID) && mPersonArrowStateDic[battleUID] == BattleReportArrowState.AlreadyGetServerInfo)
                        {
                            subList = GetSubReports(retPersonalList[i]);
                            if (subList != null && subList.Count > 0)
                            {
                                retlist.AddRange(subList);
                                // Auto-expansion stops after the first parent whose sub reports
                                // were actually appended. While those are still loading, each
                                // later unread parent is marked and requested too.
                                autoExtendUnread = false;
                            }
                        }
                    }
                }
            }
            return retlist;
        }

        /// <summary>
        /// The personal type is answered by GetPersonalReports, ignoring the paging and target
        /// arguments. For league and favorites the result is cumulative from the first cached
        /// entry, not a single page.
        /// </summary>
        public List<BattleReportUnit> GetReports(ReportType reportType, AttackType attackType, ref int startIndex, int amount, bool autoExtendUnread = false, string exntendBattleUID = "", string tagetBattleUID = "")
        {
            if (reportType == ReportType.BATTLE_REPORT_TYPE_PERSONALLY)
            {
                return GetPersonalReports(attackType, autoExtendUnread, exntendBattleUID);
            }

            List<BattleReportUnit> retlist = new List<BattleReportUnit>();
            List<BattleReportUnit> subList = null;
            List<BattleReportUnit> retGuildList = null;

            // Any other report type has no list and yields null without a request.
            switch (reportType)
            {
                case ReportType.BATTLE_REPORT_TYPE_LEAGUE:
                    retGuildList = mAlliance_ReportList;
                    break;
                case ReportType.BATTLE_REPORT_TYPE_FAVORITES:
                    retGuildList = mCollect_ReportList;
                    break;
            }

            if (retGuildList == null)
            {
                return null;
            }

            // queryCount counts parents that pass the filter. Sub reports added to retlist are not
            // counted, so it can be smaller than retlist.Count.
            int queryCount = 0;
            bool tagetIsFind = false;
            BattleReportUnit unit = null;
            for (int i = 0; i < retGuildList.Count; ++i)
            {
                unit = retGuildList[i];

                if (unit == null)
                {
                    continue;
                }

                //分类过滤
                switch (attackType)
                {
                    // Same attack/defend mapping as the personal list; an unknown attack type
                    // skips the unit completely.
                    case AttackType.ALL:
                        retlist.Add(unit);
                        ++queryCount;
                        break;
                    case AttackType.BATTLE_REPORT_SUB_TYPE_ATTACK:
                        if (unit.mBrrColSubType == 0)
                        {
                            retlist.Add(unit);
                            ++queryCount;
                        }
                        break;
                    case AttackType.BATTLE_REPORT_SUB_TYPE_DEFEND:
                        if (unit.mBrrColSubType == 1)
                        {
                            retlist.Add(unit);
                            ++queryCount;
                        }
                        break;
                    default:
                        continue;
                }

                //针对战报条有多个子战报的请求
                if (unit.mSubItemNums > 0)
                {
                    // League and favorite units keep their expand state on the unit itself rather
                    // than in mPersonArrowStateDic.
                    if ((autoExtendUnread && unit.mBrrColIsRead == 0) || unit.mstrBrrColUid == exntendBattleUID)
                    {
                        unit.mItemArrowState = BattleReportArrowState.AlreadyGetServerInfo;
                    }

                    if (unit.mItemArrowState == BattleReportArrowState.AlreadyGetServerInfo)
                    {
                        subList = GetSubReports(unit);
                        //子战报是否拥有
                        if (subList != null && subList.Count > 0)
                        {
                            retlist.AddRange(subList);

                            autoExtendUnread = false;

                            // When sub reports are appended, amount is raised to at least the
                            // current index so the loop reads further before stopping; for
                            // example, amount 10 at i = 15 becomes 15.
                            amount = amount < i ? i : amount;
                        }
                    }
                }

                //是否有搜索目标
                if (!string.IsNullOrEmpty(tagetBattleUID) && !tagetIsFind)
                {
                    // While a target UID is pending the loop never breaks. It keeps scanning until
                    // the target matches a parent, an entry of subList, or the recorded parent of
                    // the target.
                    if (unit.mstrBrrColUid == tagetBattleUID)
                    {
                        tagetIsFind = true;
                    }
                    //队伍大类匹配
                    if (!tagetIsFind && subList != null)
                    {
                        for (int j = 0; j < subList.Count; ++j)
                        {
                            if (subList[j].mstrBrrColUid == tagetBattleUID)
                            {
                                tagetIsFind = true;
                                break;
                            }
                        }
                    }
                    //小战报匹配
                    if (!tagetIsFind)
                    {
                        // The target may be a sub report whose list was never loaded; in that case
                        // its recorded parent counts as a match.
                        string parentUID = GetParentReportUID(tagetBattleUID);
                        //这个小战报所在大战报是否一致
                        if (!string.IsNullOrEmpty(parentUID) && unit.mstrBrrColUid == parentUID)
                        {
                            tagetIsFind = true;
                        }
                    }
                    if (tagetIsFind)
                    {
                        // Finding the target raises amount to at least its index. With startIndex
                        // 0 and no sub reports, a target found at i = 30 lets the loop stop at i =
                        // 31, when retlist holds 32 units.
                        amount = amount < i ? i : amount;
                    }
                }
                else if (retlist.Count >= startIndex + amount)
                {
                    // Stops once the total rows, sub reports included, reach startIndex + amount.
                    // With startIndex 0, amount 10 and 25 plain units, this breaks at i = 9 with
                    // 10 rows.
                    break;
                }
            }

            // A first call always asks the server, and so does any call that found fewer filtered
            // parents than startIndex + amount; twice amount entries are requested from
            // startIndex. In the example above, the request is for 20 entries from 0.
            if (startIndex == 0 || queryCount < startIndex + amount)
            {
                SendRequstSimpleReport(reportType, attackType, startIndex, amount * 2);
            }
            // startIndex is handed back as the number of filtered parents read, here 10. A second
            // call with it and amount 10 walks the list from the start again and returns 20 rows;
            // since it found 20 filtered parents and startIndex is not 0, no request is sent.
            startIndex = queryCount;

            return retlist;
        }

        /// <summary>
        /// Writes the state into the personal dictionary for any UID, and also onto the favorites
        /// unit with that UID; alliance units are not touched here.
        /// </summary>
        public void SetReportArrowState(string battleUID, BattleReportArrowState state)
        {
            if (mPersonArrowStateDic.ContainsKey(battleUID))
            {
                mPersonArrowStateDic[battleUID] = state;
            }
            else
            {
                mPersonArrowStateDic.Add(battleUID, state);
            }

            if (mCollectDic.ContainsKey(battleUID))
            {
                mCollectDic[battleUID].mItemArrowState = state;
            }
        }

        /// <summary>
        /// The personal dictionary is checked first, so a UID stored there shadows the favorites
        /// unit's state; the result is None when neither one has the UID.
        /// </summary>
        public BattleReportArrowState GetReportArrowState(string battleUID)
        {
            if (mPersonArrowStateDic.ContainsKey(battleUID))
            {
                return mPersonArrowStateDic[battleUID];
            }
            else if (mCollectDic.ContainsKey(battleUID))
            {
                return mCollectDic[battleUID].mItemArrowState;
            }
            return BattleReportArrowState.None;
        }

        public void ClearAllExtendState()
        {
            ClearExtendState(ReportType.BATTLE_REPORT_TYPE_PERSONALLY);
            ClearExtendState(ReportType.BATTLE_REPORT_TYPE_LEAGUE);
            ClearExtendState(ReportType.BATTLE_REPORT_TYPE_FAVORITES);
        }

        /// <summary>
        /// For personal reports every expand state is dropped. For league and favorites, expanded
        /// reports that are already read go back to ClickShowSubItem while unread ones stay
        /// expanded; other types change nothing.
        /// </summary>
        public void ClearExtendState(ReportType reportType)
        {
            List<BattleReportUnit> retGuildList = null;

            switch (reportType)
            {
                case ReportType.BATTLE_REPORT_TYPE_PERSONALLY:
                    if (mPersonArrowStateDic != null)
                    {
                        mPersonArrowStateDic.Clear();
                    }
                    return;
                case ReportType.BATTLE_REPORT_TYPE_LEAGUE:
                    retGuildList = mAlliance_ReportList;
                    break;
                case ReportType.BATTLE_REPORT_TYPE_FAVORITES:
                    retGuildList = mCollect_ReportList;
                    break;
            }

            if (retGuildList != null)
            {
                for (int i = 0; i < retGuildList.Count; ++i)
                {
                    if (retGuildList[i].mItemArrowState == BattleReportArrowState.AlreadyGetServerInfo && retGuildList[i].mBrrColIsRead == 1)
                    {
                        retGuildList[i].mItemArrowState = BattleReportArrowState.ClickShowSubItem;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored list for the flow, not a copy, or null if no report of that flow has
        /// been added.
        /// </summary>
        public List<BattleReportUnit> GetReportUnitDataByFlowID(int flowID)
        {
            if (mFlowReportDic.ContainsKey(flowID))
            {
                return mFlowReportDic[flowID];
            }
            return null;
        }

        private void MainCitySceneServiceLoadComplete(ObjectEvent oEvent)
        {

        }
    }
}
