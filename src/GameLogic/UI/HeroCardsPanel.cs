/*
 * Shows the player's hero and material cards in five tabbed scroll lists: owned heroes, upgrade
 * materials, the hero handbook, the material book and items. OnStart looks up the child widgets
 * and wires the tab toggles, the filter toggle groups and two HeroFilterSubPanel instances. OnShow
 * picks the starting tab from the VarStore, gives every list the HeroCell cell class and its click
 * listeners, fills all lists through InsertItems, then selects the matching tab toggle. Tab
 * changes go through the TabState setter, which switches visible lists and the title and rebuilds
 * some lists. Cells raise bubble events that the panel passes on, adding list context for hero
 * clicks. OnGeneralInfoChange and OnMaterialInfoChange either rebuild lists or refresh one
 * matching cell.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Event;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Core.Net;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Define;
using System.Collections;
using System.Collections.Generic;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Xml.Serializer;
using static Civilization.GameLogic.Service.HeroManager;
using static Civilization.GameLogic.Service.GeneralInfoService;
namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel whose five LoopScrollRect lists share one HeroCell cell type; only the list of the
    /// current TabState is active, but InsertItems fills all of them, so data changes reach hidden
    /// tabs too.
    /// </summary>
    public class HeroCardsPanel : IPanel
    {
        /// <summary>
        /// Values must match the child order of the BtnToggles group: OnToggleGroupChanged casts
        /// ToggleIndex straight to this enum and OnShow selects the toggle at (int)TabState. For
        /// example, toggle 3 opens MaterialBook and toggle 4 opens ITEM.
        /// </summary>
        public enum TabType
        {
            None = -1,
            GENERALTAB = 0,
            MATERIALTAB = 1,
            HANDBOOKTAB = 2,
            MaterialBook = 3,
            ITEM = 4,
        }

        /// <summary>
        /// Setting a new tab hides the other four lists, shows its own, sets the localized title
        /// and hides the recruit text and tips. MATERIALTAB also rebuilds the material list for the
        /// current filter, and ITEM rebuilds its filter toggles and item list on every visit.
        /// </summary>
        public TabType TabState
        {
            get {
                return mTabState;
            }
            private set {
                // Assigning the current tab again does nothing, so a toggle notification for the
                // active tab, or an OnShow that asks for the tab already showing, does not rebuild
                // that tab's lists here.
                if (mTabState != value)
                {
                    mTabState = value;
                    switch (mTabState)
                    {
                        case HeroCardsPanel.TabType.GENERALTAB:
                            mGeneralRect.gameObject.SetActive(true);
                            mMaterialRect.gameObject.SetActive(false);
                            mHandBookRect.gameObject.SetActive(false);
                            mItemRect.gameObject.SetActive(false);
                            mMaterialBookRect.gameObject.SetActive(false);
                            mTxtTitle.text = API.Text.GetUIString("UICard001");
                            mObjRecruit.gameObject.SetActive(false);
                            mTipsText.gameObject.SetActive(false);
                            break;
                        case HeroCardsPanel.TabType.MATERIALTAB:
                            mGeneralRect.gameObject.SetActive(false);
                            mMaterialRect.gameObject.SetActive(true);
                            mHandBookRect.gameObject.SetActive(false);
                            mItemRect.gameObject.SetActive(false);
                            mMaterialBookRect.gameObject.SetActive(false);
                            mTxtTitle.text = API.Text.GetUIString("UICard002");
                            mObjRecruit.gameObject.SetActive(false);
                            mTipsText.gameObject.SetActive(false);
                            RefreshMaterialContent();
                            break;
                        case HeroCardsPanel.TabType.HANDBOOKTAB:
                            mGeneralRect.gameObject.SetActive(false);
                            mMaterialRect.gameObject.SetActive(false);
                            mHandBookRect.gameObject.SetActive(true);
                            mItemRect.gameObject.SetActive(false);
                            mMaterialBookRect.gameObject.SetActive(false);
                            mObjRecruit.gameObject.SetActive(false);

                            mTxtTitle.text = API.Text.GetUIString("UICard_YingXiongTuJian");
                            mTipsText.gameObject.SetActive(false);
                            break;
                        case HeroCardsPanel.TabType.ITEM:
                            mGeneralRect.gameObject.SetActive(false);
                            mMaterialRect.gameObject.SetActive(false);
                            mHandBookRect.gameObject.SetActive(false);
                            mMaterialBookRect.gameObject.SetActive(false);
                            mItemRect.gameObject.SetActive(true);
                            // One HeroCellsFilterCellData is built per filter type in the relation
                            // table. Each gets the display name of its type and a reference to
                            // mItemBookToggles, and the scroll is refilled with them. If the
                            // serializer or its type list is null, the filter column and item list
                            // are left as they were.
                            DItemFilterRelationSer itemFilterSer = API.Serial.GetXmlSerializer<DItemFilterRelationSer>(string.Empty);
                            if (itemFilterSer != null)
                            {
                                List<int> filterTypeArr = itemFilterSer.GetFilterTypeArr();
                                if (filterTypeArr != null)
                                {
                                    List<HeroCardsFilterCellData> data = new List<HeroCardsFilterCellData>();
                                    for (int i = 0; i < filterTypeArr.Count; i++)
                                    {
                                        HeroCardsFilterCellData itemData = new HeroCardsFilterCellData(itemFilterSer.GetFilterName(filterTypeArr[i]), filterTypeArr[i], mItemBookToggles);
                                        data.Add(itemData);
                                    }
                                    ItemTogglesScroll.SetObjectsToFill(new ArrayList(data));
                                    ItemTogglesScroll.RefillCells();
                                    // Loads the item list for filter type 100 right away.
                                    // GetMaterialItem also stores 100 in materialFilterType, so
                                    // RefreshMaterialItem rebuilds this same filter until another
                                    // toggle is chosen.
                                    OnShowMaterialItem(100);
                                }
                            }
                            
                            
                            mTxtTitle.text = API.Text.GetUIString("UICard_Item");
                            mObjRecruit.gameObject.SetActive(false);
                            // Of the five cases, only ITEM sets the tab toggle group active.
                            mSubPageToggles.gameObject.SetActive(true);
                            mTipsText.gameObject.SetActive(false);
                            break;

                        case HeroCardsPanel.TabType.MaterialBook:
                            mGeneralRect.gameObject.SetActive(false);
                            mMaterialRect.gameObject.SetActive(false);
                            mHandBookRect.gameObject.SetActive(false);
                            mItemRect.gameObject.SetActive(false);
                            mTxtTitle.text = API.Text.GetUIString("UICard_BingCaiLiaoTuJian");
                            mMaterialBookRect.gameObject.SetActive(true);
                            mObjRecruit.gameObject.SetActive(false);
                            mTipsText.gameObject.SetActive(false);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Widget references found by child path in OnStart. OnDestroy nulls most of them, and the
        /// data-change handlers null-check them, so they do nothing after teardown.
        /// </summary>
        CText mTipsText;
        Button mbtnClose;
        CToggleGroup mSubPageToggles;

        /// <summary>
        /// One scroll list per tab. OnDestroy uses their null state as the sign that the panel is
        /// torn down.
        /// </summary>
        LoopScrollRect mGeneralRect;
        LoopScrollRect mMaterialRect;
        CToggleGroup mMaterialToggles;
        LoopScrollRect mHandBookRect;
        /// <summary>
        /// Content grids of the five lists. OnStart only adjusts their left padding, for very wide
        /// screens.
        /// </summary>
        GridLayoutGroup mGeneralRectLayout;
        GridLayoutGroup mMaterialRectLayout;
        GridLayoutGroup mHandBookRectLayout;
        GridLayoutGroup mMaterialBookRectLayout;
        GridLayoutGroup mItemRectLayout;
        CText mTxtTitle;
        GameObject mObjRecruit;

        LoopScrollRect mMaterialBookRect;
        CToggleGroup mMaterialBookToggles;

        LoopScrollRect mItemRect;
        CToggleGroup mItemBookToggles;
        /// <summary>
        /// Same child object as mItemBookToggles: it both scrolls the item filter cells and groups
        /// them as toggles.
        /// </summary>
        LoopVerticalScrollRect ItemTogglesScroll;
        RawImage mBg;
        RawImage mMask;
        /// <summary>
        /// Filter bars for the owned-hero and handbook tabs. Their GetFilter result is used when
        /// those lists are rebuilt without a filter click, in InsertItems, OnGeneralInfoChange and
        /// GetHandBookCards.
        /// </summary>
        HeroFilterSubPanel mHavingGeneralHeroFilterSubPanel;
        HeroFilterSubPanel mHandBookHeroFilterSubPanel;

        public HeroCardsPanel() : base("HeroCardsPanel", true) { }
        /// <summary>
        /// Scroll cell for one General or MaterialCard. It drives a HeroItem component, keeps a red
        /// point in sync through three global data events, and turns a click into one of the
        /// panel's bubble events.
        /// </summary>
        public class HeroCell : ScrollCellBase
        {
            GameObject mRedPoint = null;
            HeroItem mHeroItem = null;
            General mFrameData = null;
            public HeroCell() : base() { }
            /// <summary>
            /// Reuses a HeroItem already on the cell's object or adds one, and routes its click to
            /// OnClick. The three global listeners added here are removed in Destroy; both must
            /// change together or the listeners outlive the cell.
            /// </summary>
            public override void Init()
            {
                mHeroItem = GetComponent<HeroItem>();
                if (null == mHeroItem) mHeroItem = gameObject.AddComponent<HeroItem>();
                if (null != mHeroItem) mHeroItem.Init(OnClick);

                mRedPoint = GetChild("Hero/Component/redpoint");
                API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                API.Event.Add(EventDefine.MaterialInfoDataView_Change, OnMatInfoChange);
                API.Event.Add(EventDefine.CapitalRecord_Change, OnCapitalChange);
            }
            /// <summary>
            /// SoldierUp cards raise two events, OPEN_SOLDIER_INFO and then OPEN_HERO_CARD_INFO.
            /// Default-type and HeroUp cards raise only OPEN_HERO_CARD_INFO. Any other type, for
            /// example a SkillUp material, raises ON_CLICK_MATITEM. The click sound plays only when
            /// the cell holds a General.
            /// </summary>
            void OnClick()
            {
                // SetData stores MaterialCard values in a General field, so MaterialCard is a
                // General and material cells pass this cast as well.
                General _general = m_data as General;
                if (_general != null)
                {
                    if (_general.nCardType == Card_Type.SoldierUp)
                    {
                        VarStore var = VarStore.CreateVarStore();
                        var.AddObject(_general);
                        DispatchEvent(new UIEvent(HeroCardsPanel.OPEN_SOLDIER_INFO, data: var));
                    }

                    if (_general.nCardType == default(Card_Type) || _general.nCardType == Card_Type.HeroUp || _general.nCardType == Card_Type.SoldierUp)
                    {
                        VarStore var = VarStore.CreateVarStore();
                        var.AddObject(_general);
                        DispatchEvent(new UIEvent(HeroCardsPanel.OPEN_HERO_CARD_INFO, data: var));
                    }
                    else
                    {
                        VarStore varMatItem = VarStore.CreateVarStore();
                        varMatItem.AddObject(_general);
                        DispatchEvent(new UIEvent(HeroCardsPanel.ON_CLICK_MATITEM, data: varMatItem));
                    }
                    API.Sound.PlayUIAudio("ButtonClick");
                }
                else { LogHelper.LogError("OnClick() frame data is null!!!!"); }
            }

            /// <summary>
            /// Undoes Init: destroys the HeroItem and removes the same three global listeners, so a
            /// pooled or cleared cell stops reacting to data events.
            /// </summary>
            public override void Destroy()
            {
                base.Destroy();
                if (mHeroItem != null) { mHeroItem.Destroy(); mHeroItem = null; }
                API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                API.Event.Remove(EventDefine.MaterialInfoDataView_Change, OnMatInfoChange);
                API.Event.Remove(EventDefine.CapitalRecord_Change, OnCapitalChange);
            }
            void OnGeneralInfoChange(ObjectEvent oEvent)
            {
                UpdateRedpoint();
            }
            void OnMatInfoChange(ObjectEvent oEvent)
            {
                UpdateRedpoint();
            }
            void OnCapitalChange(ObjectEvent oEvent)
            {
                UpdateRedpoint();
            }
            /// <summary>
            /// The red point is forced off while GeneralInfoService is not running or when the card
            /// is in the handbook; otherwise the service decides. With no red point child or no
            /// card data, the current state is left untouched.
            /// </summary>
            void UpdateRedpoint()
            {
                if (mRedPoint != null)
                {
                    if (null != mFrameData)
                    {
                        if (API.DataService.StateRunning<GeneralInfoService>() && !mFrameData.InHandBook)
                            mRedPoint.SetActive(API.DataService.Get<GeneralInfoService>().ShowHeroRedpoint(mFrameData));
                        else
                            mRedPoint.SetActive(false);
                    }
                }
            }
            /// <summary>
            /// mFrameData is cleared first so that a cell given neither a General nor a
            /// MaterialCard drops its old card. In that case it returns before renaming or updating
            /// the HeroItem, and the red point keeps its last state.
            /// </summary>
            public override void SetData(object value)
            {
                base.SetData(value);
                mFrameData = null;
                if (m_data is General)
                {
                    mFrameData = m_data as General;
                }
                else if (m_data is MaterialCard)
                {
                    mFrameData = m_data as MaterialCard;
                }
                if (null == mFrameData)
                {
                    return;
                }
                UpdateRedpoint();
                // The cell object is named after the card ID. OnGeneralInfoChange finds the cell
                // to refresh by comparing child names with General.strID, so this must stay the
                // ID.
                this.name = mFrameData.strID;
                if (mHeroItem != null)
                {
                    mHeroItem.SetData(mFrameData, true);
                }

            }
        }

        int mCardPackID;

        General_Filter mGeneralFilterType;

        /// <summary>
        /// Event IDs raised by HeroCell.OnClick and caught on the scroll lists wired in
        /// BindCallBack, which pass them up through DispatchEvent.
        /// </summary>
        public const int OPEN_HERO_CARD_INFO = 1001;
        public const int OPEN_SOLDIER_INFO = 1002;
        public const int ON_CLICK_MATITEM = 1003;
        /// <summary>
        /// Resolves every widget by child path and wires the toggle and filter listeners; these
        /// paths must exist in the panel prefab. mbtnClose, mSubPageToggles and the toggle groups
        /// are used without a null check.
        /// </summary>
        public override void OnStart()
        {
            // The background and mask both get the same background texture from
            // ResourceDefine.BackgroundPath and ViewData.Background_Path; each is skipped if its
            // child is missing.
            mBg = GetChild<RawImage>("UIFrame/BgCommon");
            if (null != mBg)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mMask = GetChild<RawImage>("Mask");
			if (null != mMask)
			{
				API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
			}

            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            mGeneralRect = GetChild<LoopScrollRect>("GeneralScroll");
            mMaterialRect = GetChild<LoopScrollRect>("MaterialScroll");
            mHandBookRect = GetChild<LoopScrollRect>("HandBookScroll");
            mMaterialBookRect = GetChild<LoopScrollRect>("MaterialBookScroll");
            mItemRect = GetChild<LoopScrollRect>("ItemScroll");

            mTxtTitle = GetChild<CText>("UIFrame/Bg/Image/Image/Text");
            mObjRecruit = GetChild("HandBookScroll/Text");

            mSubPageToggles = GetChild<CToggleGroup>("BtnToggles");
            mSubPageToggles.OnNotifyToggleOnEvent.AddListener(OnToggleGroupChanged);

            #region a page
            // Owned-hero filter bar. Its ON_CLICK_FILTER event carries a HeroFilterClass as the
            // first object, which OnGeneralTogglesNotify reads.
            GameObject genrealTogglesRoot = GetChild("GeneralScroll/Toggles");
            mHavingGeneralHeroFilterSubPanel = new HeroFilterSubPanel(genrealTogglesRoot, Deep);
            mHavingGeneralHeroFilterSubPanel.AddEventListener(HeroFilterSubPanel.ON_CLICK_FILTER, OnGeneralTogglesNotify);
            #endregion

            #region c page
            GameObject handtogglesRoot = GetChild("HandBookScroll/Toggles");
            mHandBookHeroFilterSubPanel = new HeroFilterSubPanel(handtogglesRoot, Deep);
            mHandBookHeroFilterSubPanel.AddEventListener(HeroFilterSubPanel.ON_CLICK_FILTER, OnHandBookTogglesNotify);
            #endregion

            #region b page
            mMaterialToggles = GetChild<CToggleGroup>("MaterialScroll/Toggles");
            mMaterialToggles.OnNotifyToggleOnEvent.AddListener(OnMaterialTogglesNotify);
            #endregion

            #region d page
            mMaterialBookToggles = GetChild<CToggleGroup>("MaterialBookScroll/Toggles");
            mMaterialBookToggles.OnNotifyToggleOnEvent.AddListener(OnMaterialBookTogglesNotify);
            #endregion

            #region e page
            // Filter cells created in the ITEM case of TabState join this group, and selecting one
            // calls OnMaterialItemTogglesNotify with that toggle.
            mItemBookToggles = GetChild<CToggleGroup>("ItemScroll/ItemTogglesScroll");
            mItemBookToggles.OnNotifyToggleOnEvent.AddListener(OnMaterialItemTogglesNotify);
            ItemTogglesScroll = GetChild<LoopVerticalScrollRect>("ItemScroll/ItemTogglesScroll");
            ItemTogglesScroll.SetCellClass<HeroCardsFilterCell>();
            #endregion

            mTipsText = GetChild<CText>("UIFrame/Text");

            mGeneralRectLayout = GetChild<GridLayoutGroup>("GeneralScroll/Content");
            mMaterialRectLayout = GetChild<GridLayoutGroup>("MaterialScroll/Content");
            mHandBookRectLayout = GetChild<GridLayoutGroup>("HandBookScroll/Content");
            mMaterialBookRectLayout = GetChild<GridLayoutGroup>("MaterialBookScroll/Content");
            mItemRectLayout = GetChild<GridLayoutGroup>("ItemScroll/Content");
            // Aspect ratio check: 2400x1080 gives 2.22, so all five grids get 20 px left padding;
            // 1920x1080 gives 1.78 and keeps the prefab padding.
            float p = (float)Screen.width / (float)Screen.height;
            if (p > 2.0f)
            {
                mGeneralRectLayout.padding.left = 20;
                mMaterialRectLayout.padding.left = 20;
                mHandBookRectLayout.padding.left = 20;
                mMaterialBookRectLayout.padding.left = 20;
                mItemRectLayout.padding.left = 20;
            }

			// Asks for all hero bond records once per panel start, if the bond service exists.
			HeroBondDataService heroBondService = API.DataService.Get<HeroBondDataService>();
			if (heroBondService != null)
			{
				heroBondService.QueryAllHeroBondRecordData();
			}
        }

        /// <summary>
        /// Starts at None so that the first tab assigned in OnShow always passes the setter's
        /// change check and runs its case.
        /// </summary>
        HeroCardsPanel.TabType mTabState = TabType.None;

        /// <summary>
        /// Index 0 of the VarStore is skipped and index 1 is read as the tab. For example, a store
        /// holding [x, 2] opens HANDBOOKTAB, and a null store opens GENERALTAB. The tab is set
        /// before BindCallBack and InsertItems, and the toggle is selected last. If that selection
        /// notifies OnToggleGroupChanged, the setter's equality check makes it a no-op.
        /// </summary>
        public override void OnShow(VarStore varStore)
        {
            base.OnShow(varStore);
            int nIndex = 0;
            nIndex++;//SKIP THE FIRST VALUE IN OPEN PANEL VarStore!!!
            mGeneralFilterType = General_Filter.ALL;
            if (null == varStore)
            {
                TabState = TabType.GENERALTAB;
            }
            else
            {
                TabState = (TabType)varStore.GetInt(nIndex++);
            }
            
            BindCallBack();
            InsertItems();//SHOW HERO OR MARIAL SCROLLRECT
            mSubPageToggles.SelectedIndex((int)TabState);//SHOW THE SELECTED TOGGLE
        }
        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Clears cells and removes the listeners that BindCallBack and OnStart added, nulling each
        /// field so the data-change handlers stop. The texture atlas, pooled images and unused
        /// assets are released only after all lists are cleared, and base.OnDestroy runs last.
        /// </summary>
        public override void OnDestroy()
        {
            if (mGeneralRect != null)
            {
                mGeneralRect.ClearCells();
                mGeneralRect.RemoveEventListener(OPEN_HERO_CARD_INFO, OnRecivedEvent);
                mGeneralRect = null;
            }
            if (mMaterialRect != null)
            {
                mMaterialRect.ClearCells();
                mMaterialRect = null;
            }
            if (mHandBookRect != null)
            {
                mHandBookRect.ClearCells();
                mHandBookRect.RemoveEventListener(OPEN_HERO_CARD_INFO, OnRecivedEvent);
                mHandBookRect.RemoveEventListener(OPEN_SOLDIER_INFO, OnOpenSoldier);
                mHandBookRect = null;
            }

            if (mMaterialBookRect != null)
            {
                mMaterialBookRect.ClearCells();
                mMaterialBookRect.RemoveEventListener(OPEN_SOLDIER_INFO, OnOpenSoldier);
                mMaterialBookRect = null;
            }

            if (mItemRect != null)
            {
                mItemRect.ClearCells();
                mItemRect.RemoveEventListener(ON_CLICK_MATITEM, OnClickItemRect);
                mItemRect = null;
            }

            if (mSubPageToggles != null)
            {
                mSubPageToggles.OnNotifyToggleOnEvent.RemoveListener(OnToggleGroupChanged);
                mSubPageToggles = null;
            }

            if(mHavingGeneralHeroFilterSubPanel!=null)
            {
                mHavingGeneralHeroFilterSubPanel.RemoveEventListener(HeroFilterSubPanel.ON_CLICK_FILTER, OnGeneralTogglesNotify);
                mHavingGeneralHeroFilterSubPanel = null;
            }
            if(mHandBookHeroFilterSubPanel!=null)
            {
                mHandBookHeroFilterSubPanel.RemoveEventListener(HeroFilterSubPanel.ON_CLICK_FILTER, OnHandBookTogglesNotify);
                mHandBookHeroFilterSubPanel = null;
            }

            if (mMaterialToggles != null)
            {
                mMaterialToggles.OnNotifyToggleOnEvent.RemoveListener(OnMaterialTogglesNotify);
                mMaterialToggles = null;
            }

            if (mHandBookGeneralList != null)
            {
                mHandBookGeneralList.Clear();
                mHandBookGeneralList = null;
            }
            if (ItemTogglesScroll != null)
            {
                ItemTogglesScroll.ClearCells();
                ItemTogglesScroll.RemoveEventListeners();
                ItemTogglesScroll = null;
            }

            if (mHandBookGeneralList != null) { mHandBookGeneralList.Clear(); mHandBookGeneralList = null; }
            if (mHavingGeneralList != null) { mHavingGeneralList.Clear(); mHavingGeneralList = null; }
            // Runs after the cells are cleared so the images they held can be freed.
            AtlasManager.Instance.ClearTextureAtlas();
            API.GlobalPool.DestroyImgs();
            Helper.Asset.UnloadUnusedAssets();
            base.OnDestroy();
        }
        void OnToggleGroupChanged(UnityEngine.UI.Extends.CToggle toggle)
        {
            TabState = (HeroCardsPanel.TabType)toggle.ToggleIndex;
        }
        void OnMaterialTogglesNotify(CToggle toggle)
        {
            if (toggle == null)
            {
                return;
            }
            RefreshMaterialContent();
        }
        /// <summary>
        /// The selected material toggle index is cast straight to Material_Filter, so toggle order
        /// must follow that enum. With nothing selected (negative index) it falls back to
        /// ADV_SOLDIER, which lists HeroUp and SoldierUp cards. A filter value outside the three
        /// cases leaves mFrdatas null and the list unchanged.
        /// </summary>
        void RefreshMaterialContent()
        {
            if (mMaterialToggles == null)
            {
                return;
            }
            ArrayList mFrdatas = null;
            List<Card_Type> cardTypeList = new List<Card_Type>();
            int index = mMaterialToggles.GetSelectedIndex();
            Material_Filter filter = Material_Filter.ADV_SOLDIER;
            if (index >= 0)
            {
                filter = (Material_Filter)index;
            }

            switch (filter)
            {
                case Material_Filter.ADV_SOLDIER:
                    cardTypeList.Add(Card_Type.HeroUp);
                    cardTypeList.Add(Card_Type.SoldierUp);
                    mFrdatas = GetMaterialsByCardType(cardTypeList);
                    break;
                case Material_Filter.ADV:
                    cardTypeList.Add(Card_Type.HeroUp);
                    mFrdatas = GetMaterialsByCardType(cardTypeList);
                    break;
                case Material_Filter.SOLDIER:
                    cardTypeList.Add(Card_Type.SoldierUp);
                    mFrdatas = GetMaterialsByCardType(cardTypeList);
                    break;
                default:
                    break;
            }
            if (mMaterialRect != null && mFrdatas != null)
            {
                mMaterialRect.SetObjectsToFill(mFrdatas);
                mMaterialRect.RefillCells();
            }
        }
        void OnMaterialItemTogglesNotify(CToggle toggle)
        {
            if (toggle == null)
            {
                return;
            }
            OnShowMaterialItem(toggle.ToggleIndex);
        }
        /// <summary>
        /// The index given is used as a filter type, not as a list position. A null list leaves the
        /// item scroll as it was.
        /// </summary>
        void OnShowMaterialItem(int index)
        {
            ArrayList mFrdatas = GetMaterialItem(index);
            if (mItemRect != null && mFrdatas != null)
            {
                mItemRect.SetObjectsToFill(mFrdatas);
                mItemRect.RefillCells();
            }
        }

        /// <summary>
        /// Last filter type loaded into the item list; 0 until GetMaterialItem first runs.
        /// RefreshMaterialItem and InsertItems rebuild with it.
        /// </summary>
        int materialFilterType;
        ArrayList GetMaterialItem(int filterType)
        {
            ArrayList mFrdatas = GetMaterialsByFilterType(filterType);
            materialFilterType = filterType;
            return mFrdatas;
        }
        /// <summary>
        /// Rebuilds the owned-hero list from the HeroFilterClass carried as the event's first
        /// object. The result is kept in mHavingGeneralList so OnRecivedEvent can attach it to
        /// hero-info events from this tab.
        /// </summary>
        void OnGeneralTogglesNotify(Launch.Event.BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if (null == e) return;
            GeneralInfoService dataToFlush = API.DataService.Get<GeneralInfoService>();
            GeneralInfoService.HeroFilterClass heroFilterClass = e.data.GetObject(0) as GeneralInfoService.HeroFilterClass;
            if (mGeneralRect != null && heroFilterClass != null)
            {
                mHavingGeneralList = dataToFlush.GetHerosByFilter(heroFilterClass);
                mGeneralRect.SetObjectsToFill(new ArrayList(mHavingGeneralList));
                mGeneralRect.RefillCells();
            }
        }
        /// <summary>
        /// Same as OnGeneralTogglesNotify, but it filters the service's handbook cards and stores
        /// the filtered list in mHandBookGeneralList for OnRecivedEvent.
        /// </summary>
        void OnHandBookTogglesNotify(Launch.Event.BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if (e == null) return;
            GeneralInfoService dataToFlush = API.DataService.Get<GeneralInfoService>();
            if (dataToFlush == null) return;
            if(mHandBookRect==null)return;
            List<General> listHandBookCard = dataToFlush.GetHandBookCards;
            GeneralInfoService.HeroFilterClass heroFilterClass = e.data.GetObject(0) as GeneralInfoService.HeroFilterClass;
            if (mHandBookRect != null && heroFilterClass != null)
            {
                mHandBookGeneralList = dataToFlush.GetHerosByFilter(listHandBookCard, heroFilterClass);
                mHandBookRect.SetObjectsToFill(new ArrayList(mHandBookGeneralList));
                mHandBookRect.RefillCells();
            }
        }
        /// <summary>
        /// Toggles 0 to 3 show all material-book cards, then archer, rider and footman cards. Any
        /// other index leaves mFrdatas null and the list unchanged.
        /// </summary>
        void OnMaterialBookTogglesNotify(CToggle toggle)
        {
            if (toggle == null)
            {
                return;
            }
            ArrayList mFrdatas = null;
            switch (toggle.ToggleIndex)
            {
                case 0:// "全部"):
                    mFrdatas = GetMetrialBooks();
                    break;
                case 1://"弓兵"):
                    mFrdatas = GetMetrialBookBySoldier((int)Civilization.Launch.Define.GameDefine.SoldierType.SOLDIER_TYPE_ARCHER);
                    break;
                case 2://"骑兵"):
                    mFrdatas = GetMetrialBookBySoldier((int)Civilization.Launch.Define.GameDefine.SoldierType.SOLDIER_TYPE_RIDER);
                    break;
                case 3://"步兵"):
                    mFrdatas = GetMetrialBookBySoldier((int)Civilization.Launch.Define.GameDefine.SoldierType.SOLDIER_TYPE_FOOTMAN);
                    break;
            }
            if (mMaterialBookRect != null && mFrdatas != null)
            {
                mMaterialBookRect.SetObjectsToFill(mFrdatas);
                mMaterialBookRect.RefillCells();
            }
        }

        /// <summary>
        /// Rebuilds the item list for the stored materialFilterType. It uses RefreshCells rather
        /// than the RefillCells that OnShowMaterialItem uses, then forces a canvas update so the
        /// grid redraws in the same frame.
        /// </summary>
        public void RefreshMaterialItem()
        {
            ArrayList mFrdatas = GetMaterialItem(materialFilterType);
            if (mItemRect != null && mFrdatas != null)
            {
                mItemRect.SetObjectsToFill(mFrdatas);
                mItemRect.RefreshCells();
                Canvas.ForceUpdateCanvases();
            }
        }
        /// <param name="bClearHeroItemScroll">是否清空第一页的scrollview</param>
        public void InsertItems(bool bRefresh = false, bool bClearHeroItemScroll = false)
        {
            if (mGeneralRect != null)
            {
                if (bClearHeroItemScroll)
                {
                    mGeneralRect.ClearCells();
                }
                // The service result is used without a null check, unlike GetHandBookCards.
                GeneralInfoService dataToFlush = API.DataService.Get<GeneralInfoService>();
                if (mHavingGeneralHeroFilterSubPanel != null)
                {
                    mHavingGeneralList = dataToFlush.GetHerosByFilter(mHavingGeneralHeroFilterSubPanel.GetFilter());
                    mGeneralRect.SetObjectsToFill(new ArrayList(mHavingGeneralList));
                    mGeneralRect.RefreshCells();
                }
            }
            if (mMaterialRect != null)
            {
                List<Card_Type> cardTypeList = new List<Card_Type>();
                cardTypeList.Add(Card_Type.HeroUp);
                cardTypeList.Add(Card_Type.SoldierUp);
                mMaterialRect.SetObjectsToFill(GetMaterialsByCardType(cardTypeList));
                mMaterialRect.RefillCells();
            }
            if (mHandBookRect != null)
            {
                if (!bRefresh)
                {
                    mHandBookRect.SetObjectsToFill(GetHandBookCards());

                    mHandBookRect.RefillCells();
                }
            }
            if (mMaterialBookRect != null)
            {
                if (!bRefresh)
                {
                    mMaterialBookRect.SetObjectsToFill(GetMetrialBooks());
                    mMaterialBookRect.RefillCells();
                }
            }
            if (mItemRect != null)
            {
                RefreshMaterialItem();
            }
        }
        /// <summary>
        /// Does nothing once mMaterialRect is null, even though it updates mGeneralRect. CREATE,
        /// DELETAVIEW, ADDVIEWOBJ and REMOVEOBJ rebuild the whole owned list with the current
        /// filter. Any other mode refreshes only the first child whose name equals general.strID,
        /// the name HeroCell.SetData gives it; if none matches, nothing changes.
        /// </summary>
        public void OnGeneralInfoChange(ViewMode viewMode, General general)
        {
            if (mMaterialRect != null)
            {
                switch (viewMode)
                {
                    case Core.Net.ViewMode.CREATE:
                    case Core.Net.ViewMode.DELETAVIEW:
                    case Core.Net.ViewMode.ADDVIEWOBJ:
                    case Core.Net.ViewMode.REMOVEOBJ:
                        {
                            GeneralInfoService dataToFlush = API.DataService.Get<GeneralInfoService>();
                            if (mGeneralRect != null && mHavingGeneralHeroFilterSubPanel != null&&dataToFlush!=null)
                            {
                                mHavingGeneralList = dataToFlush.GetHerosByFilter(mHavingGeneralHeroFilterSubPanel.GetFilter());
                                mGeneralRect.ClearCells();
                                mGeneralRect.SetObjectsToFill(new ArrayList(mHavingGeneralList));
                                mGeneralRect.RefreshCells();
                            }
                        }
                        break;
                    default:
                        {
                            if (mGeneralRect != null && mGeneralRect.content != null)
                            {
                                for (int i = 0; i < mGeneralRect.content.childCount; i++)
                                {
                                    if (mGeneralRect.content.GetChild(i).name == general.strID)
                                    {
                                        mGeneralRect.FreshSingleItem(general, i);
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The four structural modes rebuild the material list with HeroUp and SoldierUp cards, and
        /// the item list with materialFilterType. Other modes refresh matching cells in place. A
        /// null card is ignored there, but not for structural modes.
        /// </summary>
        public void OnMaterialInfoChange(ViewMode viewMode, MaterialCard materialCard)
        {
            if (mMaterialRect != null)
            {
                switch (viewMode)
                {
                    case Core.Net.ViewMode.CREATE:
                    case Core.Net.ViewMode.DELETAVIEW:
                    case Core.Net.ViewMode.ADDVIEWOBJ:
                    case Core.Net.ViewMode.REMOVEOBJ:
                        {

                            List<Card_Type> cardTypeList = new List<Card_Type>();
                            cardTypeList.Add(Card_Type.HeroUp);
                            cardTypeList.Add(Card_Type.SoldierUp);
                            mMaterialRect.SetObjectsToFill(GetMaterialsByCardType(cardTypeList));
                            mMaterialRect.RefillCells();
                            RefreshMaterialItem();
                        }
                        break;
                    default:
                        {
                            if (materialCard == null)
                            {
                                return;
                            }
                            HeroItem item = null;
                            // A child whose name equals strName is refreshed and the scan stops.
                            // Children matched by their HeroItem's General strID are refreshed and
                            // the scan goes on, so several such cells can update.
                            if (mMaterialRect != null && mMaterialRect.content != null)
                            {
                                for (int i = 0; i < mMaterialRect.content.childCount; i++)
                                {
                                    if (mMaterialRect.content.GetChild(i).name == materialCard.strName)
                                    {
                                        mMaterialRect.FreshSingleItem(materialCard, i);
                                        break;
                                    }
                                    item = mMaterialRect.content.GetChild(i).GetComponent<HeroItem>();
                                    if (item != null)
                                    {
                                        if (item.mGeneral != null && item.mGeneral.strID == materialCard.strID)
                                        {
                                            mMaterialRect.FreshSingleItem(materialCard, i);
                                        }
                                    }
                                }
                            }
                            // Here the strID match is checked first, and either kind of match
                            // refreshes one cell and ends the scan.
                            if (mItemRect != null && mItemRect.content != null)
                            {
                                for (int i = 0; i < mItemRect.content.childCount; i++)
                                {
                                    item = mItemRect.content.GetChild(i).GetComponent<HeroItem>();
                                    if (item != null)
                                    {
                                        if (item.mGeneral != null && item.mGeneral.strID == materialCard.strID)
                                        {
                                            mItemRect.FreshSingleItem(materialCard, i);
                                            break;
                                        }
                                    }
                                    if (mItemRect.content.GetChild(i).name == materialCard.strName)
                                    {
                                        mItemRect.FreshSingleItem(materialCard, i);
                                        break;
                                    }

                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Returns owned heroes sorted by HeroManager.SortHeroColor, or an empty list while
        /// GeneralInfoService is not running.
        /// </summary>
        ArrayList GetHeros()
        {
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                List<General> generals = API.DataService.Get<GeneralInfoService>().GetGenerals;
                UpdatePromoteData(generals);
                generals.Sort(HeroManager.Instance.SortHeroColor);
                return new ArrayList(generals);
            }
            else
            {
                return new ArrayList();
            }
        }
        void UpdatePromoteData(List<General> heros)
        {
        }
        /// <summary>
        /// Orders materials by type weight, highest first, then by nColor, highest first. For
        /// example, a HeroUp card (weight 4) comes before a SoldierUp card (3), and two HeroUp
        /// cards with colors 5 and 3 sort 5 then 3, because the comparison is reversed.
        /// </summary>
        int SortMatrial(General general1, General general2)
        {
            int general1TypeWeight = GetMatrialTypeWeight(general1);
            int general2TypeWeight = GetMatrialTypeWeight(general2);
            if (general1TypeWeight > general2TypeWeight)
            {
                return -1;
            }
            else if (general1TypeWeight < general2TypeWeight)
            {
                return 1;
            }
            else//WHEN TYPE EQUALS , COMPARE COLOR
            {
                return general2.nColor.CompareTo(general1.nColor);
            }
        }
        /// <summary>
        /// The four named types get fixed weights 4 to 1. Any other type gets 4 minus its enum
        /// value, so a type whose value is 6 weighs -2 and sorts after HeroExpUp.
        /// </summary>
        int GetMatrialTypeWeight(General fgeneral)
        {
            switch (fgeneral.nCardType)
            {
                case Card_Type.HeroUp: return 4;
                case Card_Type.SoldierUp: return 3;
                case Card_Type.SkillUp: return 2;
                case Card_Type.HeroExpUp: return 1;
                default: return 4 - (int)fgeneral.nCardType;// type Increasing
            }
        }
        /// <summary>
        /// Cards for one item filter type, sorted by SortMatrial. Both a stopped service and a null
        /// result give an empty list.
        /// </summary>
        ArrayList GetMaterialsByFilterType(int showType)
        {
            if (API.DataService.StateRunning<MaterialInfoService>())
            {
                List<MaterialCard> cards = API.DataService.Get<MaterialInfoService>().GetMaterialCardsByFilterType(showType);
                if (cards == null)
                {
                    return new ArrayList();
                }
                cards.Sort(SortMatrial);
                return new ArrayList(cards);
            }
            else
            {
                return new ArrayList();
            }
        }
        /// <summary>
        /// Like the single-list overload, but it also narrows by resource type and sorts with
        /// SortMatrial.
        /// </summary>
        ArrayList GetMaterialsByCardType(List<Card_Type> cardTypeList, List<ResType> resTypeList)
        {
            if (API.DataService.StateRunning<MaterialInfoService>())
            {
                List<MaterialCard> cards = API.DataService.Get<MaterialInfoService>().GetMaterialCardsByCardType(cardTypeList, resTypeList);
                if (cards == null)
                {
                    return new ArrayList();
                }
                cards.Sort(SortMatrial);
                return new ArrayList(cards);
            }
            else
            {
                return new ArrayList();
            }
        }
        /// <summary>
        /// Cards of every type except the given ones, sorted with SortMatrial, or an empty list.
        /// </summary>
        ArrayList GetMaterialsExceptCardType(List<Card_Type> cardTypeList)
        {
            if (API.DataService.StateRunning<MaterialInfoService>())
            {
                List<MaterialCard> cards = API.DataService.Get<MaterialInfoService>().GetMaterialCardsExceptCardType(cardTypeList);
                if (cards == null)
                {
                    return new ArrayList();
                }
                cards.Sort(SortMatrial);
                return new ArrayList(cards);
            }
            else
            {
                return new ArrayList();
            }
        }

        /// <summary>
        /// This overload is the one the material tab uses. It keeps the service's order and does
        /// not apply SortMatrial.
        /// </summary>
        ArrayList GetMaterialsByCardType(List<Card_Type> typeList)
        {
            if (API.DataService.StateRunning<MaterialInfoService>())
            {
                List<MaterialCard> cards = API.DataService.Get<MaterialInfoService>().GetMaterialCardsByCardType(typeList);
                return new ArrayList(cards);
            }
            else
            {
                return new ArrayList();
            }
        }
        /// <summary>
        /// Lists last shown in the handbook and owned-hero tabs. OnRecivedEvent attaches them to
        /// hero-info events, and several getters below clear and refill mHandBookGeneralList in
        /// place.
        /// </summary>
        List<General> mHandBookGeneralList;
        List<General> mHavingGeneralList;

        /// <summary>
        /// Copies the service's full handbook into mHandBookGeneralList, so that field holds the
        /// unfiltered handbook after this call. It returns the cards passed through the handbook
        /// filter bar's current filter. A missing service gives an empty list.
        /// </summary>
        ArrayList GetHandBookCards()
        {
            GeneralInfoService dataToFlush = API.DataService.Get<GeneralInfoService>();
            if (dataToFlush != null)
            {
                if (mHandBookGeneralList != null)
                {
                    mHandBookGeneralList.Clear();
                }
                else
                {
                    mHandBookGeneralList = new List<General>();
                }
                List<General> list = dataToFlush.GetHandBookCards;
                if (list != null)
                {
                    for (int i = 0; i < list.Count; ++i)
                    {
                        mHandBookGeneralList.Add(list[i]);
                    }
                }
                return new ArrayList(dataToFlush.GetHerosByFilter(mHandBookGeneralList, mHandBookHeroFilterSubPanel.GetFilter()));
            }
            else
            {
                return new ArrayList();
            }
        }
        /// <summary>
        /// Refills mHandBookGeneralList with the handbook cards of one soldier type and returns the
        /// same cards.
        /// </summary>
        ArrayList GetHandBookBySoldier(int soldierType)
        {
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                if (mHandBookGeneralList != null)
                {
                    mHandBookGeneralList.Clear();
                }
                List<General> cards = API.DataService.Get<GeneralInfoService>().GetHandBookBySoldierType(soldierType);
                if (mHandBookGeneralList == null)
                {
                    mHandBookGeneralList = new List<General>();
                }
                for (int i = 0; i < cards.Count; ++i)
                {
                    mHandBookGeneralList.Add(cards[i]);
                }
                return new ArrayList(cards);
            }
            else
            {
                return new ArrayList();
            }
        }
        /// <summary>
        /// Refills mHandBookGeneralList with the handbook cards of one color and returns a copy of
        /// that field. When the service gives no list, the field is left cleared.
        /// </summary>
        ArrayList GetHandBookByColor(int color)
        {
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                if (mHandBookGeneralList != null)
                {
                    mHandBookGeneralList.Clear();
                }
                List<General> cards = API.DataService.Get<GeneralInfoService>().GetHandBookByColor(color);
                if (cards != null)
                {
                    if (mHandBookGeneralList == null)
                    {
                        mHandBookGeneralList = new List<General>();
                    }
                    for (int i = 0; i < cards.Count; ++i)
                    {
                        mHandBookGeneralList.Add(cards[i]);
                    }
                }
                return new ArrayList(mHandBookGeneralList);
            }
            else
            {
                return new ArrayList();
            }
        }
        /// <summary>
        /// Before returning the material-book cards, it writes each card's nSoldierLvType from its
        /// HeroInfo. Cards with no HeroInfo, or a missing HeroSerializer, keep their current value.
        /// The card objects themselves are changed.
        /// </summary>
        ArrayList GetMetrialBooks()
        {
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                List<General> cards = API.DataService.Get<GeneralInfoService>().GetMetialBookCards;
                if (heroSerializer != null)
                {
                    for (int i = 0; i < cards.Count; ++i)
                    {
                        HeroInfo hero = heroSerializer.GetHeroInfoByHeroId(cards[i].strID);
                        if (hero != null)
                        {
                            cards[i].nSoldierLvType = hero.SoldierLvType;
                        }
                    }
                }
                return new ArrayList(cards);
            }
            else
            {
                return new ArrayList();
            }
        }
        /// <summary>
        /// Same enrichment as GetMetrialBooks, limited to one soldier type.
        /// </summary>
        ArrayList GetMetrialBookBySoldier(int soldierType)
        {
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                List<General> cards = API.DataService.Get<GeneralInfoService>().GetMetrialBookBySoldierType(soldierType);
                if (heroSerializer != null)
                {
                    for (int i = 0; i < cards.Count; ++i)
                    {
                        HeroInfo hero = heroSerializer.GetHeroInfoByHeroId(cards[i].strID);
                        if (hero != null)
                        {
                            cards[i].nSoldierLvType = hero.SoldierLvType;
                        }
                    }
                }
                return new ArrayList(cards);
            }
            else
            {
                return new ArrayList();
            }
        }
        /// <summary>
        /// Material-book cards of one color, with no nSoldierLvType update.
        /// </summary>
        ArrayList GetMetrialBookByColor(int color)
        {
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                List<General> cards = API.DataService.Get<GeneralInfoService>().GetMetrialBookByColor(color);
                return new ArrayList(cards);
            }
            else
            {
                return new ArrayList();
            }
        }

        /// <summary>
        /// Runs on every OnShow. Every list gets HeroCell and selection index 0. Hero-info events
        /// are caught on the owned and handbook lists, soldier-info events on the handbook and
        /// material-book lists, and item clicks on the item list. mMaterialRect gets no listener
        /// here.
        /// </summary>
        void BindCallBack()
        {
            if (mGeneralRect != null)
            {
                mGeneralRect.SetCellClass<HeroCardsPanel.HeroCell>();
                mGeneralRect.AddEventListener(OPEN_HERO_CARD_INFO, OnRecivedEvent);
                mGeneralRect.SelectedIndex = 0;
            }
            if (mMaterialRect != null)
            {
                mMaterialRect.SetCellClass<HeroCardsPanel.HeroCell>();
                mMaterialRect.SelectedIndex = 0;
            }
            if (mHandBookRect != null)
            {
                mHandBookRect.SetCellClass<HeroCardsPanel.HeroCell>();
                mHandBookRect.AddEventListener(OPEN_HERO_CARD_INFO, OnRecivedEvent);
                mHandBookRect.AddEventListener(OPEN_SOLDIER_INFO, OnOpenSoldier);
                mHandBookRect.SelectedIndex = 0;
            }
            if (mMaterialBookRect != null)
            {
                mMaterialBookRect.SetCellClass<HeroCardsPanel.HeroCell>();
                mMaterialBookRect.AddEventListener(OPEN_SOLDIER_INFO, OnOpenSoldier);
                mMaterialBookRect.SelectedIndex = 0;
            }
            if (mItemRect != null)
            {
                mItemRect.SetCellClass<HeroCardsPanel.HeroCell>();
                mItemRect.AddEventListener(ON_CLICK_MATITEM, OnClickItemRect);
                mItemRect.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Passes soldier-info events up from the handbook and material-book lists unchanged.
        /// </summary>
        void OnOpenSoldier(Launch.Event.BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }
        /// <summary>
        /// Passes item-click events up from the item list unchanged.
        /// </summary>
        void OnClickItemRect(Launch.Event.BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }
        /// <summary>
        /// Context is appended only when the event holds just the clicked General, so a
        /// re-dispatched event is not extended twice. The card's source (HeroCardPhoto.Type)
        /// followed by the list it came from are added: ILLUSTRATED for the handbook, HERO_LIST for
        /// owned heroes. Other tabs pass the event on unchanged.
        /// </summary>
        void OnRecivedEvent(Launch.Event.BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if (e.data != null && e.data.GetCount() == 1)
            {
                if (this.TabState == TabType.HANDBOOKTAB)
                {
                    e.data.AddInt(2);
                    e.data.AddObject((object)mHandBookGeneralList);
                }
                else if (TabState == TabType.GENERALTAB)
                {
                    e.data.AddInt((int)HeroCardPhoto.Type.HERO_LIST);
                    e.data.AddObject((object)mHavingGeneralList);
                }
            }
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// Stops the panel's service before destroying it; destroying it leads to OnDestroy
        /// releasing the lists and assets.
        /// </summary>
        void OnClickBtnCloseHandler()
        {
            API.UIService.Stop<HeroCardsPanelService>();
            API.UIService.Destroy<HeroCardsPanelService>();
        }
    }
}
