/*
 * Drives an alliance activity screen. OnStart finds child widgets by path and wires button and
 * list listeners. OnShow defers a red-point record query and a show event by a frame. The owner
 * then feeds data in through InitUIData, which fills the left activity menu, the header timer and
 * the alliance names, and through InitTaskData, which fills the task lists and picks one bottom
 * layout from the activity's Type and MainID. User actions are not acted on here but re-dispatched
 * as BubbleEvents carrying the panel's constants or the menu-click ID. InitTaskData stores its
 * argument so FreshDetailScrollView can replay it, and OnDestroy removes what OnStart added.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using UnityEngine.EventSystems;
using Civilization.Core.Interface;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.Delegate;
using Civilization.Core.Var;
using Civilization.GameLogic.Model;
using ClientNet;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Define;
using System;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel on IPanel with the prefab name "AllianceActivityPanel". It decides no outcome of
    /// clicks itself: rank, timer, close and menu clicks leave the panel only as dispatched events
    /// that listeners on the panel must handle.
    /// </summary>
    public class AllianceActivityPanel : IPanel {
        #region CONST
        /// <summary>
        /// Event IDs this panel dispatches. 10001 fires one frame after OnShow, 10002 on the close
        /// button, and 10003 on the timer button. 10004 fires on the rank buttons in Type1,
        /// Type4/Bottom and Type4/Bottom3. 10005 fires only on the Type4/Bottom2 rank button.
        /// </summary>
        public const int AllianceActivityPanelOnNextFrameShow = 10001;
        public const int OnCloseAllianceActivityPanel = 10002;
        public const int OnShowTimeBtnClickEvent = 10003;
        public const int OnRankBtnClickEvent = 10004;
        public const int OnRankBtnClickEvent2 = 10005;
        /// <summary>
        /// Last argument passed to InitTaskData, stored even when null. FreshDetailScrollView
        /// replays it. The MainID 13 and MainID 14-group descriptions read its EndTime, and there
        /// it is the same object as the data argument.
        /// </summary>
        private AllianceActivityMain mAllianceActivityMain;
        #endregion

        /// <summary>
        /// Overload for uint event types. The value is cast to int and handed to the int overload,
        /// so the uint and int forms of one ID reach the same listeners. In an unchecked context,
        /// values above int.MaxValue wrap to negative IDs.
        /// </summary>
        public void AddEventListener(uint type, OnBubbleEventHandler function)
        {
            AddEventListener((int)type, function);
        }

        /// <summary>
        /// Removal goes through the same int cast, so a listener added through either overload can
        /// be removed through either.
        /// </summary>
        public void RemoveEventListener(uint type, OnBubbleEventHandler function)
        {
            RemoveEventListener((int)type, function);
        }

        /// <summary>
        /// Red-point record created in OnStart. Its change callback redraws the activity menu, and
        /// OnNextFrameShow asks it to QueryData. It is public and is set to null in OnDestroy after
        /// Clear, so outside callers must check it for null.
        /// </summary>
        public AllianceActivityRecord mAllianceActivityRecord;
        #region UI
        /// <summary>
        /// Root of the classic layout: the top area with timer and description, and the bottom area
        /// with the Type1 to Type4 variants. InitTaskData hides it for Type 7 and 8, where
        /// SubPanel1 takes over, and shows it for Type 6 and below. The background, mask, left menu
        /// and close button sit outside it and stay visible.
        /// </summary>
        private GameObject oldPanel;
        /// <summary>
        /// First of the four bottom layouts under OldPanel/BottomArea. Type1 holds the main reward
        /// list, rank button and statistics. Type2 holds a second reward list with description
        /// text. Type3 holds description text only. Type4 holds a third reward list plus three
        /// alternative bottom strips. InitTaskData switches them on and off per activity.
        /// </summary>
        private GameObject mType1;
        /// <summary>
        /// Left activity menu using AllianceActivityScrollItem cells. InitUIData supplies its rows.
        /// InitUIData, OnBtnClick and SelectMenuIndex set its SelectedIndex, and red-point record
        /// changes redraw it.
        /// </summary>
        private LoopVerticalScrollRect mAllianceActivityMainScroll;
        /// <summary>
        /// Timer label inside the BtnShowTime button. InitUIData writes the activity period text
        /// into it. mTimeTxt, its child label, is only looked up and released here.
        /// </summary>
        private CText mTitleTimeTxt;
        private CText mTimeTxt;
        private CText mAllianceDescTxt;
        private CButton mShowTimeBtn;
        private CRawImage mMiddleImg;
        private CText mMiddleText;
        /// <summary>
        /// Reward lists for Type1, Type2 and Type4 (fields without suffix, 2 and 3). All use
        /// AllianceActivityTaskScrollItem cells and all receive the same data.Data rows in
        /// InitTaskData. All share the four drag handlers, so a drag on any one is passed to all
        /// three.
        /// </summary>
        private LoopVerticalScrollRect mAllianceActivityTaskScroll;
        private Button mCloseBtn;
        /// <summary>
        /// Statistics list under Type1, filled with data.UITypes. InitUIData hides it when the
        /// player has no guild name.
        /// </summary>
        private LoopVerticalScrollRect mAllianceActivityDetailScroll;
        private CText mAllianceName;
        private CRawImage mMask;
        private CButton mRankBtn;
        private CText mActivityDes;
        private CText mActivityDes2;
        private CText mActivityDes3;
        private CText mMyInfoTex;
        private CText mRankInfoTex;
        private GameObject mType2;
        private LoopVerticalScrollRect mAllianceActivityTaskScroll2;
        private LoopVerticalScrollRect mAllianceActivityTaskScroll3;
        /// <summary>
        /// Same object as mShowTimeBtn, looked up again by the same path as a plain GameObject.
        /// InitTaskData toggles the button's visibility through this field.
        /// </summary>
        private GameObject mBtnShowTime;
        private GameObject mType3;
        private GameObject mType4;
        private CText mDesContent;
        private CText mDesContent2;
        /// <summary>
        /// Type4/Bottom strip. It shows the alliance level from UIType 12 and, in CityNum, the
        /// Content of UIType 4, alongside a rank button.
        /// </summary>
        private CText AllianceLevel;
        private CText CityNum;
        private CText mAllianceName2;
        private CButton mRankBtn2;
        private CButton mRankBtn3;
        /// <summary>
        /// The three strips inside Type4. Whenever a Type branch in InitTaskData shows Type4, it
        /// turns one strip on and the other two off: Bottom for Type 2 and Bottom2 for Type 6.
        /// </summary>
        private GameObject mBottom1;
        private GameObject mBottom2;
        /// <summary>
        /// Type4/Bottom3 strip. It shows the level from UIType 12, the Content of UIType 17, the
        /// alliance name, and a rank button that raises OnRankBtnClickEvent.
        /// </summary>
        private CText AllianceLevelB3;
        private CText CityNumB3;
        private CText mAllianceNameB3;
        private CButton mRankBtnB3;
        private GameObject mBottom3;
        /// <summary>
        /// Text in Bottom2, built from the first UIType entry when Type is 6.
        /// </summary>
        private CText mDetailInfo;

        /// <summary>
        /// Full-screen background. OnStart loads the same default background texture into it and
        /// into mMask.
        /// </summary>
        private CRawImage mBg;


        /// <summary>
        /// Alternate view found at SubPanel1, outside OldPanel. It is created only if that child
        /// exists, so every use is null-checked. InitUIData always forwards to it, and InitTaskData
        /// opens it for Type 7 and 8 and closes it for Type 6 and below.
        /// </summary>
        private AllianceActivityPanelSubPanel1 mAllianceActivityPanelSubPanel1;
        #endregion

        /// <summary>
        /// Passes the panel name and a boolean flag to the base. Widget lookup waits until OnStart.
        /// </summary>
        public AllianceActivityPanel() : base("AllianceActivityPanel", true) { }

        /// <summary>
        /// Must run before InitUIData or InitTaskData, because every widget field is null until
        /// here. Lookups use hierarchy paths, so a renamed child in the prefab leaves its field
        /// null. Guarded uses of that field then simply skip their work.
        /// </summary>
        public override void OnStart() {
            base.OnStart();
            
            oldPanel = GetChild("OldPanel");

            // The background is only filled when the child exists. The same call is repeated for
            // the mask further down.
            mBg = GetChild<CRawImage>("Bg");
            if (mBg != null)
                API.UITools.SetRawImage(mBg,
                    ResourceDefine.BackgroundPath,
                    ViewData.Background_Path,
                    "default", false, null);

            mType1 = GetChild("OldPanel/BottomArea/Type1");
            // The menu is found at LeftArea, not under OldPanel, so it stays visible when
            // InitTaskData hides OldPanel for Type 7 and 8. Cell clicks bubble up as
            // OnMenuItemClickEvent and reach OnBtnClick.
            mAllianceActivityMainScroll = GetChild<LoopVerticalScrollRect>("LeftArea/ActivityScroll");
            if(mAllianceActivityMainScroll != null)
            {
                mAllianceActivityMainScroll.SetCellClass<AllianceActivityScrollItem>();
                mAllianceActivityMainScroll.AddEventListener(AllianceActivityScrollItem.OnMenuItemClickEvent, OnBtnClick);
            }

            mTitleTimeTxt = GetChild<CText>("OldPanel/TopArea/BtnShowTime/Timer");
            mTimeTxt = GetChild<CText>("OldPanel/TopArea/BtnShowTime/Timer/txtTime");

            mAllianceDescTxt = GetChild<CText>("OldPanel/TopArea/TaskTarget");
            mShowTimeBtn = GetChild<CButton>("OldPanel/TopArea/BtnShowTime");
            if(mShowTimeBtn != null)
            {
                // The timer button only forwards clicks as OnShowTimeBtnClickEvent.
                mShowTimeBtn.onClick.AddListener(OnShowTimeBtnClick);
            }

            // Each task list registers the panel's four handlers for the drag and scroll events
            // its cells raise. OnDestroy must remove exactly these four pairs.
            mAllianceActivityTaskScroll = GetChild<LoopVerticalScrollRect>("OldPanel/BottomArea/Type1/RewardScroll");
            if(mAllianceActivityTaskScroll != null)
            {
                mAllianceActivityTaskScroll.SetCellClass<AllianceActivityTaskScrollItem>();
                mAllianceActivityTaskScroll.AddEventListener(AllianceActivityTaskScrollItem.OnBeginDragEventID, OnBeginDragEvent);
                mAllianceActivityTaskScroll.AddEventListener(AllianceActivityTaskScrollItem.OnEndDragEventID, OnEndDragEvent);
                mAllianceActivityTaskScroll.AddEventListener(AllianceActivityTaskScrollItem.OnDragEventID, OnDragEvent);
                mAllianceActivityTaskScroll.AddEventListener(AllianceActivityTaskScrollItem.OnScrollEventID, OnScrollEvent);
            }

            mAllianceActivityTaskScroll3 = GetChild<LoopVerticalScrollRect>("OldPanel/BottomArea/Type4/RewardScroll");
            if (mAllianceActivityTaskScroll3 != null)
            {
                mAllianceActivityTaskScroll3.SetCellClass<AllianceActivityTaskScrollItem>();
                mAllianceActivityTaskScroll3.AddEventListener(AllianceActivityTaskScrollItem.OnBeginDragEventID, OnBeginDragEvent);
                mAllianceActivityTaskScroll3.AddEventListener(AllianceActivityTaskScrollItem.OnEndDragEventID, OnEndDragEvent);
                mAllianceActivityTaskScroll3.AddEventListener(AllianceActivityTaskScrollItem.OnDragEventID, OnDragEvent);
                mAllianceActivityTaskScroll3.AddEventListener(AllianceActivityTaskScrollItem.OnScrollEventID, OnScrollEvent);
            }

            // Type3 description box. Every Type up to 6 fills it with the joined task
            // descriptions, and Types 3 and 4 then replace that text with ContentDesc.
            mDesContent = GetChild<CText>("OldPanel/BottomArea/Type3/ScrollView/Viewport/Content");

            // The close button sits outside OldPanel, so it also works in the SubPanel1 view. Its
            // clicks only raise OnCloseAllianceActivityPanel.
            mCloseBtn = GetChild<Button>("UIFrame/Close");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnClickCloseBtn);
            }

            // Only the Type1 statistics list gets a cell class. Its rows are set in InitTaskData.
            mAllianceActivityDetailScroll = GetChild<LoopVerticalScrollRect>("OldPanel/BottomArea/Type1/UIScroll");
            if(mAllianceActivityDetailScroll != null)
            {
                mAllianceActivityDetailScroll.SetCellClass<AllianceActivityDetailScrollItem>();
            }

            mAllianceName = GetChild<CText>("OldPanel/BottomArea/Type1/AllianceName/txtName");

            mAllianceName2 = GetChild<CText>("OldPanel/BottomArea/Type4/Bottom/AllianceName/txtName");

            mMask = GetChild<CRawImage>("Mask");
            if (mMask != null)
                API.UITools.SetRawImage(mMask,
                    ResourceDefine.BackgroundPath,
                    ViewData.Background_Path,
                    "default", false, null);

            // Header title text, given a key per activity in InitTaskData.
            mMiddleImg = GetChild<CRawImage>("OldPanel/TopArea/Title");
            mMiddleText = GetChild<CText>("OldPanel/TopArea/TitleTxt");

            // The rank buttons in Type1, Type4/Bottom and Type4/Bottom3 share OnRankBtnClick. The
            // Type4/Bottom2 button uses OnRankBtnClick2, so its clicks arrive with a different
            // event ID.
            mRankBtn = GetChild<CButton>("OldPanel/BottomArea/Type1/BtnRank");
            if(mRankBtn != null)
            {
                mRankBtn.onClick.AddListener(OnRankBtnClick);
            }

            mRankBtn2 = GetChild<CButton>("OldPanel/BottomArea/Type4/Bottom/BtnRank");
            if (mRankBtn2 != null)
            {
                mRankBtn2.onClick.AddListener(OnRankBtnClick);
            }

            mRankBtn3 = GetChild<CButton>("OldPanel/BottomArea/Type4/Bottom2/BtnRank");
            if (mRankBtn3 != null)
            {
                mRankBtn3.onClick.AddListener(OnRankBtnClick2);
            }

            // Three copies of the activity body text, one per layout. InitTaskData writes
            // data.ContentDesc into all three, so whichever layout is active shows it.
            mActivityDes = GetChild<CText>("OldPanel/BottomArea/Type1/ActivityDes");
            mActivityDes2 = GetChild<CText>("OldPanel/BottomArea/Type2/ActivityDes");
            mActivityDes3 = GetChild<CText>("OldPanel/BottomArea/Type4/ActivityDes");

            // These section titles are set once here from localization keys, not per activity.
            mMyInfoTex = GetChild<CText>("OldPanel/BottomArea/Type1/MyInfo/TitleTxt");
            mMyInfoTex.text = API.Text.GetUIString("UI_AllianceActivity_Title2");

            mRankInfoTex = GetChild<CText>("OldPanel/BottomArea/Type1/RankInfo/TitleTxt");
            mRankInfoTex.text = API.Text.GetUIString("UI_AllianceActivity_Title1");
            mType2 = GetChild("OldPanel/BottomArea/Type2");
            mAllianceActivityTaskScroll2 = GetChild<LoopVerticalScrollRect>("OldPanel/BottomArea/Type2/RewardScroll");
            if (mAllianceActivityTaskScroll2 != null)
            {
                mAllianceActivityTaskScroll2.SetCellClass<AllianceActivityTaskScrollItem>();
                mAllianceActivityTaskScroll2.AddEventListener(AllianceActivityTaskScrollItem.OnBeginDragEventID, OnBeginDragEvent);
                mAllianceActivityTaskScroll2.AddEventListener(AllianceActivityTaskScrollItem.OnEndDragEventID, OnEndDragEvent);
                mAllianceActivityTaskScroll2.AddEventListener(AllianceActivityTaskScrollItem.OnDragEventID, OnDragEvent);
                mAllianceActivityTaskScroll2.AddEventListener(AllianceActivityTaskScrollItem.OnScrollEventID, OnScrollEvent);
            }

            mBtnShowTime = GetChild("OldPanel/TopArea/BtnShowTime");
            mType3 = GetChild("OldPanel/BottomArea/Type3");
            mType4 = GetChild("OldPanel/BottomArea/Type4");


            // Type2 description box. Type 5 writes the localized ContentDesc into it, and the
            // MainID 18 to 27 group writes the localized MainDesc.
            mDesContent2 = GetChild<CText>("OldPanel/BottomArea/Type2/ScrollView/Viewport/Content");

            AllianceLevel = GetChild<CText>("OldPanel/BottomArea/Type4/Bottom/Item1/Num");
            CityNum = GetChild<CText>("OldPanel/BottomArea/Type4/Bottom/Item2/Num");
            mBottom1 = GetChild("OldPanel/BottomArea/Type4/Bottom");
            mBottom2 = GetChild("OldPanel/BottomArea/Type4/Bottom2");

            AllianceLevelB3 = GetChild<CText>("OldPanel/BottomArea/Type4/Bottom3/Item1/Num");
            CityNumB3 = GetChild<CText>("OldPanel/BottomArea/Type4/Bottom3/Item2/Num");

            mAllianceNameB3 = GetChild<CText>("OldPanel/BottomArea/Type4/Bottom3/AllianceName/txtName");
            mRankBtnB3 = GetChild<CButton>("OldPanel/BottomArea/Type4/Bottom3/BtnRank");
            if (mRankBtnB3 != null)
            {
                mRankBtnB3.onClick.AddListener(OnRankBtnClick);
            }


            mBottom3 = GetChild("OldPanel/BottomArea/Type4/Bottom3");
            mDetailInfo = GetChild<CText>("OldPanel/BottomArea/Type4/Bottom2/DetailInfo");

            //subui
            GameObject subPanelObj = GetChild("SubPanel1");
            // When the prefab lacks SubPanel1, the panel still works with the classic layout only.
            if(subPanelObj != null)
            {
                mAllianceActivityPanelSubPanel1 = new AllianceActivityPanelSubPanel1(subPanelObj);
            }

            // The record is created and hooked after the menu scroll lookup, because its callback
            // refreshes that scroll. No query runs until OnNextFrameShow.
            mAllianceActivityRecord = new AllianceActivityRecord();
            mAllianceActivityRecord.RegistCallback(OnRedPointRecordChange);
        }

        /// <summary>
        /// Change callback of the red-point record. Any added, removed or updated row redraws the
        /// visible menu cells in place with RefreshCells, so the item list and selection are kept.
        /// The record, item and row arguments are not read, and other modes do nothing.
        /// </summary>
        private void OnRedPointRecordChange(RecordMode mode, Record<AllianceActivity> record, AllianceActivity item, int row)
        {
            switch (mode)
            {
                case RecordMode.ADD:
                case RecordMode.REMOVE:
                case RecordMode.UPDATE:
                    {
                        if (mAllianceActivityMainScroll != null)
                        {
                            mAllianceActivityMainScroll.RefreshCells();
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        public override void OnShow(VarStore varStore = null) {
            base.OnShow(varStore);
            // Showing only schedules work through API.NextFrame. The show event and the record
            // query do not run inside OnShow itself.
            API.NextFrame.Add(1, OnNextFrameShow, null);
        }

        /// <summary>
        /// Deferred part of showing. It first dispatches AllianceActivityPanelOnNextFrameShow with
        /// no payload, then queries the red-point record. The query is skipped once OnDestroy has
        /// set the record to null.
        /// </summary>
        private void OnNextFrameShow(VarStore varStore)
        {
            BubbleEvent bEvent = new BubbleEvent(AllianceActivityPanelOnNextFrameShow);
            DispatchEvent(bEvent);
            if (mAllianceActivityRecord != null)
            {
                mAllianceActivityRecord.QueryData();
            }
        }

        /// <summary>
        /// Hiding keeps every listener and all data. Only OnDestroy tears them down.
        /// </summary>
        public override void OnHide() {
            base.OnHide();
        }

        /// <summary>
        /// Reverses OnStart. Each listener is removed before its widget reference is dropped. Then
        /// the record is cleared and its callback unregistered, so later record changes no longer
        /// reach this panel. base.OnDestroy runs last.
        /// </summary>
        public override void OnDestroy() {
            if (mAllianceActivityMainScroll != null)
            {
                mAllianceActivityMainScroll.RemoveEventListener(AllianceActivityScrollItem.OnMenuItemClickEvent, OnBtnClick);
                // Nulling the menu makes the guard in OnRedPointRecordChange skip any late
                // refresh.
                mAllianceActivityMainScroll = null;
            }
            // Plain labels are just dropped. Widgets that carry listeners are unhooked first in
            // the blocks that follow.
            mTimeTxt = null;
            mAllianceDescTxt = null;
            if(mShowTimeBtn != null)
            {
                mShowTimeBtn.onClick.RemoveListener(OnShowTimeBtnClick);
                mShowTimeBtn = null;
            }

            if(mAllianceActivityTaskScroll != null)
            {
                mAllianceActivityTaskScroll.RemoveEventListener(AllianceActivityTaskScrollItem.OnBeginDragEventID, OnBeginDragEvent);
                mAllianceActivityTaskScroll.RemoveEventListener(AllianceActivityTaskScrollItem.OnEndDragEventID, OnEndDragEvent);
                mAllianceActivityTaskScroll.RemoveEventListener(AllianceActivityTaskScrollItem.OnDragEventID, OnDragEvent);
                mAllianceActivityTaskScroll.RemoveEventListener(AllianceActivityTaskScrollItem.OnScrollEventID, OnScrollEvent);
                mAllianceActivityTaskScroll = null;
            }

            if(mAllianceActivityTaskScroll3 != null)
            {
                mAllianceActivityTaskScroll3.RemoveEventListener(AllianceActivityTaskScrollItem.OnBeginDragEventID, OnBeginDragEvent);
                mAllianceActivityTaskScroll3.RemoveEventListener(AllianceActivityTaskScrollItem.OnEndDragEventID, OnEndDragEvent);
                mAllianceActivityTaskScroll3.RemoveEventListener(AllianceActivityTaskScrollItem.OnDragEventID, OnDragEvent);
                mAllianceActivityTaskScroll3.RemoveEventListener(AllianceActivityTaskScrollItem.OnScrollEventID, OnScrollEvent);
                mAllianceActivityTaskScroll3 = null;
            }


            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickCloseBtn);
            }

            mTitleTimeTxt = null;
            mAllianceName = null;
            mMiddleImg = null;

            if(mRankBtn != null)
            {
                mRankBtn.onClick.RemoveListener(OnRankBtnClick);
                mRankBtn = null;
            }

            if (mRankBtn2 != null)
            {
                mRankBtn2.onClick.RemoveListener(OnRankBtnClick);
                mRankBtn2 = null;
            }

            if (mRankBtn3 != null)
            {
                mRankBtn3.onClick.RemoveListener(OnRankBtnClick2);
                mRankBtn3 = null;
            }

            if (mRankBtnB3 != null)
            {
                mRankBtnB3.onClick.RemoveListener(OnRankBtnClick);
                mRankBtnB3 = null;
            }
            mType1 = null;
            mType2 = null;
            if(mAllianceActivityTaskScroll2 != null)
            {
                mAllianceActivityTaskScroll2.RemoveEventListener(AllianceActivityTaskScrollItem.OnBeginDragEventID, OnBeginDragEvent);
                mAllianceActivityTaskScroll2.RemoveEventListener(AllianceActivityTaskScrollItem.OnEndDragEventID, OnEndDragEvent);
                mAllianceActivityTaskScroll2.RemoveEventListener(AllianceActivityTaskScrollItem.OnDragEventID, OnDragEvent);
                mAllianceActivityTaskScroll2.RemoveEventListener(AllianceActivityTaskScrollItem.OnScrollEventID, OnScrollEvent);
                mAllianceActivityTaskScroll2 = null;
            }
            mBtnShowTime = null;

            if (mAllianceActivityRecord != null)
            {
                // Clear runs before UnRegistCallback, and the field is nulled only after both
                // calls.
                mAllianceActivityRecord.Clear();
                mAllianceActivityRecord.UnRegistCallback(OnRedPointRecordChange);
                mAllianceActivityRecord = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Drag-start handler shared by all three task lists. The event's first object slot must
        /// hold a PointerEventData, and anything else is ignored. The data is passed to OnBeginDrag
        /// of every task list, not only the one whose cell raised it, so dragging over a cell moves
        /// the lists.
        /// </summary>
        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bevent = bEvent as BubbleEvent;
            if(bevent != null && bevent.data != null)
            {
                PointerEventData data = bevent.data.GetObject(0) as PointerEventData;
                if(data != null)
                {
                    if(mAllianceActivityTaskScroll2 != null)
                    {
                        mAllianceActivityTaskScroll2.OnBeginDrag(data);
                    }
                    if(mAllianceActivityTaskScroll != null)
                    {
                        mAllianceActivityTaskScroll.OnBeginDrag(data);
                    }
                    if (mAllianceActivityTaskScroll3 != null)
                    {
                        mAllianceActivityTaskScroll3.OnBeginDrag(data);
                    }
                }
            }
        }
        /// <summary>
        /// Drag-end counterpart of OnBeginDragEvent. It has the same payload rule and fan-out to
        /// all three lists, so every list that began a drag is also told it ended.
        /// </summary>
        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bevent = bEvent as BubbleEvent;
            if (bevent != null && bevent.data != null)
            {
                PointerEventData data = bevent.data.GetObject(0) as PointerEventData;
                if (data != null)
                {
                    if (mAllianceActivityTaskScroll2 != null)
                    {
                        mAllianceActivityTaskScroll2.OnEndDrag(data);
                    }
                    if (mAllianceActivityTaskScroll != null)
                    {
                        mAllianceActivityTaskScroll.OnEndDrag(data);
                    }
                    if (mAllianceActivityTaskScroll3 != null)
                    {
                        mAllianceActivityTaskScroll3.OnEndDrag(data);
                    }
                }
            }
        }
        /// <summary>
        /// Per-frame drag counterpart. Each pointer move reaches OnDrag of all three task lists.
        /// </summary>
        public void OnDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bevent = bEvent as BubbleEvent;
            if (bevent != null && bevent.data != null)
            {
                PointerEventData data = bevent.data.GetObject(0) as PointerEventData;
                if (data != null)
                {
                    if (mAllianceActivityTaskScroll2 != null)
                    {
                        mAllianceActivityTaskScroll2.OnDrag(data);
                    }
                    if (mAllianceActivityTaskScroll != null)
                    {
                        mAllianceActivityTaskScroll.OnDrag(data);
                    }
                    if (mAllianceActivityTaskScroll3 != null)
                    {
                        mAllianceActivityTaskScroll3.OnDrag(data);
                    }
                }
            }
        }
        /// <summary>
        /// Scroll-wheel counterpart. The same PointerEventData payload goes to OnScroll of all
        /// three task lists.
        /// </summary>
        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bevent = bEvent as BubbleEvent;
            if (bevent != null && bevent.data != null)
            {
                PointerEventData data = bevent.data.GetObject(0) as PointerEventData;
                if (data != null)
                {
                    if (mAllianceActivityTaskScroll2 != null)
                    {
                        mAllianceActivityTaskScroll2.OnScroll(data);
                    }
                    if (mAllianceActivityTaskScroll != null)
                    {
                        mAllianceActivityTaskScroll.OnScroll(data);
                    }
                    if (mAllianceActivityTaskScroll3 != null)
                    {
                        mAllianceActivityTaskScroll3.OnScroll(data);
                    }
                }
            }
        }


        /// <summary>
        /// Fills the left menu, the header and the name labels. The initial selection is the first
        /// row, in data order, whose MainID parses to a value in startFunIndexList, otherwise row
        /// 0. Example: MainIDs "1","3","5" with startFunIndexList [5,3] selects row 1 ("3"),
        /// because the loop walks data, not the list.
        /// </summary>
        public void InitUIData(AllianceActivityData data, List<int> startFunIndexList)
        {
            int selectIndex = 0;
            if (mAllianceActivityMainScroll != null && data != null && data.Data != null) {
                if (startFunIndexList != null && startFunIndexList.Count > 0) {
                    for (int i = 0; i < data.Data.Count; i++) {
                        // MainID is a string. It is parsed per row, and only rows whose parsed
                        // value appears in the list can be chosen.
                        int id = API.Tools.IntParse(data.Data[i].MainID);
                        if (startFunIndexList.Contains(id)) {
                            selectIndex = i;
                            break;
                        }
                    }
                }
                // Order matters here. Rows are set before SelectedIndex, and RefillCells then
                // rebuilds the cells with that selection.
                mAllianceActivityMainScroll.SetObjectsToFill(new ArrayList(data.Data));
                mAllianceActivityMainScroll.SelectedIndex = selectIndex;
                mAllianceActivityMainScroll.RefillCells();

                // Raises the same OnMenuItemClickEvent a menu click would, with the chosen index,
                // so listeners react as if the player had tapped that row. It is only dispatched
                // when the menu exists and data has rows.
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(selectIndex);
                BubbleEvent bEvent = new BubbleEvent(AllianceActivityScrollItem.OnMenuItemClickEvent, varStore);
                DispatchEvent(bEvent);
            }

            // Header timer text. The period label built from data.TimeName is followed either by a
            // day/hour value from data.MaxLeftTime or, in the ERA_INDEX_HEGEMONY age, by the
            // AllianceActivityPanel006 text. Nothing is written when WorldTrendDataService is
            // unavailable.
            if (mTitleTimeTxt != null)
            {
                int day = 0;
                int hours = 0;
                int mins = 0;
                int sec = 0;
                string strTips = API.Text.GetUIString("UI_AllianceActivity_07", data.TimeName);
                WorldTrendDataService service = API.DataService.Get<WorldTrendDataService>();
                if (service != null)
                {
                    if (service.CurAgeId != WorldTrendHelper.EraIndex.ERA_INDEX_HEGEMONY)
                    {
                        // MaxLeftTime is split into day, hours, mins and sec. Only day and hours
                        // are passed to the UI_AllianceActivity_26 string, so minutes and seconds
                        // do not appear.
                        API.Tools.ConvertSecondToDate(data.MaxLeftTime, ref day, ref hours, ref mins, ref sec);
                        string strTime = API.Text.GetUIString("UI_AllianceActivity_26", day, hours);
                        mTitleTimeTxt.text = API.StringHelper.StringBuilder(strTips, strTime);
                    }
                    else
                    {
                        string strTime = API.Text.GetUIString("AllianceActivityPanel006");
                        mTitleTimeTxt.text = API.StringHelper.StringBuilder(strTips, strTime);
                    }
                }
            }

            // Without a guild name, the Type1 name label shows the AllianceActivityPanel001 text
            // and the statistics list is hidden. With a name, the list is shown again on the next
            // InitUIData.
            if(mAllianceName != null)
            {
                string strName = API.Role.GuildName;
                if (string.IsNullOrEmpty(strName))
                {
                    mAllianceName.text = API.Text.GetUIString("AllianceActivityPanel001");
                    if (mAllianceActivityDetailScroll != null)
                    {
                        mAllianceActivityDetailScroll.gameObject.SetActive(false);
                    }
                }
                else
                {
                    mAllianceName.text = strName;
                    if (mAllianceActivityDetailScroll != null)
                    {
                        mAllianceActivityDetailScroll.gameObject.SetActive(true);
                    }
                }
            }

            // Both Type4 name labels are written only when both exist, so one missing label leaves
            // the other unset too.
            if (mAllianceName2 != null && mAllianceNameB3 != null)
            {
                string strName = API.Role.GuildName;
                if (string.IsNullOrEmpty(strName))
                {
                    mAllianceName2.text = API.Text.GetUIString("AllianceActivityPanel001");
                    mAllianceNameB3.text = API.Text.GetUIString("AllianceActivityPanel001");
                }
                else
                {
                    mAllianceName2.text = strName;
                    mAllianceNameB3.text = strName;
                }
            }


            // The sub-panel gets the same data and selection even while the classic layout is
            // showing, before any InitTaskData decides which view to use.
            if (mAllianceActivityPanelSubPanel1 != null)
            {
                mAllianceActivityPanelSubPanel1.InitUIData(data, selectIndex);
            }
        }

        /// <summary>
        /// 任务
        /// </summary>
        /// <param name="data"></param>
        public void InitTaskData(AllianceActivityMain data)
        {
            // Shows one activity. The reference is stored first, even when null, so
            // FreshDetailScrollView can replay it. Type 8 and 7 hand the data to SubPanel1 and
            // hide OldPanel. Type 6 and below, including negative values, use OldPanel. Any other
            // Type only updates the stored reference. On the OldPanel path, shared widgets are
            // filled first and the layout for the exact Type is chosen last.
            mAllianceActivityMain = data;
            if (data != null)
            {
                // The sub-panel is opened before it gets its data, and OldPanel is hidden in
                // between. Type 7 goes through the same three steps.
                if (data.Type == 8)
                {
                    if (mAllianceActivityPanelSubPanel1 != null)
                    {
                        mAllianceActivityPanelSubPanel1.Open(null);
                    }
                    if (oldPanel != null)
                    {
                        oldPanel.gameObject.SetActive(false);
                    }
                    if (mAllianceActivityPanelSubPanel1 != null)
                    {
                        mAllianceActivityPanelSubPanel1.InitTaskData(data);
                    }
                }
                else if (data.Type == 7)
                {
                    if (mAllianceActivityPanelSubPanel1 != null)
                    {
                        mAllianceActivityPanelSubPanel1.Open(null);
                    }
                    if (oldPanel != null)
                    {
                        oldPanel.gameObject.SetActive(false);
                    }
                    if (mAllianceActivityPanelSubPanel1 != null)
                    {
                        mAllianceActivityPanelSubPanel1.InitTaskData(data);
                    }
                }
                else if (data.Type <= 6)
                {
                    // Classic path. The sub-panel is closed first so that only one of the two
                    // views is active.
                    if (mAllianceActivityPanelSubPanel1 != null)
                    {
                        mAllianceActivityPanelSubPanel1.Close();
                    }
                    if (oldPanel != null)
                    {
                        oldPanel.gameObject.SetActive(true);
                    }

                    // The three task lists receive identical rows. Each list is cleared, given a
                    // new ArrayList holding the elements of data.Data, and rebuilt.
                    if (mAllianceActivityTaskScroll != null)
                    {
                        mAllianceActivityTaskScroll.ClearCells();
                        mAllianceActivityTaskScroll.SetObjectsToFill(new ArrayList(data.Data));
                        mAllianceActivityTaskScroll.RefillCells();
                    }
                    if (mAllianceActivityTaskScroll3 != null)
                    {
                        mAllianceActivityTaskScroll3.ClearCells();
                        mAllianceActivityTaskScroll3.SetObjectsToFill(new ArrayList(data.Data));
                        mAllianceActivityTaskScroll3.RefillCells();
                    }
                    if (mAllianceActivityTaskScroll2 != null)
                    {
                        mAllianceActivityTaskScroll2.ClearCells();
                        mAllianceActivityTaskScroll2.SetObjectsToFill(new ArrayList(data.Data));
                        mAllianceActivityTaskScroll2.RefillCells();
                    }

                    // Joins every task description into one text, each prefixed with a newline, so
                    // tasks A and B become "\nA\nB". Two description keys get computed arguments.
                    // Any other key is looked up with no arguments.
                    if (mDesContent != null)
                    {
                        string content = string.Empty;
                        for (int i = 0; i < data.Data.Count; i++)
                        {
                            AllianceActivityTask task = data.Data[i];
                            DHeroSTrainSer heroTrain = null;
                            // The hero-train table and the world-trend service are fetched for
                            // each task. For the two special keys, a missing table, service or
                            // entry for the current age means that task adds no line at all.
                            heroTrain = API.Serial.GetXmlSerializer<DHeroSTrainSer>(string.Empty);
                            WorldTrendDataService service = API.DataService.Get<WorldTrendDataService>();
                            // Key AllianceActivityTask_1077 gets two arguments:
                            // MaxPlayerLevelLimit - 20 and the age's hero-train Level + 5.
                            // Example: a limit of 100 and Level 40 give 80 and 45.
                            if (task.TaskDesc.Equals("AllianceActivityTask_1077"))
                            {

                                if (heroTrain != null && service != null)
                                {
                                    // The age index is the numeric value of CurAgeId, used as the
                                    // hero-train lookup key.
                                    int age = (int)service.CurAgeId;
                                    DHeroSTrainInfo info = heroTrain.GetHeroTrain(age);
                                    if (info != null)
                                    {
                                        int lv = info.Level;
                                        int silvel = info.SoldierLevel;
                                        int prop = info.ResProp;
                                        content = API.StringHelper.StringBuilder(content, "\n", API.Text.GetUIString(task.TaskDesc, (service.MaxPlayerLevelLimit - 20), (lv + 5)));
                                    }
                                }
                            }
                            else if (task.TaskDesc.Equals("AllianceActivityTask_1078"))
                            {
                                // Key AllianceActivityTask_1078 gets four arguments:
                                // MaxPlayerLevelLimit - 30, Level + 5, SoldierLevel and ResProp.
                                // Example: limit 100, Level 40, SoldierLevel 6 and ResProp 3 give
                                // 70, 45, 6 and 3.
                                if (heroTrain != null && service != null)
                                {
                                    int age = (int)service.CurAgeId;
                                    DHeroSTrainInfo info = heroTrain.GetHeroTrain(age);
                                    if (info != null)
                                    {
                                        int lv = info.Level;
                                        int silvel = info.SoldierLevel;
                                        int prop = info.ResProp;
                                        content = API.StringHelper.StringBuilder(content, "\n", API.Text.GetUIString(task.TaskDesc, (service.MaxPlayerLevelLimit - 30), (lv + 5), silvel, prop));
                                    }
                                }
                            }
                            else
                            {
                                content = API.StringHelper.StringBuilder(content, "\n", API.Text.GetUIString(task.TaskDesc));
                            }
                        }
                        // Written for every Type up to 6. Types 3 and 4 then overwrite it with
                        // ContentDesc.
                        mDesContent.text = content;
                    }




                    // The statistics list in Type1 shows one cell per data.UITypes entry.
                    if (mAllianceActivityDetailScroll != null)
                    {
                        mAllianceActivityDetailScroll.SetObjectsToFill(new ArrayList(data.UITypes));
                        mAllianceActivityDetailScroll.RefillCells();
                    }



                    // List.Find returns the first entry with Type 12, or null when there is none,
                    // in which case both level labels keep their previous text.
                    UIType uitype = data.UITypes.Find(temp =>
                            {
                                if (temp.Type == 12)
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            });
                    if(uitype != null)
                    {
                        // Content is parsed to an int and formatted by GetContryLevel for both the
                        // Bottom and Bottom3 strips.
                        int num = API.StringHelper.IntParse(uitype.Content);
                        if(AllianceLevel != null)
                        {
                            AllianceLevel.text = API.UITools.GetContryLevel(num);
                        }
                        if(AllianceLevelB3 != null)
                        {
                            AllianceLevelB3.text = API.UITools.GetContryLevel(num);
                        }
                    }

                    // The first UIType 4 entry's Content goes unchanged into the Bottom count
                    // label. The Bottom3 count below comes from Type 17 instead.
                    uitype = data.UITypes.Find(temp =>
                    {
                        if (temp.Type == 4)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    });
                    if(uitype != null)
                    {
                        if(CityNum != null)
                        {
                            CityNum.text = uitype.Content;
                        }
                    }

                    uitype = data.UITypes.Find(temp =>
                    {
                        if (temp.Type == 17)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    });
                    if (uitype != null)
                    {
                        if (CityNumB3 != null)
                        {
                            CityNumB3.text = uitype.Content;
                        }
                    }


                    // Default header description from MainDesc. Several Type and MainID branches
                    // below overwrite it with a formatted end time, or clear it.
                    if (mAllianceDescTxt != null)
                    {
                        mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc);
                    }

                    // ContentDesc is written as raw text here. Types 3, 4 and 5 later pass it
                    // through GetUIString for their own description boxes.
                    if(mActivityDes != null)
                    {
                        mActivityDes.text = data.ContentDesc;
                    }
                    if (mActivityDes2 != null) {
                        mActivityDes2.text = data.ContentDesc;
                    }
                    if (mActivityDes3 != null)
                    {
                        mActivityDes3.text = data.ContentDesc;
                    }

                    if (mMiddleImg != null)
                    {
                    }
                    // Generic title key: "AllianceActivityScrollItem" followed by MainID, so
                    // MainID "18" gives AllianceActivityScrollItem18. Several MainID cases under
                    // Type 0 replace it with another key.
                    if (mMiddleText != null)
                    {
                        mMiddleText.text = API.Text.GetUIString(API.StringHelper.StringBuilder("AllianceActivityScrollItem", data.MainID));
                    }
                    // The end time for the Type 1 to 7 descriptions comes from the
                    // AllianceActivity that AllianceActivityDataService holds for this MainID, not
                    // from data.EndTime. It stays 0 when the service or the activity is missing,
                    // which selects the AllianceActivityPanel006 text.
                    long taskEndTime = 0L;
                    AllianceActivityDataService service2 = API.DataService.Get<AllianceActivityDataService>();
                    if (service2 != null) {
                        AllianceActivity allianceActivity = service2.GetAllianceActivity(API.StringHelper.IntParse(data.MainID));
                        if (allianceActivity != null) {
                            taskEndTime = allianceActivity.EndTime;
                        }
                    }

                    // Type 0: the layout depends on MainID. Type4 is hidden, and the cases then
                    // choose Type1 (MainIDs 1 to 13), Type2 (18 to 23, 26, 27) or Type3 (14 to 17,
                    // 24, 25, 28). A MainID in none of the cases leaves Type1 to Type3 as the
                    // previous activity left them.
                    if (data.Type == 0)
                    {
                        if (mType4 != null)
                        {
                            mType4.SetActive(false);
                        }

                        switch (data.MainID)
                        {
                            // MainIDs 1, 3, 5, 7, 9 and 11 share one shape. Each sets a title key,
                            // the rank button, the timer button and Type1 only. Each also sets a
                            // UI_AllianceActivityTips_ key with the MainID's number, which
                            // replaces the MainDesc text.
                            case "1":
                                {
                                    if (mMiddleImg != null)
                                    {
                                    }
                                    if (mMiddleText != null)
                                    {
                                        mMiddleText.text = API.Text.GetUIString("UI_AllianceAtivity_1");
                                    }
                                    if (mRankBtn != null)
                                    {
                                        mRankBtn.gameObject.SetActive(true);
                                    }
                                    mAllianceDescTxt.text = API.Text.GetUIString("UI_AllianceActivityTips_1");
                                    if (mBtnShowTime != null)
                                    {
                                        mBtnShowTime.gameObject.SetActive(true);
                                    }
                                    if (mType1 != null)
                                    {
                                        mType1.gameObject.SetActive(true);
                                    }
                                    if (mType2 != null)
                                    {
                                        mType2.gameObject.SetActive(false);
                                    }
                                    if (mType3 != null)
                                    {
                                        mType3.gameObject.SetActive(false);
                                    }
                                }
                                break;
                            case "3":
                                {
                                    if (mMiddleImg != null)
                                    {
                                    }
                                    if (mMiddleText != null)
                                    {
                                        mMiddleText.text = API.Text.GetUIString("UI_AllianceAtivity_3");
                                    }
                                    if (mRankBtn != null)
                                    {
                                        mRankBtn.gameObject.SetActive(true);
                                    }

                                    mAllianceDescTxt.text = API.Text.GetUIString("UI_AllianceActivityTips_3");
                                    if (mBtnShowTime != null)
                                    {
                                        mBtnShowTime.gameObject.SetActive(true);
                                    }
                                    if (mType1 != null)
                                    {
                                        mType1.gameObject.SetActive(true);
                                    }
                                    if (mType2 != null)
                                    {
                                        mType2.gameObject.SetActive(false);
                                    }
                                    if (mType3 != null)
                                    {
                                        mType3.gameObject.SetActive(false);
                                    }
                                }
                                break;
                            case "5":
                                {
                                    if (mMiddleImg != null)
                                    {
                                    }
                                    if (mMiddleText != null)
                                    {
                                        mMiddleText.text = API.Text.GetUIString("UI_AllianceAtivity_5");
                                    }
                                    if (mRankBtn != null)
                                    {
                                        mRankBtn.gameObject.SetActive(true);
                                    }

                                    mAllianceDescTxt.text = API.Text.GetUIString("UI_AllianceActivityTips_5");
                                    if (mBtnShowTime != null)
                                    {
                                        mBtnShowTime.gameObject.SetActive(true);
                                    }
                                    if (mType1 != null)
                                    {
                                        mType1.gameObject.SetActive(true);
                                    }
                                    if (mType2 != null)
                                    {
                                        mType2.gameObject.SetActive(false);
                                    }
                                    if (mType3 != null)
                                    {
                                        mType3.gameObject.SetActive(false);
                                    }
                                }
                                break;
                            case "7":
                                {
                                    if (mMiddleImg != null)
                                    {
                                    }
                                    if (mMiddleText != null)
                                    {
                                        mMiddleText.text = API.Text.GetUIString("UI_AllianceAtivity_7");
                                    }
                                    if (mRankBtn != null)
                                    {
                                        mRankBtn.gameObject.SetActive(true);
                                    }

                                    mAllianceDescTxt.text = API.Text.GetUIString("UI_AllianceActivityTips_7");
                                    if (mBtnShowTime != null)
                                    {
                                        mBtnShowTime.gameObject.SetActive(true);
                                    }
                                    if (mType1 != null)
                                    {
                                        mType1.gameObject.SetActive(true);
                                    }
                                    if (mType2 != null)
                                    {
                                        mType2.gameObject.SetActive(false);
                                    }
                                    if (mType3 != null)
                                    {
                                        mType3.gameObject.SetActive(false);
                                    }
                                }
                                break;
                            case "9":
                                {
                                    if (mMiddleImg != null)
                                    {
                                    }
                                    if (mMiddleText != null)
                                    {
                                        mMiddleText.text = API.Text.GetUIString("UI_AllianceAtivity_7");
                                    }
                                    if (mRankBtn != null)
                                    {
                                        mRankBtn.gameObject.SetActive(true);
                                    }

                                    mAllianceDescTxt.text = API.Text.GetUIString("UI_AllianceActivityTips_9");
                                    if (mBtnShowTime != null)
                                    {
                                        mBtnShowTime.gameObject.SetActive(true);
                                    }
                                    if (mType1 != null)
                                    {
                                        mType1.gameObject.SetActive(true);
                                    }
                                    if (mType2 != null)
                                    {
                                        mType2.gameObject.SetActive(false);
                                    }
                                    if (mType3 != null)
                                    {
                                        mType3.gameObject.SetActive(false);
                                    }
                                }
                                break;
                            case "11":
                                {
                                    if (mMiddleImg != null)
                                    {
                                    }
                                    if (mMiddleText != null)
                                    {
                                        mMiddleText.text = API.Text.GetUIString("UI_AllianceAtivity_11");
                                    }
                                    if (mRankBtn != null)
                                    {
                                        mRankBtn.gameObject.SetActive(true);
                                    }

                                    mAllianceDescTxt.text = API.Text.GetUIString("UI_AllianceActivityTips_11");
                                    if (mBtnShowTime != null)
                                    {
                                        mBtnShowTime.gameObject.SetActive(true);
                                    }
                                    if (mType1 != null)
                                    {
                                        mType1.gameObject.SetActive(true);
                                    }
                                    if (mType2 != null)
                                    {
                                        mType2.gameObject.SetActive(false);
                                    }
                                    if (mType3 != null)
                                    {
                                        mType3.gameObject.SetActive(false);
                                    }
                                }
                                break;
                            // MainID 2 and the even IDs 4 to 12 keep the MainDesc description set
                            // above. IDs 4, 6, 8, 10 and 12 share the UI_AllianceAtivity_4 title.
                            case "2":
                                {
                                    if (mMiddleImg != null)
                                    {
                                    }
                                    if (mMiddleText != null)
                                    {
                                        mMiddleText.text = API.Text.GetUIString("UI_AllianceAtivity_2");
                                    }
                                    if (mRankBtn != null)
                                    {
                                        mRankBtn.gameObject.SetActive(true);
                                    }

                                    if (mBtnShowTime != null)
                                    {
                                        mBtnShowTime.gameObject.SetActive(true);
                                    }
                                    if (mType1 != null)
                                    {
                                        mType1.gameObject.SetActive(true);
                                    }
                                    if (mType2 != null)
                                    {
                                        mType2.gameObject.SetActive(false);
                                    }
                                    if (mType3 != null)
                                    {
                                        mType3.gameObject.SetActive(false);
                                    }
                                }
                                break;
                            case "4":
                            case "6":
                            case "8":
                            case "10":
                            case "12":
                                {
                                    if (mMiddleImg != null)
                                    {
                                    }
                                    if (mMiddleText != null)
                                    {
                                        mMiddleText.text = API.Text.GetUIString("UI_AllianceAtivity_4");
                                    }
                                    if (mRankBtn != null)
                                    {
                                        mRankBtn.gameObject.SetActive(true);
                                    }

                                    if (mBtnShowTime != null)
                                    {
                                        mBtnShowTime.gameObject.SetActive(true);
                                    }
                                    if (mType1 != null)
                                    {
                                        mType1.gameObject.SetActive(true);
                                    }
                                    if (mType2 != null)
                                    {
                                        mType2.gameObject.SetActive(false);
                                    }
                                    if (mType3 != null)
                                    {
                                        mType3.gameObject.SetActive(false);
                                    }
                                }
                                break;
                            // MainID 13 hides the timer button and puts the end time into the
                            // description. data.EndTime only chooses the branch. The formatted
                            // value is read from mAllianceActivityMain, which is the same object
                            // as data.
                            case "13":
                                {
                                    if (mMiddleImg != null)
                                    {
                                    }
                                    if (mMiddleText != null)
                                    {
                                        mMiddleText.text = API.Text.GetUIString("UI_AllianceAtivity_13");
                                    }
                                    if (mRankBtn != null)
                                    {
                                        mRankBtn.gameObject.SetActive(true);
                                    }

                                    if (mBtnShowTime != null)
                                    {
                                        mBtnShowTime.gameObject.SetActive(false);
                                    }
                                    if (mType1 != null)
                                    {
                                        mType1.gameObject.SetActive(true);
                                    }
                                    if (mType2 != null)
                                    {
                                        mType2.gameObject.SetActive(false);
                                    }

                                    if (mAllianceDescTxt != null)
                                    {
                                        string str = string.Empty;
                                        // Any positive EndTime is formatted, even one already
                                        // past. Zero or less uses the AllianceActivityPanel006
                                        // text.
                                        if (data.EndTime > 0L)
                                        {
                                            DateTime showTime = API.GameTime.ConvertSecsToServerDataTime(mAllianceActivityMain.EndTime);
                                            // The "yyyy-MM-dd HH:mm" pattern uses a 24-hour clock
                                            // and leaves out seconds.
                                            string strEndTime = showTime.ToString("yyyy-MM-dd HH:mm");
                                            mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, strEndTime);
                                        }
                                        else
                                        {
                                            str = API.Text.GetUIString("AllianceActivityPanel006");
                                            mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, str);
                                        }
                                    }

                                    if (mType3 != null)
                                    {
                                        mType3.gameObject.SetActive(false);
                                    }
                                }
                                break;
                            // Text-only group. MainDesc moves into the Type2 description box,
                            // Type2 replaces Type1, the header description is emptied and the
                            // timer button is hidden.
                            case "18":
                            case "19":
                            case "20":
                            case "21":
                            case "22":
                            case "23":
                            case "26":
                            case "27":
                                if (mDesContent2 != null)
                                {
                                    mDesContent2.text = API.Text.GetUIString(data.MainDesc);
                                }
                                if (mType3 != null)
                                {
                                    mType3.gameObject.SetActive(false);
                                }
                                if (mMiddleImg != null)
                                {
                                }
                                if (mMiddleText != null)
                                {
                                    // Same generic title key as set above the switch, written
                                    // again for this group.
                                    mMiddleText.text = API.Text.GetUIString(API.StringHelper.StringBuilder("AllianceActivityScrollItem", data.MainID));
                                }
                                if (mRankBtn != null)
                                {
                                    mRankBtn.gameObject.SetActive(true);
                                }

                                if (mBtnShowTime != null)
                                {
                                    mBtnShowTime.gameObject.SetActive(false);
                                }
                                if (mType1 != null)
                                {
                                    mType1.gameObject.SetActive(false);
                                }
                                if (mType2 != null)
                                {
                                    mType2.gameObject.SetActive(true);
                                }

                                if (mAllianceDescTxt != null)
                                {
                                    string str = string.Empty;
                                    mAllianceDescTxt.text = str;
                                }
                                break;
                            // Type3 group. Only Type3 is shown, the timer button is hidden, and,
                            // as for MainID 13, mAllianceActivityMain.EndTime is formatted
                            // whenever data.EndTime is positive.
                            case "14":
                            case "15":
                            case "16":
                            case "17":
                            case "24":
                            case "25":
                            case "28":
                                if (mType3 != null)
                                {
                                    mType3.gameObject.SetActive(true);
                                }
                                if (mMiddleImg != null)
                                {
                                }
                                if (mMiddleText != null)
                                {
                                    mMiddleText.text = API.Text.GetUIString(API.StringHelper.StringBuilder("AllianceActivityScrollItem", data.MainID));
                                }
                                if (mRankBtn != null)
                                {
                                    mRankBtn.gameObject.SetActive(true);
                                }

                                if (mBtnShowTime != null)
                                {
                                    mBtnShowTime.gameObject.SetActive(false);
                                }
                                if (mType1 != null)
                                {
                                    mType1.gameObject.SetActive(false);
                                }
                                if (mType2 != null)
                                {
                                    mType2.gameObject.SetActive(false);
                                }

                                if (mAllianceDescTxt != null)
                                {
                                    string str = string.Empty;
                                    if (data.EndTime > 0L)
                                    {
                                        DateTime showTime = API.GameTime.ConvertSecsToServerDataTime(mAllianceActivityMain.EndTime);
                                        string strEndTime = showTime.ToString("yyyy-MM-dd HH:mm");
                                        mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, strEndTime);
                                    }
                                    else
                                    {
                                        str = API.Text.GetUIString("AllianceActivityPanel006");
                                        mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, str);
                                    }
                                }
                                break;
                        }
                    }
                    else if (data.Type == 1)
                    {
                        // Type 1: the Type1 layout without the timer button, with the description
                        // set by the end-time rule below.
                        if (mType4 != null)
                        {
                            mType4.SetActive(false);
                        }
                        if (mMiddleImg != null)
                        {
                        }

                        if (mBtnShowTime != null)
                        {
                            mBtnShowTime.gameObject.SetActive(false);
                        }
                        if (mType1 != null)
                        {
                            mType1.gameObject.SetActive(true);
                        }
                        if (mType2 != null)
                        {
                            mType2.gameObject.SetActive(false);
                        }
                        if (mType3 != null)
                        {
                            mType3.gameObject.SetActive(false);
                        }

                        if (mType4 != null)
                        {
                            mType4.SetActive(false);
                        }

                        // End-time rule used by Types 1, 2, 4 and 6. An end still after the server
                        // timestamp is shown as a date. A positive end already passed uses
                        // UI_AllianceActivity_41. Zero uses AllianceActivityPanel006. Example: end
                        // 5000 with server time 4000 shows the date, and with server time 6000
                        // shows the _41 text.
                        if (mAllianceDescTxt != null)
                        {
                            string str = string.Empty;
                            if (taskEndTime > API.GameTime.GetServerTimestamp)
                            {
                                DateTime showTime = API.GameTime.ConvertSecsToServerDataTime(taskEndTime);
                                string strEndTime = showTime.ToString("yyyy-MM-dd HH:mm");
                                mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, strEndTime);
                            }
                            else if(taskEndTime > 0L)
                            {
                                str = API.Text.GetUIString("UI_AllianceActivity_41");
                                mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, str);
                            }
                            else
                            {
                                str = API.Text.GetUIString("AllianceActivityPanel006");
                                mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, str);
                            }
                        }
                    }
                    else if (data.Type == 2)
                    {
                        // Type 2: the Type4 layout with the Bottom strip, which shows the level
                        // from UIType 12 and the count from UIType 4. The timer button is hidden.
                        if (mBottom1 != null)
                        {
                            mBottom1.SetActive(true);
                        }
                        if (mBottom2 != null)
                        {
                            mBottom2.SetActive(false);
                        }
                        if (mBottom3 != null)
                        {
                            mBottom3.SetActive(false);
                        }
                        if (mType1 != null)
                        {
                            mType1.gameObject.SetActive(false);
                        }
                        if (mType2 != null)
                        {
                            mType2.gameObject.SetActive(false);
                        }
                        if (mType3 != null)
                        {
                            mType3.gameObject.SetActive(false);
                        }
                        if (mType4 != null)
                        {
                            mType4.SetActive(true);
                        }

                        if (mBtnShowTime != null)
                        {
                            mBtnShowTime.gameObject.SetActive(false);
                        }

                        if (mAllianceDescTxt != null)
                        {
                            string str = string.Empty;
                            // Same three-way end-time rule as Type 1.
                            if (taskEndTime > API.GameTime.GetServerTimestamp) {
                                DateTime showTime = API.GameTime.ConvertSecsToServerDataTime(taskEndTime);
                                string strEndTime = showTime.ToString("yyyy-MM-dd HH:mm");
                                mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, strEndTime);
                            }
                            else if (taskEndTime > 0L) {
                                str = API.Text.GetUIString("UI_AllianceActivity_41");
                                mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, str);
                            }
                            else {
                                str = API.Text.GetUIString("AllianceActivityPanel006");
                                mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, str);
                            }
                        }
                    }
                    else if (data.Type == 3)
                    {
                        // Type 3: the Type3 layout, with the localized ContentDesc replacing the
                        // joined task lines built earlier. The header description is cleared.
                        if (mDesContent != null)
                        {
                            mDesContent.text = API.Text.GetUIString(data.ContentDesc);
                        }
                        if (mType1 != null)
                        {
                            mType1.gameObject.SetActive(false);
                        }
                        if (mType2 != null)
                        {
                            mType2.gameObject.SetActive(false);
                        }
                        if (mType3 != null)
                        {
                            mType3.gameObject.SetActive(true);
                        }
                        if (mType4 != null)
                        {
                            mType4.SetActive(false);
                        }

                        if (mBtnShowTime != null)
                        {
                            mBtnShowTime.gameObject.SetActive(false);
                        }

                        if (mAllianceDescTxt != null)
                        {
                            string str = string.Empty;
                            mAllianceDescTxt.text = str;
                        }
                    }
                    else if (data.Type == 4)
                    {
                        // Type 4: the same layout as Type 3, but the header keeps an end-time
                        // description by the three-way rule.
                        if (mDesContent != null)
                        {
                            mDesContent.text = API.Text.GetUIString(data.ContentDesc);
                        }
                        if (mType1 != null)
                        {
                            mType1.gameObject.SetActive(false);
                        }
                        if (mType2 != null)
                        {
                            mType2.gameObject.SetActive(false);
                        }
                        if (mType3 != null)
                        {
                            mType3.gameObject.SetActive(true);
                        }
                        if (mType4 != null)
                        {
                            mType4.SetActive(false);
                        }

                        if (mBtnShowTime != null)
                        {
                            mBtnShowTime.gameObject.SetActive(false);
                        }
                        if (mAllianceDescTxt != null)
                        {
                            string str = string.Empty;
                            if (taskEndTime > API.GameTime.GetServerTimestamp)
                            {
                                DateTime showTime = API.GameTime.ConvertSecsToServerDataTime(taskEndTime);
                                string strEndTime = showTime.ToString("yyyy-MM-dd HH:mm");
                                mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, strEndTime);
                            }
                            else if (taskEndTime > 0L)
                            {
                                str = API.Text.GetUIString("UI_AllianceActivity_41");
                                mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, str);
                            }
                            else
                            {
                                str = API.Text.GetUIString("AllianceActivityPanel006");
                                mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, str);
                            }
                        }
                    }
                    else if (data.Type == 5)
                    {
                        // Type 5: the Type2 layout with the localized ContentDesc in its box. The
                        // header description is cleared.
                        if (mDesContent2 != null)
                        {
                            mDesContent2.text = API.Text.GetUIString(data.ContentDesc);
                        }
                        if (mType1 != null)
                        {
                            mType1.gameObject.SetActive(false);
                        }
                        if (mType2 != null)
                        {
                            mType2.gameObject.SetActive(true);
                        }
                        if (mType3 != null)
                        {
                            mType3.gameObject.SetActive(false);
                        }
                        if (mType4 != null)
                        {
                            mType4.SetActive(false);
                        }

                        if (mBtnShowTime != null)
                        {
                            mBtnShowTime.gameObject.SetActive(false);
                        }
                        if (mAllianceDescTxt != null)
                        {
                            string str = string.Empty;
                            mAllianceDescTxt.text = str;
                        }
                    }
                    else if (data.Type == 6)
                    {
                        // Type 6: the Type4 layout with the Bottom2 strip, whose rank button
                        // raises OnRankBtnClickEvent2.
                        if (mBottom1 != null)
                        {
                            mBottom1.SetActive(false);
                        }
                        if (mBottom2 != null)
                        {
                            mBottom2.SetActive(true);
                        }
                        if (mBottom3 != null)
                        {
                            mBottom3.SetActive(false);
                        }
                        if (mType1 != null)
                        {
                            mType1.gameObject.SetActive(false);
                        }
                        if (mType2 != null)
                        {
                            mType2.gameObject.SetActive(false);
                        }
                        if (mType3 != null)
                        {
                            mType3.gameObject.SetActive(false);
                        }
                        if (mType4 != null)
                        {
                            mType4.SetActive(true);
                        }

                        if (mBtnShowTime != null)
                        {
                            mBtnShowTime.gameObject.SetActive(false);
                        }

                        if(data.UITypes != null && data.UITypes.Count > 0)
                        {
                            // Only the first UIType is used. Its label key is
                            // "AllianceActivityDetailScrollItem" plus the numeric Type, so Type 4
                            // gives AllianceActivityDetailScrollItem4. AllianceActivityPanel011 is
                            // then formatted with that label and the raw Content. With no UITypes,
                            // the previous text stays.
                            UIType uit = data.UITypes[0];
                            if(uit != null && mDetailInfo != null)
                            {
                                string str = API.Text.GetUIString(API.StringHelper.StringBuilder("AllianceActivityDetailScrollItem", uit.Type));
                                mDetailInfo.text = API.Text.GetUIString("AllianceActivityPanel011", str, uit.Content);
                            }
                        }

                        if (mAllianceDescTxt != null)
                        {
                            string str = string.Empty;
                            if (taskEndTime > API.GameTime.GetServerTimestamp)
                            {
                                DateTime showTime = API.GameTime.ConvertSecsToServerDataTime(taskEndTime);
                                string strEndTime = showTime.ToString("yyyy-MM-dd HH:mm");
                                mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, strEndTime);
                            }
                            else if (taskEndTime > 0L)
                            {
                                str = API.Text.GetUIString("UI_AllianceActivity_41");
                                mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, str);
                            }
                            else
                            {
                                str = API.Text.GetUIString("AllianceActivityPanel006");
                                mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, str);
                            }
                        }
                    }
                    else if (data.Type == 7)
                    {
                        if (mBottom1 != null)
                        {
                            mBottom1.SetActive(false);
                        }
                        if (mBottom2 != null)
                        {
                            mBottom2.SetActive(false);
                        }
                        if (mBottom3 != null)
                        {
                            mBottom3.SetActive(true);
                        }
                        if (mType1 != null)
                        {
                            mType1.gameObject.SetActive(false);
                        }
                        if (mType2 != null)
                        {
                            mType2.gameObject.SetActive(false);
                        }
                        if (mType3 != null)
                        {
                            mType3.gameObject.SetActive(false);
                        }
                        if (mType4 != null)
                        {
                            mType4.SetActive(true);
                        }

                        if (mBtnShowTime != null)
                        {
                            mBtnShowTime.gameObject.SetActive(false);
                        }

                        if (mAllianceDescTxt != null)
                        {
                            string str = string.Empty;
                            if (taskEndTime > API.GameTime.GetServerTimestamp)
                            {
                                DateTime showTime = API.GameTime.ConvertSecsToServerDataTime(taskEndTime);
                                string strEndTime = showTime.ToString("yyyy-MM-dd HH:mm");
                                mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, strEndTime);
                            }
                            else if (taskEndTime > 0L)
                            {
                                str = API.Text.GetUIString("UI_AllianceActivity_41");
                                mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, str);
                            }
                            else
                            {
                                str = API.Text.GetUIString("AllianceActivityPanel006");
                                mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, str);
                            }
                        }
                    }
                }
            }
        }


        //刷新下面统计界面
        public void FreshDetailScrollView()
        {
            // Re-runs InitTaskData with the stored activity, which resets every list, label and
            // layout, then redraws the statistics cells. Before any InitTaskData call, only the
            // redraw happens.
            if(mAllianceActivityMain != null)
            {
                InitTaskData(mAllianceActivityMain);
            }
            if(mAllianceActivityDetailScroll != null)
            {
                mAllianceActivityDetailScroll.RefreshCells();
            }
        }
        

        /// <summary>
        /// Shared by the rank buttons in Type1, Type4/Bottom and Type4/Bottom3. The event carries
        /// no data, so a listener cannot tell from it which of those layouts was showing.
        /// </summary>
        private void OnRankBtnClick()
        {
            BubbleEvent bEvent = new BubbleEvent(OnRankBtnClickEvent);
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// Only the Type4/Bottom2 rank button ends here, and it raises a separate ID.
        /// </summary>
        private void OnRankBtnClick2()
        {
            BubbleEvent bEvent = new BubbleEvent(OnRankBtnClickEvent2);
            DispatchEvent(bEvent);
        }

        private void OnShowTimeBtnClick()
        {
            // The timer button click is raised with no payload.
            BubbleEvent bEvent = new BubbleEvent(OnShowTimeBtnClickEvent);
            DispatchEvent(bEvent);
        }

        //获取联盟名称
        private string GetAllianceName()
        {
            // Returns the guild name, or the AllianceActivityPanel001 text when the name is null
            // or empty. InitUIData applies the same fallback inline.
            string name = API.Role.GuildName;
            if (!string.IsNullOrEmpty(name))
            {
                return name;
            }
            name = API.Text.GetUIString("AllianceActivityPanel001");

            return name;
        }

        private void OnClickCloseBtn()
        {
            // Closing only raises an event. The panel does not hide or destroy itself here.
            BubbleEvent bEvent = new BubbleEvent(OnCloseAllianceActivityPanel);
            DispatchEvent(bEvent);
        }
        /// <summary>
        /// Menu cell click. The first int of the payload becomes the selection, and the cells are
        /// redrawn to show it. The same event object is then dispatched again from the panel, so
        /// listeners on the panel receive menu clicks with the index intact. An event without a
        /// payload still goes out, but the selection stays unchanged.
        /// </summary>
        private void OnBtnClick(BubbleEventBase bEvent)
        {
            BubbleEvent e = bEvent as BubbleEvent;
            if(e != null && e.data != null)
            {
                int index = e.data.GetInt(0);
                if(mAllianceActivityMainScroll != null)
                {
                    mAllianceActivityMainScroll.SelectedIndex = index;
                    mAllianceActivityMainScroll.RefreshCells();
                }
            }
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// Selects a menu row from code with the same effect as a click: the highlight moves and
        /// OnMenuItemClickEvent is raised with the index. The event is raised even when the menu
        /// scroll is missing.
        /// </summary>
        public void SelectMenuIndex(int index)
        {
            if (mAllianceActivityMainScroll != null)
            {
                mAllianceActivityMainScroll.SelectedIndex = index;
                mAllianceActivityMainScroll.RefreshCells();
            }

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(index);
            BubbleEvent bEvent = new BubbleEvent(AllianceActivityScrollItem.OnMenuItemClickEvent, varStore);
            DispatchEvent(bEvent);
        }
    }
}
