/*
 * Drives the confirm-dispatch panel for sending an army to one map tile. Create registers server
 * callbacks for army, map and guild messages, and they stay registered until Destroy. Start reads
 * the march type, target data coordinates, army item and real-army flag from the start store, adds
 * a city flag and the target name to it, then shows the panel and subscribes to its events and
 * data changes. Panel events and data changes either rebuild the army summary from local services
 * or send map and guild queries. Server replies are parsed by index and pushed to the panel as
 * totals and warnings. The handlers read the target and army fields that Start stored.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Core;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Event;
namespace Civilization.GameLogic.Service
{
	public class ChooseArmySurePanelService : BaseService  
	{
		private ChooseArmySurePanel mPanel;
        /// <summary>
        /// Filled lazily by OnArmyGeneralInfo, while ShowArmyInfo fetches it again on every call.
        /// </summary>
        DFormationSer mFormationSer;
        SoldierSubTypeLvSerializer _soldierSubTypeLv;

		/// <summary>
		/// Looked up on first use and cached; a null result is looked up again on the next access.
		/// </summary>
		private SoldierSubTypeLvSerializer soldierSubTypeLv
		{
			get {
				if (_soldierSubTypeLv == null)
				{
					_soldierSubTypeLv = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
				}
				return _soldierSubTypeLv; 
			}
		}
		ResourcesBlockSerializer _blockSerializer;
		private ResourcesBlockSerializer ResourcesBlockSer
		{
			get {
				if (_blockSerializer == null)
				{
					_blockSerializer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
				}
				return _blockSerializer; 
			}
		}
		/// <summary>
		/// Callbacks live from Create to Destroy, so they can fire while no panel is shown; each
		/// handler checks mPanel before touching it.
		/// </summary>
		public override bool Create()
		{
			if (base.Create())
			{
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, OnArmyHandler);
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnSceneHandler);
				API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, OnAllianceHandler);
				return true;
			}
			return false;
		}

        /// <summary>
        /// Any general data change reruns the panel-show path, which refreshes the army summary and
        /// re-sends the warning query.
        /// </summary>
        void UpdateGeneral(ObjectEvent oEvent)
        {
            OnShowPanelHandler(null);
        }

        public void UpdateArmy(ObjectEvent oEvent)
        {
            if (mPanel != null && oEvent != null && oEvent.data != null)
            {
                // The payload is an int followed by the ArmyInfo object; rewinding to 0 makes
                // reading start at the first field whatever earlier readers consumed.
                oEvent.data.Position = 0;
                int index = oEvent.data.GetInt();
                ArmyInfo army = oEvent.data.GetObject() as ArmyInfo;
                // Only updates for this panel's army are applied; a panel started without an
                // army takes none.
                if (army != null && mArmyInfo != null && mArmyInfo.army != null && army.strUID.Equals(mArmyInfo.army.strUID))
                {
                    mPanel.UpdateArmyInfo(army);
                }
            }
        }

		private void OnAllianceHandler(VarStore args)
		{
			// Index 2 is the sub-message id; a grid-limit reply whose next int is 1 shows warning
			// type 3 for the target tile, and every other sub-message is ignored.
			int index = 2;
			AllianceService.SC_SUB_MSG msg = (AllianceService.SC_SUB_MSG)args.GetInt(index++);
			
			if (msg == AllianceService.SC_SUB_MSG.SC_GUILD_QUERY_GUILD_GRID_LIMIT_INFO)
			{
				bool b = args.GetInt(index++) == 1;
				if (b && mPanel != null)
				{
					mPanel.OnShowWarn(3, mnDataX, mnDataY);
				}
			}
		}

		void OnSceneHandler(VarStore args)
		{
			int nFlag = 2;
			// Sub-id 12 is also the id QueryResLimit sends; sub-ids other than 6 and 12 are
			// ignored.
			switch (args.GetInt(nFlag++))
			{
				case 6://出征数量
					OnArmyCount(nFlag, args);
					break;
				case 12:
					OnShowLimit(nFlag, args);
					break;
			}
		}

        
        void OnShowLimit(int p, VarStore args)
        {
            // The warning type is the int right after the sub-id and is shown together with the
            // stored target coordinates.
            int type = args.GetInt(p++);
            if (mPanel != null)
            {
                mPanel.OnShowWarn(type, mnDataX, mnDataY);
            }
        }

        void OnArmyCount(int p, VarStore args)
        {
            int armyCount = args.GetInt(p++);
            if (mPanel != null)
            {
                mPanel.OnChuZheng(armyCount);
            }
        }
		private void OnArmyHandler(VarStore args)
		{
			int nFlag = 2;//跳过消息类型和包长度
            FormationService.SC_SUB_MSG msg = (FormationService.SC_SUB_MSG)args.GetInt(nFlag++);
			// Sub-messages other than these two are ignored.
			switch (msg)
			{
                case FormationService.SC_SUB_MSG.SC_SUB_MSG_ARMY_ARMY_HEROS:
					OnArmyGeneralInfo(nFlag, args);
					break;
                case FormationService.SC_SUB_MSG.SC_SUB_MSG_ARMY_RECRUIT_MARCH:
				    OnArmyRecruitMarch(nFlag, args);
				    break;
			}
		}

        private void OnArmyRecruitMarch(int p, VarStore args)
        {
            if (args == null)
            {
                return;
            }

            int nResult = args.GetInt(p++);
            // A result of 1 takes the same path as confirming; any other value goes to the recruit
            // path, which does nothing when no army is bound.
            if (nResult == 1)
            {
                OnSureChooseArmy(null);
            }
            else
            {
                OnClickRecruit(null);
            }
        }

		/// <summary>
		/// True only when the target tile exists, belongs to someone other than self or the
		/// alliance and is not unowned, WorldRegionService is running, and bGoTchrough accepts the
		/// coordinates. A missing tile gives false.
		/// </summary>
		private bool EnableSiegeRatioMul2()
		{
			TileInfo stTileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)mnDataX, (ushort)mnDataY);
			if ((stTileInfo != null)
				&& (stTileInfo.Adscription != TileAds.GRID_BELONG_ALLIANCE)
				&& (stTileInfo.Adscription != TileAds.GRID_BELONG_SELF)
				&& (stTileInfo.Adscription != TileAds.GRID_BELONG_NULL)
				&& API.DataService.StateRunning<WorldRegionService>()
				&& API.DataService.Get<WorldRegionService>().bGoTchrough(mnDataX, mnDataY))
			{
				return true;
			}
			return false;
		}

        private void OnArmyGeneralInfo(int p , VarStore args)
		{
            // Reply layout after the sub-id: formation id, a count that is read and not used, the
            // number of entries, then five fields for each general.
            int nFormationId = args.GetInt(p++);
            int nCount = args.GetInt(p++);
            int nCurCount = args.GetInt(p++);
            mGeneralList = new List<General>();
            long nCarry = 0;
            long nCountSoldiers = 0;
            int nStaminaMin = 0;
			bool bEnableSiegeRatioMul2 = EnableSiegeRatioMul2();
            // All five fields are read even for a general not found locally, so p stays aligned
            // with the next entry.
            for (int i = 0; i < nCurCount; ++i)
            {
                string strGeneralUID = args.GetString(p++);
                long lTimeStart = args.GetInt64(p++);//0:表示可出征
                int nCurSoldiers = args.GetInt(p++);//当前士兵
                int nCurStamina = args.GetInt(p++);//当前体力
                int nStamina = (int)args.GetFloat(p++);
                // The lowest stamina is taken from the float field after truncation, with the
                // first entry as the seed; with no entries it stays 0.
                if (i == 0)
                {
                    nStaminaMin = nStamina;
                }
                else
                {
                    if (nStamina < nStaminaMin)
                    {
                        nStaminaMin = nStamina;
                    }
                }
                General curGeneral = GetGeneralByUID(strGeneralUID);
                if (curGeneral != null)
                {
                    // Recruit time and soldier count are set on the Clone() result, which is the
                    // object added to the list.
                    General general = curGeneral.Clone();
                    general.lRecruitTime = lTimeStart;
                    if (RealArmy)
                    {
						general.nCurSoldiers = nCurSoldiers;
                    }
                    else
                    {
                        //钻石出兵,按照最大士兵数出兵
                        general.nCurSoldiers = curGeneral.nMaxSoldiers;
                    }
                    SoldierLvTypeInfo stSolidierInfo = soldierSubTypeLv.GetSoldierInfoByType(general.nSoldierLvType);
                    if (stSolidierInfo != null)
                    {
                        // Carry uses the server soldier count even when the list entry shows max
                        // soldiers. For example, 101 soldiers × CarryRes 1.5 = 151.5, which is
                        // rounded up to 152.
                        nCarry += (int)Math.Ceiling(nCurSoldiers * stSolidierInfo.CarryRes);
                    }

					int r = 0;
					if (bEnableSiegeRatioMul2)
					{
						// The cast truncates. For example, 100 soldiers × SiegeRatioInit 2 × (5000
						// / 10000) = 100, which is added to ceil(100 × SiegeRatio).
						r = (int)(nCurSoldiers * general.SiegeRatioInit * (general.SiegeRatioMul2 / 10000.0f));
					}
					nCountSoldiers += (int)Math.Ceiling(nCurSoldiers * general.SiegeRatio) + r;

                    mGeneralList.Add(general);
                }
            }
            string strName = string.Empty;
            if (mFormationSer == null)
            {
                // Fetched once and kept; if it is still null, the name stays empty and a null
                // formation is passed to the panel.
                mFormationSer = API.Serial.GetXmlSerializer<DFormationSer>(string.Empty);
            }
            DFormationInfo formationInfo = mFormationSer != null ? mFormationSer.GetFormationById(nFormationId) : null;
            if (formationInfo != null)
            {
                strName = formationInfo.Name;
            }
            if (mPanel != null)
            {
                mPanel.ShowArmyInfo(strName, nCarry, nCountSoldiers, nStaminaMin, mGeneralList, formationInfo);
            }
		}

		/// <summary>
		/// Builds the summary from local general and army data instead of a server reply; it
		/// returns without touching the panel when either service, the generals or the army is
		/// missing.
		/// </summary>
		private void ShowArmyInfo(string armyUID)
		{
			long weight = 0;
			long attackCity = 0;
			int staminaMini = int.MaxValue;
			string armyName = string.Empty;
			GeneralInfoService gs = API.DataService.Get<GeneralInfoService>();
			ArmyInfoService am = API.DataService.Get<ArmyInfoService>();
			if (am == null || gs == null || gs.GetGenerals == null)
			{
				return ;
			}
			ArmyInfo armyInfo = am.GetArmyInfoByUID(armyUID);
			if (armyInfo == null)
			{
				return ;
			}
			// weight and attackCity are filled by reference with the carry and siege totals that the panel
			// shows.
			mGeneralList = gs.GetGeneralByArmyUID(armyUID, mnDataX,mnDataY, ref weight, ref attackCity, RealArmy);
			mFormationSer = API.Serial.GetXmlSerializer<DFormationSer>(string.Empty);
			DFormationInfo formationInfo = mFormationSer.GetFormationById(armyInfo.nFormationID);
			//城内侦查 圣地侦查 和出征需求一致匹配最小体力
			staminaMini = HeroManager.Instance.GetMinStamina(mGeneralList);
			if (mFormationSer != null)
			{
				if (formationInfo != null)
				{
					armyName = formationInfo.Name;
				}
			}
			if (mPanel != null)
			{
				mPanel.ShowArmyInfo(armyName , weight, attackCity, staminaMini, mGeneralList, formationInfo);
            }
		}

		/// <summary>
		/// Returns null when GeneralInfoService is not running or does not know the UID.
		/// </summary>
		private General GetGeneralByUID(string strUID)
		{
			if (API.DataService.StateRunning<GeneralInfoService>())
			{
				GeneralInfoService generalInfoSrv = API.DataService.Get<GeneralInfoService>();
				if (generalInfoSrv != null)
				{
					return generalInfoSrv.GetGeneralByUID(strUID);
				}
			}
			return null;
		}

        /// <summary>
        /// Target tile data coordinates from start-store slots 1 and 2, used by the tile lookups,
        /// the queries and the warnings.
        /// </summary>
        int mnDataX;
        int mnDataY;
        /// <summary>
        /// Slot 6 of the start store; when false, listed generals are given their max soldier count
        /// instead of the server count.
        /// </summary>
        bool RealArmy;
        MarchType marchTyep;
        /// <summary>
        /// Slot 3 of the start store; when null, no army is bound, so the army queries, updates and
        /// recruit are skipped.
        /// </summary>
        ArmyItem mArmyInfo;
        List<General> mGeneralList;

		public override bool Start(VarStore varStore = null)
		{
			if (base.Start(varStore))
			{
                // With a null store, the fields keep their values from the previous Start.
                if (varStore != null)
                {
					marchTyep = (MarchType)varStore.GetInt(0);
                    mnDataX = varStore.GetInt(1);
                    mnDataY = varStore.GetInt(2);
                    // Slot 0 is the march type and slots 1 and 2 are the coordinates; these must
                    // be set before GetTarget runs, because it reads them.
                    mArmyInfo = varStore.GetObject(3) as ArmyItem;
                    if (mArmyInfo != null && mArmyInfo.army != null)
                    {
                        City city = GetCity(mArmyInfo.army.strCityUID);
                        // Slot 4 is overwritten with whether the bound army's city is known
                        // locally.
                        varStore.SetBool(4, city != null);
                    }
                    else
                    {
                        varStore.SetBool(4, false);
                    }
                    RealArmy = varStore.GetBool(6);
					// The target name is appended after the existing slots, so the panel receives
					// it at the end of the same store.
					varStore.AddString(GetTarget());
                }
				// The panel is shown with the augmented store before listeners are attached; Stop
				// removes the same seven listeners.
				mPanel = Helper.GUI.ShowPanel<ChooseArmySurePanel>(varStore);
                mPanel.AddEventListener((int)ChooseArmySurePanel.EventArgs.ClickRes, OnClickRes);
                mPanel.AddEventListener((int)ChooseArmySurePanel.EventArgs.ClickBuildInfo, OnClickBuildInfo);
                mPanel.AddEventListener((int)ChooseArmySurePanel.EventArgs.ShowPanel, OnShowPanelHandler);
				mPanel.AddEventListener((int)ChooseArmySurePanel.EventArgs.Close, OnCloseHandler);
				mPanel.AddEventListener((int)ChooseArmySurePanel.EventArgs.QueryArmyCount, QueryArmyCount);
                mPanel.AddEventListener((int)ChooseArmySurePanel.EventArgs.SureChooseArmy, OnSureChooseArmy);
                mPanel.AddEventListener((int)ChooseArmySurePanel.EventArgs.ClickRecruit, OnClickRecruit);
                #region Event
                // These subscriptions are paired with the removals in Stop.
                API.Event.Add(EventDefine.GeneralInfoDataView_Change, UpdateGeneral);
                API.Event.Add(EventDefine.ArmyInfoDataView_Change, UpdateArmy);
                #endregion
				return true;
			}
			return false;
		}

		private void QueryAllianceGold()
		{
			VarStore args = VarStore.CreateVarStore();
			// Guild request with sub-id 56 and no other fields.
			args.AddInt(56);
			Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, args);
		}

        private void OnClickRecruit(BubbleEventBase bEvent)
        {
            if (mArmyInfo != null && mArmyInfo.army != null)
            {
                VarStore args = VarStore.CreateVarStore();
                // The recruit panel receives the city UID first, then the army UID.
                args.AddString(mArmyInfo.army.strCityUID);
                args.AddString(mArmyInfo.army.strUID);
                API.UIService.Open<RecruitPanelService>(args);
            }
        }
		/// <summary>
		/// Returns the display name of the target tile. A resource block gets its localized block
		/// name looked up by resource id and level. Anything else gets the building name plus
		/// localized level text. The result is empty when the tile info, tile, serializer or build
		/// info is missing.
		/// </summary>
		string GetTarget()
		{
			int ll = 0;
			int rt = 0;
			TileInfo stTileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)mnDataX, (ushort)mnDataY);
			Tile tile = WorldMapManager.Instance.GetTileByDataCoord(mnDataX, mnDataY);
			if ((stTileInfo != null) && (tile != null) && (ResourcesBlockSer != null))
			{
				ll = tile.resLevel;
				rt = tile.resId;

				string s = string.Empty;
				if (stTileInfo.CityType == CityType.CONF_CITY_TYPE_BLOCK)
				{
					ResourcesBlockSerializer stSer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
					return s = API.Text.GetUIString(stSer.GetBlockName(rt, ll));
				}
				else
				{
					WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo(stTileInfo.BuildId);
					if (buildInfo != null)
					{
						s = API.UITools.GetBuildName(buildInfo.CityType);
						return API.StringHelper.StringBuilder(s, API.Text.GetUIString("UI_Level", buildInfo.Level));
					}
				}
			}
			return string.Empty;
		}

        void OnSureChooseArmy(BubbleEventBase bEvent)
        {
            // This service closes first, then the main panel is brought back, either by ShowPart
            // if it is running or by opening it as ground.
            API.UIService.Close<ChooseArmySurePanelService>();
            
			if (API.UIService.StateRunning<MainPanelService>())
			{
				API.UIService.Get<MainPanelService>().ShowPart();
			}
			else
			{
				API.UIService.OpenGround<MainPanelService>();
			}
            
            // The army selection panel stays open only when the NotCloseChoArmyPanel setting is
            // on.
            if (!API.Setting.NotCloseChoArmyPanel && API.UIService.StateRunning<ChooseArmyPanelService>())
            {
                API.UIService.Close<ChooseArmyPanelService>();
            }
            if (API.UIService.StateRunning<WorldTreasurePanelService>())
            {
                API.UIService.Close<WorldTreasurePanelService>();
            }
            if (API.UIService.StateRunning<BigTreasurePanelService>())
            {
                API.UIService.Close<BigTreasurePanelService>();
            }
        }
		/// <summary>
		/// Also called with a null event from UpdateGeneral; the event itself is never read.
		/// </summary>
		void OnShowPanelHandler(BubbleEventBase bEvent)
		{
			if (mArmyInfo != null && mArmyInfo.army != null && !string.IsNullOrEmpty(mArmyInfo.army.strUID))
			{
				OnQueryArmyInfo(mArmyInfo.army.strUID);
			}
			QueryWarning();
		}

		private void QueryWarning()
		{
			TileInfo stTileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)mnDataX, (ushort)mnDataY);
			Tile tile = WorldMapManager.Instance.GetTileByDataCoord(mnDataX, mnDataY);
			if ((stTileInfo != null) && (tile != null) && (ResourcesBlockSer != null))
			{
				// Only defend marches onto resource blocks that are not treasure boxes are
				// checked. An OccupyType of 1 sends the guild query and any other type sends the
				// map limit query, whose reply comes back as map sub-id 12.
				if ((stTileInfo.CityType == CityType.CONF_CITY_TYPE_BLOCK) && (marchTyep == MarchType.PURPOSE_TYPE_Defend) && !stTileInfo.bTreasureBox())
				{
					// 检测发放补给
					ResourcesblockInfo blockInfo = ResourcesBlockSer.GetRessourceInfo(tile.resId, tile.resLevel);
					if (blockInfo != null && blockInfo.OccupyType == 1)
					{
						QueryAllianceGold();
					}
					else
					{
						QueryResLimit();
					}
				}
			}
		}

		private void QueryResLimit()
		{
			VarStore args = VarStore.CreateVarStore();
			args.AddInt(12);
			args.AddInt(mnDataX);
			args.AddInt(mnDataY);
			Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, args);
		}
		private void QueryArmyCount(BubbleEventBase bEvent)
		{
			BubbleEvent evt = bEvent as BubbleEvent;
			if (evt != null && evt.data != null)
			{
				// Coordinates come from event-data slots 0 and 1, not from the stored target, and
				// are sent with map sub-id 5.
				int x = evt.data.GetInt(0);
				int y = evt.data.GetInt(1);
				VarStore args = VarStore.CreateVarStore();
				args.AddInt(5);
				args.AddInt(x);
				args.AddInt(y);
				Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, args);
			}
		}

		private void OnCloseHandler(BubbleEventBase bEvent)
		{
			API.UIService.Close<ChooseArmySurePanelService>();
		}

		private void OnClickBuildInfo(BubbleEventBase bEvent)
		{
			DAllianceBuildSer buildSer = API.Serial.GetXmlSerializer<DAllianceBuildSer>(string.Empty);
			if (mPanel == null || buildSer == null)
			{
				return ;
			}
			UIEvent evt = bEvent as UIEvent;
			if (evt != null)
			{
				// Event-data slot 0 holds the alliance build type used to look up the build info.
				int buildType = evt.data.GetInt(0);
				DAllianceBuildInfo buildInfo = buildSer.GetByType(buildType);
				if (buildInfo != null)
				{
					mPanel.SetBuildInfo(buildInfo);
				}
			}
		}

		private void OnQueryArmyInfo(string uid)
		{
			ShowArmyInfo(uid);
		}
		private void OnClickRes(BubbleEventBase bEvent)
		{
			UIEvent evt = bEvent as UIEvent;
			if (evt != null)
			{
				ArmyItem armyItem = evt.data.GetObject(0) as ArmyItem;
				if (armyItem != null)
				{
					// Transport opens only when the army's city is known locally, and it receives
					// the whole event data; otherwise a cannot-carry text is shown.
					if (GetCity(armyItem.army.strCityUID) != null)
					{
						API.UIService.Open<AllianceTransportPanelService>(evt.data);
					}
					else
					{
						API.CommonUI.ShowSystemText(API.Text.GetUIString("UICanNotCarry"), Civilization.Lanuch.SystemText.SystemType.Text, false);
					}
				}
			}
		}

		City GetCity(string strCityUID)
		{
			if (API.DataService.StateRunning<CityInfoService>())
			{
				CityInfoService cityInfoSrv = API.DataService.Get<CityInfoService>();
				if (cityInfoSrv != null)
				{
					return cityInfoSrv.GetCityByUID(strCityUID);
				}
			}
			return null;
		}

		public void SetResList(VarStore varStore)
		{
			if (mPanel != null)
			{
				// Slot 0 is expected to hold a Dictionary<int, long>; any other object makes map
				// null before it is passed on.
				Dictionary<int, long> map = varStore.GetObject(0) as Dictionary<int, long>;
				mPanel.SetResList(map);
			}
		}
	
		public override bool Stop()
		{
			if (base.Stop())
			{
				// Removes the same listeners and subscriptions as Start and hides the panel, but
				// mPanel keeps its reference and the server callbacks stay until Destroy.
				mPanel.RemoveEventListener((int)ChooseArmySurePanel.EventArgs.Close, OnCloseHandler);
                mPanel.RemoveEventListener((int)ChooseArmySurePanel.EventArgs.ClickRes, OnClickRes);
                mPanel.RemoveEventListener((int)ChooseArmySurePanel.EventArgs.ClickBuildInfo, OnClickBuildInfo);
				mPanel.RemoveEventListener((int)ChooseArmySurePanel.EventArgs.QueryArmyCount, QueryArmyCount);
				mPanel.RemoveEventListener((int)ChooseArmySurePanel.EventArgs.ShowPanel, OnShowPanelHandler);
                mPanel.RemoveEventListener((int)ChooseArmySurePanel.EventArgs.SureChooseArmy, OnSureChooseArmy);
                mPanel.RemoveEventListener((int)ChooseArmySurePanel.EventArgs.ClickRecruit, OnClickRecruit);
                #region Event
                API.Event.Remove(EventDefine.GeneralInfoDataView_Change, UpdateGeneral);
                API.Event.Remove(EventDefine.ArmyInfoDataView_Change, UpdateArmy);
                #endregion
				Helper.GUI.HidePanel<ChooseArmySurePanel>();
				return true;
			}
			return false;
		}
	
		public override bool Destroy()
		{
			if (base.Destroy())
			{
				// Undoes Create's registrations, then destroys the panel and drops the reference.
				API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, OnArmyHandler);
				API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnSceneHandler);
				API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, OnAllianceHandler);
				Helper.GUI.DestroyPanel<ChooseArmySurePanel>();
				mPanel = null;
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
	}
}
