/*
 * Lists the world trend eras in a looping vertical scroll that opens at the era in progress, and
 * passes the cells' claim requests and the close button upward as events. OnStart must run before
 * SetTrendList, which builds the list, and before RefreshItems, which redraws it in place.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The eras of the world trend, one WorldTrendCell each. A cell's claim is passed on as
    /// CLICK_RECEIVE with the era index; the close button asks to close with 99001.
    /// </summary>
    public class WorldTrendPanel : IPanel
    {
        public const int CLICK_RECEIVE = 1001;

        private Button mCloseBtn;
        private LoopVerticalScrollRect mTrendScroll;

        public WorldTrendPanel() : base("WorldTrendPanel", true)
        {
        }

        public override void OnStart()
        {
            mCloseBtn = GetChild<Button>("UIFrame/CloseBtn");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnClickClose);
            }
            mTrendScroll = GetChild<LoopVerticalScrollRect>("UIFrame/TrendScroll");
            if (mTrendScroll != null)
            {
                mTrendScroll.SetCellClass<WorldTrendCell>();
                // Cells raise event type 1 when claimed, and OnClickReceive forwards it.
                mTrendScroll.AddEventListener(1, OnClickReceive);
            }
            // Here the base start runs after the children are wired.
            base.OnStart();
        }

        /// <summary>
        /// Shows the eras and scrolls to the one in progress.
        /// </summary>
        public void SetTrendList(List<WorldTrendHelper.TrendCellData> list)
        {
            if (mTrendScroll == null || list == null)
            {
                return;
            }
            // The first era in state Now is chosen, or 0 if there is none; e.g. states Past, Past,
            // Now, Future give index 2.
            int nowIndex = 0;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].mAgeState == WorldTrendHelper.AgeState.Now)
                {
                    nowIndex = i;
                    break;
                }
            }
            // The eras are copied into a new ArrayList. The index is set before RefillCells so
            // that the rebuilt list opens on the current era.
            mTrendScroll.ClearCells();
            mTrendScroll.SetObjectsToFill(new ArrayList(list));
            mTrendScroll.SelectedIndex = nowIndex;
            mTrendScroll.RefillCells();
        }

        /// <summary>
        /// Redraws the cells from their data, after a claim or new alliance counts.
        /// </summary>
        public void RefreshItems()
        {
            if (mTrendScroll != null)
            {
                mTrendScroll.RefreshCells();
            }
        }

        private void OnClickReceive(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                // The cell's data is forwarded unchanged; events without data are dropped.
                DispatchEvent(new BubbleEvent(CLICK_RECEIVE, evt.data));
            }
        }

        private void OnClickClose()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        public override void OnDestroy()
        {
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickClose);
                mCloseBtn = null;
            }
            if (mTrendScroll != null)
            {
                // Cells are cleared before their event listener is removed.
                mTrendScroll.ClearCells();
                mTrendScroll.RemoveEventListener(1, OnClickReceive);
                mTrendScroll = null;
            }
            base.OnDestroy();
        }
    }
}
