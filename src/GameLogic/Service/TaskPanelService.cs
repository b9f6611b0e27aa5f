/*
 * Shows the task list panel and fills it from TaskDataService. Tasks are grouped as main, branch
 * and resource tasks, each group led by a title row. The task whose ID came in at Start is
 * selected, or else the first task. Its description, progress and award are resolved through a
 * TaskTypeBase that is created once per criteria type and cached. The list rebuilds when the panel
 * is shown and when the global OnTaskRecordChange event fires. Finish and exchange clicks go to
 * the data service; a locate click closes the panel when locating succeeds. Destroy calls Destroy
 * on every cached task type.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Task;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Service
{
    public class TaskPanelService:BaseService
    {
        TaskPanel mPanel;

        /// <summary>
        /// Cache of TaskTypeBase by criteria type. It is created in Create, filled lazily by
        /// GetTaskType, and emptied in Destroy after each entry is destroyed.
        /// </summary>
        Dictionary<int, TaskTypeBase> dictionary;
        private TaskDataService DataService
        {
            // Returns null while TaskDataService is not in its running state, so callers that
            // check it skip their work then.
            get { return API.DataService.StateRunning<TaskDataService>() ? API.DataService.Get<TaskDataService>() : null; }
        }
        /// <summary>
        /// Task to select when the list is built. It is set from slot 0 of the start VarStore and
        /// reset to 0 in Stop, and 0 means select the first task.
        /// </summary>
        int CurrentTaskID = 0;
        public TaskPanelService()
        { 

        }

        public override bool Create()
        {
            if (base.Create())
            {
                dictionary = new Dictionary<int, TaskTypeBase>();
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Start needs a non-null VarStore with the task ID at slot 0; the same store is
                // passed on to the panel.
                CurrentTaskID = varStore.GetInt(0);
                mPanel = Helper.GUI.ShowPanel<TaskPanel>(varStore);

                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShowHandler);
                mPanel.AddEventListener(TaskPanel.OnClickTaskItem, OnClickTaskItemHandler);
                mPanel.AddEventListener(TaskPanel.FinishTask, OnFinishTaskHandler);
                mPanel.AddEventListener(TaskPanel.LocationTask, OnLocationTaskHandler);
                mPanel.AddEventListener(TaskPanel.ExChangeTask, OnExChangeTask);
                mPanel.AddEventListener(TaskPanel.ShowHeoItem, OnShowHeoItem);
                // This is a global event rather than a panel event, so it must be removed in Stop
                // or it would keep firing after the panel is gone.
                API.Event.Add(EventDefine.OnTaskRecordChange, OnTaskRecordChange);
                return true;
            }
            return false;
        }

        private void OnShowHeoItem(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent uiEvent = bEvent as BubbleEvent;
                if (uiEvent != null)
                {
                    // Slot 0 picks the view and slot 1 holds the HeroInfo. 0 opens the hero card,
                    // 1 opens soldier info for the hero's SoldierLvType, and any other value does
                    // nothing.
                    int Type = uiEvent.data.GetInt(0);
                    HeroInfo heroInfo = uiEvent.data.GetObject(1) as HeroInfo;
                    if (Type == 0)
                    {
                        General general = new General(heroInfo, true);
                        VarStore vars = VarStore.CreateVarStore();
                        vars.AddObject(general);
                        vars.AddInt((int)CmdCardInfoOpentype.CMD_CARDINFO_GOOD);
                        API.UIService.Open<NewHeroCardInfoPanelSvr>(vars);
                    }
                    else if (Type == 1)
                    {
                        VarStore vars = VarStore.CreateVarStore();
                        vars.AddInt(heroInfo.SoldierLvType);
                        API.UIService.Open<HeroSoldierInfoPanelService>(vars);
                    }
                }
            }
        }

        private void OnExChangeTask(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                UIEvent uiEvent = bEvent as UIEvent;
                if (uiEvent != null && uiEvent.data != null && uiEvent.data.GetCount() > 0)
                {
                    int taskID = uiEvent.data.GetInt(0);
                    // The exchange is handed to the data service with the task ID from slot 0; the
                    // list is refreshed later through OnTaskRecordChange.
                    DataService.ExchangeTask(taskID);
                }
            }
        }

        private void OnLocationTaskHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                UIEvent uiEvent = bEvent as UIEvent;
                if (uiEvent != null && uiEvent.data != null && uiEvent.data.GetCount() > 0)
                {
                    TaskItemData taskItem = uiEvent.data.GetObject(0) as TaskItemData;
                    // Locating applies only to unfinished tasks whose config has NeedLoc set.
                    if (taskItem != null && !taskItem.IsFinish)
                    {
                        TaskMainInfo taskInfo = DataService.GetTaskMainInfo(taskItem.TaskID);
                        if (taskInfo != null && taskInfo.NeedLoc)
                        {
                            Civilization.GameLogic.Task.TaskTypeBase taskType = GetTaskType(taskInfo.CriteriaType);
                            // The panel closes only when the task type reports that locating
                            // succeeded; otherwise it stays open.
                            if (taskType != null && taskType.LocationTask(taskInfo))
                            {
                                API.UIService.Close<TaskPanelService>();
                            }
                        }
                    }
                }
            }
        }

        private void OnTaskRecordChange(ObjectEvent oEvent)
        {
            UpdateTaskList();
        }
        private void OnFinishTaskHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                UIEvent uiEvent = bEvent as UIEvent;
                if (uiEvent != null && uiEvent.data != null && uiEvent.data.GetCount() > 0)
                {
                    int taskID = uiEvent.data.GetInt(0);
                    // Submission goes through the data service; any record change it causes
                    // reaches UpdateTaskList through OnTaskRecordChange.
                    DataService.SubmitTask(taskID);
                }
            }
        }

        private void OnClickTaskItemHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent uiEvent = bEvent as BubbleEvent;
                if (uiEvent != null && uiEvent.data != null && uiEvent.data.GetCount() > 0)
                {
                    TaskItemData taskItem = uiEvent.data.GetObject(0) as TaskItemData;
                    // Title rows are also items in the grid, so clicks on them are ignored here.
                    if (taskItem != null && !taskItem.IsTileItem)
                    {
                        ReadTask(taskItem);
                    }
                }
            }
        }

        private void ReadTask(TaskItemData taskItem)
        {
            if (DataService != null && taskItem != null && !taskItem.IsTileItem)
            {
                String description = string.Empty;
                String progress = string.Empty;
                Civilization.GameLogic.Xml.Serializer.TaskMainInfo task = DataService.GetTaskMainInfo(taskItem.TaskID);
                if (task != null)
                {
                    Civilization.GameLogic.ServerData.TaskData TaskData  = DataService.GetTaskData((TaskTypes) task.Type, taskItem.TaskID);
                    Civilization.GameLogic.Task.TaskTypeBase taskType = GetTaskType(task.CriteriaType);
                    // If the task type or the task's record is missing, description and progress
                    // stay empty, and the panel still receives the empty strings.
                    if (taskType != null && TaskData != null)
                    {  
                        progress = taskType.ResolveCriteriaSingle(TaskData, task);
                        description = taskType.ResolveDes(TaskData, task);
                    }
                    
                    if (mPanel != null){
                        mPanel.SetTaskDes(description,progress);
                        // The award is set only when the task has an AwardID. It is wrapped in a
                        // one-item list, and GetAward fills the cell data list through ref.
                        if (!string.IsNullOrEmpty(task.AwardID))
                        {
                            List<string> str = new List<string>();
                            str.Add(task.AwardID);
                            List<AwardItemCellData> item = new List<AwardItemCellData>();
                            API.CommonUI.GetAward(str, ref item);
                            mPanel.SetTaskAward(item, taskItem.TaskID);
                        }

                        mPanel.SetCurrentTask(taskItem, task);
                    }
                }
            }
        }

        private TaskTypeBase GetTaskType(int CriteriaType)
        {
            if (dictionary != null)
            {
                TaskTypeBase base1 = null;
                // A missing criteria type is created through the data service and cached. If
                // creation returns null, that null is cached too, because TryGetValue finds the
                // key on later calls.
                if (!dictionary.TryGetValue(CriteriaType, out base1))
                {
                    base1 = DataService.CreatTaskType(CriteriaType);
                    dictionary.Add(CriteriaType, base1);
                }
                return base1;

            }
            return null;
        }

        private void OnPanelShowHandler(BubbleEventBase bEvent)
        {
            UpdateTaskList();
        }

        private void UpdateTaskList()
        {
            // When the data service is not running or holds no tasks, the grid is not updated and
            // no task is read.
            if (DataService != null && DataService.TaskDictionary != null && DataService.TaskDictionary.Count > 0)
            {
                List<TaskItemData> taskItems = new List<TaskItemData>();
                TaskItemData FirstItem = null;
                TaskItemData CurTaskItem = null;
                // The groups are added in a fixed order: main, then branch, then resource. The
                // shared refs carry the first task and the matched current task across all three
                // calls.
                CreatTaskByType(TaskTypes.TASK_TYPE_MAIN, CurrentTaskID, ref FirstItem, ref taskItems, ref CurTaskItem);
                CreatTaskByType(TaskTypes.TASK_TYPE_BRANCH, CurrentTaskID, ref FirstItem, ref taskItems, ref CurTaskItem);
                CreatTaskByType(TaskTypes.TASK_TYPE_ACCESS_RESOURCE, CurrentTaskID, ref FirstItem, ref taskItems, ref CurTaskItem);

                if (mPanel != null)
                {
                    mPanel.UpdateGrid(taskItems);
                }

				if (FirstItem != null) 
				{
					// Example: with CurrentTaskID 0, or an ID not found in any group, the first
					// task of the first non-empty group is read; with an ID that is present, that
					// task is read.
					if (CurrentTaskID == 0 || CurTaskItem == null) 
					{
						ReadTask (FirstItem);
					} else 
					{
						ReadTask (CurTaskItem);
					}
				}
            }
        }

        private void CreatTaskByType(TaskTypes taskTypes, int CurTaskID, ref TaskItemData FirstItem, ref List<TaskItemData> list, ref TaskItemData CurTaskItem)
        {
            // A type that is absent or has no records adds nothing, not even its title row.
            if (DataService.TaskDictionary.ContainsKey(taskTypes))
            {
                Dictionary<int, TaskData> dic = DataService.TaskDictionary[taskTypes];
                if (dic != null && dic.Count > 0)
                {
                    list.Add(CreatTile(taskTypes));
                    foreach (KeyValuePair<int, TaskData> pair in dic)
                    {
                        TaskItemData item = CreatTask(pair.Value.TaskID, pair.Value.TaskState);
                        if (!item.IsTileItem)
                        {
                            // The matching item is kept as the current task; if the same ID showed
                            // up in more than one group, the last match would win.
                            if (item.TaskID.Equals(CurTaskID))
                            {
                                CurTaskItem = item;
                            }
                        }

                        list.Add(item);
                        // FirstItem is set once, to the first non-title item across all groups,
                        // because later calls see it as already set.
                        if (FirstItem == null && !item.IsTileItem)
                            FirstItem = item;
                    }
                }
            }
        }

        private TaskItemData CreatTile(TaskTypes task)
        {
            // Title rows use task ID -1 and the title flag, so they can never match a real task
            // ID.
            return new TaskItemData(-1, true, TaskDefine.TaskTile(task),false);
        }

        private TaskItemData CreatTask(int taskID, TaskStatusTypes taskStatus)
        {
            // The last argument is true only when the task's status is TASK_STATUS_CANSUBMIT.
            return new TaskItemData(taskID, false, TaskDefine.TaskName(taskID),(taskStatus == TaskStatusTypes.TASK_STATUS_CANSUBMIT));
        }
        public override bool Stop()
        {
            if (base.Stop())
            {
                // The current task ID is reset to 0 here, so a later Start only gets a specific
                // selection if it passes a new ID.
                CurrentTaskID = 0;
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShowHandler);
                mPanel.RemoveEventListener(TaskPanel.OnClickTaskItem, OnClickTaskItemHandler);
                mPanel.RemoveEventListener(TaskPanel.FinishTask, OnFinishTaskHandler);
                mPanel.RemoveEventListener(TaskPanel.LocationTask, OnLocationTaskHandler); 
                mPanel.RemoveEventListener(TaskPanel.ExChangeTask, OnExChangeTask);
                mPanel.RemoveEventListener(TaskPanel.ShowHeoItem, OnShowHeoItem);

                API.Event.Remove(EventDefine.OnTaskRecordChange, OnTaskRecordChange);
                Helper.GUI.HidePanel<TaskPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Each cached task type is destroyed before the cache is cleared, and null entries
                // stored by GetTaskType are skipped.
                foreach (KeyValuePair<int, TaskTypeBase> pair in dictionary)
                {
                    if (pair.Value != null)
                    {
                        pair.Value.Destroy();
                    }
                }
                dictionary.Clear();


                Helper.GUI.DestroyPanel<TaskPanel>();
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

        //关闭事件
        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<TaskPanelService>();
        }
    }
}
