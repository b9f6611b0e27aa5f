/*
 * Renders one row of the exchange shop inside a looping scroll list and relays the row's user
 * input outward. Init finds the child widgets and subscribes to the inner horizontal scroll's drag
 * and scroll events. SetData then looks up the row's ExchangeID in the ExChangeInfo XML table. It
 * shows the required items in that scroll and a single item in the prop slot, and sets the buy
 * button and the remaining-count text. Drag, scroll and prop-icon events are re-raised as bubble
 * events under this class's own IDs, while the buy button sends a network request directly.
 * Destroy undoes each subscription made in Init.
 */
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 兑换商店兑换UI
    /// </summary>
    //vi_class
    public class ItemExchangeScrollItem : ScrollCellBase //vi_class
    {
        //兑换按钮
        public const int GetRewardBtnClickEvent = 20001;//vi_var
        //开始拖拽消息
        public const int OnBeginDragEventID = 20003;//vi_var
        //拖拽结束消息
        public const int OnEndDragEventID = 20004;//vi_var
        //正在拖拽消息
        public const int OnDragEventID = 20005;//vi_var
        //滚动消息
        public const int OnScrollEventID = 20006;//vi_var
        //需求道具点击提示
        public const int OnExchangeEventID = 2007;//vi_var
        /// <summary>
        /// Row data from the last SetData call. It is null before that, or when SetData received
        /// anything other than ExchangeItemData, and then both click handlers do nothing.
        /// </summary>
        private ExchangeItemData mExchangeItemData;

        private CButton mBuyBtn;
        private CText mBuyTxt;
        private CText mNameTxt;
        private CText mBuyCountTxt;

        //右侧物品滚动区域
        private LoopHorizontalScrollRect mScrollRect;
        //需求物品
        private PropItemBase mPropItem;

        /// <summary>
        /// Must run before SetData, since SetData and the click handlers depend on the widget
        /// references stored here.
        /// </summary>
        public override void Init()//vi_func
        {
            this.mBuyBtn = this.GetChild<CButton>("BtnBuy");
            this.mBuyBtn.onClick.AddListener(this.OnClickBuy);
            this.mBuyTxt = this.GetChild<CText>("BtnBuy/Text");
            this.mNameTxt = this.GetChild<CText>("name");
            this.mBuyCountTxt = GetChild<CText>("buyCounts");
            this.mScrollRect = this.GetChild<LoopHorizontalScrollRect>("ItemScroll1");
            // Each cell of the required-items scroll is created as an
            // ExActivityAwardLoopScrollItem.
            this.mScrollRect.SetCellClass<ExActivityAwardLoopScrollItem>();
            // Destroy removes these same four handlers, so any handler added here needs a matching
            // removal there.
            this.mScrollRect.AddEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
            this.mScrollRect.AddEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
            this.mScrollRect.AddEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
            this.mScrollRect.AddEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);
            // The prop slot is optional. If the child is absent, mPropItem stays null and SetData
            // and Destroy skip it. If it is present, an existing PropItemBase is reused, or one is
            // added.
            var needProp = this.GetChild("PropItem");
            if (needProp != null)
            {
                mPropItem = needProp.GetComponent<PropItemBase>();
                if (mPropItem == null)
                {
                    mPropItem = needProp.AddComponent<PropItemBase>();
                }
                // Clicks on the prop icon are routed to OnImgBgBtnClick.
                this.mPropItem.Init(OnImgBgBtnClick);
            }
        }

        /// <summary>
        /// 点击需求道具ICON
        /// </summary>
        private void OnImgBgBtnClick()//vi_func
        {
            if (mExchangeItemData != null)
            {
                // The event carries the whole ExchangeItemData as object 0, whereas the buy button
                // sends only the row number.
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(mExchangeItemData);
                var ev = new BubbleEvent(OnExchangeEventID, varStore);
                this.DispatchEvent(ev);
            }
        }

        public override void SetData(object value)//vi_func
        {
            base.SetData(value);

            // If the value is not ExchangeItemData, the field becomes null and everything below is
            // skipped, so the button state and count text stay as they were.
            mExchangeItemData = value as ExchangeItemData;
            if (mExchangeItemData != null)
            {
                // Set when any required item passes BeNoStatics, and it then disables the buy
                // button even if exchanges remain. It stays false if the serializer or
                // ExChangeInfo lookup fails, so in that case only the remaining count decides.
                bool beNoStatics = false;
                // If either the serializer or the ExChangeInfo lookup returns null, the
                // required-items scroll and the prop slot keep their previous contents.
                ExChangeInfoSerializer serializer = API.Serial.GetXmlSerializer<ExChangeInfoSerializer>(string.Empty);
                if (serializer != null)
                {
                    ExChangeInfo exChangeInfo = serializer.GetExChangeInfo(mExchangeItemData.ExchangeID);
                    if (exChangeInfo != null)
                    {
                        //兑换道具
                        List<string> ids = new List<string>();
                        ids.Add(exChangeInfo.NeedAwardId);
                        List<AwardItemData> needs = new List<AwardItemData>();
                        // Expands the single NeedAwardId into award entries, and the result may
                        // hold several items.
                        AwardItemCellDataModel.GetAwardItemCellData(ids, ref needs);
                        for (int i = 0; i < needs.Count; i++)
                        {
                            AwardItemData data = needs[i];
                            if (data != null)
                            {
                                // Only the final entry gets BeLast true, and every other entry is
                                // set false explicitly. For example, with three entries only index
                                // 2 is marked last.
                                if (i == needs.Count - 1)
                                {
                                    data.BeLast = true;
                                }
                                else
                                {
                                    data.BeLast = false;
                                }
                                if (AwardItemCellDataModel.BeNoStatics(data))
                                {
                                    beNoStatics = true;
                                }
                            }
                        }
                        if (mScrollRect != null)
                        {
                            // Copies the entries into an ArrayList, and RefillCells then rebuilds
                            // the visible cells from it.
                            mScrollRect.SetObjectsToFill(new System.Collections.ArrayList(needs));
                            mScrollRect.RefillCells();
                        }

                        //显示物品
                        ids = new List<string>();
                        // ExChangeAId is expanded the same way, but only its first entry goes to
                        // the prop slot. An empty result leaves the slot unchanged.
                        ids.Add(exChangeInfo.ExChangeAId);
                        List<AwardItemData> datas = new List<AwardItemData>();
                        AwardItemCellDataModel.GetAwardItemCellData(ids, ref datas);
                        if (datas.Count > 0)
                        {
                            if (mPropItem != null)
                            {
                                mPropItem.SetData(datas[0]);
                            }
                        }
                    }
                }

                if (this.mBuyBtn != null)
                {
                    // Remaining is MaxTimes minus CurrentTimes. With Max 5 and Current 5 that is
                    // 0, so the button is disabled. With Max 5 and Current 3 it is 2, so the
                    // button is enabled unless beNoStatics is set.
                    if (mExchangeItemData.MaxTimes - mExchangeItemData.CurrentTimes > 0 && !beNoStatics)
                    {
                        this.mBuyBtn.interactable = true;
                    }
                    else
                    {
                        this.mBuyBtn.interactable = false;
                    }
                }

                if (mBuyCountTxt != null)
                {
                    // Shows the same remaining count as the argument of the UI_Welfare_46 string.
                    this.mBuyCountTxt.text = API.Text.GetUIString("UI_Welfare_46", mExchangeItemData.MaxTimes - mExchangeItemData.CurrentTimes);
                }
            }
        }

        /// <summary>
        /// The four drag and scroll handlers re-raise the inner scroll's event data under this
        /// cell's own IDs, so listeners on the outer list can react. Events with null data are
        /// dropped.
        /// </summary>
        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent ev = bEvent as BubbleEvent;
            if (ev != null && ev.data != null)
            {
                BubbleEvent mainEvent = new BubbleEvent(OnBeginDragEventID, ev.data);
                this.DispatchEvent(mainEvent);
            }
        }

        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent ev = bEvent as BubbleEvent;
            if (ev != null && ev.data != null)
            {
                BubbleEvent mainEvent = new BubbleEvent(OnEndDragEventID, ev.data);
                this.DispatchEvent(mainEvent);
            }
        }

        public void OnDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent ev = bEvent as BubbleEvent;
            if (ev != null && ev.data != null)
            {
                BubbleEvent mainEvent = new BubbleEvent(OnDragEventID, ev.data);
                this.DispatchEvent(mainEvent);
            }
        }

        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            BubbleEvent ev = bEvent as BubbleEvent;
            if (ev != null && ev.data != null)
            {
                BubbleEvent mainEvent = new BubbleEvent(OnScrollEventID, ev.data);
                this.DispatchEvent(mainEvent);
            }
        }

        public override void Destroy()//vi_func
        {
            if (this.mBuyBtn != null)
            {
                this.mBuyBtn.onClick.RemoveListener(this.OnClickBuy);
                this.mBuyBtn = null;
            }
            if (mScrollRect != null)
            {
                // Cells are cleared first, then the listeners are removed and the reference is
                // dropped.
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

            // Base cleanup runs only after this cell's own widgets have been released.
            base.Destroy();
        }

        //兑换按钮
        private void OnClickBuy()
        {
            if (mExchangeItemData != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                // Only the row index is sent with the exchange request. The button's interactable
                // state, set in SetData, is what decides whether this click can happen.
                varStore.AddInt(mExchangeItemData.Row);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_EXCHANGE, varStore);
            }
        }
    }
}
