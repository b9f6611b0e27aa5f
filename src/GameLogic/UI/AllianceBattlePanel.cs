/*
 * Shows alliance battles in a recycling scroll list with two tabs, defense and attack, whose rows
 * come from lists held by AllianceBattlePanelService. OnStart looks up the child widgets and
 * attaches listeners, OnShow selects the defense tab, and the TabIndex setter refills the scroll
 * from the service list for that tab. ShowBattleCells takes new rows for one war camp: it refills
 * the list if that camp's tab is showing, and otherwise may switch tabs through the toggle group.
 * Cells can ask for a refill by raising SCROLL_EVENT with UPDATE_SCROLL as the first value.
 * OnDestroy removes every listener that OnStart added.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class AllianceBattlePanel:IPanel
    {

        /// <summary>
        /// Event id that OnStart registers on the scroll, so cells can bubble events up to
        /// OnClickScrollItem.
        /// </summary>
        public const int SCROLL_EVENT = 1001;
        /// <summary>
        /// When this is the first int in a SCROLL_EVENT's data, the current tab is refilled from
        /// the service.
        /// </summary>
        public const int UPDATE_SCROLL = 1002; 

        /// <summary>
        /// Values are cast straight from CToggle.ToggleIndex, so toggle 1 means Defense and toggle
        /// 2 means Attack; ShowBattleCells relies on this when it calls SelectedIndex(1) or
        /// SelectedIndex(2).
        /// </summary>
        public enum BattleType
        {
            None = 0,
            Defense = 1,
            Attack = 2
        }
        private BattleType mTabIndex;
        private LoopScrollRect mBattleScroll;

        private Button mbtnClose;
        private Button mbtnWarReport;
        private Button mbtnAllianceLog;

        private CToggleGroup mBtnToggles;

        private CRawImage mBg;
        private CRawImage mMask;
        /// <summary>
        /// Set in OnStart and cleared the first time target-camp rows arrive while the Defense tab
        /// is not selected, which forces one switch to Defense.
        /// </summary>
        private bool mbInitShow; 
        public AllianceBattlePanel():base("AllianceBattlePanel",true)
        {
            
        }

        public BattleType TabIndex
        {
            get { return mTabIndex; }
            set
            {
                // Assigning the current value does nothing, so choosing the tab that is already
                // selected does not reload it.
                if (mTabIndex != value)
                {
                    // If the service state is not running, mTabIndex stays as it was, so a later
                    // assignment of the same value will still take effect.
                    if (API.UIService.StateRunning<AllianceBattlePanelService>())
                    {
                        mTabIndex = value;
                        switch (value)
                        {
                            case BattleType.Defense:
                                mBattleScroll.ClearCells();
                                // The service list is copied into a new ArrayList before it fills
                                // the scroll.
                                mBattleScroll.SetObjectsToFill(new ArrayList(API.UIService.Get<AllianceBattlePanelService>().DefenseBattleDatas));
                                break; 
                            case BattleType.Attack:
                                mBattleScroll.ClearCells();
                                mBattleScroll.SetObjectsToFill(new ArrayList(API.UIService.Get<AllianceBattlePanelService>().AttackBattleDatas));
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        public override void OnStart()
        {
            mbInitShow = true;
            mBg = GetChild<CRawImage>("Bg");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mMask = GetChild<CRawImage>("Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mBtnToggles = GetChild<CToggleGroup>("TabGroup");
            mBtnToggles.OnNotifyToggleOnEvent.AddListener(OnToggleGroupChanged);

            mbtnWarReport = GetChild<CButton>("TabGroup/TabReport");
            mbtnWarReport.onClick.AddListener(OnClickWarReport);
            
            mbtnAllianceLog = GetChild<CButton>("TabGroup/TabLog");
            mbtnAllianceLog.onClick.AddListener(OnClickAllianceLog);
            
            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mBattleScroll = GetChild<LoopScrollRect>("Content/Scroll");
            mBattleScroll.SetCellClass<AllianceBattleCell>();
            mBattleScroll.AddEventListener(SCROLL_EVENT, OnClickScrollItem);
        }

        private void OnClickScrollItem(BubbleEventBase bEvent)
        {
            var tevent = bEvent as UIEvent;
            if (tevent.data != null)
            {
                // Empty event data is ignored, because the event type is read from index 0.
                if (tevent.data.GetCount() == 0)
                {
                    return;
                }
                
                int eventType = tevent.data.GetInt(0);
                if (eventType == UPDATE_SCROLL)
                {
                    // With TabIndex None, neither case matches and the list is left unchanged.
                    switch (TabIndex)
                    {
                        case BattleType.Attack:
                            mBattleScroll.ClearCells(false);
                            mBattleScroll.SetObjectsToFill(new ArrayList(API.UIService.Get<AllianceBattlePanelService>().AttackBattleDatas));
                            break;
                        case BattleType.Defense:
                            mBattleScroll.ClearCells(false);
                            mBattleScroll.SetObjectsToFill(new ArrayList(API.UIService.Get<AllianceBattlePanelService>().DefenseBattleDatas));
                            break;
                    }
                }
            }
        }

        private void OnToggleGroupChanged(CToggle toggle)
        {
            // The toggle's index becomes the tab through a direct cast, so any index without a
            // matching BattleType value matches no case in the setter.
            TabIndex = (BattleType) toggle.ToggleIndex;
        }

        private void OnClickWarReport()
        {
            // Opens the battle report panel in its report view, marked as coming from alliance
            // battles; the open data goes in through a VarStore.
            var openData = new FightTurnSceneData(FightTurnSceneData.OpenType.ReportPanel,ReportFrom.AliBattle);
            VarStore _varStore = VarStore.CreateVarStore();
            _varStore.AddObject(openData);
            API.UIService.Open<BattleReportPanelService>(_varStore);
        }
    
        private void OnClickAllianceLog()
        {
            API.UIService.Open<AllianceLogPanelService>();
        }

        private void OnClickBtnCloseHandler()
        {
            // Closing is requested by dispatching UIEVENT_CLOSE, not by hiding the panel here.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            // Every show resets the panel to Defense; since the setter skips equal values, showing
            // it again while Defense is already selected does not refill the list here.
            TabIndex = BattleType.Defense;
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Each removal matches an AddListener call in OnStart; the scroll is also cleared and
            // the field set to null.
            mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
            mBtnToggles.OnNotifyToggleOnEvent.RemoveListener(OnToggleGroupChanged);
            mbtnWarReport.onClick.RemoveListener(OnClickWarReport);
            mbtnAllianceLog.onClick.RemoveListener(OnClickAllianceLog);
            if (mBattleScroll != null)
            {
                mBattleScroll.ClearCells(false);
                mBattleScroll.RemoveEventListener(SCROLL_EVENT,OnClickScrollItem);
                mBattleScroll = null;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Does nothing unless the service state is running; the lock covers the whole tab decision
        /// and refill.
        /// </summary>
        public void ShowBattleCells(List<AliBattleData> cellInfos, GUID_WAR_CAMP warCamp)
        {
            if (!API.UIService.StateRunning<AllianceBattlePanelService>())
            {
                return;
            }
            lock (this)
            {
                switch (warCamp)
                {
                    case GUID_WAR_CAMP.GUID_WAR_CAMP_ATTACK:
                        // Attacker-camp rows go straight into the list only while the Attack tab
                        // is showing.
                        if (TabIndex == BattleType.Attack)
                        {
                            mBattleScroll.ClearCells();
                            mBattleScroll.SetObjectsToFill(new ArrayList(cellInfos));
                        }
                        else if(TabIndex != BattleType.Attack && API.UIService.Get<AllianceBattlePanelService>().DefenseBattleDatas.Count==0)
                        {
                            // If the defense list is empty, the toggle group moves to index 2
                            // (Attack).
                            mBtnToggles.SelectedIndex(2);
                        }
                        break;
                    case GUID_WAR_CAMP.GUID_WAR_CAMP_TARGET:
                        if (TabIndex == BattleType.Defense)
                        {
                            mBattleScroll.ClearCells();
                            mBattleScroll.SetObjectsToFill(new ArrayList(cellInfos));
                        }else if(TabIndex != BattleType.Defense)
                        {
                            // Target-camp rows arriving off the Defense tab move the toggle to
                            // index 1 (Defense) when the attack list is empty, or once after
                            // OnStart because mbInitShow is still set.
                            if (API.UIService.Get<AllianceBattlePanelService>().AttackBattleDatas.Count==0 || mbInitShow)
                            {
                                mbInitShow = false;
                                mBtnToggles.SelectedIndex(1);
                            }
                        }
                        break;
                }
            }
        }
    }
}
