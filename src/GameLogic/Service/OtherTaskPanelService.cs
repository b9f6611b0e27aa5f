/*
 * Runs the secondary task panel. It lists unrewarded grow and conquer tasks taken from
 * TaskDataService and submits the one the player picks. Start shows the panel, hooks its close,
 * select, show and submit events, subscribes to the global task-record change event and rebuilds
 * the four-entry list of task-type tabs. The show event fills the tabs and opens on the grow tab
 * unless no grow task is visible. Select events and record changes rebuild one tab's list through
 * Select, and submit events forward the chosen task id to TaskDataService. Stop unhooks the panel
 * events and hides the panel, but the record-change subscription is dropped only in Destroy.
 */
using System.Collections.Generic;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Core.Event;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Task;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    public class OtherTaskPanelService : BaseService
    {
        private OtherTaskPanel mPanel;
        /// <summary>
        /// Tab definitions handed to the panel, in the order grow, conquer, the TaskTypeID3 entry
        /// with no task type, and the seven-day login entry. The list is rebuilt on each Start.
        /// </summary>
        private List<TaskTypeData> arr;
        public OtherTaskPanelService()
            : base()
        { }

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
                this.mPanel = Helper.GUI.ShowPanel<OtherTaskPanel>(varStore);

                // If ShowPanel returned null, no panel events are hooked, but the tab list and the
                // global subscription below are still set up.
                if (mPanel != null)
                {
                    this.mPanel.AddEventListener(EventDefine.OtherTaskPanelEventClose, OnCloseHandler);
                    this.mPanel.AddEventListener(EventDefine.OtherTaskPanelEventSelect, OnSelectHandler);
                    this.mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnShowHandler);
                    this.mPanel.AddEventListener(EventDefine.OtherTaskPanelEventSubmit, OnSubmitTask);
                }

                // Added in Start but removed only in Destroy, so this handler can still fire after
                // Stop. The null check in OnTaskRecordChange keeps it from touching a panel that
                // Stop has dropped.
                API.Event.Add(Civilization.Launch.Event.EventDefine.OnTaskRecordChange, OnTaskRecordChange);
                arr = new List<TaskTypeData>();
                arr.Add(new TaskTypeData(TaskTypeID.TaskTypeID1, TaskTypes.TASK_TYPE_GROW));
                arr.Add(new TaskTypeData(TaskTypeID.TaskTypeID2, TaskTypes.TASK_TYPE_CONQUER));
                arr.Add(new TaskTypeData(TaskTypeID.TaskTypeID3, TaskTypes.TASK_TYPE_NONE));

                arr.Add(new TaskTypeData(TaskTypeID.SEVENDAYTASK, TaskTypes.TASK_TYPE_SEVEN_LOGIN));

                return true;
            }
            return false;
        }

        /// <summary>
        /// Expects the first object of the event data to be an OtherTaskData. A payload of another
        /// type, an empty payload or a stopped TaskDataService leaves the event ignored.
        /// </summary>
        private void OnSubmitTask(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                UIEvent uI = bEvent as UIEvent;
                if (uI != null && uI.data != null && uI.data.GetCount() > 0)
                {
                    OtherTaskData taskdata = uI.data.GetObject(0) as OtherTaskData;
                    if (taskdata != null && API.DataService.StateRunning <TaskDataService>())
                    {
                        TaskDataService taskservice = API.DataService.Get<TaskDataService>();
                        if (taskservice != null)
                        {
                            taskservice.SubmitTask(taskdata.TaskID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A change to task records resets the tab UI, then rebuilds the list for whichever tab the
        /// panel reports as current, so the shown tasks follow their new states.
        /// </summary>
        private void OnTaskRecordChange(ObjectEvent oEvent)
        {
            if (mPanel != null)
            {
                mPanel.InitTaskTypeUI(null, 0);
                Select(mPanel.GetCurrentIndex());
            }
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                this.mPanel.RemoveEventListener(EventDefine.OtherTaskPanelEventClose, OnCloseHandler);
                this.mPanel.RemoveEventListener(EventDefine.OtherTaskPanelEventSelect, OnSelectHandler);
                this.mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnShowHandler);
                mPanel.RemoveEventListener(EventDefine.OtherTaskPanelEventSubmit, OnSubmitTask);
                Helper.GUI.HidePanel<OtherTaskPanel>();
                this.mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<OtherTaskPanel>();
                // Removing the global subscription here rather than in Stop keeps it alive across
                // Stop and Start cycles until the service is destroyed.
                API.Event.Remove(Civilization.Launch.Event.EventDefine.OnTaskRecordChange, OnTaskRecordChange);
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
            API.UIService.Close<OtherTaskPanelService>();
        }

        /// <summary>
        /// Builds the visible grow-task list only to choose the starting tab. Index 0 opens the
        /// grow tab, but if no grow task survives the filters below, index 1 opens the conquer tab
        /// instead.
        /// </summary>
        private void OnShowHandler(BubbleEventBase bEvent)
        {
            int index = 0;
            TaskDataService db = API.DataService.Get<TaskDataService>();

            // This local list hides the arr field. Only its Count is used, while the panel
            // receives the field's tab list.
            List<OtherTaskData> arr = new List<OtherTaskData>();

            if (db != null)
            {
                // The type is fixed to grow here, so the visible count reflects grow tasks only.
                TaskTypes taskType = TaskTypes.TASK_TYPE_GROW;
                if (db.TaskDictionary.ContainsKey(taskType))
                {
                    Dictionary<int, ServerData.TaskData> taskTypeDic = db.TaskDictionary[taskType];
                    if (taskTypeDic != null && taskTypeDic.Count > 0)
                    {
                        foreach (KeyValuePair<int, ServerData.TaskData> kp in taskTypeDic)
                        {
                            TaskMainInfo info = db.GetTaskMainInfo(kp.Value.TaskID);

                            if (info == null)
                            {
                                continue;
                            }

                            TaskTypeBase basd = db.CreatTaskType(info.CriteriaType);
                            if (basd == null)
                            {
                                continue;
                            }

                            GetAwardState award = GetAwardState.ACT_AWARD_STATE_UNKOWN;
                            if (kp.Value.TaskState == TaskStatusTypes.TASK_STATUS_REWARDED)
                            {
                                award = GetAwardState.ACT_AWARD_STATE_GOT;
                            }
                            else if (kp.Value.TaskState == TaskStatusTypes.TASK_STATUS_CANSUBMIT)
                            {
                                award = GetAwardState.ACT_AWARD_STATE_CAN;
                            }
                            else
                            {
                                award = GetAwardState.ACT_AWARD_STATE_CANNOT;
                            }

                            // Tasks already rewarded are dropped, leaving only those that can or
                            // cannot yet be submitted.
                            if (award == GetAwardState.ACT_AWARD_STATE_UNKOWN || award == GetAwardState.ACT_AWARD_STATE_GOT)
                            {
                                continue;
                            }
                            OtherTaskData data = new OtherTaskData(kp.Value.TaskID,
                            basd.ResolveCriteriaSingle(kp.Value, info), info.AwardID, award);
                            if (taskType == TaskTypes.TASK_TYPE_GROW)
                            {
                                // A grow task counts once the role's world task index has reached
                                // its world type. With index 2, world types 1 and 2 pass and 3
                                // does not.
                                if (info.WorldType <= API.Role.WorldTaskIndex)
                                {
                                    arr.Add(data);
                                }
                            }
                            else if (taskType == TaskTypes.TASK_TYPE_CONQUER)
                            {
                                if (info.WorldType == API.Role.WorldTaskIndex)
                                {
                                    arr.Add(data);
                                }
                            }
                            else
                            {
                                arr.Add(data);
                            }
                        }
                    }
                }
            }

            // Example: if all three grow tasks are rewarded, the list is empty, so the panel opens
            // on tab 1.
            if (arr.Count == 0)
            {
                index = 1;
            }
            mPanel.InitTaskTypeUI(this.arr, index);
        }

        private void OnSelectHandler(BubbleEventBase bEvent)
        {
            UIEvent ui = bEvent as UIEvent;
            if (ui != null && ui.data != null)
            {
                // The next int of the event payload is the tab index passed to Select.
                int index = ui.data.GetInt();
                Select(index);
            }
        }

        /// <summary>
        /// Rebuilds the task list for one tab. Index 0 maps to grow tasks, 1 to conquer tasks, and
        /// any other index to TASK_TYPE_NONE, whose tasks are listed without a world filter when
        /// the dictionary holds that key. A task without main info or without a criteria handler
        /// for its CriteriaType is skipped. The result is pushed to the panel with FreshTaskUI.
        /// </summary>
        private void Select(int index)
        {
            List<OtherTaskData> arr = new List<OtherTaskData>();
            if (API.DataService.StateRunning<TaskDataService>())
            {
                TaskDataService db = API.DataService.Get<TaskDataService>();
                if (db != null)
                {
                    TaskTypes taskType = TaskTypes.TASK_TYPE_NONE;
                    if (index == 0)
                    {
                        taskType = TaskTypes.TASK_TYPE_GROW;
                    }
                    else if (index == 1)
                    {
                        taskType = TaskTypes.TASK_TYPE_CONQUER;
                    }
                    if (db.TaskDictionary.ContainsKey(taskType))
                    {
                        Dictionary<int, ServerData.TaskData> taskTypeDic = db.TaskDictionary[taskType];
                        if (taskTypeDic != null && taskTypeDic.Count > 0)
                        {
                            foreach (KeyValuePair<int, ServerData.TaskData> kp in taskTypeDic)
                            {
                                TaskMainInfo info = db.GetTaskMainInfo(kp.Value.TaskID);

                                if (info == null)
                                {
                                    continue;
                                }

                                TaskTypeBase basd = db.CreatTaskType(info.CriteriaType);
                                if (basd == null)
                                {
                                    continue;
                                }

                                // REWARDED maps to GOT, CANSUBMIT to CAN and every other state to
                                // CANNOT. GOT tasks are skipped below, so rewarded tasks never
                                // appear.
                                GetAwardState award = GetAwardState.ACT_AWARD_STATE_UNKOWN;
                                if (kp.Value.TaskState == TaskStatusTypes.TASK_STATUS_REWARDED)
                                {
                                    award = GetAwardState.ACT_AWARD_STATE_GOT;
                                }
                                else if (kp.Value.TaskState == TaskStatusTypes.TASK_STATUS_CANSUBMIT)
                                {
                                    award = GetAwardState.ACT_AWARD_STATE_CAN;
                                }
                                else
                                {
                                    award = GetAwardState.ACT_AWARD_STATE_CANNOT;
                                }

                                if (award == GetAwardState.ACT_AWARD_STATE_UNKOWN || award == GetAwardState.ACT_AWARD_STATE_GOT)
                                {
                                    continue;
                                }
                                // The second constructor argument comes from the criteria handler
                                // created for the task's CriteriaType, applied to the server
                                // record and its main info.
                                OtherTaskData data = new OtherTaskData(kp.Value.TaskID,
                                basd.ResolveCriteriaSingle(kp.Value, info), info.AwardID, award);
                                if (taskType == TaskTypes.TASK_TYPE_GROW)
                                {
                                    if (info.WorldType <= API.Role.WorldTaskIndex)
                                    {
                                        arr.Add(data);
                                    }
                                }
                                else if (taskType == TaskTypes.TASK_TYPE_CONQUER)
                                {
                                    // Conquer tasks need an exact match. With world task index 2,
                                    // a task of world type 1 is hidden here, although on the grow
                                    // tab it would show.
                                    if (info.WorldType == API.Role.WorldTaskIndex)
                                    {
                                        arr.Add(data);
                                    }
                                }
                                else
                                {
                                    arr.Add(data);
                                }
                            }
                        }
                    }
                }
                // This sits inside the running check. A stopped TaskDataService leaves the panel
                // untouched, while a running one with no matching tasks pushes an empty list.
                if (mPanel != null)
                {
                    mPanel.FreshTaskUI(arr);
                }
            }
        }
    }
}
