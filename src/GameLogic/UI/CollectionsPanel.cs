/*
 * Runs the medal collection screen. It has a left list of every owned medal that has a material
 * card and a right list of those whose IsShow is 1. A side area shows either one selected medal's
 * details or the buff text of all displayed medals. OnStart binds child widgets by path and
 * subscribes to the medal record, the MedalCur and MedalMax role properties and the material-info
 * event, and OnDestroy undoes each of these. A click in either list becomes a cell event carrying
 * the medal, which OnShowSelItem turns into the detail view and a highlighted row. The display,
 * donate and give buttons act on mSelplayerMedalData, and record changes return through
 * OnMedalRecordChange to redraw counts, lists and the side area.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The panel holds one selection, mSelplayerMedalData, which outlives hide and show, so
    /// reopening without arguments restores the last selected medal. The side area shows either
    /// mDetailObj or mTotalPropObj. mNoneObj is driven separately by whether the left list is
    /// empty.
    /// </summary>
    public class CollectionsPanel : IPanel
    {
        #region UI组件
        ///背景图
        private RawImage mBg = null;
        ///关闭按钮
        private Button mColl_BG_BtnClose = null;
        ///左侧列表滚动视图
        private LoopVerticalScrollRect mAllColleItemScroll = null;
        ///右侧展示列表滚动视图
        private LoopHorizontalScrollRect mDisplayingColleItemScroll = null;
        //左侧详情面板------------------------------
        ///藏品条目
        private HeroItem mColl_Detai_CollectionsItem = null;
        ///捐赠按钮
        private CButton mColl_Detai_btnDonateCollections = null;
        ///赠与按钮
        private CButton mColl_Detai_btnGiveCollections = null;
        ///属性加成滚动视图
        private LoopVerticalScrollRect mColl_Detai_PropScroll = null;
        /// 藏品描述
        private CText mCollectDescText = null;
        /// 展示按钮
        private CButton mColl_Detai_btnDisplayCollections = null;
        /// 展示按钮文本
        private CText mTextDisplayCollections = null;
        /// 展示按钮提示文本
        private CText mColl_Detai_DisplayTip2 = null;

        //藏品总数和总藏品------------------------------
        /// 已展示藏品数量文本
        private CText mDisplayingCollectionsNumberTxt = null;
        /// 所有藏品
        private CText mAllCollectionsNumberTxt = null;
        /// <summary>
        /// Vertical list in the Total area, holding one text row per displayed medal; ShowTotalProp
        /// fills it.
        /// </summary>
        private LoopVerticalScrollRect mColl_Total_PropScroll = null;
        /// 总展示藏品钮文本
        private CText mColl_Total_DisplayTip3 = null;

        /// 无选中状态物体
        private GameObject mNoneObj = null;
        /// 详情状态物体
        private GameObject mDetailObj = null;
        /// 总属性状态物体
        private GameObject mTotalPropObj = null;
        #endregion

        #region 数据变量
        /// <summary>
        /// 勋章项滚动单元格类<br />
        /// 目前用于左右藏品选择滚动视图
        /// </summary>
        public class CollItemScrollCellClass : ScrollCellBase
        {
            /// <summary>
            /// 单击英雄项
            /// </summary>
            public const int ON_CLICK_ITEM = 12345;

            /// <summary>
            /// 藏品条目
            /// </summary>
            private HeroItem mCollectionsItem = null;
            /// <summary>
            /// Medal bound by the latest SetData; OnClickItem sends it back to the panel, so it
            /// must be set before the cell is clicked.
            /// </summary>
            private PlayerMedalData mPlayerMedalData = null;
            /// <summary>
            /// Optional effect child, hidden in Init and switched on only after the hero item
            /// reports a successful load.
            /// </summary>
            private GameObject mEffect_UI_DisplaySingularity = null;
            ///选中状态图片
            protected CImage mChosenImg = null;

            /// <summary>
            /// Runs once per cell before any SetData. Later code null-checks both lookups, so a
            /// cell prefab without these children still works.
            /// </summary>
            public override void Init()
            {
                mEffect_UI_DisplaySingularity = GetChild("Effect_UI_DisplaySingularity");
                if (mEffect_UI_DisplaySingularity != null)
                {
                    mEffect_UI_DisplaySingularity.SetActive(false);
                }

                mChosenImg = this.GetChild<CImage>("Chosen");
            }

            /// <summary>
            /// The pooled HeroItem must go back to the shared pool before the base teardown, or the
            /// pool loses that instance.
            /// </summary>
            public override void Destroy()
            {
                ClearHeroItem();
                base.Destroy();
            }

            /// <summary>
            /// When value is not a PlayerMedalData or the material service is missing, the method
            /// returns before the chosen marker is updated, so that marker keeps its state from the
            /// cell's previous data.
            /// </summary>
            public override void SetData(object value)
            {
                base.SetData(value);
                mPlayerMedalData = value as PlayerMedalData;
                if (mPlayerMedalData == null)
                {
                    return;
                }
                MaterialInfoService materialInfoService = API.DataService.Get<MaterialInfoService>();
                if (materialInfoService == null)
                {
                    return;
                }

                // The HeroItem is taken from the shared pool only once per cell and then reused
                // for every later SetData as the list recycles the cell; Destroy gives it back.
                if (mCollectionsItem == null)
                {
                    GameObject go = GetChild("HeroItem");
                    if (go != null)
                    {
                        mCollectionsItem = API.CommonUI.PopHeroItem(go.transform);
                        // The item's own click is routed to OnClickItem, so tapping the icon and
                        // selecting the row raise the same panel event.
                        mCollectionsItem.Init(new Action(OnClickItem));
                    }
                }

                // Medals without a material card leave the HeroItem showing its previous card.
                // ShowAllCollections already drops such medals before they reach a cell.
                var Material = materialInfoService.GetMaterialCard(mPlayerMedalData.ConfigID);
                if (mCollectionsItem != null && Material != null)
                {
                    // OnLoadItemReturn runs when loading finishes and reveals the item and effect
                    // only when isLoad is true.
                    mCollectionsItem.SetData(Material, false, OnLoadItemReturn);
                }

                if (mChosenImg != null)
                {
                    // Selected is read on every SetData, so the highlight follows whatever
                    // selection the owning list holds when it refreshes.
                    mChosenImg.gameObject.SetActive(Selected);
                }
            }

            /// <summary>
            /// 单击单元格
            /// </summary>
            public void OnClickItem()
            {
                // The payload order (medal at slot 0, cell index at slot 1) is the order that
                // OnClickCollItemScrollCellClassHandler reads back.
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(mPlayerMedalData);
                varStore.AddInt(index);
                UIEvent uiEvent = new UIEvent(CollItemScrollCellClass.ON_CLICK_ITEM, varStore);
                // The event bubbles to whichever list owns the cell. Both lists listen for
                // ON_CLICK_ITEM with the same handler.
                DispatchEvent(uiEvent);
            }

            private void OnLoadItemReturn(bool isLoad, VarStore varStore)
            {
                // A failed load (isLoad false) changes nothing, so the item and effect stay in
                // their current active state.
                if (isLoad)
                {
                    if (mCollectionsItem != null)
                    {
                        mCollectionsItem.gameObject.SetActive(true);
                    }

                    if (mEffect_UI_DisplaySingularity != null)
                    {
                        mEffect_UI_DisplaySingularity.SetActive(true);
                    }
                }
            }

            /// <summary>
            /// 回收资源
            /// </summary>
            public override void ClearData()
            {
                base.ClearData();
            }

            private void ClearHeroItem()
            {
                if (mCollectionsItem != null)
                {
                    // Returning the item and nulling the field together keeps a second call from
                    // pushing the same instance twice.
                    API.CommonUI.PushHeroItem(mCollectionsItem);
                    mCollectionsItem = null;
                }
            }
        }

        /// <summary>
        /// 选择的勋章信息
        /// </summary>
        private PlayerMedalData mSelplayerMedalData = null;
        #endregion

        /// <summary>
        /// The string names the panel's resource; the second argument is passed to the base IPanel
        /// constructor unchanged.
        /// </summary>
        public CollectionsPanel() : base("CollectionsPanel", true)
        {

        }

        #region lifecycle 生命周期
        /// <summary>
        /// 初始化界面数据
        /// </summary>
        public override void OnStart()
        {
            // The background texture is loaded by path, with "default" passed as the last argument
            // of SetRawImage.
            mBg = GetChild<RawImage>("Bg");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default");
            }

            mColl_BG_BtnClose = GetChild<Button>("BG/BtnClose");
            if (mColl_BG_BtnClose != null)
            {
                mColl_BG_BtnClose.onClick.AddListener(OnClickCloseHandler);
            }

            mAllColleItemScroll = GetChild<LoopVerticalScrollRect>("Collections/ItemScroll");
            if (mAllColleItemScroll != null)
            {
                //指定滚动单元格类
                mAllColleItemScroll.SetCellClass<CollItemScrollCellClass>();
                // Left list: every collected medal. Clicks reach
                // OnClickCollItemScrollCellClassHandler, which selects the medal.
                mAllColleItemScroll.AddEventListener(CollItemScrollCellClass.ON_CLICK_ITEM, OnClickCollItemScrollCellClassHandler);
            }
            mDisplayingColleItemScroll = GetChild<LoopHorizontalScrollRect>("DisplayingCollections/ItemScroll");
            if (mDisplayingColleItemScroll != null)
            {
                //指定滚动单元格类（右侧滚动区用这个类）
                mDisplayingColleItemScroll.SetCellClass<CollItemScrollCellClass>();
                // The right list reuses the same cell class and handler, so selecting from either
                // list produces the same detail view.
                mDisplayingColleItemScroll.AddEventListener(CollItemScrollCellClass.ON_CLICK_ITEM, OnClickCollItemScrollCellClassHandler);
            }
            mNoneObj = GetChild("None");
            mDetailObj = GetChild("Detail");
            mTotalPropObj = GetChild("Total");
            // The detail icon is popped from the shared pool once here and held until OnDestroy
            // returns it through ClearHeroItem.
            if (mColl_Detai_CollectionsItem == null)
            {
                GameObject go = GetChild("Detail/CollectionsItem");
                if (go != null)
                {
                    mColl_Detai_CollectionsItem = API.CommonUI.PopHeroItem(go.transform);
                }
            }

            mColl_Detai_btnDonateCollections = GetChild<CButton>("Detail/btnDonateCollections");
            if (mColl_Detai_btnDonateCollections != null)
            {
                mColl_Detai_btnDonateCollections.onClick.AddListener(OnClickDonateCollections);
            }
            mColl_Detai_btnGiveCollections = GetChild<CButton>("Detail/btnGiveCollections");
            if (mColl_Detai_btnGiveCollections != null)
            {
                mColl_Detai_btnGiveCollections.onClick.AddListener(OnClickGiveCollections);
            }
            mColl_Detai_PropScroll = GetChild<LoopVerticalScrollRect>("Detail/PropScroll");
            if (mColl_Detai_PropScroll != null)
            {
                //指定滚动单元格类
                mColl_Detai_PropScroll.SetCellClass<Coll_Detai_PropScrollCellClass>();
                // The property lists listen for the cell click id too. Their handlers only check
                // the payload and do nothing else.
                mColl_Detai_PropScroll.AddEventListener(CollItemScrollCellClass.ON_CLICK_ITEM, OnClickColl_Detai_PropScrollCellClassHandler);
            }
            mCollectDescText = GetChild<CText>("Detail/Desc");
            mTextDisplayCollections = GetChild<CText>("Detail/btnDisplayCollections/Text");
            mColl_Detai_btnDisplayCollections = GetChild<CButton>("Detail/btnDisplayCollections");
            if (mColl_Detai_btnDisplayCollections != null)
            {
                mColl_Detai_btnDisplayCollections.onClick.AddListener(OnClickDisplayCollections);
            }
            mColl_Detai_DisplayTip2 = GetChild<CText>("Detail/DisplayTip2");
            mDisplayingCollectionsNumberTxt = GetChild<CText>("DisplayingCollectionsNumberText");
            mAllCollectionsNumberTxt = GetChild<CText>("AllCollectionsNumberText");
            mColl_Total_PropScroll = GetChild<LoopVerticalScrollRect>("Total/PropScroll");
            if (mColl_Total_PropScroll != null)
            {
                //指定滚动单元格类
                mColl_Total_PropScroll.SetCellClass<Coll_Total_PropScrollCellClass>();
                mColl_Total_PropScroll.AddEventListener(CollItemScrollCellClass.ON_CLICK_ITEM, OnClickColl_Total_PropScrollCellClassHandler);
            }
            mColl_Total_DisplayTip3 = GetChild<CText>("Total/DisplayTip3");

            // Registration happens here, not in OnShow, so record changes still reach the panel
            // while it is hidden; OnDestroy unregisters.
            PlayerMedalDataService playerMedalDataService = API.DataService.Get<PlayerMedalDataService>();
            if (playerMedalDataService != null && playerMedalDataService.playerMedalRecord != null)
            {
                playerMedalDataService.playerMedalRecord.RegistCallback(OnMedalRecordChange);
            }
            // Both role properties feed only the displayed-count text, so either change just
            // reruns ShowNumber.
            API.Role.BindProp("MedalCur", OnPropChange, false);
            API.Role.BindProp("MedalMax", OnPropChange, false);
            // Material-info changes can add or remove cards, which decides which medals
            // ShowAllCollections lists.
            API.Event.Add(Civilization.Launch.Event.EventDefine.MaterialInfoDataView_Change, OnMaterialInfoChange);
        }
        /// <summary>
        /// 界面打开时调用
        /// 用于窗口动效表现
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            // The base class always receives null; the incoming store is read only here, for the
            // medal to preselect.
            base.OnShow(null);
            if (varStore != null && varStore.GetCount() > 0)
            {
                // Slot 0 holds a medal config ID as a string. If it matches no medal, the service
                // result replaces the previous selection, possibly with null.
                string medalConfigID = varStore.GetString(0);
                PlayerMedalDataService playerMedalataService = API.DataService.Get<PlayerMedalDataService>();
                if (playerMedalataService != null)
                {
                    mSelplayerMedalData = playerMedalataService.GetMedalDataByConfigID(medalConfigID);
                }
            }

            // The lists are filled before OnShowSelItem runs, because FreshScrollSelectingState
            // looks for the selected medal in the list data set here.
            ShowAllCollections();
            ShowNumber();
            if (mSelplayerMedalData != null)
            {
                // With a selection (new or kept from before) the side area shows details;
                // otherwise it shows the combined bonuses of all displayed medals.
                OnShowSelItem(mSelplayerMedalData);
            }
            else
            {
                ShowTotalProp();
            }
        }

        /// <summary>
        /// Called by the medal record on every change. mode says what kind of change it was, and
        /// item is the affected row's data.
        /// </summary>
        private void OnMedalRecordChange(RecordMode mode, Record<PlayerMedalData> record, PlayerMedalData item, int row)
        {
            // Counts and both lists are redrawn for any change before the side area is chosen.
            ShowNumber();
            ShowAllCollections();

            switch (mode)
            {
                // After a remove or clear the side area falls back to totals. mSelplayerMedalData
                // is left as it was, so the next OnShow may still try to show it.
                case RecordMode.REMOVE:
                case RecordMode.CLEAR:
                    ShowTotalProp();
                    break;
                default:
                    // Matching is by ConfigID, so an updated copy of the selected medal (for
                    // example after its IsShow flips) refreshes the detail view with the new
                    // object.
                    if (mSelplayerMedalData != null && item != null && mSelplayerMedalData.ConfigID == item.ConfigID)
                    {
                        OnShowSelItem(item);
                    }
                    else
                    {
                        // A change to any other medal switches the side area to totals, even when
                        // a different medal was being shown in detail.
                        ShowTotalProp();
                    }
                    break;
            }
        }

        private void OnPropChange()
        {
            ShowNumber();
        }

        private void ShowNumber()
        {
            if (mDisplayingCollectionsNumberTxt != null)
            {
                // Displayed count against the limit comes from the role properties MedalCur and
                // MedalMax, not from counting IsShow flags in the record.
                mDisplayingCollectionsNumberTxt.text = API.Text.GetUIString("UI_NumberOfCollections", API.Role.MedalCur, API.Role.MedalMax);
            }
            if (mAllCollectionsNumberTxt != null)
            {
                PlayerMedalDataService playerMedalDataService = API.DataService.Get<PlayerMedalDataService>();
                if (playerMedalDataService != null && playerMedalDataService.playerMedalRecord != null && playerMedalDataService.playerMedalRecord.Data != null)
                {
                    // The total uses the raw record size, which includes entries that
                    // ShowAllCollections skips for being null or lacking a material card.
                    mAllCollectionsNumberTxt.text = API.Text.GetUIString("UI_AllCollections", playerMedalDataService.playerMedalRecord.Data.Count);
                }
            }
        }

        /// <summary>
        /// Splits the record into two lists. allList holds every non-null medal with a material
        /// card, and displayList holds those of them with IsShow == 1. Both are sorted by
        /// SortPlayerMedalData. With five records, one of them null and one without a card, the
        /// left list shows three and the right list shows those of the three flagged as displayed.
        /// </summary>
        private void ShowAllCollections()
        {
            PlayerMedalDataService playerMedalDataService = API.DataService.Get<PlayerMedalDataService>();
            MaterialInfoService materialInfoService = API.DataService.Get<MaterialInfoService>();
            if (playerMedalDataService == null || playerMedalDataService.playerMedalRecord == null || playerMedalDataService.playerMedalRecord.Data == null)
            {
                return;
            }
            List<PlayerMedalData> allList = new List<PlayerMedalData>();
            List<PlayerMedalData> displayList = new List<PlayerMedalData>();
            PlayerMedalData playerMedalData = null;
            for (int i = 0; i < playerMedalDataService.playerMedalRecord.Data.Count; i++)
            {
                playerMedalData = playerMedalDataService.playerMedalRecord.Data[i];
                if (playerMedalData == null)
                {
                    continue;
                }
                // Entries without a material card are skipped in both lists, so a medal whose card
                // is missing is neither listed nor displayable from here.
                MaterialCard Material = materialInfoService.GetMaterialCard(playerMedalData.ConfigID);
                if (Material == null)
                {
                    continue;
                }
                allList.Add(playerMedalData);
                if (playerMedalData.IsShow == 1)
                {
                    displayList.Add(playerMedalData);
                }
            }
            if (mAllColleItemScroll != null)
            {
                // The lambda only forwards to SortPlayerMedalData; List.Sort is not stable, so
                // medals of equal Color may change order between redraws.
                allList.Sort((l, r) => SortPlayerMedalData(l, r));
                mAllColleItemScroll.SetObjectsToFill(new ArrayList(allList));
                mAllColleItemScroll.RefreshCells();
            }
            if (mDisplayingColleItemScroll != null)
            {
                displayList.Sort((l, r) => SortPlayerMedalData(l, r));
                // The right list is cleared before refilling because its item count changes
                // whenever a medal is shown or hidden. The left list is only refreshed in place.
                mDisplayingColleItemScroll.ClearCells();
                mDisplayingColleItemScroll.SetObjectsToFill(new ArrayList(displayList));
                mDisplayingColleItemScroll.RefreshCells();
            }
            if (mNoneObj != null)
            {
                // The empty-state object is shown when no medal survived the filter, even if the
                // raw record has entries.
                mNoneObj.SetActive(allList.Count <= 0);
            }
        }
        /// <summary>
        /// Comparer for the lists. Medals with no item info come before those with info, and the
        /// rest go by Color from high to low. Example: left Color 2, right Color 5 gives
        /// 5.CompareTo(2) &gt; 0, so left sorts after right. A null medal compares equal to
        /// anything.
        /// </summary>
        private int SortPlayerMedalData(PlayerMedalData l, PlayerMedalData r)
        {
            if (l == null || r == null)
            {
                return 0;
            }
            DSuperItemInfo infoLeft = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(l.ConfigID);
            DSuperItemInfo infoRight = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(r.ConfigID);
            if (infoLeft == null && infoRight == null)
            {
                return 0;
            }
            if (infoLeft == null && infoRight != null)
            {
                return -1;
            }
            if (infoLeft != null && infoRight == null)
            {
                return 1;
            }
            return infoRight.Color.CompareTo(infoLeft.Color);
        }
        /// <summary>
        /// Switches the side area to totals before any data check, so the totals view appears even
        /// when the service or serializer is missing and the list is not refilled.
        /// </summary>
        private void ShowTotalProp()
        {
            mDetailObj.SetActive(false);
            mTotalPropObj.SetActive(true);
            PlayerMedalDataService playerMedalDataService = API.DataService.Get<PlayerMedalDataService>();
            if (playerMedalDataService == null || playerMedalDataService.playerMedalRecord == null)
            {
                return;
            }

            // The medal info table is fetched with an empty key and supplies, for each config ID,
            // the buff ID and the description key.
            DMedalInfoSer mDMedalInfoSer = API.Serial.GetXmlSerializer<DMedalInfoSer>(string.Empty);
            if (mDMedalInfoSer == null)
            {
                return;
            }
            List<PlayerMedalData> dataList = playerMedalDataService.playerMedalRecord.Data;
            if (mColl_Total_PropScroll != null && dataList != null)
            {
                List<CollectionsPropData> list = new List<CollectionsPropData>();
                for (int i = 0; i < dataList.Count; i++)
                {
                    // Only medals with IsShow == 1 contribute, matching the right-hand list,
                    // though here medals without a material card are not filtered out.
                    if (dataList[i].IsShow != 1)
                    {
                        continue;
                    }
                    DMedalInfoInfo data = mDMedalInfoSer.GetByConfigID(dataList[i].ConfigID);
                    if (data == null)
                    {
                        continue;
                    }
                    // Each medal adds one row, with the buff's description text when the buff is
                    // known and the medal's own description text otherwise.
                    BufferInfo bufferInfo = API.Buff.GetBufferInfo(data.buffID);
                    if (bufferInfo != null)
                    {
                        list.Add(new CollectionsPropData(dataList[i].ConfigID, CollectionsPropData.Type.Desc, API.Text.GetBuffString(bufferInfo.BuffDes), TextAnchor.MiddleLeft));
                    }
                    else
                    {
                        list.Add(new CollectionsPropData(dataList[i].ConfigID, CollectionsPropData.Type.Desc, API.Text.GetUIString(data.Desc), TextAnchor.MiddleLeft));
                    }
                }
                mColl_Total_PropScroll.ClearCells();
                mColl_Total_PropScroll.SetObjectsToFill(new ArrayList(list));
                // The totals list uses RefillCells after ClearCells, while the detail list below
                // is only cleared and given new data.
                mColl_Total_PropScroll.RefillCells();
            }
        }

        /// <summary>
        /// 自己脚本已经被隐藏。 可以把 UI 的动效隐藏写在这。
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Hands the detail icon back to the shared pool. Nulling the field keeps a repeat call
        /// from returning it twice.
        /// </summary>
        private void ClearHeroItem()
        {
            if (mColl_Detai_CollectionsItem != null)
            {
                API.CommonUI.PushHeroItem(mColl_Detai_CollectionsItem);
                mColl_Detai_CollectionsItem = null;
            }
        }
        /// <summary>
        /// 回收资源
        /// </summary>
        public override void OnDestroy()
        {
            // Teardown order: give back the pooled icon, empty each scroll and remove its
            // listener, detach buttons, unsubscribe from the record, role properties and event,
            // then release images and unused assets before the base teardown.
            ClearHeroItem();

            if (mAllColleItemScroll != null)
            {
                mAllColleItemScroll.ClearCells();
                mAllColleItemScroll.RemoveEventListener(CollItemScrollCellClass.ON_CLICK_ITEM, OnClickCollItemScrollCellClassHandler);
                mAllColleItemScroll = null;
            }
            if (mDisplayingColleItemScroll != null)
            {
                mDisplayingColleItemScroll.ClearCells();
                mDisplayingColleItemScroll.RemoveEventListener(CollItemScrollCellClass.ON_CLICK_ITEM, OnClickCollItemScrollCellClassHandler);
                mDisplayingColleItemScroll = null;
            }
            if (mColl_Detai_PropScroll != null)
            {
                mColl_Detai_PropScroll.ClearCells();
                mColl_Detai_PropScroll.RemoveEventListener(CollItemScrollCellClass.ON_CLICK_ITEM, OnClickColl_Detai_PropScrollCellClassHandler);
                mColl_Detai_PropScroll = null;
            }
            if (mColl_Total_PropScroll != null)
            {
                mColl_Total_PropScroll.ClearCells();
                mColl_Total_PropScroll.RemoveEventListener(CollItemScrollCellClass.ON_CLICK_ITEM, OnClickColl_Total_PropScrollCellClassHandler);
                mColl_Total_PropScroll = null;
            }
            if (mColl_Detai_btnDonateCollections != null)
            {
                mColl_Detai_btnDonateCollections.onClick.RemoveListener(OnClickDonateCollections);
                mColl_Detai_btnDonateCollections = null;
            }
            if (mColl_Detai_btnGiveCollections != null)
            {
                mColl_Detai_btnGiveCollections.onClick.RemoveListener(OnClickGiveCollections);
                mColl_Detai_btnGiveCollections = null;
            }
            if (mColl_Detai_btnDisplayCollections != null)
            {
                mColl_Detai_btnDisplayCollections.onClick.RemoveListener(OnClickDisplayCollections);
                mColl_Detai_btnDisplayCollections = null;
            }
            if (mColl_BG_BtnClose != null)
            {
                mColl_BG_BtnClose.onClick.RemoveListener(OnClickCloseHandler);
                mColl_BG_BtnClose = null;
            }
            // These calls match the registrations in OnStart one for one. Without them the
            // services would keep calling into a destroyed panel.
            PlayerMedalDataService playerMedalDataService = API.DataService.Get<PlayerMedalDataService>();
            if (playerMedalDataService != null && playerMedalDataService.playerMedalRecord != null)
            {
                playerMedalDataService.playerMedalRecord.UnRegistCallback(OnMedalRecordChange);
            }
            API.Role.UnBindProp("MedalCur", OnPropChange);
            API.Role.UnBindProp("MedalMax", OnPropChange);
            API.Event.Remove(Civilization.Launch.Event.EventDefine.MaterialInfoDataView_Change, OnMaterialInfoChange);

            //清除Shader中的图片资源
            //遍历当前面板资源，把GlobalPool中可回收图片资源放入UIImagePool池中。
            AtlasManager.Instance.ClearTextureAtlas();
            // Image release happens after every list is cleared, so no cell still refers to an
            // image being given back.
            API.GlobalPool.DestroyImgs();
            Helper.Asset.UnloadUnusedAssets();

            base.OnDestroy();
        }
        #endregion

        /// <summary>
        /// 材料信息发生变化时刷新藏品列表
        /// </summary>
        /// <param name="oEvent"></param>
        private void OnMaterialInfoChange(ObjectEvent oEvent)
        {
            if (oEvent == null || oEvent.data == null)
            {
                return;
            }
            VarStore varStore = oEvent.data;

            // The event carries a view mode at slot 0 and a material card at slot 1. Neither is
            // used for filtering; any such event rebuilds both lists in full.
            ViewMode viewMode = (ViewMode)varStore.GetInt(0);
            MaterialCard materialcard = varStore.GetObject(1) as MaterialCard;

            ShowAllCollections();
        }

        #region instance UIDelegate 委托事件
        /// <summary>
        /// 关闭画面按钮
        /// </summary>
        private void OnClickCloseHandler()
        {
            // Closing is requested from the panel owner through a UI event rather than by hiding
            // the panel here.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// 左侧列表<br />
        /// 因为左右两个列表实现一样的，要根据传入的user参数来还原数据<br />
        /// 右侧列表不在需要区分不同物品的UI了
        /// </summary>
        private void OnClickCollItemScrollCellClassHandler(BubbleEventBase bEvent)
        {
            // Reads the payload in the order CollItemScrollCellClass.OnClickItem writes it: medal
            // at slot 0, cell index at slot 1. The index is read but selection is by medal only.
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent.data == null || uiEvent.data.GetCount() == 0)
            {
                return;
            }
            PlayerMedalData medalData = uiEvent.data.GetObject(0) as PlayerMedalData;
            int index = uiEvent.data.GetInt(1);
            if (medalData == null)
            {
                return;
            }
            OnShowSelItem(medalData);
        }

        /// <summary>
        /// 显示选择条目
        /// </summary>
        /// <param name="medalData"></param>
        private void OnShowSelItem(PlayerMedalData medalData)
        {
            // The selection is stored before the checks, so even when a widget or service is
            // missing the new medal becomes current for the action buttons.
            mSelplayerMedalData = medalData;
            if (mSelplayerMedalData == null || mTextDisplayCollections == null || mAllColleItemScroll == null || mDisplayingColleItemScroll == null)
            {
                return;
            }

            MaterialInfoService materialInfoService = API.DataService.Get<MaterialInfoService>();
            if (materialInfoService == null)
            {
                return;
            }
            DMedalInfoSer mDMedalInfoSer = API.Serial.GetXmlSerializer<DMedalInfoSer>(string.Empty);
            if (mDMedalInfoSer == null)
            {
                return;
            }
            // Give is enabled only when the item info marks CanBeGive == 1. Without item info the
            // button keeps whatever state the previous selection set.
            DSuperItemInfo data = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(medalData.ConfigID);
            if (data != null)
            {
                mColl_Detai_btnGiveCollections.interactable = data.CanBeGive == 1;
            }
            // Looked up by config ID; a null result leaves the description and property list
            // showing the previous medal's content.
            DMedalInfoInfo mDMedalInfoInfo = mDMedalInfoSer.GetByConfigID(mSelplayerMedalData.ConfigID);
            mDetailObj.SetActive(true);
            mTotalPropObj.SetActive(false);
            MaterialCard materialcard = materialInfoService.GetMaterialCard(mSelplayerMedalData.ConfigID);
            if (materialcard != null)
            {
                if (mColl_Detai_CollectionsItem != null)
                {
                    mColl_Detai_CollectionsItem.SetData(materialcard, false);
                }

                if (mColl_Detai_btnDonateCollections != null)
                {
                    // Donate needs more than one copy: nAmount 1 disables it, nAmount 2 enables
                    // it.
                    mColl_Detai_btnDonateCollections.interactable = materialcard.nAmount > 1;
                }
            }

            // The button label depends on IsShow. With IsShow 1 it offers to cancel the display;
            // with any other value it offers to display.
            if (mSelplayerMedalData.IsShow == 1)
            {
                mTextDisplayCollections.text = API.Text.GetUIString("UI_CancelDisplayCollections"); //"取消展示"
            }
            else
            {
                mTextDisplayCollections.text = API.Text.GetUIString("UI_DisplayCollections"); //"展示"
            }
            if (mDMedalInfoInfo != null)
            {
                if (mCollectDescText != null)
                {
                    string descriptive = API.Text.GetUIString(mDMedalInfoInfo.Desc);
                    mCollectDescText.text = descriptive;
                }
                if (mColl_Detai_PropScroll != null)
                {
                    /* 属性加成 */
                    BufferInfo bufferInfo = API.Buff.GetBufferInfo(mDMedalInfoInfo.buffID);
                    // The property list is replaced only when the buff resolves, so an unknown
                    // buff leaves the earlier rows in place.
                    if (bufferInfo != null)
                    {
                        List<CollectionsPropData> list = new List<CollectionsPropData>();
                        list.Add(new CollectionsPropData(mDMedalInfoInfo.ConfigID, CollectionsPropData.Type.Desc, API.Text.GetBuffString(bufferInfo.BuffDes), TextAnchor.MiddleLeft));
                        mColl_Detai_PropScroll.ClearCells();
                        mColl_Detai_PropScroll.SetObjectsToFill(new ArrayList(list));
                    }
                }
            }
            // Runs last, after the lists may have been refilled, so the highlight is matched
            // against current list data.
            FreshScrollSelectingState();
        }
        /// <summary>
        /// For each list, finds the first row whose ConfigID equals the selection and stores its
        /// position as SelectedIndex, or -1 when absent. A medal not on display is highlighted on
        /// the left but has no highlight on the right. The refresh lets each cell re-read Selected
        /// in SetData.
        /// </summary>
        private void FreshScrollSelectingState()
        {
            if (mAllColleItemScroll == null || mDisplayingColleItemScroll == null || mSelplayerMedalData == null)
            {
                return;
            }
            RectTransform contentRectTransform = mAllColleItemScroll.content;
            if (contentRectTransform != null)
            {
                int selectedIndex = -1;
                ArrayList dataList = mAllColleItemScroll.ObjectData;
                if (dataList != null)
                {
                    for (int i = 0; i < dataList.Count; i++)
                    {
                        PlayerMedalData data = dataList[i] as PlayerMedalData;
                        if (data != null && data.ConfigID == mSelplayerMedalData.ConfigID)
                        {
                            selectedIndex = i;
                            break;
                        }
                    }
                }
                mAllColleItemScroll.SelectedIndex = selectedIndex;
                mAllColleItemScroll.RefreshCells();
            }
            contentRectTransform = mDisplayingColleItemScroll.content;
            if (contentRectTransform != null)
            {
                int selectedIndex = -1;
                ArrayList dataList = mDisplayingColleItemScroll.ObjectData;
                if (dataList != null)
                {
                    for (int i = 0; i < dataList.Count; i++)
                    {
                        PlayerMedalData data = dataList[i] as PlayerMedalData;
                        if (data != null && data.ConfigID == mSelplayerMedalData.ConfigID)
                        {
                            selectedIndex = i;
                            break;
                        }
                    }
                }
                mDisplayingColleItemScroll.SelectedIndex = selectedIndex;
                mDisplayingColleItemScroll.RefreshCells();
            }
        }
        /// <summary>
        /// 选择属性条目
        /// </summary>
        private void OnClickColl_Detai_PropScrollCellClassHandler(BubbleEventBase bEvent)
        {
            // Only checks the payload; tapping a detail property row has no further effect.
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent.data == null || uiEvent.data.GetCount() == 0)
            {
                return;
            }
        }
        /// <summary>
        /// 捐赠
        /// </summary>
        private void OnClickDonateCollections()
        {

            // Donation runs in a separate panel that receives the selected config ID as a string
            // at slot 0.
            if (mSelplayerMedalData == null) return;

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(mSelplayerMedalData.ConfigID);
            API.UIService.Open<CollectionsDonatePanelService>(varStore);
        }
        /// <summary>
        /// 赠与
        /// </summary>
        private void OnClickGiveCollections()
        {
            PlayerMedalDataService playerMedalDataService = API.DataService.Get<PlayerMedalDataService>();
            if (playerMedalDataService == null)
            {
                return;
            }

            // Same hand-off as donation, but to the give panel, which receives the config ID at
            // slot 0.
            if (mSelplayerMedalData == null) return;

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(mSelplayerMedalData.ConfigID);
            API.UIService.Open<GiveCollectionsPanelService>(varStore);
        }
        /// <summary>
        /// 展示
        /// </summary>
        private void OnClickDisplayCollections()
        {
            PlayerMedalDataService playerMedalDataService = API.DataService.Get<PlayerMedalDataService>();
            if (playerMedalDataService == null)
            {
                return;
            }
            if (mSelplayerMedalData == null)
            {
                return;
            }
            // Sends a hide request for a displayed medal and a show request otherwise. The panel
            // changes nothing itself; it redraws when the record reports the change through
            // OnMedalRecordChange.
            if (mSelplayerMedalData.IsShow == 1)
            {
                playerMedalDataService.SendDisshowMedal(mSelplayerMedalData.ConfigID);
            }
            else
            {
                playerMedalDataService.SendShowMedal(mSelplayerMedalData.ConfigID);
            }
        }
        /// <summary>
        /// 展示属性条目
        /// </summary>
        private void OnClickColl_Total_PropScrollCellClassHandler(BubbleEventBase bEvent)
        {
            // Only checks the payload; tapping a total property row has no further effect.
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent.data == null || uiEvent.data.GetCount() == 0)
            {
                return;
            }
        }
        #endregion
    }
}
