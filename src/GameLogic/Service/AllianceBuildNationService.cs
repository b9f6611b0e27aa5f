/*
 * Drives the alliance panel for founding a nation and for promoting it to higher states. Create
 * subscribes to guild custom messages and to the role's GuildState property, and Start loads the
 * state table and opens the panel. Panel events send numbered guild requests. OnAllianceHandler
 * routes the replies by sub-code to handlers that build condition and reward lists and push them
 * to the panel. GuildState 1 or below takes the founding path; higher states take the promotion
 * path. The chosen colour, the last promotion figures and the loaded table are kept between calls.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
	public class AllianceBuildNationService : BaseService
	{
		/// <summary>
		/// Colour offered in the palette; only id is sent to the server, from OnConfirmClr.
		/// </summary>
		public class NationColorData
		{
			public int id;

			public Color clr = Color.white;

			public bool used;
		}

		/// <summary>
		/// One row of the condition list: the localized requirement text and whether it is met, as
		/// passed to DisplayCondtions.
		/// </summary>
		public class AlliaNationCondition
		{
			public string condition;

			public bool achived;
		}

		/// <summary>
		/// One reward row: c1 is the localized title and c2 and c3 the two localized descriptions,
		/// taken from the same position in three comma-separated effect lists.
		/// </summary>
		public class RewardsData
		{
			public string c1;

			public string c2;

			public string c3;
		}

		private AllianceBuildNation mPanel;

		/// <summary>
		/// Set by ChoseNationClr; stays null until a colour is picked, and OnConfirmClr then sends
		/// nothing.
		/// </summary>
		private AllianceBuildNationService.NationColorData mClrData;

		/// <summary>
		/// Fetched lazily by the two list builders, and dropped only in Destroy.
		/// </summary>
		private GuildStateConfSerializer mGuildStateSerial;

		/// <summary>
		/// Keyed by the serializer's row index, not by guild state; rows that come back null are
		/// left out, so keys can have gaps.
		/// </summary>
		protected Dictionary<int, GuildStateConfInfo> promoData = new Dictionary<int, GuildStateConfInfo>();

		/// <summary>
		/// Holds the figures from the last upgrade-condition reply, so a later GuildState change
		/// can rebuild the list without a new reply.
		/// </summary>
		private NationPromInfo mnationPromInfo = new NationPromInfo();

		public override bool Create()
		{
			if (base.Create())
			{
				// Registered in Create and removed only in Destroy, so replies keep arriving
				// between Stop and the next Start.
				API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, new NetReciveManager.OnCustom(this.OnAllianceHandler));
				API.Role.BindProp("GuildState", new Action(this.OnGuildPropertyChange), false);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Runs whenever the role's GuildState changes, including while the panel is closed; mPanel
		/// is null then, so the promotion view is rebuilt only while the panel is open.
		/// </summary>
		private void OnGuildPropertyChange()
		{
			AlliancePanelService alliancePanelService = API.UIService.Get<AlliancePanelService>();
			if (alliancePanelService != null)
			{
				// The alliance panel service is told about each state change whether or not this
				// panel is open.
				alliancePanelService.OnUpstateNation(null);
			}
			if (this.mPanel != null)
			{
				this.UpdatePromoNationUI(API.Role.GuildState);
				this.mPanel.UpdateUI(null);
			}
		}

		public override bool Start(VarStore varStore = null)
		{
			if (base.Start(varStore))
			{
				// The table must be loaded before the panel opens, because the list builders index
				// promoData as soon as replies arrive.
				this.OnSyncLoadConfig();
				this.mPanel = Helper.GUI.ShowPanel<AllianceBuildNation>(varStore);
				// The same four handlers are removed in Stop with new delegate instances; this
				// works because C# delegates are equal when they share target and method.
				this.mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, new OnBubbleEventHandler(this.OnCloseHandler));
				this.mPanel.AddEventListener(AllianceBuildNation.ON_CLICK_BUILD, new OnBubbleEventHandler(this.OnClickBuildHandler));
				this.mPanel.AddEventListener(AllianceBuildNation.AFTER_SHOW_PANEL, new OnBubbleEventHandler(this.OnAfterShowPanel));
				this.mPanel.AddEventListener(AllianceBuildNation.ON_CHOOSE_CONFIRM_CLR, new OnBubbleEventHandler(this.OnConfirmClr));
				return true;
			}
			return false;
		}

		private void OnSyncLoadConfig()
		{
			GuildStateConfSerializer serializer = API.Serial.GetSerializer<GuildStateConfSerializer>();
			if (serializer == null)
			{
				return;
			}
			int count = serializer.Count;
			GuildStateConfInfo guildStateConfInfoByIndex = null;
			for (int i = 0; i < count; i++)
			{
				guildStateConfInfoByIndex = serializer.GetDetailInfo(i);
				if (guildStateConfInfoByIndex != null)
				{
					// Dictionary.Add throws on a key that already exists, so this relies on Stop
					// having cleared promoData before Start runs again.
					this.promoData.Add(i, guildStateConfInfoByIndex);
				}
			}
			serializer = null;
		}

		public override bool Stop()
		{
			if (base.Stop())
			{
				this.mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, new OnBubbleEventHandler(this.OnCloseHandler));
				this.mPanel.RemoveEventListener(AllianceBuildNation.ON_CLICK_BUILD, new OnBubbleEventHandler(this.OnClickBuildHandler));
				this.mPanel.RemoveEventListener(AllianceBuildNation.AFTER_SHOW_PANEL, new OnBubbleEventHandler(this.OnAfterShowPanel));
				this.mPanel.RemoveEventListener(AllianceBuildNation.ON_CHOOSE_CONFIRM_CLR, new OnBubbleEventHandler(this.OnConfirmClr));
				Helper.GUI.HidePanel<AllianceBuildNation>();
				// Clearing mPanel stops OnGuildPropertyChange from rebuilding the view while the
				// panel is hidden.
				this.mPanel = null;
				this.promoData.Clear();
				return true;
			}
			return false;
		}

		public override bool Destroy()
		{
			if (base.Destroy())
			{
				Helper.GUI.DestroyPanel<AllianceBuildNation>();
				API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, new NetReciveManager.OnCustom(this.OnAllianceHandler));
				this.promoData.Clear();
				this.mGuildStateSerial = null;
				return true;
			}
			return false;
		}

		public override bool Reset()
		{
			return base.Reset();
		}

		private void OnCloseHandler(BubbleEventBase bEvent)
		{
			API.UIService.Close<AllianceBuildNationService>();
		}

		private void OnClickBuildHandler(BubbleEventBase bEvent)
		{
			// Above state 1 the button sends the promotion request directly; at state 1 or below,
			// founding first opens the colour palette.
			if (API.Role.GuildState > 1)
			{
				this.SendPromote();
			}
			else
			{
				this.mPanel.OnShowPalette();
			}
		}

		private void OnConfirmClr(BubbleEventBase bEvent)
		{
			if (this.mClrData == null)
			{
				return;
			}
			VarStore varStore = VarStore.CreateVarStore();
			// Request 51 carries the chosen colour id as its second value.
			varStore.AddInt(51);
			varStore.AddInt(this.mClrData.id);
			Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, varStore);
		}

		private void SendPromote()
		{
			// Sends request 47 at state 1 or below. Otherwise it sends request 49 with the target
			// state, which is the current state plus one: at GuildState 3 the message is 49, 4.
			if (API.Role.GuildState <= 1)
			{
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(47);
				Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, varStore);
			}
			else
			{
				VarStore promoteRequest = VarStore.CreateVarStore();
				promoteRequest.AddInt(49);
				promoteRequest.AddInt(API.Role.GuildState + 1);
				Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, promoteRequest);
			}
		}

		private void OnAfterShowPanel(BubbleEventBase bEvent)
		{
			// Asks for the data the panel needs: request 46 at state 1 or below, request 48
			// otherwise.
			if (API.Role.GuildState <= 1)
			{
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(46);
				Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, varStore);
			}
			else
			{
				VarStore conditionRequest = VarStore.CreateVarStore();
				conditionRequest.AddInt(48);
				Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, conditionRequest);
			}
		}

		private void OnAllianceHandler(VarStore args)
		{
			// Index 2 holds the sub-code. The post-increment hands every handler p = 3, the first
			// value after it. Sub-codes not listed here are ignored.
			int p = 2;
			switch (args.GetInt(p++))
			{
			case 60:
				this.OnEstablishConditionRlt(p, args);
				break;
			case 61:
				this.OnEstablishOperateRlt(p, args);
				break;
			case 62:
				this.OnUpgradeConditionRlt(p, args);
				break;
			case 63:
				this.OnUpgradeOperateRlt(p, args);
				break;
			case 65:
				this.OnChoseClrRlt(p, args);
				break;
			}
		}

		/// <summary>
		/// Does nothing when the alliance or world-trend data service is not running, so the panel
		/// keeps its old content. Conditions are worded from the state-2 row of the table.
		/// </summary>
		private void OnEstablishConditionRlt(int p, VarStore args)
		{
			if (!API.DataService.StateRunning<AllianceService>())
			{
				return;
			}
			AllianceService allianceService = API.DataService.Get<AllianceService>();
			if (!API.DataService.StateRunning<WorldTrendDataService>())
			{
				return;
			}
			WorldTrendDataService wds = API.DataService.Get<WorldTrendDataService>();
			if (this.mGuildStateSerial == null)
			{
				this.mGuildStateSerial = API.Serial.GetSerializer<GuildStateConfSerializer>();
			}
			GuildStateConfInfo guildStateConfInfoByState = this.mGuildStateSerial.GetGuildStateConfInfoByState(2);
			List<AllianceBuildNationService.AlliaNationCondition> list = new List<AllianceBuildNationService.AlliaNationCondition>();
			List<AllianceBuildNationService.RewardsData> rewardList = new List<AllianceBuildNationService.RewardsData>();
			bool allAchieved = true;
			// The payload is a run of pairs (condition id, flag). A flag above zero means met.
			// Unknown ids still advance p by two, so later pairs stay aligned.
			while (p < args.GetCount())
			{
				bool achieved = args.GetInt(p + 1) > 0;
				switch ((AllianceService.BuildNationCondition)args.GetInt(p))
				{
				case AllianceService.BuildNationCondition.ESTABLISH_COND_S_CITY:
					list.Add(new AllianceBuildNationService.AlliaNationCondition
					{
						achived = achieved,
						condition = API.Text.GetUIString("AllianceNation301", new object[]
						{
							allianceService.GuildTitleName,
							guildStateConfInfoByState.UpgradeFamousCityCount
						})
					});
					// Any unmet condition that is shown leaves the build button disabled; met ones
					// never switch it back on.
					if (!achieved)
					{
						allAchieved = achieved;
					}
					break;
				case AllianceService.BuildNationCondition.ESTABLISH_COND_LEVEL:
					list.Add(new AllianceBuildNationService.AlliaNationCondition
					{
						achived = achieved,
						condition = API.Text.GetUIString("AllianceNation304", new object[]
						{
							allianceService.GuildTitleName,
							guildStateConfInfoByState.GuildLevel
						})
					});
					if (!achieved)
					{
						allAchieved = achieved;
					}
					break;
				case AllianceService.BuildNationCondition.ESTABLISH_COND_OPERA:
					list.Add(new AllianceBuildNationService.AlliaNationCondition
					{
						achived = achieved,
						condition = API.Text.GetUIString("AllianceNation300", new object[]
						{
							wds.GetTrendName(guildStateConfInfoByState.OpenEra)
						})
					});
					if (!achieved)
					{
						allAchieved = achieved;
					}
					break;
				case AllianceService.BuildNationCondition.ESTABLISH_COND_LEVEL_COUNT:
					// This condition is shown, and can block the button, only when both limit
					// values in the config are non-zero; otherwise its flag is ignored.
					if (guildStateConfInfoByState.FamousLevelLimit.ItemName != 0 && guildStateConfInfoByState.FamousLevelLimit.ItemVaule != 0)
					{
						list.Add(new AllianceBuildNationService.AlliaNationCondition
						{
							achived = achieved,
							condition = API.Text.GetUIString("AllianceNation305", new object[]
							{
								guildStateConfInfoByState.FamousLevelLimit.ItemName,
								guildStateConfInfoByState.FamousLevelLimit.ItemVaule
							})
						});
						if (!achieved)
						{
							allAchieved = achieved;
						}
					}
					break;
				}
				p += 2;
			}
			// Rewards come from promoData row 1; row 2 is only checked for null. The indexer
			// throws if either key is missing.
			GuildStateConfInfo guildStateConfInfo = this.promoData[1];
			GuildStateConfInfo guildStateConfInfo2 = this.promoData[2];
			if (guildStateConfInfo != null && guildStateConfInfo2 != null)
			{
				AllianceBuildNationService.RewardsData rewardsData = new AllianceBuildNationService.RewardsData();
				EffectTypeInfo effectTypeInfo = API.Buff.GetEffectTypeInfo(API.Tools.IntParse(guildStateConfInfo.PlayerEffect, 0));
				if (effectTypeInfo != null)
				{
					string[] array = effectTypeInfo.EffectTitle.Split(new char[]
					{
						','
					});
					string[] effectDes1 = effectTypeInfo.EffectDes1.Split(new char[]
					{
						','
					});
					string[] effectDes2 = effectTypeInfo.EffectDes2.Split(new char[]
					{
						','
					});
					// The three lists are indexed in step, so each description list needs at least
					// as many entries as the title list. Titles "a,b" give two rows.
					for (int i = 0; i < array.Length; i++)
					{
						rewardsData = new AllianceBuildNationService.RewardsData();
						rewardsData.c1 = API.Text.GetUIString(array[i]);
						rewardsData.c2 = API.Text.GetUIString(effectDes1[i]);
						rewardsData.c3 = API.Text.GetUIString(effectDes2[i]);
						rewardList.Add(rewardsData);
					}
				}
			}
			this.mPanel.DisplayCondtions(list);
			this.mPanel.DisplayRewards(rewardList);
			// The button is enabled only if every condition shown above was met.
			this.mPanel.EnableBuildBtn(allAchieved);
		}

		public string GetBuildNationIcon(GuildLevel guildLevel)
		{
			// GuildLevel.None is treated as Alliance. An empty string comes back when promoData
			// lacks the level's key, as before Start loads it or after Stop clears it.
			if (guildLevel == GuildLevel.None)
			{
				guildLevel = GuildLevel.Alliance;
			}
			if (!this.promoData.ContainsKey((int)guildLevel))
			{
				return string.Empty;
			}
			GuildStateConfInfo guildStateConfInfo = this.promoData[(int)guildLevel - 1];
			return guildStateConfInfo.Icon;
		}

		private void OnEstablishOperateRlt(int p, VarStore args)
		{
		}

		private void OnUpgradeConditionRlt(int p, VarStore args)
		{
			// Reads eleven values in a fixed order that must match the reply: two ints, six
			// elimination counts sent as strings and parsed with fallback 0, two flags where 1
			// means true, and one int.
			this.mnationPromInfo.CityCount = args.GetInt(p++);
			this.mnationPromInfo.EliminaCountryCount = args.GetInt(p++);
			this.mnationPromInfo.EliminaAllianceCount = API.StringHelper.IntParse(args.GetString(p++), 0);
			this.mnationPromInfo.EliminaDuchyCount = API.StringHelper.IntParse(args.GetString(p++), 0);
			this.mnationPromInfo.EliminaRealmCount = API.StringHelper.IntParse(args.GetString(p++), 0);
			this.mnationPromInfo.EliminaEmpireCount = API.StringHelper.IntParse(args.GetString(p++), 0);
			this.mnationPromInfo.EliminaSuperEmpireCount = API.StringHelper.IntParse(args.GetString(p++), 0);
			this.mnationPromInfo.EliminaOverlordCount = API.StringHelper.IntParse(args.GetString(p++), 0);
			this.mnationPromInfo.RankLimit = (args.GetInt(p++) == 1);
			this.mnationPromInfo.Opera = (args.GetInt(p++) == 1);
			this.mnationPromInfo.LvLimitCityCount = args.GetInt(p++);
			// Rebuilds at once with the current state; a later GuildState change rebuilds again
			// from the same stored figures.
			this.UpdatePromoNationUI(API.Role.GuildState);
		}

		private void UpdatePromoNationUI(int guildLv)
		{
			if (this.mnationPromInfo == null)
			{
				LogHelper.LogError(new object[]
				{
					"mnationPromInfo is null!"
				});
				return;
			}
			// State 1 or below is the founding case, which OnEstablishConditionRlt handles
			// instead.
			if (guildLv <= 1)
			{
				return;
			}
			if (this.mGuildStateSerial == null)
			{
				this.mGuildStateSerial = API.Serial.GetSerializer<GuildStateConfSerializer>();
			}
			if (!API.DataService.StateRunning<AllianceService>())
			{
				return;
			}
			AllianceService allianceService = API.DataService.Get<AllianceService>();
			if (!API.DataService.StateRunning<WorldTrendDataService>())
			{
				return;
			}
			WorldTrendDataService worldTrendDataService = API.DataService.Get<WorldTrendDataService>();
			// num is the target state, capped at 6. GuildState 3 gives num 4: the era text comes
			// from the state-4 config and the conditions from promoData[3]. At 6 both use num 6.
			int num = guildLv + 1;
			if (guildLv == 6)
			{
				num = guildLv;
			}
			GuildStateConfInfo guildStateConfInfoByState = this.mGuildStateSerial.GetGuildStateConfInfoByState(num);
			List<AllianceBuildNationService.AlliaNationCondition> list = new List<AllianceBuildNationService.AlliaNationCondition>();
			List<AllianceBuildNationService.RewardsData> rewardList = new List<AllianceBuildNationService.RewardsData>();
			// promoData is keyed by row index, so this is the row for index num - 1 (the current
			// row at state 6); it throws if that index is absent.
			GuildStateConfInfo guildStateConfInfo = this.promoData[num - 1];
			if (guildStateConfInfo != null)
			{
				for (int i = 0; i < guildStateConfInfo.UpgradeAttckGuild.List.Count; i++)
				{
					UpgradeGuildItemInfo upgradeGuildItemInfo = guildStateConfInfo.UpgradeAttckGuild.List[i];
					// GuildLevel in each requirement picks which elimination count is compared
					// with EliCount, 1 through 6 in order; other values add no row.
					switch (upgradeGuildItemInfo.GuildLevel)
					{
					case 1:
						list.Add(new AllianceBuildNationService.AlliaNationCondition
						{
							condition = API.Text.GetUIString("AllianceNation205", new object[]
							{
								upgradeGuildItemInfo.EliCount
							}),
							achived = (this.mnationPromInfo.EliminaAllianceCount >= upgradeGuildItemInfo.EliCount)
						});
						break;
					case 2:
						list.Add(new AllianceBuildNationService.AlliaNationCondition
						{
							condition = API.Text.GetUIString("AllianceNation206", new object[]
							{
								upgradeGuildItemInfo.EliCount
							}),
							achived = (this.mnationPromInfo.EliminaDuchyCount >= upgradeGuildItemInfo.EliCount)
						});
						break;
					case 3:
						list.Add(new AllianceBuildNationService.AlliaNationCondition
						{
							condition = API.Text.GetUIString("AllianceNation207", new object[]
							{
								upgradeGuildItemInfo.EliCount
							}),
							achived = (this.mnationPromInfo.EliminaRealmCount >= upgradeGuildItemInfo.EliCount)
						});
						break;
					case 4:
						list.Add(new AllianceBuildNationService.AlliaNationCondition
						{
							condition = API.Text.GetUIString("AllianceNation208", new object[]
							{
								upgradeGuildItemInfo.EliCount
							}),
							achived = (this.mnationPromInfo.EliminaEmpireCount >= upgradeGuildItemInfo.EliCount)
						});
						break;
					case 5:
						list.Add(new AllianceBuildNationService.AlliaNationCondition
						{
							condition = API.Text.GetUIString("AllianceNation209", new object[]
							{
								upgradeGuildItemInfo.EliCount
							}),
							achived = (this.mnationPromInfo.EliminaSuperEmpireCount >= upgradeGuildItemInfo.EliCount)
						});
						break;
					case 6:
						list.Add(new AllianceBuildNationService.AlliaNationCondition
						{
							condition = API.Text.GetUIString("AllianceNation210", new object[]
							{
								upgradeGuildItemInfo.EliCount
							}),
							achived = (this.mnationPromInfo.EliminaOverlordCount >= upgradeGuildItemInfo.EliCount)
						});
						break;
					}
				}
				if (guildStateConfInfo.UpgradeFamousCityCount > 0)
				{
					// Both branches compare CityCount with the same target; UpgradeNextToLimit
					// only chooses which text is shown.
					if (guildStateConfInfo.UpgradeNextToLimit == 0)
					{
						list.Add(new AllianceBuildNationService.AlliaNationCondition
						{
							condition = API.Text.GetUIString("AllianceNation201", new object[]
							{
								guildStateConfInfo.UpgradeFamousCityCount
							}),
							achived = (this.mnationPromInfo.CityCount >= guildStateConfInfo.UpgradeFamousCityCount)
						});
					}
					else
					{
						list.Add(new AllianceBuildNationService.AlliaNationCondition
						{
							condition = API.Text.GetUIString("AllianceNation306", new object[]
							{
								guildStateConfInfo.UpgradeFamousCityCount
							}),
							achived = (this.mnationPromInfo.CityCount >= guildStateConfInfo.UpgradeFamousCityCount)
						});
					}
				}
				// The rank row appears only when the config value is exactly 1, and the server
				// flag decides whether it is met.
				if (guildStateConfInfo.RankLimit == 1)
				{
					list.Add(new AllianceBuildNationService.AlliaNationCondition
					{
						condition = API.Text.GetUIString("AllianceNation202"),
						achived = this.mnationPromInfo.RankLimit
					});
				}
				// The era row is always added, using the era of the num state's config rather than
				// the promoData row.
				list.Add(new AllianceBuildNationService.AlliaNationCondition
				{
					condition = API.Text.GetUIString("AllianceNation300", new object[]
					{
						worldTrendDataService.GetTrendName(guildStateConfInfoByState.OpenEra)
					}),
					achived = this.mnationPromInfo.Opera
				});
				// Added only when ItemName is positive.
				if (guildStateConfInfo.FamousLevelLimit.ItemName > 0)
				{
					list.Add(new AllianceBuildNationService.AlliaNationCondition
					{
						condition = API.Text.GetUIString("AllianceNation305", new object[]
						{
							guildStateConfInfo.FamousLevelLimit.ItemName,
							guildStateConfInfo.FamousLevelLimit.ItemVaule
						}),
						achived = (this.mnationPromInfo.LvLimitCityCount >= guildStateConfInfo.FamousLevelLimit.ItemName)
					});
				}
				// Rewards are built the same way as in OnEstablishConditionRlt, here from the
				// promoData row for index num - 1.
				AllianceBuildNationService.RewardsData rewardsData = new AllianceBuildNationService.RewardsData();
				EffectTypeInfo effectTypeInfo = API.Buff.GetEffectTypeInfo(API.Tools.IntParse(guildStateConfInfo.PlayerEffect, 0));
				if (effectTypeInfo != null)
				{
					string[] array = effectTypeInfo.EffectTitle.Split(new char[]
					{
						','
					});
					string[] effectDes1 = effectTypeInfo.EffectDes1.Split(new char[]
					{
						','
					});
					string[] effectDes2 = effectTypeInfo.EffectDes2.Split(new char[]
					{
						','
					});
					for (int j = 0; j < array.Length; j++)
					{
						rewardsData = new AllianceBuildNationService.RewardsData();
						rewardsData.c1 = API.Text.GetUIString(array[j]);
						rewardsData.c2 = API.Text.GetUIString(effectDes1[j]);
						rewardsData.c3 = API.Text.GetUIString(effectDes2[j]);
						rewardList.Add(rewardsData);
					}
				}
				this.mPanel.DisplayCondtions(list);
				this.mPanel.DisplayRewards(rewardList);
			}
		}

		private void OnUpgradeOperateRlt(int p, VarStore args)
		{
			int i = args.GetInt(p++);
			// A result of 1 shows text AllianceNation250; any other value shows AllianceNation251.
			if (i == 1)
			{
				API.CommonUI.ShowMsgBox(API.Text.GetUIString("AllianceNation250"), MessageBoxType.OK, null, null, null, null, string.Empty, string.Empty, string.Empty, false, false);
			}
			else
			{
				API.CommonUI.ShowMsgBox(API.Text.GetUIString("AllianceNation251"), MessageBoxType.OK, null, null, null, null, string.Empty, string.Empty, string.Empty, false, false);
			}
		}

		private void OnChoseClrRlt(int p, VarStore args)
		{
			// The reply holds an int result followed by a wide-string guild name.
			int result = args.GetInt(p++);
			string guildName = args.GetWideStr(p++);
			// Replies naming a different guild, or with a result other than 1, are ignored.
			if (result == 1 && guildName == API.Role.GuildName)
			{
				this.mPanel.OnClickPaletteBtnCloseHandler();
				// SendPromote checks GuildState at this moment, so at state 1 or below it sends
				// request 47. Request 7 follows it.
				this.SendPromote();
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(7);
				Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, varStore);
			}
		}

		/// <summary>
		/// Must run before the panel's confirm event, because OnConfirmClr sends whatever colour is
		/// stored here.
		/// </summary>
		public void ChoseNationClr(AllianceBuildNationService.NationColorData data)
		{
			this.mClrData = data;
			this.mPanel.OnChoseClr(data);
		}
	}
}
