/*
 * Builds the tavern invite panel, where the player picks one high-color hero card with favor and
 * sends an invite request to the server. OnStart wires the buttons and both scroll lists, then
 * creates a PubFavorRecord and queries it. Each change to that record calls ShowHeroList, which
 * filters and sorts the favor entries into an owned list and a not-owned list. Clicking a cell in
 * either list sets the shared mChooseGen and clears the other list's selection. UpdateInviteBtn
 * then works out whether the invite button is enabled, what it costs and whether the cooldown
 * hides it; OnShow also calls it along with the currency display.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Helpers;
using Civilization.Core.Event;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Delegate;
using Civilization.Launch.Define;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.UI
{
    public class PubInviteHeroPanel : Core.Interface.IPanel
    {
        public const int MaxNoticeCnt = 5;
        private CText mCopperAmount;
        private CText mSilverAmount;
        private Button mbtnClose;
        private UnityEngine.UI.Extends.CButton mMask;
        private CRawImage mBg;
        private LoopScrollRect mNewHeroScroll;
        private LoopScrollRect mHasHeroScroll;
        private CRawImage mBgCimage;
        private EffectWatcher mGetEffectWatcher;
        private Button mBtnInvite;
        private CRawImage mInviteUpdateCard;
        private CText mInviteUpdateCardTxt;
        private CText mInviteCostTxt;
        private CText mCDTipTxt;
        private General mChooseGen;
        private PubFavorRecord mPubFavorRecord = null;
        public PubInviteHeroPanel() : base("PubInviteHeroPanel",true)
        {

        }

        /// <summary>
        /// Backing field for mGenInfoSvr; use the property so the service is fetched on first use.
        /// </summary>
        private GeneralInfoService _genInfoSvr;

        /// <summary>
        /// Looks up GeneralInfoService on first access and caches it; if the lookup returns null,
        /// the next access tries again.
        /// </summary>
        private GeneralInfoService mGenInfoSvr
        {
            get
            {
                if (_genInfoSvr == null)
                    _genInfoSvr = API.DataService.Get<GeneralInfoService>();

                return _genInfoSvr;
            }
        }

        /// <summary>
        /// Resolves child widgets by path and hooks handlers; all null checks let the panel run
        /// with parts of the prefab absent.
        /// </summary>
        public override void OnStart()
        {
            mCopperAmount = GetChild<CText>("Capital/Copper/Text");
            mSilverAmount = GetChild<CText>("Capital/Silver/Text");
            mbtnClose = GetChild<Button>("btnClose");
            if (mbtnClose != null)
                mbtnClose.onClick.AddListener(OnCloseHandler);

            mBtnInvite = GetChild<Button>("BtnInvite");
            if (mBtnInvite != null)
                mBtnInvite.onClick.AddListener(OnInviteHandler);

            mInviteUpdateCard = GetChild<CRawImage>("BtnInvite/UpdateCard");
            mInviteUpdateCardTxt = GetChild<CText>("BtnInvite/UpdateCard/Txt");
            mInviteCostTxt = GetChild<CText>("BtnInvite/Cost/Txt");
            // The button's card icon is always the WorldRefreshCard item icon; UpdateInviteBtn
            // decides whether it is visible.
            API.UITools.SetRawImage(mInviteUpdateCard, ResourceDefine.ItemIcon, "WorldRefreshCard", "default");
            mCDTipTxt = GetChild<CText>("CDTip");

            mMask = GetChild<UnityEngine.UI.Extends.CButton>("Mask");
            if (mMask != null)
            {
                mMask.onClick.AddListener(OnCloseHandler);
            }

            // The get-hero effect starts hidden and is only switched on by OnShow when it receives
            // a non-empty VarStore.
            mGetEffectWatcher = GetChild<EffectWatcher>("GetHeroEffect");
            if (mGetEffectWatcher != null)
            {
                mGetEffectWatcher.gameObject.SetActive(false);
            }

            mNewHeroScroll = GetChild<LoopHorizontalScrollRect>("RewardArea/NewHero/Scroll");
            if (mNewHeroScroll != null)
            {
                mNewHeroScroll.SetCellClass<HeroCell>();
                // Both lists use HeroCell and listen for the same HeroCell.OnClickHeroCell event
                // id, but each routes to its own handler so selection can be kept exclusive.
                mNewHeroScroll.AddEventListener(HeroCell.OnClickHeroCell, OnClickNewHeroCellHandler);
            }

            mHasHeroScroll = GetChild<LoopHorizontalScrollRect>("RewardArea/HasHero/Scroll");
            if (mHasHeroScroll != null)
            {
                mHasHeroScroll.SetCellClass<HeroCell>();
                mHasHeroScroll.AddEventListener(HeroCell.OnClickHeroCell, OnClickHasHeroCellHandler);
            }

            mBg = GetChild<CRawImage>("Bg");
            if (mBg != null)
            {
                // InnerCityStyle 0 picks one background texture; any other value picks the other.
                if (API.Role.InnerCityStyle == 0)
                {
                    API.UITools.SetRawImage(mBg, ResourceDefine.CDialoguePanel_Model_Path, "Luo_lvguan", "default");
                }
                else
                {
                    API.UITools.SetRawImage(mBg, ResourceDefine.CDialoguePanel_Model_Path, "Han_lvguan", "default");
                }
            }

            mBgCimage = GetChild<CRawImage>("CBgRawImage");
            if (mBgCimage != null)
            {
                // The dimmed full-screen backdrop is skipped while NewHeroCardInfoPanelSvr is
                // already running, so two overlays do not stack; otherwise it is shown at 70%
                // opacity.
                if (API.UIService.StateRunning<NewHeroCardInfoPanelSvr>())
                {
                    mBgCimage.gameObject.SetActive(false);
                }
                else
                {
                    mBgCimage.gameObject.SetActive(true);
                    API.UITools.SetRawImage(mBgCimage, ResourceDefine.BackgroundPath, "SevenBg", "default");
                    mBgCimage.color = new Color(1, 1, 1, 0.7f);
                }
            }

            // The record callback is registered before QueryData so that the first data arrival
            // already triggers ShowHeroList; the lists are filled only through this callback.
            mPubFavorRecord = new PubFavorRecord();
            mPubFavorRecord.RegistCallback(OnFavorRecordChangeHandler);
            mPubFavorRecord.QueryData();
        }

        void OnCloseHandler()
        {
            // Closing is requested by dispatching a UI close event rather than hiding the panel
            // directly.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Does nothing until a hero cell has been clicked; otherwise it packs the value 6 and the
        /// chosen hero's strID and sends them.
        /// </summary>
        void OnInviteHandler()
        {
            if (mChooseGen == null)
                return;
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(6);
            varStore.AddString(mChooseGen.strID);
            OnSureRecuit(varStore);
        }

        /// <summary>
        /// Sends the pub custom message and closes the panel right away, without waiting for a
        /// server reply.
        /// </summary>
        private void OnSureRecuit(VarStore varStore)
        {
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PUB, varStore);
            OnCloseHandler();
        }


        /// <summary>
        /// Any non-empty VarStore restarts and shows the get-hero effect; its contents are not
        /// read. The button and currency are refreshed on every show, while the hero lists are
        /// refreshed only by the favor record callback.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            if (varStore != null && varStore.GetCount() > 0)
            {
                if (mGetEffectWatcher != null)
                {
                    mGetEffectWatcher.ResetEffect();
                    mGetEffectWatcher.gameObject.SetActive(true);
                }
            }
            UpdateInviteBtn();
            InitCapital();
            base.OnShow(null);
        }

        /// <summary>
        /// Ignores the change details and rebuilds both lists from the whole record.
        /// </summary>
        void OnFavorRecordChangeHandler(RecordMode mode, Record<CardFavor> record, CardFavor item, int row)
        {
            ShowHeroList();
        }

        /// <summary>
        /// Copper goes through the currency formatter, while silver is shown as a plain integer.
        /// </summary>
        private void InitCapital()
        {
            if (API.DataService.StateRunning<CapitalService>())
            {
                CapitalService capServer = API.DataService.Get<CapitalService>();
                if (capServer != null)
                {
                    mCopperAmount.text = API.Tools.CurrencyToString(capServer.Copprer);
                    mSilverAmount.text = capServer.Silver.ToString();
                }
            }
        }

        /// <summary>
        /// Refreshes the invite button from refresh-card count, silver, current selection and the
        /// special recruit cooldown; it returns early without changes if any service or widget is
        /// missing.
        /// </summary>
        private void UpdateInviteBtn()
        {
            MaterialInfoService mSvr = API.DataService.Get<MaterialInfoService>();
            CapitalService capServer = API.DataService.Get<CapitalService>();
            if (capServer == null || mBtnInvite == null || mSvr == null || mInviteCostTxt == null || mInviteUpdateCard == null || mInviteUpdateCardTxt == null)
                return;
            // With at least one WorldRefreshCard the card icon and "1/N" count are shown and the
            // silver cost is hidden; with none, the cost is shown instead.
            var refreshCardCount = mSvr.GetMaterialCardCount("WorldRefreshCard");
            mInviteCostTxt.transform.parent.gameObject.SetActive(refreshCardCount <= 0);
            mInviteUpdateCard.gameObject.SetActive(refreshCardCount > 0);
            mInviteUpdateCardTxt.text = API.StringHelper.StringBuilder("1/", refreshCardCount);
            // The 200 silver cost text turns red when silver is below 200 and green otherwise.
            if (capServer.Silver < 200)
                mInviteCostTxt.text = API.Text.GetUIString("StaticsFontColorRed2", "200");
            else
                mInviteCostTxt.text = API.Text.GetUIString("StaticsFontColorGreen", "200");
            // A refresh card removes the silver requirement: the button only needs a selected
            // hero. Without cards it also needs at least 200 silver, e.g. 150 silver leaves it
            // disabled even with a selection.
            if (refreshCardCount > 0)
            {
                mBtnInvite.interactable = mChooseGen != null;
            }
            else
            {
                mBtnInvite.interactable = mChooseGen != null && capServer.Silver >= 200;
            }
            // The cooldown is 15 days written in seconds (1,296,000). Example: last special
            // recruit 10 days ago gives durationTime 864,000 and cd 432,000, so the button is
            // hidden and the tip shows the 5 days left. A negative duration, i.e. a last-recruit
            // time after server time, also shows the button.
            long durationTime = API.GameTime.GetServerTimestamp - API.Role.LastSpecialRecruitTime;
            long specialRecuritCD = 15 * 24 * 3600;
            long cd = specialRecuritCD - durationTime;
            if ((durationTime < 0 || durationTime > specialRecuritCD))
            {
                mBtnInvite.gameObject.SetActive(true);
                if (mCDTipTxt != null)
                {
                    mCDTipTxt.gameObject.SetActive(false);
                }

            }
            else
            {
                mBtnInvite.gameObject.SetActive(false);
                if (mCDTipTxt != null)
                {
                    mCDTipTxt.gameObject.SetActive(true);
                    mCDTipTxt.text = API.Text.GetUIString("StaticsFontColorRed2", API.Text.GetUIString("UIRedeployCD", API.UITools.GetTimeContent2(cd)));
                }
            }
        }

        /// <summary>
        /// Rebuilds both lists from the favor record; it needs the record, the general service and
        /// both scroll rects, or it does nothing.
        /// </summary>
        public void ShowHeroList()
        {
            if (mPubFavorRecord == null)
                return;
            GeneralInfoService genInfoSvr = mGenInfoSvr;
            if (genInfoSvr == null || mHasHeroScroll == null || mNewHeroScroll == null)
                return;

            List<CardFavor> data = mPubFavorRecord.Data;
            List<CardFavor> newHeroList = new List<CardFavor>();
            List<CardFavor> hasHeroList = new List<CardFavor>();
            General hero = null;
            CardFavor cardFavor = null;
            // An entry is kept only if it has positive favor, its card exists, is a HeroCard of
            // color 5 or more, its evolved form is not owned, and it still has upgrade room left.
            for (int i = 0; i < data.Count; ++i)
            {
                if (data[i] == null)
                    continue;
                cardFavor = data[i];
                if (cardFavor.nFavor <= 0)
                    continue;
                hero = genInfoSvr.GetCard(cardFavor.strConfig);
                // Ownership is checked against the player's generals by the same config id, which
                // decides which of the two lists the entry joins.
                var have = genInfoSvr.GetGeneralByID(cardFavor.strConfig) != null;

                if (hero == null || hero.nCardType != HeroManager.Card_Type.HeroCard || hero.nColor < 5)
                    continue;
                // If the hero has an evolution entry and the player already owns the evolved hero,
                // the base card is dropped.
                var heroEvoInfo = DSerMgr.Ins.GetEvoInfoByHeroID(cardFavor.strConfig);
                if (heroEvoInfo != null)
                {
                    var newHero = genInfoSvr.GetGeneralByID(heroEvoInfo.NewHeroID);
                    if (newHero != null)
                        continue;
                }

                // Remaining upgrade room is color minus the hero's up-and-stage count; e.g. color
                // 6 with a count of 6 gives 0 and is skipped, while a count of 4 gives 2 and is
                // kept.
                var cost = hero.nColor - HeroManager.Instance.GetHeroUpAndStageCount(hero.strID);
                if (cost <= 0)
                    continue;
                if (have)
                    hasHeroList.Add(cardFavor);
                else
                    newHeroList.Add(cardFavor);
            }
            hasHeroList.Sort(SortHeroColor);
            newHeroList.Sort(SortHeroColor);

            // An empty list hides its scroll; a non-empty one is cleared, refilled with a fresh
            // ArrayList copy, and re-centered.
            if (mHasHeroScroll != null)
            {
                if (hasHeroList.Count <= 0)
                {
                    mHasHeroScroll.gameObject.SetActive(false);
                }
                else
                {
                    mHasHeroScroll.gameObject.SetActive(true);
                    mHasHeroScroll.ClearCells();
                    mHasHeroScroll.SetObjectsToFill(new ArrayList(hasHeroList));
                    SetHeroContentWidth(mHasHeroScroll, hasHeroList.Count);
                }
            }

            if (mNewHeroScroll != null)
            {
                if (newHeroList.Count <= 0)
                {
                    mNewHeroScroll.gameObject.SetActive(false);
                }
                else
                {
                    mNewHeroScroll.gameObject.SetActive(true);
                    mNewHeroScroll.ClearCells();
                    mNewHeroScroll.SetObjectsToFill(new ArrayList(newHeroList));
                    SetHeroContentWidth(mNewHeroScroll, newHeroList.Count);
                }
            }
        }


        /// <summary>
        /// Orders by HeroManager's color comparison, then by higher favor first on ties (general2
        /// compared to general1). Null entries or missing cards compare as equal, and null entries
        /// also log an error.
        /// </summary>
        public int SortHeroColor(CardFavor general1, CardFavor general2)
        {
            if (general1 == null || general2 == null)
            {
                LogHelper.LogError("list has null data !!!");
                return 0;
            }
            General cardData1 = mGenInfoSvr.GetCard(general1.strConfig);
            General cardData2 = mGenInfoSvr.GetCard(general2.strConfig);
            if (cardData1 == null || cardData2 == null)
                return 0;
            int result = HeroManager.Instance.SortHeroColor(cardData1, cardData2);
            if (result == 0)
                result = general2.nFavor.CompareTo(general1.nFavor);
            return result;
        }
        /// <summary>
        /// Centers the visible cells by setting the layout's left padding from the view width, the
        /// cell prefab width and the horizontal spacing.
        /// </summary>
        private void SetHeroContentWidth(LoopScrollRect loopHorizontal, int dataCount)
        {
            if (loopHorizontal == null) return;

            float itemWidth = 0;
            float spaceWidth = 0;
            LayoutGroup layout = null;
            if (loopHorizontal.content != null)
            {
                layout = loopHorizontal.content.GetComponent<LayoutGroup>();
            }

            HorizontalLayoutGroup horizontalLayout = null;
            if (loopHorizontal.content != null)
            {
                horizontalLayout = loopHorizontal.content.GetComponent<HorizontalLayoutGroup>();
                if (horizontalLayout != null)
                    spaceWidth = horizontalLayout.spacing;
            }

            if (loopHorizontal.PrefabPool != null && loopHorizontal.PrefabPool.poolObjectPrefab != null)
            {
                RectTransform cellTF = loopHorizontal.PrefabPool.poolObjectPrefab.GetComponent<RectTransform>();
                if (cellTF != null)
                    itemWidth = cellTF.rect.width;
            }

            RectTransform rt = loopHorizontal.GetComponent<RectTransform>();
            if (rt == null) return;
            float viewWidth = rt.rect.width;
            // Number of whole cells that fit in the view. Example: view 600, cell 100, spacing 20
            // gives 5.
            int showItemCount = (int)(viewWidth / (itemWidth + spaceWidth));
            loopHorizontal.RefillCells();
            float paddingLeft = 0;
            // With fewer items than fit, the padding centers just those items: 3 items gives 300 -
            // 3*120/2 = 120. With 5 or more, it centers a full view's worth, 300 - 5*120/2 = 0.
            // Negative results are clamped to 0.
            if (dataCount < showItemCount)
            {
                paddingLeft = viewWidth / 2 - dataCount * (itemWidth + spaceWidth) / 2;
            }
            else
            {
                paddingLeft = viewWidth / 2 - showItemCount * (itemWidth + spaceWidth) / 2;
            }
            paddingLeft = paddingLeft < 0 ? 0 : paddingLeft;
            if (layout != null)
            {
                layout.padding.left = (int)paddingLeft;
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Detaches every listener added in OnStart and releases the favor record, unregistering
        /// the callback before destroying it so no update reaches a torn-down panel.
        /// </summary>
        public override void OnDestroy()
        {
            if (mMask != null)
            {
                mMask.onClick.RemoveListener(OnCloseHandler);
                mMask = null;
            }
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnCloseHandler);
                mbtnClose = null;
            }
            if (mBtnInvite != null)
            {
                mBtnInvite.onClick.RemoveListener(OnInviteHandler);
                mBtnInvite = null;
            }
            if (mNewHeroScroll != null)
            {
                mNewHeroScroll.ClearCells();
                mNewHeroScroll.RemoveEventListeners();
                mNewHeroScroll = null;
            }
            if (mHasHeroScroll != null)
            {
                mHasHeroScroll.ClearCells();
                mHasHeroScroll.RemoveEventListeners();
                mHasHeroScroll = null;
            }
            if (mPubFavorRecord != null)
            {
                mPubFavorRecord.UnRegistCallback(OnFavorRecordChangeHandler);
                mPubFavorRecord.Destory();
                mPubFavorRecord = null;
            }
            mChooseGen = null;
            base.OnDestroy();
        }

        /// <summary>
        /// A click on the cell that is already selected in the new-hero list opens the hero card
        /// info panel for it, passing the General and the value 2. Any click then selects that
        /// cell, clears the owned list's selection so at most one hero is selected across both
        /// lists, stores the hero as the invite target and refreshes the button.
        /// </summary>
        void OnClickNewHeroCellHandler(BubbleEventBase bEvent)
        {
            UIEvent eventItem = bEvent as UIEvent;
            if (eventItem != null && eventItem.data != null)
            {
                General general = eventItem.data.GetObject(0) as General;
                int index = eventItem.data.GetInt(1);
                if (mNewHeroScroll != null)
                {
                    if (index == mNewHeroScroll.SelectedIndex)
                    {
                        VarStore heroCardPanelVar = VarStore.CreateVarStore();
                        heroCardPanelVar.AddObject(general);
                        heroCardPanelVar.AddInt(2);
                        API.UIService.Open<NewHeroCardInfoPanelSvr>(heroCardPanelVar);
                    }
                    mNewHeroScroll.SelectedIndex = index;
                    mNewHeroScroll.RefreshCells();
                }
                if (mHasHeroScroll != null)
                {
                    mHasHeroScroll.SelectedIndex = -1;
                    mHasHeroScroll.RefreshCells();
                }
                mChooseGen = general;
                UpdateInviteBtn();
            }
        }

        /// <summary>
        /// Mirror of the new-hero handler: clears the new-hero list's selection, opens the info
        /// panel on a repeated click in the owned list, then selects the cell and makes it the
        /// invite target.
        /// </summary>
        void OnClickHasHeroCellHandler(BubbleEventBase bEvent)
        {
            UIEvent eventItem = bEvent as UIEvent;
            if (eventItem != null && eventItem.data != null)
            {
                General general = eventItem.data.GetObject(0) as General;
                int index = eventItem.data.GetInt(1);
                if (mNewHeroScroll != null)
                {
                    mNewHeroScroll.SelectedIndex = -1;
                    mNewHeroScroll.RefreshCells();
                }
                if (mHasHeroScroll != null)
                {
                    if (index == mHasHeroScroll.SelectedIndex)
                    {
                        VarStore heroCardPanelVar = VarStore.CreateVarStore();
                        heroCardPanelVar.AddObject(general);
                        heroCardPanelVar.AddInt(2);
                        API.UIService.Open<NewHeroCardInfoPanelSvr>(heroCardPanelVar);
                    }
                    mHasHeroScroll.SelectedIndex = index;
                    mHasHeroScroll.RefreshCells();
                }
                mChooseGen = general;
                UpdateInviteBtn();
            }
        }

        /// <summary>
        /// Scroll cell that shows one favor entry as a hero card: portrait, name, color effect and
        /// a favor bar out of 100.
        /// </summary>
        public class HeroCell : ScrollCellBase
        {
            /// <summary>
            /// Event id dispatched by the cell and listened for by both scroll rects in the panel;
            /// the two uses must stay equal.
            /// </summary>
            public const int OnClickHeroCell = 12323;
            private CPhotoImage mPhoto;
            private CText mSuitName;
            private GameObject mEffect;

            private GameObject mEffectFour;
            private GameObject mEffectFive;
            private GameObject mEffectSix;
            private Button mButton;
            private GameObject mUnSelected;
            private Slider mFavorSlider;
            private CText mFavorSliderTxt;
            CardFavor mCardFavor;
            public override void Init()
            {
                mFavorSlider = API.UITools.GetChild<Slider>("Favor/FavorSlider", gameObject);
                mFavorSliderTxt = API.UITools.GetChild<CText>("Favor/FavorSlider/FavorNum", gameObject);

                mSuitName = API.UITools.GetChild<CText>("namesuitbg/name", gameObject);
                mPhoto = API.UITools.GetChild<CPhotoImage>("Photo", gameObject);
                mEffect = API.UITools.GetChild("Effect", gameObject);
                mEffectFour = API.UITools.GetChild("Effect/4", gameObject);
                mEffectFive = API.UITools.GetChild("Effect/5", gameObject);
                mEffectSix = API.UITools.GetChild("Effect/6", gameObject);
                mButton = API.UITools.GetChild<Button>("Photo", gameObject);
                if (mButton != null)
                {
                    mButton.onClick.AddListener(OnClick);
                }
                mUnSelected =  API.UITools.GetChild("imgUnSelected", gameObject);
            }

            /// <summary>
            /// Sends the cell's General and its index up as the click event; both handlers read
            /// them back as object slot 0 and int slot 1.
            /// </summary>
            void OnClick()
            {
                // m_data only holds a General after SetData found the card; if it did not, the
                // click logs an error and sends nothing.
                General general = m_data as General;
                if (general == null)
                {
                    LogHelper.LogError("OnClick() frame data is null!!!!");
                    return;
                }
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(general);
                varStore.AddInt(index);
                DispatchEvent(new UIEvent(OnClickHeroCell, varStore));
                API.Sound.PlayUIAudio("ButtonClick");
            }

            public override void Destroy()
            {
                base.Destroy();
            }

            /// <summary>
            /// Receives a CardFavor from the scroll's fill list, resolves its General card and
            /// stores that in m_data, which OnClick depends on. If the favor or card is missing it
            /// returns before any widget is updated.
            /// </summary>
            public override void SetData(object value)
            {
                base.SetData(value);
                mCardFavor = value as CardFavor;
                GeneralInfoService genInfoSvr = API.DataService.Get<GeneralInfoService>();
                
                if (mCardFavor == null || genInfoSvr == null)
                    return;
                General cardData = genInfoSvr.GetCard(mCardFavor.strConfig);
                if (cardData == null)
                    return;
                m_data = cardData;
                if (mUnSelected != null)
                {
                    // The unselected overlay follows the cell's Selected state, which the scroll
                    // updates through SelectedIndex and RefreshCells.
                    mUnSelected.SetActive(!Selected);
                }

                name = cardData.strID;
                string heroName = string.Empty;
                string info = HeroManager.Instance.GetEvoCardName(cardData.strID, ref heroName);
                // Evolve cards show the full evo name returned by GetEvoCardName; soldier-up cards
                // append a localized soldier-type label to the hero name; all others show just the
                // hero name.
                switch (cardData.nCardType)
                {
                    case HeroManager.Card_Type.EvolveCard: mSuitName.text = info; break;
                    case HeroManager.Card_Type.HeroCard: mSuitName.text = heroName; break;
                    case HeroManager.Card_Type.SoldierUp: mSuitName.text = API.StringHelper.StringBuilder(heroName, "(", API.Text.GetUIString("HeroCardInfoPanel_SoilderType"), ")"); break;
                    default: mSuitName.text = heroName; break;
                }
                if (mPhoto != null)
                {
                    mPhoto.SetTexture(API.UITools.GetHeroPath(cardData.strID));
                }
                ShowHeroEffect(cardData);
                if (mFavorSlider != null)
                    mFavorSlider.value = mCardFavor.nFavor / 100.0f;
                if (mFavorSliderTxt != null)
                    mFavorSliderTxt.text = API.Text.GetUIString("UIFacility3", mCardFavor.nFavor.ToString(), "100");
            }

            /// <summary>
            /// Turns on the effect matching the card color, 4, 5 or 6, and turns the others off.
            /// Color 3 and non-hero card types turn all three off, and a color outside 3–6 leaves
            /// them as they were.
            /// </summary>
            protected void ShowHeroEffect(General general)
            {
                if (general == null || mEffectFour == null || mEffectFive == null || mEffectSix == null)
                    return;
                if (general.nCardType != HeroManager.Card_Type.HeroCard && general.nCardType != HeroManager.Card_Type.HeroUp)
                {
                    mEffectFour.SetActive(false);
                    mEffectFive.SetActive(false);
                    mEffectSix.SetActive(false);
                    return;
                }
                switch (general.nColor)
                {
                    case 3:
                        mEffectFour.SetActive(false);
                        mEffectFive.SetActive(false);
                        mEffectSix.SetActive(false);
                        break;
                    case 4:
                        mEffectFive.SetActive(false);
                        mEffectFour.SetActive(true);
                        mEffectSix.SetActive(false);
                        break;
                    case 5:
                        mEffectFour.SetActive(false);
                        mEffectFive.SetActive(true);
                        mEffectSix.SetActive(false);
                        break;
                    case 6:
                        mEffectFive.SetActive(false);
                        mEffectFour.SetActive(false);
                        mEffectSix.SetActive(true);
                        break;
                }
            }

        }
    }
}
