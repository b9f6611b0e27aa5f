/*
 * Shared page for the week and month reward lists. Open takes a WelfarePanelParams from slot 0
 * and, when present, a WelfarePanel.SubPanel code from slot 1. Setting ShowType fills the vertical
 * scroll with the matching list. Drag and scroll bubble events that carry a PointerEventData are
 * passed to the scroll's own OnBeginDrag, OnDrag, OnEndDrag and OnScroll. OnStart has to run
 * before a list is shown, because ShowType fills the scroll that OnStart looks up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Core.Helpers;
using System.Collections;
using Civilization.GameLogic.Delegate;
using UnityEngine.UI.Extends;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Net;

namespace Civilization.GameLogic.UI
{
    public class WeekMonthRewardUIBase : ISubUI
    {
        /// <summary>
        /// Set in Open; it stays null until then, or when slot 0 is not a WelfarePanelParams.
        /// </summary>
        private WelfarePanelParams mWelfareParams;

        private WelfarePanel.SubPanel _showType;

        private CRawImage mBigBG;
        private CRawImage mBg;
        private LoopVerticalScrollRect mScroll;

        public WeekMonthRewardUIBase(GameObject go)
             : base(go)
        {

        }

        /// <summary>
        /// The setter always stores the value, but it fills the scroll only when the params exist
        /// and the list for that type is not null. Any other SubPanel value is stored without a
        /// fill.
        /// </summary>
        public WelfarePanel.SubPanel ShowType
        {
            get { return _showType; }
            set
            {
                _showType = value;
                if (mWelfareParams == null)
                {
                    return;
                }
                switch (_showType)
                {
                    case WelfarePanel.SubPanel.WeekReward:
                        if (mWelfareParams.WeekReward != null)
                        {
                            for (int i = 0; i < mWelfareParams.WeekReward.Count; i++)
                            {
                                WeekMonthReward item = mWelfareParams.WeekReward[i];
                                // If any reward's shopItemID has no payment config, the setter
                                // returns before filling. With three rewards and the second one
                                // missing, the scroll keeps what it showed before. An empty list
                                // passes the check and fills no cells.
                                PaymentConfigData pcd = Helper.shopHelper.GetPaymentConfigData(item.shopItemID);                   
                                if (pcd == null)
                                {
                                    return;
                                }
                            }

                            mScroll.SetObjectsToFill(new ArrayList(mWelfareParams.WeekReward));
                            mScroll.RefillCells();
                        }
                        break;
                    case WelfarePanel.SubPanel.MonthReward:
                        if (mWelfareParams.MonthReward != null)
                        {
                            for (int i = 0; i < mWelfareParams.MonthReward.Count; i++)
                            {
                                WeekMonthReward item = mWelfareParams.MonthReward[i];
                                // Same check as the week list: every month reward needs a payment
                                // config before the list is shown.
                                PaymentConfigData pcd = Helper.shopHelper.GetPaymentConfigData(item.shopItemID);
                                if (pcd == null)
                                {
                                    return;
                                }
                            }
                            mScroll.SetObjectsToFill(new ArrayList(mWelfareParams.MonthReward));
                            mScroll.RefillCells();
                        }
                        break;
                }
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            mScroll = GetChild<LoopVerticalScrollRect>("Scroll");
            // The cell class and the four drag listeners are set up here, and OnDestroy removes
            // the listeners.
            mScroll.SetCellClass<WeekMonthRewardScrollItem>();

            mScroll.AddEventListener(UIEventType.ScrollBeginDrag, OnBeginDragEvent);
            mScroll.AddEventListener(UIEventType.ScrollEndDrag, OnEndDragEvent);
            mScroll.AddEventListener(UIEventType.ScrollDrag, OnDragEvent);
            mScroll.AddEventListener(UIEventType.ScrollScroll, OnScrollEvent);

            mBg =GetChild<CRawImage>("TitleBg");
            if (mBg != null)
            {
                // Both textures are loaded from the same activity texture path by name.
                API.UITools.SetRawImage(mBg, ResourceDefine.ChinaActivityTexPath, "WelfareTitle");
            }
            mBigBG =GetChild<CRawImage>("Bg");
            if (mBigBG != null)
            {
                API.UITools.SetRawImage(mBigBG, ResourceDefine.ChinaActivityTexPath, "ActivityBackground");
            }
        }
        public override void Open(VarStore store)
        {
            base.Open(store);
            if (store!=null&&store.GetCount()>0)
            {
                // The as cast gives null for any other object type, and ShowType then stores its
                // value without filling the list.
                mWelfareParams =store.GetObject(0) as WelfarePanelParams;
                if (store.GetCount()>1)
                {
                    // Slot 1 is optional; without it, no list is shown until ShowType is set from
                    // outside.
                    ShowType =(WelfarePanel.SubPanel)store.GetInt(1);
                }

            }
        }

        public override void Close()
        {
            base.Close();
        }
        public override void OnDestroy()
        {
            if (mScroll != null)
            {
                // The cells are cleared before the listeners are removed and the reference is
                // dropped.
                mScroll.ClearCells(false);
                mScroll.RemoveEventListener(UIEventType.ScrollBeginDrag, OnBeginDragEvent);
                mScroll.RemoveEventListener(UIEventType.ScrollEndDrag, OnEndDragEvent);
                mScroll.RemoveEventListener(UIEventType.ScrollDrag, OnDragEvent);
                mScroll.RemoveEventListener(UIEventType.ScrollScroll, OnScrollEvent);
                mScroll = null;
            }
            base.OnDestroy();
        }

        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                // Each forwarder reads the PointerEventData from slot 0 of the event's store. A
                // missing event, store or pointer data, or a scroll already released in OnDestroy,
                // makes it do nothing.
                PointerEventData pl = be.data.GetObject(0) as PointerEventData;
                if (pl != null && mScroll != null)
                {
                    mScroll.OnBeginDrag(pl);
                }
            }
        }

        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                // Same slot-0 lookup as OnBeginDragEvent.
                PointerEventData pl = be.data.GetObject(0) as PointerEventData;
                if (pl != null && mScroll != null)
                {
                    mScroll.OnEndDrag(pl);
                }
            }
        }

        public void OnDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                // Same slot-0 lookup as OnBeginDragEvent.
                PointerEventData pl = be.data.GetObject(0) as PointerEventData;
                if (pl != null && mScroll != null)
                {
                    mScroll.OnDrag(pl);
                }
            }
        }

        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                // Same slot-0 lookup as OnBeginDragEvent.
                PointerEventData pl = be.data.GetObject(0) as PointerEventData;
                if (pl != null && mScroll != null)
                {
                    mScroll.OnScroll(pl);
                }
            }
        }
    }
}
