/*
 * Shows hero and material cards in one of two scrolling lists, with filter toggles for the hero
 * list. OnShow reads a tab type and its data from the VarStore it receives. The TabState setter
 * switches which list, title and tips text are visible. The PERCENT tab fills the preview list
 * with MaterialCard entries from the store, while the PREVIEW tab reads a card pack ID and fills
 * the handbook list from GeneralInfoService. HeroCell renders each card and raises click events
 * that the handbook list forwards through the panel. Filter toggles refill the handbook list
 * through the shared _mHandBookGeneralList, which OnRecivedEvent also attaches to hero-info
 * events.
 */
using UnityEngine;
using Civilization.Launch;
using Civilization.Core.Interface;
using Civilization.GameLogic.Service;
using Civilization.Launch;
using Civilization.Core.Event;
using Civilization.Core.Var;
using System.Collections.Generic;
using UnityEngine.UI.Extends;
using UnityEngine.UI;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using System.Collections;
using Object = UnityEngine.Object;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Holds the label key, toggle index and toggle group for one filter cell; the values are set
    /// only in the constructor and are read-only afterwards.
    /// </summary>
    public class HeroCardsFilterCellData
    {
        public HeroCardsFilterCellData(string l, int i, CToggleGroup t)
        {
            this.label = l;
            this.toggleIndex = i;
            this.toggleGroup = t;
        }
        public string label { get; private set; }
        public int toggleIndex { get; private set; }
        public CToggleGroup toggleGroup { get; private set; }
    }
    /// <summary>
    /// Scroll cell for one filter toggle; Init caches the label and toggle that SetData writes to,
    /// so it must run first.
    /// </summary>
    public class HeroCardsFilterCell : ScrollCellBase
    {
        private CText mLabelTxt;

        private CToggle mToggle;

        public override void  Init()
        {
            mLabelTxt = GetChild<CText>("Label");
            mToggle = GetComponent<CToggle>();
        }

        public override void  Destroy()
        {
            mLabelTxt = null;
            base.Destroy();
        }

        public override void SetData(object value)
        {

            base.SetData(value);

            // Data of any other type is accepted by the base but leaves the label and toggle
            // untouched.
            var data = value as HeroCardsFilterCellData;
            if (data != null)
            {
                if (mLabelTxt != null)
                {
                    // label is a localization key resolved through API.Text, not the text shown.
                    var str = API.Text.GetUIString(data.label);
                    mLabelTxt.text = str;
                }

                if (mToggle != null)
                {
                    // Only a cell whose index is exactly 100 starts switched on; every other index
                    // starts off.
                    mToggle.isOn = data.toggleIndex == 100;
                    mToggle.SetToogleIndex(data.toggleIndex);
                    // A null group leaves whatever group the toggle already had.
                    if (data.toggleGroup != null)
                    {
                        mToggle.group = data.toggleGroup;
                    }
                }
            }
        }
    }

    public class HeroDropCardsPanel : IPanel
    {
        private CText mTipsText;
        private Button mbtnClose;

        /// <summary>
        /// These values double as toggle indices: OnToggleGroupChanged and OnShow cast raw integers
        /// straight to TabType, so the numbers must match the callers' indices.
        /// </summary>
        public enum TabType
        {
            None = -1,
            HANDBOOKTAB = 2,
            PREVIEW =5,
            PERCENT = 6,
        }

        /// <summary>
        /// Starts at None so the first real tab assigned differs and passes the setter's equality
        /// check, applying its layout.
        /// </summary>
        private TabType mTabState = TabType.None;
        public TabType TabState
        {
            get { return mTabState; }
            private set
            {
                // Assigning the current tab does nothing, so layout work runs only on a real
                // change; None, or any value without a case, only updates the stored field.
                if (mTabState == value)
                {
                    return;
                }

                mTabState = value;

                switch (mTabState)
                {
                    case TabType.HANDBOOKTAB:
                        mHandBookRect.gameObject.SetActive(true);
                        mPreviewRect.gameObject.SetActive(false);
                        mTxtTitle.text  = API.Text.GetUIString("UICard_YingXiongTuJian");
                        mTipsText.gameObject.SetActive(false);
                        mPreviewRect.gameObject.SetActive(false);
                        break;
                    // PREVIEW reuses the handbook list but shows the tips text; the GetHandBook
                    // methods check this state to choose preview data over handbook data.
                    case TabType.PREVIEW:
                        mHandBookRect.gameObject.SetActive(true);
                        mPreviewRect.gameObject.SetActive(false);
                        mTxtTitle.text  = API.Text.GetUIString("UICard014");
                        mTipsText.gameObject.SetActive(true);
                        break;
                    // Hides the filter toggles, which sit under the handbook scroll; the other
                    // cases do not set them active.
                    case TabType.PERCENT:
                        mPreviewRect.gameObject.SetActive(true);
                        mHandBookRect.gameObject.SetActive(false);
                        mTxtTitle.text = API.Text.GetUIString("UI_RewardPreview");
                        mTipsText.gameObject.SetActive(false);
                        mHandBookToggles.gameObject.SetActive(false);
                        break;
                }
            }
        }

        /// <summary>
        /// Scroll cell used by both lists; it shows a General or MaterialCard through a HeroItem
        /// component and raises a UI event on click that the owning LoopScrollRect receives.
        /// </summary>
        public class HeroCell : ScrollCellBase
        {
            private Button mButton;
            private CText mName;
            private CText mSuitNameTXT;
            private CText mCost;
            private GameObject mRedPoint;
            private CText mAmount;

            private HeroItem mHeroItem;

            public override void Init()
            {
                mButton = GetComponent<Button>();
                mName = GetChild<CText>("Hero/Component/nameBg/name");
                mSuitNameTXT = GetChild<CText>("Hero/Component/suitNameBg/name");//套装名字
                mCost = GetChild<CText>("Hero/Component/cost");
                mAmount = GetChild<CText>("Hero/Component/Amount");
                mHeroItem = GetComponent<HeroItem>();
                // Adds a HeroItem when the prefab has none, so SetData and Destroy always have one
                // to use.
                if (mHeroItem == null)
                {
                    mHeroItem = gameObject.AddComponent<HeroItem>();
                }

                if (mHeroItem != null)
                {
                    mHeroItem.Init(null);
                }

                mRedPoint = GetChild("Hero/Component/redpoint");

                if (mButton != null)
                {
                    mButton.onClick.AddListener(OnClick);
                }
            }

            private void OnClick()
            {
               
                // SoldierUp sends OPEN_SOLDIER_INFO, HeroCard and HeroUp send OPEN_HERO_CARD_INFO,
                // and any other type sends ON_CLICK_MATITEM; each VarStore holds only the card,
                // which OnRecivedEvent relies on when it checks for a count of 1.
                var _data = this.m_data as General;
                if (_data != null)
                {
                    if (_data.nCardType == HeroManager.Card_Type.SoldierUp)
                    {
                        VarStore _store = VarStore.CreateVarStore();
                        _store.AddObject(_data);
                        this.DispatchEvent(new UIEvent(OPEN_SOLDIER_INFO, _store));
                    }
                    else if (_data.nCardType == HeroManager.Card_Type.HeroCard||
                        _data.nCardType==HeroManager.Card_Type.HeroUp||
                        _data.nCardType==HeroManager.Card_Type.SoldierUp)
                    {
                        VarStore _store = VarStore.CreateVarStore();
                        _store.AddObject(_data);
                        this.DispatchEvent(new UIEvent(OPEN_HERO_CARD_INFO, _store));
                    }
                    else
                    {
                        VarStore _store = VarStore.CreateVarStore();
                        _store.AddObject(_data);
                        this.DispatchEvent(new UIEvent(ON_CLICK_MATITEM, _store));
                    }
                        
                    API.Sound.PlayUIAudio("ButtonClick");
                }
                else
                {
                    // Clicking a cell with no General data plays no sound and raises no event.
                    LogHelper.LogError("OnClick() frame data is null!!!!");
                }
            }

            /// <summary>
            /// Removes the click listener added in Init and destroys the HeroItem after the base
            /// cleanup.
            /// </summary>
            public override void Destroy()
            {
                base.Destroy();
                if (mButton != null)
                {
                    mButton.onClick.RemoveListener(OnClick);
                }

                if (mHeroItem != null)
                {
                    mHeroItem.Destroy();
                    mHeroItem = null;
                }
            }

            public override void  SetData(object value)
            {
                base.SetData(value);

                General General = null;

                // MaterialCard is assignable to General, so both types share the rendering below;
                // any other data type returns early and leaves the cell as it was.
                if (this.m_data is General)
                {
                    General = this.m_data as General;
                }
                else if (this.m_data is MaterialCard)
                {
                    General = this.m_data as MaterialCard;
                }

                if (General == null)
                {
                    return;
                }

                if (mRedPoint != null)
                {
                    mRedPoint.SetActive(false);
                }

                // The cell's GameObject is renamed to the card's strID on every SetData.
                this.name = General.strID;

                if (mAmount != null)
                {
                    if (m_data is MaterialCard)
                    {
                        var _mate = m_data as MaterialCard;
                        if (_mate != null)
                        {
                            // For a material with a real type the amount shows "X" plus the count,
                            // for example nAmount 3 gives "X3", and is hidden below 1; the name
                            // label is hidden in this case.
                            if (_mate.nCardType != MaterialCardType.None)
                            {
                                mAmount.gameObject.SetActive(_mate.nAmount >= 1);
                                mAmount.text = "X" + _mate.nAmount;
                                mName.gameObject.SetActive(false);
                            }
                            else
                            {
                                mAmount.gameObject.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        mAmount.gameObject.SetActive(false);
                    }
                }

                if (mHeroItem != null)
                {
                    mHeroItem.SetData(General);
                }
            }
        }

        private CText mTxtTitle;
        private RawImage mBg;

        private RawImage mMask;

        /// <summary>
        /// Casts the toggle index directly to TabType; an index matching no enum case only changes
        /// mTabState.
        /// </summary>
        private void OnToggleGroupChanged(CToggle toggle)
        {
            TabState = (TabType)toggle.ToggleIndex;
        }


        /// <summary>
        /// Event ids raised by HeroCell; the panel listens on the handbook list for the first two.
        /// </summary>
        public const int OPEN_HERO_CARD_INFO = 1001;
        public const int OPEN_SOLDIER_INFO = 1002;
        public const int ON_CLICK_MATITEM = 1003;
        private LoopScrollRect mHandBookRect;
        private LoopScrollRect mPreviewRect;
        private CToggleGroup mHandBookToggles;
        /// <summary>
        /// Set from the PREVIEW data in OnShow and reused by the ALL filter; if a later show has no
        /// config, it keeps the old value.
        /// </summary>
        private int mCardPackID;

        public HeroDropCardsPanel() : base("HeroDropCardsPanel", true) {}

        /// <summary>
        /// Caches child widgets by path; mbtnClose and mHandBookToggles are used without a null
        /// check, so the prefab must contain them.
        /// </summary>
        public override void OnStart()
        {
            mBg = GetChild<RawImage>("UIFrame/BgCommon");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mMask = GetChild<RawImage>("Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }


            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mHandBookRect = GetChild<LoopScrollRect>("HandBookScroll");
            mPreviewRect = GetChild<LoopScrollRect>("PreviewScroll");
            mTxtTitle = GetChild<CText>("UIFrame/Bg/Image/Image/Text");

            mHandBookToggles = GetChild<CToggleGroup>("HandBookScroll/Toggles");
            mHandBookToggles.OnNotifyToggleOnEvent.AddListener(OnHandBookTogglesNotify);

            mTipsText = GetChild<CText>("UIFrame/Text");
            mNoneText = GetChild<CText>("UIFrame/NoneText");
        }

  

        /// <summary>
        /// Order gives the toggle indices 0 to 6 that OnHandBookTogglesNotify compares against
        /// ToggleIndex.
        /// </summary>
        private enum General_Filter
        {
            ALL,
            SOLDIER0,
            SOLDIER1,
            SOLDIER2,
            COLOR0,
            COLOR1,
            COLOR2
        }

        private General_Filter generalFilterType;


        private enum Material_Filter { ADV_SOLDIER, ADV, SOLDIER }
        private int materialFilterType;
        /// <summary>
        /// VarStore layout: entry 0 is skipped and entry 1 is the tab. For PERCENT, entry 2 goes to
        /// _preindextype and entries 3 onward are cards. For PREVIEW, entry 2 is a PubCardPack and
        /// entry 3 a PubCardPackConfInfo.
        /// </summary>
        public override void OnShow(VarStore varStore)
        {
            base.OnShow(varStore);
            // _idx ends at 1, so the tab is read from index 1 and _idx then moves to 2.
            int _idx = 0;
            _idx++;

            generalFilterType = General_Filter.ALL;

            if (varStore == null)
            {
                TabState = TabType.None;
            }
            else
            {
                TabState = (TabType)varStore.GetInt(_idx++);
            }

            // Sets the cell class and listeners before either list is filled below.
            BindCallBack();

            if (TabState == TabType.PERCENT)
            {
                MaterialCard card = null;
                List<MaterialCard> _MaterialCards_Pre = new List<MaterialCard>();
                int _preindextype = varStore.GetInt(_idx++);

                // For example, a PERCENT store with count 6 turns indices 3, 4 and 5 into cards;
                // entries that are not MaterialCard are skipped.
                while (_idx < varStore.GetCount())
                {
                    card = varStore.GetObject(_idx++) as MaterialCard;

                    if(card != null)
                    {
                        _MaterialCards_Pre.Add(card);
                    }
                }
                ShowPreviewScroll(_MaterialCards_Pre);
            }
            else if(TabState == TabType.PREVIEW)
            {
                var data = varStore.GetObject(_idx++) as PubCardPack;
                var _pubData =varStore.GetObject(_idx++) as PubCardPackConfInfo;
                if (_pubData != null)
                {
                    mCardPackID = _pubData.CardPackID;
                }
                // A pack whose nSource is 3 gets the alternate tips string; a null pack or any
                // other source gets the default one.
                if (data != null && data.nSource == 3)
                {
                    if (mTipsText != null)
                    {
                        mTipsText.text = API.Text.GetUIString("UI_HeroCard_Tips2");
                    }
                }
                else
                {
                    if (mTipsText != null)
                    {
                        mTipsText.text = API.Text.GetUIString("UI_HeroCard_Tips");
                    }
                }
                // Runs after TabState is PREVIEW, so GetHandBookCards takes the preview branch for
                // this pack.
                InsertPreview(mCardPackID);
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }


        /// <summary>
        /// Unhooks list and toggle listeners and clears cells and the shared buffer before base
        /// cleanup, then clears the texture atlas and unloads unused assets.
        /// </summary>
        public override void OnDestroy()
        {

            if (mHandBookRect != null)
            {
                mHandBookRect.ClearCells();
                mHandBookRect.RemoveEventListener(OPEN_HERO_CARD_INFO, OnRecivedEvent);
                mHandBookRect.RemoveEventListener(OPEN_SOLDIER_INFO, OnOpenSoldier);
                mHandBookRect = null;
            }

            if (mPreviewRect != null)
            {
                mPreviewRect.ClearCells();
                mPreviewRect.RemoveEventListener(OPEN_HERO_CARD_INFO, OnRecivedEvent);
                mPreviewRect.RemoveEventListener(OPEN_SOLDIER_INFO, OnOpenSoldier);
                mPreviewRect = null;
            }

            if (mHandBookToggles != null)
            {
                mHandBookToggles.OnNotifyToggleOnEvent.RemoveListener(OnHandBookTogglesNotify);

                mHandBookToggles = null;
            }

            if (_mHandBookGeneralList != null)
            {
                _mHandBookGeneralList.Clear();
                _mHandBookGeneralList = null;
            }

            AtlasManager.Instance.ClearTextureAtlas();
            Civilization.Core.Helpers.Helper.Asset.UnloadUnusedAssets();
            base.OnDestroy();
        }



        /// <summary>
        /// Stores the filter and picks the data source from the toggle index; the colour filters
        /// pass 5, 4 and 3 for COLOR0, COLOR1 and COLOR2, in that reversed order.
        /// </summary>
        private void OnHandBookTogglesNotify(CToggle toggle)
        {
            if (toggle == null)
                return;

            generalFilterType = (General_Filter)toggle.ToggleIndex;

            List<General> _HandBookCards = null;

            switch (toggle.ToggleIndex)
            {
                case (int)General_Filter.ALL:
                    _HandBookCards = GetHandBookCards(mCardPackID);
                    break;
                case (int)General_Filter.SOLDIER0:
                    _HandBookCards = GetHandBookBySoldier(0);
                    break;
                case (int)General_Filter.SOLDIER1:
                    _HandBookCards = GetHandBookBySoldier(1);
                    break;
                case (int)General_Filter.SOLDIER2:
                    _HandBookCards = GetHandBookBySoldier(2);
                    break;
                case (int)General_Filter.COLOR0:
                    _HandBookCards = GetHandBookByColor(5);
                    break;
                case (int)General_Filter.COLOR1:
                    _HandBookCards = GetHandBookByColor(4);
                    break;
                case (int)General_Filter.COLOR2:
                    _HandBookCards = GetHandBookByColor(3);
                    break;
              
            }

            // A null result leaves the list showing its previous cards.
            if (mHandBookRect != null && _HandBookCards != null)
            {
                mHandBookRect.SetObjectsToFill(new ArrayList(_HandBookCards));
                mHandBookRect.RefillCells();
            }
        }

        /// <summary>
        /// Fills the handbook list for a pack and shows the empty-state text when no card comes
        /// back; the text is set the same way in both branches, and only its visibility differs.
        /// </summary>
        public void InsertPreview(int CardPackId)
        {
            List<General> _HandBookCards = null;
            _HandBookCards = GetHandBookCards(CardPackId);
            if (mHandBookRect != null && _HandBookCards != null)
            {
                mHandBookRect.SetObjectsToFill(new ArrayList(_HandBookCards));
                mHandBookRect.RefillCells();
            }

            if (_HandBookCards == null || _HandBookCards.Count < 1)
            {
                if (mNoneText != null)
                {
                    mNoneText.text = API.Text.GetSysString("UI_CannotSelectItem");
                    mNoneText.gameObject.SetActive(true);
                }
            }
            else
            {
                if (mNoneText != null)
                {
                    mNoneText.text = API.Text.GetSysString("UI_CannotSelectItem");
                    mNoneText.gameObject.SetActive(false);
                }
            }

        }

        /// <summary>
        /// Same fill and empty-state handling as InsertPreview, but for the material list.
        /// </summary>
        public void ShowPreviewScroll(List<MaterialCard> matList)
        {
            if (mPreviewRect != null && matList != null)
            {
                mPreviewRect.SetObjectsToFill(new ArrayList(matList));
                mPreviewRect.RefillCells();
            }

            if (matList == null || matList.Count < 1)
            {
                if (mNoneText != null)
                {
                    mNoneText.text = API.Text.GetSysString("UI_CannotSelectItem");
                    mNoneText.gameObject.SetActive(true);
                }
            }
            else
            {
                if (mNoneText != null)
                {
                    mNoneText.text = API.Text.GetSysString("UI_CannotSelectItem");
                    mNoneText.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Shared buffer that each GetHandBook method clears and refills, and that OnRecivedEvent
        /// hands out with events; a list given out earlier changes on the next filter or preview.
        /// </summary>
        private List<General> _mHandBookGeneralList;

        /// <summary>
        /// Copies preview cards for the pack when TabState is PREVIEW, otherwise the full handbook;
        /// if the service isn't running it returns a new empty list and leaves the buffer
        /// unchanged.
        /// </summary>
        private List<General> GetHandBookCards(int CardPackId = 0)
        {
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                if (_mHandBookGeneralList != null)
                {
                    _mHandBookGeneralList.Clear();
                }
                else
                {
                    _mHandBookGeneralList = new List<General>();
                }
                List<General> generallist;
                if (this.TabState == TabType.PREVIEW)
                {
                    generallist = API.DataService.Get<GeneralInfoService>().GetPreviewCards(CardPackId);
                }
                else
                {
                    generallist = API.DataService.Get<GeneralInfoService>().GetHandBookCards;
                }

                if (generallist != null)
                {
                    for (int i = 0; i < generallist.Count; i++)
                    {
                        _mHandBookGeneralList.Add(generallist[i]);
                    }
                }
                return _mHandBookGeneralList;
            }

            return new List<General>();
        }

        /// <summary>
        /// Refills the buffer with the same cards but returns the service's own list _temp, not the
        /// buffer.
        /// </summary>
        private List<General> GetHandBookBySoldier(int soldierType)
        {
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                if (_mHandBookGeneralList != null)
                {
                    _mHandBookGeneralList.Clear();
                }
                List<General> _temp;
                if (this.TabState == TabType.PREVIEW)
                {
                    _temp = API.DataService.Get<GeneralInfoService>().GetPreviewBySoldierType(soldierType);
                }
                else
                {
                    _temp = API.DataService.Get<GeneralInfoService>().GetHandBookBySoldierType(soldierType);
                }
                if (_mHandBookGeneralList == null)
                {
                    _mHandBookGeneralList = new List<General>();
                }
                for (int i = 0; i < _temp.Count; i++)
                {
                    _mHandBookGeneralList.Add(_temp[i]);
                }
                return _temp;
            }

            return new List<General>();
        }

        /// <summary>
        /// Returns the buffer itself; if the service returns null, the buffer stays empty, or stays
        /// null if it was never created, and the caller then skips the refill.
        /// </summary>
        private List<General> GetHandBookByColor(int color)
        {
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                if (_mHandBookGeneralList != null)
                {
                    _mHandBookGeneralList.Clear();
                }
                List<General> _temp;
                if (this.TabState == TabType.PREVIEW)
                {
                    _temp = API.DataService.Get<GeneralInfoService>().GetPreviewByColor(color);
                }
                else
                {
                    _temp = API.DataService.Get<GeneralInfoService>().GetHandBookByColor(color);
                }
                if (_temp != null)
                {
                    if (_mHandBookGeneralList == null)
                    {
                        _mHandBookGeneralList = new List<General>();
                    }
                    for (int i = 0; i < _temp.Count; i++)
                    {
                        _mHandBookGeneralList.Add(_temp[i]);
                    }
                }
                return _mHandBookGeneralList;
            }

            return new List<General>();
        }

        private CText mNoneText;

        /// <summary>
        /// Both lists render HeroCell, but only the handbook list forwards cell events to this
        /// panel; the preview list just gets its cell class and selection reset.
        /// </summary>
        private void BindCallBack()
        {
            if (mPreviewRect != null)
            {
                mPreviewRect.SetCellClass<HeroCell>();
                mPreviewRect.SelectedIndex = 0;
            }

            if (mHandBookRect != null)
            {
                mHandBookRect.SetCellClass<HeroCell>();
                mHandBookRect.AddEventListener(OPEN_HERO_CARD_INFO, OnRecivedEvent);
                mHandBookRect.AddEventListener(OPEN_SOLDIER_INFO, OnOpenSoldier);
                mHandBookRect.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Re-dispatches a soldier event from the handbook list to the panel's own listeners.
        /// </summary>
        private void OnOpenSoldier(BubbleEventBase bEvent)
        {
            this.DispatchEvent(bEvent);
        }

        private void OnClickItemRect(BubbleEventBase bEvent)
        {
            this.DispatchEvent(bEvent);
        }

        /// <summary>
        /// When the event carries only the card and the tab is HANDBOOKTAB, it appends the int 2
        /// and the shared buffer, so the receiver gets card, 2 and list; in every case the event is
        /// then re-dispatched.
        /// </summary>
        private void OnRecivedEvent(BubbleEventBase bEvent)
        {
            UIEvent env = bEvent as UIEvent;
            if (env.data != null && env.data.GetCount() == 1 && TabState == TabType.HANDBOOKTAB)
            {
                env.data.AddInt(2);
                env.data.AddObject(_mHandBookGeneralList);
            }

            this.DispatchEvent(bEvent);
        }

        /// <summary>
        /// Stops the panel's service and then destroys it.
        /// </summary>
        private void OnClickBtnCloseHandler()
        {
            API.UIService.Stop<HeroDropCardsPanelService>();
            API.UIService.Destroy<HeroDropCardsPanelService>();
        }

    }
}
