/*
 * Backs the world-map tile action panel: it shows a RedeployPanel for a selected tile and turns
 * the panel's button events into server messages, follow-up panels or calls into
 * CityConvertService and related data services. Start stores the tile passed in, asks for its
 * buffs, opens the panel and subscribes one handler per button event, plus a server callback for
 * sub-city renames. Stop undoes those subscriptions, hides the panel and sends the tile's server
 * coordinates as an event. Tile details can arrive before or after the panel becomes visible, and
 * both paths end in the panel's UpdateTileDetail. Area-name lookups depend on a serializer that
 * Create loads asynchronously.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using static Civilization.GameLogic.UI.MessagePanel;

namespace Civilization.GameLogic.Service
{
	/// <summary>
	/// Lifecycle is Create, then Start and Stop for each opening, then Destroy; the per-opening
	/// state lives in mPanel and mTileInfo.
	/// </summary>
	public class RedeployPanelService : BaseService
	{
		/// <summary>
		/// Set by Start and cleared in Stop, so handlers and public updates check it for null
		/// instead of assuming the panel is open.
		/// </summary>
		private RedeployPanel mPanel;

		/// <summary>
		/// Filled either by UpdateTileDetail or lazily from the world tile cache in
		/// OnShowPanelHandler; once non-null, the lazy lookup is skipped.
		/// </summary>
		private TileDetailInfo mTileDetailInfo;

		/// <summary>
		/// Written only by OnMoveCityHandler and read back within that same call.
		/// </summary>
		private int nMoveCityPosX;

		private int nMoveCityPosY;

		/// <summary>
		/// The tile taken from index 0 of Start's argument; it drives the buff query, the lazy
		/// detail lookup and the coordinates Stop sends out.
		/// </summary>
		private TileInfo mTileInfo;

		/// <summary>
		/// Null until the asynchronous load in LoadConfig completes; area lookups return empty
		/// results until then.
		/// </summary>
		private AreasIDInfoClientSerializer mAresIDInfoSerializer;

		public RedeployPanelService()
		{
		}

		public override bool Create()
		{
			// Config loading runs only after the base service is created, and a failed base
			// creation skips it.
			if (!base.Create())
			{
				return false;
			}
			// The load is asynchronous, so Create returns before the serializer field is set.
			this.LoadConfig();
			return true;
		}

		/// <summary>
		/// Reply handler for the server's sub-city rename message, registered in Start and removed
		/// in Stop.
		/// </summary>
		private void OnChangeNameHandler(VarStore args)
		{
			// The result code sits at index 2; GetInt(p++) reads index 2 and leaves p at 3 for the
			// next read.
			int p = 2;
			if ((RenameCityPanelService.SC_CHANGENAME)args.GetInt(p++) == RenameCityPanelService.SC_CHANGENAME.CHANGENAME_CAN)
			{
				// p is passed by value, so OnCanChangeName starts reading at index 3.
				this.OnCanChangeName(p, args);
			}
		}

		/// <summary>
		/// A value of 0 at index p opens the rename panel for the panel's current city; any other
		/// value shows the UIRedeploy37 text instead.
		/// </summary>
		private void OnCanChangeName(int p, VarStore args)
		{
			if (args.GetInt(p++) == 0)
			{
				// The reply can arrive after the panel is gone; with no panel there is no city UID
				// to pass, so nothing opens.
				if (this.mPanel != null)
				{
					VarStore varStore = VarStore.CreateVarStore();
					varStore.AddString(this.mPanel.GetCityUIDByPos());
					API.UIService.Open<RenameCityPanelService>(varStore);
				}
			}
			else
			{
				API.CommonUI.ShowSystemText(API.Text.GetUIString("UIRedeploy37"), Civilization.Lanuch.SystemText.SystemType.Text, false);
			}
		}

		/// <summary>
		/// A failed base Start returns before any listener or callback is added, which keeps Stop's
		/// removals from running against a half-built state.
		/// </summary>
		public override bool Start(VarStore varStore = null)
		{
			if (!base.Start(varStore))
			{
				return false;
			}
			// The argument is optional; without it mTileInfo keeps whatever value it already had
			// and no buff query is sent.
			if (varStore != null && varStore.GetCount() > 0)
			{
				TileBuffDataSvr tileBuffDataSvr = API.DataService.Get<TileBuffDataSvr>();
				this.mTileInfo = (varStore.GetObject(0) as TileInfo);
				if (this.mTileInfo != null && tileBuffDataSvr != null)
				{
					// Buff data is requested up front, before the panel is shown with the same
					// argument.
					tileBuffDataSvr.QueryTileBuff(this.mTileInfo);
				}
			}
			// Subscribed before the panel opens so a rename reply is not missed; OnClickChangeName
			// sends the matching request.
			API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_SUBCITY_NAME_CHANGE, new NetReciveManager.OnCustom(this.OnChangeNameHandler));
			// ShowPanelLowest receives the same VarStore, so the panel reads the tile from it
			// independently of this service.
			this.mPanel = Helper.GUI.ShowPanelLowest<RedeployPanel>(varStore, true);
			this.mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, new OnBubbleEventHandler(this.OnShowPanelHandler));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_DUIWU, new OnBubbleEventHandler(this.OnClickDuiWu));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_CHUZHEN, new OnBubbleEventHandler(this.OnClickChuZheng));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_DIAODONG, new OnBubbleEventHandler(this.OnClickDiaoDong));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_YUNLIANG, new OnBubbleEventHandler(this.OnClickYunLiang));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_ZHUJUN, new OnBubbleEventHandler(this.OnClickZhuJun));
			// Many action buttons share OnClickChuZheng, which simply opens the army chooser with
			// the button's data.
			this.mPanel.AddEventListener(RedeployPanel.CLICK_PVP, new OnBubbleEventHandler(this.OnClickChuZheng));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_CaiJi, new OnBubbleEventHandler(this.OnClickChuZheng));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_SEARCH, new OnBubbleEventHandler(this.OnClickChuZheng));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_SALVAGE, new OnBubbleEventHandler(this.OnClickChuZheng));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_TRAIN, new OnBubbleEventHandler(this.OnClickChuZheng));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_SEARCH_TREASURE, new OnBubbleEventHandler(this.OnClickChuZheng));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_SECRETS, new OnBubbleEventHandler(this.OnClickChuZheng));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_ADDRESSING, new OnBubbleEventHandler(this.OnClickChuZheng));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_PROBE, new OnBubbleEventHandler(this.OnClickChuZheng));
			// OnClickZhuCheng jumps into the city scene for the city at the clicked position.
			this.mPanel.AddEventListener(RedeployPanel.CLICK_ZHUCHENG, new OnBubbleEventHandler(this.OnClickZhuCheng));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_ALLINCEBUILD, new OnBubbleEventHandler(this.OnClickAllinceBuild));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_ALLIANCEINFO, new OnBubbleEventHandler(this.OnClickAllianceFort));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_ALLIANCEFORTENTRANCE, new OnBubbleEventHandler(this.OnClickAllinceFortEntrance));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_SUBCITY_SETMAINCITY, new OnBubbleEventHandler(this.OnSubCitySetMainHandler));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_SUBCITY_SETFUSHUCITY, new OnBubbleEventHandler(this.OnSubCityToFushuHandler));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_FUSHUCITY_SUBCITY, new OnBubbleEventHandler(this.OnFushuCityToSubHandler));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_CITYSTATE, new OnBubbleEventHandler(this.OnCityStateHandler));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_WRITE_MAIL, new OnBubbleEventHandler(this.OnClickWriteMail));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_MOVECITY, new OnBubbleEventHandler(this.OnMoveCityHandler));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_MOVECITY_ACTIVITY, new OnBubbleEventHandler(this.OnActivityMoveCityHandler));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_OCCUPOTION_CITYS, new OnBubbleEventHandler(this.OnOccupationCityS));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_BUY_PASS, new OnBubbleEventHandler(this.OnBuyPassHandler));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_OHTER_LORD, new OnBubbleEventHandler(this.OnClickOtherLord));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_CHANGENAME, new OnBubbleEventHandler(this.OnClickChangeName));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_DELETE, new OnBubbleEventHandler(this.OnClickDeleteFort));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_EXTEND, new OnBubbleEventHandler(this.OnClickExtendFort));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_ABANDON_TILE, new OnBubbleEventHandler(this.OnClickAbandonTileEvent));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_ABANDON_CITY, new OnBubbleEventHandler(this.OnClickAbandonCityEvent));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_CANCLE_ABANDON_TILE, new OnBubbleEventHandler(this.OnClickCancelAbandonTileEvent));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_CANCLE_ABANDON_CITY, new OnBubbleEventHandler(this.OnClickCancelAbandonCityEvent));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_QUERY_AVOID_STATE, new OnBubbleEventHandler(this.OnClickCancelQueryAvoidStateEvent));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_AVOID, new OnBubbleEventHandler(this.OnClickAvoidEvent));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_CANCLE_AVOID, new OnBubbleEventHandler(this.OnClickCancelAvoidEvent));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_ASSEMBLY, new OnBubbleEventHandler(this.OnClickAssembly));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_CANCEL_ASSEMBLY, new OnBubbleEventHandler(this.OnClickCancelAssembly));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_CITYS_UPGRADE, new OnBubbleEventHandler(this.OnClickUpgradeCityS));
			// Both help buttons share OnClickHelp, which picks the era panel from the event data
			// instead of from the button.
			this.mPanel.AddEventListener(RedeployPanel.CLICK_HELP_WAR, new OnBubbleEventHandler(this.OnClickHelp));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_HELP_PEACE, new OnBubbleEventHandler(this.OnClickHelp));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_CITY_DEFEND_UPGRADE, new OnBubbleEventHandler(this.OnClickCityDefendUpgrade));
			this.mPanel.AddEventListener(RedeployPanel.CLICK_PERSONAL_INFO, new OnBubbleEventHandler(this.OnClickPersonalBuildInfo));
			return true;
		}

		/// <summary>
		/// Removal order matters: listeners come off before mPanel is cleared, and the panel is
		/// hidden only after that.
		/// </summary>
		public override bool Stop()
		{
			if (!base.Stop())
			{
				return false;
			}
			if (this.mPanel != null)
			{
				// Each removal builds a new delegate from the same method on this instance;
				// delegate equality compares target and method, so this matches the one added in
				// Start, and a button added there needs a matching line here.
				this.mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, new OnBubbleEventHandler(this.OnShowPanelHandler));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_CHUZHEN, new OnBubbleEventHandler(this.OnClickChuZheng));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_DIAODONG, new OnBubbleEventHandler(this.OnClickDiaoDong));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_DUIWU, new OnBubbleEventHandler(this.OnClickDuiWu));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_YUNLIANG, new OnBubbleEventHandler(this.OnClickYunLiang));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_ZHUJUN, new OnBubbleEventHandler(this.OnClickZhuJun));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_TRAIN, new OnBubbleEventHandler(this.OnClickChuZheng));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_PVP, new OnBubbleEventHandler(this.OnClickChuZheng));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_CaiJi, new OnBubbleEventHandler(this.OnClickChuZheng));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_SEARCH, new OnBubbleEventHandler(this.OnClickChuZheng));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_SALVAGE, new OnBubbleEventHandler(this.OnClickChuZheng));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_SEARCH_TREASURE, new OnBubbleEventHandler(this.OnClickChuZheng));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_SECRETS, new OnBubbleEventHandler(this.OnClickChuZheng));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_ADDRESSING, new OnBubbleEventHandler(this.OnClickChuZheng));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_PROBE, new OnBubbleEventHandler(this.OnClickChuZheng));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_ZHUCHENG, new OnBubbleEventHandler(this.OnClickZhuCheng));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_ALLINCEBUILD, new OnBubbleEventHandler(this.OnClickAllinceBuild));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_ALLIANCEINFO, new OnBubbleEventHandler(this.OnClickAllianceFort));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_ALLIANCEFORTENTRANCE, new OnBubbleEventHandler(this.OnClickAllinceFortEntrance));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_SUBCITY_SETMAINCITY, new OnBubbleEventHandler(this.OnSubCitySetMainHandler));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_SUBCITY_SETFUSHUCITY, new OnBubbleEventHandler(this.OnSubCityToFushuHandler));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_FUSHUCITY_SUBCITY, new OnBubbleEventHandler(this.OnFushuCityToSubHandler));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_CITYSTATE, new OnBubbleEventHandler(this.OnCityStateHandler));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_WRITE_MAIL, new OnBubbleEventHandler(this.OnClickWriteMail));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_MOVECITY, new OnBubbleEventHandler(this.OnMoveCityHandler));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_MOVECITY_ACTIVITY, new OnBubbleEventHandler(this.OnActivityMoveCityHandler));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_OCCUPOTION_CITYS, new OnBubbleEventHandler(this.OnOccupationCityS));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_BUY_PASS, new OnBubbleEventHandler(this.OnBuyPassHandler));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_OHTER_LORD, new OnBubbleEventHandler(this.OnClickOtherLord));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_CHANGENAME, new OnBubbleEventHandler(this.OnClickChangeName));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_DELETE, new OnBubbleEventHandler(this.OnClickDeleteFort));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_EXTEND, new OnBubbleEventHandler(this.OnClickExtendFort));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_ABANDON_TILE, new OnBubbleEventHandler(this.OnClickAbandonTileEvent));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_ABANDON_CITY, new OnBubbleEventHandler(this.OnClickAbandonCityEvent));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_CANCLE_ABANDON_TILE, new OnBubbleEventHandler(this.OnClickCancelAbandonTileEvent));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_CANCLE_ABANDON_CITY, new OnBubbleEventHandler(this.OnClickCancelAbandonCityEvent));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_QUERY_AVOID_STATE, new OnBubbleEventHandler(this.OnClickCancelQueryAvoidStateEvent));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_AVOID, new OnBubbleEventHandler(this.OnClickAvoidEvent));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_CANCLE_AVOID, new OnBubbleEventHandler(this.OnClickCancelAvoidEvent));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_ASSEMBLY, new OnBubbleEventHandler(this.OnClickAssembly));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_CANCEL_ASSEMBLY, new OnBubbleEventHandler(this.OnClickCancelAssembly));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_CITYS_UPGRADE, new OnBubbleEventHandler(this.OnClickUpgradeCityS));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_HELP_PEACE, new OnBubbleEventHandler(this.OnClickHelp));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_HELP_WAR, new OnBubbleEventHandler(this.OnClickHelp));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_CITY_DEFEND_UPGRADE, new OnBubbleEventHandler(this.OnClickCityDefendUpgrade));
				this.mPanel.RemoveEventListener(RedeployPanel.CLICK_PERSONAL_INFO, new OnBubbleEventHandler(this.OnClickPersonalBuildInfo));
				this.mPanel = null;
			}
			// Unsubscribed even when mPanel was already null, so the rename callback does not
			// outlive the service.
			API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_SUBCITY_NAME_CHANGE, new NetReciveManager.OnCustom(this.OnChangeNameHandler));
			Helper.GUI.HidePanel<RedeployPanel>();
			// Clears the tile selection state on the world map once the panel goes away.
			WorldMapManager.Instance.ResetSelectedTileMapAdscrip();
			// Only when Start received a tile: its server X and Y are sent, in that order, as the
			// event payload.
			if (this.mTileInfo != null)
			{
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(this.mTileInfo.ServerX);
				varStore.AddInt(this.mTileInfo.ServerY);
				API.Event.Send(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_30, varStore);
			}
			return true;
		}

		/// <summary>
		/// Destroy releases the serializer and destroys the panel, unlike Stop, which only hides
		/// it.
		/// </summary>
		public override bool Destroy()
		{
			if (!base.Destroy())
			{
				return false;
			}
			if (this.mAresIDInfoSerializer != null)
			{
				this.mAresIDInfoSerializer.Destroy();
			}
			Helper.GUI.DestroyPanel<RedeployPanel>();
			return true;
		}

		/// <summary>
		/// Index 0 holds an era value; only ERA_INDEX_PEACE opens the first help panel, and any
		/// other value opens the second.
		/// </summary>
		private void OnClickHelp(BubbleEventBase bEvent)
		{
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null)
			{
				if ((WorldTrendHelper.EraIndex)uIEvent.data.GetInt(0) == WorldTrendHelper.EraIndex.ERA_INDEX_PEACE)
				{
					API.UIService.Open<HelpEra0PanelService>(null);
				}
				else
				{
					API.UIService.Open<HelpEra1PanelService>(null);
				}
			}
		}

		/// <summary>
		/// Forwards the button's data unchanged to the city upgrade panel; nothing is shown when
		/// the event carries no data.
		/// </summary>
		private void OnClickCityDefendUpgrade(BubbleEventBase bEvent)
		{
			BubbleEvent bubbleEvent = bEvent as BubbleEvent;
			if (bubbleEvent != null && bubbleEvent.data != null)
			{
				API.UIService.Open<UpgradeCityPanelService>(bubbleEvent.data);
			}
		}

		private void OnClickPersonalBuildInfo(BubbleEventBase bEvent)
		{
			BubbleEvent bubbleEvent = bEvent as BubbleEvent;
			if (bubbleEvent != null && bubbleEvent.data != null)
			{
				API.UIService.Open<PersonalBuildUPanelSvr>(bubbleEvent.data);
			}
		}

		/// <summary>
		/// Index 0 must hold a WorldBuildInfo. Type S cities look up famous-city upgrade data by
		/// level, and all other types look up miracle upgrade data. Either way the same upgrade
		/// panel opens when a row exists for that level, and FortUpgradePanel5 is shown when it
		/// does not.
		/// </summary>
		private void OnClickUpgradeCityS(BubbleEventBase bEvent)
		{
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null)
			{
				WorldBuildInfo worldBuildInfo = uIEvent.data.GetObject(0) as WorldBuildInfo;
				if (worldBuildInfo == null)
				{
					return;
				}
				if (worldBuildInfo.CityType == Civilization.GameLogic.Scene.World.CityType.CONF_CITY_TYPE_S)
				{
					// With no DSerMgr instance neither branch shows anything.
					if (DSerMgr.Ins != null)
					{
						DFamousUpgradeInfo famousUpgradeInfo = DSerMgr.Ins.GetFamousUpgradeInfo(worldBuildInfo.Level);
						if (famousUpgradeInfo != null)
						{
							API.UIService.Open<FamousCityUpgradePanelService>(uIEvent.data);
						}
						else
						{
							API.CommonUI.ShowSystemText(API.Text.GetUIString("FortUpgradePanel5"), Civilization.Lanuch.SystemText.SystemType.Text, false);
						}
					}
				}
				else
				{
					if (DSerMgr.Ins == null)
					{
						return;
					}
					DMiracleUpgradeInfo miracleUpgradeInfo = DSerMgr.Ins.GetMiracleUpgradeInfo(worldBuildInfo.Level);
					if (miracleUpgradeInfo != null)
					{
						API.UIService.Open<FamousCityUpgradePanelService>(uIEvent.data);
					}
					else
					{
						API.CommonUI.ShowSystemText(API.Text.GetUIString("FortUpgradePanel5"), Civilization.Lanuch.SystemText.SystemType.Text, false);
					}
				}
			}
		}

		/// <summary>
		/// Shows only the remaining cooldown. Index 2 is an end timestamp, and subtracting the
		/// server time gives seconds, e.g. 5000 - 4700 = 300 seconds before formatting.
		/// </summary>
		private void OnClickCancelAssembly(BubbleEventBase bEvent)
		{
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null)
			{
				int @int = uIEvent.data.GetInt(0);
				long int2 = uIEvent.data.GetInt64(1);
				long int3 = uIEvent.data.GetInt64(2);
				// No check for an end time of 0 here, unlike OnClickAssembly.
				int3 -= API.GameTime.GetServerTimestamp;
				string text = API.Tools.ConvertSecondToDate(int3);
				API.CommonUI.ShowSystemText(API.Text.GetUIString("AllianceAssemblyCool", new object[]
				{
					text
				}), Civilization.Lanuch.SystemText.SystemType.Text, false);
			}
		}

		/// <summary>
		/// Index 0 is an id and index 2 a cooldown end timestamp, where 0 means no cooldown. A
		/// non-zero value shows the remaining time; otherwise a confirmation dialog is opened whose
		/// OK action sends the prepared request.
		/// </summary>
		private void OnClickAssembly(BubbleEventBase bEvent)
		{
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null)
			{
				int @int = uIEvent.data.GetInt(0);
				long int2 = uIEvent.data.GetInt64(1);
				long cooldownEndTime = uIEvent.data.GetInt64(2);
				long remainSeconds = 0L;
				string arg = string.Empty;
				if (cooldownEndTime != 0L)
				{
					// Example: with an end time of 10000 and a server time of 9400, the 600
					// remaining seconds are formatted into the message.
					remainSeconds = cooldownEndTime - API.GameTime.GetServerTimestamp;
					arg = API.Tools.ConvertSecondToDate(remainSeconds);
					API.CommonUI.ShowSystemText(API.Text.GetUIString("AllianceAssemblyCool", new object[]
					{
						arg
					}), Civilization.Lanuch.SystemText.SystemType.Text, false);
				}
				else
				{
					// Request payload: leading code 59, then the id from index 0; it is sent only
					// if the player confirms.
					VarStore varStore = VarStore.CreateVarStore();
					varStore.AddInt(59);
					varStore.AddInt(@int);
					// Dialog layout is title key, resolved description text, an int option, the OK
					// callback with its payload, then an empty second callback slot with an empty
					// payload.
					VarStore dialogStore = VarStore.CreateVarStore();
					dialogStore.AddString("AllianceAssemblyTitle");
					dialogStore.AddString(API.Text.GetUIString("AllianceAssemblyDesc"));
					dialogStore.AddInt(1);
					CommonTpsPanelService.MsgOkCallBack value = new CommonTpsPanelService.MsgOkCallBack(this.OnSureAssembly);
					dialogStore.AddDelegate(value);
					dialogStore.AddObject(varStore);
					dialogStore.AddDelegate(null);
					dialogStore.AddObject(null);
					API.UIService.Open<CommonTpsPanelService>(dialogStore);
				}
			}
		}

		/// <summary>
		/// Sends the VarStore handed back by the dialog as-is on the guild channel.
		/// </summary>
		private void OnSureAssembly(VarStore var)
		{
			Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, var);
		}

		/// <summary>
		/// Builds the request [14, x, y] from indexes 0 and 1 and sends it only after confirmation,
		/// using the same map-channel sender as the avoid request.
		/// </summary>
		private void OnClickCancelAvoidEvent(BubbleEventBase bEvent)
		{
			if (bEvent == null)
			{
				return;
			}
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null)
			{
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(14);
				varStore.AddInt(uIEvent.data.GetInt(0));
				varStore.AddInt(uIEvent.data.GetInt(1));
				VarStore dialogStore = VarStore.CreateVarStore();
				dialogStore.AddString("CityCancelAvoidTitle");
				dialogStore.AddString(API.Text.GetUIString("CityCancelAvoidDesc"));
				dialogStore.AddInt(1);
				CommonTpsPanelService.MsgOkCallBack value = new CommonTpsPanelService.MsgOkCallBack(this.OnSureConver);
				dialogStore.AddDelegate(value);
				dialogStore.AddObject(varStore);
				dialogStore.AddDelegate(null);
				dialogStore.AddObject(null);
				API.UIService.Open<CommonTpsPanelService>(dialogStore);
			}
		}

		/// <summary>
		/// Index 2 chooses the message box type and is forwarded to the dialog. Two payloads share
		/// x and y but differ in their leading code (13 and 21), each bound to its own OK callback.
		/// The dialog decides which payload comes back.
		/// </summary>
		private void OnClickAvoidEvent(BubbleEventBase bEvent)
		{
			if (bEvent == null)
			{
				return;
			}
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null)
			{
				int posX = uIEvent.data.GetInt(0);
				int posY = uIEvent.data.GetInt(1);
				MessageBoxType messageBoxType = (MessageBoxType)uIEvent.data.GetInt(2);
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(13);
				varStore.AddInt(posX);
				varStore.AddInt(posY);
				VarStore allCitiesRequest = VarStore.CreateVarStore();
				allCitiesRequest.AddInt(21);
				allCitiesRequest.AddInt(posX);
				allCitiesRequest.AddInt(posY);
				VarStore dialogStore = VarStore.CreateVarStore();
				dialogStore.AddString("CityAvoidTitle");
				dialogStore.AddString(API.Text.GetUIString("CityAvoidDesc"));
				dialogStore.AddInt((int)messageBoxType);
				AvoidWarTpsPanelService.MsgOkCallBack value = new AvoidWarTpsPanelService.MsgOkCallBack(this.OnSureConver);
				AvoidWarTpsPanelService.MsgOkCallBack value2 = new AvoidWarTpsPanelService.MsgOkCallBack(this.OnAllSureConver);
				dialogStore.AddDelegate(value);
				dialogStore.AddObject(varStore);
				dialogStore.AddDelegate(value2);
				dialogStore.AddObject(allCitiesRequest);
				dialogStore.AddDelegate(null);
				dialogStore.AddObject(null);
				API.UIService.Open<AvoidWarTpsPanelService>(dialogStore);
			}
		}

		/// <summary>
		/// OnSureConver and OnAllSureConver both send their argument unchanged on the map channel;
		/// they differ only in which payload the dialog pairs them with.
		/// </summary>
		private void OnSureConver(VarStore var)
		{
			Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, var);
		}

		private void OnAllSureConver(VarStore var)
		{
			Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, var);
		}

		/// <summary>
		/// Sends [15, x, y] on the map channel straight away, with no confirmation dialog.
		/// </summary>
		private void OnClickCancelQueryAvoidStateEvent(BubbleEventBase bEvent)
		{
			if (bEvent == null)
			{
				return;
			}
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null)
			{
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(15);
				varStore.AddInt(uIEvent.data.GetInt(0));
				varStore.AddInt(uIEvent.data.GetInt(1));
				Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, varStore);
			}
		}

		/// <summary>
		/// Sends [11, x, y] right away, with no confirmation; the abandon and cancel-abandon
		/// handlers differ only in the leading code.
		/// </summary>
		private void OnClickCancelAbandonCityEvent(BubbleEventBase bEvent)
		{
			if (bEvent == null)
			{
				return;
			}
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null)
			{
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(11);
				varStore.AddInt(uIEvent.data.GetInt(0));
				varStore.AddInt(uIEvent.data.GetInt(1));
				Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, varStore);
			}
		}

		/// <summary>
		/// Sends [10, x, y] on the map channel right away.
		/// </summary>
		private void OnClickAbandonCityEvent(BubbleEventBase bEvent)
		{
			if (bEvent == null)
			{
				return;
			}
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null)
			{
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(10);
				varStore.AddInt(uIEvent.data.GetInt(0));
				varStore.AddInt(uIEvent.data.GetInt(1));
				Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, varStore);
			}
		}

		/// <summary>
		/// Sends [9, x, y] on the map channel right away.
		/// </summary>
		private void OnClickCancelAbandonTileEvent(BubbleEventBase bEvent)
		{
			if (bEvent == null)
			{
				return;
			}
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null)
			{
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(9);
				varStore.AddInt(uIEvent.data.GetInt(0));
				varStore.AddInt(uIEvent.data.GetInt(1));
				Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, varStore);
			}
		}

		/// <summary>
		/// Sends [8, x, y] on the map channel right away.
		/// </summary>
		private void OnClickAbandonTileEvent(BubbleEventBase bEvent)
		{
			if (bEvent == null)
			{
				return;
			}
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null)
			{
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(8);
				varStore.AddInt(uIEvent.data.GetInt(0));
				varStore.AddInt(uIEvent.data.GetInt(1));
				Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, varStore);
			}
		}

		/// <summary>
		/// Closes this panel and stops the main panel before opening the fort entrance panel with
		/// the clicked data.
		/// </summary>
		private void OnClickExtendFort(BubbleEventBase bEvent)
		{
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null)
			{
				API.UIService.Close<RedeployPanelService>();
				API.UIService.Stop<MainPanelService>();
				API.UIService.Open<AllianceFortEntrancePanelService>(uIEvent.data);
			}
		}

		/// <summary>
		/// Sends [1, x, y] on the fort channel at once, with no confirmation step.
		/// </summary>
		private void OnClickDeleteFort(BubbleEventBase bEvent)
		{
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null)
			{
				int posX = uIEvent.data.GetInt(0);
				int posY = uIEvent.data.GetInt(1);
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(1);
				varStore.AddInt(posX);
				varStore.AddInt(posY);
				Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_FORT, varStore);
			}
		}

		/// <summary>
		/// Sends [0, new name] from index 0; the server's rename message is handled by
		/// OnChangeNameHandler.
		/// </summary>
		private void OnClickChangeName(BubbleEventBase bEvent)
		{
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null)
			{
				string @string = uIEvent.data.GetString(0);
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(0);
				varStore.AddString(@string);
				Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_SUBCITY_NAME_CHANGE, varStore);
			}
		}

		private void OnBuyPassHandler(BubbleEventBase bEvent)
		{
		}

		/// <summary>
		/// Runs when the panel becomes visible. When no detail has been stored yet, it fetches one
		/// from the tile cache for the stored tile. It pushes the detail to the panel only when
		/// nBuildTotalValue is positive, so a tile with total 0 keeps the panel's default display.
		/// </summary>
		private void OnShowPanelHandler(BubbleEventBase bEvent)
		{
			if (this.mTileDetailInfo == null && Helper.worldTileCache != null && this.mTileInfo != null)
			{
				this.mTileDetailInfo = Helper.worldTileCache.GetTileDetailInfo(this.mTileInfo.ServerX, this.mTileInfo.ServerY, true);
			}
			if (this.mPanel != null && this.mTileDetailInfo != null && this.mTileDetailInfo.nBuildTotalValue > 0)
			{
				this.mPanel.UpdateTileDetail(this.mTileDetailInfo);
			}
		}

		/// <summary>
		/// Passes the click data unchanged to the other-lord panel; this panel stays open.
		/// </summary>
		private void OnClickOtherLord(BubbleEventBase bEvent)
		{
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null)
			{
				API.UIService.Open<OtherLordPanelService>(uIEvent.data);
			}
		}

		/// <summary>
		/// Opens the role info panel with the click data; this handler checks only the event type,
		/// not the data.
		/// </summary>
		private void OnClickWriteMail(BubbleEventBase bEvent)
		{
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent == null)
			{
				return;
			}
			API.UIService.Open<RoleInfoPanelService>(uIEvent.data);
		}

		/// <summary>
		/// Reads three wide strings from indexes 0 to 2 and hands them to CityConvertService;
		/// nothing happens unless that service is running.
		/// </summary>
		private void OnOccupationCityS(BubbleEventBase bEvent)
		{
			if (bEvent == null)
			{
				return;
			}
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && API.DataService.StateRunning<CityConvertService>())
			{
				CityConvertService cityConvertService = API.DataService.Get<CityConvertService>();
				if (cityConvertService != null)
				{
					string wideStr = uIEvent.data.GetWideStr(0);
					string wideStr2 = uIEvent.data.GetWideStr(1);
					string wideStr3 = uIEvent.data.GetWideStr(2);
					cityConvertService.OnShowOccupation(wideStr, wideStr2, wideStr3);
				}
			}
		}

		/// <summary>
		/// Reads x and y from indexes 0 and 1 and forwards them to CityConvertService as an
		/// activity move target.
		/// </summary>
		private void OnActivityMoveCityHandler(BubbleEventBase bEvent)
		{
			if (bEvent == null)
			{
				return;
			}
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null && uIEvent.data.GetCount() > 0)
			{
				int posX = uIEvent.data.GetInt(0);
				int posY = uIEvent.data.GetInt(1);
				if (API.DataService.StateRunning<CityConvertService>())
				{
					CityConvertService cityConvertService = API.DataService.Get<CityConvertService>();
					if (cityConvertService != null)
					{
						cityConvertService.SetActivityMoveCity(posX, posY);
					}
				}
			}
		}

		/// <summary>
		/// Three outcomes. In a non-peace world, while the server time is still before
		/// OccupyProtectTime, a confirm box opens and the move waits for OnSureMoveCityHanld. In a
		/// peace world, or when the trend service is missing, a target area whose super region
		/// differs from the birth one moves at once with the flag true. Every other case falls
		/// through to an immediate move with the flag false.
		/// </summary>
		private void OnMoveCityHandler(BubbleEventBase bEvent)
		{
			if (bEvent == null)
			{
				return;
			}
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null && uIEvent.data.GetCount() > 0)
			{
				this.nMoveCityPosX = uIEvent.data.GetInt(0);
				this.nMoveCityPosY = uIEvent.data.GetInt(1);
				if (API.DataService.StateRunning<WorldTrendDataService>())
				{
					WorldTrendDataService worldTrendDataService = API.DataService.Get<WorldTrendDataService>();
					// A null service fails this test and takes the else branch, the same as a
					// peace world.
					if (worldTrendDataService != null && !worldTrendDataService.InPeaceWorld())
					{
						// Once the protection time has passed, this branch adds nothing, and
						// control falls through to the plain move below.
						if (API.GameTime.GetServerTimestamp < API.Role.OccupyProtectTime)
						{
							// uIEvent.data is passed as the callback payload, so
							// OnSureMoveCityHanld reads the same x and y from indexes 0 and 1.
							API.CommonUI.ShowMsgBox(API.Text.GetUIString("Redeploy_Tip_MoveCity"), MessageBoxType.OK_CANCEL, new MessagePanel.MsgOkCallBack(this.OnSureMoveCityHanld), uIEvent.data, null, null, string.Empty, string.Empty, string.Empty, false, false);
							return;
						}
					}
					else
					{
						Area area = WorldMapManager.Instance.GetArea(this.nMoveCityPosX, this.nMoveCityPosY);
						if (area != null)
						{
							// Integer division: a parent value of 3017 gives super region 3, which
							// is compared with the role's birth super region.
							int superRegionId = area.parent / 1000;
							if (superRegionId != API.Role.BornSuperRegion && API.DataService.StateRunning<CityConvertService>())
							{
								CityConvertService cityConvertService = API.DataService.Get<CityConvertService>();
								if (cityConvertService != null)
								{
									cityConvertService.ImmediatelyMoveCity(this.nMoveCityPosX, this.nMoveCityPosY, true);
								}
								// The return is inside the service-running check, so a
								// cross-region target never falls through to the false-flag move,
								// even when Get returns null.
								return;
							}
						}
					}
				}
				// This runs after the branches above unless the protection dialog or the
				// cross-region move returned early.
				if (API.DataService.StateRunning<CityConvertService>())
				{
					CityConvertService cityConvertService2 = API.DataService.Get<CityConvertService>();
					if (cityConvertService2 != null)
					{
						cityConvertService2.ImmediatelyMoveCity(this.nMoveCityPosX, this.nMoveCityPosY, false);
					}
				}
			}
		}

		/// <summary>
		/// Turns the confirmed position into [5, x, y] on the city migration channel instead of
		/// calling CityConvertService.
		/// </summary>
		private void OnSureMoveCityHanld(VarStore var)
		{
			int posX = var.GetInt(0);
			int posY = var.GetInt(1);
			VarStore varStore = VarStore.CreateVarStore();
			varStore.AddInt(5);
			varStore.AddInt(posX);
			varStore.AddInt(posY);
			Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_CITY_MIGRATION, varStore);
		}

		/// <summary>
		/// Forwards the click data to the player buff panel only when it holds at least one value.
		/// </summary>
		private void OnCityStateHandler(BubbleEventBase bEvent)
		{
			if (bEvent == null)
			{
				return;
			}
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null && uIEvent.data.GetCount() > 0)
			{
				API.UIService.Open<PlayerBuffPanelService>(uIEvent.data);
			}
		}

		/// <summary>
		/// Resolves the city UID at the clicked position and asks CityConvertService to change it
		/// with the FUSHUTOSUB flag; the lookup's type result is ignored here.
		/// </summary>
		private void OnFushuCityToSubHandler(BubbleEventBase bEvent)
		{
			if (bEvent == null)
			{
				return;
			}
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null && uIEvent.data.GetCount() > 0)
			{
				int posX = uIEvent.data.GetInt(0);
				int posY = uIEvent.data.GetInt(1);
				int type = -1;
				string cityUIDByPos = this.GetCityUIDByPos(posX, posY, ref type);
				if (!string.IsNullOrEmpty(cityUIDByPos) && API.DataService.StateRunning<CityConvertService>())
				{
					CityConvertService cityConvertService = API.DataService.Get<CityConvertService>();
					if (cityConvertService != null)
					{
						cityConvertService.SubCityToFuShuCity(CityConvertService.CITYCORFLAG.FUSHUTOSUB, cityUIDByPos);
					}
				}
			}
		}

		/// <summary>
		/// Same lookup as the handler above, with the opposite SUBTOFUSHU flag.
		/// </summary>
		private void OnSubCityToFushuHandler(BubbleEventBase bEvent)
		{
			if (bEvent == null)
			{
				return;
			}
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null && uIEvent.data.GetCount() > 0)
			{
				int posX = uIEvent.data.GetInt(0);
				int posY = uIEvent.data.GetInt(1);
				int type = -1;
				string cityUIDByPos = this.GetCityUIDByPos(posX, posY, ref type);
				if (!string.IsNullOrEmpty(cityUIDByPos) && API.DataService.StateRunning<CityConvertService>())
				{
					CityConvertService cityConvertService = API.DataService.Get<CityConvertService>();
					if (cityConvertService != null)
					{
						cityConvertService.SubCityToFuShuCity(CityConvertService.CITYCORFLAG.SUBTOFUSHU, cityUIDByPos);
					}
				}
			}
		}

		/// <summary>
		/// Unlike the two conversion handlers, this one passes the lookup's type on to SetMainCity,
		/// so 0, 1 or the initial -1 reaches the service.
		/// </summary>
		private void OnSubCitySetMainHandler(BubbleEventBase bEvent)
		{
			if (bEvent == null)
			{
				return;
			}
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null && uIEvent.data != null && uIEvent.data.GetCount() > 0)
			{
				int posX = uIEvent.data.GetInt(0);
				int posY = uIEvent.data.GetInt(1);
				int type = -1;
				string cityUIDByPos = this.GetCityUIDByPos(posX, posY, ref type);
				LogHelper.LogWarning(new object[]
				{
					"OnSubCitySetMainHandler cityUID = " + cityUIDByPos + ",type = " + type
				});
				if (!string.IsNullOrEmpty(cityUIDByPos) && API.DataService.StateRunning<CityConvertService>())
				{
					LogHelper.LogWarning(new object[]
					{
						"CityConvertService is running!"
					});
					CityConvertService cityConvertService = API.DataService.Get<CityConvertService>();
					if (cityConvertService != null)
					{
						cityConvertService.SetMainCity(type, cityUIDByPos);
					}
				}
			}
		}

		/// <summary>
		/// Returns the UID from the primary city lookup with type 0, or falls back to the
		/// extra-city lookup with type 1. Type is set to 1 even when the fallback also finds
		/// nothing. If CityInfoService is not running, the result is empty and type keeps the
		/// caller's value, -1 in every caller here.
		/// </summary>
		public string GetCityUIDByPos(int posx, int posy, ref int type)
		{
			string text = string.Empty;
			if (API.DataService.StateRunning<CityInfoService>())
			{
				CityInfoService cityInfoService = API.DataService.Get<CityInfoService>();
				if (cityInfoService != null)
				{
					text = cityInfoService.GetCityUidByPos(posx, posy);
					if (string.IsNullOrEmpty(text))
					{
						text = cityInfoService.GetExtraCityUidByPos(posx, posy);
						type = 1;
					}
					else
					{
						type = 0;
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Opens the alliance fort panel first and then closes this one.
		/// </summary>
		private void OnClickAllianceFort(BubbleEventBase bEvent)
		{
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null)
			{
				API.UIService.Open<AllianceFortMainPanelService>(uIEvent.data);
				API.UIService.Close<RedeployPanelService>();
			}
		}

		public override bool Reset()
		{
			return base.Reset();
		}

		/// <summary>
		/// Public hook letting other code reposition the panel; it does nothing while the panel is
		/// closed.
		/// </summary>
		public void UpdatePos()
		{
			if (this.mPanel != null)
			{
				this.mPanel.UpdatePos();
			}
		}

		/// <summary>
		/// Always stores the detail, but pushes it only when the panel is visible. A hidden panel
		/// picks it up later through OnShowPanelHandler.
		/// </summary>
		public void UpdateTileDetail(TileDetailInfo tileDetailInfo)
		{
			this.mTileDetailInfo = tileDetailInfo;
			if (this.mPanel != null && this.mPanel.IsShow())
			{
				this.mPanel.UpdateTileDetail(tileDetailInfo);
			}
		}

		/// <summary>
		/// Reactivates the panel's prefab if it was hidden before forwarding new data, so an update
		/// also makes the panel visible again.
		/// </summary>
		public void Update(VarStore varStore)
		{
			if (this.mPanel != null)
			{
				if (!this.mPanel.IsShow() && this.mPanel.UIPrefab != null)
				{
					this.mPanel.UIPrefab.SetActive(true);
				}
				this.mPanel.Update(varStore);
			}
		}

		private void OnClickZhuJun(BubbleEventBase bEvent)
		{
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null)
			{
				this.ShowChooseArmy(uIEvent.data);
			}
		}

		/// <summary>
		/// Wraps the click data in a ChooseArmyLogicWorldMap object, opens the army chooser with it
		/// at index 0, restores the main panel's left-middle part when that panel is running, and
		/// closes this service last.
		/// </summary>
		private void ShowChooseArmy(VarStore varStore)
		{
			ChooseArmyLogicWorldMap obj = new ChooseArmyLogicWorldMap(varStore);
			VarStore chooseArmyStore = VarStore.CreateVarStore();
			chooseArmyStore.AddObject(obj);
			API.UIService.Open<ChooseArmyPanelService>(chooseArmyStore);
			if (API.UIService.StateRunning<MainPanelService>())
			{
				API.UIService.Get<MainPanelService>().ShowMainLeftMidPart();
			}
			API.UIService.Close<RedeployPanelService>();
		}

		private void OnClickYunLiang(BubbleEventBase bEvent)
		{
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null)
			{
				this.ShowChooseArmy(uIEvent.data);
			}
		}

		/// <summary>
		/// Chooses the castle position config key by whether the city is the main city, parses it
		/// as a Vector3 and enters the city scene there.
		/// </summary>
		private void OnClickZhuCheng(BubbleEventBase bEvent)
		{
			if (bEvent == null)
			{
				return;
			}
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null)
			{
				int posX = uIEvent.data.GetInt(0);
				int posY = uIEvent.data.GetInt(1);
				City city = this.GetCity(posX, posY);
				if (city != null)
				{
					Vector3 vector = API.StringHelper.ParseVector3(API.Text.GetGameConfigString(city.nMainCity ? Define.GameConfigDefine.MainCityCastlePos : Define.GameConfigDefine.SubCityCastlePos));
					API.CommonUI.GotoCityScene(city.strUID, city.nMainCity, vector, null, null);
				}
			}
		}

		/// <summary>
		/// Returns null when CityInfoService is not running or unavailable; callers then do
		/// nothing.
		/// </summary>
		private City GetCity(int nCityDatax, int nCityDatay)
		{
			if (API.DataService.StateRunning<CityInfoService>())
			{
				CityInfoService cityInfoService = API.DataService.Get<CityInfoService>();
				if (cityInfoService != null)
				{
					return cityInfoService.GetCityByPos(nCityDatax, nCityDatay);
				}
			}
			return null;
		}

		/// <summary>
		/// Opens the formation panel with the click data and closes this panel.
		/// </summary>
		private void OnClickDuiWu(BubbleEventBase bEvent)
		{
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null)
			{
				API.UIService.Open<FormationService>(uIEvent.data);
				API.UIService.Close<RedeployPanelService>();
			}
		}

		private void OnClickDiaoDong(BubbleEventBase bEvent)
		{
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null)
			{
				this.ShowChooseArmy(uIEvent.data);
			}
		}

		private void OnClickChuZheng(BubbleEventBase bEvent)
		{
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null)
			{
				this.ShowChooseArmy(uIEvent.data);
			}
		}

		/// <summary>
		/// Checks run in order: guild membership and build right first, then the target area; the
		/// build panel opens, and this one closes, only when both pass.
		/// </summary>
		private void OnClickAllinceBuild(BubbleEventBase bEvent)
		{
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null)
			{
				if (!this.GetAllianceBuildPostion())
				{
					return;
				}
				int posX = uIEvent.data.GetInt(0);
				int posY = uIEvent.data.GetInt(1);
				if (!this.CanBuild(posX, posY))
				{
					return;
				}
				API.UIService.Open<AllianceBuildPanelService>(uIEvent.data);
				API.UIService.Close<RedeployPanelService>();
			}
		}

		/// <summary>
		/// Checks the 3x3 block of data positions centred on the target and stops at the first tile
		/// that fails. Example: target (10, 20) checks x 9 to 11 and y 19 to 21, nine tiles.
		/// Coordinates outside 1 to 8191 on either axis return false with no message.
		/// </summary>
		private bool CanBuild(int nDataPosX, int nDataPosY)
		{
			if (WorldMapManager.Instance == null || WorldMapManager.Instance.WorldTile == null)
			{
				return false;
			}
			WorldRegionService worldRegionService = null;
			if (API.DataService.StateRunning<WorldRegionService>())
			{
				worldRegionService = API.DataService.Get<WorldRegionService>();
			}
			if (worldRegionService == null)
			{
				return false;
			}
			if (nDataPosX < 8192 && nDataPosY < 8192 && nDataPosX > 0 && nDataPosY > 0)
			{
				for (int i = nDataPosX - 1; i < nDataPosX + 2; i++)
				{
					for (int j = nDataPosY - 1; j < nDataPosY + 2; j++)
					{
						TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)i, (ushort)j);
						// Each tile must have no owner and be of the BLOCK city type.
						if (tileInfo.Adscription != 0 || tileInfo.CityType != Civilization.GameLogic.Scene.World.CityType.CONF_CITY_TYPE_BLOCK)
						{
							API.CommonUI.ShowSystemText(API.Text.GetUIString("AllianceBuildPanel25"), Civilization.Lanuch.SystemText.SystemType.Text, false);
							return false;
						}
						int tilePosX = 0;
						int tilePosY = 0;
						// Data coordinates are converted to tile coordinates through the first
						// tile map before the Tile lookup.
						TileMap.list[0].GetTileCoordByData(i, j, ref tilePosX, ref tilePosY);
						Tile tile = Tile.Get(tilePosX, tilePosY);
						if (tile == null)
						{
							// A missing tile fails silently, with no system text.
							return false;
						}
						// Only the centre tile must have resId 0 and resLevel 1.
						if (i == nDataPosX && j == nDataPosY && (tile.resId != 0 || tile.resLevel != 1))
						{
							API.CommonUI.ShowSystemText(API.Text.GetUIString("AllianceBuildPanel27"), Civilization.Lanuch.SystemText.SystemType.Text, false);
							return false;
						}
						LayerSetting.TypeEnum terrainType = tile.GetTerrainType();
						// A tile outside the player's or alliance's areas is accepted only when
						// its terrain type is None; every tile must also be walkable.
						bool inOwnArea = worldRegionService.bHasMyOrAllianceArea(tile.areaID);
						if (!inOwnArea && terrainType != LayerSetting.TypeEnum.None)
						{
							API.CommonUI.ShowSystemText(API.Text.GetUIString("AllianceBuildPanel24"), Civilization.Lanuch.SystemText.SystemType.Text, false);
							return false;
						}
						if (!LayerSetting.IsWalkableLayer(terrainType))
						{
							API.CommonUI.ShowSystemText(API.Text.GetUIString("AllianceBuildPanel26"), Civilization.Lanuch.SystemText.SystemType.Text, false);
							return false;
						}
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Despite the name, checks only that the role has a guild name and the alliance build
		/// right, showing a message when either is missing.
		/// </summary>
		private bool GetAllianceBuildPostion()
		{
			if (string.IsNullOrEmpty(API.Role.GuildName))
			{
				API.CommonUI.ShowSystemText(API.Text.GetUIString("AllianceBuildPanel7"), Civilization.Lanuch.SystemText.SystemType.Text, false);
				return false;
			}
			if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_BUILD_GUILD_BUILD))
			{
				return true;
			}
			API.CommonUI.ShowSystemText(API.Text.GetUIString("AllianceBuildPanel23"), Civilization.Lanuch.SystemText.SystemType.Text, false);
			return false;
		}

		/// <summary>
		/// Opens the entrance panel before closing this one and stopping the main panel, the
		/// reverse of the order in OnClickExtendFort.
		/// </summary>
		private void OnClickAllinceFortEntrance(BubbleEventBase bEvent)
		{
			UIEvent uIEvent = bEvent as UIEvent;
			if (uIEvent != null)
			{
				int @int = uIEvent.data.GetInt(0);
				int int2 = uIEvent.data.GetInt(1);
				API.UIService.Open<AllianceFortEntrancePanelService>(uIEvent.data);
				API.UIService.Close<RedeployPanelService>();
				API.UIService.Stop<MainPanelService>();
			}
		}

		/// <summary>
		/// The callback below fills mAresIDInfoSerializer when loading finishes.
		/// </summary>
		private void LoadConfig()
		{
			API.Serial.GetSerializerAsync<AreasIDInfoClientSerializer>(new OnSerializerLoaded(this.OnAreasIDInfoConfigLoad), null);
		}

		/// <summary>
		/// A null or differently typed serializer is ignored, which keeps any earlier value.
		/// </summary>
		private void OnAreasIDInfoConfigLoad(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore varStore = null)
		{
			if (serializer == null)
			{
				return;
			}
			AreasIDInfoClientSerializer areasIDInfoClientSerializer = serializer as AreasIDInfoClientSerializer;
			if (areasIDInfoClientSerializer != null)
			{
				this.mAresIDInfoSerializer = areasIDInfoClientSerializer;
			}
		}

		private AreasidinfoclientInfo GetAreaClientInfo(short areaId)
		{
			if (this.mAresIDInfoSerializer != null)
			{
				return this.mAresIDInfoSerializer.GetAreasClientInfo(areaId);
			}
			return null;
		}

		/// <summary>
		/// Returns the area's UIString, or an empty string when the config is not loaded yet or has
		/// no entry for that id.
		/// </summary>
		public string GetAreaClientUistring(short areaId)
		{
			AreasidinfoclientInfo areaClientInfo = this.GetAreaClientInfo(areaId);
			if (areaClientInfo != null)
			{
				return areaClientInfo.UIString;
			}
			return string.Empty;
		}
	}
}
