/*
 * Runs the task window: a vertical list of TaskItemCell rows, plus a detail area with the selected
 * task's description, target, award strip and action buttons. The panel only draws and raises
 * events. Row clicks, hero-head clicks, close, finish, goto and exchange go outward as IDs or task
 * data, and the caller answers with UpdateGrid, SetTaskDes, SetTaskAward and SetCurrentTask.
 * mCurrentTask holds the selected row and is shared by the button handlers. SetTaskAward compares
 * against mCurrentTask, so for a new selection it must be called before SetCurrentTask.
 */
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System.Collections;
using System.Collections.Generic;

using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Task;
using Civilization.GameLogic.Service;
using Civilization.Core.Event;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.UI
{
    public class TaskPanel : IPanel
    {
        /// <summary>
        /// These are the event IDs the panel raises. 10001 passes on a row click, 10002 carries the
        /// task ID to finish from either finish button, 10003 carries the TaskItemData to locate,
        /// 10004 carries the task ID to exchange, and 10005 carries a hero-head payload.
        /// </summary>
        public const int OnClickTaskItem = 10001;
        public const int FinishTask = 10002;
        public const int LocationTask = 10003;
        public const int ExChangeTask = 10004;
        public const int ShowHeoItem = 10005;
        public TaskPanel() : base("TaskPanel", true)
        {

        }
        private Button mClose;
        private Button mFinishNormalTaskButton;
        private Button mGotoButton;
        private Button mFinishTradeTaskButton;
        private Button mExchangeButton;
        private CText mTaskDes;   //描述 
        private CText mTargetDes; //目标
        private LoopVerticalScrollRect mLoopVerticalScrollRect;
        /// <summary>
        /// The selected row's data. It is null until SetCurrentTask first succeeds, and while it is
        /// null the button handlers send nothing.
        /// </summary>
        private TaskItemData mCurrentTask = null;
        private LoopHorizontalScrollRect loopHorizontal;
        private HorizontalLayoutGroup layoutGroup;
        /// <summary>
        /// This image sits on the award scroll rect. SetTaskAward turns its raycastTarget on only
        /// when the awards fill or overflow the visible width.
        /// </summary>
        private CImage mMaskImage;
        private CRawImage mBg;
        private CRawImage mMask;
        public override void OnStart()
        {
            // Bg and Mask are both given the same background image.
            mBg = GetChild<CRawImage>("Bg");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }
            mMask = GetChild<CRawImage>("Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }
            mClose = GetChild<Button>("Close");
            mClose.onClick.AddListener(OnClickCloseHandler);
            mFinishNormalTaskButton = GetChild<Button>("Task/FinishNormalTaskButton");
            mFinishNormalTaskButton.onClick.AddListener(OnClickFinishButtonHandler);
            mGotoButton = GetChild<Button>("Task/GotoButton");
            mGotoButton.onClick.AddListener(OnClickGotoButtonHandler);
            mFinishTradeTaskButton = GetChild<Button>("Task/FinshTradeTaskButton");
            mFinishTradeTaskButton.onClick.AddListener(OnFinishTradeButtonHandler);
            mExchangeButton = GetChild<Button>("Task/ExChangeButton");
            mExchangeButton.onClick.AddListener(OnExchangeButtonHandler);

            mTaskDes = GetChild<CText>("Task/TaskDescribe/TaskDes");
            mTargetDes = GetChild<CText>("Task/TaskTarget/TargetDes");

            mLoopVerticalScrollRect = GetChild<LoopVerticalScrollRect>("LoopVerticalScrollRect");
            if (mLoopVerticalScrollRect != null)
            {
                mLoopVerticalScrollRect.SelectedIndex = 0;
                mLoopVerticalScrollRect.SetCellClass<TaskItemCell>();
                mLoopVerticalScrollRect.AddEventListener(OnClickTaskItem, OnClickTaskItemHandler);
            }

            loopHorizontal = GetChild<LoopHorizontalScrollRect>("Task/TaskAward/LoopHorizontalScrollRect");
            loopHorizontal.SetCellClass<TaskAwardItem>();
            // Hero-head clicks from the award cells arrive through the strip and are re-tagged as
            // ShowHeoItem.
            loopHorizontal.AddEventListener( TaskAwardItem.ClickHeroHead, OnClickHeroItem);
            layoutGroup = GetChild<HorizontalLayoutGroup>("Task/TaskAward/LoopHorizontalScrollRect/Content");
            mMaskImage = GetChild<CImage>("Task/TaskAward/LoopHorizontalScrollRect");
            mRightTaskObj = GetChild("Task");
            // The detail area starts hidden, and SetTaskDes makes it visible.
            if (mRightTaskObj != null)
            {
                mRightTaskObj.SetActive(false);
            }
        }
        private void OnClickHeroItem(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent evt = bEvent as BubbleEvent;
                if (evt != null)
                {
                    DispatchEvent(new BubbleEvent(ShowHeoItem, evt.data));
                }
            }
        }
        /// <summary>
        /// Sends only the TaskID. SetCurrentTask shows this button only for unfinished, non-trade
        /// tasks with the exchange criteria.
        /// </summary>
        private void OnExchangeButtonHandler()
        {
            if (mCurrentTask != null)
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(mCurrentTask.TaskID);
                DispatchEvent(new UIEvent(ExChangeTask, store));
            }
        }
        /// <summary>
        /// Re-tags TaskItemCell's click with the panel's own 10001 and passes the VarStore holding
        /// the TaskItemData unchanged. The selection changes only when the caller later calls
        /// SetCurrentTask.
        /// </summary>
        private void OnClickTaskItemHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent evt = bEvent as BubbleEvent;
                if (evt != null)
                {
                    DispatchEvent(new BubbleEvent(OnClickTaskItem, evt.data));
                }
            }
        }
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
        }
        /// <summary>
        /// Clears before filling so the old rows are dropped. A null or empty list leaves the grid
        /// empty after RefillCells.
        /// </summary>
        public void UpdateGrid(List<TaskItemData> list)
        {
            if (mLoopVerticalScrollRect != null)
            {
                mLoopVerticalScrollRect.ClearCells();
                if (list != null && list.Count > 0)
                {
                    mLoopVerticalScrollRect.SetObjectsToFill(new ArrayList(list));
                }
                mLoopVerticalScrollRect.RefillCells();
            }
        }

        private GameObject mRightTaskObj = null;
        public void SetTaskDes(string TaskDes, string TaskTargetDes)
        {
            if (mRightTaskObj != null)
            {
                mRightTaskObj.SetActive(true);
            }
            if (mTaskDes != null)
            {
                mTaskDes.text = TaskDes;
            }
            if (mTargetDes != null)
            {
                mTargetDes.text = TaskTargetDes;
            }
        }
        /// <summary>
        /// Returns early when TaskID is already the current task, so selecting the same row again
        /// does not rebuild the strip.
        /// </summary>
        public void SetTaskAward(List<AwardItemCellData> list, int TaskID)
        {
            if (mCurrentTask != null && mCurrentTask.TaskID == TaskID)
            {
                return;
            }
            RectTransform rect = loopHorizontal.GetComponent<RectTransform>();
            if (rect == null)
            {
                return;
            }
            // Each award cell is treated as 100 units wide, so a strip 450 wide gives nMaxCnt 4.
            float width = rect.rect.width;
            int nMaxCnt = (int)(width / 100);
            int nHeroCnt = 0;
           

            loopHorizontal.ClearCells();
            if (list != null)
            {
                nHeroCnt = list.Count;
                loopHorizontal.SetObjectsToFill(new ArrayList(list));
            }
            loopHorizontal.RefillCells();
            float x = 0;
            // Example with width 450. Three awards give x = 225 − 150 = 75, which centers them
            // with the mask ignoring raycasts. Six awards give x = 225 − 200 = 25, and the mask
            // catches raycasts.
            if (nHeroCnt < nMaxCnt)//在居中,不可点击
            {
                x = width / 2 - nHeroCnt * 50;
                mMaskImage.raycastTarget = false;
            }
            else//剧左
            {
                x = width / 2 - nMaxCnt * 50;
                mMaskImage.raycastTarget = true;
            }
            // Clamped at 0 so a narrow strip never gets negative padding. The layout group's left
            // padding is what moves the content.
            x = x < 0 ? 0 : x;
            layoutGroup.padding.left = (int)x;
        }
        /// <summary>
        /// Moves the selection: clears IsSelect on the old task and redraws its cell, sets IsSelect
        /// on the new task and redraws it, stores the new task, then chooses which action buttons
        /// to show.
        /// </summary>
        public void SetCurrentTask( TaskItemData taskItem, TaskMainInfo taskMainInfo)
        {
            if (taskItem == null || taskMainInfo == null)
            {
                return;
            }
            if (mCurrentTask != null)
            {
                mCurrentTask.IsSelect = false;
                // GetItemCell finds only cells the scroll rect currently holds. A row that has no
                // cell keeps the flag in its data and draws it when it is next filled.
                TaskItemCell oldCell = GetItemCell(mCurrentTask.TaskID);
                if (oldCell != null)
                {
                    oldCell.SetData(mCurrentTask);
                }
            }
            if (taskItem != null)
            {
                taskItem.IsSelect = true;
                TaskItemCell newCell = GetItemCell(taskItem.TaskID);
                if (newCell != null)
                {
                    newCell.SetData(taskItem);
                }
            }

            mCurrentTask = taskItem;

            SearborneTradeDataService sbtservice = API.DataService.Get<SearborneTradeDataService>();
            // A task counts as trade if its type is TASK_TYPE_TRADE_HOUSE_TASK1, or if
            // SearborneTradeDataService has a TradeHouseNewTaskUID record for its TaskID.
            bool bTrade = taskMainInfo.Type == (int)TaskTypes.TASK_TYPE_TRADE_HOUSE_TASK1;

            if (!bTrade && mCurrentTask != null && sbtservice != null && sbtservice.mTradeHouseNewTaskUIDRec != null)
            {
                TradeHouseNewTaskUID rsd = sbtservice.mTradeHouseNewTaskUIDRec.GetDataByTaskUID(mCurrentTask.TaskID);
                if (rsd != null)
                {
                    bTrade = true;
                }
            }

            bool bExchangeble = taskMainInfo.CriteriaType == (int)TaskCriteriaTypes.TASK_CRITERIA_TYPE_EXCHANGE;
            bool bNeedLoc = taskMainInfo.NeedLoc;
            // Title rows leave the buttons as they were. A finished trade task shows only the
            // trade finish button, and a finished non-trade task shows only the normal one. An
            // unfinished task shows Goto when NeedLoc is set, and Exchange when it is non-trade
            // with the exchange criteria; for example, an unfinished trade task that needs a
            // location shows just Goto.
            if (!mCurrentTask.IsTileItem)
            {
                mFinishTradeTaskButton.gameObject.SetActive(bTrade && mCurrentTask.IsFinish);
                mFinishNormalTaskButton.gameObject.SetActive(!bTrade && mCurrentTask.IsFinish);
                mGotoButton.gameObject.SetActive(!(mCurrentTask.IsFinish) && bNeedLoc);
                mExchangeButton.gameObject.SetActive(!bTrade && !mCurrentTask.IsFinish && bExchangeble);
            }

        }
        /// <summary>
        /// Searches the live cells one by one for TaskID. Returns null when the list is missing or
        /// no current cell holds that ID.
        /// </summary>
        private TaskItemCell GetItemCell(int TaskID)
        {
            if (mLoopVerticalScrollRect != null)
            {
                TaskItemCell[] nlist = mLoopVerticalScrollRect.GetAllScrollBase<TaskItemCell>();
                if (nlist != null)
                {
                    foreach (TaskItemCell cell in nlist)
                    {
                        if (cell != null && cell.TaskID == TaskID)
                        {
                            return cell;
                        }
                    }
                }
            } 
            return null;
        }
        public override void OnHide()
        {
            base.OnHide();
        }
        /// <summary>
        /// Removes the listeners that OnStart added to the buttons and the hero-head listener on
        /// the strip, then clears both scroll rects before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnClickCloseHandler);
                mClose = null;
            }
            if (mFinishNormalTaskButton != null)
            {
                mFinishNormalTaskButton.onClick.RemoveListener(OnClickFinishButtonHandler);
                mFinishNormalTaskButton = null;
            }
            if (mGotoButton != null)
            {
                mGotoButton.onClick.RemoveListener(OnClickGotoButtonHandler);
                mGotoButton = null;
            }
            if (mFinishTradeTaskButton != null)
            {
                mFinishTradeTaskButton.onClick.RemoveListener(OnFinishTradeButtonHandler);
                mFinishTradeTaskButton = null;
            }
            if (mExchangeButton != null)
            {
                mExchangeButton.onClick.RemoveListener(OnExchangeButtonHandler);
                mExchangeButton = null;
            }
            if (mLoopVerticalScrollRect != null)
            {
                mLoopVerticalScrollRect.ClearCells();
            }
            if (loopHorizontal != null)
            {
                loopHorizontal.RemoveEventListener(TaskAwardItem.ClickHeroHead, OnClickHeroItem);
                loopHorizontal.ClearCells();
            }
            base.OnDestroy();
        }
        private void OnClickCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
        /// <summary>
        /// This handler and OnFinishTradeButtonHandler raise the same FinishTask event carrying the
        /// TaskID.
        /// </summary>
        private void OnClickFinishButtonHandler()
        {
            if (mCurrentTask != null)
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(mCurrentTask.TaskID);
                DispatchEvent(new UIEvent(FinishTask, store));
            }
            else
            {
                LogHelper.Log("mCurrentTask is null");
            }
        }
        private void OnClickGotoButtonHandler()
        {
            // Sends the whole TaskItemData, not just its ID.
            if (mCurrentTask != null)
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddObject(mCurrentTask);
                DispatchEvent(new UIEvent(LocationTask, store));
            }
        }
        private void OnFinishTradeButtonHandler()
        {
            if (mCurrentTask != null)
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(mCurrentTask.TaskID);
                DispatchEvent(new UIEvent(FinishTask, store));
            }
            else
            {
                LogHelper.Log("mCurrentTask is null");
            }
        }
    }
}
