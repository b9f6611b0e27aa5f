/*
 * Shows a list of reward items and closes from either the confirm button or the mask. Open expects
 * a List<AwardItemData> at slot 0. It fills the horizontal scroll with that list and also passes
 * converted cell data to the common award panel. Both hide controls share one handler, which
 * raises event 20001 and then closes the panel.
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
using System.Collections.Generic;
using Civilization.GameLogic.Delegate;
using UnityEngine.UI.Extends;
using Civilization.Launch.Delegate;

namespace Civilization.GameLogic.UI
{
    // 奖励
    public class RewardPanelSub : ISubUI
    {
        /// <summary>
        /// Event ID raised through DispatchEvent when the player hides this panel.
        /// </summary>
        public const int RewardPanelSubOnCloseEvent = 20001;
        private LoopHorizontalScrollRect mItemScrollView;
        private Button mHideBtn;
        private CButton mMaskBtn;

        public RewardPanelSub(GameObject go)
            : base(go)
        {

        }

        public override void OnStart()
        {
            base.OnStart();

            // The cell class is set once here; Open only refills the cells.
            mItemScrollView = GetChild<LoopHorizontalScrollRect>("RewardArea/RewardScroll/");
            if (mItemScrollView != null)
            {
                mItemScrollView.SetCellClass<ActivityAwardLoopScrollItem>();
            }

            mHideBtn = GetChild<Button>("BtnSure");
            if (mHideBtn != null)
            {
                // Both hide listeners are added here and removed in OnDestroy.
                mHideBtn.onClick.AddListener(OnHideBtnClick);
            }

            mMaskBtn = GetChild<CButton>("Mask");
            if (mMaskBtn != null)
            {
                mMaskBtn.onClick.AddListener(OnHideBtnClick);
            }

        }

        public override void Open(VarStore store)
        {
            base.Open(store);

            if (store != null && store.GetCount() > 0)
            {
                List<AwardItemData> itemDatas = store.GetObject(0) as List<AwardItemData>;
                // A null store entry, a list of the wrong type (the as cast yields null) or an
                // empty list leaves both the scroll and the award panel untouched.
                if (itemDatas != null && itemDatas.Count > 0)
                {
                    if (mItemScrollView != null)
                    {
                        mItemScrollView.SetObjectsToFill(new ArrayList(itemDatas));
                        mItemScrollView.RefillCells();
                    }

                    // 在通用界面显示（可领取页签会显示在通用界面）
                    List<AwardItemCellData> testCellData = new List<AwardItemCellData>();
                    for (int i = 0; i < itemDatas.Count; i++)
                    {
                        AwardItemData item = itemDatas[i];
                        if (item !=null)
                        {
                            // Null entries are skipped. itemType is cast by number into
                            // AwardItemCellData.ItemType, so the two types must keep matching
                            // values; the last field is left empty.
                            AwardItemCellData itemCellData = new AwardItemCellData(item.ItemID, (AwardItemCellData.ItemType)item.itemType, item.ItemResPath, item.ItemDesc, item.ItemCount, string.Empty);
                            testCellData.Add(itemCellData);
                        }
                    }
                    API.CommonUI.ShowAwardPanel(testCellData);
                }
            }
           
        }

        public override void Close()
        {
            base.Close();
        }
        public override void OnDestroy()
        {
            if (mItemScrollView != null)
            {
                mItemScrollView.ClearCells(false);
                mItemScrollView = null;
            }

            if (mHideBtn != null)
            {
                mHideBtn.onClick.RemoveListener(OnHideBtnClick);
                mHideBtn = null;
            }

            if (mMaskBtn != null)
            {
                mMaskBtn.onClick.RemoveListener(OnHideBtnClick);
                mMaskBtn = null;
            }

            base.OnDestroy();
        }

        private void OnHideBtnClick()
        {
            // The close event is dispatched before Close runs.
            BubbleEvent bubbleEvent = new BubbleEvent(RewardPanelSubOnCloseEvent);
            DispatchEvent(bubbleEvent);
            Close();
        }
    }
}
