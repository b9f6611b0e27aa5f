/*
 * Runs the arena start screen. Start subscribes to the global army-info and start-result events,
 * shows the panel and binds its button and selection events. Stop unbinds the same set and
 * destroys the panel. When the panel reports that it is shown, the data service is asked for panel
 * data, and the reply arrives as BattleArenaArmyInfoBack, which is passed to the panel. The
 * player's own-army and enemy choices are kept in two fields. Each choice calls EnableStartBtn,
 * and the start click sends both IDs to the data service. The start-result event then either shows
 * a tip and resets the selection UI, or closes the service.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.GameLogic.UI;
using Civilization.Core.Interface;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.Lanuch.SystemText;

namespace Civilization.GameLogic.Service
{
    public class BattleArenaStartPanelService : BaseService
    {
        /// <summary>
        /// Created in Start and destroyed in Stop, so it is null whenever the service is stopped.
        /// Every handler checks for that.
        /// </summary>
        BattleArenaStartPanel mBattleArenaStartPanel = null;
        /// <summary>
        /// Holds the last chosen enemy and own army. Stop does not clear these, so a Reset keeps
        /// the previous choices while the new panel starts unselected.
        /// </summary>
        EnemyBaseInfo mEnemyArmyInfo = null;
        SelfArmyInfo mSelfArmyInfo = null;

        public BattleArenaStartPanelService()
            : base()
        {
        }

        /// <summary>
        /// The service is looked up on each access and not cached. Callers null-check it before
        /// use.
        /// </summary>
        BattleArenaDataService mBattleArenaDataService
        {
            get { var serv = API.DataService.Get<BattleArenaDataService>(); return serv;  }
        }


        public override bool Create()
        {
            return base.Create();
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // These are global events, not panel events, so they must be removed in Stop.
                // Otherwise they would keep calling into a stopped service.
                API.Event.Add(Civilization.Launch.Event.EventDefine.BattleArenaArmyInfoBack, OnBattleArenaArmyInfoBack);
                API.Event.Add(Civilization.Launch.Event.EventDefine.BattleArenaStartResult, OnBattleArenaStartResult);
                mBattleArenaStartPanel = Helper.GUI.ShowPanel<BattleArenaStartPanel>((VarStore)null);

                if (mBattleArenaStartPanel != null)
                {
                    mBattleArenaStartPanel.AddEventListener(BattleArenaStartPanel.BattleArenaStartBtnClick, OnStartBattleArena);
                    // The numeric ids 2001 and 2002 route to the own-army and enemy selection
                    // handlers. Stop removes exactly the same ids, so any change here must be made
                    // in both places.
                    mBattleArenaStartPanel.AddEventListener(2001, OnChooseSelfArmy);
                    mBattleArenaStartPanel.AddEventListener(2002, OnChooseEnemyArmy);
                    mBattleArenaStartPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseBtnClick);
                    mBattleArenaStartPanel.AddEventListener(BattleArenaStartPanel.BattleArenaStartPanelShow, BattleArenaStartPanelShow);
                    mBattleArenaStartPanel.AddEventListener(BattleArenaStartPanel.OnStageDesBtnClickEvent, OnStageDesBtnClick);
                    mBattleArenaStartPanel.AddEventListener(BattleArenaStartPanel.OnReportBtnClickEvent, OnReportBtnClick);
                }
                return true;
            }

            return base.Start(varStore);
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Event.Remove(Civilization.Launch.Event.EventDefine.BattleArenaArmyInfoBack, OnBattleArenaArmyInfoBack);
                API.Event.Remove(Civilization.Launch.Event.EventDefine.BattleArenaStartResult, OnBattleArenaStartResult);
                if (mBattleArenaStartPanel != null)
                {
                    mBattleArenaStartPanel.RemoveEventListener(BattleArenaStartPanel.BattleArenaStartBtnClick, OnStartBattleArena);
                    mBattleArenaStartPanel.RemoveEventListener(2001, OnChooseSelfArmy);
                    mBattleArenaStartPanel.RemoveEventListener(2002, OnChooseEnemyArmy);
                    mBattleArenaStartPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseBtnClick);
                    mBattleArenaStartPanel.RemoveEventListener(BattleArenaStartPanel.BattleArenaStartPanelShow, BattleArenaStartPanelShow);
                    mBattleArenaStartPanel.RemoveEventListener(BattleArenaStartPanel.OnStageDesBtnClickEvent, OnStageDesBtnClick);
                    mBattleArenaStartPanel.RemoveEventListener(BattleArenaStartPanel.OnReportBtnClickEvent, OnReportBtnClick);

                    Helper.GUI.DestroyPanel<BattleArenaStartPanel>();
                    mBattleArenaStartPanel = null;
                }
                return true;
            }

            return base.Stop();
        }

        /// <summary>
        /// Stop destroys the panel and Start shows a fresh one, so Reset rebuilds the UI and
        /// re-registers every listener.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
                this.Stop();
                this.Start(null);
                return true;
            }
            return base.Reset();
        }


        public override bool Destroy()
        {
            return base.Destroy();
        }

        void OnStageDesBtnClick(BubbleEventBase bEvent)
        {
            // The grade is clamped to at least 1. For example, an ArenaGrade of 0 sends 1 to the
            // stage panel as the store's single int.
            int grade = API.Role.ArenaGrade;
            if (grade < 1)
                grade = 1;
            VarStore varStore = VarStore.CreateVarStore();

            varStore.AddInt(grade);
            API.UIService.Open<BattleArenaStagePanelService>( varStore);   
        }

        void OnReportBtnClick(BubbleEventBase bEvent)
        {
            API.UIService.Open<ArenaBattleReportPanelService>((VarStore)null);
        }

        public void OnBattleArenaArmyInfoBack(ObjectEvent bEvent)
        {

            if (bEvent !=null && bEvent.data != null && mBattleArenaStartPanel != null)
                mBattleArenaStartPanel.FreshUIData(bEvent.data);
        }


        public void OnBattleArenaStartResult(ObjectEvent bEvent)
        {
            if (bEvent != null && bEvent.data != null)
            {
                // The result object is expected at index 0. An Error_Code of 0 is the only case
                // handled, and any other code does nothing here.
                BattleResult result = bEvent.data.GetObject(0) as BattleResult;
                if(result != null && (int)result.Error_Code == 0)
                {
                    // A soldier-type enemy keeps the panel open for another round and shows the
                    // soldier count and score as a text tip. Every other enemy type closes the
                    // whole service.
                    if(result.EType == EnemyType.SOLDIER)
                    { 
                        string tip = API.Text.GetUIString("BattleArenaPanel013", result.SoldierNum, result.ConstomScore);
                        API.CommonUI.ShowSystemText( tip,  SystemType.Text, false);
                        //开始战斗后设置选中自己部队按钮为未选中状态
                        if (mBattleArenaStartPanel != null)
                            mBattleArenaStartPanel.ResetChoosedUI();
                    }
                    else
                        API.UIService.Close<BattleArenaStartPanelService>();
                }
            }
        }

        public void OnStartBattleArena(BubbleEventBase bEvent)
        {
            // All three must be present. A click before both armies are chosen sends no request.
            if (mBattleArenaDataService != null && mEnemyArmyInfo != null && mSelfArmyInfo != null)
            {
                mBattleArenaDataService.RequestBattleArenaStart(mEnemyArmyInfo.ID, mSelfArmyInfo.ID);
            }
        }

        void OnChooseSelfArmy(BubbleEventBase bEvent)
        {
            // A missing or non-bubble event clears the own-army choice. That branch does not call
            // EnableStartBtn, so the button keeps its last state until the next successful choice.
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt!=null && evt.data != null)
            {
                // The as-cast yields null for a payload of the wrong type. EnableStartBtn then
                // treats the choice as empty and disables the button.
                mSelfArmyInfo = evt.data.GetObject(0) as SelfArmyInfo;

                EnableStartBtn();
            }
            else
                mSelfArmyInfo = null;
        }

        void OnChooseEnemyArmy(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                mEnemyArmyInfo = evt.data.GetObject(0) as EnemyBaseInfo;
                EnableStartBtn();
            }
            else
                mEnemyArmyInfo = null;
        }

        void OnCloseBtnClick(BubbleEventBase bEvent)
        {
            API.UIService.Close<BattleArenaStartPanelService>();
        }
        void BattleArenaStartPanelShow(BubbleEventBase bEvent)
        {
            if (mBattleArenaDataService != null)
                mBattleArenaDataService.RequestBattleArenaStartPanelData();
        }

        /// <summary>
        /// The start button is enabled only when both choices are set. Tips show the own army's
        /// Integral against the enemy's Score only when the enemy is an EnemyArmyInfo. For example,
        /// Integral 120 against Score 90 passes (120, 90), while any other EnemyBaseInfo, or a
        /// missing choice, passes (0, 0).
        /// </summary>
        void EnableStartBtn()
        {
            if (mBattleArenaStartPanel != null)
            {
                if (mSelfArmyInfo != null && mEnemyArmyInfo != null)
                {
                    mBattleArenaStartPanel.EnableStartBtn(true);
                    if (mEnemyArmyInfo is EnemyArmyInfo)
                    {
                        EnemyArmyInfo info = mEnemyArmyInfo as EnemyArmyInfo;
                        if(info != null)
                            mBattleArenaStartPanel.EnableTips(mSelfArmyInfo.Integral, info.Score);
                    }
                    else
                    {
                        mBattleArenaStartPanel.EnableTips(0, 0);
                    }
                }
                else
                {
                    mBattleArenaStartPanel.EnableStartBtn(false);
                    mBattleArenaStartPanel.EnableTips(0, 0);
                }
            }
        }
    }
}
