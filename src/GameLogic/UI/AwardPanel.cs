/*
 * Shows a scrollable list of award cells. OnStart wires the mask and close button to one close
 * handler and binds the loop scroll view to AwardItemCell, OnShow refills the view from the first
 * VarStore entry, and OnDestroy removes both listeners and clears the cells. Either button
 * dispatches UIEVENT_CLOSE rather than hiding the panel itself, so closing is left to whoever
 * listens for that event.
 */
using UnityEngine;
using Civilization.Core.Interface;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using System.Collections.Generic;
using System.Collections;
using Civilization.Core.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;


namespace Civilization.GameLogic.UI
{
	public class AwardPanel:IPanel
    {
        CButton mMask;
        LoopVerticalScrollRect loopVerticalScrollRect;
        CButton CloseBtn;


        public AwardPanel() : base("AwardPanel", true){
        }

        public override void OnStart() {
			mMask = GetChild<CButton>("Mask");
			mMask.onClick.AddListener(OnCloseHandler);

            CloseBtn = GetChild<CButton>("btnClose");
            CloseBtn.onClick.AddListener(OnCloseHandler);

            loopVerticalScrollRect = GetChild<LoopVerticalScrollRect>("LoopVerticalScrollRect");
            loopVerticalScrollRect.SetCellClass<AwardItemCell>();

        }
        void OnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        public override void OnShow(VarStore varStore = null)
        {
            if (null != varStore)
            {
                if (varStore.GetCount() > 0)
                {
                    // Slot 0 must hold a List<AwardItemCellData>; any other type yields null, so
                    // SetObjectsToFill is skipped while ClearCells and RefillCells(0) still run.
                    List<AwardItemCellData> templist = varStore.GetObject(0) as List<AwardItemCellData>;
                    if (null != loopVerticalScrollRect)
                    {
                        loopVerticalScrollRect.ClearCells();
                        if (null != templist)
                            loopVerticalScrollRect.SetObjectsToFill(new ArrayList(templist));
						loopVerticalScrollRect.RefillCells(0);
                    }
                }
            }

            // Reached even when varStore is null or empty; in that case ClearCells is never
            // called, so the view keeps whatever cells it already had.
            base.OnShow();
        }

		public override void OnHide()
		{
			base.OnHide ();
		}

		public override void OnDestroy()
		{
			if (null != mMask)
			{
				mMask.onClick.RemoveListener (OnCloseHandler);
				mMask = null;
			}
            if (null != CloseBtn)
            {
                CloseBtn.onClick.RemoveListener(OnCloseHandler);
                CloseBtn = null;
            }
            if (null != loopVerticalScrollRect)
            {
                loopVerticalScrollRect.ClearCells();
                loopVerticalScrollRect = null;
            }

			base.OnDestroy ();
		}
    }
}
