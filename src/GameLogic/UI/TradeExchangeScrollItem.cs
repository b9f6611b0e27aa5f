/*
 * Draws one trade-house exchange offer: the items it costs in a horizontal scroll, the item it
 * gives in a prop slot, and a buy button with a count or cooldown line. SetData looks up the
 * exchange definition by ExchangeID, fills both displays, records whether the cost check passed,
 * and starts a one-second repeat timer named after the exchange id while the offer's refresh time
 * is still in the future. Each tick, ShowExchangCD compares the player's exchange record and the
 * offer's remaining count with server time to choose the text and whether the button works. Drag
 * and scroll events from the inner scroll are re-dispatched under this cell's own ids, and a buy
 * tap sends the trade id and row to the trade data service.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class TradeExchangeScrollItem : ScrollCellBase
    {
        /// <summary>
        /// Event ids this cell dispatches; the four drag and scroll ids relay the inner scroll
        /// rect's events outward.
        /// </summary>
        public const int GetRewardBtnClickEvent = 20001;
        public const int OnBeginDragEventID = 20003;
        public const int OnEndDragEventID = 20004;
        public const int OnDragEventID = 20005;
        public const int OnScrollEventID = 20006;
        public const int OnExchangeEventID = 2007;

        private TradeExchangeItemData mTradeExchangeItemData;
        private ExChangeInfoSerializer _ExChangeInfoSerializer;
        private Service.SearborneTradeDataService _tradeDataSvr;

        /// <summary>
        /// Set in SetData when any cost item passes the BeNoStatics check; ShowExchangCD requires
        /// it before enabling the button.
        /// </summary>
        private bool mbEnoughResToExchange = false;

        private CButton mBuyBtn;
        private CText mBuyTxt;
        private CText mNameTxt;
        private CText mBuyCountTxt;

        private CText mGMExchangeIDTxt;
        private LoopHorizontalScrollRect mScrollRect;
        private PropItemBase mPropItem;

        /// <summary>
        /// Name of the countdown timer, built from the exchange id in SetData; empty until the
        /// first SetData with data.
        /// </summary>
        private string mExchangeCDTimerHandler = string.Empty;

        /// <summary>
        /// Loaded on first use and cached; Destroy drops the cache so a later use looks it up
        /// again.
        /// </summary>
        private ExChangeInfoSerializer mExChangeInfoSerializer
        {
            get
            {
                if (_ExChangeInfoSerializer == null)
                {
                    _ExChangeInfoSerializer = API.Serial.GetXmlSerializer<ExChangeInfoSerializer>(string.Empty);
                }
                return _ExChangeInfoSerializer;
            }
        }

        private Service.SearborneTradeDataService mTradeDataSvr
        {
            get
            {
                if (_tradeDataSvr == null)
                {
                    _tradeDataSvr = API.DataService.Get<Service.SearborneTradeDataService>();
                }
                return _tradeDataSvr;
            }
        }

        /// <summary>
        /// The buy button and item scroll are used without null checks, so the prefab must contain
        /// BtnBuy and ItemScroll1.
        /// </summary>
        public override void Init()
        {
            mBuyBtn = GetChild<CButton>("BtnBuy");
            mBuyBtn.onClick.AddListener(OnClickBuy);
            mBuyTxt = GetChild<CText>("BtnBuy/Text");

            mNameTxt = GetChild<CText>("name");
            mGMExchangeIDTxt = GetChild<CText>("ExchangeID");
            mBuyCountTxt = GetChild<CText>("buyCounts");

            mScrollRect = GetChild<LoopHorizontalScrollRect>("ItemScroll1");
            mScrollRect.SetCellClass<ExActivityAwardLoopScrollItem>();

            mScrollRect.AddEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
            mScrollRect.AddEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
            mScrollRect.AddEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
            mScrollRect.AddEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);

            // Uses an existing PropItemBase on the PropItem child or adds one, then initializes it
            // with no data.
            var propItemObj = GetChild("PropItem");
            if (propItemObj != null)
            {
                mPropItem = propItemObj.GetComponent<PropItemBase>();
                if (mPropItem == null)
                {
                    mPropItem = propItemObj.AddComponent<PropItemBase>();
                }
                mPropItem.Init(null);
            }
        }

        private void OnImgBgBtnClick()
        {
            if (mTradeExchangeItemData != null)
            {
                Civilization.Core.Var.VarStore v = Civilization.Core.Var.VarStore.CreateVarStore();
                v.AddObject(mTradeExchangeItemData);
                BubbleEvent evt = new BubbleEvent(OnExchangeEventID, v);
                DispatchEvent(evt);
            }
        }

        /// <summary>
        /// Stops the timer of the previous data first, because a reused cell would otherwise keep
        /// ticking for its old exchange.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);

            if (Helper.Timer.IsHaveTimer(mExchangeCDTimerHandler))
            {
                Helper.Timer.DestroyTimer(mExchangeCDTimerHandler);
            }

            mTradeExchangeItemData = value as TradeExchangeItemData;
            if (mTradeExchangeItemData != null)
            {
                // Reset for each new offer so a passed check from the previous data does not carry
                // over.
                mbEnoughResToExchange = false;
                if (mExChangeInfoSerializer != null)
                {
                    ExChangeInfo exchangeInfo = mExChangeInfoSerializer.GetExChangeInfo(mTradeExchangeItemData.ExchangeID);
                    if (exchangeInfo != null)
                    {
                        List<string> rewardIDList = new List<string>();
                        rewardIDList.Add(exchangeInfo.NeedAwardId);
                        List<AwardItemData> itemDataList = new List<AwardItemData>();
                        // The cost list is built from the single NeedAwardId; the last entry is
                        // flagged BeLast, so with three cost items only index 2 gets true.
                        AwardItemCellDataModel.GetAwardItemCellData(rewardIDList, ref itemDataList, false);

                        for (int i = 0; i < itemDataList.Count; i++)
                        {
                            AwardItemData itemData = itemDataList[i];
                            if (itemData != null)
                            {
                                if (i == itemDataList.Count - 1)
                                {
                                    itemData.BeLast = true;
                                }
                                else
                                {
                                    itemData.BeLast = false;
                                }

                                if (!AwardItemCellDataModel.BeNoStatics(itemData))
                                {
                                    mbEnoughResToExchange = true;
                                }
                            }
                        }

                        if (mScrollRect != null)
                        {
                            mScrollRect.SetObjectsToFill(new ArrayList(itemDataList));
                            // Refills from index 0 so a reused cell's horizontal scroll starts at
                            // the first cost item.
                            mScrollRect.RefillCells(0);
                        }

                        //需获得的
                        rewardIDList = new List<string>();
                        // The item gained from the exchange comes from ExChangeAId, and only its
                        // first resolved entry is shown in the prop slot.
                        rewardIDList.Add(exchangeInfo.ExChangeAId);
                        itemDataList = new List<AwardItemData>();
                        AwardItemCellDataModel.GetAwardItemCellData(rewardIDList, ref itemDataList, false);

                        if (itemDataList.Count > 0 && mPropItem != null)
                        {
                            mPropItem.SetData(itemDataList[0]);
                        }
                    }
                }

                if (mBuyCountTxt != null)
                {
                    // Timer names are per exchange, so exchange id 12 gives
                    // "mExchangeCDTimerHandler_12".
                    mExchangeCDTimerHandler = API.StringHelper.StringBuilder("mExchangeCDTimerHandler_", mTradeExchangeItemData.ExchangeID.ToString());
                    // Called once right away so the count or cooldown text is correct before the
                    // first timer tick.
                    ShowExchangCD(null);
                    if (Helper.Timer.IsHaveTimer(mExchangeCDTimerHandler))
                    {
                        Helper.Timer.DestroyTimer(mExchangeCDTimerHandler);
                    }
                    // The repeat timer only starts while the offer's refresh time is after server
                    // time; otherwise the text set above stays as it is.
                    if (mTradeExchangeItemData.NextRefreshTime > API.GameTime.GetServerTimestamp)
                    {
                        Helper.Timer.CreateRepeatTimer(mExchangeCDTimerHandler, 1f, ShowExchangCD, null);
                    }
                }

            }
        }

        /// <summary>
        /// If any widget, the data or the service's exchange record is missing, the timer is
        /// stopped and nothing is drawn.
        /// </summary>
        void ShowExchangCD(Civilization.Core.Var.VarStore var)
        {
            if (mBuyCountTxt == null || mBuyBtn == null || mTradeExchangeItemData == null || mTradeDataSvr.mTradeHousePlayerExchangedRecord == null)
            {
                Helper.Timer.DestroyTimer(mExchangeCDTimerHandler);
                return;
            }
            var beExchanging = false;
            var tradeHousePlayerExchangedData = mTradeDataSvr.mTradeHousePlayerExchangedRecord.GetDataBySourceExchangeID(mTradeExchangeItemData.ExchangeID);
            if (tradeHousePlayerExchangedData != null)
            {
                // The player counts as in cooldown while their own record for this exchange has a
                // refresh time later than server time.
                beExchanging = tradeHousePlayerExchangedData.NextRefreshTime > API.GameTime.GetServerTimestamp;
            }

            if (!beExchanging)
            {
                if (mTradeExchangeItemData.RestExchangeCount <= 0)
                {
                    // With no exchanges left the line shows the time until refresh; for
                    // NextRefreshTime 1000 and server time 940, 60 is passed to GetTimeContent1,
                    // and the button is disabled.
                    mBuyCountTxt.text = API.Text.GetUIString("StaticsFontColorRed2", API.Text.GetUIString("UI_RefreshTime", API.UITools.GetTimeContent1(mTradeExchangeItemData.NextRefreshTime - API.GameTime.GetServerTimestamp)));
                    mBuyBtn.interactable = false;
                }
                else
                {
                    mBuyCountTxt.text = API.Text.GetUIString("UI_Welfare_46", mTradeExchangeItemData.RestExchangeCount.ToString());
                    // With exchanges left the button needs both the cost check and a positive
                    // trade-house remaining count on the role.
                    mBuyBtn.interactable = mbEnoughResToExchange && API.Role.TradeHouseRemainingExchangeCount > 0;
                }
            }
            else
            {
                if (tradeHousePlayerExchangedData != null)
                {
                    // During the player's cooldown the line counts down to the record's refresh
                    // time instead of the offer's.
                    mBuyCountTxt.text = API.Text.GetUIString("StaticsFontColorRed2", API.Text.GetUIString("UIRedeployCD", API.UITools.GetTimeContent1(tradeHousePlayerExchangedData.NextRefreshTime - API.GameTime.GetServerTimestamp)));
                }
                else if (mTradeExchangeItemData.RestExchangeCount > 0)
                {
                    mBuyCountTxt.text = API.Text.GetUIString("UI_Welfare_46", mTradeExchangeItemData.RestExchangeCount.ToString());
                }
                else if (mTradeExchangeItemData.RestExchangeCount <= 0)
                {
                    mBuyCountTxt.text = API.Text.GetUIString("StaticsFontColorRed2", API.Text.GetUIString("UI_RefreshTime", API.UITools.GetTimeContent1(mTradeExchangeItemData.NextRefreshTime - API.GameTime.GetServerTimestamp)));
                }
                // The button stays disabled for the whole cooldown, whatever text is shown.
                mBuyBtn.interactable = false;
            }
        }

        /// <summary>
        /// 开始拖拽
	    /// </summary>
	    /// <param name="bEvent"></param>
        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            // Events without data are dropped; otherwise the inner scroll's data is passed on
            // unchanged under this cell's id.
            var evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                var newEvent = new BubbleEvent(OnBeginDragEventID, evt.data);
                DispatchEvent(newEvent);
            }
        }

        /// <summary>
        /// 结束拖拽
        /// </summary>
        /// <param name="bEvent"></param>
        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            var evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                var newEvent = new BubbleEvent(OnEndDragEventID, evt.data);
                DispatchEvent(newEvent);
            }
        }

        /// <summary>
        /// 拖拽中
        /// </summary>
        /// <param name="bEvent"></param>
        public void OnDragEvent(BubbleEventBase bEvent)
        {
            var evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                var newEvent = new BubbleEvent(OnDragEventID, evt.data);
                DispatchEvent(newEvent);
            }
        }

        /// <summary>
        /// 滚动中
        /// </summary>
        /// <param name="bEvent"></param>
        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            var evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                var newEvent = new BubbleEvent(OnScrollEventID, evt.data);
                DispatchEvent(newEvent);
            }
        }

        /// <summary>
        /// Stops the countdown before anything else so a tick cannot run against the cleared fields
        /// below.
        /// </summary>
        public override void Destroy()
        {
            if (Helper.Timer.IsHaveTimer(mExchangeCDTimerHandler))
            {
                Helper.Timer.DestroyTimer(mExchangeCDTimerHandler);
            }

            if (mBuyBtn != null)
            {
                mBuyBtn.onClick.RemoveListener(OnClickBuy);
                mBuyBtn = null;
            }

            // Clears the inner cells and removes the same four listeners that Init added.
            if (mScrollRect != null)
            {
                mScrollRect.ClearCells(false);
                mScrollRect.RemoveEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
                mScrollRect.RemoveEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
                mScrollRect.RemoveEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
                mScrollRect.RemoveEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);
                mScrollRect = null;
            }

            if (mPropItem != null)
            {
                mPropItem.Destroy();
                mPropItem = null;
            }

            _tradeDataSvr = null;
            _ExChangeInfoSerializer = null;
            base.Destroy();
        }

        /// <summary>
        /// Sends the request only while the trade data service is running; this cell changes no
        /// local state here, so the display changes only on a later SetData or timer tick.
        /// </summary>
        void OnClickBuy()
        {
            if (mTradeExchangeItemData != null && API.DataService.StateRunning<Service.SearborneTradeDataService>())
            {
                API.DataService.Get<Service.SearborneTradeDataService>().SendDoTradeExchange(mTradeExchangeItemData.TradeID, mTradeExchangeItemData.Row);
            }
        }
    }

}
