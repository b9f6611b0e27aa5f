/*
 * Runs the item exchange panel. On start it creates an ExchangeRecord, queries it and fills the
 * scroll list with a snapshot of the record's rows, and record changes later refresh or refill
 * that list. Cells bubble their exchange clicks, and pointer drag and scroll events, up to the
 * scroll. A click opens a reward preview built from the row's ExChangeInfo. The other events are
 * passed back to the scroll rect. A server exchange-succeeded message shows the award panel for
 * the matching row. OnDestroy removes the listeners that OnStart added.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Civilization.Launch.Event;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Net;
using Civilization.GameLogic.Define;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Net;
using UnityEngine.UI;
using Civilization.Core.Var;
using Civilization;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Model;

namespace Civilization.GameLogic.UI
{
    public class ItemExchangeUI : ISubUI
    {
        //数据记录
        private ExchangeRecord mExchangeRecord;

        //滑动控件
        private LoopVerticalScrollRect mScroll;
        //标题背景
        private CRawImage mTitleBg;
        //背景
        private CRawImage mBg;

        //奖励预览界面
        private GameObject mRewardReview;
        //滑动控件
        private LoopVerticalScrollRect mRewardReviewScroll;
        /// <summary>
        /// Hides the reward preview again. The listener is removed in OnDestroy.
        /// </summary>
        private CButton mRewardReviewCloseBtn;

        public ItemExchangeUI(GameObject go) : base(go)
        {
        }

        //初始化
        public override void OnStart()
        {
            base.OnStart();

            // Data is queried before the callback is registered. The first fill below reads
            // mExchangeRecord.Data directly, so rows loaded by then still appear. Later changes
            // arrive through OnRecordChange.
            mExchangeRecord = new ExchangeRecord();
            mExchangeRecord.QueryData();
            mExchangeRecord.RegistCallback(OnRecordChange);

            mTitleBg = GetChild<CRawImage>("TitleBg");
            if(mTitleBg != null)
            {
                API.UITools.SetRawImage(mTitleBg, ResourceDefine.ChinaActivityTexPath, "WelfareTitle", "default");
            }

            mBg = GetChild<CRawImage>("Bg");
            if(mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.ChinaActivityTexPath, "ActivityBackground", "default");
            }

            mScroll = GetChild<LoopVerticalScrollRect>("Scroll");
            if (mScroll != null)
            {
                // The same event IDs are removed in OnDestroy. Both lists have to stay in step, or
                // handlers remain attached to the scroll.
                mScroll.SetCellClass<ItemExchangeScrollItem>();
                mScroll.AddEventListener(ItemExchangeScrollItem.OnExchangeEventID, OnBubbleEventHandler);  //监听按钮事件

                // The cells re-bubble pointer events, and the handlers below pass them to the
                // scroll rect, so a drag that starts on a cell still scrolls the list.
                mScroll.AddEventListener(ItemExchangeScrollItem.OnBeginDragEventID, OnBeginDragEvent);
                mScroll.AddEventListener(ItemExchangeScrollItem.OnEndDragEventID, OnEndDragEvent);
                mScroll.AddEventListener(ItemExchangeScrollItem.OnDragEventID, OnDragEvent);
                mScroll.AddEventListener(ItemExchangeScrollItem.OnScrollEventID, OnScrollEvent);

                // The scroll receives a new ArrayList copied from Data. Later changes to the
                // record need another fill to show up.
                ArrayList list = new ArrayList(mExchangeRecord.Data);
                mScroll.SetObjectsToFill(list);
                mScroll.RefillCells();
            }

            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_EXCHANGE_SUCCEED, OnCustom);

            //奖励预览界面
            mRewardReview = GetChild("RewardReview");
            if(mRewardReview != null)
            {
                // Stays hidden until an exchange click fills and opens it.
                mRewardReview.SetActive(false);
            }
            mRewardReviewScroll = GetChild<LoopVerticalScrollRect>("RewardReview/Scroll");
            if(mRewardReviewScroll != null)
            {
                mRewardReviewScroll.SetCellClass<ActivityAwardLoopScrollItem>();
            }
            mRewardReviewCloseBtn = GetChild<CButton>("RewardReview/btnClose");
            if(mRewardReviewCloseBtn != null)
            {
                mRewardReviewCloseBtn.onClick.AddListener(OnRewardReviewCloseClick);
            }
        }

        /// <summary>
        /// The payload starts at index 2. The int read there is used as a row key for
        /// GetExchangeDataByRow. If the row, the serializer or the exchange info is missing,
        /// nothing is shown.
        /// </summary>
        public void OnCustom(VarStore args)
        {
            int index = 2;
            int taskID = args.GetInt(index++);

            if(mExchangeRecord != null)
            {
                ExchangeItemData itemData = mExchangeRecord.GetExchangeDataByRow(taskID);
                if(itemData != null)
                {
                    ExChangeInfoSerializer serializer = API.Serial.GetXmlSerializer<ExChangeInfoSerializer>();
                    if(serializer != null)
                    {
                        ExChangeInfo awardInfo = serializer.GetExChangeInfo(itemData.ExchangeID);
                        if(awardInfo != null)
                        {
                            List<string> dataIDList = new List<string>();
                            dataIDList.Add(awardInfo.ExChangeAId);
                            // The award panel receives a single-element list that holds the
                            // exchange's ExChangeAId.
                            API.CommonUI.ShowAwardPanel(dataIDList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For UPDATE the row count is unchanged, so RefreshCells redraws the existing cells. Every
        /// other mode rebuilds the snapshot and refills, because rows may have been added or
        /// removed.
        /// </summary>
        private void OnRecordChange(RecordMode mode, Record<ExchangeItemData> record, ExchangeItemData item, int row)
        {
            if(mode == RecordMode.UPDATE)
            {
                if(mScroll != null)
                {
                    mScroll.RefreshCells();
                }
            }
            else
            {
                if (mScroll != null)
                {
                    ArrayList list = new ArrayList(mExchangeRecord.Data);
                    mScroll.SetObjectsToFill(list);
                    mScroll.RefillCells();
                }
            }
        }

        //打开界面时调用
        public override void Open(VarStore store)
        {
            base.Open(store);
        }

        public override void Close()
        {
            base.Close();
        }

        /// <summary>
        /// Destroys the record and nulls it first, so a late OnRecordChange or OnCustom call finds
        /// it null and skips its work.
        /// </summary>
        public override void OnDestroy()
        {
            if(mExchangeRecord != null)
            {
                mExchangeRecord.Destory();
                mExchangeRecord = null;
            }
            if(mScroll != null)
            {
                mScroll.ClearCells();
                mScroll.RemoveEventListener(ItemExchangeScrollItem.OnExchangeEventID, OnBubbleEventHandler);

                mScroll.RemoveEventListener(ItemExchangeScrollItem.OnBeginDragEventID, OnBeginDragEvent);
                mScroll.RemoveEventListener(ItemExchangeScrollItem.OnEndDragEventID, OnEndDragEvent);
                mScroll.RemoveEventListener(ItemExchangeScrollItem.OnDragEventID, OnDragEvent);
                mScroll.RemoveEventListener(ItemExchangeScrollItem.OnScrollEventID, OnScrollEvent);

                mScroll = null;
            }
            if (mRewardReviewCloseBtn != null)
            {
                mRewardReviewCloseBtn.onClick.RemoveListener(OnRewardReviewCloseClick);
                mRewardReviewCloseBtn = null;
            }

            mRewardReview = null;
            mRewardReviewScroll = null;
            mBg = null;
            
            base.OnDestroy();
        }

        /// <summary>
        /// This handler and the three below expect a PointerEventData in slot 0 of the event data.
        /// If the slot is missing or holds another type, the event is dropped.
        /// </summary>
        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                UnityEngine.EventSystems.PointerEventData pData = be.data.GetObject(0) as UnityEngine.EventSystems.PointerEventData;
                if (pData != null && mScroll != null)
                {
                    mScroll.OnBeginDrag(pData);
                }
            }
        }

        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                UnityEngine.EventSystems.PointerEventData pData = be.data.GetObject(0) as UnityEngine.EventSystems.PointerEventData;
                if (pData != null && mScroll != null)
                {
                    mScroll.OnEndDrag(pData);
                }
            }
        }

        public void OnDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                UnityEngine.EventSystems.PointerEventData pData = be.data.GetObject(0) as UnityEngine.EventSystems.PointerEventData;
                if (pData != null && mScroll != null)
                {
                    mScroll.OnDrag(pData);
                }
            }
        }

        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                UnityEngine.EventSystems.PointerEventData pData = be.data.GetObject(0) as UnityEngine.EventSystems.PointerEventData;
                if (pData != null && mScroll != null)
                {
                    mScroll.OnScroll(pData);
                }
            }
        }

        private void OnRewardReviewCloseClick()
        {
            if(mRewardReview != null)
            {
                mRewardReview.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Builds the preview from the clicked row. It gets the exchange info by ExchangeID and
        /// converts its single ExChangeAId into AwardItemData entries through
        /// AwardItemCellDataModel. It then shows the preview and refills its scroll. If any lookup
        /// fails, the preview stays as it was.
        /// </summary>
        public void OnBubbleEventHandler(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                ExchangeItemData itemData = be.data.GetObject() as ExchangeItemData;
                if (itemData != null)
                {
                    ExChangeInfoSerializer serializer = API.Serial.GetXmlSerializer<ExChangeInfoSerializer>();
                    if(serializer != null)
                    {
                        ExChangeInfo awardInfo = serializer.GetExChangeInfo(itemData.ExchangeID);
                        if(awardInfo != null)
                        {
                            List<string> dataIDList = new List<string>();
                            dataIDList.Add(awardInfo.ExChangeAId);
                            List<AwardItemData> itemList = new List<Model.AwardItemData>();
                            AwardItemCellDataModel.GetAwardItemCellData(dataIDList, ref itemList, false);
                            if(mRewardReview != null)
                            {
                                mRewardReview.gameObject.SetActive(true);
                            }
                            if(mRewardReviewScroll != null)
                            {
                                mRewardReviewScroll.SetObjectsToFill(new ArrayList(itemList));
                                mRewardReviewScroll.RefillCells();
                            }
                        }
                    }
                }
            }
        }
    }
}
