/*
 * Drives the arena main screen: Start shows BattleArenaPanel, wires its button events to handlers
 * that open other arena screens or send requests through BattleArenaDataService, and subscribes to
 * global arena events. Those events update today's and tomorrow's battle state, the time state
 * with its two countdowns, and the reward flag. All of that state is held in fields and pushed to
 * the panel through UpdateBattleArenaPanelState. That method also runs on a repeating timer
 * created in Create and destroyed in Destroy, and each tick moves both countdowns toward zero, so
 * the panel shows live remaining times between server replies. Stop unsubscribes from the global
 * events and destroys the panel.
 */
using System.Collections.Generic;
using System.Text;
using Civilization.Launch.Event;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
namespace Civilization.GameLogic.Service
{
    public class BattleArenaPanelService : BaseService
    {
        /// <summary>
        /// The arena panel's events; a ranking row's head click (2001) is passed on by the panel.
        /// </summary>
        private enum Eve
        {
            eve_signup = Civilization.GameLogic.UI.BattleArenaPanel.SignUpBtnClickEvent,
            eve_close = Civilization.GameLogic.UI.BattleArenaPanel.CloseBtnClickEvent,
            eve_show = Civilization.GameLogic.UI.BattleArenaPanel.BattleArenaPanelShow,
            eve_battle = Civilization.GameLogic.UI.BattleArenaPanel.BeginBattleClickEvent,
            eve_reward = Civilization.GameLogic.UI.BattleArenaPanel.OnGetRewardBtnClickEvent,
            eve_desc = Civilization.GameLogic.UI.BattleArenaPanel.OnDescBtnOnClickEevent,
            eve_credit_shop = Civilization.GameLogic.UI.BattleArenaPanel.OnCreditShopBtnClickEvent,
            eve_recommend = Civilization.GameLogic.UI.BattleArenaPanel.OnRecommendBtnClickEvent,
            /// <summary>
            /// eve_grid_create and eve_new_page_data_req take the same panel constant, so they have
            /// the same value. Start registers RequestNewPageData under one name and Stop removes
            /// it under the other, and this works only because the values match.
            /// </summary>
            eve_grid_create = Civilization.GameLogic.UI.BattleArenaPanel.RequestNewPageDataEvent,
            eve_new_page_data_req = Civilization.GameLogic.UI.BattleArenaPanel.RequestNewPageDataEvent,
            eve_item_head = 2001,
        }

        /// <summary>
        /// Both day states start at None. They are overwritten when the panel shows, when a status
        /// event arrives, or when a self-mode rank reply arrives.
        /// </summary>
        private Civilization.GameLogic.Model.BattleState mTodayBattleState = Civilization.GameLogic.Model.BattleState.None;
        private Civilization.GameLogic.Model.BattleState mTommorrowBattleState = Civilization.GameLogic.Model.BattleState.None;
        private Civilization.GameLogic.UI.BattleArenaPanel mBattleArenaPanel = null;
        
        /// <summary>
        /// Remaining time of the current time state. It comes from the time-state event or from the
        /// data service on show, and each timer tick lowers it by one, stopping at zero.
        /// </summary>
        private long mLeftStateTime;
        private long mTommorwStateLeftTime;
        /// <summary>
        /// Reward flag passed to the panel as the last argument of UpdateUIState. It is copied from
        /// each self-mode rank reply and cleared when a reward claim succeeds.
        /// </summary>
        private bool mReceived = false;
        /// <summary>
        /// Reward id taken from the latest self-mode rank reply. It becomes the single entry of the
        /// award list shown after a successful claim.
        /// </summary>
        private int mRewardID;
        /// <summary>
        /// Page size for ranking requests: page n asks for offset n*20.
        /// BattleArenaStagePanelService keeps its own page size of 10.
        /// </summary>
        public const int QUERY_AMOUNT=20;
        private int mPageOffset;
        private Civilization.GameLogic.Model.BattleTimeState mBattleTimeState = Civilization.GameLogic.Model.BattleTimeState.State1;
        
        public BattleArenaPanelService():base()
        {

        }

        /// <summary>
        /// Looked up again through DataService on every access rather than cached. It can be null,
        /// so every caller checks it before use.
        /// </summary>
        private BattleArenaDataService mBattleArenaDataService
        {
            get
            {                
                return Civilization.GameLogic.API.DataService.Get< BattleArenaDataService>();
            }
        }

        #region BaseService实现
        public override bool Create()
        {
            if (base.Create() == false) return base.Create();
            // A repeating timer with interval 1, named after the service so Destroy can remove it
            // by the same name. Each tick calls OnUpdateTimerEvent, whether or not the panel is
            // currently shown.
            Civilization.Core.Helpers.Helper.Timer.CreateRepeatTimer("BattleArenaPanelService", 1, this.OnUpdateTimerEvent, null);
            return true;
        }

        public override bool Start(Civilization.Core.Var.VarStore varStore = null)
        {
            if (base.Start(null) == false)              return base.Start(varStore);
            
            // Server replies arrive as global events rather than callbacks, so these handlers must
            // stay subscribed for as long as the screen is open.
            Civilization.GameLogic.API.Event.Add(Civilization.Launch.Event.EventDefine.ArenaRankDataBack, this.OnArenaRankDataBackEventHandler);
            Civilization.GameLogic.API.Event.Add(Civilization.Launch.Event.EventDefine.ArenaBattleGetRewardBack, this.ArenaBattleGetRewardBack);
            Civilization.GameLogic.API.Event.Add(Civilization.Launch.Event.EventDefine.ArenaBattleTodayStatus, this.ArenaBattleTodayStatus);
            Civilization.GameLogic.API.Event.Add(Civilization.Launch.Event.EventDefine.ArenaBattleTommorrowStatus, this.ArenaBattleTommorrowStatus);
            Civilization.GameLogic.API.Event.Add(Civilization.Launch.Event.EventDefine.ArenaBattleTimeState, this.ArenaBattleTimeState);
            
            // Panel listeners are attached only when ShowPanel returns a panel. With no panel, the
            // handlers above still store state, and UpdateBattleArenaPanelState does nothing.
            mBattleArenaPanel = Civilization.Core.Helpers.Helper.GUI.ShowPanel<Civilization.GameLogic.UI.BattleArenaPanel>();

            if (mBattleArenaPanel != null)
            {
                mBattleArenaPanel.AddEventListener((int)Eve.eve_signup, SignUpBtnClick);
                mBattleArenaPanel.AddEventListener((int)Eve.eve_close, CloseBtnClick);
                mBattleArenaPanel.AddEventListener((int)Eve.eve_show,this.BattleArenaPanelShow);
                mBattleArenaPanel.AddEventListener((int)Eve.eve_battle,this.BeginBattleClick);
                mBattleArenaPanel.AddEventListener((int)Eve.eve_reward, this.OnGetRewardBtnClick);  
                mBattleArenaPanel.AddEventListener((int)Eve.eve_desc, this.OnDescBtnOnClick);
                mBattleArenaPanel.AddEventListener((int)Eve.eve_credit_shop, this.OnCreditShopBtnClick);                
                mBattleArenaPanel.AddEventListener((int)Eve.eve_recommend, this.OnRecommendBtnClick);
                mBattleArenaPanel.AddEventListener((int)Eve.eve_item_head, this.ItemHeadClick);
                mBattleArenaPanel.AddEventListener((int)Eve.eve_grid_create, this.RequestNewPageData);

        }

            return true;
        }

        public override bool Stop()
        {
            if (base.Stop() == false) return base.Stop();
            // Mirrors the subscriptions made in Start, so server replies stop reaching this
            // service once it is stopped.
            Civilization.GameLogic.API.Event.Remove(Civilization.Launch.Event.EventDefine.ArenaRankDataBack, this.OnArenaRankDataBackEventHandler);
            Civilization.GameLogic.API.Event.Remove(Civilization.Launch.Event.EventDefine.ArenaBattleGetRewardBack, this.ArenaBattleGetRewardBack);
            Civilization.GameLogic.API.Event.Remove(Civilization.Launch.Event.EventDefine.ArenaBattleTodayStatus, this.ArenaBattleTodayStatus);
            Civilization.GameLogic.API.Event.Remove(Civilization.Launch.Event.EventDefine.ArenaBattleTommorrowStatus, this.ArenaBattleTommorrowStatus);
            Civilization.GameLogic.API.Event.Remove(Civilization.Launch.Event.EventDefine.ArenaBattleTimeState, this.ArenaBattleTimeState);           
            if (mBattleArenaPanel != null)
            {
                mBattleArenaPanel.RemoveEventListener((int)Eve.eve_signup, SignUpBtnClick);
                mBattleArenaPanel.RemoveEventListener((int)Eve.eve_close, CloseBtnClick);
                mBattleArenaPanel.RemoveEventListener((int)Eve.eve_show, this.BattleArenaPanelShow);
                mBattleArenaPanel.RemoveEventListener((int)Eve.eve_battle, this.BeginBattleClick);
                mBattleArenaPanel.RemoveEventListener((int)Eve.eve_reward, this.OnGetRewardBtnClick);              
                mBattleArenaPanel.RemoveEventListener((int)Eve.eve_credit_shop, this.OnCreditShopBtnClick);              
                mBattleArenaPanel.RemoveEventListener((int)Eve.eve_recommend, this.OnRecommendBtnClick);
                mBattleArenaPanel.RemoveEventListener((int)Eve.eve_item_head, this.ItemHeadClick);
                mBattleArenaPanel.RemoveEventListener((int)Eve.eve_new_page_data_req, this.RequestNewPageData);

                // The panel is destroyed, not hidden, and the reference is cleared. From then on
                // UpdateBattleArenaPanelState and OnArenaRankDataBackEventHandler skip their panel
                // calls until Start shows a new panel.
                Civilization.Core.Helpers.Helper.GUI.DestroyPanel<Civilization.GameLogic.UI.BattleArenaPanel>();
                mBattleArenaPanel = null;
            }
            return true;

        }

        public override bool Reset()
        {
            if (base.Reset() == false) return base.Reset();
            // Reset runs a full Stop then Start, which destroys and re-creates the panel and its
            // listeners. The timer is untouched because it belongs to Create and Destroy.
            Stop();
            Start();
            return true;
        }

        public override bool Destroy()
        {
            if (base.Destroy() == false) return base.Destroy();
            // Removes the timer created in Create, by the same name.
            Civilization.Core.Helpers.Helper.Timer.DestroyTimer("BattleArenaPanelService");
            return true;
        }
        #endregion

        #region 事件 - 界面
        /// <summary>
        /// The panel sends the page index in slot 0. The request always uses mode 0 and pages of
        /// QUERY_AMOUNT; for example, page 3 gives offset 3*20 = 60 with a count of 20.
        /// </summary>
        private void RequestNewPageData(BubbleEventBase bEvent)
        { 
            if(null==bEvent)return;
            BubbleEvent be = bEvent as BubbleEvent;
            if(null==be||null==be.data)return;
            int page = be.data.GetInt(0);
            if(null!=mBattleArenaDataService)
            {
                int offset =0;
                offset = page*QUERY_AMOUNT;

                LogHelper.Log(new object[] { "BattleRankRequestNewPageData", offset });

                mBattleArenaDataService.RequestBattleArenaPanelData(0, offset, QUERY_AMOUNT);
            }
        }

        private void ItemHeadClick(BubbleEventBase bEvent)
        {
            if (null == bEvent) return;
            BubbleEvent data = bEvent as BubbleEvent;
            if (null == data || null == data.data) return;
            string playerID = data.data.GetString(0);
            int headID = data.data.GetInt(1);
            string headurl = string.Empty;
            // If the serializer is unavailable, headurl stays empty and the profile still opens,
            // just with an empty head URL.
            Civilization.Lanuch.Serializer.RoleHeadInfoSerializer roleheadSerializer = Civilization.GameLogic.API.Serial.GetSerializer<Civilization.Lanuch.Serializer.RoleHeadInfoSerializer>();

            if (roleheadSerializer != null)
            {
                headurl = roleheadSerializer.GetHeadIcon(headID);            
            }

            // Rows without a player id do nothing. Otherwise the profile screen gets, in order,
            // the int 4, the player id and the head URL.
            if (string.IsNullOrEmpty(playerID) == false)
            {
                Civilization.Core.Var.VarStore panelvarStore = Civilization.Core.Var.VarStore.CreateVarStore();
                panelvarStore.AddInt(4);
                panelvarStore.AddString(playerID);
                panelvarStore.AddString(headurl);
                Civilization.GameLogic.API.UIService.Open<RoleInfoPanelService>(panelvarStore);
            }            
        }

        /// <summary>
        /// Opens the common tips panel with, in order, a text key, the localized text of another
        /// key, the int 0 and two pairs of null delegate and null object.
        /// </summary>
        private void OnRecommendBtnClick(BubbleEventBase bEvent)
        {
            Civilization.Core.Var.VarStore varStore = Civilization.Core.Var.VarStore.CreateVarStore();
            varStore.AddString("BattleArenaPanel016");
            varStore.AddString(Civilization.GameLogic.API.Text.GetUIString("BattleArenaPanel017"));
            varStore.AddInt(0);
            varStore.AddDelegate(null);
            varStore.AddObject(null);
            varStore.AddDelegate(null);
            varStore.AddObject(null);
            Civilization.GameLogic.API.UIService.Open<Civilization.GameLogic.Service.CommonTpsPanelService>(varStore);
        }

        private void OnCreditShopBtnClick(BubbleEventBase bEvent)
        {
            Civilization.Core.Var.VarStore varStore = Civilization.Core.Var.VarStore.CreateVarStore();
            // The shop dialog is opened with the id 20001 and the title key
            // UI_ShopAthletics_Title. Both callback arguments are null.
            varStore.AddObject(new Civilization.GameLogic.CDialogDataFromOuter(20001, "UI_ShopAthletics_Title", null, null));
            Civilization.GameLogic.API.UIService.Open<Civilization.GameLogic.Service.CDialogPanelService>(varStore);
        }

        private void OnDescBtnOnClick(BubbleEventBase bEvent)
        {
            // A grade below 1 is raised to 1 before it is passed on; for example, 0 or -1 becomes
            // 1. BattleArenaStagePanelService reads this int as the tier to select first.
            int myRank = Civilization.GameLogic.API.Role.ArenaGrade;
            if (myRank < 1)
            {
                myRank = 1;
            }
            Civilization.Core.Var.VarStore varStore = Civilization.Core.Var.VarStore.CreateVarStore();
            varStore.AddInt(myRank);
            Civilization.GameLogic.API.UIService.Open<Civilization.GameLogic.Service.BattleArenaStagePanelService>(varStore);
        }

        private void ArenaBattleTodayStatus(ObjectEvent bEvent)
        {
            if (bEvent != null && bEvent.data!=null)
            {
                // The type test means an event carrying any other payload type is ignored and
                // leaves the stored state as it was.
                if (bEvent.data.GetObject(0) is Civilization.GameLogic.Model.BattleArenaStatus)
                {
                    Civilization.GameLogic.Model.BattleArenaStatus status = bEvent.data.GetObject(0) as Civilization.GameLogic.Model.BattleArenaStatus;
                    if (status != null)
                    {
                        // Only today's state changes here. The other fields keep their last
                        // values, and the whole set is pushed to the panel again.
                        mTodayBattleState = status.State;
                        UpdateBattleArenaPanelState();
                    
                    }
                }
            }           
        }

        private void ArenaBattleTommorrowStatus(ObjectEvent bEvent)
        {
            if (bEvent != null && bEvent.data != null)
            {
                if (bEvent.data.GetObject(0) is Civilization.GameLogic.Model.BattleArenaStatus)
                {
                    Civilization.GameLogic.Model.BattleArenaStatus status = bEvent.data.GetObject(0) as Civilization.GameLogic.Model.BattleArenaStatus;
                    if (status != null)
                    {
                        mTommorrowBattleState = status.State;
                        UpdateBattleArenaPanelState();

                    }
                }
            }           
        }

        private void ArenaBattleTimeState(ObjectEvent bEvent)
        {
            if (bEvent != null && bEvent.data != null)
            {
                // Updates the time state and both countdowns together from one payload. The timer
                // then keeps counting them down until the next event overwrites them.
                if (bEvent.data.GetObject(0) is Civilization.GameLogic.Model.BattleArenaTime)
                {
                    Civilization.GameLogic.Model.BattleArenaTime state = bEvent.data.GetObject(0) as Civilization.GameLogic.Model.BattleArenaTime;
                    if (state != null)
                    {
                        mBattleTimeState = state.TimeState;
                        mLeftStateTime = state.LeftStateTime;
                        mTommorwStateLeftTime = state.TommorwStateLeftTime;
                        UpdateBattleArenaPanelState();
                    }
                }
            }           
        }

        private void ArenaBattleGetRewardBack(ObjectEvent bEvent)
        {
            if (bEvent != null && bEvent.data != null)
            {
                Civilization.GameLogic.Model.NetData data = bEvent.data.GetObject(0) as Civilization.GameLogic.Model.NetData;
                // Only a success code acts; any other code or payload is ignored without a
                // message.
                if (data != null && data.Error_Code == GameLogic.Model.ARENA_ERROR.ARENA_ERROR_SUCCESS)
                {
                    // The cleared flag is not pushed here. The next timer tick passes it to the
                    // panel through UpdateBattleArenaPanelState.
                    mReceived = false;
                    System.Collections.Generic.List<string> reward = new System.Collections.Generic.List<string>();
                    // The award panel shows the single reward id stored from the last self-mode
                    // rank reply. It shows 0 if no such reply has arrived since the service was
                    // created.
                    reward.Add(mRewardID.ToString());
                    Civilization.GameLogic.API.CommonUI.ShowAwardPanel(reward);
                }
            }
        }

        private void OnGetRewardBtnClick(BubbleEventBase bEvent)
        {
            if (mBattleArenaDataService != null)
            {
                mBattleArenaDataService.RequestBattleArenaGetReward();
            }
        }

        public void OnArenaRankDataBackEventHandler(ObjectEvent bEvent)
        {
            // Replies are dropped while no panel is shown, so state fields are not updated in that
            // case.
            if (bEvent != null && bEvent.data!=null && mBattleArenaPanel != null)
            {
                Civilization.GameLogic.Model.ArenaRankData data = bEvent.data.GetObject(0) as Civilization.GameLogic.Model.ArenaRankData;
                // Only self-mode replies are handled here. Replies for a chosen tier are handled
                // by BattleArenaStagePanelService, which subscribes to the same event.
                if (data != null && data.Mode == ARENA_RANK_MODE.PLAY_ARENA_RANK_MODE_SELF)
                {
                    mTodayBattleState = data.TodayBattleState;
                    mTommorrowBattleState = data.TomorrowBattleState;
                    mReceived = data.Breceived;
                    mRewardID = data.RewardID;
                    // The panel gets the whole event store, not just the parsed data. The stored
                    // states reach it on the next timer tick.
                    mBattleArenaPanel.FreshUIData(bEvent.data);
                }
            }
        }

        private void SignUpBtnClick(BubbleEventBase bEvent)
        {
            Civilization.GameLogic.API.UIService.Open<BattleArenaSignUpPanelService>();            
        }

        private void CloseBtnClick(BubbleEventBase bEvent)
        {
            Civilization.GameLogic.API.UIService.Close<BattleArenaPanelService>();
        }

        private void BattleArenaPanelShow(BubbleEventBase bEvent)
        {
            // Seeds both day states from the role's cached values, so the panel has something to
            // show before the server reply arrives.
            mTodayBattleState = (Civilization.GameLogic.Model.BattleState)Civilization.GameLogic.API.Role.ArenaTodayState;
            mTommorrowBattleState = (Civilization.GameLogic.Model.BattleState)Civilization.GameLogic.API.Role.ArenaTomorrowState;
            if (mBattleArenaDataService != null)
            {
                // Fills both countdown fields by reference and returns the current time state, so
                // all three come from one source.
                mBattleTimeState = mBattleArenaDataService.GetCurrArenaBattleTimeState(ref mLeftStateTime, ref mTommorwStateLeftTime);
            }
            UpdateBattleArenaPanelState();
            
            if (mBattleArenaDataService != null)
            {
                //竞技场状态FOR UPDATE               
                mBattleArenaDataService.RequestBattleArenaPanelData(0, -10, BattleArenaPanelService.QUERY_AMOUNT*2);                
            }
        }

        private void BeginBattleClick(BubbleEventBase bEvent)
        {
            Civilization.GameLogic.API.UIService.Open<BattleArenaStartPanelService>();            
        }

        private void OnUpdateTimerEvent(Civilization.Core.Var.VarStore varStore)
        {
            // Both countdowns stop at zero. A value of 3, for example, reads 2, 1, 0, 0 over the
            // next four ticks.
            if (mLeftStateTime > 0)
            {
                mLeftStateTime--;
            }

            if (mTommorwStateLeftTime > 0)
            {
                mTommorwStateLeftTime--;
            }
            UpdateBattleArenaPanelState();
        }

        private void UpdateBattleArenaPanelState()
        {
            // The single place where state reaches the panel. It does nothing while the panel is
            // not shown, so handlers may call it at any time.
            if (mBattleArenaPanel != null)
            {
                mBattleArenaPanel.UpdateUIState(mTodayBattleState, mTommorrowBattleState, mBattleTimeState, mLeftStateTime, mTommorwStateLeftTime, mReceived);
            }
        }
        #endregion
    }
}
