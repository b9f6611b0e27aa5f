/*
 * Drives a scrolling list of ResItem entries. OnStart binds the scroll view to
 * ResearchSubViewScrollItem cells. Open and FreshData load a List<ResItem> from slot 0 of the
 * VarStore, and Close clears the cells and resets paging. Dragging toward the list end bubbles
 * RequestNewPageDataEvent to ask for the next page of 20. A cell's go-button event is passed
 * upward and also moves the selection to that cell.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class ResearchPanelSubView : ISubUI
    {
        /// <summary>
        /// Last page requested, starting at 0; Close resets it so a reopened panel pages from the
        /// start.
        /// </summary>
        private int mQueryPage = 0;

        /// <summary>
        /// Bubbled with a single int, the page number just advanced to.
        /// </summary>
        public const int RequestNewPageDataEvent = 30009;

        CText mTargetName;

        LoopVerticalScrollRect mLoopVerticalScrollRect;
        Button mCloseBtn;

        public ResearchPanelSubView(GameObject go) : base(go) { }

        public override void OnStart()
        {
            
            base.OnStart();

            mTargetName = GetChild<CText>("Tgrget/TgrgetName");
            mLoopVerticalScrollRect = GetChild<LoopVerticalScrollRect>("Scroll");
            if (mLoopVerticalScrollRect != null)
            {
                mLoopVerticalScrollRect.SetCellClass<ResearchSubViewScrollItem>();
                mLoopVerticalScrollRect.SetNewEndDelegate(DragNewEndItem);
                // OnDestroy removes this listener using the same event id and handler.
                mLoopVerticalScrollRect.AddEventListener(ResearchSubViewScrollItem.ResearchSubViewScrollItemGoBtnClickEvent, ResearchSubViewScrollItemGoBtnClick);
            }
        }

        public override void Open(VarStore store)
        {
            
            base.Open(store);
            List<ResItem> mResourceItemDatas = store.GetObject(0) as List<ResItem>;
            if (mResourceItemDatas != null && mLoopVerticalScrollRect != null)
            {
                // The list is copied into an ArrayList to fill the scroll view, and RefillCells(0)
                // rebuilds the cells from the first item, whereas FreshData only calls
                // RefreshCells.
                ArrayList al = new ArrayList(mResourceItemDatas);
                mLoopVerticalScrollRect.SetObjectsToFill(al);
                mLoopVerticalScrollRect.RefillCells(0);
            }
        }

        public override void Close()
        {
            mQueryPage = 0;
            if (mLoopVerticalScrollRect != null)
            {
                mLoopVerticalScrollRect.ClearCells();
            }
            base.Close();
        }

        public override void OnDestroy()
        {

            mTargetName = null;
            if (mLoopVerticalScrollRect != null)
            {
                mLoopVerticalScrollRect.RemoveEventListener(ResearchSubViewScrollItem.ResearchSubViewScrollItemGoBtnClickEvent, ResearchSubViewScrollItemGoBtnClick);
                mLoopVerticalScrollRect = null;
            }
            base.OnDestroy();
        }

        public void FreshData(VarStore store)
        {
            List<ResItem> mResourceItemDatas = store.GetObject(0) as List<ResItem>;

            if (mResourceItemDatas != null && mLoopVerticalScrollRect != null)
            {
                ArrayList al = new ArrayList(mResourceItemDatas);
                mLoopVerticalScrollRect.SetObjectsToFill(al);
                mLoopVerticalScrollRect.RefreshCells();
            }
        }

        public void FreshScrollData()
        {
            if (mLoopVerticalScrollRect != null)
            {
                mLoopVerticalScrollRect.RefreshCells();
            }
        }

        void DragNewEndItem(int newItemIndex)
        {
            // Fires once per page boundary: with mQueryPage 0, index 19 does nothing and index 20
            // raises the page to 1 and requests it. The next request then needs index 40, so
            // repeated callbacks within one page send nothing.
            if (newItemIndex >= 20 * (mQueryPage + 1))
            {
                mQueryPage += 1;
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(mQueryPage);
                BubbleEvent bubbleEvent = new BubbleEvent(RequestNewPageDataEvent, store);
                DispatchEvent(bubbleEvent);
            }
        }

        void ResearchSubViewScrollItemGoBtnClick(BubbleEventBase bEvent)
        {
            // The event is bubbled on first. The cell's store holds its data object and then its
            // index, so GetInt(1) reads that index.
            DispatchEvent(bEvent);
            BubbleEvent data = bEvent as BubbleEvent;
            if (data != null && data.data != null)
            {
                int index = data.data.GetInt(1);    //dataindex

                if (mLoopVerticalScrollRect != null)
                {
                    // Cells draw their highlight from Selected in SetData, so the selection is
                    // stored and the cells are refreshed.
                    mLoopVerticalScrollRect.SelectedIndex = index;
                    mLoopVerticalScrollRect.RefreshCells();
                }
            }
        }
    }
}
