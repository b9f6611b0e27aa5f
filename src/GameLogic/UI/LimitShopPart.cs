/*
 * Shows the limited-time exchange list and a reward preview popup. OnStart wires the vertical list
 * of OperateActivityLoopScrollItem cells and the popup's close controls, and FreshData replaces
 * the list contents. Buy and icon clicks from list cells are re-dispatched unchanged to this
 * part's listeners. An icon click also parses the clicked LimitShopData's ItemID string into award
 * entries and opens the popup to show them. OnDestroy removes the listeners that OnStart added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 兑换商店限时兑换界面
    /// </summary>
    //vi_class
    public class LimitShopPart : ISubUI //vi_class
    {
        //限时兑换商店
        private LoopVerticalScrollRect mLoopVerticalScrollRect;

        //奖励展示界面
        private GameObject mRewardReview;
        /// <summary>
        /// The popup's list, with ActivityAwardLoopScrollItem cells. It is filled only in
        /// IconBtnClick.
        /// </summary>
        private LoopVerticalScrollRect mRewardReviewScroll;
        private CButton mRewardReviewCloseBtn;
        /// <summary>
        /// The popup background, which closes the popup the same way the close button does.
        /// </summary>
        private CButton mCloseBg;

        public LimitShopPart(GameObject obj)
            : base(obj, 0)
        { }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void OnStart()//vi_func
        {
            base.OnStart();

            // Every child lookup is null-checked before wiring, so a missing child only disables
            // that feature.
            this.mLoopVerticalScrollRect = GetChild<LoopVerticalScrollRect>("LoopVerticalScrollRect");
            if (this.mLoopVerticalScrollRect != null)
            {
                this.mLoopVerticalScrollRect.SetCellClass<OperateActivityLoopScrollItem>();
                this.mLoopVerticalScrollRect.AddEventListener(OperateActivityLoopScrollItem.OperateActivityLoopScrollItemBuyClick,BuyBtnClick);
                this.mLoopVerticalScrollRect.AddEventListener(OperateActivityLoopScrollItem.OperateActivityLoopScrollItemIconClick,IconBtnClick);
            }

            mRewardReview = GetChild("RewardReview");
            mRewardReviewScroll = GetChild<LoopVerticalScrollRect>("RewardReview/Scroll");
            if (mRewardReviewScroll != null)
            {
                this.mRewardReviewScroll.SetCellClass<ActivityAwardLoopScrollItem>();
            }
            mRewardReviewCloseBtn = GetChild<CButton>("RewardReview/btnClose");
            if (mRewardReviewCloseBtn != null)
            {
                this.mRewardReviewCloseBtn.onClick.AddListener(OnRewardReviewCloseClick);
            }
            mCloseBg = this.GetChild<CButton>("RewardReview/Bg");
            if (mCloseBg != null)
            {
                this.mCloseBg.onClick.AddListener(OnRewardReviewCloseClick);
            }
        }

        public override void Open(VarStore store = null)//vi_func
        {
            base.Open(store);
        }

        public override void Close()//vi_func
        {
            base.Close();
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public override void OnDestroy()//vi_func
        {
            if (this.mLoopVerticalScrollRect != null)
            {
                this.mLoopVerticalScrollRect.RemoveEventListener(OperateActivityLoopScrollItem.OperateActivityLoopScrollItemBuyClick,BuyBtnClick);
                this.mLoopVerticalScrollRect.RemoveEventListener(OperateActivityLoopScrollItem.OperateActivityLoopScrollItemIconClick,IconBtnClick);
                this.mLoopVerticalScrollRect.ClearCells(false);
                this.mLoopVerticalScrollRect = null;
            }

            if (this.mRewardReviewCloseBtn != null)
            {
                this.mRewardReviewCloseBtn.onClick.RemoveListener(OnRewardReviewCloseClick);
                this.mRewardReviewCloseBtn = null;
            }
            this.mRewardReview = null;
            this.mRewardReviewScroll = null;
            if (mCloseBg != null)
            {
                this.mCloseBg.onClick.RemoveListener(OnRewardReviewCloseClick);
                mCloseBg = null;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Only hides the popup. Its list keeps its cells until the next icon click clears and
        /// refills it.
        /// </summary>
        private void OnRewardReviewCloseClick()
        {
            if (mRewardReview != null)
            {
                this.mRewardReview.gameObject.SetActive(false);
            }
        }

        //购买按钮
        private void BuyBtnClick(BubbleEventBase bEvent)
        {
            // Forwards the cell's event object unchanged, so parents receive the original ID and
            // data.
            this.DispatchEvent(bEvent);
        }

        private void IconBtnClick(BubbleEventBase bEvent)
        {
            // Dispatched before parsing, so parent listeners see every icon click, even when its
            // data is not LimitShopData.
            this.DispatchEvent(bEvent);

            var ev = bEvent as BubbleEvent;
            if (ev != null)
            {
                var data = ev.data.GetObject(0) as LimitShopData;
                if (data != null)
                {
                    // ItemID is read as a flat comma-separated list in groups of three: id, count
                    // and bind flag. For example, "a,2,true,b,1,false" gives two entries, (a, 2,
                    // true) and (b, 1, false). An unparsable count becomes 0 and an unparsable
                    // flag becomes false.
                    string[] itemStrs = API.StringHelper.Split(data.ItemID, ',', StringSplitOptions.RemoveEmptyEntries);
                    List<LimitItem> itemIds = new List<LimitItem>();
                    int i = 0;
                    while (i < itemStrs.Length)
                    {
                        LimitItem itemId = new LimitItem();
                        itemId.itemID = itemStrs[i++];
                        itemId.num = API.StringHelper.IntParse(itemStrs[i++], 0);
                        itemId.bBind = API.StringHelper.BoolParse(itemStrs[i++], false);
                        itemIds.Add(itemId);
                    }
                    List<AwardItemData> ItemList = new List<AwardItemData>();
                    for (int j = 0; j < itemIds.Count; j++)
                    {
                        LimitItem item = itemIds[j];
                        // Each entry's id and count are appended to the same ItemList, and the
                        // bind flag is not used here.
                        AwardItemCellDataModel.GetAwardItemCellData(item.itemID, item.num, ref ItemList);
                    }

                    if (mRewardReview != null)
                    {
                        mRewardReview.gameObject.SetActive(true);
                    }
                    if (mRewardReviewScroll != null)
                    {
                        // Clearing first means the popup shows only the clicked row's rewards.
                        mRewardReviewScroll.ClearCells(false);
                        this.mRewardReviewScroll.SetObjectsToFill(new ArrayList(ItemList));
                        this.mRewardReviewScroll.RefreshCells();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the list and refills it from a new ArrayList copy, so later changes to the
        /// caller's list show only after another FreshData call.
        /// </summary>
        public void FreshData(List<LimitShopData> data)
        {
            if (this.mLoopVerticalScrollRect != null)
            {
                this.mLoopVerticalScrollRect.ClearCells(false);
                this.mLoopVerticalScrollRect.SetObjectsToFill(new ArrayList(data));
                this.mLoopVerticalScrollRect.RefreshCells();
            }
        }

        /// <summary>
        /// 此类仅作为中转使用
        /// </summary>
        public class LimitItem
        {
            /// <summary>
            /// One parsed id, count and bind triple from ItemID, held between parsing and the award
            /// lookup.
            /// </summary>
            public string itemID;
            public int num;
            public bool bBind;
        }
    }
}
