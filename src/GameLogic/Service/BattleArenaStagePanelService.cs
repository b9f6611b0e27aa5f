/*
 * Runs the arena tier screen. Start shows BattleArenaStagePanel with the list of tiers and records
 * the grade passed in by the caller. On show the panel is told to select that grade. Choosing a
 * tier loads its rewards into the panel and requests the first ranking page for that tier. Later
 * pages are requested with the same tier as the mode, and replies to the shared rank event are
 * shown only when their mode matches the chosen tier.
 */
using System.Collections.Generic;
using System.Text;
using Civilization.Launch.Event;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.UI;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Delegate;
using Civilization.Lanuch;

namespace Civilization.GameLogic.Service
{
    public class BattleArenaStagePanelService : BaseService
    {
        /// <summary>
        /// The stage panel's events; a ranking row's portrait click (20003) is passed on by the panel.
        /// </summary>
        private enum Eve
        {
            eve_item_click = Civilization.GameLogic.UI.BattleArenaStagePanel.ChooseSelectedArenaGradeEvent,
            eve_close = Civilization.GameLogic.UI.BattleArenaStagePanel.OnClickBtnEvent,
            eve_show = Civilization.GameLogic.UI.BattleArenaStagePanel.BattleArenaStagePanelOnShow,
            eve_new_page_data_req = Civilization.GameLogic.UI.BattleArenaStagePanel.RequestNewPageDataEvent,
            eve_item_portrait = 20003,
        }

        /// <summary>
        /// Page size for this screen: page n asks for offset n*10.
        /// </summary>
        public const int QUERY_AMOUNT = 10;
        private Civilization.GameLogic.UI.BattleArenaStagePanel mBattleArenaStagePanel = null;
        /// <summary>
        /// The grade to select when the panel shows. It is set only from slot 0 of the Start store.
        /// </summary>
        private Civilization.GameLogic.Model.Grade mGrade;
        /// <summary>
        /// The tier last chosen on the panel. Paging and rank replies are ignored until it is set.
        /// </summary>
        private Civilization.GameLogic.Model.ArenaGrade mArenaGrade = null;
     
        
        public BattleArenaStagePanelService():base()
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
            if (base.Start(varStore) == false) return base.Start(varStore);
            //设置需要传之界面的数据
            Civilization.Core.Var.VarStore panelVarStore = Civilization.Core.Var.VarStore.CreateVarStore();

            // Listens to the same rank event as the main screen; only the replies for the tier
            // picked here (its grade is the mode) reach this screen's list.
            Civilization.GameLogic.API.Event.Add(Civilization.Launch.Event.EventDefine.ArenaRankDataBack, ArenaRankDataBack);

            // The tiers come from a static method, so the list is passed even when no service
            // instance is found.
            List<Civilization.GameLogic.Model.ArenaGrade> grades = BattleArenaDataService.GetBattleArenaStages();
            if (null != grades)
            {
                panelVarStore.AddObject(grades);
            }

            mBattleArenaStagePanel = Civilization.Core.Helpers.Helper.GUI.ShowPanel<Civilization.GameLogic.UI.BattleArenaStagePanel>(panelVarStore);

            if (mBattleArenaStagePanel != null)
            {
                mBattleArenaStagePanel.AddEventListener((int)Eve.eve_item_click, ChooseSelectedArenaGrade);
                mBattleArenaStagePanel.AddEventListener((int)Eve.eve_close, OnCloseBtnClick);
                mBattleArenaStagePanel.AddEventListener((int)Eve.eve_show, BattleArenaStagePanelOnShow);
                mBattleArenaStagePanel.AddEventListener((int)Eve.eve_new_page_data_req, RequestNewPageData);
                mBattleArenaStagePanel.AddEventListener((int)Eve.eve_item_portrait, ItemHeadClick);
            }

            if (varStore != null)
            {
                // The caller's int is cast to Grade. When Start runs without a store, as in Reset,
                // mGrade keeps its previous value.
                mGrade = (Civilization.GameLogic.Model.Grade)varStore.GetInt(0);
            }
            return true;
        }

        public override bool Stop()
        {
            // Stop only hides the panel and keeps the reference. Destroy later destroys it and
            // clears the reference.
            if (base.Stop() == false) return base.Stop();

            Civilization.GameLogic.API.Event.Remove(Civilization.Launch.Event.EventDefine.ArenaRankDataBack, ArenaRankDataBack);

            if (mBattleArenaStagePanel != null)
            {
                mBattleArenaStagePanel.RemoveEventListener((int)Eve.eve_close, OnCloseBtnClick);
                mBattleArenaStagePanel.RemoveEventListener((int)Eve.eve_item_click, ChooseSelectedArenaGrade);
                mBattleArenaStagePanel.RemoveEventListener((int)Eve.eve_show, BattleArenaStagePanelOnShow);        
                mBattleArenaStagePanel.RemoveEventListener((int)Eve.eve_new_page_data_req, RequestNewPageData);
                mBattleArenaStagePanel.RemoveEventListener((int)Eve.eve_item_portrait, ItemHeadClick);

                Civilization.Core.Helpers.Helper.GUI.HidePanel<BattleArenaStagePanel>();
            }
            return true;
        }

        public override bool Reset()
        {
            if (base.Reset() == false) return base.Reset();
            Stop();
            Start();
            return true;
        }

        public override bool Destroy()
        {
            if (base.Destroy() == false) return base.Destroy();
            if (mBattleArenaStagePanel != null)
            {
                Civilization.Core.Helpers.Helper.GUI.DestroyPanel<BattleArenaStagePanel>();
                mBattleArenaStagePanel = null;
            }
            return true;
        }
        #endregion

        #region


        private void ItemHeadClick(BubbleEventBase bEvent)
        {
            if (null == bEvent) return;
            BubbleEvent data = bEvent as BubbleEvent;
            if (null == data || null == data.data) return;
            string playerID = data.data.GetString(0);
            // The profile screen gets the int 3 and the player id, without a head URL. Rows
            // without an id do nothing.
            if (string.IsNullOrEmpty(playerID) == false)
            {
                Civilization.Core.Var.VarStore panelvarStore = Civilization.Core.Var.VarStore.CreateVarStore();
                panelvarStore.AddInt(3);
                panelvarStore.AddString(playerID);
                Civilization.GameLogic.API.UIService.Open<RoleInfoPanelService>(panelvarStore);
            }
        }

        /// <summary>
        /// 页数请求分页数据
        /// </summary>
        /// <param name="bEvent">当前请求页数</param>
        private void RequestNewPageData(BubbleEventBase bEvent)
        {
            if (null == bEvent) return;
            BubbleEvent be = bEvent as BubbleEvent;
            if (null == be || null == be.data) return;
            int page = be.data.GetInt(0);
            // Requests are sent only after a tier has been chosen. For example, page 2 of a tier
            // gives offset 2*10 = 20 with a count of 10, using the tier's grade as the mode.
            if (mBattleArenaDataService != null && mArenaGrade != null)
            {
                int offset = 0;
                offset = page * QUERY_AMOUNT;
                mBattleArenaDataService.RequestBattleArenaPanelData((int)mArenaGrade.AGrade, offset, QUERY_AMOUNT);
            }
        }
        /// <summary>
        /// 界面显示时事件
        /// </summary>
        /// <param name="bEvent"></param>
        private void BattleArenaStagePanelOnShow(BubbleEventBase bEvent)
        {
            if (mBattleArenaStagePanel != null)
            {
                // Selects the grade recorded in Start, or the enum's default if Start received no
                // store.
                mBattleArenaStagePanel.SelectGrade(mGrade);
            }
        }

        /// <summary>
        /// 选中领奖和排行榜等级
        /// </summary>
        /// <param name="bEvent"></param>
        private void ChooseSelectedArenaGrade(BubbleEventBase bEvent)
        {
            if (bEvent == null) return;
            Civilization.Launch.Event.BubbleEvent data = bEvent as Civilization.Launch.Event.BubbleEvent;
            if (null == data || data.data == null) return;

            // A payload that is not an ArenaGrade clears mArenaGrade. This stops paging and rank
            // updates until a valid tier is chosen.
            mArenaGrade = data.data.GetObject(0) as Civilization.GameLogic.Model.ArenaGrade;
            if (mArenaGrade != null)
            {
                // The tier is looked up again by its grade. Its reward ids are turned into award
                // rows, which are shown together with the grade.
                ArenaGrade grade = BattleArenaDataService.GetBattleArenaStage(mArenaGrade.AGrade);
                if (grade != null)
                {
                    List<string> rewardIDs = grade.AllRewardID();
                    List<AwardItemData> awardItemData = new List<AwardItemData>();                  
                    AwardItemCellDataModel.GetAwardItemCellData(rewardIDs, ref awardItemData, true);

                    if (mBattleArenaStagePanel != null)
                    {
                        mBattleArenaStagePanel.FreshAwardUIData(mArenaGrade.AGrade, awardItemData);
                    }                    
                }

                if (mBattleArenaDataService != null)
                {
                    // Choosing a tier always restarts its ranking at offset 0.
                    mBattleArenaDataService.RequestBattleArenaPanelData((int)mArenaGrade.AGrade, 0, QUERY_AMOUNT);                    
                }
            }            
        }

        private void ArenaRankDataBack(Civilization.GameLogic.Event.ObjectEvent bEvent)
        {
            if (bEvent != null && bEvent.data!=null)
            {
                Civilization.GameLogic.Model.ArenaRankData data = bEvent.data.GetObject(0) as Civilization.GameLogic.Model.ArenaRankData;
                // Mode is compared with the chosen tier's grade. Replies for another tier, or any
                // reply that arrives before a tier is chosen, are dropped.
                if (data != null && this.mBattleArenaStagePanel!=null && mArenaGrade != null && data.Mode == (int)mArenaGrade.AGrade)
                {
                    // The panel gets the player rows with their offset, so it can place each page
                    // in the list.
                    this.mBattleArenaStagePanel.FreshArenaRankUIData(data.PlayerData,data.Offset);
                }
            }
        }

        private void OnCloseBtnClick(BubbleEventBase bEvent)
        {
            Civilization.GameLogic.API.UIService.Close<BattleArenaStagePanelService>();
        }
        #endregion
    }
}
