/*
 * Runs the arena sign-up screen. Start reads the player's grade, rank and score, plus the list of
 * armies, from BattleArenaDataService. It passes them to BattleArenaSignUpPanel and listens for
 * row clicks, confirm, close and the adjust button. Clicking a row flips that army's chosen flag
 * in mArmyInfo, and confirm sends the ids of the chosen armies as the sign-up request. A
 * successful sign-up result event closes the screen. OnChangeArmy reloads the army list while
 * keeping the earlier choices by matching army UIDs.
 */
using System;
using System.Collections.Generic;
using Civilization.GameLogic.Model;
using Civilization.Launch.Event;
using Civilization.GameLogic.UI;
using Civilization.Lanuch;
using Civilization.GameLogic.Event;
using Civilization.Launch.Delegate;
using System.Collections;

namespace Civilization.GameLogic.Service
{
    public class BattleArenaSignUpPanelService : BaseService
    {
        /// <summary>
        /// The sign-up panel's events; an army row's click (2001) is passed on by the panel.
        /// </summary>
        private enum Eve
        {
            eve_signup_confirm = Civilization.GameLogic.UI.BattleArenaSignUpPanel.CONFIRM_SIGN_UP,
            eve_adjust_army = Civilization.GameLogic.UI.BattleArenaSignUpPanel.BtnAdjustOnClickEvent,
            eve_item_click = 2001,
            eve_close = Civilization.Launch.Event.DispatchEventDefine.UIEVENT_CLOSE,
        }

        private Civilization.GameLogic.UI.BattleArenaSignUpPanel mBattleArenaSignUpPanel = null;
        /// <summary>
        /// The army rows shown on the panel. Their BChoosed flags hold the player's current
        /// selection, which ConfirmSignUp reads.
        /// </summary>
        private List<Civilization.GameLogic.UI.ArenaArmyItemCellData> mArmyInfo = null;
        
        public BattleArenaSignUpPanelService():base()
        {

        }

        private BattleArenaDataService mBattleArenaDataService
        {
            get
            {                
                return Civilization.GameLogic.API.DataService.Get<BattleArenaDataService>();
            }
        }


        #region BaseService实现
        public override bool Create()
        {
            if (base.Create() == false) return false;                       
            return true;
        }

        public override bool Start(Civilization.Core.Var.VarStore varStore = null)
        {
            // The data given to the panel is added in this order: grade, rank, score, and then the
            // army list when one exists.
            if (base.Start(varStore) == false) return base.Start(varStore);

            //界面打开的数据传入
            Civilization.Core.Var.VarStore panelStore = Civilization.Core.Var.VarStore.CreateVarStore();
            // The panel is shown only when the data service is found. The result event below is
            // subscribed either way.
            if (mBattleArenaDataService != null)
            {
                GameLogic.Model.ArenaRankData rankData = mBattleArenaDataService.GetArenaRankData();
                if (rankData != null)
                {
                    panelStore.AddInt((int)rankData.ArenaGrade);
                    panelStore.AddInt(rankData.Rank);
                    panelStore.AddInt(rankData.ArenaScore);
                }
                else 
                {
                    //初始化没有排行榜数据   处理逻辑
                    panelStore.AddInt(1);
                    panelStore.AddInt(-1);
                    panelStore.AddInt(0);
                }

                //战斗出战武将
                this.mArmyInfo = mBattleArenaDataService.GetAllArmyGenerals();
                if(null != mArmyInfo)
                {
                    // Added only when non-null, so in that case the panel receives just the three
                    // ints.
                    panelStore.AddObject(this.mArmyInfo);
                }

                mBattleArenaSignUpPanel = Civilization.Core.Helpers.Helper.GUI.ShowPanel<Civilization.GameLogic.UI.BattleArenaSignUpPanel>(panelStore);
                if (mBattleArenaSignUpPanel != null)
                {
                    mBattleArenaSignUpPanel.AddEventListener((int)Eve.eve_item_click, OnArmyChoosedHandler);
                    mBattleArenaSignUpPanel.AddEventListener((int)Eve.eve_signup_confirm, ConfirmSignUp);
                    mBattleArenaSignUpPanel.AddEventListener((int)Eve.eve_close, ClickCloseBtn);
                    mBattleArenaSignUpPanel.AddEventListener((int)Eve.eve_adjust_army, BtnAdjustOnClick);
                }        
            }         
            
            // Subscribed after the panel is set up. A successful result closes this service
            // through UIService.
            Civilization.GameLogic.API.Event.Add(Civilization.Launch.Event.EventDefine.ArenaBattleSignUpResultBack, this.ArenaBattleSignUpResultBack);
            return true;
        }

        public override bool Stop()
        {
            if (base.Stop() == false) return base.Stop();
            // The panel is hidden first. If a reference is held, its listeners are removed and the
            // panel is destroyed too.
            Civilization.Core.Helpers.Helper.GUI.HidePanel<Civilization.GameLogic.UI.BattleArenaSignUpPanel>();
            Civilization.GameLogic.API.Event.Remove(Civilization.Launch.Event.EventDefine.ArenaBattleSignUpResultBack, this.ArenaBattleSignUpResultBack);
             if (mBattleArenaSignUpPanel != null)
             {
                 mBattleArenaSignUpPanel.RemoveEventListener((int)Eve.eve_signup_confirm, ConfirmSignUp);
                 mBattleArenaSignUpPanel.RemoveEventListener((int)Eve.eve_item_click, OnArmyChoosedHandler);
                 mBattleArenaSignUpPanel.RemoveEventListener((int)Eve.eve_close, ClickCloseBtn);
                 mBattleArenaSignUpPanel.RemoveEventListener((int)Eve.eve_adjust_army, BtnAdjustOnClick);
                 
                 Civilization.Core.Helpers.Helper.GUI.DestroyPanel<BattleArenaSignUpPanel>();
                 mBattleArenaSignUpPanel = null;
             }
            return true;
        }

        public override bool Reset()
        {
            if (base.Reset() == false) return base.Reset();
            // Reset calls Start without a store, which rebuilds the panel from current data
            // service values. The selection in mArmyInfo is replaced because Start reloads the
            // army list.
            Stop();
            Start();
            return true;
        }

        public override bool Destroy()
        {
            if (base.Destroy() == false) return false;
            return true;
        }
        #endregion

        /// <summary>
        /// Rebuilds the list from the data service and copies each army's chosen flag across by
        /// UID. It then replaces mArmyInfo and hands the panel a fresh ArrayList of it.
        /// </summary>
        public void OnChangeArmy()
        {
            if (mBattleArenaDataService != null)
            {
                List<ArenaArmyItemCellData> armyGenerals = mBattleArenaDataService.GetAllArmyGenerals();
                for (int x = 0; x < armyGenerals.Count; x++)
                {
                    Civilization.GameLogic.UI.ArenaArmyItemCellData arenaArmyItemCellData = armyGenerals[x];
                    if (arenaArmyItemCellData != null)
                    {
                        // BChoosed reads the old mArmyInfo. This loop must therefore finish before
                        // the assignment below replaces the list, or every flag would be checked
                        // against the new list.
                        arenaArmyItemCellData.BChoosed = this.BChoosed(arenaArmyItemCellData);            
                    }
                }

                mArmyInfo = armyGenerals;
                if (null != mArmyInfo && mBattleArenaSignUpPanel != null)
                {
                    mBattleArenaSignUpPanel.RefreshArmyData(new ArrayList(mArmyInfo));
                }
            }
        }


        /// <summary>
        /// 遍历检查当前军队UID是否选中，更新选中状态
        /// </summary>
        /// <param name="mArenaArmyItemCellData"></param>
        private bool BChoosed(Civilization.GameLogic.UI.ArenaArmyItemCellData mArenaArmyItemCellData)
        {
            // Returns true only if a row in mArmyInfo has the same army strUID and is chosen. Rows
            // with a null army on either side never match, and a null mArmyInfo gives false.
            if (null != this.mArmyInfo)
            {
                for (int i = 0; i < this.mArmyInfo.Count; i++)
                {
                    Civilization.GameLogic.UI.ArenaArmyItemCellData info = mArmyInfo[i];
                    if (info != null && info.army!=null && mArenaArmyItemCellData!=null && mArenaArmyItemCellData.army!=null && info.army.strUID.Equals(mArenaArmyItemCellData.army.strUID) && info.BChoosed == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 整编
        /// </summary>
        /// <param name="bEvent"></param>
        private void BtnAdjustOnClick(BubbleEventBase bEvent)
        {
            Civilization.GameLogic.API.UIService.Open<ArmyPanelService>();
        }

        /// <summary>
        /// 单个军队选择消息按钮
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnArmyChoosedHandler(BubbleEventBase bEvent)
        {
            if (bEvent == null) return;
            Civilization.Launch.Event.BubbleEvent data = bEvent as Civilization.Launch.Event.BubbleEvent;
            if (null == data || data.data == null) return;

            Civilization.GameLogic.UI.ArenaArmyItemCellData dataModel = data.data.GetObject(0) as Civilization.GameLogic.UI.ArenaArmyItemCellData;
            
            // Flips the flag on the clicked row's object, then asks the panel to redraw its rows
            // from their current flags.
            dataModel.BChoosed = dataModel.BChoosed == true ? false : true;
            if (mBattleArenaSignUpPanel != null)mBattleArenaSignUpPanel.RefreshArmyUI();
        }

        /// <summary>
        /// 报名
        /// </summary>
        /// <param name="bEvent"></param>
        private void ConfirmSignUp(BubbleEventBase bEvent)
        {
            if (mBattleArenaDataService != null)
            {
                int freetimes = 0;
                List<string> selArmy = new List<string>();
                if (this.mArmyInfo != null)
                {
                    // freetimes is the number of rows in the list, not the number chosen. With 5
                    // rows and 2 chosen, for example, it is 5.
                    freetimes = this.mArmyInfo.Count;               

                    for (int i = 0; i < this.mArmyInfo.Count; i++)
                    {
                        Civilization.GameLogic.UI.ArenaArmyItemCellData info = mArmyInfo[i];
                        // Only chosen rows with an army are sent, identified by strUID.
                        if (info != null && info.BChoosed == true && info.army != null)
                        {
                            selArmy.Add(info.army.strUID)
;
                        }
                    }
                }

                // With nothing chosen, no request is sent and the localized BattleArenaPanel018
                // text is shown as a system message.
                if (selArmy.Count > 0)
                {
                    mBattleArenaDataService.SignUpArenaBattle(freetimes, selArmy);   
                }
                else 
                {
                    string message = Civilization.GameLogic.API.Text.GetUIString("BattleArenaPanel018");
                    Civilization.GameLogic.API.CommonUI.ShowSystemText(message, Civilization.Lanuch.SystemText.SystemType.Text);
                }
            }            
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="bEvent"></param>
        private void ClickCloseBtn(BubbleEventBase bEvent)
        {
            Civilization.GameLogic.API.UIService.Close<BattleArenaSignUpPanelService>();
        }

        private void ArenaBattleSignUpResultBack(ObjectEvent bEvent)
        {
            if (bEvent != null && bEvent.data != null)
            {
                Civilization.GameLogic.Model.BattleArenaSignUpResult result = bEvent.data.GetObject(0) as Civilization.GameLogic.Model.BattleArenaSignUpResult;
                // Only a success result closes the screen. Other results leave it open, and this
                // handler shows no message.
                if (result != null && result.Error == Civilization.GameLogic.Model.ARENA_ERROR.ARENA_ERROR_SUCCESS)
                {
                    Civilization.GameLogic.API.UIService.Close<BattleArenaSignUpPanelService>();
                }
            }
        }
    }
}
