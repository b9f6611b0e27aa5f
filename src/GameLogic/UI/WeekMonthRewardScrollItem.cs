/*
 * Fills one row of a horizontal list of week and month reward purchases. SetData takes a
 * WeekMonthReward, enables the buy button from its status and shows the remaining count. It then
 * fills an inner horizontal scroll with the reward's items and shows the payment name and price.
 * Drag and scroll events from the inner scroll are raised again from this cell under its own ids,
 * so listeners on this cell receive them. Clicking buy looks up the payment config again and
 * passes it to the pay call. Init must run before SetData, because SetData uses the widgets it
 * found without null checks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;


using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.UI
{
    public class WeekMonthRewardScrollItem : ScrollCellBase
    {
        public const int GetRewardBtnClickEvent = 20001;

        /// <summary>
        /// Ids under which the inner scroll's begin drag, end drag, drag and scroll events are
        /// raised again from this cell.
        /// </summary>
        public const int OnBeginDragEventID = 20003;
        public const int OnEndDragEventID = 20004;
        public const int OnDragEventID = 20005;
        public const int OnScrollEventID = 20006;

        /// <summary>
        /// The current row's data is kept so OnClickBuy can look up the payment config at click
        /// time.
        /// </summary>
        WeekMonthReward mWeekMonthReward;
        CButton mBuyBtn;
        CText mBuyTxt;
        CText mNameTxt;
        CText mBuyCountTxt;
        LoopHorizontalScrollRect mScrollRect;

        public override void Init()
        {
            mBuyBtn = this.GetChild<CButton>("BtnBuy");
            mBuyBtn.onClick.AddListener(OnClickBuy);
            mBuyTxt = this.GetChild<CText>("BtnBuy/Text");
            mNameTxt = this.GetChild<CText>("name");
            mBuyCountTxt = this.GetChild<CText>("buyCounts");

            mScrollRect = this.GetChild<LoopHorizontalScrollRect>("ItemScroll");


            // Every cell of the inner scroll is built as PropItemCellClass. SetData later fills
            // these cells with ItemInfo entries.
            mScrollRect.SetCellClass<PropItemCellClass>();

            mScrollRect.AddEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
            mScrollRect.AddEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
            mScrollRect.AddEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
            mScrollRect.AddEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);
        }

        public override void SetData(object value)
        {
            base.SetData(value);


            // Cells are cleared before the value is checked. A recycled row given null or some
            // other type therefore shows no items from its old data, but its texts and button keep
            // their previous values.
            mScrollRect.ClearCells(false);

            mWeekMonthReward = value as WeekMonthReward;
            
            if (mWeekMonthReward != null)
            {
                // statusOK alone decides whether the buy button is clickable. The remaining count
                // never disables it.
                mBuyBtn.interactable = mWeekMonthReward.statusOK;


                string str = API.Text.GetUIString("UI_Welfare_BuyRestCount", mWeekMonthReward.reNum.ToString());
                // The count string is built once and is wrapped in the StaticsFontColorRed2 format
                // when reNum is below 1. A count of 0 or less shows in that format, while 1 or
                // more is shown plain.
                if (mWeekMonthReward.reNum < 1)
                {
                    mBuyCountTxt.text = API.Text.GetUIString("StaticsFontColorRed2", str);
                }
                else
                {
                    mBuyCountTxt.text = str;
                }


                // The reward config is looked up by rewardID converted to a string. If none is
                // found, the inner scroll stays empty after the clear above.
                DRewardInfo drewardInfo = DSerMgr.Ins.GetAwardConfigInfo(mWeekMonthReward.rewardID.ToString());

                if (drewardInfo != null)
                {
                    // Items are merged in a fixed order: capital, then resource, then item
                    // entries, and any group or list that is null is skipped. For example, two
                    // capital entries and three item entries give five cells, with the capital
                    // entries first.
                    var _itemInfoList = new System.Collections.Generic.List<ItemInfo>();
                    if (drewardInfo.Capital != null && drewardInfo.Capital.List != null)
                    {
                        _itemInfoList.AddRange(drewardInfo.Capital.List);
                    }
                    if (drewardInfo.Resource != null && drewardInfo.Resource.List != null)
                    {
                        _itemInfoList.AddRange(drewardInfo.Resource.List);
                    }
                    if (drewardInfo.Item != null && drewardInfo.Item.List != null)
                    {
                        _itemInfoList.AddRange(drewardInfo.Item.List);
                    }

                    // The merged list is copied into an ArrayList for the scroll, and the cells
                    // are then refreshed to show it.
                    mScrollRect.SetObjectsToFill(new System.Collections.ArrayList(_itemInfoList));
                    mScrollRect.RefreshCells();
                }

                PaymentConfigData pConfigData = Helper.shopHelper.GetPaymentConfigData(mWeekMonthReward.shopItemID);
                if (pConfigData != null)
                {
                    // Name is passed by ref, so any change made for the current language version
                    // is written into the config object the shop helper returned.
                    API.StringHelper.ResolveMoreLanguage(Civilization.Launch.Language.Language.LanguageVersion, ref pConfigData.Name);
                    mNameTxt.text = pConfigData.Name;
                    // Steam builds take the price from GetSteamShowPrice; all other builds use
                    // ShowPrice.
                    if (Civilization.Launch.LaunchInfo.bSteam)
                    {
                        mBuyTxt.text = pConfigData.GetSteamShowPrice();
                    }
                    else
                    {
                        mBuyTxt.text = pConfigData.ShowPrice;
                    }
                }
            }
        }

        /// <summary>
        /// Each forwarder passes on only a BubbleEvent with non-null data, and it sends that same
        /// data object under this cell's own id. Any other event is dropped.
        /// </summary>
        public void OnBeginDragEvent(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                BubbleEvent beginDragEvent = new BubbleEvent(OnBeginDragEventID, be.data);
                DispatchEvent(beginDragEvent);
            }
        }

        public void OnEndDragEvent(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                BubbleEvent endDragEvent = new BubbleEvent(OnEndDragEventID, be.data);
                DispatchEvent(endDragEvent);
            }
        }

        public void OnDragEvent(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                BubbleEvent dragEvent = new BubbleEvent(OnDragEventID, be.data);
                DispatchEvent(dragEvent);
            }
        }

        public void OnScrollEvent(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                BubbleEvent scrollEvent = new BubbleEvent(OnScrollEventID, be.data);
                DispatchEvent(scrollEvent);
            }
        }

        /// <summary>
        /// Clears the inner cells before detaching the scroll listeners, then nulls both fields so
        /// a repeated Destroy skips this work.
        /// </summary>
        public override void Destroy()
        {
            if (mBuyBtn != null)
            {
                mBuyBtn.onClick.RemoveListener(OnClickBuy);
                mBuyBtn = null;
            }

            if (mScrollRect != null)
            {
                mScrollRect.ClearCells(false);

                mScrollRect.RemoveEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
                mScrollRect.RemoveEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
                mScrollRect.RemoveEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
                mScrollRect.RemoveEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);

                mScrollRect = null;
            }

            base.Destroy();
        }


        /// <summary>
        /// The payment config is fetched again at click time. When there is no row data or no
        /// config, a warning is logged and no payment starts.
        /// </summary>
        void OnClickBuy()
        {
            if (mWeekMonthReward != null)
            {
                PaymentConfigData pConfigData = Helper.shopHelper.GetPaymentConfigData(mWeekMonthReward.shopItemID);
                if (pConfigData != null)
                {
                    Helper.Sdk.Gamepay.Pay(pConfigData);
                    return;
                }
            }

            Civilization.Launch.Helpers.LogHelper.LogWarning("Paying WeekMonthCard failure!");
        }


        void GetRewardBtnClick()
        {
            // Reads the cell data as WelfareActivity and dispatches its ID as the only int in the
            // payload, under 20001.
            WelfareActivity wActivity = GetData() as WelfareActivity;
            if (wActivity != null)
            {
                VarStore var = VarStore.CreateVarStore();
                var.AddInt(wActivity.ID);
                BubbleEvent getRewardEvent = new BubbleEvent(GetRewardBtnClickEvent, var);
                DispatchEvent(getRewardEvent);
            }
        }

    }
}
