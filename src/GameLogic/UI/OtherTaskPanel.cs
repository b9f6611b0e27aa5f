/*
 * Drives a task screen made of a horizontal row of task-type tabs and a vertical list of tasks,
 * plus side activity buttons, hero art and red points. Data comes in from outside through
 * InitTaskTypeUI and FreshTaskUI. User actions leave as panel events: ONSELECT carries the chosen
 * tab index, while ONSUBMIT and ONSHOWAWARDHERO re-wrap data bubbled up by task cells. Drag and
 * scroll events bubbled from a cell's inner award list are fed into the vertical task list so it
 * still scrolls. OnStart binds widgets, event listeners and the login-count property, and
 * OnDestroy releases the same set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using UnityEngine.EventSystems;
using Civilization.Core.Interface;
using Civilization.Lanuch;
using Civilization.Launch;
using Civilization.Core.Event;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.UI
{
    public class OtherTaskPanel : IPanel
    {
        /// <summary>
        /// Event IDs this panel dispatches upward; whoever listens on the panel tells them apart by
        /// these values.
        /// </summary>
        public const int ONSUBMIT = 10001;
        public const int ONSELECT = 10002;
        public const int ONSHOWHERO = 10003;
        public const int ONSHOWAWARDHERO = 10004;
        LoopHorizontalScrollRect mTaskTypeScrollRect;
        LoopVerticalScrollRect mTaskScrollRect;
        GameObject mTips;
        CButton mClose;
        CRawImage mHeroImage;
        CRawImage mHeroImage2;
        Button mHeroImageBtn;
        CButton mArmyActivityBtn;
        CButton mSevenActivityBtn;
        CButton mHeroActivityBtn;
        GameObject mArmyRedPointObj;
        GameObject mChallengeRedPointObj;
        GameObject mSevenLoginEffect;
        /// <summary>
        /// Highest monthly login count at which the seven-day button stays visible; set in OnStart
        /// from config.
        /// </summary>
        int SevenDayTime;
        CRawImage mRawImageBg;
        CRawImage msevenBG;
        CRawImage msevenBG2;
        CRawImage msevenBG3;
        CRawImage msevenBG4;
        CText mHeroName;
        CRawImage mBg;
        CRawImage mMask;

        public OtherTaskPanel() : base("OtherTaskPanel", true) { }

        /// <summary>
        /// Picks the hero for the panel art from the ';'-separated "OtherTaskHeros" config value,
        /// indexed by the 1-based WorldTaskIndex. With "A;B;C" and index 2 it returns "B"; an index
        /// of 0 or below, or past the end of the list, keeps the fallback "Hero5008". The config is
        /// read again on every call.
        /// </summary>
        private string GetHeroId()
        {
            string heroId = "Hero5008";
            var data = API.Text.GetGameConfigString("OtherTaskHeros"); //获取表中的英雄ID数组
            string[] heros = API.StringHelper.Split(data, ';', System.StringSplitOptions.RemoveEmptyEntries); //按";"切分存储
            if (heros != null && heros.Length >= API.Role.WorldTaskIndex && API.Role.WorldTaskIndex > 0)
            {
                heroId = heros[API.Role.WorldTaskIndex - 1];//若找到传对应英雄路径下标
            }
            return heroId;
        }

        public override void OnStart()
        {
            mMask = GetChild<CRawImage>("Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            //绑定 任务类型 滚动容器组件，添加事件
            mTaskTypeScrollRect = GetChild<LoopHorizontalScrollRect>("MainPart/TaskTypeScrollRect");
            if (mTaskTypeScrollRect != null)
            {
                mTaskTypeScrollRect.SetCellClass<TaskTypeScrollRectCell>();
                // Tab clicks arrive as bubble events from TaskTypeScrollRectCell and are routed to
                // TaskTypeScrollRectCellEvent1.
                mTaskTypeScrollRect.AddEventListener(TaskTypeScrollRectCell.TaskTypeScrollRectCellEvent1, TaskTypeScrollRectCellEvent1);//添加了cell点击事件(选择任务类型)
            }

            //绑定 任务 滚动容器组件
            mTaskScrollRect = GetChild<LoopVerticalScrollRect>("MainPart/LoopVerticalScrollRect");
            if (mTaskScrollRect != null)
            {
                mTaskScrollRect.SetCellClass<TaskScrollRectCell>();
                // These four drag and scroll IDs are re-raised by TaskScrollRectCell from its
                // award list; the handlers pass them on to this vertical list.
                mTaskScrollRect.AddEventListener(TaskScrollRectCell.OnBeginDragEventID, OnBeginDragEvent);//滑动部分
                mTaskScrollRect.AddEventListener(TaskScrollRectCell.OnEndDragEventID, OnEndDragEvent);//滑动部分
                mTaskScrollRect.AddEventListener(TaskScrollRectCell.OnDragEventID, OnDragEvent);//滑动部分
                mTaskScrollRect.AddEventListener(TaskScrollRectCell.OnScrollEventID, OnScrollEvent);//滑动部分

                mTaskScrollRect.AddEventListener(TaskScrollRectCell.OnClickTaskItem, OnSubmitTask);//提交 领取 更改数据 丢弃 展示英雄 要返回给Panel的事件
                mTaskScrollRect.AddEventListener(TaskScrollRectCell.ShowHeoItem, ShowHeoItem);//查看英雄 

            }
            // Tips starts hidden; FreshTips shows it only when the task list ends up with no
            // cells.
            mTips = GetChild("MainPart/Tips");
            if (mTips != null)
            {
                mTips.SetActive(false);
            }

            //绑定 关闭按钮 组件，添加事件
            mClose = GetChild<CButton>("MainPart/Close");
            if (mClose != null)
            {
                mClose.onClick.AddListener(OnClickCloseHandler);
            }

            //绑定 英雄图片 组件
            mHeroImage = GetChild<CRawImage>("UIFrame/CHeroPhotoImage");
            if (mHeroImage != null)
            {
                // Both hero images get the same portrait chosen by GetHeroId.
                API.UITools.SetRawImage(mHeroImage, ResourceDefine.Hero2048PhotoPath, API.UITools.Get2048HeroPath(GetHeroId()), "default", false);
            }

            //绑定 英雄图片2 组件
            mHeroImage2 = GetChild<CRawImage>("UIFrame/CHeroPhotoImage2");
            if (mHeroImage2 != null)
            {
                API.UITools.SetRawImage(mHeroImage2, ResourceDefine.Hero2048PhotoPath, API.UITools.Get2048HeroPath(GetHeroId()), "default", false);
            }

            //绑定 英雄图片 Button组件，添加点击事件
            mHeroImageBtn = GetChild<Button>("UIFrame/CHeroPhotoImage");
            // The clickable button sits on the same object as the first hero image.
            if (mHeroImageBtn != null)
            {
                mHeroImageBtn.onClick.AddListener(OnHeroPhotoImageBtnClick);
            }

            //绑定 军团活动  组件，添加点击事件
            mArmyActivityBtn = GetChild<CButton>("ArmyActivityBtn");
            if (mArmyActivityBtn != null)
            {
                mArmyActivityBtn.onClick.AddListener(OnArmyActivityBtnClick);
            }

            //绑定左下角 "七日登录"  组件，添加点击事件
            mSevenActivityBtn = GetChild<CButton>("MainPart/SevenActivityBtn");
            if (mSevenActivityBtn != null)
            {
                mSevenActivityBtn.onClick.AddListener(OnSevenActivityBtnClick);
            }

            //绑定"排行榜" 组件，添加点击事件
            mHeroActivityBtn = GetChild<CButton>("HeroActivityBtn");
            if (mHeroActivityBtn != null)
            {
                mHeroActivityBtn.onClick.AddListener(OnHeroActivityBtnClick);
            }

            //绑定红点
            mArmyRedPointObj = GetChild("ArmyActivityBtn/RedPoint");
            mChallengeRedPointObj = GetChild("HeroActivityBtn/RedPoint");
            mSevenLoginEffect = GetChild("MainPart/SevenActivityBtn/RedPoint");

            //绑定七日任务背景 组件
            msevenBG = GetChild<CRawImage>("MainPart/CBgRawImage");
            if (msevenBG != null)
            {
                API.UITools.SetRawImage(msevenBG, ResourceDefine.BackgroundPath, "SevenBg");
            }
            msevenBG2 = GetChild<CRawImage>("UIFrame1/CBgRawImage2");
            if (msevenBG2 != null)
            {
                  API.UITools.SetRawImage(msevenBG2, ResourceDefine.BackgroundPath, "SevenBg");
            }
            msevenBG3 = GetChild<CRawImage>("MainPart/CBgRawImage3");
            if (msevenBG3 != null)
            {
                API.UITools.SetRawImage(msevenBG3, ResourceDefine.BackgroundPath, "SevenBg");
            }
            msevenBG4 = GetChild<CRawImage>("UIFrame1/CBgRawImage4");
            if (msevenBG4 != null)
            {
                API.UITools.SetRawImage(msevenBG4, ResourceDefine.BackgroundPath, "SevenBg");
            }

            //绑定左上角背景
            mRawImageBg = GetChild<CRawImage>("UIFrame/RawImageBg");
            if (mRawImageBg != null)
            {
                API.UITools.SetRawImage(mRawImageBg, ResourceDefine.BackgroundPath, "nameBg");
            }

            //绑定 英雄名字 文本
            mHeroName = GetChild<CText>("UIFrame/HeroName");
            if (mHeroName != null)
            {
                var heroInfo = Service.HeroManager.Instance.GetHeroInfoByHeroId(GetHeroId());
                if (heroInfo != null)
                {
                    mHeroName.text = API.Text.GetNameString(heroInfo.Name);
                }
            }

            //监听红点变化
            API.Event.Add(EventDefine.OnRedPointChange, OnRedPointChange);

            //刷新红点状态 军团活动
            bool result = false;
            // Initial dot states are pulled once here; later changes come through
            // OnRedPointChange.
            API.RedPoint.GetRedResult(RedPoint.RedPointType.RED_TYPE_TROOPSREDPOINT, ref result);
            if (mArmyRedPointObj != null)
            {
                mArmyRedPointObj.SetActive(result);
            }

            //刷新红点状态 挑战活动
            result = false;
            API.RedPoint.GetRedResult(RedPoint.RedPointType.RED_TYPE_CHALLENGEREDPOINT, ref result);
            if (mChallengeRedPointObj != null)
            {
                mChallengeRedPointObj.SetActive(result);
            }

            //刷新红点 七日登录
            bool bSevenDayRed = false;
            // The seven-day dot is on if the red-point system reports it or, when TaskDataService
            // is running, the task service does; OnRedPointChange applies the same rule.
            API.RedPoint.GetRedResult(RedPoint.RedPointType.RED_TYPE_SENVENLOGIN, ref bSevenDayRed);
            if (!bSevenDayRed && API.DataService.StateRunning<TaskDataService>())
            {
                TaskDataService tds = API.DataService.Get<TaskDataService>();
                if (tds != null)
                {
                    bSevenDayRed = tds.GetSevenLoginRedPoint();
                }
            }
            if (mSevenLoginEffect != null)
            {
                mSevenLoginEffect.SetActive(bSevenDayRed);
            }

            //绑定屏蔽七日任务跳转的规则
            string sevenDayData = API.Text.GetGameConfigString("SevenDayTime");
            // A missing or unparseable config value gives 0, which is replaced by 7. The button
            // stays visible while MonthlyLoginCount <= SevenDayTime: with 7, a count of 7 shows it
            // and 8 hides it.
            SevenDayTime = API.StringHelper.IntParse(sevenDayData, 0);
            if (SevenDayTime == 0)
            {
                SevenDayTime = 7;
            }
            if (mSevenActivityBtn != null)
            {
                mSevenActivityBtn.gameObject.SetActive(API.Role.MonthlyLoginCount <= SevenDayTime);
            }

            //绑属性，监听数据变化
            API.Role.BindProp("MonthlyLoginCount", this.OnLoginCountChange);
        }

        /// <summary>
        /// 任务类型滑动表中的checkMark与treeIndex下标一致
        /// </summary>
        /// <param name="varstore"></param>
        public void ChooseSelectedActivity(VarStore varstore)
        {
            // Runs deferred after InitTaskTypeUI refills the tabs. It finds the cell under the
            // scroll's selected transform and re-selects that cell's index, which refreshes the
            // cells and dispatches ONSELECT for the initial tab. If there is no selected transform
            // or cell, nothing is dispatched.
            if (mTaskTypeScrollRect != null)
            {
                var selectTran = mTaskTypeScrollRect.SelectedTransform;
                if (selectTran != null)
                {
                    var cell = selectTran.GetComponentInChildren<TaskTypeScrollRectCell>();
                    if (cell != null)
                    {
                        SelectIndex(cell.index);
                    }

                }
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Base teardown runs first; every listener added in OnStart is then removed so the
            // widgets and global events no longer call into this panel.
            base.OnDestroy();

            if (mTaskTypeScrollRect != null)
            {
                mTaskTypeScrollRect.RemoveEventListener(TaskTypeScrollRectCell.TaskTypeScrollRectCellEvent1, TaskTypeScrollRectCellEvent1);//移除了cell点击事件(选择任务类型)
                mTaskTypeScrollRect = null;
            }

            if (mTaskScrollRect != null)
            {
                mTaskScrollRect.RemoveEventListener(TaskScrollRectCell.OnBeginDragEventID, OnBeginDragEvent);
                mTaskScrollRect.RemoveEventListener(TaskScrollRectCell.OnEndDragEventID, OnEndDragEvent);
                mTaskScrollRect.RemoveEventListener(TaskScrollRectCell.OnDragEventID, OnDragEvent);
                mTaskScrollRect.RemoveEventListener(TaskScrollRectCell.OnScrollEventID, OnScrollEvent);

                mTaskScrollRect.RemoveEventListener(TaskScrollRectCell.OnClickTaskItem, OnSubmitTask);//提交 领取 更改数据 丢弃 展示英雄 要返回给Panel的事件
                mTaskScrollRect.RemoveEventListener(TaskScrollRectCell.ShowHeoItem, ShowHeoItem);//查看英雄 
                mTaskScrollRect = null;
            }

            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnClickCloseHandler);
                mClose = null;
            }

            if (mHeroImageBtn != null)
            {
                mHeroImageBtn.onClick.RemoveListener(OnHeroPhotoImageBtnClick);
                mHeroImageBtn = null;
            }

            if (mArmyActivityBtn != null)
            {
                mArmyActivityBtn.onClick.RemoveListener(OnArmyActivityBtnClick);
            }
            if (mSevenActivityBtn != null)
            {
                mSevenActivityBtn.onClick.RemoveListener(OnSevenActivityBtnClick);
            }
            if (mHeroActivityBtn != null)
            {
                mHeroActivityBtn.onClick.RemoveListener(OnHeroActivityBtnClick);
            }
            //移除红点监听
            API.Event.Remove(EventDefine.OnRedPointChange, OnRedPointChange);

            //解绑属性
            API.Role.UnBindProp("MonthlyLoginCount", this.OnLoginCountChange);

            mHeroImage = null;
        }

        void OnRedPointChange(ObjectEvent oEvent)
        {
            // Event data carries the red-point type as an int in slot 0 and its on or off state as
            // a bool in slot 1; types other than the three below are ignored.
            if (oEvent != null && oEvent.data.GetCount() > 0)
            {
                Civilization.GameLogic.RedPoint.RedPointType redType = (Civilization.GameLogic.RedPoint.RedPointType)oEvent.data.GetInt(0);
                bool res = oEvent.data.GetBool(1);
                switch (redType)
                {
                    //军团活动
                    case Civilization.GameLogic.RedPoint.RedPointType.RED_TYPE_TROOPSREDPOINT:
                        {
                            if (mArmyRedPointObj != null)
                            {
                                mArmyRedPointObj.SetActive(res);
                            }
                        }
                        break;
                    //主公活动
                    case Civilization.GameLogic.RedPoint.RedPointType.RED_TYPE_CHALLENGEREDPOINT:
                        {
                            if (mChallengeRedPointObj != null)
                            {
                                mChallengeRedPointObj.SetActive(res);
                            }
                        }
                        break;
                    //七日活动
                    case Civilization.GameLogic.RedPoint.RedPointType.RED_TYPE_SENVENLOGIN:
                        {
                            // Same fallback as in OnStart: a false report is overridden when the
                            // running task service still reports a seven-day dot.
                            if (!res && API.DataService.StateRunning<TaskDataService>())
                            {
                                TaskDataService tds = API.DataService.Get<TaskDataService>();
                                if (tds != null)
                                {
                                    res = tds.GetSevenLoginRedPoint();
                                }
                            }
                            if (mSevenLoginEffect != null)
                            {
                                mSevenLoginEffect.SetActive(res);
                            }
                        }
                        break;
                }
            }

        }
        
        void OnLoginCountChange()
        {
            // Called on each MonthlyLoginCount change bound in OnStart, using the SevenDayTime
            // read there.
            mSevenActivityBtn.gameObject.SetActive(API.Role.MonthlyLoginCount <= SevenDayTime);
        }

        /// <summary>
        /// 军团活动按钮回调
        /// </summary>
        void OnArmyActivityBtnClick()
        {
            // A running instance is closed first so Open starts the activity view anew instead of
            // leaving the existing one; the two buttons below follow the same pattern.
            if (API.UIService.HasRunningService(typeof(ArmyCntActivityService)))
            {
                API.UIService.Close<ArmyCntActivityService>();
            }
            API.UIService.Open<ArmyCntActivityService>();
        }

        /// <summary>
        /// 七日活动按钮回调
        /// </summary>
        void OnSevenActivityBtnClick()
        {
           if (API.UIService.HasRunningService(typeof(SevenDayTaskPanelService)))
            {
                API.UIService.Close<SevenDayTaskPanelService>();
            }
            API.UIService.Open<SevenDayTaskPanelService>();
        }

        /// <summary>
        /// 排行榜活动按钮回调
        /// </summary>
        void OnHeroActivityBtnClick()
        {
                      if (API.UIService.HasRunningService(typeof(HeroChallengeRewardPanelService)))
            {
                API.UIService.Close<HeroChallengeRewardPanelService>();
            }
            API.UIService.Open<HeroChallengeRewardPanelService>();
        }
    
        void OnHeroPhotoImageBtnClick()
        {
            //展示英雄详细信息
            var serializer = API.Serial.GetSerializer<HeroSerializer>();
            // Opens the hero chosen by GetHeroId in the card info panel; if the hero table has no
            // entry, the click does nothing.
            var heroInfo = serializer.GetHeroInfoByHeroId(GetHeroId());
            if (heroInfo != null)
            {
                General general = new General(heroInfo, true, 1, 0);
                var store = VarStore.CreateVarStore();
                // The card panel receives the General object followed by an int, in that order.
                store.AddObject(general);
                store.AddInt(3);
                API.UIService.Open<NewHeroCardInfoPanelSvr>(store);
            }
        }

        void OnClickCloseHandler()
        {
            //关闭
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        void ShowHeoItem(BubbleEventBase bEvent)
        {          
            if (bEvent != null)
            {
                // Award item clicks bubble up from TaskScrollRectCell as BubbleEvent; their data
                // is passed on unchanged under ONSHOWAWARDHERO.
                BubbleEvent bEvent1 = bEvent as BubbleEvent;
                if (bEvent1 != null)
                {
                    DispatchEvent(new BubbleEvent(ONSHOWAWARDHERO, bEvent1.data));
                }
            }
        }

        void OnSubmitTask(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                // Task cells dispatch claim requests as UIEvent, so only that type is forwarded;
                // the VarStore holding the OtherTaskData goes out unchanged as ONSUBMIT.
                UIEvent uIEvent = bEvent as UIEvent;
                if (uIEvent != null)
                {
                    DispatchEvent(new UIEvent(ONSUBMIT, uIEvent.data));
                }
            }
        }

        void TaskTypeScrollRectCellEvent1(BubbleEventBase bubbleEvent)
        {
            BubbleEvent eventData = bubbleEvent as BubbleEvent;

            if (eventData != null && eventData.data != null)
            {
                int index = eventData.data.GetInt();
                // Clicking the already selected tab does nothing. Index 3 opens the seven-day task
                // panel and index 2 the conquer shop panel without changing the selected tab; any
                // other index becomes the selection.
                if (mTaskTypeScrollRect != null && mTaskTypeScrollRect.SelectedIndex != index)
                {
                    if(index == 3)
                    {
                        API.UIService.Open<SevenDayTaskPanelService>();
                    }else if(index == 2)
                    {
                        API.UIService.Open<ConquerShopPanelService>();
                    }
                    else
                    {
                        SelectIndex(index);
                    }                   
                }
            }
        }

        void SelectIndex(int index)
        {
            if (mTaskTypeScrollRect != null)
            {
                LogHelper.Log("Select Task Type:", index);
                // Setting the index and refreshing lets each tab cell redraw its selected or
                // normal sprite in SetData before ONSELECT tells listeners the new index.
                mTaskTypeScrollRect.SelectedIndex = index;
                mTaskTypeScrollRect.RefreshCells();
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(index);
                DispatchEvent(new UIEvent(ONSELECT, varStore));
            }
        }

        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;

            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                // The cell's inner horizontal list takes the pointer input. This passes the
                // PointerEventData from slot 0 into the vertical list so a drag that starts on an
                // award row still moves the task list. The three handlers below do the same for
                // end-drag, drag and scroll.
                PointerEventData eventData = bubbleEvent.data.GetObject(0) as PointerEventData;
                if (eventData != null && mTaskScrollRect != null)
                {
                    mTaskScrollRect.OnBeginDrag(eventData);
                }
            }
        }

        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;

            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                PointerEventData eventData = bubbleEvent.data.GetObject(0) as PointerEventData;
                if (eventData != null && mTaskScrollRect != null)
                {
                    mTaskScrollRect.OnEndDrag(eventData);
                }
            }
        }
        public void OnDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;

            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                PointerEventData eventData = bubbleEvent.data.GetObject(0) as PointerEventData;
                if (eventData != null && mTaskScrollRect != null)
                {
                    mTaskScrollRect.OnDrag(eventData);
                }
            }
        }

        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;

            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                PointerEventData eventData = bubbleEvent.data.GetObject(0) as PointerEventData;
                if (eventData != null && mTaskScrollRect != null)
                {
                    mTaskScrollRect.OnScroll(eventData);
                }
            }          
        }


        /// <summary>
        /// 获取当前任务类型
        /// </summary>
        /// <returns></returns>
        public int GetCurrentIndex()
        {
            if (mTaskTypeScrollRect != null)
            {
                return mTaskTypeScrollRect.SelectedIndex;
            }
            // Reports 0 when the tab scroll is missing, the same value as the first tab.
            return 0;
        }

        /// <summary>
        /// 初始化任务类型UI
        /// </summary>
        /// <param name="tempArr"></param>
        /// <param name="defaultIndex"></param>
        public void InitTaskTypeUI(List<TaskTypeData> tempArr, int defaultIndex=0)
        { 
            // With a list, the tabs are refilled from the start with defaultIndex selected, and
            // ChooseSelectedActivity is queued through API.NextFrame to dispatch ONSELECT for that
            // tab once cells exist. A null list only refreshes the existing tab cells, keeping
            // their data and selection.
            if(tempArr != null)
            {
                if (mTaskTypeScrollRect != null)
                {
                    mTaskTypeScrollRect.SetObjectsToFill(new ArrayList(tempArr));//类型poolObj显示的数据源
                    mTaskTypeScrollRect.SelectedIndex = defaultIndex;
                    mTaskTypeScrollRect.RefillCells(0);
                    API.NextFrame.Add(3, ChooseSelectedActivity);
                }
            }
            else
            {
                if (mTaskTypeScrollRect != null)
                {
                    mTaskTypeScrollRect.RefreshCells();
                }            
            }
        }

        /// <summary>
        /// 刷新任务列表UI
        /// </summary>
        /// <param name="tempList"></param>
        public void FreshTaskUI(List<OtherTaskData> tempList)
        {
            if (mTaskScrollRect != null)
            {
                // Old cells are cleared before filling so no task from a previously selected tab
                // remains. FreshTips is queued through API.NextFrame so it counts cells after the
                // refill.
                mTaskScrollRect.ClearCells();
                mTaskScrollRect.SetObjectsToFill(new ArrayList(tempList));
                mTaskScrollRect.RefillCells(0);
                API.NextFrame.Add(2,FreshTips);
            }
        }

        /// <summary>
        /// 刷新任务提示信息 无任务时显示任务完成和明天重置
        /// </summary>
        void FreshTips(VarStore varstore)
        {
            if (mTaskScrollRect != null && mTips != null)
            {
                // Counts the instantiated children of the list content: zero means no tasks are
                // shown, so the tips object appears, and any cell hides it.
                int childCount = mTaskScrollRect.content.childCount;
                if (childCount != 0)
                {
                    mTips.SetActive(false);
                }
                else
                {
                    mTips.SetActive(true);
                }
            }
        }
    }
}
