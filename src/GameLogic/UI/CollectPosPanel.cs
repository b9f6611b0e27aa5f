/*
 * Shows a list of entries that each hold map coordinates, in a recycling scroll, under a title
 * that counts them against a cap of 40. OnStart looks up the controls and the CollectPosService,
 * then BindCallBack registers for record changes and for the go, share and delete events that
 * cells bubble up. OnShow copies the service's Datas, reverses the copy and hands it to the
 * scroll. Each CollectPosCell renders one entry and dispatches its button clicks, which the panel
 * forwards upward. OnHide undoes the bindings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.SystemText;
using UnityEngine.UI.Extends;
using UnityEngine;
using UnityEngine.UI;

namespace Civilization.GameLogic.UI
{
    public class CollectPosPanel : IPanel
    {
        #region PanelDefine

        /// <summary>
        /// Event ids shared with CollectPosCell: the cell dispatches UIEvents with these ids, and
        /// BindCallBack listens for them on the scroll.
        /// </summary>
        public const int CLICK_GOTO = 1001;
        public const int CLICK_SHARE = 1002;
        public const int CLICK_DELETE = 1003;

        #endregion

        private const int pageNumber = 5;
        /// <summary>
        /// Used only as the denominator of the title count, so 12 entries read as (12/40); nothing
        /// in this panel enforces it.
        /// </summary>
        private const int CollectMax = 40;

        private LoopScrollRect mRect;

        private Button mBtnClose;
        protected Button mMaskBtn;
        private CText mTitle;

        private ResourcesBlockSerializer blockSer;
        /// <summary>
        /// Null when CollectPosService was not running at OnStart; GetCollectList then returns
        /// null, and the show and refresh paths return without touching the title or cells.
        /// </summary>
        private CollectPosService mCollectPosSvr;

        public CollectPosPanel() : base("CollectPosPanel", true)
        {
        }

        public override void OnStart()
        {
            mRect = GetChild<LoopScrollRect>("PositionScroll");
            mBtnClose = GetChild<Button>("UIFrame/btnClose");

            if (mBtnClose != null)
            {
                mBtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            }

            // Tapping the mask behind the frame closes the panel the same way as the close button,
            // but the mask is not null-checked, so the Mask child must exist.
            mMaskBtn = GetChild<Button>("Mask");
            mMaskBtn.onClick.AddListener(OnClickBtnCloseHandler);

            mTitle = GetChild<CText>("UIFrame/Title");

            string blockFilePath = API.StringHelper.StringBuilder(ResourceDefine.XMLPath, "ResourcesBlock");
            blockSer = Civilization.Core.Helpers.Helper.Asset.LoadSerializer(blockFilePath) as ResourcesBlockSerializer;
            
            // The service must be assigned before BindCallBack runs, or the record callback is
            // never registered.
            if (API.DataService.StateRunning<CollectPosService>())
            {
                mCollectPosSvr = API.DataService.Get<CollectPosService>();
            }
            BindCallBack();
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            OnShowCollect();
        }

        /// <summary>
        /// A record change from the service updates only the title count; the scroll cells keep
        /// their contents until OnShowCollect or OnRefreshCollect refills them.
        /// </summary>
        public void OnCollectPosRecordUpdate(RecordMode mode, Record<CollectPos> record, CollectPos item, int row)
        {
            RefreshTitle();

            if (mode == RecordMode.CLEAR)
            {
                return;
            }

            if (item == null)
            {
                return;
            }
        }

        private void BindCallBack()
        {
            if (mCollectPosSvr != null)
            {
                mCollectPosSvr.RegistCallback(OnCollectPosRecordUpdate);
            }

            if (mRect != null)
            {
                // Every scroll cell is built as a CollectPosCell, and selection starts at the
                // first cell.
                mRect.SetCellClass<CollectPosCell>();
                mRect.SelectedIndex = 0;
                // The handlers forward these events unchanged through DispatchEvent, so listeners
                // above the panel act on goto, share and delete.
                mRect.AddEventListener(CLICK_GOTO, OnClickGoto);
                mRect.AddEventListener(CLICK_SHARE, OnClickShare);
                mRect.AddEventListener(CLICK_DELETE, OnClickDelete);
            }
        }

        private void OnClickGoto(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        private void OnClickShare(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        private void OnClickDelete(BubbleEventBase bEvent)
        {
            UIEvent evt = bEvent as UIEvent;

            DispatchEvent(bEvent);
        }

        public override void OnHide()
        {
            base.OnHide();
            // Because mRect and the buttons are set to null here, a later show skips the scroll
            // until OnStart assigns them again. The service callback is removed, but
            // mCollectPosSvr is kept.
            if (mRect != null)
            {
                mRect.RemoveEventListeners();
                mRect = null;
            }
            if (mCollectPosSvr != null)
            {
                mCollectPosSvr.UnRegistCallback(OnCollectPosRecordUpdate);
            }

            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnClose = null;
            }
            if (mMaskBtn != null)
            {
                mMaskBtn.onClick.RemoveListener(OnClickBtnCloseHandler);
                mMaskBtn = null;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        private void OnClickBtnCloseHandler()
        {
            // Both the close button and the mask ask the parent to hide this panel rather than
            // hiding it directly.
            DispatchEvent(new UIEvent(UIEventType.UI_HIDE));
        }

        private void OnShowCollect()
        {
            // RefreshTitle sets the title and also returns the copied list, so one copy serves
            // both the title and the cells.
            List<CollectPos> dataList = RefreshTitle();
            if (dataList == null)
            {
                return;
            }

            if (mRect != null)
            {
                // Old cells are cleared first, so an empty list leaves the scroll blank.
                mRect.ClearCells();
                if (dataList != null && dataList.Count > 0)
                {
                    // Reversing the copy puts the last entry of Datas in the first cell: Datas [A,
                    // B, C] fills as C, B, A, and the service's own order is unchanged.
                    dataList.Reverse();
                    mRect.SetObjectsToFill(new ArrayList(dataList));
                }

                // Forces the canvas layout to rebuild now, so it reflects the new cells at once.
                Canvas.ForceUpdateCanvases();
            }
        }

        private List<CollectPos> RefreshTitle()
        {
            List<CollectPos> dataList = GetCollectList();
            if (dataList == null)
            {
                return null;
            }

            if (mTitle != null)
            {
                // The title is the localized UICollect0 text followed by (count/CollectMax); with
                // 7 entries it ends in (7/40).
                mTitle.text = API.StringHelper.StringBuilder(API.Text.GetUIString("UICollect0"), "(", dataList.Count, "/", CollectMax, ")");
            }

            return dataList;
        }

        /// <summary>
        /// Rebuilds the list the same way as OnShowCollect, but first stamps each entry's strBelong
        /// from CollectPosPanelService.BelongList.
        /// </summary>
        public void OnRefreshCollect()
        {
            List<CollectPos> dataList = GetCollectList();

            if (dataList == null)
            {
                return;
            }

            List<string> list = null;
            if (API.UIService.StateRunning<CollectPosPanelService>())
            {
                list = API.UIService.Get<CollectPosPanelService>().BelongList;
            }

            if (list != null)
            {
                // The two lists are paired by position, in the service's order before the reverse,
                // up to the shorter length: 3 belong strings and 5 entries set only the first 3.
                // The entries are the service's own CollectPos objects, so the strBelong changes
                // last beyond this list.
                for (int i = 0; i < list.Count && i < dataList.Count; i++)
                {
                    dataList[i].strBelong = list[i];
                }
            }

            // Unlike RefreshTitle, this writes mTitle without a null check, so the title child
            // must exist.
            mTitle.text = API.StringHelper.StringBuilder(API.Text.GetUIString("UICollect0"), "(", dataList.Count, "/", CollectMax, ")");
            

            if (mRect != null)
            {
                mRect.ClearCells();

                if (dataList != null && dataList.Count > 0)
                {
                    dataList.Reverse();
                    mRect.SetObjectsToFill(new ArrayList(dataList));
                }

                Canvas.ForceUpdateCanvases();
            }
        }

        /// <summary>
        /// Copies the references from Datas into a new list so callers can reverse it without
        /// reordering the service's data. Returns null when no service was found.
        /// </summary>
        private List<CollectPos> GetCollectList()
        {
            if (mCollectPosSvr == null)
            {
                return null;
            }

            List<CollectPos> dataList = new List<CollectPos>(mCollectPosSvr.Datas.Count);

            for (int i = 0; i < mCollectPosSvr.Datas.Count; i++)
            {
                dataList.Add(mCollectPosSvr.Datas[i]);
            }

            return dataList;
        }

        /// <summary>
        /// Renders one entry as type name, remark, region, coordinates, belong text and distance
        /// from the main city, with go, share and delete buttons.
        /// </summary>
        public class CollectPosCell : ScrollCellBase
        {
            private CText mTypeName;
            private CText mLocation;
            private CText mRegion;
            private CText mBelong;
            private CText mRemark;
            private CText mDistance;

            private Button mBtnGo;
            private Button mBtnShare;
            private Button mBtnDelete;

            private CollectPos mCollectPos;

            public CollectPosCell()
            {
            }

            public override void Init()
            {
                InitControls();
            }

            /// <summary>
            /// Each lookup runs only while its field is null, so calling this from both Init and
            /// SetData neither repeats the searches nor adds a second click listener.
            /// </summary>
            void InitControls()
            {
                if (mRegion == null)
                {
                    mRegion = GetChild<CText>("location/Region");
                }

                if (mRemark == null)
                {
                    mRemark = GetChild<CText>("notice");
                }

                if (mTypeName == null)
                {
                    mTypeName = GetChild<CText>("type");
                }

                if (mLocation == null)
                {
                    mLocation = GetChild<CText>("location");
                }
                
                if (mDistance == null)
                {
                    mDistance = GetChild<CText>("distance");
                }

                if (mBelong == null)
                {
                    mBelong = GetChild<CText>("belong");
                }

                if (mBtnGo == null)
                {
                    mBtnGo = GetChild<Button>("BtnGo");
                    mBtnGo.onClick.AddListener(OnClickGoHandler);
                }

                if (mBtnShare == null)
                {
                    mBtnShare = GetChild<Button>("BtnShare");
                    mBtnShare.onClick.AddListener(OnClickShareHandler);
                }

                if (mBtnDelete == null)
                {
                    mBtnDelete = GetChild<Button>("BtnDelete");
                    mBtnDelete.onClick.AddListener(OnClickDeleteHandler);
                }
            }

            /// <summary>
            /// Only the button listeners are removed; the text references are left as they are.
            /// </summary>
            public override void Destroy()
            {
                base.Destroy();
                if (mBtnGo != null)
                {
                    mBtnGo.onClick.RemoveListener(OnClickGoHandler);
                    mBtnGo = null;
                }
                if (mBtnShare != null)
                {
                    mBtnShare.onClick.RemoveListener(OnClickShareHandler);
                    mBtnShare = null;
                }
                if (mBtnDelete != null)
                {
                    mBtnDelete.onClick.RemoveListener(OnClickDeleteHandler);
                    mBtnDelete = null;
                }
            }

            /// <summary>
            /// Bubbles CLICK_GOTO carrying the entry's x and y as the first two ints; the panel
            /// then forwards it.
            /// </summary>
            private void OnClickGoHandler()
            {
                if (mCollectPos == null)
                {
                    return;
                }
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(mCollectPos.nPosX);
                varStore.AddInt(mCollectPos.nPosY);
                DispatchEvent(new UIEvent(CollectPosPanel.CLICK_GOTO, varStore));
            }

            private void OnClickShareHandler()
            {
                RuinsBattleDataService ruinsBattSer = API.DataService.Get<RuinsBattleDataService>();

                if (mCollectPos == null)
                {
                    return;
                }
                // Positions that RuinsBattleDataService reports as hidden show the
                // UI_IslandForbidden message and are not shared.
                if (ruinsBattSer.InvisiblePosInfo(mCollectPos.nPosX, mCollectPos.nPosY))
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_IslandForbidden"), SystemType.Text, false);
                    return;
                }
                // The share panel receives a leading 1, then x, y and the entry's name.
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(1);
                varStore.AddInt(mCollectPos.nPosX);
                varStore.AddInt(mCollectPos.nPosY);
                varStore.AddString(mCollectPos.strName);
                API.UIService.Open<SharePosSubPanelService>(varStore);
            }

            private void OnClickDeleteHandler()
            {
                if (mCollectPos == null)
                {
                    LogHelper.LogError("mCollectPos is NULL at CollectPosCell.OnClickDeleteHandler()");
                    return;
                }
                VarStore varStore = VarStore.CreateVarStore();
                // The index stays 0 when CollectPosService is not running, so the delete event
                // then carries index 0.
                int nIndex = 0;

                if (API.DataService.StateRunning<CollectPosService>())
                {
                    nIndex = API.DataService.Get<CollectPosService>().GetIndex(mCollectPos.nPosX, mCollectPos.nPosY);
                }
                // The payload order is 3, index, x, y.
                varStore.AddInt(3);
                varStore.AddInt(nIndex);
                varStore.AddInt(mCollectPos.nPosX);
                varStore.AddInt(mCollectPos.nPosY);
                DispatchEvent(new UIEvent(CollectPosPanel.CLICK_DELETE, varStore));
                // The cell deactivates its own object right after dispatching, however the event
                // is handled.
                gameObject.SetActive(false);
            }

            public override void SetData(object value)
            {
                base.SetData(value);
                // Controls are looked up here too in case data arrives before Init. If m_data is
                // not a CollectPos, the method returns early and leaves the previous texts on
                // screen.
                InitControls();
                mCollectPos = m_data as CollectPos;
                if (mCollectPos == null)
                {
                    return;
                }
                mRemark.text = mCollectPos.strrRemarks;
                mTypeName.text = API.Text.GetUIString(mCollectPos.strName);
                
                // The region text comes from the world map's region name for these coordinates.
                string sRegion = API.Text.GetRegionString(WorldMapManager.Instance.GetRegionCityName2(mCollectPos.nPosX, mCollectPos.nPosY));
                mRegion.text = sRegion;

                // When that service is running and reports the position as hidden, both coordinate
                // slots show the UI_QuestionMask text. Otherwise x and y fill UICollect1.
                if (API.DataService.StateRunning<RuinsBattleDataService>() && API.DataService.Get<RuinsBattleDataService>().InvisiblePosInfo(mCollectPos.nPosX, mCollectPos.nPosY))
                {
                    mLocation.text = API.Text.GetUIString("UICollect1", API.Text.GetUIString("UI_QuestionMask"), API.Text.GetUIString("UI_QuestionMask"));
                }
                else
                {
                    mLocation.text = API.Text.GetUIString("UICollect1", mCollectPos.nPosX, mCollectPos.nPosY);
                }

                if (mBelong != null)
                {
                    // A null or empty strBelong falls back to the UICollect11 text.
                    if (!string.IsNullOrEmpty(mCollectPos.strBelong))
                    {
                        mBelong.text = mCollectPos.strBelong;
                    }
                    else
                    {
                        mBelong.text = API.Text.GetUIString("UICollect11");
                    }
                }

                // The delete button is shown only for entries whose bFlag is true.
                mBtnDelete.gameObject.SetActive(mCollectPos.bFlag);

                Vector2 vp1 = new Vector2(mCollectPos.nPosX, mCollectPos.nPosY);
                // Straight-line distance from the main city, truncated by the int cast: a city at
                // (10, 10) and an entry at (13, 14) give 5, and 5.9 would also show 5.
                float dis = (new Vector2(API.Role.MainCityPos.x, API.Role.MainCityPos.y) - vp1).magnitude;
                float dis2 = (new Vector2(WorldMapManager.Instance.CurDataCoord.x, WorldMapManager.Instance.CurDataCoord.y) - vp1).magnitude;

                mDistance.text = ((int)dis).ToString();
            }
        }
    }
}
