/*
 * Drives an activity screen: a looping menu on the left lists activities, and the right side shows
 * either a title/time/description header with an award list, a double-resource notice, or one of
 * several sub-part controllers keyed by ACT_DYNAMIC_TYPE. OnStart binds widgets, builds the
 * sub-parts in InitSubUI and applies the aspect-ratio layout. InitMenuData fills the menu and, one
 * frame later, picks the entry to select; SelectActivity then toggles the right-side areas and
 * sub-parts, bubbles SHOWACTIVITYDETAILINFO and sends a custom network message. Award-claim,
 * limit-shop buy and icon clicks are re-dispatched upward as bubble events, while drag and scroll
 * input from award cells is forwarded to the award list. OnDestroy unregisters every listener it
 * added and tears down the sub-parts.
 */
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Event;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using EventDefine = Civilization.Launch.Event.EventDefine;
using UnityEngine.EventSystems;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Public methods such as InitActivityDetail, InitActivityAward and FreshLimitShopData only
    /// push data into widgets; the choice of what to show is made in SelectActivity from the
    /// selected ActivityIndex.
    /// </summary>
    public class OperationActivityPanel : IPanel
    {
        /// <summary>
		/// 详情活动
		/// </summary>
		public const int SHOWACTIVITYDETAILINFO = 10001;
        /// <summary>
		/// 领取活动奖励
		/// </summary>
		public const int GETACTIVITYAWARD = 10002;
        /// <summary>
		/// 顶部标题
		/// </summary>
		CText mTitleText = null;
        CText mOpenTimeText = null;
        CText mDescText = null;
        /// <summary>
		/// 关闭按钮
		/// </summary>
		Button mCloseBtn = null;
        /// <summary>
		/// 活动菜单
		/// </summary>
		RectTransform mActivityMenuRectTrans = null;
        /// <summary>
        /// Looping list of ActivityIndex cells; its SelectedIndex is the highlighted entry and is
        /// compared against a clicked index so that repeat clicks are ignored.
        /// </summary>
        LoopVerticalScrollRect mActivityMenu = null;
        /// <summary>
		/// 活动奖品
		/// </summary>
		LoopVerticalScrollRect mActivityAward = null;
        /// <summary>
		/// 背景图
		/// </summary>
		CRawImage mBackGroud = null;
        /// <summary>
        /// RectTransform of the whole right-hand area; ScreenAdaption moves its left edge to match
        /// the menu width.
        /// </summary>
        RectTransform mRightTopRectTrans = null;

        GameObject mRightTopAreaObj = null;
        GameObject mRightScrollObj = null;

        GameObject mFanLiPartObj = null;
        GameObject mLimitShopPartObj = null;


        /// <summary>
        /// Root of the double-resource view; it is kept in mSubPartObjs for layout but has no
        /// ISubUI controller, so SelectActivity shows and hides it directly.
        /// </summary>
        GameObject mDoubleActivityObj = null;

        /// <summary>
		/// 活动公告
		/// </summary>
		CText mNotice = null;

        GameObject mLoginActivityPartObj = null;
        GameObject mBigTreasurePartObj = null;
        GameObject mTreasurePartObj = null;

        GameObject mVitalityPart = null;

        // 文明_4.5寻访活动
        GameObject mCollectPartObj = null;

        /// <summary>
        /// 改名
        /// </summary>
        GameObject mRenameObj = null;

        GameObject mRuinsBattleObj = null;
        GameObject mWorldSingularityPartObj = null;

        GameObject mBattleArenaObj = null;

        private LoginActivityPart mLoginActivityPanel;
        private SubTreasurePart mTreasurePartSubPanel;
        private BigSubTreasurePart mBigTreasurePartSubPanel;
        private SubVitalityPart mVitalityPartSubPanel;
        private CollectPart mCollectPartSubPanel;

        private RenamePart mRenamePart;

        //活动返利
        private FanLiPart mFanLiPart;
        //流行趋势
        private LimitShopPart mLimitShopPart;

        private RuinsBattlePart mRuinsBattlePart;

        private WorldSingularityPart mWorldSingularitySubPanel;
        private BattleArenaPart mBattleArenaSubPanel;

        /// <summary>
        /// One controller per activity type whose child object was found; SelectActivity opens the
        /// matching entry and closes all the others.
        /// </summary>
        private Dictionary<ACT_DYNAMIC_TYPE, ISubUI> mSubParts;
        /// <summary>
        /// Root objects per type, including DoubleActivity, which has no controller; used only to
        /// apply the layout offset in ScreenAdaption.
        /// </summary>
        private Dictionary<ACT_DYNAMIC_TYPE, GameObject> mSubPartObjs;
        /// <summary>
        /// Type requested through OnShow; NONE means there is no request, and InitMenuData then
        /// falls back to the first red-flagged entry. Only OnShow writes it, so a later show with
        /// no arguments keeps the previous request.
        /// </summary>
        private ACT_DYNAMIC_TYPE mFirstSubPanelType = ACT_DYNAMIC_TYPE.DYNAMIC_ACT_TYPE_NONE;

        public OperationActivityPanel() : base("OperationActivityPanel", true)
        {
            
        }

        public override void OnStart()
        {
            // Widgets are looked up by hierarchy path; any path that is missing yields null, and
            // every later use checks for that.
            base.OnStart();

            mTitleText = GetChild<CText>("RightTop/RightTopArea/Title");
            mOpenTimeText = GetChild<CText>("RightTop/RightTopArea/OpenTime");
            mDescText = GetChild<CText>("RightTop/RightTopArea/ActivityDes");

            mCloseBtn = GetChild<Button>("btnClose");
            if(mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnClickCloseBtn);
            }

            mActivityMenuRectTrans = GetChild<RectTransform>("Left");
            mActivityMenu = GetChild<LoopVerticalScrollRect>("Left/LeftScroll");
            if(mActivityMenu != null)
            {
                // Cells are typed ActivityMenuLoopScrollItem, and their clicks arrive through
                // OnMenuEventHandler.
                mActivityMenu.SetCellClass<ActivityMenuLoopScrollItem>();
                mActivityMenu.AddEventListener(ActivityMenuLoopScrollItem.AVTIVITYMENUCLICK, OnMenuEventHandler);
            }

            mActivityAward = GetChild<LoopVerticalScrollRect>("RightTop/RightScroll");
            if(mActivityAward != null)
            {
                // Award cells send claim clicks plus raw drag and scroll events; the drag and
                // scroll handlers pass the PointerEventData back to this list so it still scrolls
                // when input lands on a cell's own controls.
                mActivityAward.SetCellClass<ActivityDetailLoopScrollItem>();
                mActivityAward.AddEventListener(ActivityDetailLoopScrollItem.ACTIVITYAWARDBTNCLICK, OnActivityAwardGetHandler);
                mActivityAward.AddEventListener(ActivityDetailLoopScrollItem.OnBeginDragEventID, OnBeginDragEvent);
                mActivityAward.AddEventListener(ActivityDetailLoopScrollItem.OnEndDragEventID, OnEndDragEvent);
                mActivityAward.AddEventListener(ActivityDetailLoopScrollItem.OnDragEventID, OnDragEvent);
                mActivityAward.AddEventListener(ActivityDetailLoopScrollItem.OnScrollEventID, OnScrollEvent);
            }

            mBackGroud = GetChild<CRawImage>("RightTop/RightTopArea/Icon");
            if(mBackGroud != null)
            {
                API.UITools.SetRawImage(mBackGroud, ResourceDefine.ChinaActivityTexPath, "WelfareTitle");
            }

            mRightTopAreaObj = GetChild("RightTop/RightTopArea");
            mRightScrollObj = GetChild("RightTop/RightScroll");

            mRightTopRectTrans = GetChild<RectTransform>("RightTop");

            CRawImage bg = GetChild<CRawImage>("Bg");
            if (bg != null)
            {
                // Bg and Mask are given the same background texture.
                API.UITools.SetRawImage(bg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            bg = GetChild<CRawImage>("Mask");
            if (bg != null)
            {
                API.UITools.SetRawImage(bg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            // Must run before the first ScreenAdaption call, because that call walks mSubPartObjs
            // to offset each sub-part; if the order were swapped, the sub-parts would keep their
            // prefab offsets until the event fires.
            InitSubUI();

            // The handler registered here is removed in OnDestroy; each time the event fires, the
            // layout is recomputed.
            API.Event.Add(EventDefine.Reserved_Message_Define_9, OnScreenChanged);

            // Applies the layout once right away, so it is correct before any event arrives.
            OnScreenChanged(null);
        }

        private void OnScreenChanged(ObjectEvent oEvent)
        {
            ScreenAdaption();
        }

        /// <summary>
        /// Picks a wider left margin for very wide screens. Example: 2340x1080 gives 2.17 &gt; 2,
        /// so the right side starts at x=260 and the menu sits at x=150; 1920x1080 gives 1.78, so
        /// the values are 220 and 110. A ratio of exactly 2.0 takes the narrower branch.
        /// </summary>
        private void ScreenAdaption()
        {
            Vector2 offsetMin = Vector2.zero;
            float leftpanelX = 0;
            float widthScale = (float)Screen.width / (float)Screen.height;
            if (widthScale > 2.0f)
            {
                offsetMin = new Vector2(260, 0);
                leftpanelX = 150;
            }
            else
            {
                offsetMin = new Vector2(220, 0);
                leftpanelX = 110;
            }

            if (mActivityMenuRectTrans != null)
            {
                // Only x is changed; the menu keeps its vertical anchored position.
                mActivityMenuRectTrans.anchoredPosition = new Vector2(leftpanelX, mActivityMenuRectTrans.anchoredPosition.y);
            }
            if (mSubPartObjs != null)
            {
                foreach (var item in mSubPartObjs)
                {
                    if (item.Value != null)
                    {
                        RectTransform itemRectTrans = item.Value.GetComponent<RectTransform>();
                        if (itemRectTrans != null)
                        {
                            // offsetMin sets only the left/bottom edges, so each sub-part
                            // stretches from the new left margin while its right edge stays put.
                            itemRectTrans.offsetMin = offsetMin;
                        }
                    }
                }
            }
            if (mRightTopRectTrans != null)
            {
                mRightTopRectTrans.offsetMin = offsetMin;
            }
        }

        private void InitSubUI()
        {
            // Each block below creates a controller only when its child object exists; a missing
            // object leaves that type with no entry, and selecting that type then opens no
            // sub-part.
            mSubParts = new Dictionary<ACT_DYNAMIC_TYPE, ISubUI>();
            mSubPartObjs = new Dictionary<ACT_DYNAMIC_TYPE, GameObject>();
            // 文明_4.5寻访活动
            mCollectPartObj = GetChild("CollectPart");
            if (mCollectPartObj != null)
            {
                mCollectPartSubPanel = new CollectPart(mCollectPartObj);
                mSubParts.Add(ACT_DYNAMIC_TYPE.CollectPart, mCollectPartSubPanel);
                mSubPartObjs.Add(ACT_DYNAMIC_TYPE.CollectPart, mCollectPartObj);
            }
            mLoginActivityPartObj = GetChild("LoginActivityPart");
            if (mLoginActivityPartObj != null)
            {
                mLoginActivityPanel = new LoginActivityPart(mLoginActivityPartObj);
                mSubParts.Add(ACT_DYNAMIC_TYPE.DYNAMIC_ACT_TYPE_LOGIN, mLoginActivityPanel);
                mSubPartObjs.Add(ACT_DYNAMIC_TYPE.DYNAMIC_ACT_TYPE_LOGIN, mLoginActivityPartObj);

            }

            mBigTreasurePartObj = GetChild("BigTreasurePart");
            if (mBigTreasurePartObj != null)
            {
                mBigTreasurePartSubPanel = new BigSubTreasurePart(mBigTreasurePartObj);
                mSubParts.Add(ACT_DYNAMIC_TYPE.BigTreasureWelfare, mBigTreasurePartSubPanel);
                mSubPartObjs.Add(ACT_DYNAMIC_TYPE.BigTreasureWelfare, mBigTreasurePartObj);
            }

            mWorldSingularityPartObj = GetChild("WorldSingularityPart");
            if (mWorldSingularityPartObj != null)
            {
                mWorldSingularitySubPanel = new WorldSingularityPart(mWorldSingularityPartObj);
                mSubParts.Add(ACT_DYNAMIC_TYPE.WorldSingularity, mWorldSingularitySubPanel);
                mSubPartObjs.Add(ACT_DYNAMIC_TYPE.WorldSingularity, mWorldSingularityPartObj);
            }

            mTreasurePartObj = GetChild("TreasurePart");
            if (mTreasurePartObj != null)
            {
                mTreasurePartSubPanel = new SubTreasurePart(mTreasurePartObj);
                mSubParts.Add(ACT_DYNAMIC_TYPE.TreasureWelfare, mTreasurePartSubPanel);
                mSubPartObjs.Add(ACT_DYNAMIC_TYPE.TreasureWelfare, mTreasurePartObj);
            }

            mVitalityPart = GetChild("VitalityPart");
            if (mVitalityPart != null)
            {
                mVitalityPartSubPanel = new SubVitalityPart(mVitalityPart);
                mSubParts.Add(ACT_DYNAMIC_TYPE.ActiveTask, mVitalityPartSubPanel);
                mSubPartObjs.Add(ACT_DYNAMIC_TYPE.ActiveTask, mVitalityPart);
            }
            mFanLiPartObj = GetChild("FanliPart");
            if (mFanLiPartObj != null)
            {
                mFanLiPart = new FanLiPart(mFanLiPartObj);
                mSubParts.Add(ACT_DYNAMIC_TYPE.FanliPart, mFanLiPart);
                mSubPartObjs.Add(ACT_DYNAMIC_TYPE.FanliPart, mFanLiPartObj);

            }
            mLimitShopPartObj = GetChild("LimitShopPart");
            if (mLimitShopPartObj != null)
            {
                mLimitShopPart = new LimitShopPart(mLimitShopPartObj);
                // The limit-shop cells' buy and icon clicks are relayed by BuyBtnClick and
                // IconBtnClick, which re-dispatch the same event unchanged to this panel's
                // listeners.
                mLimitShopPart.AddEventListener(OperateActivityLoopScrollItem.OperateActivityLoopScrollItemBuyClick, BuyBtnClick);
                mLimitShopPart.AddEventListener(OperateActivityLoopScrollItem.OperateActivityLoopScrollItemIconClick, IconBtnClick);
                mSubParts.Add(ACT_DYNAMIC_TYPE.OperationActivity, mLimitShopPart);
                mSubPartObjs.Add(ACT_DYNAMIC_TYPE.OperationActivity, mLimitShopPartObj);
            }

            mRenameObj = GetChild("Rename");
            if (mRenameObj != null)
            {
                mRenamePart = new RenamePart(mRenameObj);
                mSubParts.Add(ACT_DYNAMIC_TYPE.Rename, mRenamePart);
                mSubPartObjs.Add(ACT_DYNAMIC_TYPE.Rename, mRenameObj);
            }
            mDoubleActivityObj = GetChild("DoubleActivityPart");
            if (mDoubleActivityObj != null)
            {
                // No controller is created for DoubleActivity; its visibility is handled only by
                // the switch in SelectActivity.
                mSubPartObjs.Add(ACT_DYNAMIC_TYPE.DoubleActivity, mDoubleActivityObj);
            }
            mRuinsBattleObj = GetChild("RuinsBattle");
            if(mRuinsBattleObj != null)
            {
                mRuinsBattlePart = new RuinsBattlePart(mRuinsBattleObj);
                mSubParts.Add(ACT_DYNAMIC_TYPE.RuinsBattle, mRuinsBattlePart);
                mSubPartObjs.Add(ACT_DYNAMIC_TYPE.RuinsBattle, mRuinsBattleObj);
            }
            
            mBattleArenaObj = GetChild("BattleArena");
            if (mBattleArenaObj != null)
            {
                mBattleArenaSubPanel = new BattleArenaPart(mBattleArenaObj);
                mSubParts.Add(ACT_DYNAMIC_TYPE.BattleArena, mBattleArenaSubPanel);
                mSubPartObjs.Add(ACT_DYNAMIC_TYPE.BattleArena, mBattleArenaObj);
            }

            //双倍资源活动
            mNotice = GetChild<CText>("DoubleActivityPart/Notice");
            // The notice is set once, here, and is not refreshed while the panel stays open.
            if (mNotice != null)
            {
                DateTime dateTime = API.GameTime.GetLocalDataTime;
                // Seconds since local midnight. Example: 14:30:15 gives 14*3600 + 30*60 + 15 =
                // 52215.
                long nowTimeSeconds = dateTime.Hour * 3600 + dateTime.Minute * 60 + dateTime.Second;
                string timeStr = API.Text.GetGameConfigString("DoubleActivityTime");
                // The config value is expected to hold two times separated by ';'; with any other
                // number of pieces, the notice text and color are left unchanged.
                string[] strArray = timeStr.Split(';');
                if (strArray != null && strArray.Length == 2)
                {
                    // Both bounds are compared strictly. Example: with a window of
                    // "08:00:00;22:00:00", which gives 28800 and 79200, a Sunday at 52215 is
                    // inside it, but a time of exactly 28800 is not.
                    long beginTimeSeconds = GetDateTimeStrSeconds(strArray[0]);
                    long endTimeSeconds = GetDateTimeStrSeconds(strArray[1]);

                    //判断是不是周日，并且处在指定24小时时间段内
                    if (dateTime.DayOfWeek == DayOfWeek.Sunday && nowTimeSeconds > beginTimeSeconds && nowTimeSeconds < endTimeSeconds)
                    {
                        mNotice.text = API.Text.GetUIString("DoubleActivityPart007");
                        mNotice.color = Color.green;
                    }
                    else
                    {
                        // The configured begin and end strings are passed as format arguments, so
                        // the notice shows the window exactly as it is written in config.
                        mNotice.text = API.Text.GetUIString("DoubleActivityPart008", strArray[0], strArray[1]);
                        mNotice.color = Color.white;
                    }
                }
            }

            //双倍资源活动互动图标
            CRawImage ItemsTemp1 = GetChild<CRawImage>("DoubleActivityPart/LoopVerticalScrollRect/Content/Items1/rawTex");
            if (ItemsTemp1 != null)
            {
                API.UITools.SetRawImage(ItemsTemp1, ResourceDefine.WorldResNPCPath, "res_13530");
            }
            ItemsTemp1 = GetChild<CRawImage>("DoubleActivityPart/LoopVerticalScrollRect/Content/Items2/rawTex");
            if (ItemsTemp1 != null)
            {
                API.UITools.SetRawImage(ItemsTemp1, ResourceDefine.WorldResNPCPath, "res_14020");
            }
            ItemsTemp1 = GetChild<CRawImage>("DoubleActivityPart/LoopVerticalScrollRect/Content/Items3/rawTex");
            if (ItemsTemp1 != null)
            {
                API.UITools.SetRawImage(ItemsTemp1, ResourceDefine.WorldResNPCPath, "res_13920");
            }
            ItemsTemp1 = GetChild<CRawImage>("DoubleActivityPart/LoopVerticalScrollRect/Content/Items4/rawTex");
            if (ItemsTemp1 != null)
            {
                API.UITools.SetRawImage(ItemsTemp1, ResourceDefine.WorldResNPCPath, "res_13730");
            }

        }

        /// <summary>
        /// Converts a strict 24-hour "HH:mm:ss" string to seconds since midnight, e.g. "22:00:00"
        /// gives 79200. ParseExact throws FormatException on any other shape, such as "8:00:00".
        /// </summary>
        private long GetDateTimeStrSeconds(string timeStr)
        {
            long timeSeconds = 0;
            DateTime dateTime = DateTime.ParseExact(timeStr, "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            timeSeconds = dateTime.Hour * 3600 + dateTime.Minute * 60 + dateTime.Second;
            return timeSeconds;
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);

            // The optional store carries an ACT_DYNAMIC_TYPE as an int; InitMenuData uses it to
            // decide which entry to open first.
            if (varStore != null && varStore.GetCount() > 0)
            {
                mFirstSubPanelType = (ACT_DYNAMIC_TYPE)varStore.GetInt();
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            mTitleText = null;
            mOpenTimeText = null;
            mDescText = null;

            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickCloseBtn);
                mCloseBtn = null;
            }

            if (mActivityMenu != null)
            {
                // Cells are cleared before their listeners are removed, and each
                // RemoveEventListener mirrors an AddEventListener from OnStart.
                mActivityMenu.ClearCells();
                mActivityMenu.RemoveEventListener(ActivityMenuLoopScrollItem.AVTIVITYMENUCLICK, OnMenuEventHandler);
                mActivityMenu = null;
            }

            if (mActivityAward != null)
            {
                mActivityAward.ClearCells();
                mActivityAward.RemoveEventListener(ActivityDetailLoopScrollItem.ACTIVITYAWARDBTNCLICK, OnActivityAwardGetHandler);
                mActivityAward.RemoveEventListener(ActivityDetailLoopScrollItem.OnBeginDragEventID, OnBeginDragEvent);
                mActivityAward.RemoveEventListener(ActivityDetailLoopScrollItem.OnEndDragEventID, OnEndDragEvent);
                mActivityAward.RemoveEventListener(ActivityDetailLoopScrollItem.OnDragEventID, OnDragEvent);
                mActivityAward.RemoveEventListener(ActivityDetailLoopScrollItem.OnScrollEventID, OnScrollEvent);
                mActivityAward = null;
            }

            API.Event.Remove(EventDefine.Reserved_Message_Define_9, OnScreenChanged);

            API.UpdateFrame.Remove(this);

            mRightTopAreaObj = null;
            mRightScrollObj = null;

            // Sub-parts are torn down before base.OnDestroy runs.
            OnDestroySubUI();

            base.OnDestroy();
        }

        /// <summary>
        /// Each controller has its listeners removed before OnDestroy, which covers the two
        /// limit-shop listeners added in InitSubUI. mSubPartObjs is only emptied; the GameObjects
        /// themselves are not destroyed here.
        /// </summary>
        private void OnDestroySubUI()
        {
            if (mSubParts != null)
            {
                foreach (var item in mSubParts)
                {
                    if (item.Value != null)
                    {
                        item.Value.RemoveEventListeners();
                        item.Value.OnDestroy();
                    }
                }
                mSubParts.Clear();
                mSubParts = null;
            }

            if (mSubPartObjs != null)
            {
                mSubPartObjs.Clear();
                mSubPartObjs = null;
            }
        }

        private void BuyBtnClick(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        private void IconBtnClick(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// This handler and the three after it share one shape: take the PointerEventData out of
        /// the bubble payload and pass it to the matching scroll-rect method. A payload that is not
        /// a BubbleEvent carrying PointerEventData is ignored.
        /// </summary>
        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                PointerEventData pointerEventData = bubbleEvent.data.GetObject() as PointerEventData;
                if (pointerEventData != null && mActivityAward != null)
                {
                    mActivityAward.OnBeginDrag(pointerEventData);
                }
            }
        }

        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                PointerEventData pointerEventData = bubbleEvent.data.GetObject() as PointerEventData;
                if (pointerEventData != null && mActivityAward != null)
                {
                    mActivityAward.OnEndDrag(pointerEventData);
                }
            }
        }

        public void OnDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                PointerEventData pointerEventData = bubbleEvent.data.GetObject() as PointerEventData;
                if (pointerEventData != null && mActivityAward != null)
                {
                    mActivityAward.OnDrag(pointerEventData);
                }
            }
        }

        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                PointerEventData pointerEventData = bubbleEvent.data.GetObject() as PointerEventData;
                if (pointerEventData != null && mActivityAward != null)
                {
                    mActivityAward.OnScroll(pointerEventData);
                }
            }
        }

        private void OnClickCloseBtn()
        {
            // The panel does not hide itself; it sends UIEVENT_CLOSE with no data, and the
            // listener decides what to do.
            UIEvent lUIEvent = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
            DispatchEvent(lUIEvent);
        }

        private void OnMenuEventHandler(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                ActivityIndex aIndex = bubbleEvent.data.GetObject(0) as ActivityIndex;
                // A click on the entry that is already selected does nothing, so
                // SHOWACTIVITYDETAILINFO and the network message are not sent again.
                if (aIndex != null && mActivityMenu != null && mActivityMenu.SelectedIndex != aIndex.Index)
                {
                    mActivityMenu.SelectedIndex = aIndex.Index;
                    mActivityMenu.RefreshCells();
                    SelectActivity(aIndex);
                }
            }
        }
        /// <summary>
        /// Programmatic counterpart of a menu click, with the same guard against reselecting the
        /// current index.
        /// </summary>
        public void Select(ActivityIndex index)
        {
            if (mActivityMenu != null && mActivityMenu.SelectedIndex != index.Index)
            {
                mActivityMenu.SelectedIndex = index.Index;
                mActivityMenu.RefreshCells();
                SelectActivity(index);
            }
        }
        private void OnActivityAwardGetHandler(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                ActivityAward aIndex = bubbleEvent.data.GetObject(0) as ActivityAward;
                // The claim is dispatched only when the clicked award's Index differs from the
                // award list's SelectedIndex.
                if (mActivityAward != null && mActivityAward.SelectedIndex != aIndex.Index)
                {
                    VarStore store = VarStore.CreateVarStore();
                    store.AddObject(aIndex);

                    BubbleEvent lBubbleEvent = new BubbleEvent(GETACTIVITYAWARD, store);

                    DispatchEvent(lBubbleEvent);
                }
            }
        }

        /// <summary>
        /// Fills the menu and selects index 0 at once, then waits one frame so the looping list has
        /// built its cells before the real selection is made.
        /// </summary>
        public void InitMenuData(List<ActivityIndex> temp)
        {
            if (mActivityMenu != null)
            {
                mActivityMenu.ClearCells();
                mActivityMenu.SetObjectsToFill(new ArrayList(temp));
                mActivityMenu.SelectedIndex = 0;
                mActivityMenu.RefreshCells();

                API.NextFrame.Add(1, (var) =>
                {
                    //此方法是为了循环滚动场景焦点在第一个item上
                    if (temp != null && temp.Count > 0)
                    {
                        // Choice order: when a type was requested through OnShow, the first entry
                        // of that type wins and red flags are ignored; otherwise the first entry
                        // with BeRed wins; if nothing matches, temp[0] is used. Example: with no
                        // request and only the third entry red, the third entry is opened.
                        ActivityIndex aIndex = temp[0];

                        for (int i = 0; i < temp.Count; i++)
                        {
                            if (mFirstSubPanelType != ACT_DYNAMIC_TYPE.DYNAMIC_ACT_TYPE_NONE)
                            {
                                if (temp[i].ActivityType == mFirstSubPanelType)
                                {
                                    aIndex = temp[i];
                                    break;
                                }
                            }
                            else
                            {
                                if (temp[i].BeRed)
                                {
                                    aIndex = temp[i];
                                    break;
                                }
                            }
                        }
                        if (mActivityMenu != null)
                        {
                            // The selection uses the entry's own Index field, not its position i
                            // in the list.
                            mActivityMenu.SelectedIndex = aIndex.Index;
                            mActivityMenu.RefreshCells();
                        }
                        // For an Index above 6, SelectActivity also calls RefillCells, so the list
                        // is rebuilt starting at that entry. Example: Index 8 triggers a refill;
                        // Index 3 only refreshes.
                        SelectActivity(aIndex, aIndex.Index > 6);
                    }
                });
            }
        }

        public void InitActivityDetail(ActivityDetialInfo info)
        {
            if(mTitleText != null)
            {
                mTitleText.text = info.Name;
            }
            if (mOpenTimeText != null)
            {

                // Begin and end are second counts converted to server time and shown to the minute
                // in yyyy-MM-dd HH:mm form.
                DateTime beginTime = API.GameTime.ConvertSecsToServerDataTime(info.BeginTime);
                String b = beginTime.ToString("yyyy-MM-dd HH:mm");
                DateTime endTime = API.GameTime.ConvertSecsToServerDataTime(info.EndTime);
                String e = endTime.ToString("yyyy-MM-dd HH:mm");
                mOpenTimeText.text = API.Text.GetUIString("ACTIVITYOPENTIME", b, e);
            }
            if(mDescText != null)
            {
                mDescText.text = info.Desc;
            }
        }

        public void InitActivityAward(ArrayList temp)
        {
            if(mActivityAward != null)
            {
                mActivityAward.ClearCells();
                // The given ArrayList becomes the list's data, and GetActivityAward later returns
                // the same ObjectData.
                mActivityAward.SetObjectsToFill(temp);
                mActivityAward.RefreshCells();
            }
           
        }

        public void RefreshSingleAwardData(object data,int index)
        {
            if(mActivityAward != null)
            {
                // Updates one cell in place without clearing the list, so the scroll position is
                // kept.
                mActivityAward.FreshSingleItem(data, index);
            }
        }

        public void RefreshAwardData()
        {
            if(mActivityAward != null)
            {
                mActivityAward.RefreshCells();
            }
        }
        public void RefreshMenuData()
        {
            if (mActivityMenu != null)
            {
                mActivityMenu.RefreshCells();
            }
        }
        /// <summary>
        /// Returns null when the award list was not found in OnStart.
        /// </summary>
        public ArrayList GetActivityAward()
        {
            if(mActivityAward != null)
            {
                return mActivityAward.ObjectData;
            }
            return null;
        }

        /// <summary>
        /// Re-runs SelectActivity for the currently highlighted menu cell by reading the
        /// ActivityIndex from the cell component under SelectedTransform; nothing happens if there
        /// is no selected cell or its data is not an ActivityIndex.
        /// </summary>
        public void ChooseSelectedActivity(VarStore varstore)
        {
           Transform activityMenuTrans = mActivityMenu.SelectedTransform;
            if (activityMenuTrans != null)
            {
                ActivityMenuLoopScrollItem item = activityMenuTrans.GetComponentInChildren<ActivityMenuLoopScrollItem>();
                if(item != null)
                {
                    ActivityIndex index = item.GetData() as ActivityIndex;
                    if (index != null)
                    {
                        SelectActivity(index);
                    }
                }		
            }
        }

        private void SelectActivity(ActivityIndex aIndex,bool bTargetChoosMenuItem = false)
        {
            // Three layouts: a sub-part type hides the header, the award list and the double view;
            // DoubleActivity shows only the double view; any other type shows the header and award
            // list, except ActivityID 998, which keeps the award list hidden.
            switch (aIndex.ActivityType)
            {
                case ACT_DYNAMIC_TYPE.ActiveTask:
                case ACT_DYNAMIC_TYPE.TreasureWelfare:
                case ACT_DYNAMIC_TYPE.FanliPart:
                case ACT_DYNAMIC_TYPE.OperationActivity:
                case ACT_DYNAMIC_TYPE.Rename:
                case ACT_DYNAMIC_TYPE.BigTreasureWelfare:
                case ACT_DYNAMIC_TYPE.CollectPart:
                case ACT_DYNAMIC_TYPE.RuinsBattle:
                case ACT_DYNAMIC_TYPE.WorldSingularity:
                case ACT_DYNAMIC_TYPE.BattleArena:
                case ACT_DYNAMIC_TYPE.DYNAMIC_ACT_TYPE_LOGIN:
                    if (mRightTopAreaObj != null)
                    {
                        mRightTopAreaObj.SetActive(false);
                    }
                    if (mRightScrollObj != null)
                    {
                        mRightScrollObj.SetActive(false);
                    }
                    if (mDoubleActivityObj != null)
                    {
                        mDoubleActivityObj.SetActive(false);
                    }
                    break;
                case ACT_DYNAMIC_TYPE.DoubleActivity:
                    if (mRightTopAreaObj != null)
                    {
                        mRightTopAreaObj.SetActive(false);
                    }
                    if (mRightScrollObj != null)
                    {
                        mRightScrollObj.SetActive(false);
                    }
                    if (mDoubleActivityObj != null)
                    {
                        mDoubleActivityObj.SetActive(true);
                    }
                    break;

                default:
                    if (mRightTopAreaObj != null)
                    {
                        mRightTopAreaObj.SetActive(true);
                    }
                    if (mRightScrollObj != null)
                    {
                        if(aIndex.ActivityID == 998)
                        {
                            mRightScrollObj.SetActive(false);
                        }
                        else
                        {
                            mRightScrollObj.SetActive(true);
                        }
                    }
                    if (mDoubleActivityObj != null)
                    {
                        mDoubleActivityObj.SetActive(false);
                    }
                    break;
            }

            // Exactly one controller, the one whose key equals the selected type, is opened and
            // all others are closed. A type in the default branch therefore closes every sub-part.
            foreach (var item in mSubParts)
            {
                if (item.Value != null)
                {
                    if (item.Key == aIndex.ActivityType)
                    {
                        item.Value.Open();
                        mActivityMenu.SelectedIndex = aIndex.Index;
                        mActivityMenu.RefreshCells();
                        //选中子界面 重新加载对应菜单的数据
                        if (bTargetChoosMenuItem)
                        {
                            // Only when the caller asks for it, which InitMenuData does for an
                            // Index above 6.
                            mActivityMenu.RefillCells(aIndex.Index);
                        }
                    }
                    else
                    {
                        item.Value.Close();
                    }
                }
                
            }

            // Must come after the loop, because the loop has just closed RenamePart whenever the
            // selected type was not Rename.
            if(aIndex.ActivityID == 998)
            {
                if(mRenamePart != null)
                {
                    mRenamePart.Open();
                }
            }

            VarStore store = VarStore.CreateVarStore();
            store.AddObject(aIndex);

            BubbleEvent lBubbleEvent = new BubbleEvent(SHOWACTIVITYDETAILINFO, store);

            // SHOWACTIVITYDETAILINFO is sent for every type, including the sub-part types whose
            // header is hidden.
            DispatchEvent(lBubbleEvent);

            // 统计活动按钮点击
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(2);  // 2表示打开活动按钮ID
            varStore.AddInt(aIndex.ActivityID);
            // Sent on every selection, so each menu change produces one custom message carrying
            // the code 2 and the activity id.
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CANCEL_NEWNOTIFY, varStore);

        }

        //限时商店部分
        public void FreshLimitShopData(List<LimitShopData> data)
        {
            // Passes the list straight to the limit-shop part; nothing happens when that part was
            // not found.
            if(mLimitShopPart != null)
            {
                mLimitShopPart.FreshData(data);
            }
        }
    }
}
