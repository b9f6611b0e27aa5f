/*
 * Holds the data types and cell views behind the task screen. TaskTypeData pairs a tab ID with a
 * task type and feeds TaskTypeScrollRectCell, which draws a tab's name, selected sprite and red
 * point and bubbles its index up when clicked. OtherTaskData holds one task's text, award ID and
 * claim state and feeds TaskScrollRectCell. That cell fills an inner horizontal award list, styles
 * the claim button by state, and re-raises the inner list's drag, scroll and item-click events
 * under its own IDs for the enclosing panel.
 */
using Civilization.Lanuch.Serializer;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.Interface;
using Civilization.Core.Net;
using Civilization.Core.Var;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Task;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.Event;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.RedPoint;
namespace Civilization.GameLogic.UI
{
    public class TaskTypeData
    {
        /// <summary>
        /// ID selects the tab label in SetData; mTaskTypes selects which red-point source
        /// UpdateRedpoint consults.
        /// </summary>
        public TaskTypeID ID;
        public TaskTypes mTaskTypes;

        public TaskTypeData(TaskTypeID id, TaskTypes type)
        {
            ID = id;
            mTaskTypes = type;
        }
    }

    public class OtherTaskData
    {
        public OtherTaskData(int taskID, string target, string awardid, GetAwardState get)
        {
            TaskID = taskID;
            TaskTarget = target;
            AwardID = awardid;
            AwardState = get;
        }

        public int TaskID { get; private set; }

        public string TaskTarget { get; private set; }

        public string AwardID { get; private set; }

        /// <summary>
        /// 记录该项是否已领取
        /// </summary>
        public GetAwardState AwardState { get; set; }
    }


    public class TaskScrollRectCell : ScrollCellBase
    {
        // 点击某一个任务
        public const int OnClickTaskItem = 20001;
        // 点击某一个item
        public const int ShowHeoItem = 20002;

        //拖入
        public const int OnBeginDragEventID = 20003;
        //拖出
        public const int OnEndDragEventID = 20004;
        //拖着走
        public const int OnDragEventID = 20005;
        //往左 跟往右滑动只会会进来一次
        public const int OnScrollEventID = 20006;

        private CText mTaskDes;

        CButton mGetAwardBtn;

        LoopHorizontalScrollRect loopHorizontal;

        CImage cImage;

        CText BtnTex;


        public override void Init()
        {
            mTaskDes = GetChild<CText>("imgTitleBg/Title");
            mGetAwardBtn = GetChild<CButton>("BtnGo");
            // The button and cImage are the same BtnGo object; turning cImage.raycastTarget off
            // stops the button from receiving clicks.
            cImage = GetChild<CImage>("BtnGo");
            mGetAwardBtn.onClick.AddListener(OnSubmitTask);

            loopHorizontal = GetChild<LoopHorizontalScrollRect>("AwardScroll");
            loopHorizontal.SetCellClass<ActivityAwardLoopScrollItem>();
            // Drag and scroll from the award list are re-raised as 20003 to 20006 so the panel can
            // pass them to the outer vertical list; event 1001 from the list becomes ShowHeoItem.
            loopHorizontal.AddEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
            loopHorizontal.AddEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
            loopHorizontal.AddEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
            loopHorizontal.AddEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);
            loopHorizontal.AddEventListener(1001, OnClickHandler);

            BtnTex = GetChild<CText>("BtnGo/Text");

        }

        public override void SetData(object value)
        {
            base.SetData(value);

            OtherTaskData data = value as OtherTaskData;
            if (data != null)
            {
                mTaskDes.text = data.TaskTarget;

                // With an empty AwardID nothing below runs, so neither the award list nor the
                // button is updated.
                if (!string.IsNullOrEmpty(data.AwardID))
                {
                    List<string> showAwardids = new List<string>();
                    showAwardids.Add(data.AwardID);

                    List<AwardItemData> dataList = new List<AwardItemData>();

                    // The single award ID is expanded into award display items that fill the inner
                    // list.
                    AwardItemCellDataModel.GetAwardItemCellData(showAwardids, ref dataList, false);

                    if (dataList != null)
                    {
                        if (loopHorizontal != null)
                        {
                            loopHorizontal.ClearCells(false);
                            loopHorizontal.SetObjectsToFill(new ArrayList(dataList));
                            loopHorizontal.RefillCells(0);
                        }
                        if (cImage != null)
                        {
                            // CAN gives normal colors, the claim label and a clickable button. GOT
                            // gives gray, the claimed label and no clicks. Any other state gives
                            // gray, the claim label and no clicks.
                            if (data.AwardState == GetAwardState.ACT_AWARD_STATE_CAN)
                            {
                                cImage.SetGray(false);
                                BtnTex.text = API.Text.GetUIString("UI_Activity_02");
                                cImage.raycastTarget = true;

                            }
                            else if (data.AwardState == GetAwardState.ACT_AWARD_STATE_GOT)
                            {
                                cImage.SetGray(true);
                                BtnTex.text = API.Text.GetUIString("UI_Activity_03");
                                cImage.raycastTarget = false;
                            }
                            else
                            {
                                cImage.SetGray(true);
                                BtnTex.text = API.Text.GetUIString("UI_Activity_02");
                                cImage.raycastTarget = false;
                            }
                        }

                    }
                }
            }
        }

        public override void Destroy()
        {
            if (mGetAwardBtn != null)
            {
                mGetAwardBtn.onClick.RemoveListener(OnSubmitTask);
                mGetAwardBtn = null;
            }
            if (loopHorizontal != null)
            {
                loopHorizontal.RemoveEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
                loopHorizontal.RemoveEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
                loopHorizontal.RemoveEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
                loopHorizontal.RemoveEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);
                loopHorizontal.RemoveEventListener(1001, OnClickHandler);
                loopHorizontal = null;
            }
            base.Destroy();
        }

        private void OnClickHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent oEvent = bEvent as BubbleEvent;
                if (oEvent != null)
                {
                    // The award list's item data is passed on unchanged under ShowHeoItem.
                    this.DispatchEvent(new BubbleEvent(ShowHeoItem, oEvent.data));
                }
            }
        }

        // 这里用于做领取任务
        private void OnSubmitTask()
        {
            OtherTaskData data = GetData() as OtherTaskData;
            if (data != null)
            {
                // The state is checked again at click time; only CAN dispatches OnClickTaskItem,
                // with the whole OtherTaskData as the VarStore's object.
                if (data.AwardState == GetAwardState.ACT_AWARD_STATE_CAN)
                {
                    VarStore variables = VarStore.CreateVarStore();
                    variables.AddObject(data);
                    this.DispatchEvent(new UIEvent(OnClickTaskItem, variables));
                }
            }
        }


        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent oEvent = bEvent as BubbleEvent;
            if (oEvent != null && oEvent.data != null)
            {
                // Data is forwarded unchanged; the panel reads the PointerEventData from slot 0.
                BubbleEvent evt = new BubbleEvent(OnBeginDragEventID, oEvent.data);
                DispatchEvent(evt);
            }
        }


        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent oEvent = bEvent as BubbleEvent;
            if (oEvent != null && oEvent.data != null)
            {
                BubbleEvent evt = new BubbleEvent(OnEndDragEventID, oEvent.data);
                DispatchEvent(evt);
            }
        }

        public void OnDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent oEvent = bEvent as BubbleEvent;
            if (oEvent != null && oEvent.data != null)
            {
                BubbleEvent evt = new BubbleEvent(OnDragEventID, oEvent.data);
                DispatchEvent(evt);
            }
        }

        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            BubbleEvent oEvent = bEvent as BubbleEvent;
            if (oEvent != null && oEvent.data != null)
            {
                BubbleEvent evt = new BubbleEvent(OnScrollEventID, oEvent.data);
                DispatchEvent(evt);
            }
        }
    }


    public class TaskTypeScrollRectCell : ScrollCellBase
    {
        /// <summary>
        /// Created per tab cell in Init; its change callback refreshes the dot on the conquer-shop
        /// tab.
        /// </summary>
        private ConquerShopRecord mConquerShopRecord;

        private TaskTypeData mTaskTypeData;

        //点击自己的按钮
        CButton cTypeBtn;

        CImage mTypeBtnImage;
        
        CText mBtnName;

        CImage mRedPoint;

        /// <summary>
        /// Event ID for a tab click; OtherTaskPanel registers on this value.
        /// </summary>
        public static int TaskTypeScrollRectCellEvent1 = 2001;

        public override void Init()
        {

            cTypeBtn = GetChild<CButton>("TypeBtn");
            mTypeBtnImage = GetChild<CImage>("TypeBtn");
            if (cTypeBtn != null) cTypeBtn.onClick.AddListener(TypeBtnClick);

            mBtnName = GetChild<CText>("TypeBtn/Text");
            mRedPoint = GetChild<CImage>("TypeBtn/CImage");
            mConquerShopRecord = new ConquerShopRecord();
            mConquerShopRecord.RegistCallback(OnRecordChange);

            // Both property changes and the red-point service dispatch end in UpdateRedpoint, so
            // the dot follows buy counts, city attack value and red-point updates.
            API.Role.BindProp("CS_CurBuyCount", TimesChange, false);
            API.Role.BindProp("CurAtkCityValue", OnCurAtkCityValueChange, false);

            API.Event.Add(EventDefine.OnRedPointChange, OnRedPointChange);

            ////监听红点更新
            RedPointDataService mRedPointService = API.DataService.Get<RedPointDataService>();
            if (mRedPointService != null)
            {
                mRedPointService.AddEventListener(RedPointDataService.RedDispatcherE, OnRedDispatchEveH);
            }
        }

        private void OnRedDispatchEveH(BubbleEventBase bEvent)
        {
            OnCurAtkCityValueChange();
        }

        private void OnRecordChange(RecordMode mode, Core.Net.Record<ConquerShopRecordData> record, ConquerShopRecordData item, int row)
        {
            TaskTypeData data = this.GetData() as TaskTypeData;
            // Record changes matter only to the conquer-shop tab; other tabs ignore them.
            if (data != null && data.mTaskTypes == TaskTypes.TASK_TYPE_CONQUERSHOP)
            {
                if (mRedPoint != null)
                {
                    mRedPoint.gameObject.SetActive(GetConquerRedPointState());
                }
            }
        }

        private bool GetConquerRedPointState()
        {
            RedPointDataService mRedPointService = API.DataService.Get<RedPointDataService>();
            if (mRedPointService != null && mRedPointService.mRedPointRecord != null)
            {
                // Reads red flag 6 from the red-point record; returns false when the service or
                // record is missing.
                return mRedPointService.mRedPointRecord.GetRedFlag(6);
            }
            return false;
        }

        private bool GetSevenDayRedPointState()
        {
            bool res = false;
            // Same rule as OtherTaskPanel's seven-day dot: the red-point system's report, else the
            // task service's flag when that service is running.
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_SENVENLOGIN, ref res);
            if (!res && API.DataService.StateRunning<TaskDataService>())
            {
                Service.TaskDataService TaskSer = API.DataService.Get<Service.TaskDataService>();
                if (TaskSer != null)
                {
                    res = TaskSer.GetSevenLoginRedPoint();
                }
            }
            return res;
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            // The shop record is re-queried each time the cell receives data.
            mConquerShopRecord.QueryData();

            mTaskTypeData = value as TaskTypeData;

            if (mTaskTypeData != null)
            {

                if (mTypeBtnImage != null)
                {
                    // Selected follows the scroll's SelectedIndex, so RefreshCells after a
                    // selection change swaps these two sprites.
                    if (Selected)
                    {
                        mTypeBtnImage.ChangeSprite("UI_SevenDay_TitleBlock0");
                    }
                    else
                    {
                        mTypeBtnImage.ChangeSprite("UI_SevenDay_TitleBlock1");
                    }
                }

                if (mBtnName != null)
                {
                    // Label chosen by ID; an ID outside these four leaves the label text as it
                    // was.
                    if (mTaskTypeData.ID == TaskTypeID.TaskTypeID1)
                    {
                        mBtnName.text = API.Text.GetUIString("OtherTaskPanel001");
                    }
                    else if (mTaskTypeData.ID == TaskTypeID.TaskTypeID2)
                    {
                        mBtnName.text = API.Text.GetUIString("OtherTaskPanel002");
                    }
                    else if (mTaskTypeData.ID == TaskTypeID.TaskTypeID3)
                    {
                        mBtnName.text = API.Text.GetUIString("OtherTaskPanel003");

                    }
                    else if (mTaskTypeData.ID == TaskTypeID.SEVENDAYTASK)
                    {
                        mBtnName.text = API.Text.GetUIString("UI_SevenTask_10");

                    }
                }
                UpdateRedpoint();
            }
        }
        private void UpdateRedpoint()
        {
            Service.TaskDataService TaskSer = API.DataService.Get<Service.TaskDataService>();
            // Nothing is refreshed when TaskDataService is missing, whatever the tab type.
            if (TaskSer != null && mTaskTypeData != null)
            {
                if (mTaskTypeData.mTaskTypes == TaskTypes.TASK_TYPE_CONQUERSHOP)
                {
                    if (mRedPoint != null)
                    {
                        mRedPoint.gameObject.SetActive(GetConquerRedPointState());
                    }
                }
                else if (mTaskTypeData.mTaskTypes == TaskTypes.TASK_TYPE_SEVEN_LOGIN)
                {
                    if (mRedPoint != null)
                    {
                        mRedPoint.gameObject.SetActive(GetSevenDayRedPointState());
                    }
                }
                else
                {
                    // Every other tab type asks the task service for the red point of its own task
                    // type.
                    bool state = TaskSer.GetOtherTaskRedPoint(mTaskTypeData.mTaskTypes);
                    if (mRedPoint != null)
                    {
                        mRedPoint.gameObject.SetActive(state);
                    }
                }
            }
        }

        /// <summary>
        /// 红点消息处理
        /// </summary>
        private void OnRedPointChange(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data.GetCount() > 0)
            {
                RedPointType redType = (RedPointType)oEvent.data.GetInt(0);
                bool res = oEvent.data.GetBool(1);
                // Only seven-day changes trigger a refresh, and the state is recomputed by
                // UpdateRedpoint rather than taken from the event.
                if (redType == RedPointType.RED_TYPE_SENVENLOGIN)
                {
                    UpdateRedpoint();
                }
            }
        }

        void TypeBtnClick()
        {
            VarStore temp = VarStore.CreateVarStore();
            // index is this cell's position in the list; the panel compares it with SelectedIndex
            // before acting.
            temp.AddInt(index);
            BubbleEvent evt = new BubbleEvent(TaskTypeScrollRectCellEvent1, temp);
            DispatchEvent(evt);
        }

        void TimesChange()
        {
            UpdateRedpoint();
        }

        void OnCurAtkCityValueChange()
        {
            UpdateRedpoint();
        }

        public override void Destroy()
        {
            // Unbinds and removes everything added in Init and destroys the shop record, so a
            // destroyed cell stops reacting to global changes.
            API.Role.UnBindProp("CS_CurBuyCount", TimesChange);
            API.Role.UnBindProp("CurAtkCityValue", OnCurAtkCityValueChange);
            if (cTypeBtn != null) cTypeBtn.onClick.RemoveListener(TypeBtnClick);
            if (mConquerShopRecord != null)
            {
                mConquerShopRecord.Destory();
                mConquerShopRecord = null;
            }

            RedPointDataService mRedPointService = API.DataService.Get<RedPointDataService>();
            if (mRedPointService != null)
            {
                mRedPointService.RemoveEventListener(RedPointDataService.RedDispatcherE, OnRedDispatchEveH);
            }

            API.Event.Remove(EventDefine.OnRedPointChange, OnRedPointChange);
            

            mTypeBtnImage = null;
            base.Destroy();
        }
    }
}
