/*
 * Runs the trade house exchange window. OnStart sets the background and mask images and hooks the
 * close button. It also makes the loop scroll create TradeExchangeScrollItem cells and binds the
 * role property "TradeHouseExchangeCount" to the count line. Cells bubble exchange, drag and
 * scroll events up to the scroll. The panel passes the pointer events back into the scroll, so
 * dragging on a cell still moves the list. ShowExchangeList fills the scroll from
 * TradeExchangeItemData records that are parsed in sequence out of a VarStore. OnDestroy removes
 * each listener and the property binding.
 */
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;
using Civilization.GameLogic.ServerData;
using System.Collections.Generic;
using System.Collections;
using Civilization.GameLogic.Scene.World;

namespace Civilization.GameLogic.UI
{
    public class TradeExchangePanel : FFBasePanel
    {
        private CButton mClose;
        private LoopVerticalScrollRect mScroll;
        private RawImage mBg;
        private RawImage mMask;
        
        public TradeExchangePanel()
            : base("TradeExchangePanel", true)
        {

        }

        public override void OnStart()
        {
            mBg = GetChild<RawImage>("Bg");
            if (null != mBg)
            {
                // Background and mask are loaded from the same background resource path.
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }
            
            mMask = GetChild<RawImage>("Mask");
            if (null != mMask)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }
            
            mClose = GetChild<CButton>("Close");
            if (null != mClose)
            {
                mClose.onClick.AddListener(OnCloseHandler);
            }

            mScroll = GetChild<LoopVerticalScrollRect>("FF/Scroll");
            if (null != mScroll)
            {
                mScroll.SetCellClass<TradeExchangeScrollItem>();
                // Each cell event id is paired with a handler here and removed with the same pair
                // in OnDestroy.
                mScroll.AddEventListener(TradeExchangeScrollItem.OnExchangeEventID, OnBubbleEventHandler);
                mScroll.AddEventListener(TradeExchangeScrollItem.OnBeginDragEventID, OnBeginDragEvent);
                mScroll.AddEventListener(TradeExchangeScrollItem.OnEndDragEventID, OnEndDragEvent);
                mScroll.AddEventListener(TradeExchangeScrollItem.OnDragEventID, OnDragEvent);
                mScroll.AddEventListener(TradeExchangeScrollItem.OnScrollEventID, OnScrollEvent);
            }

            // The count line is tied to this role property; OnDestroy unbinds the same name and
            // method.
            API.Role.BindProp("TradeHouseExchangeCount", InsertDialogContent);
            acp = GetChild<CText>("FF/TitleName");
        }

        private void OnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            InsertDialogContent();
        }
        private void InsertDialogContent()
        {
            // Builds "remaining/max", e.g. 3 remaining of 5 gives "3/5".
            string tCount = API.StringHelper.StringBuilder(API.Role.TradeHouseRemainingExchangeCount, "/", API.Role.TradeHouseMaxExchangeCount);
            // At zero or below, the count is wrapped in the red-colour format, so "0/5" shows in
            // red.
            if(API.Role.TradeHouseRemainingExchangeCount <= 0)
            {
                tCount = API.Text.GetUIString("StaticsFontColorRed2", new object[] { tCount });
            }

            // Final line is the localized label, a full-width colon, then the count.
            string content = API.StringHelper.StringBuilder(API.Text.GetUIString("UI_ExchangeCountToday"), "：", tCount);

            InsertDialogContent(content, true);
        }
        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if(null != mClose)
            {
                mClose.onClick.RemoveListener(OnCloseHandler);
                mClose = null;
            }

            if (null != mScroll)
            {
                mScroll.ClearCells(false);
                mScroll.RemoveEventListener(TradeExchangeScrollItem.OnExchangeEventID, OnBubbleEventHandler);
                mScroll.RemoveEventListener(TradeExchangeScrollItem.OnBeginDragEventID, OnBeginDragEvent);
                mScroll.RemoveEventListener(TradeExchangeScrollItem.OnEndDragEventID, OnEndDragEvent);
                mScroll.RemoveEventListener(TradeExchangeScrollItem.OnDragEventID, OnDragEvent);
                mScroll.RemoveEventListener(TradeExchangeScrollItem.OnScrollEventID, OnScrollEvent);
                mScroll = null;
            }

            API.Role.UnBindProp("TradeHouseExchangeCount", InsertDialogContent);

            base.OnDestroy();
        }

        /// <summary>
        /// Returns without change if the list or the scroll is missing; otherwise shows the scroll,
        /// fills it from a copy of the list and refreshes the count line.
        /// </summary>
        public void ShowExchangeList(List<TradeExchangeItemData> exchangeItemList)
        {
            if (null == exchangeItemList || null == mScroll)
                return;
            mScroll.gameObject.SetActive(true);
            mScroll.SetObjectsToFill(new ArrayList(exchangeItemList));
            mScroll.RefreshCells();

            InsertDialogContent();
        }

        /// <summary>
        /// The drag and scroll handlers expect a PointerEventData at index 0 of the event data; any
        /// other payload is ignored.
        /// </summary>
        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            var eve = bEvent as BubbleEvent;
            if (null != eve && null != eve.data)
            {
                var data = eve.data.GetObject(0) as PointerEventData;
                if (null != data && null != mScroll)
                {
                    mScroll.OnBeginDrag(data);
                }
            }
        }
        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            var eve = bEvent as BubbleEvent;
            if (null != eve && null != eve.data)
            {
                var data = eve.data.GetObject(0) as PointerEventData;
                if (null != data && null != mScroll)
                {
                    mScroll.OnEndDrag(data);
                }
            }
        }
        public void OnDragEvent(BubbleEventBase bEvent)
        {
            var eve = bEvent as BubbleEvent;
            if (null != eve && null != eve.data)
            {
                var data = eve.data.GetObject(0) as PointerEventData;
                if (null != data && null != mScroll)
                {
                    mScroll.OnDrag(data);
                }
            }
        }
        /// <summary>
        /// Wheel scrolling over a cell is passed to the scroll the same way as the drag events.
        /// </summary>
        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            var eve = bEvent as BubbleEvent;
            if (null != eve && null != eve.data)
            {
                var data = eve.data.GetObject(0) as PointerEventData;
                if (null != data && null != mScroll)
                {
                    mScroll.OnScroll(data);
                }
            }
        }

        private void OnRewardReviewCloseClick()
        {

        }
        
        /// <summary>
        /// 兑换奖励预览框
        /// </summary>
        /// <param name="bEvent"></param>
        public void OnBubbleEventHandler(BubbleEventBase bEvent)
        {
            var ev = bEvent as BubbleEvent;
            if (null != ev && null != ev.data)
            {
                // Reads the event's first object as an ExchangeItemData; other payloads are
                // ignored.
                var itemData = ev.data.GetObject() as ExchangeItemData;
                if (null != itemData)
                {
                    var exChangeInfoSer = API.Serial.GetXmlSerializer<ExChangeInfoSerializer>();
                    if (null != exChangeInfoSer)
                    {
                        // The exchange record found by ExchangeID supplies ExChangeAId, which is
                        // turned into award cell data through AwardItemCellDataModel.
                        var dataInfo = exChangeInfoSer.GetExChangeInfo(itemData.ExchangeID);
                        if(null != dataInfo)
                        {
                            List<string> list = new List<string>();
                            list.Add(dataInfo.ExChangeAId);
                            List<AwardItemData> awardItemData = new List<AwardItemData>();
                            AwardItemCellDataModel.GetAwardItemCellData(list, ref awardItemData);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// One exchange row parsed from server data; TradeID comes from the caller and the other fields
    /// from the VarStore.
    /// </summary>
    public class TradeExchangeItemData
    {
        public int Row; //行
        public int ExchangeID; //id
        public int RestExchangeCount; //剩余兑换次数
        public long NextRefreshTime; //刷新时间
        public int TradeID; //商行的XMLID
        /// <summary>
        /// Reads four consecutive VarStore entries starting at p and advances p through ref, so a
        /// caller can parse records back to back. Starting at p = 0, it reads indices 0 to 3 and
        /// leaves p at 4 for the next record.
        /// </summary>
        public TradeExchangeItemData(int tradeID, VarStore varStore, ref int p)
        {
            TradeID = tradeID;
            Row = varStore.GetInt(p++);
            ExchangeID = varStore.GetInt(p++);
            RestExchangeCount = varStore.GetInt(p++);
            // The refresh time is read as a 64-bit value, unlike the three int fields before it.
            NextRefreshTime = varStore.GetInt64(p++);
        }
    }
}
