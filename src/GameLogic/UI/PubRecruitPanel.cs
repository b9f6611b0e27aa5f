/*
 * Drives the tavern screen. It reads the pool and favour records, builds one CardRecruitInfo per
 * live hero, and hands them to a horizontal recycling scroll of PubCardCell. Clicks never act
 * directly: cells bubble to the panel, which re-dispatches them as UIEvents for its owner, and the
 * owner calls the public handlers back. Every callback ends by rebuilding the pool with the source
 * remembered in mCardSource, the one piece of state kept between refreshes.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The tavern: the heroes in the pool ("PubRecruitRec", with each hero's favour from
    /// "PubFavorRec") and the player's copper and silver. Tapping a hero opens the interaction
    /// (CLICK_HEROBG with its CardRecruitInfo), its info button the hero card (OPEN_HEROCARDINFO
    /// with a General); the refresh button asks the server to refresh the pool (OPEN_PUBINTERACT
    /// with the refresh request), the preview button lists the cards of the pool's source's
    /// card pack (OPEN_DROPCARDSLIST), and a hero won is shown on the card panel (CLICK_HEROGETCARD).
    /// </summary>
    public class PubRecruitPanel : IPanel
    {
        private Button mCloseBtn;
        private Button mRefreshBtn;
        private Button mPreviewBtn;
        private Button mShopBtn;
        private CText mCopper;
        private CText mSilver;
        private LoopHorizontalScrollRect mCardScroll;

        /// <summary>
        /// Both records are created in OnStart and destroyed in OnDestroy; RefreshCardsPool queries
        /// them again on every rebuild.
        /// </summary>
        private PubRecuitRecord mCardRecord;
        private PubFavorRecord mFavorRecord;
        /// <summary>
        /// Starts as None and is overwritten only by a source other than None, so callbacks that
        /// pass it back keep the last real source.
        /// </summary>
        private PubRecruitPanelService.CARD_PACK_SOURCE mCardSource = PubRecruitPanelService.CARD_PACK_SOURCE.None;

        public PubRecruitPanel() : base("PubRecruitPanel", true)
        {
        }

        public override void OnStart()
        {
            mCloseBtn = GetChild<Button>("Frame/Close");
            mRefreshBtn = GetChild<Button>("UI/RefreshBtn");
            mPreviewBtn = GetChild<Button>("UI/PreviewBtn");
            mShopBtn = GetChild<Button>("UI/ShopBtn");
            mCopper = GetChild<CText>("UI/Copper/Value");
            mSilver = GetChild<CText>("UI/Silver/Value");
            mCardScroll = GetChild<LoopHorizontalScrollRect>("UI/CardScroll");
            AddClick(mCloseBtn, OnClickClose);
            AddClick(mRefreshBtn, OnClickRefresh);
            AddClick(mPreviewBtn, OnClickPreview);
            AddClick(mShopBtn, OnClickShop);
            if (mCardScroll != null)
            {
                mCardScroll.SetCellClass<PubCardCell>();
                mCardScroll.AddEventListener(PubCardCell.CLICK_CARD, OnClickCard);
                mCardScroll.AddEventListener(PubCardCell.CLICK_INFO, OnClickCardInfo);
            }
            // Created after the widgets. RefreshCardsPool returns early while mCardRecord is null,
            // so a refresh before OnStart draws nothing.
            mCardRecord = new PubRecuitRecord();
            mFavorRecord = new PubFavorRecord();
        }

        /// <summary>
        /// Null buttons are skipped, so a prefab missing one of these children only loses that one
        /// action.
        /// </summary>
        private static void AddClick(Button button, UnityEngine.Events.UnityAction action)
        {
            if (button != null)
            {
                button.onClick.AddListener(action);
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            // Redrawn on every show from the remembered source. A first show, before any source is
            // set, draws the pool and leaves mCardSource as None.
            RefreshCardsPool(mCardSource);
            // If the capital service is not running, the currency labels keep their previous text.
            if (API.DataService.StateRunning<CapitalService>())
            {
                CapitalService capital = API.DataService.Get<CapitalService>();
                SetText(mCopper, capital.Copprer.ToString());
                SetText(mSilver, capital.Silver.ToString());
            }
            // Raised last, after the pool and the currencies are filled.
            DispatchEvent(new UIEvent((int)UIEventID.AFTER_SHOW, null));
        }

        /// <summary>
        /// Rebuilds the pool from the records: every hero still in it, with its favour.
        /// </summary>
        public void RefreshCardsPool(PubRecruitPanelService.CARD_PACK_SOURCE source)
        {
            // Passing None means keeping the current source; OnTaskHandle, for example, passes
            // mCardSource back and nothing changes.
            if (source != PubRecruitPanelService.CARD_PACK_SOURCE.None)
            {
                mCardSource = source;
            }
            if (mCardRecord == null || mCardScroll == null)
            {
                return;
            }
            mCardRecord.QueryData();
            mFavorRecord.QueryData();
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            // A fresh list for each rebuild; its entries keep the order of the record's data.
            List<PubRecruitPanelService.CardRecruitInfo> cards = new List<PubRecruitPanelService.CardRecruitInfo>();
            // Cards marked CARD_STATUS_DELETE are skipped, so a cell's position can differ from
            // the card's nIndex, which is carried along unchanged.
            for (int i = 0; i < mCardRecord.Data.Count; i++)
            {
                PubRecuitCard card = mCardRecord.Data[i];
                if (card == null || card.cardStatus == PubRecruitPanelService.CARD_STATUS.CARD_STATUS_DELETE)
                {
                    continue;
                }
                PubRecruitPanelService.CardRecruitInfo info = new PubRecruitPanelService.CardRecruitInfo();
                info.nIndex = card.nIndex;
                // The hero and its favour are both looked up by strConfig. Without the hero
                // serializer, heroInfo stays null; the cell then shows no name and its info tap is
                // ignored.
                info.heroInfo = heroSerializer != null ? heroSerializer.GetHeroInfoByHeroId(card.strConfig) : null;
                info.favor = mFavorRecord.GetRecruitFavor(card.strConfig);
                info.strInterAct = card.strInterAct;
                cards.Add(info);
            }
            // Cells are cleared and then filled from a copy of the new list each time, so no
            // earlier CardRecruitInfo stays in view.
            mCardScroll.ClearCells();
            mCardScroll.SetObjectsToFill(new ArrayList(cards));
            mCardScroll.RefillCells();
        }

        public void SetCapital(CapitalData capitalData)
        {
            if (capitalData == null)
            {
                return;
            }
            // Only copper and silver updates change a label; other capital types are ignored.
            if (capitalData.CapitalType == CapitalType.CAPITAL_COPPRE)
            {
                SetText(mCopper, capitalData.CapitalValue.ToString());
            }
            else if (capitalData.CapitalType == CapitalType.CAPITAL_SILVER)
            {
                SetText(mSilver, capitalData.CapitalValue.ToString());
            }
        }

        /// <summary>
        /// A task was handed in: the favour gained (and cards won) show as a notice and the pool
        /// shows the new favour.
        /// </summary>
        public void OnTaskHandle(int favor, int reward)
        {
            if (favor > 0)
            {
                // A favour gain of 15 shows "+15", and zero or less shows nothing; the pool is
                // redrawn either way.
                API.CommonUI.ShowSystemText(API.StringHelper.StringBuilder("+", favor), SystemType.Text);
            }
            RefreshCardsPool(mCardSource);
        }

        /// <summary>
        /// An interaction ended: a hero won (newHeroId other than 0) is shown on the card panel, and
        /// the pool is drawn again.
        /// </summary>
        public void OnInterActResult(int newHeroId, int reward, int index)
        {
            if (newHeroId != 0)
            {
                HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
                // The lookup takes a string id, so hero 1001 is looked up as "1001". An unknown id
                // shows no card, but the pool is still redrawn.
                HeroInfo heroInfo = heroSerializer != null ? heroSerializer.GetHeroInfoByHeroId(newHeroId.ToString()) : null;
                if (heroInfo != null)
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    // The store holds the card source as an int first and the General second.
                    varStore.AddInt((int)HeroCardSouce.PubRecruit);
                    varStore.AddObject(new General(heroInfo, true, 1));
                    DispatchEvent(new UIEvent((int)UIEventID.CLICK_HEROGETCARD, varStore));
                }
            }
            RefreshCardsPool(mCardSource);
        }

        /// <summary>
        /// Favour changed or a gift arrived for a hero: the pool shows the new state.
        /// </summary>
        public void OnTipCallBack(VarStore args)
        {
            RefreshCardsPool(mCardSource);
        }

        private static void SetText(CText text, string value)
        {
            if (text != null)
            {
                text.text = value;
            }
        }

        private void OnClickCard(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null && evt.data.GetCount() > 0)
            {
                VarStore varStore = VarStore.CreateVarStore();
                // The cell's object is passed on exactly as it came, without any type check.
                varStore.AddObject(evt.data.GetObject(0));
                DispatchEvent(new UIEvent((int)UIEventID.CLICK_HEROBG, varStore));
            }
        }

        private void OnClickCardInfo(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            PubRecruitPanelService.CardRecruitInfo info = evt != null && evt.data != null && evt.data.GetCount() > 0
                ? evt.data.GetObject(0) as PubRecruitPanelService.CardRecruitInfo
                : null;
            // No card info opens for a hero the serializer could not resolve.
            if (info == null || info.heroInfo == null)
            {
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            // The card panel receives a new General built from the hero info, not the pool's
            // CardRecruitInfo.
            varStore.AddObject(new General(info.heroInfo, true, 1));
            DispatchEvent(new UIEvent((int)UIEventID.OPEN_HEROCARDINFO, varStore));
        }

        private void OnClickRefresh()
        {
            VarStore varStore = VarStore.CreateVarStore();
            // Refresh uses the OPEN_PUBINTERACT event, with the refresh sub-message id as its only
            // entry.
            varStore.AddInt((int)PubRecruitPanelService.C2S_SUB_MSG.C2S_SUB_MSG_REFRESH);
            DispatchEvent(new UIEvent((int)UIEventID.OPEN_PUBINTERACT, varStore));
        }

        /// <summary>
        /// The card pack of the pool's source ("pub_cardpack_refresh_rec"; a pool no refresh has
        /// named the source of is the newcomers') and its row of the pack table, as the drop list
        /// reads them.
        /// </summary>
        private void OnClickPreview()
        {
            PubCardPackRecord packs = new PubCardPackRecord();
            packs.QueryData();
            PubRecruitPanelService.CARD_PACK_SOURCE source = mCardSource == PubRecruitPanelService.CARD_PACK_SOURCE.None
                ? PubRecruitPanelService.CARD_PACK_SOURCE.CARD_PACK_NEW_HAND : mCardSource;
            ArrayList ofSource = packs.GetCardBySource((int)source);
            // Only the first pack of the source is previewed. If none is found, both store entries
            // are null and the event is still raised, so the drop list receives nulls.
            PubCardPack pack = ofSource.Count > 0 ? ofSource[0] as PubCardPack : null;
            PubCardPackConfSerializer conf = API.Serial.GetSerializer<PubCardPackConfSerializer>();
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(pack);
            varStore.AddObject(pack != null && conf != null ? conf.GetInfoByID(pack.nCardPackId) : null);
            DispatchEvent(new UIEvent((int)UIEventID.OPEN_DROPCARDSLIST, varStore));
        }

        private void OnClickShop()
        {
            // Shop and close carry no data; the owner decides what each one does.
            DispatchEvent(new UIEvent((int)UIEventID.OPEN_SHOP, null));
        }

        private void OnClickClose()
        {
            DispatchEvent(new UIEvent((int)UIEventID.CLOSE, null));
        }

        public override void OnDestroy()
        {
            if (mCardScroll != null)
            {
                // The scroll is cleared before its listeners are removed. Then the records are
                // destroyed and nulled, which also makes any later RefreshCardsPool return early.
                mCardScroll.ClearCells();
                mCardScroll.RemoveEventListener(PubCardCell.CLICK_CARD, OnClickCard);
                mCardScroll.RemoveEventListener(PubCardCell.CLICK_INFO, OnClickCardInfo);
                mCardScroll = null;
            }
            if (mCardRecord != null)
            {
                mCardRecord.Destory();
                mCardRecord = null;
            }
            if (mFavorRecord != null)
            {
                mFavorRecord.Destory();
                mFavorRecord = null;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// One hero of the tavern pool: its name and favour.
        /// </summary>
        public class PubCardCell : ScrollCellBase
        {
            /// <summary>
            /// Ids of the two bubbled events; the panel listens on exactly these values, so the two
            /// must stay distinct.
            /// </summary>
            public const int CLICK_CARD = 3001;
            public const int CLICK_INFO = 3002;

            private Button mBgBtn;
            private Button mInfoBtn;
            private CText mName;
            private CText mFavor;

            public override void Init()
            {
                mBgBtn = GetChild<Button>("Bg");
                mInfoBtn = GetChild<Button>("InfoBtn");
                mName = GetChild<CText>("Name");
                mFavor = GetChild<CText>("Favor");
                if (mBgBtn != null)
                {
                    mBgBtn.onClick.AddListener(OnClickBg);
                }
                if (mInfoBtn != null)
                {
                    mInfoBtn.onClick.AddListener(OnClickInfo);
                }
            }

            public override void SetData(object value)
            {
                base.SetData(value);
                PubRecruitPanelService.CardRecruitInfo info = value as PubRecruitPanelService.CardRecruitInfo;
                // Any other value leaves the cell's texts as they were.
                if (info == null)
                {
                    return;
                }
                if (mName != null)
                {
                    // The hero's Name is a text key resolved through GetNameString; the favour is
                    // shown as a plain number.
                    mName.text = info.heroInfo != null ? API.Text.GetNameString(info.heroInfo.Name) : string.Empty;
                }
                if (mFavor != null)
                {
                    mFavor.text = info.favor.ToString();
                }
            }

            private void Dispatch(int type)
            {
                // A cell with no data raises nothing, so a tap on an empty cell is dropped.
                object data = GetData();
                if (data == null)
                {
                    return;
                }
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(data);
                DispatchEvent(new BubbleEvent(type, varStore));
            }

            private void OnClickBg()
            {
                // Both buttons share Dispatch and differ only in the event id.
                Dispatch(CLICK_CARD);
            }

            private void OnClickInfo()
            {
                Dispatch(CLICK_INFO);
            }

            public override void Destroy()
            {
                if (mBgBtn != null)
                {
                    mBgBtn.onClick.RemoveListener(OnClickBg);
                }
                if (mInfoBtn != null)
                {
                    mInfoBtn.onClick.RemoveListener(OnClickInfo);
                }
                base.Destroy();
            }
        }
    }
}
