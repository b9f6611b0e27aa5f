/*
 * Runs the lower-left corner of the main panel: an alliance report tip, an army notice tip, the
 * chat button and two task tip slots. OnStart finds each widget by path under the parent node and
 * wires its click handler. After that, outside code pushes data in through SetArmyTip,
 * HideFightArmyTip, ShowTask and OnGuildAttacted. A task slot click runs OnSelectedTask on the
 * TaskMainInfo last given to that slot, which submits the task, locates it, shows a guide or opens
 * a panel found by reflection. Chat clicks are forwarded from this part under the same event id.
 */
using System.Collections.Generic;
using System.Reflection;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Delegate;

using Civilization.Core.Var;

using Civilization.GameLogic.Manager;

using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Task;
using Civilization.GameLogic.Xml.Serializer;

using Civilization.GameLogic;
namespace Civilization.GameLogic.UI
{
    public class LeftBottomMainPart : BaseMainPart
    {
        /// <summary>
        /// The same id is used in both directions: the chat widget raises it to this part's
        /// listener, and OnClickChatHanlder dispatches it again to this part's own listeners.
        /// </summary>
        private const int ChatEventId = 299;

        private Button mBtnReportTip;
        private CText mReportText;

        private Button mBtnFightNotice;
        private CText mTextFightNoticeCount;
        
        private MainPanelChat chat;
        
        private GameObject mObjTips1;
        public CText mTextContentTips1;
        public Button btnChooseTips1;
        private GameObject mFinishEffectTips1;

        private GameObject mObjTips2;
        public CText mTextContentTips2;
        public Button btnChooseTips2;
        private GameObject mFinishEffectTips2;
        
        /// <summary>
        /// 军队列表数据，点击弹窗使用
        /// </summary>
        private List<FightArmyItemData> mFightArmyList;
        
        /// <summary>
        /// These hold the last task shown in each slot. ShowTask overwrites a slot only when it is
        /// given a non-null info, so a hidden slot keeps its previous task.
        /// </summary>
        private TaskMainInfo mTaskMainInfo1;
        private TaskMainInfo mTaskMainInfo2;
        
        public LeftBottomMainPart() {}

        public override void OnStart(Transform fFatherNodeTrans, Canvas canvas)
        {
            // The base call must run first so the world and main-city nodes are fetched; every
            // path below is relative to the same parent.
            base.OnStart(fFatherNodeTrans, canvas);

            mReportText = API.UITools.GetChild<CText>("Tipper/ReportTip/Text",fFatherNodeTrans.gameObject);
            mBtnReportTip = API.UITools.GetChild<Button>("Tipper/ReportTip",fFatherNodeTrans.gameObject);

            if (mBtnReportTip != null)
            {
                mBtnReportTip.onClick.AddListener(OnClickReportTip);
                // Both tips start hidden; OnGuildAttacted and SetArmyTip reveal them later.
                mBtnReportTip.gameObject.SetActive(false);
            }

            mBtnFightNotice = API.UITools.GetChild<Button>("Tipper/ArmyTip",fFatherNodeTrans.gameObject);

            if (mBtnFightNotice != null)
            {
                mBtnFightNotice.onClick.AddListener(OnClickArmyTip);
                mBtnFightNotice.gameObject.SetActive(false);
            }
            
            mTextFightNoticeCount = API.UITools.GetChild<CText>("Tipper/ArmyTip/Text",fFatherNodeTrans.gameObject);
            
            chat = new MainPanelChat(API.UITools.GetChild("TalkButton", fFatherNodeTrans.gameObject));
            // The chat button is visible only if the chat function switch is on at start; each
            // click is checked against the switch again in OnClickChatHanlder.
            chat.gameObject.SetActive(API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_CHAT));
            chat.AddEventListener(ChatEventId, OnClickChatHanlder);

            // In each slot, the bg child is the clickable button, its Text child holds the task
            // description, and the Effect_UI_Task sibling marks a task that is ready to submit.
            mObjTips1 = API.UITools.GetChild("Tipper/TaskTips/Item1", fFatherNodeTrans.gameObject);
            mTextContentTips1 = API.UITools.GetChild<CText>("Tipper/TaskTips/Item1/bg/Text", fFatherNodeTrans.gameObject);
            btnChooseTips1 = API.UITools.GetChild<Button>("Tipper/TaskTips/Item1/bg",fFatherNodeTrans.gameObject);
            mFinishEffectTips1 = API.UITools.GetChild("Tipper/TaskTips/Item1/Effect_UI_Task",fFatherNodeTrans.gameObject);
           
            btnChooseTips1.onClick.AddListener(OnSelectedTask1);
           
            mObjTips2 = API.UITools.GetChild("Tipper/TaskTips/Item2", fFatherNodeTrans.gameObject);
            mTextContentTips2 = API.UITools.GetChild<CText>("Tipper/TaskTips/Item2/bg/Text", fFatherNodeTrans.gameObject);         
            btnChooseTips2= API.UITools.GetChild<Button>("Tipper/TaskTips/Item2/bg",fFatherNodeTrans.gameObject);
            mFinishEffectTips2 = API.UITools.GetChild("Tipper/TaskTips/Item2/Effect_UI_Task",fFatherNodeTrans.gameObject);

            btnChooseTips2.onClick.AddListener(OnSelectedTask2);
        }
        private void OnSelectedTask1()
        {
            // The slot stays null until ShowTask has given it a task, so a click before that is
            // only logged.
            if (mTaskMainInfo1 == null)
            {
                LogHelper.Log(API.StringHelper.StringBuilder("TaskMainInfo1 is null"));
                return;
            }
            OnSelectedTask(mTaskMainInfo1);
        }
        
        private void OnSelectedTask2()
        {
            if (mTaskMainInfo2 == null)
            {
                LogHelper.Log(API.StringHelper.StringBuilder("TaskMainInfo2 is null"));
                return;
            }
            OnSelectedTask(mTaskMainInfo2);
        }
        
        /// <summary>
        /// Picks one action per click, tried in order. If the task can be submitted, it is
        /// submitted. Otherwise, while a beginner guide is running, the task is only located.
        /// Otherwise, if there is a client guide id, that guide is shown, the task is located if
        /// needed and the configured panel is opened. With no guide id, the configured panel is
        /// opened, or the task is located when no panel is configured.
        /// </summary>
        private void OnSelectedTask(TaskMainInfo info)
        {
            // Nothing happens while the task service is not running, because the task state cannot
            // be read.
            if (!API.DataService.StateRunning<TaskDataService>())
            {
                LogHelper.Log(API.StringHelper.StringBuilder("TaskDataService Not Runing"));
                            
                return;
            }

            //检测是否有此任务
            TaskData taskData = API.DataService.Get<TaskDataService>().GetTaskData((TaskTypes)info.Type, info.TaskID);

            if (taskData == null)
            {
                LogHelper.LogError(API.StringHelper.StringBuilder("Cant load TaskData by   TaskType:",info.Type,"\tTaskID:",info.TaskID));
                return;
            }
            //此任务可以提交
            if (taskData.TaskState == TaskStatusTypes.TASK_STATUS_CANSUBMIT)
            {
                API.DataService.Get<TaskDataService>().SubmitTask(info.TaskID);
            }
            else
            {
                //检查是否存在新手指引需要进行
                GuideDataService guideDataService = API.DataService.Get<GuideDataService>();
                
                if ((guideDataService != null) && (guideDataService.HasGuide()))
                {//新手指引消息优先
                    // During a running guide, the task is located only when it asks for location
                    // and has a positive Position; panels and client guides are skipped.
                    if (info.NeedLoc && info.Position > 0)
                    {
                        TaskTypeBase taskTypeBase = API.DataService.Get<TaskDataService>().CreatTaskType(info.CriteriaType);

                        if (taskTypeBase != null)
                        {
                            taskTypeBase.LocationTask(info);
                        }
                    }
                }
                else
                {
                    //检查是否有需要开启的指引
                    if (info.ClientGuideID != 0)
                    {//显示指引对话
                        if (guideDataService != null)
                        {
                            guideDataService.ShowGuide(info.ClientGuideID, false);
                        }

                        if (info.NeedLoc)
                        {
                            TaskTypeBase taskTypeBase = API.DataService.Get<TaskDataService>().CreatTaskType(info.CriteriaType);

                            if (taskTypeBase != null)
                            {
                                taskTypeBase.LocationTask(info);
                            }
                        }
                        //如果有后续界面则打开
                        if (!string.IsNullOrEmpty(info.PanelName))
                        {
                            // PanelName is a comma-separated list and only its first entry is
                            // used, as a class name in Civilization.GameLogic.Service. For
                            // example, "TaskPanelService,Foo" builds the type name
                            // Civilization.GameLogic.Service.TaskPanelService.
                            string[] allPanel = API.StringHelper.Split(info.PanelName, ',', StringSplitOptions.RemoveEmptyEntries);
                            string panelType = allPanel[0];
                            string typeName = API.StringHelper.StringBuilder("Civilization.GameLogic.Service.", panelType);

                            // An instance is created only to get its Type for API.UIService.Open.
                            // If no class has that name, CreateInstance returns null and the click
                            // ends with an error log.
                            var instace =
                                Assembly.GetExecutingAssembly().CreateInstance(typeName);

                            if (instace == null)
                            {
                                LogHelper.LogError("Open Panel is Error! by PanelName=" + panelType);
                                return;
                            }

                            var type = instace.GetType();

                            // Only TaskPanelService gets arguments, a VarStore holding the task
                            // id; every other panel opens with null.
                            if (panelType.Equals("TaskPanelService")) //如果打开王位之争的界面，唯一判断
                            {
                                VarStore taskPanelVarStore = VarStore.CreateVarStore();
                                taskPanelVarStore.AddInt(info.TaskID);
                                API.UIService.Open(type, taskPanelVarStore);
                            }
                            else
                            {
                                API.UIService.Open(type, null);
                            }
                        }
                    }
                    else
                    {//跳转到目标功能界面
                        // With no client guide id, a configured panel takes precedence over
                        // locating; this panel branch mirrors the one used after a guide.
                        string[] temp = API.StringHelper.Split(info.PanelName, ',', StringSplitOptions.RemoveEmptyEntries);

                        if (temp.Length > 0)
                        {
                            string panelType = temp[0];
                            string typeName = API.StringHelper.StringBuilder("Civilization.GameLogic.Service.", panelType);
                           
                            var instace =
                                Assembly.GetExecutingAssembly().CreateInstance(typeName);
                            
                            if (instace == null)
                            {
                                LogHelper.LogError("Open Panel is Error! by PanelName=" + panelType);
                                return;
                            }
                            
                            var type = instace.GetType();
                            
                            if (panelType.Equals("TaskPanelService")) //如果打开王位之争的界面，唯一判断
                            {
                                VarStore taskPanelVarStore = VarStore.CreateVarStore();
                                taskPanelVarStore.AddInt(info.TaskID);
                                API.UIService.Open(type, taskPanelVarStore);
                            }
                            else
                            {
                                API.UIService.Open(type, null);
                            }
                        }
                        else
                        {
                            //是否需要定位
                            if (info.NeedLoc)
                            {
                                TaskTypeBase taskTypeBase = API.DataService.Get<TaskDataService>().CreatTaskType(info.CriteriaType);

                                if (taskTypeBase != null)
                                {
                                    taskTypeBase.LocationTask(info);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 点击聊天按钮
        /// </summary>
        private void OnClickChatHanlder(BubbleEventBase bEvent)
        {
            // The switch is read again on each click, so a click is not forwarded if chat was
            // turned off after start.
            if (API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_CHAT))
                DispatchEvent(new BubbleEvent(ChatEventId, null));
        }

        public override void OnShow(bool isWorldScene)
        {
            // The base call toggles the world and main-city nodes; chat then reopens with an empty
            // VarStore each time the part is shown.
            base.OnShow(isWorldScene);

            if(chat!=null)
                chat.Open(VarStore.CreateVarStore());
        }

        public override void OnHide()
        {
            base.OnHide();

            // Paired with the Open in OnShow, so chat is closed whenever the part is hidden.
            if (chat != null)
                chat.Close();
        }

        public override void OnDestroy()
        {
            // Each listener is removed before its field is nulled, since after that the widget can
            // no longer be reached. The base call comes last because it clears the parent and node
            // fields.
            if (chat != null)
            {
                chat.RemoveEventListener(ChatEventId, OnClickChatHanlder);
                chat.OnDestroy();
                chat = null;
            }

            if (mBtnFightNotice != null)
            {
                mBtnFightNotice.onClick.RemoveListener(OnClickArmyTip);
                mBtnFightNotice = null;
            }
            
            if (btnChooseTips1 != null)
            {
                btnChooseTips1.onClick.RemoveListener(OnSelectedTask1);
                btnChooseTips1 = null;
            }

            if(btnChooseTips2 != null)
            {
                btnChooseTips2.onClick.RemoveListener(OnSelectedTask2);
                btnChooseTips2 = null;
            }

            base.OnDestroy();
        }
        
        private void OnClickReportTip()
        {
            // Opens the alliance battle panel with no arguments.
            API.UIService.Open<AllianceBattlePanelService>(null);
        }
        
        /**
         * 提示箭头点击
         */
        public void OnClickArmyTip()
        {
            // Passes the list stored by the last SetArmyTip call, which is still null if
            // SetArmyTip has not been called yet.
            VarStore tempStore = VarStore.CreateVarStore();
            tempStore.AddObject(mFightArmyList);
            API.UIService.Open<FightNoticePanelService>(tempStore);
        }
        
        public void SetArmyTip(List<FightArmyItemData> list)
        {
            if (mTextFightNoticeCount != null)
            {
                // The label shows the number of armies; for example, a list of 3 entries shows
                // "3".
                mTextFightNoticeCount.text = list.Count.ToString();
                
            }
            // The tip is shown whatever the list size, including for an empty list, and the list
            // is kept for the next click.
            mBtnFightNotice.gameObject.SetActive(true);
            mFightArmyList = list;
        }

        public void HideFightArmyTip()
        {
            mBtnFightNotice.gameObject.SetActive(false);
            
        }
        
        /// <summary>
        /// Each slot is shown and filled only for a non-null info; a null info hides its slot
        /// without clearing the stored task.
        /// </summary>
        public void ShowTask(TaskMainInfo info1,TaskMainInfo info2)
        {
            if (info1 != null)
            {
                mTaskMainInfo1 = info1;
                mObjTips1.SetActive(true);
                SetData1(info1);
            }
            else
            {
                mObjTips1.SetActive(false);
            }

            if (info2 != null)
            {
                mTaskMainInfo2 = info2;
                mObjTips2.SetActive(true);
                SetData2(info2);
            }
            else
            {
                mObjTips2.SetActive(false);
            }
        }
        
        /// <summary>
        /// Refreshes slot 1's text and finish effect. Nothing changes, and the previous text stays,
        /// when the task service isn't running, the task data is missing or no criteria type object
        /// can be created.
        /// </summary>
        public void SetData1(TaskMainInfo mItem)
        {
            if(!API.DataService.StateRunning<TaskDataService>())
                return;

            TaskData taskData = API.DataService.Get<TaskDataService>().GetTaskData((TaskTypes)mItem.Type, mItem.TaskID);

            if (taskData != null)
            {
                TaskTypeBase taskTypeBase = API.DataService.Get<TaskDataService>().CreatTaskType(mItem.CriteriaType);

                if (taskTypeBase != null)
                {
                    // The effect shows only for a task that can be submitted, the same state in
                    // which a click on the slot submits it.
                    mFinishEffectTips1.SetActive(taskData.TaskState == TaskStatusTypes.TASK_STATUS_CANSUBMIT);
                    mTextContentTips1.text = taskTypeBase.ResolveCriteriaSingle(taskData, mItem);
                }
            }
        }

        /// <summary>
        /// Does the same as SetData1, but for slot 2's widgets.
        /// </summary>
        public void SetData2(TaskMainInfo mItem)
        {
            if (!API.DataService.StateRunning<TaskDataService>())
                return;
            
            TaskData taskData = API.DataService.Get<TaskDataService>().GetTaskData((TaskTypes)mItem.Type, mItem.TaskID);

            if (taskData != null)
            {
                TaskTypeBase taskTypeBase = API.DataService.Get<TaskDataService>().CreatTaskType(mItem.CriteriaType);

                if (taskTypeBase != null)
                {
                    mFinishEffectTips2.SetActive(taskData.TaskState == TaskStatusTypes.TASK_STATUS_CANSUBMIT);
                    mTextContentTips2.text = taskTypeBase.ResolveCriteriaSingle(taskData, mItem);
                }
            }
        }

        /// <summary>
        /// Takes an attack count. A count of 0 or less hides the report tip, 1 shows the tip
        /// without a number, and 2 or more also shows the count (for example, 3 shows "3"). The
        /// text is written in every case.
        /// </summary>
        public void OnGuildAttacted(int guildAttacted)
        {
            this.mBtnReportTip.gameObject.SetActive(guildAttacted>0);
            this.mReportText.gameObject.SetActive(guildAttacted>1);
            this.mReportText.text = guildAttacted.ToString();
        }
    }
}
