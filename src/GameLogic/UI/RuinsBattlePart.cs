/*
 * Drives the ruins battle panel. It shows a horizontal list of era regions and two reward blocks:
 * the first ruins-battle daily task not yet rewarded, and the exploit reward from config entry 1.
 * Open asks the data service to cancel the red point, then runs UpdateUI. UpdateUI also re-runs on
 * each OnTaskRecordChange event registered in OnStart. The reward buttons either submit the chosen
 * daily task or send a ruins custom message. Clicking a region moves the world map to that
 * region's center, first switching scenes when the current scene is not MainScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Task;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.Manager;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Define;
namespace Civilization.GameLogic.UI
{
    public class RuinsBattlePart : ISubUI
    {
        /// <summary>
        /// Region center kept between the click and the deferred map move in
        /// OnEffectPlayCompleteReverse.
        /// </summary>
        private int mCenterX;
        private int mCenterY;
        /// <summary>
        /// Set by UpdateUI and read by OnClickObtainTodayTaskReward. It is not reset at the start
        /// of UpdateUI, so when no unrewarded task is found it keeps its earlier value.
        /// </summary>
        private TaskMainInfo mDailyTaskMainInfo = null;
        private LoopHorizontalScrollRect mRuinsScrollRect;
        private LoopHorizontalScrollRect mTodayTaskRewardScroll;
        private LoopHorizontalScrollRect mExploitRewardScroll;
        private CText mTodayTaskRewardTitle;
        private CText mExploitRewardTitle;
        private CButton mTodayTaskRewardBtn;
        private CButton mExploitRewardBtn;
        /// <summary>
        /// Its constraintCount is set to the number of reward blocks that have a reward.
        /// </summary>
        private UnityEngine.UI.CAutoGridLayoutGroup mRewardLayoutGroup;
        public RuinsBattlePart(GameObject go)
            : base(go)
        {
        }

        public override void OnStart()
        {
            base.OnStart();
            mRuinsScrollRect = this.GetChild<LoopHorizontalScrollRect>("ScrollRect");
            if (mRuinsScrollRect != null)
            {
                mRuinsScrollRect.SetCellClass<RuinsBattleScrollItem>();
                mRuinsScrollRect.AddEventListener(RuinsBattleScrollItem.RuinsBattleScrollItemBtnClick, OnRuinsBattleScrollItemBtnClick);
            }

            mTodayTaskRewardScroll = this.GetChild<LoopHorizontalScrollRect>("Reward/TodayReward/AwardScroll");
            if (mTodayTaskRewardScroll != null)
            {
                mTodayTaskRewardScroll.SetCellClass<TaskAwardItem>();
            }

            mExploitRewardScroll = this.GetChild<LoopHorizontalScrollRect>("Reward/ExploitReward/AwardScroll");
            if (mExploitRewardScroll != null)
            {
                mExploitRewardScroll.SetCellClass<TaskAwardItem>();
            }

            mTodayTaskRewardTitle = this.GetChild<CText>("Reward/TodayReward/imgTitleBg/Title");
            mExploitRewardTitle = this.GetChild<CText>("Reward/ExploitReward/imgTitleBg/Title");
            mTodayTaskRewardBtn = this.GetChild<CButton>("Reward/TodayReward/BtnGo");
            if (mTodayTaskRewardBtn != null)
            {
                mTodayTaskRewardBtn.onClick.AddListener(OnClickObtainTodayTaskReward);
            }

            mExploitRewardBtn = this.GetChild<CButton>("Reward/ExploitReward/BtnGo");
            if (mExploitRewardBtn != null)
            {
                mExploitRewardBtn.onClick.AddListener(OnClickObtainExploitTaskReward);
            }

            mRewardLayoutGroup = this.GetChild<CAutoGridLayoutGroup>("Reward");

            // Removed again in OnDestroy, so the panel refreshes on task changes only while it
            // exists.
            API.Event.Add(EventDefine.OnTaskRecordChange, OnTaskRecordChange);

        }

        private void OnTaskRecordChange(ObjectEvent oEvent)
        {
            UpdateUI();
        }

        public override void Open(VarStore store = null)
        {
            base.Open(store);
            RuinsBattleDataService openDataService = API.DataService.Get<RuinsBattleDataService>();
            if (openDataService != null)
            {
                // Opening the panel asks to clear the red point.
                openDataService.RequestCancelRedPoint();
            }
            UpdateUI();
        }

        private void UpdateUI()
        {
            RuinsBattleDataService dataService = API.DataService.Get<RuinsBattleDataService>();

            DEraRegionSer eraRegionSer = API.Serial.GetXmlSerializer<DEraRegionSer>();
            if (eraRegionSer != null)
            {
                List<DEraRegionInfo> regionlist = eraRegionSer.GetEraRegionInfo();
                if (regionlist != null)
                {
                    if (regionlist.Count > 4)//策划需求隐藏了体验区
                    {
                        // Keeps only the first four regions, removing from the end so indices do
                        // not shift. With 6 entries, indices 5 and then 4 are removed.
                        for (int i = regionlist.Count - 1; i >= 4; i--)
                        {
                            regionlist.RemoveAt(i);
                        }
                    }

                    if (mRuinsScrollRect != null)
                    {
                        mRuinsScrollRect.SetObjectsToFill(new ArrayList(regionlist));
                        mRuinsScrollRect.RefillCells();
                        mRuinsScrollRect.content.sizeDelta = new Vector2(mRuinsScrollRect.content.sizeDelta.x-0.01f, mRuinsScrollRect.content.sizeDelta.y);
                    }
                }
            }

            //日常任务奖励
            string todayTaskRewardStr = string.Empty;
            TaskMainSerializer taskMainSerializer = API.Serial.GetXmlSerializer<TaskMainSerializer>();
            TaskDataService taskDataService = API.DataService.Get<TaskDataService>();

            if (mTodayTaskRewardBtn != null)
            {
                // Disabled up front and enabled only when the chosen task is in the can-submit
                // state, so a missing task or service leaves it off.
                mTodayTaskRewardBtn.interactable = false;
            }

            if (mTodayTaskRewardScroll != null && taskDataService != null && taskMainSerializer != null)
            {
                int taskID = 0;
                Dictionary<int, Civilization.GameLogic.ServerData.TaskData> typeRecords = taskDataService.GetTaskData(TaskTypes.TASK_TYPE_RUINS_BATTLE);
                
                if (typeRecords != null && typeRecords.Count > 0)
                {
                    // Picks the first record, in dictionary enumeration order, that is not yet
                    // rewarded and has main info; the break stops after that one.
                    foreach (var item in typeRecords)
                    {
                        if (item.Value.TaskState != TaskStatusTypes.TASK_STATUS_REWARDED)
                        {
                            mDailyTaskMainInfo = taskMainSerializer.GetTaskMainInfo(item.Value.TaskID);
                            if (mDailyTaskMainInfo != null)
                            {
                                todayTaskRewardStr = mDailyTaskMainInfo.AwardID;

                                taskID = mDailyTaskMainInfo.TaskID;

                                // Fetches the live record by the info's type and ID, which feeds
                                // both the title text and the button state.
                                Civilization.GameLogic.ServerData.TaskData mDailyTaskMainData = taskDataService.GetTaskData(((TaskTypes)(mDailyTaskMainInfo.Type)), taskID);

                                TaskTypeBase mTaskTypeLogic = taskDataService.CreatTaskType(mDailyTaskMainInfo.CriteriaType);

                                if (mTaskTypeLogic != null && mDailyTaskMainData!=null)
                                {
                                    if (mTodayTaskRewardTitle!=null)
                                    {
                                        mTodayTaskRewardTitle.text = mTaskTypeLogic.ResolveCriteriaSingle(mDailyTaskMainData, mDailyTaskMainInfo); 
                                    }

                                    if (mTodayTaskRewardBtn!=null)
                                    {
                                        mTodayTaskRewardBtn.interactable = mDailyTaskMainData.TaskState == TaskStatusTypes.TASK_STATUS_CANSUBMIT;
                                    }
                                }

                                break;
                            }
                        }
                    }
                }

                // Cleared each update. The block's parent is shown only when a daily award ID was
                // found.
                mTodayTaskRewardScroll.ClearCells();

                if (!string.IsNullOrEmpty(todayTaskRewardStr))
                {
                    List<string> rewardArray = new List<string>();
                    rewardArray.Add(todayTaskRewardStr);
                    List<AwardItemCellData> rewardList = new List<AwardItemCellData>();
                    // GetAward turns the award ID strings into cell data for the scroll.
                    API.CommonUI.GetAward(rewardArray, ref rewardList);
                    mTodayTaskRewardScroll.SetObjectsToFill(new ArrayList(rewardList));
                    mTodayTaskRewardScroll.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    mTodayTaskRewardScroll.transform.parent.gameObject.SetActive(false);
                }
            }

            string exploitTaskRewardStr = string.Empty;
            DExploitRewardConfigSer exploitSer = API.Serial.GetXmlSerializer<DExploitRewardConfigSer>();
            if (exploitSer != null)
            {
                DExploitRewardConfigInfo exploitInfo = exploitSer.GetByType(1);
                if (exploitInfo!=null)
                {
                    // When no config is found this stays empty, and the list below then passes
                    // GetAward one empty string.
                    exploitTaskRewardStr = exploitInfo.RewardID.ToString();
                }

                if (mExploitRewardTitle!=null && dataService != null && exploitInfo != null)
                {
                    // The title is formatted with the player's current exploit first and the
                    // config's ExploitValue second.
                    mExploitRewardTitle.text = API.Text.GetUIString("UI_RuinsBattleExploitTask", dataService.RuinsBattleExploit.ToString(), exploitInfo.ExploitValue.ToString());
                }
            }

            if (mExploitRewardScroll != null)
            {
                List<string> rewardArray = new List<string>();
                rewardArray.Add(exploitTaskRewardStr);
                List<AwardItemCellData> rewardList = new List<AwardItemCellData>();
                API.CommonUI.GetAward(rewardArray, ref rewardList);
                mExploitRewardScroll.ClearCells();
                mExploitRewardScroll.SetObjectsToFill(new ArrayList(rewardList));
            }

            //设置奖励网格规模
            if (mRewardLayoutGroup!=null)
            {
                // Counts the blocks that have an award string, from 0 to 2. With both present the
                // grid gets 2 columns; with only the exploit reward it gets 1.
                int count = 0;
                if (!string.IsNullOrEmpty(todayTaskRewardStr))
                {
                    count++;
                }

                if (!string.IsNullOrEmpty(exploitTaskRewardStr))
                {
                    count++;
                }

                mRewardLayoutGroup.constraintCount = count;
                mRewardLayoutGroup.AutoLayout();
            }
        }

        public override void Close()
        {
            base.Close();
        }

        public override void OnDestroy()
        {
            // Mirrors each registration made in OnStart before the widgets are dropped.
            API.Event.Remove(EventDefine.OnTaskRecordChange, OnTaskRecordChange);

            if (mRuinsScrollRect != null)
            {
                mRuinsScrollRect.RemoveEventListener(RuinsBattleScrollItem.RuinsBattleScrollItemBtnClick, OnRuinsBattleScrollItemBtnClick);
                mRuinsScrollRect.ClearCells();
                mRuinsScrollRect = null;
            }

            if (mTodayTaskRewardScroll != null)
            {
                mTodayTaskRewardScroll.RemoveEventListeners();
                mTodayTaskRewardScroll.ClearCells();
                mTodayTaskRewardScroll = null;
            }

            if (mExploitRewardScroll != null)
            {
                mExploitRewardScroll.RemoveEventListeners();
                mExploitRewardScroll.ClearCells();
                mExploitRewardScroll = null;
            }

            if (mTodayTaskRewardBtn != null)
            {
                mTodayTaskRewardBtn.onClick.RemoveAllListeners();
                mTodayTaskRewardBtn = null;
            }

            if (mExploitRewardBtn != null)
            {
                mExploitRewardBtn.onClick.RemoveAllListeners();
                mExploitRewardBtn = null;
            }

            base.OnDestroy();
        }

        private void OnClickObtainTodayTaskReward()
        {
            //提交任务
            if (API.DataService.StateRunning<TaskDataService>() && mDailyTaskMainInfo != null)
            {
                TaskDataService taskDataService = API.DataService.Get<TaskDataService>();
                if (taskDataService != null)
                {
                    taskDataService.SubmitTask(mDailyTaskMainInfo.TaskID);
                }
            }
        }

        private void OnClickObtainExploitTaskReward()
        {
            // Sends a ruins custom message with a single int argument; no reply is handled in this
            // class.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(5);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_RUINS, varStore);
        }

        private void OnRuinsBattleScrollItemBtnClick(BubbleEventBase bEvent)
        {
            // The activity panel is closed before the event data is checked, so it closes even
            // when the data is missing.
            API.UIService.Close<OperationActivityService>();

            BubbleEvent eventData = bEvent as BubbleEvent;
            if (eventData != null && eventData.data != null)
            {
                // The region info is expected as object 0 of the bubbled event data.
                DEraRegionInfo eraInfo = eventData.data.GetObject(0) as DEraRegionInfo;
                if (eraInfo != null)
                {
                    mCenterX = eraInfo.CenterX;
                    mCenterY = eraInfo.CenterY;
                    API.UIService.Close<ResearchPanelService>();
                    if (API.Scene.CurSceneType != SceneManager.SceneType.MainScene)
                    {
                        API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y, null, null);
                        // The map move waits for this event, because the scene switch runs first.
                        // The handler removes itself, so one click moves the map once.
                        API.Event.Add(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
                    }
                    else
                    {
                        //发起队列，进入遗迹战场需要摄像机先缩放
                        WorldMapManager.Instance.OnWorldMapGotoPos(eraInfo.CenterX, eraInfo.CenterY);
                    }
                }
            }
        }

        private void OnEffectPlayCompleteReverse(ObjectEvent oEvent)
        {
            // Unsubscribes before moving, so later effect events leave the map alone.
            API.Event.Remove(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
            WorldMapManager.Instance.OnWorldMapGotoPos(mCenterX, mCenterY);
        }
    }
}
