/*
 * Runs the lord screen. Start opens the lord data service for the current role, shows the panel,
 * wires each panel button to another UI service, binds role properties to panel refresh methods
 * and asks the server how many armies can be created. Server replies arrive through two
 * custom-message callbacks. The player-message callback lives from Start to Stop, while the
 * army-management callback is registered in Create and removed only in Destroy, so it can fire
 * while no panel is shown. Stop undoes Start and hides the panel; Destroy closes the data service,
 * destroys the panel and drops the army callback.
 */
namespace Civilization.GameLogic.Service
{
    using Core.Helpers;
    using Core.Var;
    using Core.Event;
    using GameLogic.UI;
    using GameLogic.Delegate;
    using Launch.Event;
    using Launch.Helpers;
    using Net;
    using Lanuch.SystemText;

    /// <summary>
    /// 角色界面
    /// </summary>
    public class LordPanelService : BaseService
    {
        public enum CS_SUBMSG_PLAYER : int
        {
            C_S_NOTICE_CHANGE = 1,	// 修改玩家公告 string
            C_S_NOTICE_QUERY = 2,	// 请求玩家公告 null
        };
        /// <summary>
        /// Server-to-client sub-message codes, read from slot 2 of a player message in
        /// OnPlayerMsgHandler; only S_C_NOTICE_CHANGE is acted on there.
        /// </summary>
        public enum SC_SUBMSG_PLAYER : int
        {
            S_C_NOTICE_CHANGE = 1,	// 玩家公告
            S_C_NOTICE_QUERY = 2,	// 通知玩家公告
        };
        private LordPanel mPanel;

        public LordPanelService()
        {

        }

        public override bool Create()
        {
            if (base.Create())
            {
                // Registered in Create rather than Start, so it survives Stop and Start cycles; it
                // is removed only in Destroy, which is why its handler checks mPanel before use.
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, OnCityArmyCountHandler);
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The data service is opened with the role's unique id as its only argument; Stop
                // and Destroy both close it.
                VarStore var = VarStore.CreateVarStore();
                var.AddString(API.Role.UniqueId);
                API.DataService.Open<LordDataService>(var);
                mPanel = Helper.GUI.ShowPanel<LordPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
				mPanel.AddEventListener(LordPanel.ON_SEND_CSMSG_PLAYER, OnSendCustomMsgPlayer);

				mPanel.AddEventListener(LordPanel.ON_OPEN_NOBILITY, OnOpenNobilityPanel);
				mPanel.AddEventListener(LordPanel.ON_CLICK_PLAYER_STATE, OnClickPlayerState);
				mPanel.AddEventListener(LordPanel.ON_CLICK_DOMAIN, OnClickDomain);
				mPanel.AddEventListener(LordPanel.ON_CLICK_RANK, OnClickRank);
				mPanel.AddEventListener(LordPanel.ON_CLICK_ACHIEVEMENT, OnClickAchievement);
				mPanel.AddEventListener(LordPanel.ON_CLICK_SYSTEMSETTING, OnClickSystemSetttingHanlder);
                mPanel.AddEventListener(LordPanel.ON_OPEN_FRIENDS, OnClickFriends);
                mPanel.AddEventListener(LordPanel.ON_CLICK_SHOW_PORTRAIT, OnClickPortraitHandler);
                mPanel.AddEventListener(LordPanel.ON_CLICK_SHOW_SKIN, OnClickSkin);
                mPanel.AddEventListener(LordPanel.ON_CLICK_MEDAL,OnClickMedal);

				// Each binding calls a parameterless handler that refreshes one panel field. Pairs
				// such as GridAmount and GridMaxAmount share a handler, so a change to either
				// value redraws the same field. Every binding here has a matching UnBindProp in
				// Stop.
				API.Role.BindProp("GuildName", OnAllianceChange, false);
                API.Role.BindProp("Name", OnNameChange, false);
				API.Role.BindProp("Prestige", OnPrestigeChange, false);

				API.Role.BindProp("GridAmount", OnTerritoryChange, false);
                API.Role.BindProp("GridMaxAmount", OnTerritoryChange, false);

				API.Role.BindProp("SubCityCount", OnSubCityChange, false);
                API.Role.BindProp("PartCityMaxCounts", OnSubCityChange, false);


				API.Role.BindProp("ExtraCityCount", OnSubsidiaryChange, false);
                API.Role.BindProp("ExtraCityMaxCounts", OnSubsidiaryChange, false);

				API.Role.BindProp("Contribution", OnContriChange, false);
				API.Role.BindProp("ExploitTotal", OnExploitChange, false);

				API.Role.BindProp("PlayerNotice", OnNoticeChange, false);

                API.Role.BindProp("PlayerNobility", OnNobilityChange, false);

                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_SERVER_PLAYER, OnPlayerMsgHandler);

                // The reply arrives through OnCityArmyCountHandler, which was registered in
                // Create.
                QueryCityCanArmyCount();
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                API.DataService.Close<LordDataService>();

                // Properties are unbound before mPanel is cleared below, because each bound
                // handler calls mPanel without a null check.
                API.Role.UnBindProp("PlayerNobility", OnNobilityChange);
                API.Role.UnBindProp("GuildName", OnAllianceChange);
                API.Role.UnBindProp("Name", OnNameChange);
                API.Role.UnBindProp("Prestige", OnPrestigeChange);

                API.Role.UnBindProp("GridAmount", OnTerritoryChange);
                API.Role.UnBindProp("GridMaxAmount", OnTerritoryChange);

                API.Role.UnBindProp("SubCityCount", OnSubCityChange);
                API.Role.UnBindProp("PartCityMaxCounts", OnSubCityChange);

                API.Role.UnBindProp("ExtraCityCount", OnSubsidiaryChange);
                API.Role.UnBindProp("ExtraCityMaxCounts", OnSubsidiaryChange);

                API.Role.UnBindProp("Contribution", OnContriChange);
                API.Role.UnBindProp("ExploitTotal", OnExploitChange);

                API.Role.UnBindProp("PlayerNotice", OnNoticeChange);

                mPanel.RemoveEventListener(LordPanel.ON_OPEN_NOBILITY, OnOpenNobilityPanel);
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(LordPanel.ON_SEND_CSMSG_PLAYER, OnSendCustomMsgPlayer);
                mPanel.RemoveEventListener(LordPanel.ON_CLICK_PLAYER_STATE, OnClickPlayerState);
                mPanel.RemoveEventListener(LordPanel.ON_CLICK_DOMAIN, OnClickDomain);
                mPanel.RemoveEventListener(LordPanel.ON_CLICK_RANK, OnClickRank);
                mPanel.RemoveEventListener(LordPanel.ON_CLICK_ACHIEVEMENT, OnClickAchievement);
                mPanel.RemoveEventListener(LordPanel.ON_CLICK_SYSTEMSETTING, OnClickSystemSetttingHanlder);
                mPanel.RemoveEventListener(LordPanel.ON_OPEN_FRIENDS, OnClickFriends);
                mPanel.RemoveEventListener(LordPanel.ON_CLICK_SHOW_PORTRAIT, OnClickPortraitHandler);
                mPanel.RemoveEventListener(LordPanel.ON_CLICK_SHOW_SKIN, OnClickSkin);
                mPanel.RemoveEventListener(LordPanel.ON_CLICK_MEDAL, OnClickMedal);

                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_SERVER_PLAYER, OnPlayerMsgHandler);
                // The panel is only hidden here; Destroy is what destroys it.
                Helper.GUI.HidePanel<LordPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Closes the data service as Stop does, destroys the panel and drops the army
                // callback added in Create.
                API.DataService.Close<LordDataService>();
                Helper.GUI.DestroyPanel<LordPanel>();
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, OnCityArmyCountHandler);
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }

		void OnClickSystemSetttingHanlder(BubbleEventBase bEvent)
		{
			API.UIService.Open<SystemSettingPanelService>();
		}

		/// <summary>
		/// Forwards the panel's event data unchanged as a client player message; events that are
		/// not a UIEvent are ignored.
		/// </summary>
		void OnSendCustomMsgPlayer(BubbleEventBase bEvent)
		{
			UIEvent evt = bEvent as UIEvent;
			if (evt != null)
			{
				Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_PLAYER, evt.data);
			}
		}

        private void OnClickPortraitHandler(BubbleEventBase bEvent)
        {
            API.UIService.Open<ChangePortraitPanelService>();
        }

        private void OnClickSkin(BubbleEventBase bEvent)
        {
            API.UIService.Open<ChangeSkinPanelService>();
        }

        private void OnClickMedal(BubbleEventBase bEvent)
        {
            API.UIService.Open<CollectionsPanelService>();
        }

        void OnClickFriends(BubbleEventBase bEvent)
        {
            API.UIService.Open<FriendsPanelService>();
        }

		void OnClickAchievement(BubbleEventBase bEvent)
		{
			API.UIService.Open<AchievementPanelService>();
		}

		void OnClickRank(BubbleEventBase bEvent)
		{
			API.UIService.Open<RankPanelService>();
		}

        void OnClickPlayerState(BubbleEventBase bEvent)
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)SubPanelType.StateType);
            API.UIService.Open<PlayerBuffPanelService>(var);
        }

		void OnClickDomain(BubbleEventBase bEvent)
        {
			VarStore var = VarStore.CreateVarStore();
			var.AddInt((int)UI.PlayerResInfoPanel.InitShowType.ShowLandInfo);
			API.UIService.Open<PlayerResInfoPanelService>(var);
        }

        private void OnOpenNobilityPanel(BubbleEventBase bEvent)
        {
            API.UIService.Open<NobilityPanelService>();
        }

        /// <summary>
        /// Closes the whole service through the UI service instead of hiding the panel directly.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<LordPanelService>();
        }

        /// <summary>
        /// These refresh handlers are bound only between Start and Stop, which is while mPanel is
        /// set.
        /// </summary>
        private void OnAllianceChange()
        {
            mPanel.SetAllianceText();
        }

        private void OnNameChange()
        {
            mPanel.SetNameText();
        }

        private void OnNobilityChange()
        {
            mPanel.SetNobilityText();
        }

        private void OnPrestigeChange()
        {
            mPanel.SetPrestige();
        }

        private void OnTerritoryChange()
        {
            mPanel.SetTerritory();
        }

        private void OnSubCityChange()
        {
            mPanel.SetSubCity();
        }

        private void OnSubsidiaryChange()
        {
            mPanel.SetSubsidiary();
        }

        private void OnContriChange()
        {
            mPanel.SetContri();
        }

        private void OnExploitChange()
        {
            mPanel.SetExploit();
        }

        private void OnNoticeChange()
        {
            mPanel.SetNotice();
        }

        /// <summary>
        /// Sends only the query sub-message; OnCityArmyCountHandler handles the reply.
        /// </summary>
        private void QueryCityCanArmyCount()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)FormationService.CS_SUB_MSG.CS_SUB_MSG_QUERY_CREATE_ARMIES_COUNT);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, var);
        }

        /// <summary>
        /// Slot 2 holds the sub-message code, and slots 0 and 1 are not read here. Messages that
        /// arrive while mPanel is null are dropped.
        /// </summary>
        private void OnPlayerMsgHandler(VarStore args)
        {
            if (mPanel == null)
            {
                return;
            }

            int index = 2;

            int subMsg = args.GetInt(index++);

            if (subMsg == (int)SC_SUBMSG_PLAYER.S_C_NOTICE_CHANGE)
            {
                // Goes to the VarStore overload, which reports the notice result, not to the
                // parameterless refresh bound to PlayerNotice.
                OnNoticeChange(args);
            }
        }

        /// <summary>
        /// The result code is read from index 3, the slot after the sub-message that was taken
        /// from index 2 in OnPlayerMsgHandler. Only SUCCESS and IN_DISK show text, and every other
        /// value is ignored.
        /// </summary>
        private void OnNoticeChange(VarStore args)
        {
            int index = 3;

            int ret = args.GetInt(index++);

            switch (ret)
            {
                case (int)ChangePlayerNoticeRet.SUCCESS:
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UILordPanel034"), SystemType.Text);
                    break;
                case (int)ChangePlayerNoticeRet.IN_DISK:
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UILordPanel035"), SystemType.Text);
                    break;
                default:
                    break;
            }


        }

        /// <summary>
        /// After the sub-message in slot 2, the reply is a run of triples: city id, creatable army
        /// count and city count. The triple count is (total - 3) / 3 with integer division, so a
        /// store of 10 entries gives 2 triples at slots 3-5 and 6-8, and the last entry is skipped.
        /// Creatable counts are summed over all cities.
        /// </summary>
        private void OnCityArmyCountHandler(VarStore args)
        {
            int canArmy = 0;
            int cityCount = 0;

            int index = 2;
            FormationService.SC_SUB_MSG pvrMsg = (FormationService.SC_SUB_MSG)args.GetInt(index++);

            if (pvrMsg == FormationService.SC_SUB_MSG.SC_SUB_MSG_QUERY_CREATE_ARMIES_COUNT)
            {
                int pairsCount = (args.GetCount() - index) / 3;

                while (pairsCount > 0)
                {
                    string cityID = args.GetString(index++);
                    canArmy += args.GetInt(index++);
                    cityCount += args.GetInt(index++);

                    --pairsCount;
                }
            }

            // The summed count is only a fallback: when ArmyInfoService is running, its general
            // count replaces it. A reply with any other sub-message leaves the sum at 0.
            int hasArmy = canArmy;
            if (API.DataService.StateRunning<ArmyInfoService>())
            {
                ArmyInfoService mArmyService = API.DataService.Get<ArmyInfoService>();

                if (mArmyService != null)
                {
                    hasArmy = mArmyService.GetHasGeneralCount();
                }
            }

            // This callback can fire after Stop, so the panel is checked before the count is shown
            // against the role's maximum.
            if (mPanel != null)
            {
                mPanel.ShowArmyCount(hasArmy, API.Role.CreateArmyMaxCount);
            }
        }

        /// <summary>
        /// Fills the buff grid from LordDataService's list, and only while that data service is
        /// running.
        /// </summary>
        public void ShowBuff()
        {
            if (API.DataService.StateRunning<LordDataService>())
            {
                mPanel.ShowGrid(API.DataService.Get<LordDataService>().AllBuffList);
            }
        }
    }
}
