/*
 * Shows two investment card offers and their reward lists. Open reads the panel parameters and a
 * product id from the store, fills the reward scroll, and switches between the Before view with
 * the offers and the After view. OnSelectHandler, driven by the toggle group, swaps which card's
 * buy button, tip and preview list are visible. Buy clicks and reward clicks are not acted on
 * here; they are dispatched onward as bubble events. OnDestroy detaches the listeners and clears
 * both scrolls.
 */
using System;
using System.Collections;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using UnityEngine.UI;
using Civilization.Launch.Event;
using UnityEngine.UI.Extends;
using UnityEngine;
using Civilization.Launch;

namespace Civilization.GameLogic.UI
{
    public class InvestSubPanel : ISubUI
    {
        /// <summary>
        /// Holds the parameters from the last Open. OnSelectHandler reads its preview lists, and it
        /// stays null until Open receives a WelfarePanelParams.
        /// </summary>
        private WelfarePanelParams temp;
        private GameObject mBefore;
        private GameObject mAfter;
        private CButton mInvestBtn1;
        private CText mInvestBtnText1;
        private CText mInvestTip1;
        private CButton mInvestBtn2;
        private CText mInvestBtnText2;
        private CText mInvestTip2;

        private LoopVerticalScrollRect mScroll;
        private CRawImage mBg;
        private CRawImage mSuitNameTxt;
        private CustomToggleGroup mCustomToggleGroup;

        /// <summary>
        /// Preview list in the Before view, refilled for each toggle; mScroll is the After view's
        /// list.
        /// </summary>
        LoopVerticalScrollRect mBeforeScroll;

        private CText m68GroupTitle;
        private CText m168GroupTitle;

        public InvestSubPanel(GameObject go) : base(go)
        {

        }

        public override void OnStart()
        {
            base.OnStart();
            // Child paths are relative to this panel's root object. A missing child leaves its
            // field null, and the null checks below then skip it.
            m68GroupTitle = GetChild<CText>("Before/ToggleGroup/68/Text");
            m168GroupTitle = GetChild<CText>("Before/ToggleGroup/168/Text");
            mBefore = GetChild("Before");
            mInvestTip1 = GetChild<CText>("Before/SpecialTips68");
            mInvestBtn1 = GetChild<CButton>("Before/Btn_68");
            if (mInvestBtn1 != null)
            {
                mInvestBtn1.onClick.AddListener(mInvestBtnOnClick1);
            }
            mInvestBtnText1 = GetChild<CText>("Before/Btn_68/Text");
            if (mInvestBtnText1 != null)
            {

                // Steam builds show the Steam price as it is, while others wrap ShowPrice in the
                // UI_Shop_02 text. Without a config entry the label keeps the text it had.
                PaymentConfigData cfg = Helper.shopHelper.GetPaymentConfigData("Invest68Card");
                if (cfg != null)
                {
                    if (LaunchInfo.bSteam)
                    {
                        mInvestBtnText1.text = cfg.GetSteamShowPrice();
                    }
                    else {
                        mInvestBtnText1.text = API.Text.GetUIString("UI_Shop_02", cfg.ShowPrice);
                    }
                }
            }

            mInvestTip2 = GetChild<CText>("Before/SpecialTips168");
            mInvestBtn2 = GetChild<CButton>("Before/Btn_168");
            if (mInvestBtn2 != null)
            {
                mInvestBtn2.onClick.AddListener(mInvestBtnOnClick2);
            }
            mInvestBtnText2 = GetChild<CText>("Before/Btn_168/Text");
            if (mInvestBtnText2 != null)
            {
                // The second button reads its price from the Invest158Card entry, under the same
                // Steam rule as the first.
                PaymentConfigData cfg2 = Helper.shopHelper.GetPaymentConfigData("Invest158Card");
                if (cfg2 != null)
                {
                    if (LaunchInfo.bSteam)
                    {
                        mInvestBtnText2.text = cfg2.GetSteamShowPrice();
                    }
                    else {
                        mInvestBtnText2.text = API.Text.GetUIString("UI_Shop_02", cfg2.ShowPrice);
                    }
                }
            }

            mAfter = GetChild("After");
            mScroll = GetChild<LoopVerticalScrollRect>("After/Scroll");
            if (mScroll != null)
            {
                // Both scrolls use WelfareScrollItem cells, but only this one forwards reward
                // clicks, through GetRewardBtnClick.
                mScroll.SetCellClass<WelfareScrollItem>();
                mScroll.AddEventListener(WelfareScrollItem.GetRewardBtnClickEvent, GetRewardBtnClick);
            }
            mBg = GetChild<CRawImage>("TitleBg");
            if (mBg != null)
            {
               API.UITools.SetRawImage(mBg, ResourceDefine.ChinaActivityTexPath,"WelfareTitle");
            }
            mSuitNameTxt = GetChild<CRawImage>("imgDesc");

            mCustomToggleGroup = GetChild<CustomToggleGroup>("Before/ToggleGroup");
            if(mCustomToggleGroup!=null)
            {
                // OnSelectHandler receives the index of the chosen toggle.
                mCustomToggleGroup.Register(OnSelectHandler);
            }
            mBeforeScroll = GetChild<LoopVerticalScrollRect>("Before/Scroll");
            if (mBeforeScroll != null)
            {
                mBeforeScroll.SetCellClass<WelfareScrollItem>();
            }
            
        }

        public override void Open(VarStore store)
        {
            base.Open(store);
            if(store != null)
            {
                // Expected layout: position 0 holds the WelfarePanelParams and position 1 holds a
                // product id string, used only to choose the starting toggle. A null store or a
                // failed cast skips all the setup below.
                temp = store.GetObject(0) as WelfarePanelParams;
                string skuID = store.GetString(1);
                if(temp!=null)
                {
                    if (mScroll != null)
                    {
                        // Sorts the shared list in place, then copies it into the ArrayList the
                        // scroll fills from.
                        temp.InvestData.Sort(WelfarePanel.SortWelfareActivityd);
                        mScroll.SetObjectsToFill(new ArrayList(temp.InvestData));
                        mScroll.RefreshCells();
                    }
                    if(mBefore!=null && mAfter!=null)
                    {
                        // If either investment has been bought, the After view is shown; with
                        // neither, the Before view with the offers stays visible.
                        bool b = temp.Invest1 || temp.Invest2;
                        mBefore.gameObject.SetActive(!b);
                        mAfter.gameObject.SetActive(b);
                    }
                    if(mCustomToggleGroup!=null)
                    {
                        // Only the Invest68Card id ends on toggle 0, and any other id, including
                        // an empty one, ends on toggle 1. For the 68 card, toggle 1 is set first
                        // and then toggle 0.
                        if (!String.IsNullOrEmpty(skuID))
                        {
                            if (skuID.Equals("Invest68Card"))
                            {
                                mCustomToggleGroup.SetIndex(1);
                                mCustomToggleGroup.SetIndex(0);
                            }
                            else {
                                mCustomToggleGroup.SetIndex(1);
                            }
                        }
                        else {
                            mCustomToggleGroup.SetIndex(1);
                        }
                    }
                }
            }
        }

        public override void Close()
        {
            base.Close();
        }

        public override void OnDestroy()
        {
            // Each listener, registration and cell set added in OnStart is removed here, and the
            // references are then set to null.
            if (mInvestBtn1 != null)
            {
                mInvestBtn1.onClick.RemoveListener(mInvestBtnOnClick1);
                mInvestBtn1 = null;
            }

            if (mInvestBtn2 != null)
            {
                mInvestBtn2.onClick.RemoveListener(mInvestBtnOnClick2);
                mInvestBtn2 = null;
            }

            if (mScroll != null)
            {
                mScroll.ClearCells(false);
                mScroll.RemoveEventListener(WelfareScrollItem.GetRewardBtnClickEvent, GetRewardBtnClick);
                mScroll = null;
            }

            mBefore = null;
            mAfter = null;
            mBg = null;

            if(mCustomToggleGroup!=null)
            {
                mCustomToggleGroup.UnRegister();
                mCustomToggleGroup = null;
            }

            if (mBeforeScroll != null)
            {
                mBeforeScroll.ClearCells(false);
                mBeforeScroll = null;
            }

            mInvestBtnText1 = null;
            mInvestBtnText2 = null;

            base.OnDestroy();
        }

        void OnSelectHandler(int index)
        {
            // All four buy controls are hidden first. They come back only when the OpenPayPanel
            // config string is exactly "1"; with any other value the Before view shows the preview
            // list with no buy button.
            if (mInvestBtn1 != null)
            {
                mInvestBtn1.gameObject.SetActive(false);
            }
            if (mInvestTip1 != null)
            {
                mInvestTip1.gameObject.SetActive(false);
            }
            if (mInvestBtn2 != null)
            {
                mInvestBtn2.gameObject.SetActive(false);
            }
            if (mInvestTip2 != null)
            {
                mInvestTip2.gameObject.SetActive(false);
            }
            // Index 0 is the 68 card, and every other index, not only 1, takes the 168 branch.
            if (index == 0)
            {
                if (API.Text.GetGameConfigString("OpenPayPanel")=="1")
                {
                    if (mInvestBtn1 != null)
                    {
                        mInvestBtn1.gameObject.SetActive(true);
                    }
                    if (mInvestBtn2 != null)
                    {
                        mInvestBtn2.gameObject.SetActive(false);
                    }
                    if (mInvestTip1 != null)
                    {
                        mInvestTip1.gameObject.SetActive(true);
                    }
                    if (mInvestTip2 != null)
                    {
                        mInvestTip2.gameObject.SetActive(false);
                    }
                }
                // This step reads temp, so a selection made before Open has set it leaves the list
                // untouched.
                if (temp != null && mBeforeScroll != null)
                {
                    temp.ClientInvestData68.Sort(WelfarePanel.SortWelfareActivityd);
                    mBeforeScroll.SetObjectsToFill(new ArrayList(temp.ClientInvestData68));
                    mBeforeScroll.RefillCells();
                }
            }
            else
            {
                if (API.Text.GetGameConfigString("OpenPayPanel") == "1")
                {
                    if (mInvestBtn1 != null)
                    {
                        mInvestBtn1.gameObject.SetActive(false);
                    }
                    if (mInvestBtn2 != null)
                    {
                        mInvestBtn2.gameObject.SetActive(true);
                    }
                    if (mInvestTip1 != null)
                    {
                        mInvestTip1.gameObject.SetActive(false);
                    }
                    if (mInvestTip2 != null)
                    {
                        mInvestTip2.gameObject.SetActive(true);
                    }    
                }               
                if (temp != null && mBeforeScroll != null)
                {
                    temp.ClientInvestData168.Sort(WelfarePanel.SortWelfareActivityd);
                    mBeforeScroll.SetObjectsToFill(new ArrayList(temp.ClientInvestData168));
                    mBeforeScroll.RefillCells();
                }
            }
        }

        void GetRewardBtnClick(BubbleEventBase bEevent)
        {
            // Passes a reward click from a scroll cell on unchanged, dispatched from this panel.
            DispatchEvent(bEevent);
        }

        void mInvestBtnOnClick1()
        {
            // Dispatches OnInvestBuyEvent with the int 3 for the first card, while the second
            // button sends 4. The purchase itself is left to whatever handles that event.
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(3);
            BubbleEvent bEevent = new BubbleEvent(WelfarePanel.OnInvestBuyEvent, store);
            DispatchEvent(bEevent);
        }

        void mInvestBtnOnClick2()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(4);
            BubbleEvent bEevent = new BubbleEvent(WelfarePanel.OnInvestBuyEvent, store);
            DispatchEvent(bEevent);
        }

    }
}
