/*
 * Drives the foundation welfare sub-panel. OnStart wires the buy button and the vertical reward
 * list and shows the GrowingCard price on the button. Open fills the list from
 * WelfarePanelParams.FoundationData and decides whether the buy button or the tips text is
 * visible. Reward clicks and the buy click are not handled here but dispatched upward as bubble
 * events.
 */
using Civilization.Core.Var;
using System;
using System.Collections;
using UnityEngine.UI.Extends;
using Civilization.Core;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.Launch;
using Civilization.GameLogic.Define;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;

namespace Civilization.GameLogic.UI
{
    public class FoundationSubPanel : ISubUI
    {
        private CButton mBtnGoTo;

        private LoopVerticalScrollRect mScroll;
        private CText mBtnText;
        private CRawImage mBg;
        private CText mTips;
        private CRawImage mSuitNameTxt;
        public FoundationSubPanel(GameObject go) : base(go, 0)
        {
        }
        public override void OnStart()
        {
            base.OnStart();
            mBtnGoTo = GetChild <CButton>("BtnGoTo");
            if (mBtnGoTo != null)
            {
                mBtnGoTo.onClick.AddListener(OnFoundationBuy);
            }
            mScroll = GetChild<LoopVerticalScrollRect>("Scroll");
            if (mScroll != null)
            {
                mScroll.SetCellClass<WelfareScrollItem>();
                // Scroll item clicks come back through GetRewardBtnClick and go straight to the
                // parent.
                mScroll.AddEventListener((int)LoopScrollItemEventName.WelfareScrollItemClick, GetRewardBtnClick);
            }
            mBtnText = GetChild<CText>("BtnGoTo/Text");
            if (mBtnText != null)
            {
                // The price text comes from the GrowingCard payment config: Steam builds use its
                // Steam price, and others format ShowPrice into UI_Shop_02. With no config the
                // button text stays unchanged.
                var paymentConfigData =
                   Civilization.Core.Helpers.Helper.shopHelper.GetPaymentConfigData(
                         "GrowingCard");
                if (paymentConfigData != null)
                {
                    if (LaunchInfo.bSteam)
                    {
                        mBtnText.text = paymentConfigData.GetSteamShowPrice();
                    }
                    else
                    {
                        mBtnText.text = API.Text.GetUIString("UI_Shop_02", paymentConfigData.ShowPrice);
                    }
                }
            }
            mBg  = GetChild<CRawImage>("TitleBg");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg,ResourceDefine.ChinaActivityTexPath,"WelfareTitle");
            }
            mTips = GetChild<CText>("Tips");
            mSuitNameTxt = GetChild<CRawImage>("imgDesc1");

        }

        /// <summary>
        /// Expects a WelfarePanelParams as object 0 of the store; without it nothing on the panel
        /// changes.
        /// </summary>
        public override void Open(VarStore store)
        {
            base.Open(store);
            if (store != null)
            {
                WelfarePanelParams wStore = store.GetObject(0) as WelfarePanelParams;
                if (wStore != null)
                {
                    if (mScroll != null)
                    {
                        // Sorts FoundationData with WelfarePanel.SortWelfareActivityd, then hands
                        // the list a copy and refreshes the cells so they show the new order.
                        wStore.FoundationData.Sort(WelfarePanel.SortWelfareActivityd);
                        mScroll.SetObjectsToFill(new ArrayList(wStore.FoundationData));
                        mScroll.RefreshCells();
                    }
                    if (mBtnGoTo != null)
                    {
                        // When Foundation is true the tips show and the button hides. Otherwise
                        // the button shows only when the OpenPayPanel config equals "1", and the
                        // tips stay hidden in both cases.
                        if (wStore.Foundation)
                        {
                            mBtnGoTo.gameObject.SetActive(false);
                            mTips.gameObject.SetActive(true);
                        }
                        else
                        {
                            string showRichStr = API.Text.GetGameConfigString("OpenPayPanel");
                            if (showRichStr == "1")
                            {
                                mBtnGoTo.gameObject.SetActive(true);
                                mTips.gameObject.SetActive(false);
                            }
                            else
                            {
                                mBtnGoTo.gameObject.SetActive(false);
                                mTips.gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }

        public override void Close()
        {
            base.Close();
        }

        /// <summary>
        /// Removes the listeners added in OnStart and drops widget references before the base
        /// teardown.
        /// </summary>
        public override void OnDestroy()
        {
            if (mBtnGoTo != null)
            {
                mBtnGoTo.onClick.RemoveListener(OnFoundationBuy);
                mBtnGoTo = null;
            }
            mBtnText = null;
            if (mScroll != null)
            {
                mScroll.RemoveEventListener((int)LoopScrollItemEventName.WelfareScrollItemClick, GetRewardBtnClick);
                mScroll = null;
            }
            mBg = null;
            mTips = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Passes scroll item click events to the parent unchanged.
        /// </summary>
        private void GetRewardBtnClick(BubbleEventBase bEevent)
        {
            DispatchEvent(bEevent);
        }

        /// <summary>
        /// Sends ClickBuy with no payload, so the parent handles the purchase.
        /// </summary>
        private void OnFoundationBuy()
        {
            BubbleEvent rEvent = new BubbleEvent((int)SubFoundationSubPanelEvent.ClickBuy,null);
            DispatchEvent(rEvent);
        }
    }
}
