/*
 * Shows a reward summary from a FullRewardClass passed as the first object of the VarStore given
 * to OnShow. OnShow joins item rewards and granted generals into one list. It puts that list
 * either in a large hero-card list or in a compact item list, fills a separate experience list
 * when there is experience, sets the titles and replays the get effect. While the hero-card panel
 * service is running, a single reward closes this panel instead, and two or more close the
 * hero-card panel. OnStart must run first because it binds the three scroll lists to their cell
 * classes.
 */
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Data for one reward display. Items and generals fill the reward list, generalExpList fills
    /// the experience list, and the two strings are keys turned into title text.
    /// </summary>
    public class FullRewardClass
    {
        /// <summary>
        /// Must not be null, because OnShow calls Contains on it. A value containing "GiftBook"
        /// forces the compact item list.
        /// </summary>
        public string useItemId = string.Empty;
        public String strItemRewardContent;
        public String strGeneralExpContent;
        public List<PropItemCellClass2.ItemData> items;
        public List<General> generalList;
        public List<GeneralExp> generalExpList;
        /// <summary>
        /// One row of the experience list: the general, the experience gained, and the level before
        /// and after.
        /// </summary>
        public class GeneralExp
        {
            public GeneralExp(General gen,int addExp,int beforeLv,int curLv)
            {
                general = gen;
                this.AddExp = addExp;
                this.BeforeLevel = beforeLv;
                this.CurLevel = curLv;

            }
            public General general;
            public int AddExp { get; private set; }
            public int BeforeLevel { get; private set; }
            public int CurLevel { get; private set; }
        }
        /// <summary>
        /// The experience and general lists are optional and may stay null; OnShow treats null and
        /// empty lists alike.
        /// </summary>
        public FullRewardClass(List<PropItemCellClass2.ItemData> itemList, List<GeneralExp> genExpList = null ,List<General> generals = null)
        {
            items = itemList;
            generalExpList = genExpList;
            generalList = generals;
        }
    }

    public class FullRewardPanel : IPanel
    {
        public enum ShowType
        {
            StringNum,
            General
        }
        private CButton mBtnSure;
        private CButton mMask;
        private CText mRewardTxt;
        private CRawImage mBg;

        private LoopScrollRect mBigItemScroll;
        private LoopVerticalScrollRect mRewardItemSroll;
        private LoopVerticalScrollRect mGeneralExpScroll;

        private CText mBigMultiRewardTitleTxt;
        private CText mSmallMultiRewardTitleTxt;
        private CText mMultiExpTitleTxt;
        private CRawImage mBgCimage;

        /// <summary>
        /// Effect replayed on each show. OnStart hides it, and OnShow resets and enables it.
        /// </summary>
        private EffectWatcher mGetEffectWatcher;
        public FullRewardPanel() : base("FullRewardPanel", true)
        {
        }


        public override void OnStart()
        {
            mBtnSure = GetChild<CButton>("BtnSure");
            if (mBtnSure != null)
            {
                // The confirm button and the mask share this handler, so a tap on either one sends
                // the close request.
                mBtnSure.onClick.AddListener(OnCloseHandler);
            }
            mMask = GetChild<CButton>("Mask");
            if (mMask != null)
            {
                mMask.onClick.AddListener(OnCloseHandler);
            }
            mGetEffectWatcher = GetChild<EffectWatcher>("GetHeroEffect");
            if (mGetEffectWatcher != null)
            {
                mGetEffectWatcher.gameObject.SetActive(false);
            }

            mRewardItemSroll = GetChild<LoopVerticalScrollRect>("RewardArea/ItemArea/RewardScroll");
            // Each scroll is bound to its cell class here. OnShow later fills the scrolls with
            // plain object lists, so this binding must happen before the first show.
            mRewardItemSroll.SetCellClass<PropItemCellClass2>();

            mGeneralExpScroll = GetChild<LoopVerticalScrollRect>("RewardArea/GeneralExpArea/GeneralScroll");
            mGeneralExpScroll.SetCellClass<HeroExpCellClass>();

            mBigItemScroll = GetChild<LoopVerticalScrollRect>("RewardArea/BigItemArea/RewardScroll");
            mBigItemScroll.SetCellClass<RewardBigItemCellClass>();

            mRewardTxt = GetChild<CText>("RewardArea/Content/Text");

            mSmallMultiRewardTitleTxt = GetChild<CText>("RewardArea/ItemArea/Title/Content");
            mMultiExpTitleTxt = GetChild<CText>("RewardArea/GeneralExpArea/Title/Content");
            mBigMultiRewardTitleTxt = GetChild<CText>("RewardArea/BigItemArea/Title/Content");
            mBg = GetChild<CRawImage>("imgBg");
            API.UITools.SetRawImage(mBg,ResourceDefine.BackgroundPath,"RewardBg");

            mBgCimage = GetChild<CRawImage>("CBgRawImage");
            // The extra backdrop is hidden while the new hero card info panel service is running.
            // Otherwise it is shown with the "SevenBg" image at 0.7 alpha.
            if (mBgCimage != null)
            {
                if (API.UIService.StateRunning<NewHeroCardInfoPanelSvr>())
                {
                    mBgCimage.gameObject.SetActive(false);
                }
                else
                {
                    mBgCimage.gameObject.SetActive(true);
                    API.UITools.SetRawImage(mBgCimage, ResourceDefine.BackgroundPath, "SevenBg");
                    mBgCimage.color = new Color(1f, 1f, 1f, 0.7f);
                }
            }
        }

        private void OnCloseHandler()
        {
            // Asks the owner to close the panel through the ClosePanel UI event instead of closing
            // it directly.
            this.DispatchEvent(new UIEvent((int)UIEvent.EventType.ClosePanel));
        }

        public override void OnShow(VarStore varStore = null)
        {
            // A null or empty VarStore skips all filling and only shows the panel with whatever it
            // held before.
            if (varStore != null && varStore.GetCount() > 0)
            {
                int idx = 0;
                FullRewardClass mRewardInfo = varStore.GetObject(idx++) as FullRewardClass;
                if (mRewardInfo != null)
                {
                    // Items come first and generals after, so a list shows item rewards ahead of
                    // granted generals.
                    ArrayList rewardItems = new ArrayList();

                    if (mRewardInfo.items != null && mRewardInfo.items.Count > 0)
                    {
                        rewardItems.AddRange(mRewardInfo.items);
                    }
                    if (mRewardInfo.generalList != null && mRewardInfo.generalList.Count > 0)
                    {
                        rewardItems.AddRange(mRewardInfo.generalList);
                    }
                    // With the hero-card panel running, a reward count of 0 or 1 closes this panel
                    // and returns without base.OnShow; for example, no items and one general gives
                    // a count of 1. With two or more rewards, the hero-card panel is closed and
                    // this panel shows the whole list.
                    if (API.UIService.StateRunning<GetHeroCradPanelService>())
                    {
                        if (rewardItems.Count <= 1)
                        {
                            API.UIService.Close<FullRewardPanelService>();
                            return;
                        }
                        else
                        {
                            API.UIService.Close<GetHeroCradPanelService>();
                        }
                    }
                    // With nothing to show, both reward areas are hidden; the experience area is
                    // still handled below.
                    if (rewardItems.Count < 1)
                    {
                        if (mRewardItemSroll != null)
                        {
                            mRewardItemSroll.transform.parent.gameObject.SetActive(false);
                        }
                        if (mBigItemScroll != null)
                        {
                            mBigItemScroll.transform.parent.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        // The large card list is used only when useItemId lacks "GiftBook" and
                        // there is no experience. For example, three items with two experience
                        // rows go to the compact list instead.
                        if (!mRewardInfo.useItemId.Contains("GiftBook") && (mRewardInfo.generalExpList == null|| mRewardInfo.generalExpList.Count<1))
                        {
                            if (mRewardItemSroll != null)
                            {
                                mRewardItemSroll.transform.parent.gameObject.SetActive(false);
                            }
                            if (mBigItemScroll != null)
                            {
                                mBigItemScroll.transform.parent.gameObject.SetActive(true);
                                // Clearing before filling keeps cells from a previous show out of
                                // the new list.
                                mBigItemScroll.ClearCells();
                                mBigItemScroll.SetObjectsToFill(rewardItems);
                                mBigItemScroll.RefreshCells();
                            }
                        }
                        else
                        {
                            if (mBigItemScroll != null)
                            {
                                mBigItemScroll.transform.parent.gameObject.SetActive(false);
                            }
                            mRewardItemSroll.transform.parent.gameObject.SetActive(true);
                            mRewardItemSroll.ClearCells();
                            mRewardItemSroll.SetObjectsToFill(rewardItems);
                            mRewardItemSroll.RefreshCells();
                        }
                    }
                    if (mGeneralExpScroll != null)
                    {
                        // The area is hidden without experience and shown when there is some.
                        if (mRewardInfo.generalExpList == null || mRewardInfo.generalExpList.Count<1)
                        {
                            mGeneralExpScroll.transform.parent.gameObject.SetActive(false);
                        }
                        else
                        {
                            mGeneralExpScroll.transform.parent.gameObject.SetActive(true);
                            mGeneralExpScroll.ClearCells();
                            // The experience rows are wrapped in an ArrayList, the same list type
                            // used to fill the other scrolls.
                            mGeneralExpScroll.SetObjectsToFill(new ArrayList(mRewardInfo.generalExpList));
                            mGeneralExpScroll.RefreshCells();
                        }
                    }
                }
                // Both item titles use strItemRewardContent, since at most one of the two item
                // areas is visible.
                if (mSmallMultiRewardTitleTxt != null && mRewardInfo != null)
                {
                    mSmallMultiRewardTitleTxt.text = API.Text.GetStringPlus(mRewardInfo.strItemRewardContent);
                }
                if (mBigMultiRewardTitleTxt != null && mRewardInfo != null)
                {
                    mBigMultiRewardTitleTxt.text = API.Text.GetStringPlus(mRewardInfo.strItemRewardContent);
                }
                if (mMultiExpTitleTxt != null && mRewardInfo != null)
                {
                    mMultiExpTitleTxt.text = API.Text.GetStringPlus(mRewardInfo.strGeneralExpContent);
                }
                
                // The effect is reset and then enabled on every show, so it starts again each time
                // the panel opens.
                if (mGetEffectWatcher != null)
                {
                    mGetEffectWatcher.ResetEffect();
                    mGetEffectWatcher.gameObject.SetActive(true);
                }
                
            }

            // The base receives no varStore here.
            base.OnShow();
        }


        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes the shared close handler from both buttons, then clears and unhooks each scroll.
        /// Nulling the references means no later call reaches them.
        /// </summary>
        public override void OnDestroy()
        {
            if(mMask!=null)
            {
                mMask.onClick.RemoveListener(OnCloseHandler);
                mMask = null;
            }
            if (mBtnSure != null)
            {
                mBtnSure.onClick.RemoveListener(OnCloseHandler);
                mBtnSure = null;
            }
            if (mRewardItemSroll != null)
            {
                mRewardItemSroll.ClearCells();
                mRewardItemSroll.RemoveEventListeners();
                mRewardItemSroll = null;
            }
            if (mBigItemScroll != null)
            {
                mBigItemScroll.ClearCells();
                mBigItemScroll.RemoveEventListeners();
                mBigItemScroll = null;
            }
            if (mGeneralExpScroll != null)
            {
                mGeneralExpScroll.ClearCells();
                mGeneralExpScroll.RemoveEventListeners();
                mGeneralExpScroll = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Large card cell that shows a General through a HeroItem, whether the row holds an item
        /// reward or a General.
        /// </summary>
        public class RewardBigItemCellClass : ScrollCellBase
        {
            /// <summary>
            /// Event id dispatched by OnClickItem together with the cell's General.
            /// </summary>
            public const int ON_CLICK_ITEM = 12345;
            private HeroItem mHeroItem;

            General mGen;

            public RewardBigItemCellClass()
            {
                
            }
            public override void Init()
            {
                // Reuses a HeroItem already on the cell or adds one, so SetData has a component to
                // fill.
                mHeroItem = GetComponent<HeroItem>();
                if (mHeroItem == null)
                {
                    mHeroItem = gameObject.AddComponent<HeroItem>();
                }
                if (mHeroItem != null)
                {
                    mHeroItem.Init(null);
                }
            }
            public override void Destroy()
            {
                if (mHeroItem != null)
                {
                    mHeroItem.Destroy();
                    mHeroItem = null;
                }
                base.Destroy();
            }
            public override void SetData(object value)
            {
                base.SetData(value);

                // If the general service is missing, the cell is left as it was and keeps any
                // earlier data.
                GeneralInfoService svr = API.DataService.Get<GeneralInfoService>();
                if (svr == null)
                {
                    return;
                }
                if (value is PropItemCellClass2.ItemData)
                {
                    var data = value as PropItemCellClass2.ItemData;
                    // Item rewards are looked up as general cards by item id, and the reward
                    // amount is written into the card's nAmount before display. If no card
                    // matches, mGen becomes null and the HeroItem keeps its previous content.
                    mGen = svr.GetCard(data.strItemId);
                    if (mGen != null)
                    {
                        mGen.nAmount = data.itemAmount;
                        mHeroItem.SetData(mGen);
                    }
                }
                else if(value is General)
                {
                    mGen = value as General;
                    mHeroItem.SetData(mGen);
                }
                
            }

            /// <summary>
            /// Sends the current General in a VarStore. mGen is null when the last item lookup
            /// found no card.
            /// </summary>
            public void OnClickItem()
            {

                VarStore vs = VarStore.CreateVarStore();
                vs.AddObject(mGen);

                UIEvent ue = new UIEvent(ON_CLICK_ITEM, vs);

                this.DispatchEvent(ue);
            }
        }
    }
}
