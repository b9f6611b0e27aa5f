/*
 * Builds, lays out and recycles the column of action buttons shown for a selected world-map tile.
 * Create takes a VarStore holding the tile info and tile, copies the tile's coordinates and
 * resource data, and looks up the building record at that position. The creation helpers read
 * per-city-type button id lists from XML serializers and filter them by ownership, build state,
 * peace time, alliance rights, role level and live army or trade data. CreateButton turns each id
 * into a Button wired to a handler on the parent RedeployPanel and keys it by style in mBtnDic,
 * whose count decides where each button is stacked and how SetPostion centers the column. Buttons
 * come from and return to a static pool shared by every instance, and the server callback
 * registered in Create is removed in Hide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Manager;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
	public abstract class RedeployStyle
	{

			/// <summary>
			/// Each value is cast to int and used as the id for RedeployButtonInfo lookups, and the
			/// XML button lists hold these same ints, so a value must match that data. The values
			/// are not contiguous.
			/// </summary>
			protected enum RedeployButtonStyle
			{
					Test = 0,
					JianShe = 1,
					DiaoDong = 2,
					ZhuJun = 3,
					YunShu = 4,
					CityStat = 5,// 城市状态
					BuyPass = 6,
					Fort = 7,// 要塞
					BuildAlliance = 8,// 联盟建筑
					Detail = 9,//详情
					Battle = 10,//阵型
					SetMainCity = 11,// 设置为主城
					SetAffiliatedCity = 12,// 设为附属城市
					MainCity = 13,// 传送到主城
					SetSubCity = 14,//设置 为分城
					SaoDang = 16,//扫荡
					MoveCity = 17,// “迁城”
					FortDetail = 18,//联盟要塞详细
					AllianceArmy = 19,//联盟遭遇战中 与联盟的军队有关的操作
					ChangeName = 20,//重命名
					Delete = 21,//拆除
					Extend = 22,//扩建
					Abandon = 23,//放弃
					CancelAbandon = 24,//取消放弃

					Avoid = 25,//免战
					CancelAvoid = 26,//取消免战
					OccupationEffect = 28,//占领效果

					AllianceCitySUpgrade = 29,//联盟分城升级

					mMarshall = 30,//授勋
					mCancelMarshall = 31,//取消授勋

					ActivityMoveCity = 32,//免费迁城

					AllianceWonderUpgrade = 33,//奇观升级

					Help = 34,//帮助,在城堡中
					DeclareWar = 35,//宣战
					Stratagem = 36,//权谋
					ForceAttack = 37,//强攻
					AutoZhuJun = 38,//自动助军
					Reborn = 39,//迁城重生
					Vargant = 40,//主城流浪

					GroupAttack = 41,//集结进攻
					GroupDefense = 42,//集结防守
					GroupConscript = 43,//集结征召
					ThrowTone = 44,//投石

					AttackIntensify = 45,//进攻增援
					DefenseIntensify = 46,//防守增援

					CityDefendUpgrade = 47, // 我的城堡升级

					Declare = 48,   //公告
					CancelDeclare = 49,  //取消公告

					NewPersonal = 50,  // 新营地
					BuildPersonal = 51, //  建造营地
					HelpBuildPersonal = 52,  //  援建营地
					DeletePersonal = 53,  //  拆除营地

					PersonalInfo = 54,//个人战争建筑信息
					CancelDeletePersonal = 55,//取消拆除

					AutoSaoDang = 56,//自动采集

					CaiJi = 57,//采集
					YanLian = 58,// 演练
					SouXun = 59,//搜寻
					DaLao = 60,//大牢
					PVP = 61,//pvp挑战

					Trade_HomeToSrc = 62,//远程传送
					Trade_Trade = 63,//交易
					Trade_Repay = 64,//偿还资金

					Sea_Defend = 65,//领海防御

					SearchTreasure = 66,   // 寻宝
					Secrets = 67,          // 密令

					Address = 68,		// 地标,pvp

                    Probe = 69,         // 探查

                    AutoExpedition = 100,           // 自动远征   
			}

			/// <summary>
			/// Chooses which of the configured button lists is read in CreatePersonalBuildButton
			/// and CreateAllianceBuildButton.
			/// </summary>
			public enum ButtonBelong
			{
					Self = 0,//从属己方
					Guild = 1,//从属联盟
					Enemy = 2,//从属敌人
					Neutral = 3,//从属中立
			}

			//按钮索引
			private Dictionary<RedeployButtonStyle, Button> mBtnDic = new Dictionary<RedeployButtonStyle, Button>();

			/// <summary>
			/// Taken from index 0 of the VarStore passed to Create; the creation helpers return
			/// early while it is null.
			/// </summary>
			protected Civilization.GameLogic.Scene.World.TileInfo mTileInfo = null;
			protected Tile mTile;

			/// <summary>
			/// mnDatax and mnDatay are copied from mTile in Create and are the keys for the
			/// building lookup, the personal-building record and the trade-army queries.
			/// </summary>
			protected int mnDatax;
			protected int mnDatay;
			protected int mnResType;
			protected int mnResLv;
			protected LayerSetting.TypeEnum mLayerType;
			protected int mnRegionId;

			protected WorldBuildInfo mBuildInfo = null;

			protected RedeployButtonSerializer buttonSer;

			protected RedeployPanel mParent;
			protected GameObject template;

			/// <summary>
			/// Vertical step between stacked buttons. CreateItemButton places the nth button at y =
			/// -55 * n, and SetPostion uses the same step to center the column.
			/// </summary>
			protected const int CELLSIZE = 55;

			//-----------------------
			protected Button adb;// 强攻
			/// <summary>
			/// Set by Create or by the war-fort reply handler. It can be null, because CreateButton
			/// returns null when the right or level gate fails.
			/// </summary>
			protected Button mGroupDefenseBtn;// 驻军

			/// <summary>
			/// Tested before creating the Battle button in the war-fort reply handler, so that
			/// button is created only once per instance.
			/// </summary>
			protected Button mChuZheng;//阵型
			/// <summary>
			/// Static, so hidden buttons returned by any instance can be reused by any other.
			/// Entries stay parented where they were last used until PopButton reparents them.
			/// </summary>
			private static List<Button> mBtnPool = new List<Button>();
			/// <summary>
			/// Ser may be null. UpdateButton and the creation helpers fetch the serializer lazily
			/// when buttonSer is unset.
			/// </summary>
			public RedeployStyle(RedeployPanel parent, GameObject template, RedeployButtonSerializer Ser)
			{
					mParent = parent;
					this.template = template;
					buttonSer = Ser;
			}


			/// <summary>
			/// Read in Create to decide whether the GroupDefense button is offered; only this class
			/// and subclasses can set it.
			/// </summary>
			public RedeployPanel.ShowButtonType showType { get; protected set; }

			/// <summary>
			/// Refreshes an existing button in place with the icon, label, background and handler
			/// for style, without touching mBtnDic or the button's position. The template must have
			/// children named "type", "Text" and "bg".
			/// </summary>
			protected void UpdateButton(RedeployButtonStyle style, UnityEngine.Events.UnityAction action, Button button)
			{
					if (button == null)
					{
							Debug.LogError("button, is NULL at RedeployStyle.UpdateButton()");
							return;
					}
					if (buttonSer == null)
					{
							buttonSer = API.Serial.GetSerializer<RedeployButtonSerializer>();
					}
					RedeployButtonInfo info = buttonSer.GetButtonInfoById((int)style);
					if (info == null)
					{
							Debug.LogError("RedeployButtonInfo is NULL at RedeployStyle.UpdateButton()");
							return;
					}
					CImage img = API.UITools.GetChild<CImage>("type", button.gameObject);
					img.ChangeSprite(info.Icon);

					// Applies the same icon sizing call as CreateItemButton, so refreshed and new
					// buttons match.
					API.UITools.AdjustRectEnclosure(img,37);
					CText text = API.UITools.GetChild<CText>("Text", button.gameObject);
					// info.Name is a text key resolved through GetUIString, not the final label.
					text.text =API.Text.GetUIString(info.Name);


					img = API.UITools.GetChild<CImage>("bg", button.gameObject);
					img.ChangeSprite(info.BgIcon);

					// Clears earlier listeners so that only the new action runs on click.
					button.onClick.RemoveAllListeners();
					button.onClick.AddListener(action);
			}

			//创建非联盟建筑,个人建筑按钮
			protected List<Button> CreatePersonalBuildButton(ButtonBelong belong)
			{
					// Returns null when the tile or building data is missing, but returns an empty
					// list when no configuration exists for the city type.
					if (mBuildInfo == null || mTileInfo == null)
					{
							return null;
					}

					// Level 0 means nothing is built yet, which selects the U lists; level 1 or
					// more selects the F lists. For example, Level 0 with Self reads USelfBtnFun.
					bool HasBuild = mBuildInfo.Level >= 1;
					int CityType = (int)mBuildInfo.CityType;

					List<Button> btnList = new List<Button>();

					if (buttonSer == null)
					{
							buttonSer = API.Serial.GetSerializer<RedeployButtonSerializer>();
					}

					DPersonalBtnFunSer ser = API.Serial.GetXmlSerializer<DPersonalBtnFunSer>();

					DPersonalBtnFunInfo funInfo = ser.GetByCityType(CityType);
					if (funInfo == null)
					{
							return btnList;
					}

					List<int> itemList = new List<int>();

					// Enemy and Neutral each use one list whatever the build state.
					if (belong == ButtonBelong.Self)
					{
							if (HasBuild == false)
							{
									itemList.AddRange(funInfo.USelfBtnFun);
							}
							else
							{
									itemList.AddRange(funInfo.FSelfBtnFun);
							}

					}
					else if (belong == ButtonBelong.Guild)
					{
							if (HasBuild == false)
							{
									itemList.AddRange(funInfo.UGuildBtnFun);
							}
							else
							{
									itemList.AddRange(funInfo.FGuildBtnFun);
							}
					}
					else if (belong == ButtonBelong.Enemy)
					{
							itemList.AddRange(funInfo.EnemyBtnFun);

					}
					else if (belong == ButtonBelong.Neutral)
					{
							itemList.AddRange(funInfo.NeutralBtnFun);

					}

					if (itemList == null)
					{
							return null;
					}
					// Ids with no case below are skipped. Because CreateButton returns the stored
					// button for a style already in mBtnDic, or null when a gate fails, the list
					// can hold repeats or null entries.
					for (var i = 0; i < itemList.Count; i++)
					{
							switch ((RedeployButtonStyle)itemList[i])
							{
									case RedeployButtonStyle.ZhuJun:
											btnList.Add(CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickZhuJun));
											break;
									case RedeployButtonStyle.AutoZhuJun:
											btnList.Add(CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickAutoZhujun));
											break;
									case RedeployButtonStyle.BuildPersonal:
											btnList.Add(CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickBuildPersonal));
											break;
									case RedeployButtonStyle.HelpBuildPersonal:

											// HelpBuildPersonal shares the BuildPersonal click
											// handler and differs only in the icon and label from
											// its own id.
											btnList.Add(CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickBuildPersonal));
											break;
									// A zero lAbandonTime means the building is not being torn
									// down, so Delete is offered. Any other value swaps in
									// CancelDeletePersonal. With no record for this position, no
									// button is added.
									case RedeployButtonStyle.DeletePersonal:
											PersonalBuildDataService personalService = API.DataService.Get<PersonalBuildDataService>();
											PersonalBuildRecordData personalData = personalService.GetPersonalData(mnDatax, mnDatay);
											if (personalData != null)
											{
													if (personalData.lAbandonTime == 0)
													{
															btnList.Add(CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickDeletePersonal));
													}
													else
													{
															btnList.Add(CreateButton(RedeployButtonStyle.CancelDeletePersonal, mParent.OnCancelDestroyPersonal));
													}

											}
											break;
									case RedeployButtonStyle.CancelDeletePersonal:
											btnList.Add(CreateButton((RedeployButtonStyle)itemList[i], mParent.OnCancelDestroyPersonal));
											break;
									case RedeployButtonStyle.PersonalInfo:
											btnList.Add(CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickPersonalBuildInfo));
											break;
									case RedeployButtonStyle.Battle:
											btnList.Add(CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickChuZheng));
											break;
									case RedeployButtonStyle.GroupAttack:
											btnList.Add(CreateButton((RedeployButtonStyle)itemList[i], mParent.OnGroupClickAttack));
											break;
									case RedeployButtonStyle.GroupDefense:
											btnList.Add(CreateButton((RedeployButtonStyle)itemList[i], mParent.OnGroupDefense));
											break;
									case RedeployButtonStyle.Trade_HomeToSrc:
											btnList.Add(CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickTrade_HomeToSrc));
											break;
									// Shown only when at least one army tied to this trade
									// position is in one of the four trade movement statuses
									// below; with no army service, nothing is added.
									case RedeployButtonStyle.Trade_Trade:
										    // 前置条件 有自己的军队在赶往交易
										    ArmyInfoService ArmyService = API.DataService.Get<ArmyInfoService>();
                                            if (ArmyService != null)
                                            {
                                                List<ArmyInfo> armys = ArmyService.GetArmyBySeaborneTradePos(mnDatax, mnDatay);
                                                bool Flg = false;
                                                if (armys != null)
                                                {
                                                    ArmyInfo armyInfo = null;
                                                    for (int count = 0; count < armys.Count; ++count)
                                                    {
                                                        armyInfo = armys[count];
                                                        if (armyInfo != null)
                                                        {
                                                            ARMY_DYNAMIC_STATUS status = armyInfo.GetMoveStatus();
                                                            if (status == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_HOME_TO_SRC
                                                                || status == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_DST_TO_SRC
                                                                || status == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_TALK_TASK_SRC_TO_DST
                                                                || status == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_TALK_TASK_DST_TO_SRC
                                                                )
                                                            {
                                                                Flg = true;
                                                            }
                                                        }
                                                    }
                                                }
                                                if (Flg)
                                                {
                                                    btnList.Add(CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickTrade_Trade));
                                                }
                                            }
											break;
									// Shown only when an army heading from source to destination
									// has a trade task in the no-money state. It needs the army
									// service, the trade service and its task record all present.
									case RedeployButtonStyle.Trade_Repay:

                                            SearborneTradeDataService TradeService = API.DataService.Get<SearborneTradeDataService>();
                                            ArmyInfoService ArmyService1 = API.DataService.Get<ArmyInfoService>();
                                            // 前置条件 有自己的军队在赶往交易 && 交易任务的 资金不足
                                            if (ArmyService1 != null && TradeService != null && TradeService.tradeHouseTaskRecord != null)
                                            {
                                                List<ArmyInfo> armys = ArmyService1.GetArmyBySeaborneTradePos(mnDatax, mnDatay);
                                                bool Flg = false;
                                                if (armys != null)
                                                {
                                                    ArmyInfo armyInfo = null;
                                                    for (int count = 0; count < armys.Count; ++count)
                                                    {
                                                        armyInfo = armys[count];
                                                        if (armyInfo != null && armyInfo.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_SRC_TO_DST)
                                                        {
                                                            TradeHouseTaskData tradeTaskData = 
                                                                TradeService.tradeHouseTaskRecord.GetDataByArmyUID(armyInfo.strUID);
                                                            if (tradeTaskData != null && tradeTaskData.TaskState == SearborneTradeDataService.TaskState.TH_TASK_STATE_NO_MONEY)
                                                            {
                                                                Flg = true;
                                                            }
                                                        }
                                                    }
                                                }
                                                if (Flg)
                                                {
                                                    btnList.Add(CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickTrade_Repay));

                                                }
                                            }

											break;

									}

							}

					return btnList;
			}
			//创建联盟建筑按钮
			protected void CreateAllianceBuildButton(ButtonBelong belong)
			{
					// Unlike the personal variant this returns nothing; the created buttons are
					// reachable only through mBtnDic.
					if (mBuildInfo == null || mTileInfo == null)
					{
							return;
					}
					// Peace is read only while the world-trend service is running; otherwise
					// IsPeaceTime stays false and worldTrendData stays null.
					bool IsPeaceTime = false;
					WorldTrendDataService worldTrendData = null;
					if (API.DataService.StateRunning<WorldTrendDataService>())
					{
					    worldTrendData = API.DataService.Get<WorldTrendDataService>();
						if (worldTrendData != null && worldTrendData.InPeaceWorld())
						{
								IsPeaceTime = true;
						}
					}
					// A building still in the Building state counts as unbuilt even at level 1 or
					// more, so it gets the U lists. For example, Level 2 while Building reads
					// UGuildBtnFun.
					bool HasBuild = mBuildInfo.Level >= 1 && mBuildInfo.buildingState!= WorldBuildInfo.BuildingState.Building;
					int CityType = (int)mBuildInfo.CityType;

					List<Button> btnList = new List<Button>();

					if (buttonSer == null)
					{
							buttonSer = API.Serial.GetSerializer<RedeployButtonSerializer>();
					}
					DAllianceBtnFunSer ser = API.Serial.GetXmlSerializer<DAllianceBtnFunSer>();
					DAllianceButtonFun funInfo = ser.GetByCityType(CityType);
					if (funInfo == null)
					{
							return;
					}
					List<int> itemList = new List<int>();

					// Only Enemy gets the enemy list; Self, Guild and Neutral all fall through to
					// the guild lists.
					if (belong == ButtonBelong.Enemy)
					{
							itemList.AddRange(funInfo.EnemyBtnFun);

					}
					else
					{
							if (HasBuild == true)
							{
									if (IsPeaceTime == true)
									{
											// The manage list is added before the general one.
											// Position follows creation order, so manage buttons
											// sit above the shared ones.
											if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_MANAGE_GUILD_BUILD))
											{
													itemList.AddRange(funInfo.FPeaceManageGuildBtnFun);
											}
											itemList.AddRange(funInfo.FPeaceGuildBtnFun);
									}
									else
									{
											if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_MANAGE_GUILD_BUILD))
											{
												itemList.AddRange(funInfo.FManageGuildBtnFun);
											}
											itemList.AddRange(funInfo.FGuildBtnFun);
									}

							}
							else
							{
									// In peace time an unbuilt building offers only the peace
									// list, with no manage-right additions.
									if (IsPeaceTime == true)
									{
											itemList.AddRange(funInfo.UPeaceGuildBtnFun);
									}
									else
									{
											if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_MANAGE_GUILD_BUILD))
											{
												itemList.AddRange(funInfo.UManageGuildBtnFun);
											}
											itemList.AddRange(funInfo.UGuildBtnFun);
									}


							}


					}
					// The destroy list is appended for every belong value, Enemy included,
					// whenever the role holds the destroy right.
					if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_DESTORY_GUILD_BUILD))
					{
						itemList.AddRange(funInfo.DestroyGuildBtnFun);
					}

					if (itemList == null)
					{
							return;
					}
					// The return values are discarded because each button is already stored in
					// mBtnDic by CreateButton.
					for (var i = 0; i < itemList.Count; i++)
					{
							switch ((RedeployButtonStyle)itemList[i])
							{
									case RedeployButtonStyle.DiaoDong:
											CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickDiaoDong);
											break;
									case RedeployButtonStyle.YunShu:
											CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickAllianceTransport);
											break;

									case RedeployButtonStyle.ZhuJun:
											CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickZhuJun);
											break;
									case RedeployButtonStyle.AutoZhuJun:
											CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickAutoZhujun);
											break;
									case RedeployButtonStyle.BuildAlliance:
											CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickJianZao);
											break;
									case RedeployButtonStyle.Battle:
											CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickChuZheng);
											break;
									case RedeployButtonStyle.FortDetail:
											CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickFortInfo);
											break;
									case RedeployButtonStyle.Fort:
											CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickAllianceFort);
											break;
									case RedeployButtonStyle.Delete:
											CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickDelete);
											break;
									case RedeployButtonStyle.GroupConscript:
											CreateButton((RedeployButtonStyle)itemList[i], mParent.OnGroupConscript);
											break;
									case RedeployButtonStyle.AttackIntensify:
											CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickAttackIntensify);
											break;
									case RedeployButtonStyle.DefenseIntensify:
											CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickDefenseIntensify);
											break;
									case RedeployButtonStyle.GroupDefense:
											// GroupDefense appears only when the current age id is
											// 3 or higher, and this case reads worldTrendData.
											if ((int)worldTrendData.CurAgeId >= 3)
											{
												CreateButton((RedeployButtonStyle)itemList[i], mParent.OnGroupDefense);
											}
											break;
									case RedeployButtonStyle.mMarshall:

										// Both branches use the mMarshall style, so the icon and
										// label stay the same while the handler switches to cancel
										// once AllianceMarshall is nonzero.
										if(mBuildInfo.AllianceMarshall == 0)
										{
											CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickAllianceMarshall);
										}
										else
										{
											CreateButton((RedeployButtonStyle)itemList[i], mParent.OnClickCancelAllianceMarshall);
										}
										break;
							}

					}

			}

			/// <summary>
			/// Keeps at most one button per style. A repeat call returns the stored button and
			/// ignores the new action; use UpdateButton to change it.
			/// </summary>
			protected Button CreateButton(RedeployButtonStyle style, UnityEngine.Events.UnityAction action)
			{
					if (mBtnDic.ContainsKey(style))
					{
							return mBtnDic[style];
					}
					// GroupAttack also requires the guild-build manage right.
					if(style == RedeployButtonStyle.GroupAttack)
                    {
                        if (!API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_MANAGE_GUILD_BUILD))
                        {
                            return null;
                        }
                    }
                    if (style == RedeployButtonStyle.GroupAttack || style == RedeployButtonStyle.GroupDefense ||
                            style == RedeployButtonStyle.GroupConscript || style == RedeployButtonStyle.AutoSaoDang || style == RedeployButtonStyle.AutoZhuJun)
                    {
                        // A gated style returns null without being stored, so a later call can
                        // succeed once the role reaches level 20.
                        if (API.Role.Level < 20)
                        {
                            return null;
                        }
                    }
                    // This fetches the serializer on each call and does not use buttonSer.
                    RedeployButtonSerializer ser = API.Serial.GetSerializer<RedeployButtonSerializer>();

					RedeployButtonInfo info = ser.GetButtonInfoById((int)style);
					if (info == null)
					{
							Debug.LogError("RedeployButtonInfo is NULL at RedeployStyle.CreateButton()");
							return null;
					}
					string Text = info.Name;
					string ImageName = info.Icon;
					string BgIcon = info.BgIcon;

					// New buttons share the template's parent, which SetPostion moves as one
					// column.
					Button output = CreateItemButton(Text, ImageName,BgIcon, action, template.transform.parent);
					if (mBtnDic.ContainsKey(style))
					{
							mBtnDic[style] = output;
					}
					else
					{
							mBtnDic.Add(style, output);
					}

					return output;
			}

			/// <summary>
			/// Returns null when the pool is empty and instantiating the template fails.
			/// </summary>
			private Button CreateItemButton(string name, string spriteName, string BgIcon, UnityEngine.Events.UnityAction action, Transform parent)
			{
					Button btn = PopButton();
					if(btn == null)
					{
						return null;
					}

					GameObject go = btn.gameObject;
					go.SetActive(true);
					go.transform.SetParent(parent);
					go.transform.localScale = Vector3.one;
					// mBtnDic.Count does not yet include this button. With two buttons stored, the
					// new one sits at (80, -55 * 3) = (80, -165).
					go.transform.localPosition = new Vector3(80, -CELLSIZE *(mBtnDic.Count+1), 0);
					CImage img = API.UITools.GetChild<CImage>("type", go);
					CText text = API.UITools.GetChild<CText>("Text", go);
					img.ChangeSprite(spriteName);
					API.UITools.AdjustRectEnclosure(img,37);
					text.text = API.Text.GetUIString(name);
					img = API.UITools.GetChild<CImage>("bg",go);
					img.ChangeSprite(BgIcon);
					// Pooled buttons had their listeners cleared in PushButton, so only this
					// action is attached.
					btn.onClick.AddListener(action);
					btn.interactable = true;

					return btn;
			}

			/// <summary>
			/// Returns false when the button is null or has no "Text" child; name is looked up
			/// through GetUIString.
			/// </summary>
			public bool setButtonName(string name, Button button)
			{
					if (button == null)
					{
							return false;
					}
					CText text = API.UITools.GetChild<CText>("Text", button.gameObject);
					if (text != null)
					{
							text.text = API.Text.GetUIString(name);
							return true;
					}
					return false;
			}

			/// <summary>
			/// Registers the war-fort reply callback each time it is called; Hide removes it. Index
			/// 0 must hold a TileInfo and index 1 a Tile; a wrong type becomes null through the as
			/// cast.
			/// </summary>
			public virtual void Create(VarStore varStore)
			{
					//注册领主已处于交战状态
					API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_WAR_FORT_INFO, OnHasWarFortHandler);
					if (varStore != null)
					{
							mTileInfo = varStore.GetObject(0) as TileInfo;
							mTile = varStore.GetObject(1) as Tile;
							// When mTile is null, the coordinate and resource fields keep their
							// earlier values, and the building lookup below uses them.
							if (mTile != null)
							{
									mnDatax = mTile.dataX;
									mnDatay = mTile.dataY;
									mnResType = mTile.resId;
									mnResLv = mTile.resLevel;
									mLayerType = mTile.GetTerrainType();
									mnRegionId = mTile.areaID;
							}

							// The coordinates are narrowed to ushort for the world-build lookup.
							mBuildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)mnDatax, (ushort)mnDatay);
							if (mBuildInfo != null)
							{
									// Special and protected cities never get the GroupDefense
									// button here.
									if (!mBuildInfo.bSpecialSCity && !mBuildInfo.bProtectSCity)
									{
											switch (showType)
											{
													case RedeployPanel.ShowButtonType.Tile_Ally:
													case RedeployPanel.ShowButtonType.Tile_Mine:

													case RedeployPanel.ShowButtonType.Alliance_Fort:
													case RedeployPanel.ShowButtonType.SubCity_Mine:
													case RedeployPanel.ShowButtonType.FuShuCity_Mine:
													case RedeployPanel.ShowButtonType.Alliance_City:
													case RedeployPanel.ShowButtonType.Alliance_CitySA:
													case RedeployPanel.ShowButtonType.Port:
													case RedeployPanel.ShowButtonType.AllianceGold:
													case RedeployPanel.ShowButtonType.Product:
													case RedeployPanel.ShowButtonType.Castle:
													case RedeployPanel.ShowButtonType.Info:
													case RedeployPanel.ShowButtonType.Arena:
													case RedeployPanel.ShowButtonType.AllianceWonder:
													case RedeployPanel.ShowButtonType.Guard:
													case RedeployPanel.ShowButtonType.Base:
													case RedeployPanel.ShowButtonType.BIGGuard:
													case RedeployPanel.ShowButtonType.Spring_Holy:
													case RedeployPanel.ShowButtonType.Res_Holy:
													case RedeployPanel.ShowButtonType.Res_131:
													case RedeployPanel.ShowButtonType.Res_132:
													case RedeployPanel.ShowButtonType.Res_133:
													case RedeployPanel.ShowButtonType.Res_134:
													case RedeployPanel.ShowButtonType.MainCity_Mine:
															// The button still passes CreateButton's level-20
															// gate, so mGroupDefenseBtn can end up null.
															if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_MANAGE_GUILD_BUILD))
															{
																	//驻军
																	mGroupDefenseBtn = CreateButton(RedeployButtonStyle.GroupDefense, mParent.OnGroupDefense);
															}

															break;

											}

									}
							}
					}
			}

			/// <summary>
			/// 获取据点是否被攻击或者已发生战斗
			/// </summary>
			private void AskHasWarFort(int posX, int posY, bool isAttack)
			{
					// The three ints are sent in the order x, y, attack flag; the reply read by
					// OnHasWarFortHandler carries them back at indices 0 to 2, with the show flag
					// at index 3.
					VarStore varStore = VarStore.CreateVarStore();
					varStore.AddInt(posX);
					varStore.AddInt(posY);
					varStore.AddInt(isAttack ? 1 : 0);
					Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_WAR_FORT_INFO, varStore);
			}

			/// <summary>
			/// Only a reply with the show flag set to 1 adds buttons. An attack reply adds Battle
			/// (once) and GroupAttack; any other reply adds GroupDefense. All of them go through
			/// CreateButton's gates.
			/// </summary>
			private void OnHasWarFortHandler(VarStore var)
			{
					int posX = var.GetInt(0);
					int posY = var.GetInt(1);
					bool isAttack = var.GetInt(2) == 1;
					bool isShow = var.GetInt(3) == 1;

					if (isShow)
					{
							if (isAttack)
							{
									//阵型
									if (mChuZheng == null)
									{
											mChuZheng = CreateButton(RedeployButtonStyle.Battle, mParent.OnClickChuZheng);
									}
									//强攻
									adb = CreateButton(RedeployButtonStyle.GroupAttack, mParent.OnGroupClickAttack);
							}
							else
							{
									//驻军
									mGroupDefenseBtn = CreateButton(RedeployButtonStyle.GroupDefense, mParent.OnGroupDefense);


							}
					}
			}

			/// <summary>
			/// Centers the column by its button count. With four buttons, posY = 4 * 55 * 0.5 + 47
			/// = 157, at x = 154.
			/// </summary>
			public virtual void SetPostion()
			{
					float posY = mBtnDic.Count * CELLSIZE * 0.5f + 47;
					template.transform.parent.localPosition = new Vector3(154, posY, 0);
			}

			/// <summary>
			/// mBtnDic is emptied but kept, so Create can run again on this instance afterwards.
			/// </summary>
			public virtual void Hide()
			{
					DestroyAllButton();
					//注销领主已处于交战状态
					API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_WAR_FORT_INFO, OnHasWarFortHandler);
			}

			/// <summary>
			/// Returns true only when a non-null button for style was pooled and its entry removed.
			/// A null entry is left in place and gives false.
			/// </summary>
			protected bool DestroyButton(RedeployButtonStyle style)
			{
					if (mBtnDic == null)
					{
							return false;
					}
					if (mBtnDic.ContainsKey(style) && mBtnDic[style] != null)
					{
							PushButton(mBtnDic[style]);
							mBtnDic.Remove(style);
							return true;
					}
					return false;
			}

			private void DestroyAllButton()
			{
					if (mBtnDic != null)
					{
                            // Keys are collected first and removed after the loop, because
                            // removing from a Dictionary while enumerating it throws
                            // InvalidOperationException. Null entries are removed as well.
                            List<RedeployButtonStyle> removeList = new List<RedeployButtonStyle>();
                            foreach (KeyValuePair<RedeployButtonStyle, Button> item in mBtnDic)
							{
									if (item.Value != null)
									{
											PushButton(item.Value);
									}
                                    removeList.Add(item.Key);
							}
                            for(int i = 0; i < removeList.Count; ++i)
                            {
                                if(mBtnDic.ContainsKey(removeList[i]))
                                {
                                    mBtnDic.Remove(removeList[i]);
                                }
                            }

					}
			}
			/// <summary>
			/// The Contains check keeps a button from being pooled twice, which would let PopButton
			/// hand the same button to two styles. Listeners are cleared so reuse does not fire old
			/// handlers.
			/// </summary>
			private void PushButton(Button btn)
			{
					if (mBtnPool != null)
					{
							if (!mBtnPool.Contains(btn))
							{
									mBtnPool.Add(btn);
									btn.onClick.RemoveAllListeners();
									btn.gameObject.SetActive(false);
							}
					}
			}
			private Button PopButton()
			{
					// The pool is used last-in, first-out. If the last entry compares equal to
					// null, as with a destroyed Unity object, a new copy of the template is
					// instantiated instead.
					if (mBtnPool != null && mBtnPool.Count > 0 && mBtnPool[mBtnPool.Count - 1] != null)
					{
							Button btn = mBtnPool[mBtnPool.Count - 1];
							// Remove drops the first match, which is this last entry because
							// PushButton never adds duplicates.
							mBtnPool.Remove(btn);
							return btn;
					}
					else
					{
							GameObject go = Helper.Asset.Instantiate(template) as GameObject;
							if (go != null)
							{
									return go.GetComponent<Button>();
							}
					}

					return null;
			}

			/// <summary>
			/// Afterwards mBtnDic and template are null, so Create and the button-creation methods
			/// must not be called on this instance again.
			/// </summary>
			public virtual void Destroy()
			{
					DestroyAllButton();

					mBtnDic = null;
					template = null;
					mParent = null;

					mBuildInfo = null;
					mTileInfo = null;
					buttonSer = null;
			}
	}
}
