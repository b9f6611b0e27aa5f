/*
 * Panel showing a list of RedifInfo rows in a looping scroll under a header of army, power, crop
 * and per-troop figures. Its owner passes a VarStore with the rows and the counts at fixed indexes
 * to OnShow or FreshPanel. Cells bubble jump, three redif and dissolve events, and the panel
 * re-dispatches each one unchanged to its own listeners, as it does for the close button, so the
 * owner does the actual work. The crop button only shows a tip box.
 */
using System.Collections.Generic;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Utils;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class SoliderSourcePanel : IPanel
    {
        public SoliderSourcePanel()
            :base("SoliderSourcePanel",true)
        {

        }
        
        //bind
        private Button mCloseBtn;
        private CText mArmy;
        private CText mPower;
        private CText mCorp;
        private CText mInfantry;
        private CText mCavalry;
        private CText mArcher;

        private CButton mCostCropTipBtn;
        private LoopScrollRect loopScrollRect;
        private RawImage mBg;
        private RawImage mMask;
         /// <summary>
         /// Bg and Mask get the same background image and are optional. mCloseBtn and
         /// loopScrollRect are used without null checks, so the prefab must contain
         /// UIFrame/CloseBtn and SourcePart/Scroll.
         /// </summary>
         public override void OnStart()
        {
            mBg = this.GetChild<RawImage>("Bg");
            if (mBg!=null)
            {
                API.UITools.SetRawImage(mBg,ResourceDefine.BackgroundPath,ViewData.Background_Path);
            }
            
            mMask = this.GetChild<RawImage>("Mask");
            if (mMask!=null)
            {
                API.UITools.SetRawImage(mMask,ResourceDefine.BackgroundPath,ViewData.Background_Path);
            }
            
            mCloseBtn = this.GetChild<Button>("UIFrame/CloseBtn");
            mCloseBtn.onClick.AddListener(OnClickCloseBtnHandler);

            mArmy = this.GetChild<CText>("TopInfo/Army/NumText");
            mPower = this.GetChild<CText>("TopInfo/Power/NumText");
            mCorp = this.GetChild<CText>("TopInfo/Corp/NumText");
            mInfantry = this.GetChild<CText>("TopInfo/Infantry/NumText");
            mCavalry = this.GetChild<CText>("TopInfo/Cavalry/NumText");
            mArcher = this.GetChild<CText>("TopInfo/Archer/NumText");

            mCostCropTipBtn = this.GetChild<CButton>("TopInfo/Corp/Btn");
            if (mCostCropTipBtn!=null)
            {
                mCostCropTipBtn.onClick.AddListener(OnClickCropHandler);
            }
            
            // Each of the five cell events has its own forwarder below, and OnDestroy must remove
            // each one with the same handler.
            loopScrollRect = this.GetChild<LoopScrollRect>("SourcePart/Scroll");
            loopScrollRect.SetCellClass<SoliderSourceCellItem>();
            loopScrollRect.AddEventListener(SoliderSourceCellItem.JUMPTO,OnJumpToHanlder);
            loopScrollRect.AddEventListener(SoliderSourceCellItem.REDIFINF,OnRedifInfHanlder);
            loopScrollRect.AddEventListener(SoliderSourceCellItem.REDIFCAV, OnRedifCavHanlder);
            loopScrollRect.AddEventListener(SoliderSourceCellItem.REDIFARC, OnRedifArcHanlder);
            loopScrollRect.AddEventListener(SoliderSourceCellItem.DISSOLVE, OnDissolveHanlder);
        }

        /// <summary>
        /// OK-only box with the crop tip text, no callbacks and empty custom labels.
        /// </summary>
        private void OnClickCropHandler()
        {
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_CosumingCropTip"),
                MessageBoxType.OK, null, null, null, null,
                string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// The forwarders pass on the cell's event object itself, so the owner receives the
        /// original type and data.
        /// </summary>
        private void OnDissolveHanlder(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        private void OnRedifInfHanlder(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }
        
        private void OnRedifCavHanlder(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }
        
        private void OnRedifArcHanlder(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        private void OnJumpToHanlder(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }
        
        /// <summary>
        /// base.OnShow gets no store; the store goes only to FreshPanel, which does a full rebuild
        /// because fresh defaults to false.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            FreshPanel(varStore);
        }

        /// <summary>
        /// Expected layout: index 0 is the List&lt;RedifInfo&gt;, indexes 1 and 2 hold current and
        /// max army as ints, and 3 holds power. Index 4 is crop cost, 5 to 7 are current and 8 to
        /// 10 max infantry, cavalry and archer as longs, and 11 is an int passed to RefillCells. A
        /// null store leaves the panel unchanged.
        /// </summary>
        public void FreshPanel(VarStore varStore,bool fresh = false)
        {
            if (varStore!=null)
            {
                List<RedifInfo> redifs = varStore.GetObject(0) as List<RedifInfo>;
                int curArmy = varStore.GetInt(1);
                int maxArmy = varStore.GetInt(2);
                long curPower = varStore.GetInt64(3);
                long costCrop = varStore.GetInt64(4);
                long curInfantry = varStore.GetInt64(5);
                long curCavalry = varStore.GetInt64(6);
                long curArcher = varStore.GetInt64(7);
                long maxInfantry = varStore.GetInt64(8);
                long maxCavalry = varStore.GetInt64(9);
                long maxArcher = varStore.GetInt64(10);
                int curType = varStore.GetInt(11);

                if (loopScrollRect!=null)
                {
                    // fresh only redraws existing cells and ignores the list in the store.
                    // Otherwise cells are cleared, the new list is loaded (none if index 0 is not
                    // a List<RedifInfo>) and the scroll is refilled.
                    if (fresh)
                    {
                        loopScrollRect.RefreshCells();
                    }
                    else
                    {
                        loopScrollRect.ClearCells(false);
                        if (redifs!=null)
                        {
                            loopScrollRect.SetObjectsToFill(new System.Collections.ArrayList(redifs));
                        }
                        loopScrollRect.RefillCells(curType);
                    }
                }
                
                // Army shows current over max; for example, 120 and 300 give 120/300. The troop
                // labels show the max values from indexes 8 to 10. These texts are set without
                // null checks, so every TopInfo NumText child must exist.
                mArmy.text = API.StringHelper.StringBuilder(curArmy, "/", maxArmy);
                mPower.text = API.Tools.CurrencyToString(curPower,false);
                mCorp.text = API.UITools.ResCost(costCrop);
                mInfantry.text = API.Tools.CurrencyToString(maxInfantry,false);
                mCavalry.text = API.Tools.CurrencyToString(maxCavalry,false);
                mArcher.text = API.Tools.CurrencyToString(maxArcher,false);
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            mArmy = null;
            mPower = null;
            mCorp = null;
            mInfantry = null;
            mCavalry = null;
            mArcher = null;
            if (mCloseBtn!=null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickCloseBtnHandler);
                mCloseBtn = null;
            }

            if (loopScrollRect!=null)
            {
                loopScrollRect.RemoveEventListener(SoliderSourceCellItem.JUMPTO,OnJumpToHanlder);
                loopScrollRect.RemoveEventListener(SoliderSourceCellItem.REDIFINF,OnRedifInfHanlder);
                loopScrollRect.RemoveEventListener(SoliderSourceCellItem.REDIFCAV, OnRedifCavHanlder);
                loopScrollRect.RemoveEventListener(SoliderSourceCellItem.REDIFARC, OnRedifArcHanlder);
                loopScrollRect.RemoveEventListener(SoliderSourceCellItem.DISSOLVE, OnDissolveHanlder);
                loopScrollRect.ClearCells(false);
                loopScrollRect = null;
            }
            
            if (mCostCropTipBtn!=null)
            {
                mCostCropTipBtn.onClick.RemoveListener(OnClickCropHandler);
                mCostCropTipBtn = null;
            }
            
            base.OnDestroy();
        }

        /// <summary>
        /// The panel does not hide itself; it only dispatches UIEVENT_CLOSE to its listeners.
        /// </summary>
        private void OnClickCloseBtnHandler()
        {
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }
    }
}
