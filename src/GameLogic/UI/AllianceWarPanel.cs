/*
 * Shows a list of alliance-war armies and turns button and cell clicks into panel events for an
 * outside listener. AllianceWarArmyData holds a player name and an army UID.
 * AllianceWarPanel.SetArmyInfo fills the loop scroll with these items, and each
 * AllianceWarArmyLoopScrollItem displays the name. A cell click bubbles event 2001 up to the
 * scroll, and the panel re-dispatches it as CLICK_SELECTEARMY. The close button and the mask both
 * raise CLOSE, and the other two buttons raise CLICK_CHANGEARMY and CLICK_RETREAT. OnStart must
 * run before SetArmyInfo, because the scroll reference is assigned there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Launch.Event;
using Civilization.Core.Interface;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Delegate;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Plain item for one list row. The panel reads nothing from it: the item is only shown by the
    /// cell and passed back through click events.
    /// </summary>
    public class AllianceWarArmyData
    {
        public string strPlayerName;
        public string strArmyInfoUID;

        public AllianceWarArmyData()
        {

        }
        public AllianceWarArmyData(string name, string armyUID)
        {
            strPlayerName = name;
            strArmyInfoUID = armyUID;
        }
    }

    /// <summary>
    /// One row of the army list, created by the loop scroll through SetCellClass. It reports clicks
    /// by bubbling an event instead of calling the panel.
    /// </summary>
    public class AllianceWarArmyLoopScrollItem : ScrollCellBase
    {
        private Button mButton;
        private CPhotoImage mIcon;
        private CText mName;
        /// <summary>
        /// Bubble event id the panel subscribes to on its LoopScrollRect, so cell clicks reach it
        /// through event propagation.
        /// </summary>
        public const int AllianceWarPanel_ChooseArmy = 2001;

        public AllianceWarArmyLoopScrollItem() : base()
        {
        }

        public override void Init()
        {
            // The Button sits on the cell's own GameObject. Without one, the cell displays but
            // never reports clicks.
            mButton = GetComponent<Button>();
            mName = API.UITools.GetChild<CText>("Hero/Component/PlayerName/btnGoTo/txtCityName", gameObject);

            if (mButton != null)
            {
                mButton.onClick.AddListener(OnClickGeneral);
            }
        }
        private void OnClickGeneral()
        {
            // Packs whatever object was last given to SetData, so the listener receives the same
            // row item the list was filled with.
            VarStore vars = VarStore.CreateVarStore();
            vars.AddObject(GetData());
            BubbleEvent eve = new BubbleEvent(AllianceWarPanel_ChooseArmy, vars);
            DispatchEvent(eve);
        }
        public override void Destroy()
        {
            // The listener is removed after base.Destroy, so this order relies on mButton still
            // being usable at that point.
            base.Destroy();
            if (mButton != null)
            {
                mButton.onClick.RemoveListener(OnClickGeneral);
            }
            mName = null;
        }

        public override void SetData(object value)
        {
            // Base data is stored before the type check, so GetData returns the value even when it
            // is not an AllianceWarArmyData.
            base.SetData(value);
            AllianceWarArmyData data = value as AllianceWarArmyData;
            // A wrong or null value is logged and the label keeps whatever text it showed before.
            if (data == null)
            {
                Launch.Helpers.LogHelper.LogError("AllianceWarArmyData is NULL!");
                return;
            }

            if (mName != null)
            {
                mName.text = data.strPlayerName;
            }
        }

    }

    /// <summary>
    /// 联盟战争出发界面
    /// </summary>
    public class AllianceWarPanel : IPanel
    {
        /// <summary>
        /// 发送选择出战部队的消息
        /// </summary>
        public const int CLICK_CHANGEARMY = 1001;

        /// <summary>
        /// 做出战车选择时发送界面消息
        /// </summary>
        public const int CLICK_SELECTEARMY = 1002;

        /// <summary>
        /// 点击回撤
        /// </summary>
        public const int CLICK_RETREAT = 1003;
        
        private Button mCloseBtn;
        private Button mBtnChuZheng;
        private LoopScrollRect mScrollArmy;
        private Button mMask;
        private Button mBtnRetreat;

        /// <summary>
        /// Each handler wired here is removed again in OnDestroy. The mask handler is the only
        /// exception.
        /// </summary>
        public AllianceWarPanel() : base("AllianceWarPanel", true)
        {

        }

        public override void OnStart()
        {
            mCloseBtn = this.GetChild<Button>("UI/CloseBtn");
            mCloseBtn.onClick.AddListener(OnClickCloseBtnHandler);
            mMask = this.GetChild<Button>("Mask");
            mMask.onClick.AddListener(OnClickCloseBtnHandler);
            mBtnChuZheng = this.GetChild<Button>("UI/Btns/BtnChangeArmy");
            mBtnChuZheng.onClick.AddListener(OnClickBtnChangeArmyHandler);
            mScrollArmy = this.GetChild<LoopScrollRect>("UI/ArmyList");
            mScrollArmy.SetCellClass<AllianceWarArmyLoopScrollItem>();
            // The first row starts as the selected one.
            mScrollArmy.SelectedIndex = 0;
            mScrollArmy.AddEventListener(AllianceWarArmyLoopScrollItem.AllianceWarPanel_ChooseArmy, OnSelectedArmy);

            mBtnRetreat = this.GetChild<Button>("UI/Btns/BtnRetreat");
            mBtnRetreat.onClick.AddListener(OnClickRetreat);
        }

        private void OnClickRetreat()
        {
            DispatchEvent(new UIEvent(CLICK_RETREAT));
        }

        /// <summary>
        /// Forwards e.data unchanged. Events that are not BubbleEvent instances are dropped
        /// silently.
        /// </summary>
        private void OnSelectedArmy(BubbleEventBase bEvent)
        {
            BubbleEvent e = bEvent as BubbleEvent;
            if (e != null)
            {
                DispatchEvent(new UIEvent(CLICK_SELECTEARMY,e.data));
            }
        }

        public override void OnShow(VarStore varStore)
        {
            base.OnShow();
        }

        public void SetArmyInfo(List<AllianceWarArmyData> list)
        {
            // The items are copied into a new ArrayList, so later edits to the caller's list show
            // up only after another SetArmyInfo call. RefreshCells then redraws the visible cells
            // from that copy.
            mScrollArmy.SetObjectsToFill(new System.Collections.ArrayList(list));
            mScrollArmy.RefreshCells();            
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Each reference is null-checked and cleared after unhooking, so a second OnDestroy
            // call, or one after a partial OnStart, skips what is already gone. base.OnDestroy
            // runs last.
            if(mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickCloseBtnHandler);
                mCloseBtn = null;
            }

            if (mBtnChuZheng != null)
            {
                mBtnChuZheng.onClick.RemoveListener(OnClickBtnChangeArmyHandler);
                mBtnChuZheng = null;
            }

            if (mScrollArmy != null)
            {
                mScrollArmy.RemoveEventListener(AllianceWarArmyLoopScrollItem.AllianceWarPanel_ChooseArmy, OnSelectedArmy);
                mScrollArmy = null;
            }

            if (mBtnRetreat != null)
            {
                mBtnRetreat.onClick.RemoveListener(OnClickRetreat);
                mBtnRetreat = null;
            }
            base.OnDestroy();
        }

        private void OnClickCloseBtnHandler()
        {
            DispatchEvent(new UIEvent(EUIEventType.CLOSE));
        }

        private void OnClickBtnChangeArmyHandler()
        {
            DispatchEvent(new UIEvent(CLICK_CHANGEARMY));
        }
    }
}
