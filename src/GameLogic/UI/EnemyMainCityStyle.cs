/*
 * Builds the action buttons shown when an enemy main city is selected on the world map, based on
 * the city's build info, server switches, declared-war hours and alliance stratagem data. Create
 * runs first and adds the buttons it can decide at once. For eligible cities it also registers a
 * handler for custom message 418 and sends a catapult-info request. The reply reaches
 * OnCatapultHandler, which adds, keeps or removes the throw-tone button after layout has already
 * run. Hide removes the 418 handler, so Create and Hide are expected to be called in pairs.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Define;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Assertions;
using UnityEngine.Audio;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Civilization.GameLogic.UI
{
    public class EnemyMainCityStyle : RedeployStyle
    {
        protected Button mGroupAttackBtn;
        protected Button mDeclareWar;
        protected Button mForceAttack;
        protected Button mThrowTone;
        private string ThrowToneTimeHandler = "ThrowToneTimeHandler";

        public EnemyMainCityStyle(RedeployPanel parent, GameObject button, RedeployButtonSerializer Ser) : base(parent, button, Ser)
        {
            base.showType = RedeployPanel.ShowButtonType.MainCity_Enemy;
        }

        /// <summary>
        /// A null varStore skips every build-info check and gives only the Battle and GroupAttack
        /// buttons. Otherwise the build info at (mnDatax, mnDatay) decides which buttons are added,
        /// and nothing is added if no build info exists there.
        /// </summary>
        public override void Create(VarStore varStore)
        {
            base.Create(varStore);
            // The handler is registered before AskCatapult can send, so a reply that arrives
            // quickly still reaches OnCatapultHandler.
            API.Recived.RegistCustomCallback(418, new NetReciveManager.OnCustom(OnCatapultHandler));
            if (varStore != null)
            {
                WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)this.mnDatax, (ushort)this.mnDatay);
                if (buildInfo != null)
                {
                    // Special and protected S-cities never get Battle or GroupAttack. Other cities
                    // get them unless they are type S while the camp update-module switch reads
                    // true.
                    if (!buildInfo.bSpecialSCity && !buildInfo.bProtectSCity)
                    {
                        if (buildInfo.CityType != CityType.CONF_CITY_TYPE_S || !API.GameFunc.GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_CAMP))
                        {
                            this.mChuZheng = CreateButton(RedeployStyle.RedeployButtonStyle.Battle, new UnityEngine.Events.UnityAction(this.mParent.OnClickChuZheng));
                            this.mGroupAttackBtn = CreateButton(RedeployStyle.RedeployButtonStyle.GroupAttack, new UnityEngine.Events.UnityAction(this.mParent.OnGroupClickAttack));
                        }
                    }
                    // Inside this block a type-S city can only appear when the camp switch reads
                    // false. As a result, the DeclareWar button is only created while that switch
                    // is off.
                    if (buildInfo.CityType != CityType.CONF_CITY_TYPE_S || !API.GameFunc.GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_CAMP))
                    {
                        // DeclareWar also needs the current local time to fall inside a configured
                        // declare-war window (see DeclareTime), and the city must not be special.
                        if (this.DeclareTime() && buildInfo.CityType == CityType.CONF_CITY_TYPE_S && !buildInfo.bSpecialSCity)
                        {
                            this.mDeclareWar = CreateButton(RedeployStyle.RedeployButtonStyle.DeclareWar, new UnityEngine.Events.UnityAction(this.mParent.OnClickDeclareWar));
                        }
                        if (buildInfo.CityType != CityType.CONF_CITY_TYPE_S && !buildInfo.bSpecialSCity)
                        {
                            StratagemDataService stratagemDataService = API.DataService.Get<StratagemDataService>();
                            if (stratagemDataService != null)
                            {
                                // The stratagem state for this tile is requested, and then the
                                // list returned for argument 1 is scanned. ForceAttack is created
                                // at most once, as soon as any entry's alliance name equals the
                                // player's guild name. A null list or no match leaves it out.
                                stratagemDataService.AskStratagemState(this.mnDatax, this.mnDatay);
                                List<Civilization.GameLogic.Service.StratagemStateData> stratagemStateData = stratagemDataService.getStratagemStateData(1);
                                if (stratagemStateData != null)
                                {
                                    foreach (Civilization.GameLogic.Service.StratagemStateData item in stratagemStateData)
                                    {
                                        if (item.allianceName == API.Role.GuildName)
                                        {
                                            this.mForceAttack = CreateButton(RedeployStyle.RedeployButtonStyle.ForceAttack, new UnityEngine.Events.UnityAction(this.mParent.OnClickForceAttack));
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The catapult query is sent only for a non-S city that is neither special nor
                    // protected, and only if the role holds the guild-build management right. Any
                    // other city never gets a throw-tone button.
                    if (buildInfo.CityType != CityType.CONF_CITY_TYPE_S && !buildInfo.bSpecialSCity && !buildInfo.bProtectSCity && API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_MANAGE_GUILD_BUILD))
                    {
                        this.AskCatapult();
                    }
                }
            }
            else
            {
                this.mChuZheng = CreateButton(RedeployStyle.RedeployButtonStyle.Battle, new UnityEngine.Events.UnityAction(this.mParent.OnClickChuZheng));
                this.mGroupAttackBtn = CreateButton(RedeployStyle.RedeployButtonStyle.GroupAttack, new UnityEngine.Events.UnityAction(this.mParent.OnGroupClickAttack));
            }
            // Layout covers only the buttons created so far. The throw-tone button is added later,
            // when the reply is handled.
            base.SetPostion();
        }

        /// <summary>
        /// Sends the selected tile's x and y, in that order, as the catapult-info request. The
        /// answer comes back through the 418 callback registered in Create.
        /// </summary>
        private void AskCatapult()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(this.mnDatax);
            varStore.AddInt(this.mnDatay);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_CATAPULT_INFO, varStore);
        }

        /// <summary>
        /// Reply layout: x, y, error code, end time (int64), alliance order count, throw-tone
        /// building level, at indexes 2 to 7 in that order (after the custom message's own two).
        /// </summary>
        private void OnCatapultHandler(VarStore var)
        {
            int x = var.GetInt(2);
            int y = var.GetInt(3);
            ThrowToneErrCode code = (ThrowToneErrCode)var.GetInt(4);
            long endTime = var.GetInt64(5);
            int alliOrderCount = var.GetInt(6);
            int throwTonebuildLv = var.GetInt(7);
            // attackCD is the time left until endTime, in the server timestamp's units. For
            // example, an endTime of 1000 read at server time 940 gives 60. A past endTime gives a
            // negative value.
            long attackCD = endTime - API.GameTime.GetServerTimestamp;
            switch (code)
            {
                // The first three codes wire the button to OnClickThrowTone with the order count,
                // cooldown and building level. The next four wire it to OnClickThrowToneErr with
                // the code. Every case leaves the button interactable.
                case ThrowToneErrCode.CATE_SUCCEED:
                    // The button is only created when none exists yet. A later reply only resets
                    // interactable and does not rebind the click, so the delegate keeps the values
                    // captured from the first reply.
                    if (this.mThrowTone == null)
                    {
                        this.mThrowTone = CreateButton(RedeployStyle.RedeployButtonStyle.ThrowTone, delegate
                        {
                            this.mParent.OnClickThrowTone(alliOrderCount, attackCD, throwTonebuildLv);
                        });
                    }
                    this.mThrowTone.interactable = true;
                    break;
                case ThrowToneErrCode.CATE_CAT_CD:
                    if (this.mThrowTone == null)
                    {
                        this.mThrowTone = CreateButton(RedeployStyle.RedeployButtonStyle.ThrowTone, delegate
                        {
                            this.mParent.OnClickThrowTone(alliOrderCount, attackCD, throwTonebuildLv);
                        });
                    }
                    this.mThrowTone.interactable = true;
                    break;
                case ThrowToneErrCode.CATE_GUILDORDER_NOTFILL:
                    if (this.mThrowTone == null)
                    {
                        this.mThrowTone = CreateButton(RedeployStyle.RedeployButtonStyle.ThrowTone, delegate
                        {
                            this.mParent.OnClickThrowTone(alliOrderCount, attackCD, throwTonebuildLv);
                        });
                    }
                    this.mThrowTone.interactable = true;
                    break;
                case ThrowToneErrCode.CATE_UNUSUAL:
                    if (this.mThrowTone == null)
                    {
                        this.mThrowTone = CreateButton(RedeployStyle.RedeployButtonStyle.ThrowTone, delegate
                        {
                            this.mParent.OnClickThrowToneErr(code);
                        });
                    }
                    this.mThrowTone.interactable = true;
                    break;
                case ThrowToneErrCode.CATE_EMPTY_CITY:
                    if (this.mThrowTone == null)
                    {
                        this.mThrowTone = CreateButton(RedeployStyle.RedeployButtonStyle.ThrowTone, delegate
                        {
                            this.mParent.OnClickThrowToneErr(code);
                        });
                    }
                    this.mThrowTone.interactable = true;
                    break;
                case ThrowToneErrCode.CATE_NONE_CAMPSITE:
                    if (this.mThrowTone == null)
                    {
                        this.mThrowTone = CreateButton(RedeployStyle.RedeployButtonStyle.ThrowTone, delegate
                        {
                            this.mParent.OnClickThrowToneErr(code);
                        });
                    }
                    this.mThrowTone.interactable = true;
                    break;
                case ThrowToneErrCode.CATE_DECLARE_WAR:
                    if (this.mThrowTone == null)
                    {
                        this.mThrowTone = CreateButton(RedeployStyle.RedeployButtonStyle.ThrowTone, delegate
                        {
                            this.mParent.OnClickThrowToneErr(code);
                        });
                    }
                    this.mThrowTone.interactable = true;
                    break;
                // Any other error code removes the throw-tone button, if one was created.
                default:
                    DestroyButton(RedeployStyle.RedeployButtonStyle.ThrowTone);
                    break;
            }
        }

        /// <summary>
        /// base.Hide runs before the 418 handler is removed.
        /// </summary>
        public override void Hide()
        {
            base.Hide();
            API.Recived.UnRegistCustomCallback(418, new NetReciveManager.OnCustom(OnCatapultHandler));
        }

        /// <summary>
        /// Returns true only if today's DayOfWeek number (Sunday = 0) is in the comma-separated
        /// DeclaWarWeek list, the local hour is in [start, end) from DeclaWarHour, and the guild
        /// S-city war function switch is on. A missing config serializer gives false.
        /// </summary>
        private bool DeclareTime()
        {
            GameConfigSerializer gameConfigSerializer = API.Serial.GetSerializer<GameConfigSerializer>();
            if (gameConfigSerializer == null)
            {
                return false;
            }
            // DeclaWarHour must hold at least two entries. Index 0 is the inclusive start hour and
            // index 1 is the exclusive end hour.
            string[] array = gameConfigSerializer.GetGameConfigById("DeclaWarHour").Split(new char[]
            {
                ','
            });
            string[] warWeekdays = gameConfigSerializer.GetGameConfigById("DeclaWarWeek").Split(new char[]
            {
                ','
            });
            DateTime localDataTime = API.GameTime.GetLocalDataTime;
            for (int i = 0; i < warWeekdays.Length; i++)
            {
                if ((int)localDataTime.DayOfWeek == API.Tools.IntParse(warWeekdays[i], 0))
                {
                    // With DeclaWarHour "20,22", DeclaWarWeek "6" and a Saturday local time, 21:40
                    // reaches the switch check but 22:00 falls through to false. Entries that do
                    // not parse use the 0 passed to IntParse.
                    if (localDataTime.Hour >= API.Tools.IntParse(array[0], 0) && localDataTime.Hour < API.Tools.IntParse(array[1], 0))
                    {
                        return API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_GUILD_SCITY_WAR);
                    }
                }
            }
            return false;
        }
    }
}
