/*
 * A panel that lists armies in a recycling scroll. Picking one moves the world map to that army's
 * coordinates and passes the selection up as CLICK_SELECTEARMY. OnStart binds the close button,
 * the scroll's cell class and the selection event. OnShow fills the scroll from a list passed in
 * the VarStore, and OnDestroy removes both bindings.
 */
namespace Civilization.GameLogic.UI
{
    using Civilization.Core.Event;
    using Civilization.Core.Interface;
    using Civilization.Core.Var;
    using Civilization.Launch.Delegate;
    using Civilization.Launch.Event;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine.UI.Extends;
    using UnityEngine;
    using UnityEngine.UI;

    public class FightNoticePanel : IPanel
    {
        #region PanelDefine
        public const int CLICK_SELECTEARMY = 1001;
        public const int CLICK_CLEARFIGHTNOTICE = 1101;
       
        #endregion
        private Button mCloseBtn;

        private LoopScrollRect mScrollArmy;
        

        public FightNoticePanel() : base("FightNoticePanel", true)
        {
            
        }

        #region functions
        public override void OnStart()
        {
            mCloseBtn = GetChild<Button>("UI/CloseBtn");
            mCloseBtn.onClick.AddListener(OnClickCloseBtnHandler);

            mScrollArmy = GetChild<LoopScrollRect>("UI/ArmyList");
            mScrollArmy.SetCellClass<FightArmyLoopScrollItem>();
            mScrollArmy.SelectedIndex = 0;
            // FightArmyLoopScrollItem cells bubble this id with their item data at index 0.
            mScrollArmy.AddEventListener(FightArmyLoopScrollItem.ChooseArmyPanel_ChooseArmy, OnSelectedArmy);
        }

        private void OnSelectedArmy(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                FightArmyItemData itemData = evt.data.GetObject(0) as FightArmyItemData;
                // The world map gets the army's nDataX and nDataY as two ints. The incoming
                // evt.data, not this new store, is what gets forwarded with CLICK_SELECTEARMY.
                varStore.AddInt(itemData.nDataX);
                varStore.AddInt(itemData.nDataY);
                API.Event.Send(Civilization.Launch.Event.EventDefine.WorldMap_GotoCityByPos, varStore);
                DispatchEvent(new UIEvent(CLICK_SELECTEARMY, evt.data));
            }
        }
        #endregion

        public override void OnShow(VarStore varStore)
        {
            // The base gets null instead of the caller's store. varStore itself must be non-null
            // and hold the list at index 0.
            base.OnShow(null);

            List<FightArmyItemData> dataList = varStore.GetObject(0) as List<FightArmyItemData>;
            // A null list leaves the cells from the previous show in place.
            if (dataList != null)
            {
                SetArmyInfo(dataList);
            }
        }

        public void SetArmyInfo(List<FightArmyItemData> list)
        {
            // The list is copied into a new ArrayList, and RefreshCells redraws the cells already
            // on screen with the new data.
            mScrollArmy.SetObjectsToFill(new ArrayList(list));
            mScrollArmy.RefreshCells();
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// The bindings are dropped here rather than in OnHide, so they stay active across hide and
        /// show cycles.
        /// </summary>
        public override void OnDestroy()
        {
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickCloseBtnHandler);
                mCloseBtn = null;
            }
            if (mScrollArmy != null)
            {
                mScrollArmy.RemoveEventListener(FightArmyLoopScrollItem.ChooseArmyPanel_ChooseArmy, OnSelectedArmy);
                mScrollArmy = null;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Asks the parent to hide this panel.
        /// </summary>
        private void OnClickCloseBtnHandler()
        {
            DispatchEvent(new UIEvent(UIEventType.UI_HIDE, null));
        }

        private void OnClickBtnChuZhengHandler()
        {
        }
    }
}
