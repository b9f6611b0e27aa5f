/*
 * Runs the army overview panel. Start builds a summary VarStore (army count and cap, soldiers,
 * hourly resource use, reserve totals, one cell per army with a general), shows ArmyPanel with it,
 * and then wires the panel buttons, two server callbacks, an army-data event and a role property.
 * Server replies update the cached reserve totals and the city-full flag. Army-data events trigger
 * a throttled, timer-delayed RefreshUI that sends a new query and rebuilds the summary. Stop
 * unhooks the panel, the event and the property, but the server callbacks stay registered until
 * Destroy, so the handlers check mPanel before using it.
 */
namespace Civilization.GameLogic.Service
{
	using Civilization.Core.Event;
	using Civilization.Core.Helpers;
	using Civilization.Core.Var;
	using Civilization.GameLogic;
	using Civilization.GameLogic.Delegate;
	using Civilization.GameLogic.Event;
	using Civilization.GameLogic.Net;
	using Civilization.GameLogic.ServerData;
	using Civilization.GameLogic.UI;
	using Civilization.Launch;
	using Civilization.Launch.Delegate;
	using Civilization.Launch.Event;
	using Civilization.Lanuch.SystemText;
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class ArmyPanelService : BaseService
	{
		private ArmyPanel mPanel;
		/// <summary>
		/// Both serializers are fetched from API.Serial on first access through the properties
		/// below and then cached.
		/// </summary>
		private Civilization.Lanuch.Serializer.SoldierSubTypeLvSerializer _soldierSubTypeLv;
		private Civilization.Lanuch.Serializer.WorldAreaSerializer _worldArea;
		/// <summary>
		/// Reserve totals per troop type, summed over the entries of the last building message with
		/// sub-message 4. GetTopInfo copies them into the panel data.
		/// </summary>
		private long mInfRedifCount;
		private long mCavRedifCount;
		private long mArcRedifCount;
		private bool flag;
		/// <summary>
		/// Server timestamp of the last RefreshUI. OnArmyViewChange uses it to skip events that
		/// arrive less than 5 after it.
		/// </summary>
		private long mLastUpdateUISec;
		/// <summary>
		/// Both flags start true, so CreatArmyHandler refuses until they are cleared.
		/// CityArmyIsFull is recomputed on each GetTopInfo, and CityisFull on each army-count
		/// reply.
		/// </summary>
		private bool CityArmyIsFull = true;
		private bool CityisFull = true;

		public ArmyPanelService()
		{
		}

		private Civilization.Lanuch.Serializer.SoldierSubTypeLvSerializer soldierSubTypeLv {
			get {
				if(_soldierSubTypeLv == null) {
					_soldierSubTypeLv = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.SoldierSubTypeLvSerializer>();
				}
				return _soldierSubTypeLv;
			}
		}
		private Civilization.Lanuch.Serializer.WorldAreaSerializer worldArea {
			get {
				if(_worldArea == null) {
					_worldArea = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.WorldAreaSerializer>();
				}
				return _worldArea;
			}
		}

		/// <summary>
		/// Like the other lifecycle overrides, this succeeds only when the base step succeeds.
		/// </summary>
		public override bool Create()
		{
			if (base.Create())
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Handles building messages. After skipping the first two slots it reads a sub-message,
		/// and only sub-message 4 carries reserve data, as repeated four-slot entries: one skipped
		/// slot, then infantry, cavalry and archer counts. With 8 slots left after the sub-message,
		/// 8 / 4 = 2 entries are summed; a trailing partial entry is dropped by the integer
		/// division.
		/// </summary>
		private void OnReciveBuildRecruitMsg(VarStore varstore)
		{
			if (varstore == null || varstore.GetCount() == 0)
			{
				return;
			}
			varstore.Position = 2;
			// The totals are cleared before the sub-message check, so a building message with any
			// other sub-message also leaves them at zero.
			mInfRedifCount = 0L;
			mCavRedifCount = 0L;
			mArcRedifCount = 0L;
			int subMsg = varstore.GetInt();
			if (subMsg != 4)
			{
				return;
			}
			int entryCount = (varstore.GetCount() - varstore.Position) / 4;
			while (entryCount > 0)
			{
				varstore.Position++;
				mInfRedifCount += varstore.GetInt64();
				mCavRedifCount += varstore.GetInt64();
				mArcRedifCount += varstore.GetInt64();
				entryCount--;
			}
			// The totals are kept while the panel is closed, so the next GetTopInfo can still show
			// them.
			if (mPanel == null)
			{
				return;
			}
			mPanel.UpdateRedif(mInfRedifCount, mCavRedifCount, mArcRedifCount);
			long crop = 0L;
			long wood = 0L;
			long metal = 0L;
			long stone = 0L;
			// A cost value stays 0 for any resource that GetCostRes cannot read.
			GetCostRes(ref crop, ref wood, ref metal, ref stone);
			mPanel.UpdateCost(crop, wood, metal, stone);
		}

		/// <summary>
		/// Writes each resource's hourly consumption into its ref argument. If ResourceInfoService
		/// is not running or a resource is missing, that argument keeps the caller's value, which
		/// every caller here sets to 0.
		/// </summary>
		private void GetCostRes(ref long Crop, ref long Wood, ref long Metal, ref long Stone)
		{
			if (!API.DataService.StateRunning<ResourceInfoService>())
			{
				return;
			}
			ResourceInfoService resourceService = API.DataService.Get<ResourceInfoService>();
			if (resourceService == null)
			{
				return;
			}
			ResourceInfo cropInfo = resourceService.GetResource(ResType.RESOURCE_TYPE_CROP);
			if (cropInfo != null)
			{
				Crop = cropInfo.mHourConsume;
			}
			ResourceInfo woodInfo = resourceService.GetResource(ResType.RESOURCE_TYPE_WOOD);
			if (woodInfo != null)
			{
				Wood = woodInfo.mHourConsume;
			}
			ResourceInfo metalInfo = resourceService.GetResource(ResType.RESOURCE_TYPE_METAL);
			if (metalInfo != null)
			{
				Metal = metalInfo.mHourConsume;
			}
			ResourceInfo stoneInfo = resourceService.GetResource(ResType.RESOURCE_TYPE_STONE);
			if (stoneInfo != null)
			{
				Stone = stoneInfo.mHourConsume;
			}
		}

		/// <summary>
		/// Handles army-management replies and uses only the create-armies-count sub-message. From
		/// slot 2 onward it reads three-slot entries of city UID, army count and cap. Counts and
		/// caps are summed over all cities: cities at 3/3 and 2/3 give 5 &lt; 6, so CityisFull
		/// becomes false. A reply with no entries gives 0 &lt; 0, which is false, so the flag stays
		/// true.
		/// </summary>
		private void OnCityArmyCountHandler(VarStore args)
		{
			int armyCount = 0;
			int maxArmyCount = 0;
			int index = 2;
			FormationService.SC_SUB_MSG subMsg = (FormationService.SC_SUB_MSG)args.GetInt(index++);
			if (subMsg != FormationService.SC_SUB_MSG.SC_SUB_MSG_QUERY_CREATE_ARMIES_COUNT)
			{
				return;
			}
			CityisFull = true;
			int entryCount = (args.GetCount() - index) / 3;
			while (entryCount > 0)
			{
				// The city UID is read only to advance the index.
				string cityUID = args.GetString(index++);
				armyCount += args.GetInt(index++);
				maxArmyCount += args.GetInt(index++);
				entryCount--;
			}
			if (armyCount < maxArmyCount)
			{
				CityisFull = false;
			}
			// The create button is enabled even when every city is full; CreatArmyHandler shows
			// the limit message in that case.
			if (mPanel != null)
			{
				mPanel.SetCreatArmyBtnState(true);
			}
		}

		/// <summary>
		/// The summary is built before the panel is shown, so the panel opens with current data;
		/// building it also refreshes CityArmyIsFull.
		/// </summary>
		public override bool Start(VarStore varStore = null)
		{
			if (base.Start(varStore))
			{
				VarStore topInfo = GetTopInfo();
				mPanel = Helper.GUI.ShowPanel<ArmyPanel>(topInfo);
				mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, new OnBubbleEventHandler(OnCloseHandler));
				mPanel.AddEventListener(ArmyPanel.CREATARMY, new OnBubbleEventHandler(CreatArmyHandler));
				mPanel.AddEventListener(ArmyPanel.QUERYARMYINFO, new OnBubbleEventHandler(QueryArmyInfoHandler));
				mPanel.AddEventListener(ArmyPanel.DISSOLVEARMY, new OnBubbleEventHandler(DissolveArmyHandler));
				mPanel.AddEventListener(ArmyPanel.SHOWREDIFSOURCE, new OnBubbleEventHandler(OnShowRedifSoucreHanlder));
				mPanel.AddEventListener(ArmyPanel.SHOWFORCEINCREASE, new OnBubbleEventHandler(OnShowForceIncrease));
				// These server callbacks are removed only in Destroy, not in Stop.
				API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, new NetReciveManager.OnCustom(OnCityArmyCountHandler));
				API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_BUILDING, new NetReciveManager.OnCustom(OnReciveBuildRecruitMsg));
				mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, new OnBubbleEventHandler(OnShowPanel));
				API.Event.Add(EventDefine.ArmyInfoDataView_Change, new OnEventDelegate(OnArmyViewChange));
				API.Role.BindProp("CreateArmyMaxCounts", new Action(OnArmyMaxCountChange), false);
				return true;
			}
			return false;
		}

		private void OnShowForceIncrease(BubbleEventBase bEvent)
		{
			API.UIService.Open<ForceIncreasePanelService>(null);
		}

		private void OnShowRedifSoucreHanlder(BubbleEventBase bEvent)
		{
			API.UIService.Open<SoliderSourcePanelService>(null);
			API.UIService.Close<ArmyPanelService>();
		}

		/// <summary>
		/// Each time the panel is shown, fresh army-count and reserve queries are sent to the
		/// server.
		/// </summary>
		private void OnShowPanel(BubbleEventBase bEvent)
		{
			QueryCityCanArmyCount();
			QueryCityRedif();
		}

		public void RefreshForce()
		{
			if (mPanel != null)
			{
				mPanel.RefreshForce();
			}
		}

		/// <summary>
		/// Runs when the role's CreateArmyMaxCounts property changes. GetTopInfo runs first, so
		/// CityArmyIsFull follows the new cap even while the panel is closed.
		/// </summary>
		private void OnArmyMaxCountChange()
		{
			VarStore topInfo = GetTopInfo();
			if (mPanel != null)
			{
				QueryCityCanArmyCount();
				mPanel.FreshPanel(topInfo);
			}
		}

		/// <summary>
		/// Throttles army-data changes. With the last refresh at 100, an event at 104 is ignored
		/// and one at 105 schedules DelayRefreshUI after a 0.3 delay. The stamp moves only when
		/// RefreshUI runs, so events that arrive during that delay still pass the check.
		/// </summary>
		private void OnArmyViewChange(ObjectEvent oEvent)
		{
			if (API.GameTime.GetServerTimestamp - mLastUpdateUISec < 5L)
			{
				return;
			}
			Helper.Timer.CreateNormalTimer("RefreshArmyPanelUI", 0.3f, new Civilization.Core.Timer.OnTimerEvent(DelayRefreshUI), null);
		}

		private void DelayRefreshUI(VarStore var)
		{
			RefreshUI();
		}

		/// <summary>
		/// The time is stamped first, so OnArmyViewChange throttles from this refresh. The reserve
		/// totals shown come from the cache, because the query sent here has not been answered when
		/// the summary is built.
		/// </summary>
		public void RefreshUI()
		{
			mLastUpdateUISec = API.GameTime.GetServerTimestamp;
			QueryCityRedif();
			VarStore topInfo = GetTopInfo();
			if (mPanel == null)
			{
				return;
			}
			mPanel.FreshPanel(topInfo);
			long crop = 0L;
			long wood = 0L;
			long metal = 0L;
			long stone = 0L;
			GetCostRes(ref crop, ref wood, ref metal, ref stone);
			mPanel.UpdateCost(crop, wood, metal, stone);
		}

		/// <summary>
		/// Slot 0 of the event data is a UID. When it matches a city known to CityInfoService, the
		/// city formation screen opens; otherwise, including when that service is not running, the
		/// fort formation screen opens with the same data.
		/// </summary>
		private void QueryArmyInfoHandler(BubbleEventBase bEvent)
		{
			if (bEvent == null)
			{
				return;
			}
			UIEvent uiEvent = bEvent as UIEvent;
			if (uiEvent == null || uiEvent.data == null)
			{
				return;
			}
			bool isCityArmy = API.DataService.StateRunning<CityInfoService>()
				&& API.DataService.Get<CityInfoService>().GetCityByUID(uiEvent.data.GetString(0)) != null;
			if (isCityArmy)
			{
				API.UIService.Open<FormationService>(uiEvent.data);
			}
			else
			{
				API.UIService.Open<FortFormationSvr>(uiEvent.data);
			}
		}

		/// <summary>
		/// Picks a dissolve flow from the army's move status. An idle army (status NULL) with a
		/// general gets a confirm box whose text depends on whether its CityUID is a known city. A
		/// marching army only gets a notice. Any other status gets a forced-dissolve confirm that
		/// quotes the MarchArmyRetreat config value.
		/// </summary>
		private void DissolveArmyHandler(BubbleEventBase bEvent)
		{
			if (bEvent == null)
			{
				return;
			}
			UIEvent uiEvent = bEvent as UIEvent;
			if (uiEvent == null || uiEvent.data == null)
			{
				return;
			}
			ArmyItemCellData cellData = uiEvent.data.GetObject(0) as ArmyItemCellData;
			if (!API.DataService.StateRunning<ArmyInfoService>() || cellData == null || cellData.army == null)
			{
				return;
			}
			ArmyInfo armyInfo = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(cellData.army.strUID);
			if (armyInfo == null)
			{
				return;
			}
			ARMY_DYNAMIC_STATUS moveStatus = armyInfo.GetMoveStatus();
			if (moveStatus == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
			{
				if (cellData.mGeneral == null)
				{
					return;
				}
				// The cell is passed through the message box so that OnDissolveArmy receives it on
				// OK.
				VarStore dissolveData = VarStore.CreateVarStore();
				dissolveData.AddObject(cellData);
				string message = string.Empty;
				if (API.DataService.StateRunning<CityInfoService>() && API.DataService.Get<CityInfoService>().GetCityByUID(cellData.CityUID) != null)
				{
					message = API.Text.GetUIString("UIFormationMsg18");
				}
				else
				{
					message = API.Text.GetUIString("UIFormationMsg7");
				}
				API.CommonUI.ShowMsgBox(message, MessageBoxType.OK_CANCEL, new MessagePanel.MsgOkCallBack(OnDissolveArmy), dissolveData, null, null, string.Empty, string.Empty, string.Empty, false, false);
			}
			else if (moveStatus == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_MARCH)
			{
				API.CommonUI.ShowSystemText(API.Text.GetUIString("UIFormationMsg16"), SystemType.Text, false);
			}
			else
			{
				VarStore forceData = VarStore.CreateVarStore();
				forceData.AddObject(cellData);
				string message = API.Text.GetUIString("UIFormationMsg17", new object[] { API.Text.GetGameConfigString(Define.GameConfigDefine.MarchArmyRetreat) });
				API.CommonUI.ShowMsgBox(message, MessageBoxType.OK_CANCEL, new MessagePanel.MsgOkCallBack(OnForceDissolveArmy), forceData, null, null, string.Empty, string.Empty, string.Empty, false, false);
			}
		}

		/// <summary>
		/// Sends the dissolve request as int 2, city UID, army UID and int 1 on the army-management
		/// channel.
		/// </summary>
		private void OnDissolveArmy(VarStore var)
		{
			if (var == null)
			{
				return;
			}
			ArmyItemCellData cellData = var.GetObject(0) as ArmyItemCellData;
			if (cellData == null)
			{
				return;
			}
			VarStore msg = VarStore.CreateVarStore();
			msg.AddInt(2);
			msg.AddString(cellData.CityUID);
			msg.AddString(cellData.army.strUID);
			msg.AddInt(1);
			Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, msg);
		}

		/// <summary>
		/// Sends the forced request as int 15 followed by the army UID; no city UID is included.
		/// </summary>
		private void OnForceDissolveArmy(VarStore var)
		{
			if (var == null)
			{
				return;
			}
			ArmyItemCellData cellData = var.GetObject(0) as ArmyItemCellData;
			if (cellData == null)
			{
				return;
			}
			VarStore msg = VarStore.CreateVarStore();
			msg.AddInt(15);
			msg.AddString(cellData.army.strUID);
			Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, msg);
		}

		/// <summary>
		/// Checks three limits in order: the server-reported city limit, the cap flag cached by the
		/// last GetTopInfo, and then a live comparison of armies with generals against
		/// CreateArmyMaxCount. With a cap of 3 and 3 armies with generals, the limit message is
		/// shown.
		/// </summary>
		private void CreatArmyHandler(BubbleEventBase bEvent)
		{
			if (CityisFull)
			{
				API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateArmyMaxCount01"), SystemType.Text, false);
				return;
			}
			if (CityArmyIsFull)
			{
				API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateArmyMaxCount"), SystemType.Text, false);
				return;
			}
			if (!API.DataService.StateRunning<ArmyInfoService>())
			{
				return;
			}
			ArmyInfoService armyService = API.DataService.Get<ArmyInfoService>();
			if (armyService == null)
			{
				return;
			}
			if (API.Role.CreateArmyMaxCount <= armyService.GetHasGeneralCount())
			{
				API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateArmyMaxCount"), SystemType.Text, false);
				return;
			}
			// If there is no empty army, nothing happens and no message is shown.
			ArmyInfo emptyArmy = armyService.GetEmptyArmy();
			if (emptyArmy != null)
			{
				// The formation data is an empty city UID, the empty army's UID and 0.
				VarStore formationData = VarStore.CreateVarStore();
				formationData.AddString(string.Empty);
				formationData.AddString(emptyArmy.strUID);
				formationData.AddInt(0);
				API.UIService.Open<FormationService>(formationData);
			}
		}

		/// <summary>
		/// Builds the panel's start and refresh data in a fixed order. First come two ints (armies
		/// with generals, cap), then eight Int64 values (soldiers, crop, wood, metal, stone, three
		/// reserve totals), then the cell list, which may be null. If ArmyInfoService is
		/// unavailable, the store is empty and CityArmyIsFull keeps its old value.
		/// </summary>
		private VarStore GetTopInfo()
		{
			VarStore topInfo = new VarStore();
			if (!API.DataService.StateRunning<ArmyInfoService>())
			{
				return topInfo;
			}
			ArmyInfoService armyService = API.DataService.Get<ArmyInfoService>();
			if (armyService == null)
			{
				return topInfo;
			}
			int armyCount = armyService.GetHasGeneralCount();
			int maxArmyCount = API.Role.CreateArmyMaxCount;
			long soldierCount = armyService.GetCurrentSoldierCount();
			long crop = 0L;
			long wood = 0L;
			long metal = 0L;
			long stone = 0L;
			CityArmyIsFull = armyCount >= maxArmyCount;
			GetCostRes(ref crop, ref wood, ref metal, ref stone);
			topInfo.AddInt(armyCount);
			topInfo.AddInt(maxArmyCount);
			topInfo.AddInt64(soldierCount);
			topInfo.AddInt64(crop);
			topInfo.AddInt64(wood);
			topInfo.AddInt64(metal);
			topInfo.AddInt64(stone);
			topInfo.AddInt64(mInfRedifCount);
			topInfo.AddInt64(mCavRedifCount);
			topInfo.AddInt64(mArcRedifCount);
			topInfo.AddObject(GetAllArmyGenerals());
			return topInfo;
		}

		/// <summary>
		/// Returns null rather than an empty list when a needed service is not running or there are
		/// no armies. Armies are skipped if they have no general UID, an unknown general, or a cell
		/// that cannot be built.
		/// </summary>
		private List<ArmyItemCellData> GetAllArmyGenerals()
		{
			if (!API.DataService.StateRunning<ArmyInfoService>())
			{
				return null;
			}
			ArmyInfoService armyService = API.DataService.Get<ArmyInfoService>();
			if (armyService == null || !API.DataService.StateRunning<GeneralInfoService>())
			{
				return null;
			}
			GeneralInfoService generalService = API.DataService.Get<GeneralInfoService>();
			if (generalService == null)
			{
				return null;
			}
			List<ArmyInfo> armies = armyService.GetArmyGeneralsUID();
			if (armies == null || armies.Count <= 0)
			{
				return null;
			}
			ArmyInfo army = null;
			General general = null;
			List<ArmyItemCellData> cells = new List<ArmyItemCellData>();
			for (int i = 0; i < armies.Count; i++)
			{
				float stamina = 0f;
				int maxStamina = 0;
				army = armies[i];
				if (army == null || string.IsNullOrEmpty(army.generalUID))
				{
					continue;
				}
				List<General> armyGenerals = armyService.GetGeneralsByArmy(army.strUID);
				armyService.GetArmyStamina(army.strUID, ref stamina, ref maxStamina);
				general = generalService.GetGeneralByUID(army.generalUID);
				if (general == null)
				{
					continue;
				}
				// Stamina is written onto the object returned by Clone, not onto the general held
				// by GeneralInfoService.
				General generalCopy = general.Clone();
				generalCopy.nStamina = stamina;
				generalCopy.nMaxStamina = maxStamina;
				ArmyItemCellData cell = GetCellData(generalCopy, army);
				if (cell != null)
				{
					cells.Add(cell);
				}
			}
			return cells;
		}

		/// <summary>
		/// Returns null when CityInfoService is not running, which drops the army from the list.
		/// The location text is the region name at the army's return coordinates.
		/// </summary>
		private ArmyItemCellData GetCellData(General general, ArmyInfo army)
		{
			if (general == null || !API.DataService.StateRunning<CityInfoService>())
			{
				return null;
			}
			CityInfoService cityService = API.DataService.Get<CityInfoService>();
			if (cityService == null)
			{
				return null;
			}
			string regionName = API.Text.GetRegionString(Civilization.GameLogic.Scene.World.WorldMapManager.Instance.GetRegionCityName(army.nReturnX, army.nReturnY));
			return new ArmyItemCellData(army, general, regionName, -1, string.Empty, false);
		}

		private void QueryCityRedif()
		{
			VarStore msg = VarStore.CreateVarStore();
			msg.AddInt(3);
			Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_REDIF, msg);
		}

		private void QueryCityCanArmyCount()
		{
			VarStore msg = VarStore.CreateVarStore();
			msg.AddInt(14);
			Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, msg);
		}

		/// <summary>
		/// mPanel is cleared last, so the server callbacks that are still registered find the panel
		/// closed.
		/// </summary>
		public override bool Stop()
		{
			if (base.Stop())
			{
				mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, new OnBubbleEventHandler(OnCloseHandler));
				mPanel.RemoveEventListener(ArmyPanel.CREATARMY, new OnBubbleEventHandler(CreatArmyHandler));
				mPanel.RemoveEventListener(ArmyPanel.QUERYARMYINFO, new OnBubbleEventHandler(QueryArmyInfoHandler));
				mPanel.RemoveEventListener(ArmyPanel.DISSOLVEARMY, new OnBubbleEventHandler(DissolveArmyHandler));
				mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, new OnBubbleEventHandler(OnShowPanel));
				mPanel.RemoveEventListener(ArmyPanel.SHOWREDIFSOURCE, new OnBubbleEventHandler(OnShowRedifSoucreHanlder));
				mPanel.RemoveEventListener(ArmyPanel.SHOWFORCEINCREASE, new OnBubbleEventHandler(OnShowForceIncrease));
				API.Event.Remove(EventDefine.ArmyInfoDataView_Change, new OnEventDelegate(OnArmyViewChange));
				API.Role.UnBindProp("CreateArmyMaxCounts", new Action(OnArmyMaxCountChange));
				Helper.GUI.HidePanel<ArmyPanel>();
				mPanel = null;
				return true;
			}
			return false;
		}

		public override bool Destroy()
		{
			if (base.Destroy())
			{
				API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, new NetReciveManager.OnCustom(OnCityArmyCountHandler));
				API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_BUILDING, new NetReciveManager.OnCustom(OnReciveBuildRecruitMsg));
				Helper.GUI.DestroyPanel<ArmyPanel>();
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

		/// <summary>
		/// Before closing, this tells ChooseArmyPanelService and BattleArenaSignUpPanelService,
		/// when either exists, to reload their army data.
		/// </summary>
		private void OnCloseHandler(BubbleEventBase bEvent)
		{
			ChooseArmyPanelService chooseArmyService = API.UIService.Get<ChooseArmyPanelService>();
			if (chooseArmyService != null)
			{
				chooseArmyService.InitAllArmy();
			}
			BattleArenaSignUpPanelService signUpService = API.UIService.Get<BattleArenaSignUpPanelService>();
			if (signUpService != null)
			{
				signUpService.OnChangeArmy();
			}
			API.UIService.Close<ArmyPanelService>();
		}

		/// <summary>
		/// Does the same as RefreshForce; both do nothing while the panel is closed.
		/// </summary>
		public void UpdateForce()
		{
			if (mPanel != null)
			{
				mPanel.RefreshForce();
			}
		}
	}
}
