/*
 * Shows one rank-challenge reward tier as a row in a looping scroll list. The row has a numbered
 * badge sprite picked from the row's index, a text label, and a nested horizontal scroll of award
 * items built from the tier's reward ID. Init finds the child widgets and subscribes to the nested
 * scroll's drag and scroll events, and SetData fills the widgets from a RankChaRewardData. Each
 * nested drag or scroll event is re-dispatched under this row's own event IDs, and Destroy clears
 * the nested cells and removes the same four listeners. RankChaRewardData pairs the reward record
 * with the text the row displays.
 */
using Civilization.GameLogic.Xml.Serializer;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Value object handed to SetData, holding the reward record and the label text shown beside
    /// the badge.
    /// </summary>
    public class RankChaRewardData
    {

        public DRankChallengeRewardInfo rewardInfo;
        public string content;

        public RankChaRewardData(DRankChallengeRewardInfo info, string c)
        {
            rewardInfo = info;
            content = c;
        }

    }

    public class RankRewardScrollItem : ScrollCellBase
    {

        /// <summary>
        /// Event IDs this row uses when re-raising the nested scroll's events, so code above the
        /// row can tell begin, end, drag and scroll apart.
        /// </summary>
        public const int OnBeginDragEventID = 20003;
        public const int OnEndDragEventID = 20004;
        public const int OnDragEventID = 20005;
        public const int OnScrollEventID = 20006;

        private CImage mQualityLvl;

        private CText mQuality;

        private LoopHorizontalScrollRect mScrollRect;

        private RankChaRewardData mVal;

        public override void Init()
        {

            mQualityLvl = this.GetChild<CImage>("imgQuality/imgLvl");
            mQuality = this.GetChild<CText>("Quality");
            mScrollRect = this.GetChild<LoopHorizontalScrollRect>("AwardScroll");
            if (mScrollRect != null)
            {
                // Cells of the nested scroll are ChallAwardItem instances, which receive the
                // AwardItemCellData built in GetRewardList.
                mScrollRect.SetCellClass<ChallAwardItem>();
                mScrollRect.AddEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
                mScrollRect.AddEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
                mScrollRect.AddEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
                mScrollRect.AddEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);
            }
        }
        /// <summary>
        /// A value that is not a RankChaRewardData returns early, leaving whatever the row showed
        /// before.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);
            RankChaRewardData data = value as RankChaRewardData;
            if (data == null)
                return;

            mVal = data;
            if (mQualityLvl != null)
            {
                // The badge name is the prefix plus index + 1, so index 0 gives "UI_Welfare_Num_1"
                // and index 2 gives "UI_Welfare_Num_3".
                string strSpName = API.StringHelper.StringBuilder("UI_Welfare_Num_", (index + 1));
                mQualityLvl.ChangeSprite(strSpName);
                // The image is resized to the new sprite's own size because badges for different
                // numbers can differ in size.
                mQualityLvl.SetNativeSize();
            }
            if (mQuality != null)
            {
                mQuality.text = mVal.content;
            }
            if (mScrollRect != null && data.rewardInfo != null)
            {
                // The numeric reward ID is turned into a string because GetRewardList and
                // API.CommonUI.GetAward work with award strings.
                var rewardList = GetRewardList(data.rewardInfo.RewardID.ToString());
                if (rewardList != null)
                {
                    // Old cells are cleared first so awards from a tier this recycled row showed
                    // earlier do not remain mixed in.
                    mScrollRect.ClearCells();
                    mScrollRect.SetObjectsToFill(new System.Collections.ArrayList(rewardList));
                }


            }
        }

        /// <summary>
        /// Wraps the single award string in a one-element list for API.CommonUI.GetAward, which
        /// fills rewardList by ref. A null or empty string returns null, and SetData then leaves
        /// the nested scroll untouched.
        /// </summary>
        List<AwardItemCellData> GetRewardList(string strAward)
        {
            if (!string.IsNullOrEmpty(strAward))
            {
                var temp = new List<string>();
                temp.Add(strAward);
                var rewardList = new List<AwardItemCellData>();
                API.CommonUI.GetAward(temp, ref rewardList);

                return rewardList;
            }
            return null;
        }

        /// <summary>
        /// Re-raises the nested scroll's event with the same data under OnBeginDragEventID. Events
        /// that are not BubbleEvent or carry no data are dropped; the three handlers below follow
        /// the same pattern.
        /// </summary>
        public void OnBeginDragEvent(Launch.Event.BubbleEventBase bEvent)
        {
            var realEvent = bEvent as Launch.Event.BubbleEvent;
            if (realEvent != null && realEvent.data != null)
            {
                var newEvent = new Launch.Event.BubbleEvent(OnBeginDragEventID, realEvent.data);
                DispatchEvent(newEvent);
            }
        }


        public void OnEndDragEvent(Launch.Event.BubbleEventBase bEvent)
        {
            var realEvent = bEvent as Launch.Event.BubbleEvent;
            if (realEvent != null && realEvent.data != null)
            {
                var newEvent = new Launch.Event.BubbleEvent(OnEndDragEventID, realEvent.data);
                DispatchEvent(newEvent);
            }
        }

        public void OnDragEvent(Launch.Event.BubbleEventBase bEvent)
        {
            var realEvent = bEvent as Launch.Event.BubbleEvent;
            if (realEvent != null && realEvent.data != null)
            {
                var newEvent = new Launch.Event.BubbleEvent(OnDragEventID, realEvent.data);
                DispatchEvent(newEvent);
            }
        }

        public void OnScrollEvent(Launch.Event.BubbleEventBase bEvent)
        {
            var realEvent = bEvent as Launch.Event.BubbleEvent;
            if (realEvent != null && realEvent.data != null)
            {
                var newEvent = new Launch.Event.BubbleEvent(OnScrollEventID, realEvent.data);
                DispatchEvent(newEvent);
            }
        }

        /// <summary>
        /// Removes exactly the four listeners added in Init, so the nested scroll keeps no handler
        /// on a destroyed row.
        /// </summary>
        public override void Destroy()
        {
            mQualityLvl = null;
            mQuality = null;
            if (mScrollRect != null)
            {
                mScrollRect.ClearCells();
                mScrollRect.RemoveEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
                mScrollRect.RemoveEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
                mScrollRect.RemoveEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
                mScrollRect.RemoveEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);
                mScrollRect = null;
            }
            base.Destroy();
        }
        public override void ClearData()
        {
            base.ClearData();
        }
    }
}
