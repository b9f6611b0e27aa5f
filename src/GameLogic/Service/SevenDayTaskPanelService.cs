/*
 * Runs the seven-day login panel from one dictionary, SevenLoginDataDic, which maps a day to its
 * open entries. Start registers the login-reward server callback and then sends a query. Each
 * query reply rebuilds the activity entries from the server and opens the panel. Opening calls
 * Init, which replaces the task entries with the current seven-login tasks from TaskDataService
 * and keeps the activity entries. Panel events and server claim replies then update entries in
 * place, refresh the panel and recompute the per-day red points, until Stop undoes every
 * subscription.
 */
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Task;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;
using System.Collections.Generic;
using UnityEngine;
using Civilization.GameLogic.Model;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Event;

namespace Civilization.GameLogic.Service
{ 
    /// <summary>
    /// 限时登陆 七天任务
    /// </summary>
    public class SevenDayTaskPanelService : BaseService
    {
        /// <summary>
        /// Set by OpenPanel and cleared by Stop; handlers check it before touching the panel
        /// because server replies and task events can arrive while no panel is shown.
        /// </summary>
        SevenDayTaskPanel mPanel;
        private SevenLoginSerializer _sevenLoginSerializer;
        /// <summary>
        /// Fetched on first use and cached; Init uses it to map a task ID to its day.
        /// </summary>
        private SevenLoginSerializer sevenLoginSerializer
        {
            get
            {
                if (_sevenLoginSerializer == null)
                {
                    _sevenLoginSerializer = API.Serial.GetSerializer<SevenLoginSerializer>();
                }
                return _sevenLoginSerializer;
            }
        }
        private HeroSerializer _heroSerializer;
        /// <summary>
        /// Fetched on first use and cached; OnShowHero uses it to turn a hero id into a HeroInfo.
        /// </summary>
        private HeroSerializer heroSerializer
        {
            get
            {
                if (_heroSerializer == null)
                {
                    _heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
                }
                return _heroSerializer;
            }
        }

        /// <summary>
        /// 登陆数据列表
        /// </summary>
        private Dictionary<int, List<SenvenDayInfo>> SevenLoginDataDic = new Dictionary<int, List<SenvenDayInfo>>();

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The callback is registered before QuerySevenActive sends the query, so the reply that
        /// opens the panel is always received.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_LOGIN_REWARD, OnServerCustomLoginReward);
                QuerySevenActive();
                return true;
            }
            return false;
        }

        /// <summary>
        /// If GetPanelVarstore returns null, nothing is shown and no listener is attached. The
        /// task-record event is global, so Stop must remove it separately from the panel listeners.
        /// </summary>
        private void OpenPanel()
        {
            VarStore varStore = GetPanelVarstore();
            if (varStore == null)
            {
                return;
            }
            mPanel = Helper.GUI.ShowPanel<SevenDayTaskPanel>(varStore);
            mPanel.AddEventListener((uint)SevenDayTaskPanel.SevenDayTaskPanelEvent.Select, OnSelectHanlder);
            mPanel.AddEventListener((uint)SevenDayTaskPanel.SevenDayTaskPanelEvent.Submit, OnSubmitTask);
            mPanel.AddEventListener((uint)SevenDayTaskPanel.SevenDayTaskPanelEvent.OpenSoldierHeroCard, OnShowHero);
            mPanel.AddEventListener((uint)SevenDayTaskPanel.SevenDayTaskPanelEvent.OpenHeroCard, OnShowAwardHero);
            mPanel.AddEventListener((uint)SevenDayTaskPanel.SevenDayTaskPanelEvent.Close, OnCloseHandler);
            API.Event.Add(EventDefine.OnTaskRecordChange, OnTaskRecordChange);
        }

        /// <summary>
        /// 英雄奖励点击
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnShowAwardHero(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent evt = bEvent as BubbleEvent;
                if (evt != null)
                {
                    // The payload holds a selector int at index 0 and a HeroInfo at index 1.
                    // Selector 0 opens the hero card for that hero, selector 1 opens the soldier
                    // info for its SoldierLvType, and any other value does nothing.
                    int type = evt.data.GetInt(0);
                    HeroInfo info = evt.data.GetObject(1) as HeroInfo;
                    if (type == 0)
                    {
                        General card = new General(info, true, 1, 0);
                        VarStore var = VarStore.CreateVarStore();
                        var.AddObject(card);
                        var.AddInt(3);
                        API.UIService.Open<NewHeroCardInfoPanelSvr>(var);
                    }
                    else if (type == 1)
                    {
                        VarStore var = VarStore.CreateVarStore();
                        var.AddInt(info.SoldierLvType);
                        API.UIService.Open<HeroSoldierInfoPanelService>(var);
                    }
                }
            }
        }

        /// <summary>
        /// Action code 2 asks the server for the activity state; the reply comes back as case 2 in
        /// OnServerCustomLoginReward.
        /// </summary>
        private void QuerySevenActive()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(2);//查询
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_LOGIN_REWARD, varStore);
        }


        /// <summary>
        /// Action code 3 followed by the day claims that day's activity reward; the reply comes
        /// back as case 3.
        /// </summary>
        private void GetReWard(int day)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(3);//领取
            varStore.AddInt(day);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_LOGIN_REWARD, varStore);
        }

        /// <summary>
        /// Reading starts at index 2, and the next int is the same action code the client sent,
        /// which selects how the rest of the message is parsed.
        /// </summary>
        private void OnServerCustomLoginReward(VarStore args)
        {
            int index = 2;
            int action = args.GetInt(index++);
            switch (action)
            {
                case 2://查询
                    {
                        // Steps past one value that this handler does not read, so the next int
                        // read is the entry count.
                        index++;
                        // This also drops the task entries; they come back because OpenPanel below
                        // reaches Init through GetPanelVarstore.
                        SevenLoginDataDic.Clear();
                        // After the count, each entry is three ints: day, task ID and award state.
                        int length = args.GetInt(index++);
                        for (int i = 0; i < length; i++)
                        {
                            int day = args.GetInt(index++);
                            int taskID = args.GetInt(index++);
                            GetAwardState awardState = (GetAwardState)args.GetInt(index++);
                            // Claimed and unknown entries are skipped, so only entries in any
                            // other state reach the panel.
                            if (awardState == GetAwardState.ACT_AWARD_STATE_GOT || awardState == GetAwardState.ACT_AWARD_STATE_UNKOWN)
                            {
                                continue;
                            }
                            // Activity entries store TaskID 0, a display string built from the
                            // day, and the server's task ID as text in AwardID, which a later
                            // claim reply shows in the award panel.
                            SenvenDayInfo data = new SenvenDayInfo(day, LoginType.Activty, 0, API.Text.GetUIString("UI_LoginActivity_04", day), taskID.ToString(), awardState);
                            // Entries are grouped by day; for example, triples (3, 10, CAN) and
                            // (3, 11, CANNOT) produce one list of two entries under key 3.
                            if (SevenLoginDataDic.ContainsKey(day))
                            {
                                SevenLoginDataDic[day].Add(data);
                            }
                            else
                            {
                                List<SenvenDayInfo> list = new List<SenvenDayInfo>();
                                list.Add(data);
                                SevenLoginDataDic.Add(day, list);
                            }
                        }
                        // Every query reply opens the panel again with the fresh data.
                        OpenPanel();
                    }
                    break;
                case 3://领取
                    // A claim reply carries the day, a result code and the new award state, in
                    // that order.
                    int dayTemp = args.GetInt(index++);
                    int result = args.GetInt(index++);
                    GetAwardState awardTemp = (GetAwardState)args.GetInt(index++);
                    // Only result 1 is acted on, and only while the panel is open; otherwise the
                    // reply is ignored and the dictionary stays unchanged.
                    if (result == 1 && mPanel != null)
                    {
                        SenvenDayInfo removeTemp = null;
                        if (SevenLoginDataDic.ContainsKey(dayTemp))
                        {
                            foreach (SenvenDayInfo item in SevenLoginDataDic[dayTemp])
                            {
                                // Only activity entries of that day take the new state; task
                                // entries for the same day are left alone.
                                if (item.loginType == LoginType.Activty)
                                {
                                    item.AwardState = awardTemp;
                                    // A claimed entry shows its AwardID in the award panel,
                                    // broadcasts OnCommitTaskSuccess, and is marked for removal.
                                    if (awardTemp == GetAwardState.ACT_AWARD_STATE_GOT)
                                    {
                                        removeTemp = item;
                                        List<string> ids = new List<string>();
                                        ids.Add(item.AwardID);
                                        API.CommonUI.ShowAwardPanel(ids);
                                        API.Event.Send(EventDefine.OnCommitTaskSuccess, null);
                                    }
                                }
                            }
                            // Removal waits until after the foreach because removing from a List
                            // while enumerating it throws. If several activity entries matched,
                            // only the last one is removed.
                            if (removeTemp != null)
                            {
                                SevenLoginDataDic[dayTemp].Remove(removeTemp);
                            }
                            // The panel is refreshed on the claimed day, and the red points are
                            // recomputed from the updated dictionary.
                            mPanel.FreshPanel(true, dayTemp, SevenLoginDataDic);
                            mPanel.UpdateTaskStateRedPoint(GetRedPoint());
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// 点击士兵英雄
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnShowHero(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                UIEvent evt = bEvent as UIEvent;
                if (evt != null)
                {
                    // The payload's first value is a hero id string. An empty id or an id the
                    // serializer cannot resolve opens nothing.
                    if (evt.data != null && evt.data.GetCount() > 0)
                    {
                        string heroId = evt.data.GetString(0);
                        if (!string.IsNullOrEmpty(heroId))
                        {
							HeroInfo info = heroSerializer.GetHeroInfoByHeroId(heroId);
                            if (info != null)
                            {
                                General card = new General(info, true, 1, 0);
                                VarStore var = VarStore.CreateVarStore();
                                var.AddObject(card);
                                var.AddInt(3);
                                API.UIService.Open<NewHeroCardInfoPanelSvr>(var);
                            }
                        }
                    }
                }
            }
        }

        //提交任务
        private void OnSubmitTask(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                UIEvent evt = bEvent as UIEvent;
                if (evt != null)
                {
                    if (evt.data != null && evt.data.GetCount() > 0)
                    {
                        // Task entries are submitted through TaskDataService, and only while that
                        // service is running. Activity entries are claimed with a server message
                        // for their day.
                        SenvenDayInfo task = evt.data.GetObject(0) as SenvenDayInfo;
                        if (task != null)
                        {
                            if (task.loginType == LoginType.Task)
                            {
                                //普通任务
                                if (API.DataService.StateRunning<TaskDataService>())
                                {
                                    TaskDataService tService = API.DataService.Get<TaskDataService>();
                                    if (tService != null)
                                    {
                                        tService.SubmitTask(task.TaskID);
                                    }
                                }
                            }
                            else
                            {
                                //协议提交
                                GetReWard(task.Day);
                            }
                        }
                    }
                }
            }
        }

        //点击，帮顶面板
        private void OnSelectHanlder(BubbleEventBase bEvent)
        {
            // The first payload int is passed to FreshPanel as the position to show, along with
            // the whole dictionary.
            if (mPanel != null)
            {
                UIEvent evt = bEvent as UIEvent;
                if (evt != null)
                {
                    if (evt.data != null && evt.data.GetCount() > 0)
                    {
                        int pos = evt.data.GetInt(0);
                        if (mPanel != null)
                        {
                            mPanel.FreshPanel(true, pos, SevenLoginDataDic);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 任务完成回调
        /// </summary>
        /// <param name="oEvent"></param>
        private void OnTaskRecordChange(ObjectEvent oEvent)
        {
            // Only events whose first object is a seven-login TaskData trigger a rebuild; other
            // task types are ignored.
            if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0)
            {
                TaskData type = oEvent.data.GetObject(0) as TaskData;
                if (type != null && type.TaskType == TaskTypes.TASK_TYPE_SEVEN_LOGIN)
                {
                    // Init rebuilds the task entries even when no panel is open, so the next
                    // GetRedPoint or open uses current data.
                    Init();
                    if (mPanel != null)
                    {
                        // GetCurrentIndex counts from 0 and FreshPanel takes a 1-based day, so
                        // current index 2 refreshes day 3.
                        int pos = mPanel.GetCurrentIndex() + 1;
                        mPanel.FreshPanel(true, pos, SevenLoginDataDic);
                        mPanel.UpdateTaskStateRedPoint(GetRedPoint());
                    }
                }
            }
        }

        /// <summary>
        /// The returned store holds, in order, the visible day count, the dictionary, the hero icon
        /// id list and the red-point list; the panel reads them in that order.
        /// </summary>
        private VarStore GetPanelVarstore()
        {
            VarStore varStore = VarStore.CreateVarStore();
            // Clamped into 1..7; for example, 0 becomes 1, 12 becomes 7 and 4 stays 4.
            int max = Mathf.Clamp(API.Role.MonthlyLoginCount, 1, 7);
            if (max > 7)
            {
                LogHelper.LogWarning("Login Day > ", 7);
                return null;
            }
            else if (max < 1)
            {
                LogHelper.LogWarning("Login Day < ", 1);
                return null;
            }
            // Init runs before the dictionary is added so the panel receives the current task
            // entries along with the activity ones.
            Init();
            varStore.AddInt(max);
            varStore.AddObject(SevenLoginDataDic);
            List<string> icons = new List<string>();
            GeneralInfoService serviceGeneral = API.DataService.Get<GeneralInfoService>();
            // Each of the seven reward config IDs from 1121 to 1127 is looked up, and the first
            // reward item whose card has nCardType 0 adds its strID. An ID with no config, no
            // reward or no such card adds nothing, so the list can be shorter than seven.
            for (int i = 1121; i <= 1127; i++)
            {
                DLoginRewardInfo lInfo = Civilization.GameLogic.Xml.Serializer.WorldConveSer.Ins.GetLoginRewardByID(i);
                if (lInfo != null && serviceGeneral != null)
                {
                    DRewardInfo awardConfig = DSerMgr.Ins.GetAwardConfigInfo(lInfo.RewardID);
                    if (awardConfig != null && awardConfig.Item != null && awardConfig.Item.List != null)
                    {
                        for (int j = 0; j < awardConfig.Item.List.Count; j++)
                        {
                            General g = serviceGeneral.GetCard(awardConfig.Item.List[j].ItemID);
                            if (g != null && (int)g.nCardType == 0)
                            {
                                icons.Add(g.strID);
                                break;
                            }
                        }
                    }
                }
            }
            varStore.AddObject(icons);
            varStore.AddObject(GetRedPoint());
            return varStore;
        }

        /// <summary>
        /// 刷新七天任务数据
        /// </summary>
        private void Init()
        {
            // ClearTask runs first so stale task entries go away while each day's activity entry
            // survives; the loop below then adds the current tasks.
            ClearTask();
            if (API.DataService.StateRunning<TaskDataService>())
            {
                TaskDataService tService = API.DataService.Get<TaskDataService>();
                if (tService != null && tService.TaskDictionary.ContainsKey(TaskTypes.TASK_TYPE_SEVEN_LOGIN))
                {
                    Dictionary<int, TaskData> tasks = tService.TaskDictionary[TaskTypes.TASK_TYPE_SEVEN_LOGIN];
                    if (tasks != null && tasks.Count > 0)
                    {
                        foreach (KeyValuePair<int, TaskData> item in tasks)
                        {
                            // A day of -1 means the task has no seven-login day; such tasks are
                            // skipped, as are tasks with no main info or no criteria handler.
                            int day = sevenLoginSerializer.GetDayByTaskID(item.Value.TaskID);
                            if (day == -1)
                            {
                                continue;
                            }
                            TaskMainInfo info = tService.GetTaskMainInfo(item.Value.TaskID);
                            if (info == null)
                            {
                                continue;
                            }
                            TaskTypeBase taskBase = tService.CreatTaskType(info.CriteriaType);
                            if (taskBase == null)
                            {
                                continue;
                            }
                            // REWARDED maps to GOT, CANSUBMIT maps to CAN and every other status
                            // maps to CANNOT. The check below therefore drops only rewarded tasks.
                            GetAwardState state = GetAwardState.ACT_AWARD_STATE_UNKOWN;
                            if (item.Value.TaskState == TaskStatusTypes.TASK_STATUS_REWARDED)
                            {
                                state = GetAwardState.ACT_AWARD_STATE_GOT;
                            }
                            else if (item.Value.TaskState == TaskStatusTypes.TASK_STATUS_CANSUBMIT)
                            {
                                state = GetAwardState.ACT_AWARD_STATE_CAN;
                            }
                            else
                            {
                                state = GetAwardState.ACT_AWARD_STATE_CANNOT;
                            }
                            if (state == GetAwardState.ACT_AWARD_STATE_UNKOWN || state == GetAwardState.ACT_AWARD_STATE_GOT)
                            {
                                continue;
                            }
                            // Task entries take their target text from the criteria handler and
                            // their AwardID from the task config.
                            SenvenDayInfo data = new SenvenDayInfo(day, LoginType.Task, item.Value.TaskID, taskBase.ResolveCriteriaSingle(item.Value, info), info.AwardID, state);
                            if (SevenLoginDataDic.ContainsKey(day))
                            {
                                SevenLoginDataDic[day].Add(data);
                            }
                            else
                            {
                                List<SenvenDayInfo> list = new List<SenvenDayInfo>();
                                list.Add(data);
                                SevenLoginDataDic.Add(day, list);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 得到红点
        /// </summary>
        /// <returns></returns>
        private List<bool> GetRedPoint()
        {
            // The result always holds seven flags, with index 0 for day 1. A flag is true when any
            // entry of that day is in state CAN; for example, day 2 with [CANNOT, CAN] sets index
            // 1 to true, and a missing or empty day gives false.
            List<bool> temp = new List<bool>();
            for (int i = 1; i < 8; i++)
            {
                if (SevenLoginDataDic.ContainsKey(i))
                {
                    List<SenvenDayInfo> ttemp = SevenLoginDataDic[i];
                    if (ttemp != null && ttemp.Count > 0)
                    {
                        bool hasRadPoint = false;
                        foreach (SenvenDayInfo item in ttemp)
                        {
                            if (item.AwardState == GetAwardState.ACT_AWARD_STATE_CAN)
                            {
                                hasRadPoint = true;
                                break;
                            }
                        }
                        temp.Add(hasRadPoint);
                    }
                    else
                    {
                        temp.Add(false);
                    }
                }
                else
                {
                    temp.Add(false);
                }
            }
            return temp;
        }
        /// <summary>
        /// For each day 1 to 7, only the first activity entry is kept and everything else is
        /// dropped; for example, [Task A, Activity B, Task C] becomes [B]. Keys outside 1..7 are
        /// not touched, and an empty dictionary is left as it is.
        /// </summary>
        private void ClearTask()
        {
            if (SevenLoginDataDic != null && SevenLoginDataDic.Count > 0)
            {
                List<SenvenDayInfo> list = null;
                for (int i = 1; i < 8; i++)
                {
                    if (SevenLoginDataDic.ContainsKey(i))
                    {
                        list = SevenLoginDataDic[i];
                        if (list != null)
                        {
                            SenvenDayInfo tempTask = null;
                            for (int j = 0; j < list.Count; j++)
                            {
                                if (list[j].loginType == LoginType.Activty)
                                {
                                    tempTask = list[j];
                                    break;
                                }
                            }
                            list.Clear();
                            if (tempTask != null)
                            {
                                list.Add(tempTask);
                            }
                            SevenLoginDataDic[i] = list;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Panel listeners are removed only if a panel was opened, but the global task event is
        /// always removed. mPanel is set to null so later claim replies skip the panel. The
        /// dictionary is kept.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_LOGIN_REWARD, OnServerCustomLoginReward);
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener((uint)SevenDayTaskPanel.SevenDayTaskPanelEvent.Select, OnSelectHanlder);
                    mPanel.RemoveEventListener((uint)SevenDayTaskPanel.SevenDayTaskPanelEvent.Submit, OnSubmitTask);
                    mPanel.RemoveEventListener((uint)SevenDayTaskPanel.SevenDayTaskPanelEvent.OpenSoldierHeroCard, OnShowHero);
                    mPanel.RemoveEventListener((uint)SevenDayTaskPanel.SevenDayTaskPanelEvent.OpenHeroCard, OnShowAwardHero);
                    mPanel.RemoveEventListener((uint)SevenDayTaskPanel.SevenDayTaskPanelEvent.Close, OnCloseHandler);
                }
                API.Event.Remove(EventDefine.OnTaskRecordChange, OnTaskRecordChange);
                Helper.GUI.HidePanel<SevenDayTaskPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Destroy releases the panel itself, whereas Stop only hides it.
                Helper.GUI.DestroyPanel<SevenDayTaskPanel>();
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
        /// <summary>
        /// 关闭面板回调
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // Closing goes through UIService with this service's type instead of hiding the panel
            // here.
            API.UIService.Close<SevenDayTaskPanelService>();
        }
    }
}

/// <summary>
/// One panel row. Day, type, task ID and target are fixed at construction, while AwardID and
/// AwardState stay writable so a claim reply can update the row in place.
/// </summary>
public class SenvenDayInfo
{
    public SenvenDayInfo(int day, LoginType type, int taskID, string target, string awardid, Civilization.GameLogic.Model.GetAwardState get)
    {
        Day = day;
        loginType = type;
        TaskID = taskID;
        TaskTarget = target;
        AwardID = awardid;
        AwardState = get;
    }
    public int Day
    { get; private set; }
    public LoginType loginType
    { get; private set; }
    public int TaskID
    { get; private set; }
    public string TaskTarget
    { get; private set; }
    public string AwardID
    { get; set; }
    public GetAwardState AwardState
    { get; set; }
}
