/*
 * Builds one background cell of a looping scroll list: a background image, a click target and a
 * nested horizontal LoopScrollRect of FormationCampItemCell entries. Init must run before SetData,
 * because SetData uses the child references that Init looks up. SetData sets the inner canvas
 * sorting order and loads the image. It also fills the inner scroll one frame later and finds the
 * outer LoopScrollRect two transforms up. Drag and scroll events from the inner scroll are passed
 * to that outer scroll, so a gesture on the camps also moves the outer list. Destroy removes the
 * listeners that Init added.
 */
using Civilization.Core.Event;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI.Extends;
using UnityEngine.EventSystems;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Bind data for one background cell: a sorting base, a background resource name and the camp
    /// entries shown in the nested scroll.
    /// </summary>
    public class FormatioBGCellData
    {
        public string BGPath;
        public System.Collections.Generic.List<FormatioNGuardCellData> guardCellDataList;
        public int sortingLayer;

        /// <summary>
        /// Stores the list reference as given, so later changes to that list are seen the next time
        /// SetData copies it.
        /// </summary>
        public FormatioBGCellData(int sort, string bgPath, System.Collections.Generic.List<FormatioNGuardCellData> guardCellDList)
        {
            BGPath = bgPath;
            guardCellDataList = guardCellDList;
            sortingLayer = sort;
        }
    }

    /// <summary>
    /// 背景格子
    /// </summary>
    public class FormationBGItemCell : ScrollCellBase
    {

        #region 数据

        protected UnityEngine.UI.CRawImage mBGImg;
        protected CButton mBGBtn;

        #endregion

        protected FormatioBGCellData mFormationBGData;
        /// <summary>
        /// 营帐滚动条格子
        /// </summary>
        protected LoopScrollRect mCampScroll;
        protected UnityEngine.UI.HorizontalLayoutGroup mCampScrollLayoutGroup;
        /// <summary>
        /// 营帐格子层级
        /// </summary>
        protected Canvas mCampCanvas;

        public override void SetData(object value)
        {
            base.SetData(value);

            mFormationBGData = value as FormatioBGCellData;

            if (mFormationBGData != null)
            {
                if (mCampCanvas != null)
                {
                    mCampCanvas.sortingLayerName = "Normal";
                    // The camp canvas draws two orders above the given value in the "Normal"
                    // layer; for example, a sortingLayer of 10 gives order 12.
                    mCampCanvas.sortingOrder = mFormationBGData.sortingLayer + 2;

                }
                if (mBGImg != null)
                {
                    API.UITools.SetRawImage(mBGImg, ResourceDefine.BackgroundPath, mFormationBGData.BGPath);
                }
                if (mCampScroll != null && mFormationBGData.guardCellDataList != null)
                {
                    // The fill is delayed by one frame. The callback checks its fields again
                    // because Destroy may set mCampScroll to null, or a new SetData may replace
                    // the data, before the frame ends.
                    API.NextFrame.Add(1, delegate (VarStore args)
                    {
                        if (mCampScroll == null || mFormationBGData == null || mFormationBGData.guardCellDataList == null) return;
                        // The new ArrayList copies the current elements, so items added to the
                        // source list afterwards are not shown until the next fill.
                        mCampScroll.SetObjectsToFill(new System.Collections.ArrayList(mFormationBGData.guardCellDataList));
                        mCampScroll.RefreshCells();
                    });
                }
            }
            // This runs even when value is not a FormatioBGCellData. Until it has run, the four
            // forwarding handlers below do nothing because mFormationBGScroll is null.
            mFormationBGScroll = transform.parent.parent.GetComponent<LoopScrollRect>();
        }

        public override void Init()
        {
            mBGImg = this.GetChild<UnityEngine.UI.CRawImage>("Bg");
            mBGBtn = this.GetChild<CButton>("ClickBG");
            if (mBGBtn != null)
            {
                mBGBtn.onClick.AddListener(OnClickBG);
            }
            mCampScrollLayoutGroup = this.GetChild<UnityEngine.UI.HorizontalLayoutGroup>("CampScroll/Content");
            mCampScroll = this.GetChild<LoopScrollRect>("CampScroll");
            // Each inner entry is created as a FormationCampItemCell.
            mCampScroll.SetCellClass<FormationCampItemCell>();
            mCampScroll.AddEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, this.OnBeginDragEvent);
            mCampScroll.AddEventListener(LoopScrollRect.END_DRAG_EVENT, this.OnEndDragEvent);
            mCampScroll.AddEventListener(LoopScrollRect.DRAG_EVENT, this.OnDragEvent);
            mCampScroll.AddEventListener(LoopScrollRect.SCROLL_EVENT, this.OnScrollEvent);
            // The Canvas sits on the same CampScroll object, and SetData uses it to raise the
            // camps above the background.
            mCampCanvas = this.GetChild<Canvas>("CampScroll");

        }

        /// <summary>
        /// Undoes Init in reverse. Setting mCampScroll to null here also makes any still pending
        /// next-frame fill from SetData return early.
        /// </summary>
        public override void Destroy()
        {
            if (mCampScroll != null)
            {
                mCampScroll.RemoveEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, this.OnBeginDragEvent);
                mCampScroll.RemoveEventListener(LoopScrollRect.END_DRAG_EVENT, this.OnEndDragEvent);
                mCampScroll.RemoveEventListener(LoopScrollRect.DRAG_EVENT, this.OnDragEvent);
                mCampScroll.RemoveEventListener(LoopScrollRect.SCROLL_EVENT, this.OnScrollEvent);
                mCampScroll.ClearCells(false);
                mCampScroll = null;
            }
            if (mBGBtn != null)
            {
                mBGBtn.onClick.RemoveListener(OnClickBG);
                mBGBtn = null;
            }
            base.Destroy();
        }

        private void OnClickBG()
        {
            // Reports a background click to listeners that handle
            // NewFormationChallengePanel.ClickFormationScrollBG.
            DispatchEvent(new UIEvent(NewFormationChallengePanel.ClickFormationScrollBG));
        }

        private void OnClickClose()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }


        #region  这几个方法的作用，主要是用于 同时可以解决 格子滑动 跟 大包大滑 滑动冲突问题
        /// <summary>
        /// The outer list that holds this cell, found in SetData as the grandparent of this
        /// transform.
        /// </summary>
        protected UnityEngine.UI.Extends.LoopScrollRect mFormationBGScroll;

        //下面这几个方法是背景格子 在滑动的时候，对FormationPackage 滑动的 跳转。


        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {

            // Begins an outer drag with the same pointer data as the inner drag, so both scrolls
            // follow one gesture.
            var bubbleEvent = bEvent as BubbleEvent;

            if (bubbleEvent != null && bubbleEvent.data != null)
            {

                // Slot 0 of the bubble payload is expected to be the PointerEventData; any other
                // payload is ignored.
                var eventData = bubbleEvent.data.GetObject(0) as PointerEventData;

                if (eventData != null)
                {
                    if (mFormationBGScroll != null)
                    {

                        mFormationBGScroll.OnBeginDrag(eventData);

                    }
                }

            }
        }

        /// <summary>
        /// Ends the outer drag so the outer list can settle once the finger is lifted on the camps.
        /// </summary>
        public void OnEndDragEvent(BubbleEventBase bEvent)
        {

            var bubbleEvent = bEvent as BubbleEvent;

            if (bubbleEvent != null && bubbleEvent.data != null)
            {

                var eventData = bubbleEvent.data.GetObject(0) as PointerEventData;

                if (eventData != null)
                {
                    if (mFormationBGScroll != null)
                    {

                        mFormationBGScroll.OnEndDrag(eventData);

                    }
                }

            }
        }

        /// <summary>
        /// Passes each drag step to the outer list; without this, only the inner camps would move.
        /// </summary>
        public void OnDragEvent(BubbleEventBase bEvent)
        {

            var bubbleEvent = bEvent as BubbleEvent;

            if (bubbleEvent != null && bubbleEvent.data != null)
            {

                var eventData = bubbleEvent.data.GetObject(0) as PointerEventData;

                if (eventData != null)
                {
                    if (mFormationBGScroll != null)
                    {

                        mFormationBGScroll.OnDrag(eventData);

                    }
                }
            }

        }

        /// <summary>
        /// Passes scroll-wheel input from the inner list to the outer list in the same way as the
        /// drag events.
        /// </summary>
        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            var bubbleEvent = bEvent as BubbleEvent;

            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                var eventData = bubbleEvent.data.GetObject(0) as PointerEventData;

                if (eventData != null)
                {
                    if (mFormationBGScroll != null)
                    {

                        mFormationBGScroll.OnScroll(eventData);

                    }
                }
            }
        }
        #endregion
    }
}
