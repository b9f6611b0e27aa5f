/*
 * Gives the game client typed, read-only access to the current player's server-side properties,
 * and notifies subscribers when the server reports a change. Init takes the player object from
 * Helper.Net, registers on_object_property_change for the OBJECTPROPERTYCHANGE message, and may
 * send a scene switch if no province has been chosen yet. Reset re-fetches the player, and Destroy
 * unregisters the handler and drops the player. Each incoming change first refreshes any cached
 * wrapper stored in handlers under that property name, then runs, in bind order, every action
 * bound to that name through BindProp. Most getters query the player object by one of the string
 * keys declared here and return a fixed default while no player object is set; a few combine or
 * reinterpret values, such as world-type ranges, guild right bits, card expiry counts and a parsed
 * region list.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using ClientNet;
using SysUtils;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Helpers;
using static Civilization.GameLogic.Define.ServerMsgDefine;
namespace Civilization.GameLogic.Manager
{
    /// <summary>
    /// One instance holds the role object and two maps: callGroup of bound actions, which survives
    /// ResetHandler and Reset, and handlers of cached wrappers, which ResetHandler empties. Apart
    /// from UniqueId and GuildName, which go through cached wrappers, the getters query mRoleObj on
    /// every call.
    /// </summary>
    public class RolePropertyManager
    {
        /// <summary>
        /// Each member's value is a bit index, not a mask. Members count up from 0, and
        /// HasGuildRight shifts 1 left by the value before testing it against the GuildRight
        /// property. For example, GUILD_AUZ_EXPEL_MEMBER is 2, so its bit is 4.
        /// </summary>
        [System.Flags]
        public enum EAllianceRight
        {
            /// <summary>
            /// Value 0, which tests bit 1. The values run from 0 to 12 in declaration order, so
            /// inserting or reordering members changes which server bit each right tests.
            /// </summary>
            GUILD_AUZ_TABLE_MODIFY,
            GUILD_AUZ_ADD_MEMBER,
            GUILD_AUZ_EXPEL_MEMBER,
            GUILD_AUZ_BUILD_GUILD_BUILD,
            GUILD_AUZ_MANAGE_GUILD_BUILD,
            GUILD_AUZ_DESTORY_GUILD_BUILD,
            GUILD_AUZ_GROUP_MANAGER,
            GUILD_AUZ_CHANGE_IDENTITY,
            GUILD_AUZ_CHANGE_SEND_MAIL,
            GUILD_AUZ_CHANGE_MODIFY_NOTICE,
            GUILD_AUZ_HANDLE_RELATIONSHIP,
            GUILD_AUZ_CHANGE_SEND_GROUP_MAIL,
            GUILD_AUZ_DROP_GUILD_GRID,
            /// <summary>
            /// Has the value 13, one past GUILD_AUZ_DROP_GUILD_GRID.
            /// </summary>
            GUILD_AUZ_MAX,
        }

        /// <summary>
        /// The server's int for LOSTCITYREASON is cast straight to this enum by LostCityReason, so
        /// stored values outside this list become unnamed enum values.
        /// </summary>
        public enum LostCityReasonType
        {
            /// <summary>
            /// Produced only by LostCityReason when there is no role object; a stored reason is
            /// never mapped to it here.
            /// </summary>
            None = -1,
            LOST_REASON_BE_OCCUPY = 0,
            LOST_REASON_RUIN = 1,
            LOST_REASON_MERGE_SERVER = 2,
            LOST_REASON_LIMIT_REGION = 3,
            LOST_REASON_SELECT_BORN = 4,

        }

        /// <summary>
        /// AncientType casts the ANCIENTID property to this enum, and AncientNeutral (0) is what it
        /// returns when there is no role object.
        /// </summary>
        public enum AncientEnum
        {
            AncientNeutral = 0,			                                        //中立
            AncientChina,			                                            //秦国
            AncientRome,			                                            //罗马
            AncientEgypt,			                                            //埃及
            AncientPersia,			                                            //波斯
        };

        /// <summary>
        /// WorldType is compared against these values as plain numbers. Values below NewWorld1
        /// count as old worlds, and IsNewWorld2 and IsNewWorld3 are range checks, so a higher world
        /// type also passes every lower check.
        /// </summary>
        public enum WorldTypeDefine
        {
            OldWorld1 = 0,      //纯粹就是为了四联赛而新增的世界 2019-10-17
            OldWorld2 = 1,      //老区2（老区2和老区1有细微区别, 该区有国家名称翻译) 2019-10-17
            /// <summary>
            /// The split point: a WorldType of 2 or above makes IsNewWorld true and IsOldWorld
            /// false.
            /// </summary>
            NewWorld1 = 2,
            NewWorld2 = 3,
            NewWorld3 = 4,      //第三个新区(2021年3月29日新增此世界) 
        }

        /// <summary>
        /// The constants below are property names as the server sends them. They are the keys
        /// passed to the QueryProp calls and the names that on_object_property_change matches
        /// against bound actions and cached wrappers. They are public so that callers can pass them
        /// to BindProp.
        /// </summary>
        public const string PBFLAG = "pbFlag";
        public const string CIVILIZATIONSTATUS = "CivilizationStatus";    //客户端新世界状态
        public const string CLIENTTYPE = "ClientType";   //客户端类型
        public const string WORLDTYPE = "WorldType";     //世界类型
        public const string FACEBOOKREWARDSTATE = "FacebookShare";    //是否已经获取了奖励
        public const string TRANSLATIONCOUNT = "TranslationCount";  //可使用翻译笔次数
        public const string SINGULARITY_COUNT = "SingularityCount";  //我的兑换次数
        public const string FOUNTAIN_COUNT = "FountainCount";    //我的刷新次数
        public const string NAME = "Name";
        public const string UID = "Uid";
        public const string ACCOUNTID = "AccountID";
        public const string ACCOUNTUID = "AccountUID";
        public const string ISSUERID = "IssuerID";
        public const string ACCOUNT = "Account";
        /// <summary>
        /// Holds the same string as INVESTCARDSTATE, so binding either constant subscribes to the
        /// same change notifications. InvestCardState returns the raw int, and IsInvestCardState
        /// tests whether it is above zero.
        /// </summary>
        public const string INVEST_CARD_STATE = "InvestCardState";
        public const string NEXTTAXATIONTIME = "NextTaxationTime";
        public const string LANGUAGE_TYPE = "language_type";
        public const string SERVERID = "ServerID";
        public const string LEVEL = "Level";
        public const string PLAYEREXP = "PlayerExp";
        public const string PLAYERUPGRADEEXP = "PlayerUpgradeExp";
        public const string TWW_COUNT = "TWW_Count";
        public const string TTP_COUNT = "TTP_Count";
        /// <summary>
        /// Holds the same key as ANCIENTID, so both constants name one server property and one bind
        /// group.
        /// </summary>
        public const string OLDNATION = "AncientID";
        public const string MAINCITYPOS = "MainCityPos";
        public const string QUIT_GUILD_DATE = "QuitGuildDate";
        public const string JOIN_GUILD_DATE = "JoinGuildDate";
        public const string GUILDNAME = "GuildName";
        public const string GUILDSHORT = "GuildShort";
        public const string GUILDPOSTITON = "GuildPosition";
        public const string GUILDPOSTITONSTR = "GuildPositionStr";
        public const string SKILL = "Skill";
        public const string MAINCITYLEVEL = "MainCityLevel";
        public const string MAINCITYANCIENT = "MainCityAncient";
        public const string ANCIENTID = "AncientID";
        public const string NOMADICFLAG = "NomadicFlag";
        public const string PRESTIGE = "Prestige";
        public const string UNREAD_REPORT_NUM = "BattleReportUnreadNums";
        public const string FORMATION_HERONUM = "FormationHeroNum";
        public const string WANDER_CD = "WanderCD";
        public const string ISMAINCITYEXIST = "IsMainCityExist";
        public const string FIREALLARMYTIME = "FireAllArmyTime";
        public const string HEADIMAGE = "HeadFrameID";
        public const string MAINCITYUID = "MainCityUID";
        public const string WORLDCHATCOUNT = "WorldChatCount";
        public const string AREACHATCOUNT = "ContinetChatCount";
        public const string GROUPNAME = "GroupName";
        public const string GUILDRIGHT = "GuildRight";
        public const string MEMBERIDENTITY = "MemberIdentity";
        public const string FIRSTLOGINFLAG = "FirstLoginFlag";
        public const string ANCIENTFLAGNEW = "AncientFlagNew";
        public const string ANCIENTOPEN = "CreateRoleCountry";
        public const string CREATEROLECOUNTRYNEW = "CreateRoleCountryNew";
        public const string OPENNEWCHALLENGE = "OpenNewChallenge";
        public const string PHOTOID = "PhotoID";
        public const string DOUBLESILVERLEFTCOUNT = "DoubleSilverCount";
        public const string DOUBLEEXPLEFTCOUNT = "DoubleExpCount";
        public const string ISLAND_SURVIVE_STATE = "IslandSurviveState";
        public const string ISLAND_SUR_GIVEUP_TIME = "IslandSurviveGiveUpTime";
        public const string RANKCHALLENGEVECNUM = "RankChallengeVecNum";
        public const string SUBCITYCOUNT = "SubCityCount";
        public const string PARTCITYMAXCOUNTS = "PartCityMaxCounts";
        public const string EXTRACITYCOUNT = "ExtraCityCount";
        public const string EXTRACITYMAXCOUNTS = "ExtraCityMaxCounts";
        public const string GRIDAMOUNT = "GridAmount";
        public const string GRIDMAXAMOUNT = "GridMaxAmount";
        public const string CONTRIBUTIONTOTAL = "ContributionTotal";
        public const string CONTRIBUTION = "Contribution";
        public const string EXPLOITTOTAL = "ExploitTotal";
        public const string EXPLOITCUR = "ExploitCur";
        public const string CurAtkCityValue = "CurAtkCityValue";
        public const string TOTALATKCITYVALUE = "TotalAtkCityValue";
        public const string HISTORYATKCITYVALUE = "HistoryAtkCityValue";
        public const string PLAYER_NOBILITY = "PlayerNobility";
        public const string HONOUR_NOBILITY = "HonourNobility";
        public const string PLYAYERNOTICE = "PlayerNotice";
        public const string CREATEARMYMAXCOUNTS = "CreateArmyMaxCounts";
        /// <summary>
        /// The key keeps its trailing spaces. RegionUID and any BindProp call use the string
        /// exactly as written, spaces included.
        /// </summary>
        public const string REGIONUID = "SuperRegionUID  ";
        public const string OCCUPYPROTECTTIME = "OccupyProtectTime";
        public const string PLAYERCITYCOUNTS = "PlayerCityCounts";
        public const string OLDNAME = "OldName";
        public const string TRE_UNITESCORE = "Tre_UnitScore";
        public const string TREASUREREWARDCOUNT = "TreasureRewardCount";
        public const string GTREWARDCOUNT = "GTRewardCount";
        public const string GTFREWARDCOUNT = "GTFRewardCount";
        public const string PTREWARDCOUNT = "PTRewardCount";
        public const string TRIBEREWARDCOUNT = "TribeRewardCount";
        public const string FLTPOSX = "fltPosX";
        public const string FLTPOSZ = "fltPosZ";
        public const string MAINCASTLELEVELLIMIT = "MainCastleLevelLimit";
        public const string BORNREGION = "BornRegion";
        public const string BORNSUPERREGION = "BornSuperRegion";
        public const string GUIDEID = "GuideID";
        public const string GUIDESTEP = "GuideStep";
        public const string NOBILITY_RANK = "RankNobility";
        public const string GUILDSTATE = "GuildState";
        public const string MarketExchange = "MarketExchange";
        public const string ForceCollectCount = "ForceCollectCount";
        public const string NextForceCollectTime = "NextForceCollectTime";
        public const string SCIETECHID = "ScieTechID";
        public const string STFINISHTIME = "STFinishTime";
        public const string STMILITARYSPEEDADD = "STMilitarySpeedAdd";
        public const string STPRODUCESPEEDADD = "STProduceSpeedAdd";
        public const string STINTERIORSPEEDADD = "STInteriorSpeedAdd";
        public const string STALLSPEEDADD = "STAllSpeedAdd";
        public const string STEXTANDRANDCOUNT = "STExtandRandCount";
        public const string STREFRESHCOUNT = "STRefreshCount";
        public const string LASTSPECIALRECRUITTIME = "LastSpecialRecruitTime";
        public const string PUBREFRESHCNT = "PubRefreshCnt";
        public const string ALERTFLAG = "AlertFlag";
        public const string CHALLENGEFLAG = "ChallengeFlag";
        public const string GENERALFINALROUND = "GeneralFinalRound";
        public const string MIGRATECOUNT = "MigrateCount";
        public const string DISABLEAutoDefend = "DisableAutoDefend";
        public const string NEXTMIGRATETIME = "NextMigrateTime";
        public const string OCCUPYMAINCITY = "OccupyMainCity";
        public const string ROLE_CREATE_TIME = "RoleCreateTime";
        public const string BOAT_STYLE = "BoatStyle";
        public const string MARCH_STYLE = "MarchStyle";
        public const string MARCH_LEVEL = "MarchLevel";
        public const string STYLE_RESET_CD_TIME = "StyleResetCDTime";
        public const string GERNALCHALLENGLEVEL = "GernalChallengLevel";
        public const string ArenaRegion = "ArenaRegion";
        public const string ArenaTodayStatus = "ArenaTodayStatus";
        public const string ArenaTomorrowStatus = "ArenaTomorrowStatus";
        public const string ARENATODAYVICTORY = "ArenaTodayVictory";
        public const string ARENATODAYCHALLENGECOUNT = "ArenaTodayChallengeCount";
        public const string ARENATODAYDRAW = "ArenaTodayDraw";
        public const string MOVECOOLTIME = "MoveCoolTime";
        public const string GENERALREWARDSTATUS = "GeneralRewardStatus";
        public const string EXPLOITREFCOUNT = "ExploitRefCount";
        public const string ARENAREFCOUNT = "ArenaRefCount";
        public const string ARENASCOREPOINT = "ArenaScorePoint";
        public const string MONTHLYLOGINCOUNT = "MonthlyLoginCount";
        public const string PHONEBIND_STATE = "PhoneBindState";
        public const string RoleLoginTime = "RoleLoginTime";
        public const string AllKindPay = "AllKindPay";
        public const string ALLGROUTHPAY = "AllGrouthPay";
        public const string FIRSTPAYGIFT = "FirstPayGift";
        public const string GROWINGCARDSTATE = "GrowingCardState";
        public const string INVESTCARDSTATE = "InvestCardState";
        public const string GUILD_ATTACTED = "GuildAttacted";
        public const string AUTO_ASSIST_END_DATE = "AutoDefendEndDate";
        public const string MONTHCARDENDDATE = "MonthCardEndDate";
        public const string QUARTERCARDENDDATE = "QuarterCardEndDate";
        public const string RANK_ID = "RankID";
        public const string LOSTRESINFO = "LostResInfo";
        public const string LOSTCITYREASON = "LostCityReason";
        public const string PLAYERRESCOUNT = "PlayerResCount";
        public const string ACTIVITYVAULE = "VitalityValue";
        public const string ACTIVITYAWARD = "VitalityRecv";
        public const string OUTERCITYSTYLE = "OuterCityStyle";
        public const string WARSTYLE = "WarStyle";
        public const string INNERCITYSTYLE = "InnerCityStyle";
        public const string IsInRuins = "IsInRuins";
        public const string ENTERRUINSTIME = "EnterRuinsTime";
        public const string RechargeFlag = "RechargeFlag";
        public const string NEWWORLDCHAT = "HegemonyFlag";
        public const string CS_CURBUYCOUNT = "CS_CurBuyCount";
        public const string CITYSTABLE = "CityStable";
        public const string CITYBOOM = "CityBoom";
        public const string SEASPEEDADD = "SeaSpeedAdd";
        /// <summary>
        /// The key begins with a space, and the getter that reads it passes the key unchanged.
        /// </summary>
        public const string BJ_IsQQUser = " BJ_IsQQUser";
        public const string BJ_IsDrawNewGift = "BJ_IsDrawNewGift";
        public const string BJ_IsDrawNewGiftForQQ = "BJ_IsDrawNewGiftForQQ";
        public const string BJ_Type = "BJ_Type";
        public const string BJ_Level = "BJ_Level";
        public const string BJ_IsYear = "BJ_IsYear";
        public const string BJ_CurDrawTime = "BJ_CurDrawTime";
        public const string BJ_CurDrawTime1 = "BJ_CurDrawTime1";
        public const string BJ_CurDrawTime2 = "BJ_CurDrawTime2";
        public const string BJ_CurDrawTimeForQQ = "BJ_CurDrawTimeForQQ";
        public const string HERO_TRAIN_COUNT = "HeroTrainCount";
        public const string TRADEHOUSEEXCHANGECOUNT = "TradeHouseExchangeCount";
        public const string TRADESHIPYARDLEVELUPCAP = "TradeShipyardLevelUpCap";
        public const string TRADEBOATCAP = "TradeBoatCap";
        public const string TRADEHOUSETASKCOMPLETECOUNT = "TradeHouseTaskCompleteCount";
        public const string TRADEHOUSETASKMAXDISPATCHCOUNT = "TradeHouseTaskMaxDispatchCount";
        public const string TRADEHOUSETASKMAXCOMPLETECOUNT = "TradeHouseTaskMaxCompleteCount";
        public const string DAILYAREACOUNT = "DailyAreaCount";
        public const string DAILYWORLDCOUNT = "DailyWorldCount";
        public const string MEDALMAX = "MedalMax";
        public const string MEDALCUR = "MedalCur";
        public const string MEDALGIFTCOUNT = "MedalGiftCount";
        /**********************【玩家数据】*********************/
        public const string BATTLEFIELD_LASTBALANCETIME = "BattleField_LastBalanceTime"; //【战场数据】last balance time
        public const string BATTLEFIELD_TOTALHEROEXP = "BattleField_TotalHeroExp";		//【战场数据】总的英雄经验
        public const string BATTLEFIELD_TOTALONLINETIME = "BattleField_TotalOnlineTime";//【战场数据】总的在线时长
        public const string BATTLEFIELD_GEAR = "BattleField_Gear";					    //【战场数据】挡位(0:默认 1:低 2:中 3:高)
        /**********************【黑幕数据】*********************/
        public const string BLACKCURTAIN = "BlackCurTain";  //黑幕功能小手表
        public const string BLACKTYPE = "BlackType";   //黑幕大厅回调函数类型


        /// <summary>
        /// The current player object from Helper.Net.GetCurrentPlayer. It is null before Init and
        /// after Destroy, and Inited reports exactly this. Most getters return a fixed default
        /// while it is null.
        /// </summary>
        private IGameSceneObj mRoleObj;

        /// <summary>
        /// Maps a property name to the actions bound with BindProp. It is created on the first bind
        /// or in Init, kept through ResetHandler and Reset, and cleared and set to null only by
        /// Destroy.
        /// </summary>
        private Dictionary<string, List<System.Action>> callGroup;
        /// <summary>
        /// Maps a property name to a cached wrapper. It is handed to the PropertyString and
        /// PropertyStringW constructors and searched by on_object_property_change, so a wrapper can
        /// be refreshed before the bound actions run.
        /// </summary>
        private Dictionary<string, Property> handlers;
        /// <summary>
        /// Built lazily by UniqueId, as guildName is by GuildName. ResetHandler sets both to null,
        /// so the next read builds a new wrapper over the current role object.
        /// </summary>
        private PropertyString uniqueId;
        private PropertyStringW guildName;

        /// <summary>
        /// Set only through SetMainCityPos, never from a server property here. It starts as
        /// IntVector2.NONE, and NomadicFlag uses that value until a position is set.
        /// </summary>
        private IntVector2 mMainCityPos = IntVector2.NONE;
        /// <summary>
        /// Holds the position that was current before the most recent change made by
        /// SetMainCityPos.
        /// </summary>
        private IntVector2 mOldMainCityPos = IntVector2.NONE;

        /// <summary>
        /// Sets nothing up; Init must run before the getters return real values.
        /// </summary>
        public RolePropertyManager()
        {

        }

        /// <summary>
        /// True from Init or Reset until Destroy, as long as Helper.Net returned a player object.
        /// </summary>
        public bool Inited { get { return mRoleObj != null; } }

        /// <summary>
        /// Call once the player object exists. The steps are ordered so that the network handler
        /// and the property getters see the new role object.
        /// </summary>
        public void Init()
        {
            // Set first, because SetCreateRoleScene below reads FirstLoginFlag through it. With a
            // null object that flag reads 1, and a scene switch is sent.
            this.mRoleObj = Helper.Net.GetCurrentPlayer();
            // Services opened before the role came (on leaving the login scene) keep their binds.
            if (callGroup == null)
                callGroup = new Dictionary<string, List<System.Action>>();
            // Drops cached wrappers left from an earlier role while keeping callGroup.
            ResetHandler();
            // From here on, each OBJECTPROPERTYCHANGE message reaches on_object_property_change.
            Helper.Net.RegistRecvCallBack((int)(ServerMsgID.OBJECTPROPERTYCHANGE), on_object_property_change);
            SetCreateRoleScene();
            // Sent last, so listeners of On_ROLE_INIT find the role object set and the message
            // handler registered.
            API.Event.Send(EventDefine.On_ROLE_INIT, null);
        }

        /// <summary>
        /// Empties handlers in place when it exists, so the dictionary that was already given to
        /// wrapper constructors is the one that gets cleared.
        /// </summary>
        public void ResetHandler()
        {
            if (handlers != null)
            {
                handlers.Clear();
            }
            else
            {
                // Created on the first call; after that, the same instance is reused.
                handlers = new Dictionary<string, Property>();
            }
            // With the wrappers dropped, UniqueId and GuildName build fresh ones with the now
            // empty handlers on their next read.
            uniqueId = null;
            guildName = null;
        }

        /// <summary>
        /// Rebinds to the current player without touching callGroup, so actions bound before the
        /// reset keep firing on later changes. Unlike Init, it does not check the province choice.
        /// </summary>
        public void Reset()
        {
            ResetHandler();
            // Unregistering first means Reset can follow Init or another Reset without this
            // manager adding the handler on top of its earlier registration.
            Helper.Net.UnRegistRecvCallBack((int)(ServerMsgID.OBJECTPROPERTYCHANGE));
            Helper.Net.RegistRecvCallBack((int)(ServerMsgID.OBJECTPROPERTYCHANGE), on_object_property_change);
            // Fetched after the handler is back in place. Until this line runs, getters still read
            // the previous object.
            this.mRoleObj = Helper.Net.GetCurrentPlayer();
            // Listeners of On_ROLE_REST run with the new role object already set.
            API.Event.Send(EventDefine.On_ROLE_REST, null);
        }

        /// <summary>
        /// Tears down the role. Afterwards the getters return their defaults, and BindProp starts a
        /// new callGroup if it is called again.
        /// </summary>
        public void Destroy()
        {
            // Sent before anything is cleared, so listeners can still read role properties and
            // unbind their actions.
            API.Event.Send(EventDefine.On_ROLE_REMOVE, null);
            if (callGroup != null)
            {
                callGroup.Clear();
                callGroup = null;
            }
            // After this, property change messages no longer reach on_object_property_change.
            Helper.Net.UnRegistRecvCallBack((int)(ServerMsgID.OBJECTPROPERTYCHANGE));
            // Setting the object to null makes Inited false.
            this.mRoleObj = null;
        }

        /// <summary>
        /// A bind made before Init (services open on leaving the login scene) holds from then on.
        /// Duplicate actions are kept. With isFirstCall set, the action runs once immediately so the caller sees the
        /// current value.
        /// </summary>
        public void BindProp(string propertyName, System.Action callAction, bool isFirstCall = false)
        {
            // Creates the map if Init has not run yet or Destroy has cleared it.
            if (callGroup == null)
                callGroup = new Dictionary<string, List<System.Action>>();
            {
                List<System.Action> actionList;
                if (callGroup.TryGetValue(propertyName, out actionList))
                {
                    // A second bind of the same action adds another entry, so the action runs
                    // twice per change and needs two UnBindProp calls to be removed.
                    actionList.Add(callAction);
                }
                else
                {
                    actionList = new List<System.Action>();
                    actionList.Add(callAction);
                    callGroup.Add(propertyName, actionList);
                }
                //第一调用数据绑定方法
                if (isFirstCall && callAction != null)
                {
                    // A null action is stored without error but is never called, either here or in
                    // CallBundProp.
                    callAction();
                }
            }
        }

        /// <summary>
        /// Removes one matching entry per call. Unbinding after Destroy, or for a name that was
        /// never bound, does nothing.
        /// </summary>
        public void UnBindProp(string propertyName, System.Action callAction)
        {
            if (callGroup != null)
            {
                List<System.Action> actionList;
                if (callGroup.TryGetValue(propertyName, out actionList))
                {
                    if (actionList.Contains(callAction))
                    {
                        // List.Remove takes out only the first equal delegate, so duplicates from
                        // repeated BindProp calls stay until each one is unbound.
                        actionList.Remove(callAction);
                        if (actionList.Count == 0)
                        {
                            // The name is dropped once its list is empty, so CallBundProp finds no
                            // entry for it.
                            callGroup.Remove(propertyName);
                        }
                    }
                    else
                    {
                        // An action that is not in the list only logs a warning; the list is left
                        // unchanged.
                        LogHelper.LogWarning("RolePropertyManager::UnBindProp not found callAction in action list !");
                    }
                }
            }
        }

        //通过调用绑定方法来通知绑定的任务
        private void CallBundProp(string propertyName)
        {
            // Runs every action bound to the name, in bind order. It is called for server changes
            // and for local changes through SetMainCityPos, and it does nothing after Destroy or
            // when nothing is bound.
            if (callGroup != null)
            {
                List<System.Action> actionList;
                if (callGroup.TryGetValue(propertyName, out actionList))
                {
                    // The list is copied first, so actions added during this pass do not run until
                    // the next change, and unbinding during this pass does not shift the indices.
                    actionList = new List<System.Action>(actionList);
                    for (int i = 0, n = actionList.Count; i < n; i++)
                    {
                        // Null entries are skipped.
                        if (actionList[i] != null)
                        {
                            // Each call is wrapped separately, so an exception from one action is
                            // logged and the remaining actions still run.
                            try
                            {
                                actionList[i]();
                            }
                            catch (Exception ex)
                            {
                                LogHelper.LogWarning("RolePropertyManager::UnBindProp ", ex.ToString());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Network handler for OBJECTPROPERTYCHANGE. The message holds the object's unique id
        /// followed by the property name, and only the name is used to route the change.
        /// </summary>
        private void on_object_property_change(VarStore varStore)
        {
            // Rewinds the store so that reading starts at the unique id, wherever the store's
            // position was left.
            varStore.Position = 0;
            // Read to move past the id, which comes before the name in the message.
            UniqueID uid = varStore.GetUniqueID();
            //关键属性名称
            string re_propertyName = varStore.GetString();

            Property property;
            // A cached wrapper is present only if UniqueId or GuildName has been read since the
            // last ResetHandler.
            if (handlers != null && handlers.TryGetValue(re_propertyName, out property) && property != null)
            {
                // Runs before the bound actions, so an action that reads UniqueId or GuildName
                // gets whatever Update has set.
                property.Update();
            }
            // Bound actions run whether or not a cached wrapper exists for this name.
            CallBundProp(re_propertyName);
        }

        /// <summary>
        /// 主城阵型位置
        /// </summary>
        public IntVector2 MainCityPos { get { return mMainCityPos; } }
        /// <summary>
        /// 主城阵型位置
        /// </summary>
        public IntVector2 OldMainCityPos { get { return mOldMainCityPos; } }

        /// <summary>
        /// 主城 unique id
        /// </summary>
        public string MainCityUID
        {
            // Prefers the city service's main city id. It falls back to the MAINCITYUID property
            // only while the service runs but has no main city, and returns an empty string when
            // the service is not running or cannot be obtained.
            get
            {
                if (API.DataService.StateRunning<CityInfoService>())
                {
                    var cityInfo = API.DataService.Get<CityInfoService>();
                    if (cityInfo != null)
                    {
                        if (cityInfo.MainCity != null)
                        {
                            return cityInfo.MainCity.strUID;
                        }
                        else
                        {
                            string uid = string.Empty;
                            // This branch calls mRoleObj without a null check, so it relies on
                            // Init having set it.
                            mRoleObj.QueryPropString(MAINCITYUID, ref uid);
                            return uid;
                        }
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Stores a main city position set by client code, and notifies MAINCITYPOS binds only when
        /// the position differs. For example, starting from (10,20), a call with (10,21) moves
        /// (10,20) into OldMainCityPos and runs the binds; repeating (10,21) then does nothing.
        /// </summary>
        public void SetMainCityPos(int x, int y)
        {
            if (mMainCityPos.x != x || mMainCityPos.y != y)
            {
                // Copied before the fields change, so OldMainCityPos holds the whole previous
                // position.
                mOldMainCityPos = mMainCityPos;
                mMainCityPos.x = x;
                mMainCityPos.y = y;
                // Uses the same notification path as server changes, so MAINCITYPOS binds fire for
                // local position updates too.
                CallBundProp(MAINCITYPOS);
            }
        }

        /// <summary>
        /// Read as a 64-bit value; 0 when there is no role object.
        /// </summary>
        public long NextTaxationTime
        {
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(NEXTTAXATIONTIME, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Read through a cached PropertyString rather than a direct query. With no role object, it
        /// logs an error with the current stack trace and returns an empty string.
        /// </summary>
        public string UniqueId
        {
            get
            {
                if (mRoleObj != null)
                {
                    if (uniqueId == null)
                    {
                        // Built with handlers, the map that on_object_property_change searches by
                        // property name.
                        uniqueId = new PropertyString(mRoleObj, UID, handlers);
                    }
                    return uniqueId.value;
                }
                LogHelper.LogError("RolePropertyManager::UniqueId is null.. mRoleObj is null..", UnityEngine.StackTraceUtility.ExtractStackTrace());
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the raw int of GUILDSTATE, or 0 without a role object.
        /// </summary>
        public int GuildState
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(GUILDSTATE, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Reads the HEADIMAGE key, whose string is HeadFrameID.
        /// </summary>
        public int HeadFrame
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(HEADIMAGE, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns the raw int of GUILD_ATTACTED, or 0 without a role object.
        /// </summary>
        public int GuildAttacted
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(GUILD_ATTACTED, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns the MarketExchange property under a different name, or 0 without a role object.
        /// </summary>
        public int MarketRatio
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(MarketExchange, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Reads ForceCollectCount. It is paired with GetNextForceCollectTime, which reads a 64-bit
        /// time.
        /// </summary>
        public int ForceCollectSum
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(ForceCollectCount, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// A property despite the Get prefix; it returns the 64-bit NextForceCollectTime value, or
        /// 0.
        /// </summary>
        public long GetNextForceCollectTime
        {
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(NextForceCollectTime, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns the raw int of SINGULARITY_COUNT, or 0 without a role object.
        /// </summary>
        public int SingularityCount
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(SINGULARITY_COUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns the raw int of FOUNTAIN_COUNT, or 0 without a role object.
        /// </summary>
        public int FountainCount
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(FOUNTAIN_COUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns the raw int of TRANSLATIONCOUNT, or 0 without a role object.
        /// </summary>
        public int TranslationCount
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(TRANSLATIONCOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        public int FaceBookState
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(FACEBOOKREWARDSTATE, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Read with QueryPropStringW, as are Notice, GroupName, GuildPositionStr, OldName,
        /// GuildShort and OccupyMainCity. Id-like strings such as AccountUID, RegionUID and RankID
        /// use QueryPropString instead.
        /// </summary>
        public string Name
        {
            get
            {
                if (mRoleObj != null)
                {
                    string val = string.Empty;
                    mRoleObj.QueryPropStringW(NAME, ref val);
                    return val;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the PLYAYERNOTICE key, whose string is PlayerNotice.
        /// </summary>
        public string Notice
        {
            get
            {
                if (mRoleObj != null)
                {
                    string val = string.Empty;
                    mRoleObj.QueryPropStringW(PLYAYERNOTICE, ref val);
                    return val;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Wide string read; empty without a role object.
        /// </summary>
        public string GroupName
        {
            get
            {
                if (mRoleObj != null)
                {
                    string val = string.Empty;
                    mRoleObj.QueryPropStringW(GROUPNAME, ref val);
                    return val;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Plain QueryPropString read; empty string without a role object.
        /// </summary>
        public string AccountUID
        {
            get
            {
                if (mRoleObj != null)
                {
                    string val = string.Empty;
                    mRoleObj.QueryPropString(ACCOUNTUID, ref val);
                    return val;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// A numeric account id, read separately from the AccountUID string.
        /// </summary>
        public int AccountID
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(ACCOUNTID, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns the raw int of ISSUERID, or 0 without a role object.
        /// </summary>
        public int IssuerID
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(ISSUERID, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns the raw int of LEVEL, or 0 without a role object.
        /// </summary>
        public int Level
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(LEVEL, ref val);
                    return val;
                }
                return 0;
            }
        }
        /// <summary>
        /// 主城是否存在，主城被占领、不存在，返回false
        /// </summary>
        public bool IsMainCityExist
        {
            // Only a stored value of exactly 1 counts as existing; 0, 2 or a missing role object
            // all give false.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(ISMAINCITYEXIST, ref val);
                    return val == 1;
                }
                return false;
            }
        }

        /// <summary>
        /// Read separately from PlayerExp; nothing here relates the two values.
        /// </summary>
        public int PlayerUpgradeExp
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(PLAYERUPGRADEEXP, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns the raw int of PLAYEREXP, or 0 without a role object.
        /// </summary>
        public int PlayerExp
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(PLAYEREXP, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns the raw int of CLIENTTYPE, or 0 without a role object.
        /// </summary>
        public int ClientType
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(CLIENTTYPE, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Every world check, WorldIndex and WorldTaskIndex derive from this value. With no role
        /// object it is 0, which counts as an old world.
        /// </summary>
        public int WorldType
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(WORLDTYPE, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns the raw int of CIVILIZATIONSTATUS, or 0 without a role object.
        /// </summary>
        public int CivilizationStatus
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(CIVILIZATIONSTATUS, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Reads the PBFLAG key, whose string is pbFlag, in lower camel case.
        /// </summary>
        public int PbGMFlag
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(PBFLAG, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 是否是老区
        /// </summary>
        public bool IsOldWorld { get { return WorldType < (int)WorldTypeDefine.NewWorld1; } }
        /// <summary>
        /// 是否是新区
        /// </summary>
        public bool IsNewWorld { get { return WorldType >= (int)WorldTypeDefine.NewWorld1; } }
        /// <summary>
        /// 是否是新区
        /// </summary>
        public bool IsNewWorld2 { get { return WorldType >= (int)WorldTypeDefine.NewWorld2; } }
        /// <summary>
        /// 是否是新区第三个
        /// </summary>
        public bool IsNewWorld3 { get { return WorldType >= (int)WorldTypeDefine.NewWorld3; } }

        /// <summary>
        /// 世界索引
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string WorldIndex(string name)
        {
            // Both old world types keep the name unchanged. Every other value, including ones
            // above NewWorld3, gets the world suffix.
            switch (WorldType)
            {
                case (int)WorldTypeDefine.OldWorld1:
                case (int)WorldTypeDefine.OldWorld2:
                    return name;
                default:
                    // Built from the name, the fixed text _NewWorld and the numeric world type.
                    // For WorldType 3 and the name Task, the parts are Task, _NewWorld and 3.
                    return API.StringHelper.StringBuilder(name, "_NewWorld", WorldType);

            }
        }

        /// <summary>
        /// Maps OldWorld1 (0) to 1 and passes every other value through, so both old worlds give 1:
        /// 0 gives 1, 1 gives 1, and 4 gives 4.
        /// </summary>
        public int WorldTaskIndex
        {
            get
            {
                int type = WorldType;

                switch (type)
                {
                    case (int)WorldTypeDefine.OldWorld1:
                        return 1;

                    default:
                        // Reads WorldType a second time instead of using type; both reads query
                        // the same property.
                        return WorldType;
                }
            }
        }

        /// <summary>
        /// GuildOperator treats any value above 0 here as enough on its own.
        /// </summary>
        public int GuildPosition
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(GUILDPOSTITON, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// A display string, read separately from the numeric GuildPosition.
        /// </summary>
        public string GuildPositionStr
        {
            get
            {
                if (mRoleObj != null)
                {
                    string val = string.Empty;
                    mRoleObj.QueryPropStringW(GUILDPOSTITONSTR, ref val);
                    return val;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Queries with the REGIONUID key, trailing spaces included.
        /// </summary>
        public string RegionUID
        {
            get
            {
                if (mRoleObj != null)
                {
                    string val = string.Empty;
                    mRoleObj.QueryPropString(REGIONUID, ref val);
                    return val;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Returned as the raw string; no parsing is done here.
        /// </summary>
        public string Skill
        {
            get
            {
                if (mRoleObj != null)
                {
                    string val = string.Empty;
                    mRoleObj.QueryPropString(SKILL, ref val);
                    return val;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// A bit set indexed by EAllianceRight values. HasGuildRight tests it, and also requires a
        /// guild name.
        /// </summary>
        public int GuildRight
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(GUILDRIGHT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// The key is language_type in lower case, unlike most keys here.
        /// </summary>
        public int LanguageType
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(LANGUAGE_TYPE, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns the raw int of SERVERID, or 0 without a role object.
        /// </summary>
        public int ServerID
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(SERVERID, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Plain QueryPropString read; empty string without a role object.
        /// </summary>
        public string Account
        {
            get
            {
                if (mRoleObj != null)
                {
                    string val = string.Empty;
                    mRoleObj.QueryPropString(ACCOUNT, ref val);
                    return val;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The raw int of the same property that IsInvestCardState tests for being above zero.
        /// </summary>
        public int InvestCardState
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(INVEST_CARD_STATE, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 加入公会时间，由于返回时间戳
        /// </summary>
        public long JoinGuildSecond
        {
            // A 64-bit value read from JOIN_GUILD_DATE; 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(JOIN_GUILD_DATE, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 逃跑CD，使用该值需要减去当前服务器时间
        /// </summary>
        public long FireAllArmyTime
        {
            // With no role object this is 0, so subtracting the current server time gives a
            // negative value.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(FIREALLARMYTIME, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 流浪CD，使用该值需要减去当前服务器时间
        /// </summary>
        public long VagrantTime
        {
            // Reads the WANDER_CD key, whose string is WanderCD, as a 64-bit value.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(WANDER_CD, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 主城当前等级
        /// </summary>
        public int MainCityLevel
        {
            // Starts at 1 and returns 1 without a role object, so the no-role path never yields 0.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 1;
                    mRoleObj.QueryPropInt(MAINCITYLEVEL, ref val);
                    return val;
                }
                return 1;
            }
        }

        /// <summary>
        /// Also defaults to 1, unlike AncientID, which defaults to 0.
        /// </summary>
        public int MainCityAncient
        {
            get
            {
                if (null != mRoleObj)
                {
                    int retVal = 1;
                    mRoleObj.QueryPropInt(RolePropertyManager.MAINCITYANCIENT, ref retVal);
                    return retVal;
                }
                return 1;
            }
        }

        /// <summary>
        /// 获取玩家种族
        /// </summary>
        public int AncientID
        {
            // Same key as AncientType, returned as a plain int.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(RolePropertyManager.ANCIENTID, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// Works from the client-held MainCityPos, not from a server property. The position gives
        /// an area id, the area gives a province id, and the province gives a list of land types
        /// from AncientCountrySerializer.
        /// </summary>
        public bool NomadicFlag
        {
            get
            {
                List<LandType> landList = null;
                // Fetched with an empty name argument. If it comes back null, landList stays null
                // and the result is false.
                AncientCountrySerializer tmpAncientCountrySerializer = API.Serial.GetXmlSerializer<AncientCountrySerializer>(string.Empty);
                int areaId = WorldMapManager.Instance.GetAreaId(MainCityPos.x, MainCityPos.y);
                int provinceId = WorldMapManager.Instance.GetRegionProvinceId(areaId);
                if (tmpAncientCountrySerializer != null)
                    tmpAncientCountrySerializer.GetLandType(provinceId, ref landList);

                // True only when the province's land types include NotOldNation_Wild.
                if (landList != null && landList.Contains(LandType.NotOldNation_Wild))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// 子城数量
        /// </summary>
        public int SubCityCount
        {
            // Defaults to 1, as do PartCityMaxCount, ExtraCityCount, ExtraCityMaxCount, GridAmount
            // and GridMaxAmount below.
            get
            {
                if (null != mRoleObj)
                {
                    int proVal = 1;
                    mRoleObj.QueryPropInt(SUBCITYCOUNT, ref proVal);
                    return proVal;
                }
                return 1;
            }
        }

        /// <summary>
        /// 军队数量
        /// </summary>
        public int RankChallengeVecNum
        {
            // Defaults to 0, unlike the city counts around it.
            get
            {
                if (null != mRoleObj)
                {
                    int proVal = 0;
                    mRoleObj.QueryPropInt(RANKCHALLENGEVECNUM, ref proVal);
                    return proVal;
                }
                return 0;
            }
        }

        /// <summary>
        /// 复城数量
        /// </summary>
        public int PartCityMaxCount
        {
            // Starts at 1 before the query and returns 1 without a role object.
            get
            {
                if (null != mRoleObj)
                {
                    int proVal = 1;
                    mRoleObj.QueryPropInt(PARTCITYMAXCOUNTS, ref proVal);
                    return proVal;
                }
                return 1;
            }
        }

        /// <summary>
        /// 当前赠送联盟的额外城市数量
        /// </summary>
        public int ExtraCityCount
        {
            // Starts at 1 before the query and returns 1 without a role object.
            get
            {
                if (null != mRoleObj)
                {
                    int proVal = 1;
                    mRoleObj.QueryPropInt(EXTRACITYCOUNT, ref proVal);
                    return proVal;
                }
                return 1;
            }
        }

        /// <summary>
        /// 赠送联盟的额外城市最大数量
        /// </summary>
        public int ExtraCityMaxCount
        {
            // Starts at 1 before the query and returns 1 without a role object.
            get
            {
                if (null != mRoleObj)
                {
                    int proVal = 1;
                    mRoleObj.QueryPropInt(EXTRACITYMAXCOUNTS, ref proVal);
                    return proVal;
                }
                return 1;
            }
        }



        /// <summary>
        /// 当前驻防数量
        /// </summary>
        public int GridAmount
        {
            // Starts at 1 before the query and returns 1 without a role object.
            get
            {
                if (null != mRoleObj)
                {
                    int proVal = 1;
                    mRoleObj.QueryPropInt(GRIDAMOUNT, ref proVal);
                    return proVal;
                }
                return 1;
            }
        }

        /// <summary>
        /// 最大驻防数量
        /// </summary>
        public int GridMaxAmount
        {
            // Starts at 1 before the query and returns 1 without a role object.
            get
            {
                if (null != mRoleObj)
                {
                    int proVal = 1;
                    mRoleObj.QueryPropInt(GRIDMAXAMOUNT, ref proVal);
                    return proVal;
                }
                return 1;
            }
        }

        /// <summary>
        /// 角色爵位
        /// </summary>
        public int Nobility
        {
            // Returns 1 when there is no role object, as HonourNobility and PlayerCityCounts do.
            get
            {
                if (null != mRoleObj)
                {
                    int retVal = 1;
                    mRoleObj.QueryPropInt(RolePropertyManager.PLAYER_NOBILITY, ref retVal);
                    return retVal;
                }
                return 1;
            }
        }
        /// <summary>
        /// 角色荣耀爵位
        /// </summary>
        public int HonourNobility
        {
            // Starts at 1 before the query and returns 1 without a role object.
            get
            {
                if (null != mRoleObj)
                {
                    int retVal = 1;
                    mRoleObj.QueryPropInt(RolePropertyManager.HONOUR_NOBILITY, ref retVal);
                    return retVal;
                }
                return 1;
            }
        }
        /// <summary>
        /// 角色控城数量
        /// </summary>
        public int PlayerCityCounts
        {
            // Starts at 1 before the query and returns 1 without a role object.
            get
            {
                if (null != mRoleObj)
                {
                    int retVal = 1;
                    mRoleObj.QueryPropInt(RolePropertyManager.PLAYERCITYCOUNTS, ref retVal);
                    return retVal;
                }
                return 1;
            }
        }
        /// <summary>
        /// 角色原始国名
        /// </summary>
        public string OldName
        {
            // Wide string read; empty without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    string val = string.Empty;
                    mRoleObj.QueryPropStringW(OLDNAME, ref val);
                    return val;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// 玩家合击积分
        /// </summary>
        public int TreUniteScore
        {
            // Returns the raw int of TRE_UNITESCORE, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(RolePropertyManager.TRE_UNITESCORE, ref val);
                    return val;
                }
                return 0;
            }
        }
        /// <summary>
        /// 玩家已领宝藏
        /// </summary>
        public int TreasureRewardCount
        {
            // Returns the raw int of TREASUREREWARDCOUNT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(RolePropertyManager.TREASUREREWARDCOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }
        /// <summary>
        /// 玩家已领国之宝藏
        /// </summary>
        public int GTRewardCount
        {
            // Returns the raw int of GTREWARDCOUNT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(RolePropertyManager.GTREWARDCOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        ///  fltPosX
        /// </summary>
        public int fltPosX
        {
            // Read as an int through QueryPropInt; 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(RolePropertyManager.FLTPOSX, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// fltPosZ
        /// </summary>
        public int fltPosZ
        {
            // Read as an int through QueryPropInt; 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(RolePropertyManager.FLTPOSZ, ref val);
                    return val;
                }
                return 0;
            }
        }
        /// <summary>
        /// 玩家已领国之宝付费
        /// </summary>
        public int GTFRewardCount
        {
            // Returns the raw int of GTFREWARDCOUNT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(RolePropertyManager.GTFREWARDCOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }
        /// <summary>
        /// 玩家已领巨商之宝
        /// </summary>
        public int PTRewardCount
        {
            // Returns the raw int of PTREWARDCOUNT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(RolePropertyManager.PTREWARDCOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }
        /// <summary>
        /// 玩家已领部落之宝
        /// </summary>
        public int TribeRewardCount
        {
            // Returns the raw int of TRIBEREWARDCOUNT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(RolePropertyManager.TRIBEREWARDCOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 最近完成的新手任务ID
        /// </summary>
        public int GuideID
        {
            // Returns the raw int of GUIDEID; GuideStep reads a separate key.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(GUIDEID, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 是否全部充值
        /// </summary>
        public bool AllPay
        {
            // True only for a stored 1; any other value gives false.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(AllKindPay, ref val);
                    return val == 1;
                }
                return false;
            }
        }

        /// <summary>
        /// 是否一次性充值
        /// </summary>
        public bool AllGrouthPay
        {
            // True only for a stored 1; any other value gives false.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(ALLGROUTHPAY, ref val);
                    return val == 1;
                }
                return false;
            }
        }

        /// <summary>
        /// 是否购买成长丹
        /// </summary>
        public bool IsFirstPayGift
        {
            // Any positive value counts, unlike AllPay, which needs exactly 1.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(FIRSTPAYGIFT, ref val);
                    return val > 0;

                }
                return false;
            }
        }

        /// <summary>
        /// 成长卡 是否已经购买
        /// </summary>
        public bool IsGrowingCardState
        {
            // Any positive value counts as bought.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(GROWINGCARDSTATE, ref val);
                    return val > 0;

                }
                return false;
            }
        }

        /// <summary>
        /// 投资卡 是否已经购买
        /// </summary>
        public bool IsInvestCardState
        {
            // Any positive value counts; this key is shared with InvestCardState.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(INVESTCARDSTATE, ref val);
                    return val > 0;

                }
                return false;
            }
        }

        /// <summary>
        /// 防守危机自动援助结束时间
        /// </summary>
        public long AutoAssistEndDate
        {
            // Reads the key AutoDefendEndDate as a 64-bit value.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(AUTO_ASSIST_END_DATE, ref val);
                    return val;
                }
                return 0;
            }

        }

        //月卡结束时间
        public double MonthCardEndDate
        {
            // Read as a double, the type compared against API.UITools.GetCurrentEncodeDate2 in
            // HasMonthCard and TradeHouseTaskMaxCount.
            get
            {
                if (mRoleObj != null)
                {
                    double val = 0;
                    mRoleObj.QueryPropDouble(MONTHCARDENDDATE, ref val);
                    return val;
                }
                return 0;
            }
        }

        //季卡结束时间
        public double QuarterCardEndDate
        {
            // Read as a double; HasQuarterCard and TradeHouseTaskMaxCount compare it with the
            // current encoded date.
            get
            {
                if (mRoleObj != null)
                {
                    double val = 0;
                    mRoleObj.QueryPropDouble(QUARTERCARDENDDATE, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 出生区域
        /// </summary>
        public int BornRegion
        {
            // Returns the raw int of BORNREGION, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(BORNREGION, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 出生超级区域
        /// </summary>
        public int BornSuperRegion
        {
            // Returns the raw int of BORNSUPERREGION, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(BORNSUPERREGION, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 新手引导步骤
        /// </summary>
        public int GuideStep
        {
            // Returns the raw int of GUIDESTEP, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(GUIDESTEP, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 爵位排名
        /// </summary>
        public int Nobility_Rank
        {
            // Reads the NOBILITY_RANK key, whose string is RankNobility.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(NOBILITY_RANK, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 贡献度总值
        /// </summary>
        public int ContributionTotal
        {
            // Defaults to 1 both before the query and without a role object, as Contribution,
            // ExploitCur, AtkCityValue and CreateArmyMaxCount do.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 1;
                    mRoleObj.QueryPropInt(CONTRIBUTIONTOTAL, ref val);
                    return val;
                }
                return 1;
            }
        }

        /// <summary>
        /// 贡献度当前值
        /// </summary>
        public int Contribution
        {
            // Starts at 1 before the query and returns 1 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 1;
                    mRoleObj.QueryPropInt(CONTRIBUTION, ref val);
                    return val;
                }
                return 1;
            }
        }

        /// <summary>
        /// 功勋总值
        /// </summary>
        public long ExploitTotal
        {
            // Accepts either a 64-bit or a 32-bit stored value under the same key.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(EXPLOITTOTAL, ref val);
                    // A non-zero 64-bit read wins, and zero falls through to the 32-bit read. A
                    // stored 64-bit value of exactly 0 therefore also triggers the second query,
                    // whose result is returned as is.
                    if (val != 0)
                        return val;
                    //兼容以前的
                    int intVal = 0;
                    mRoleObj.QueryPropInt(EXPLOITTOTAL, ref intVal);
                    return intVal;
                }
                return 0;
            }
        }

        /// <summary>
        /// 功勋当前值
        /// </summary>
        public int ExploitCur
        {
            // Starts at 1 before the query and returns 1 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 1;
                    mRoleObj.QueryPropInt(EXPLOITCUR, ref val);
                    return val;
                }
                return 1;
            }
        }

        /// <summary>
        /// 攻城值
        /// </summary>
        public int AtkCityValue
        {
            // Reads the CurAtkCityValue key through the constant of the same mixed-case name.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 1;
                    mRoleObj.QueryPropInt(CurAtkCityValue, ref val);
                    return val;
                }
                return 1;
            }
        }

        /// <summary>
        /// 攻城值当前总值
        /// </summary>
        public int TotalAtkCityValue
        {
            // Starts at 0 before the query but returns 1 when there is no role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(TOTALATKCITYVALUE, ref val);
                    return val;
                }
                return 1;
            }
        }

        /// <summary>
        /// 攻城值历史总值
        /// </summary>
        public int HistoryAtkCityValue
        {
            // Starts at 0 before the query but returns 1 when there is no role object, the same as
            // TotalAtkCityValue.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(HISTORYATKCITYVALUE, ref val);
                    return val;
                }
                return 1;
            }
        }

        /// <summary>
        /// 最大出征军队数量
        /// </summary>
        public int CreateArmyMaxCount
        {
            // Starts at 1 before the query and returns 1 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 1;
                    mRoleObj.QueryPropInt(CREATEARMYMAXCOUNTS, ref val);
                    return val;
                }
                return 1;
            }
        }

        /// <summary>
        /// 编队英雄数量
        /// </summary>
        public int FormationHeroNum
        {
            // Returns the raw int of FORMATION_HERONUM, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int retVal = 0;
                    mRoleObj.QueryPropInt(RolePropertyManager.FORMATION_HERONUM, ref retVal);
                    return retVal;
                }
                return 0;
            }
        }

        /// <summary>
        /// 声望
        /// </summary>
        public int RolePrestige
        {
            // Reads the PRESTIGE key; 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int retVal = 0;
                    mRoleObj.QueryPropInt(RolePropertyManager.PRESTIGE, ref retVal);
                    return retVal;
                }
                return 0;
            }
        }

        /// <summary>
        /// 联盟名
        /// </summary>
        public string GuildName
        {
            // Cached in a PropertyStringW like UniqueId, but returns an empty string without
            // logging when there is no role object.
            get
            {
                if (mRoleObj != null)
                {
                    if (guildName == null)
                    {
                        guildName = new PropertyStringW(mRoleObj, GUILDNAME, handlers);
                    }
                    return guildName.value;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Casts the raw int, so values above AncientPersia give unnamed enum values rather than an
        /// error.
        /// </summary>
        public AncientEnum AncientType
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(RolePropertyManager.ANCIENTID, ref val);
                    return (AncientEnum)val;
                }
                return AncientEnum.AncientNeutral;
            }
        }

        /// <summary>
        /// Wide string read; empty without a role object.
        /// </summary>
        public string GuildShort
        {
            get
            {
                if (mRoleObj != null)
                {
                    string val = string.Empty;
                    mRoleObj.QueryPropStringW(GUILDSHORT, ref val);
                    return val;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Starts at -1, so without a role object the result is -1 rather than 0.
        /// </summary>
        public int MemberIdentity
        {
            get
            {
                int val = -1;
                if (mRoleObj != null)
                {
                    mRoleObj.QueryPropInt(MEMBERIDENTITY, ref val);
                }
                return val;
            }
        }

        /// <summary>
        /// Returns the raw int of WORLDCHATCOUNT, or 0 without a role object.
        /// </summary>
        public int WorldChatCount
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(WORLDCHATCOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// The key string is ContinetChatCount.
        /// </summary>
        public int AreaChatCount
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(AREACHATCOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// GuildPosition counts even without a guild name, whereas each HasGuildRight check is
        /// false without one.
        /// </summary>
        public bool GuildOperator
        {
            get
            {
                //是否可以开除成员或者管理援助分组或者修改成员官阶
                return HasGuildRight((RolePropertyManager.EAllianceRight.GUILD_AUZ_EXPEL_MEMBER)) || HasGuildRight((RolePropertyManager.EAllianceRight.GUILD_AUZ_GROUP_MANAGER))
                    || HasGuildRight((RolePropertyManager.EAllianceRight.GUILD_AUZ_CHANGE_IDENTITY)) || GuildPosition > 0;
            }
        }

        /// <summary>
        /// Tests one right as a bit of GuildRight, and returns false when the player has no guild
        /// name.
        /// </summary>
        public bool HasGuildRight(RolePropertyManager.EAllianceRight eRight)
        {
            // Reads the name through API.Role rather than this instance's GuildName directly. An
            // empty name means no guild, so no right.
            if (string.IsNullOrEmpty(API.Role.GuildName))
            {
                return false;
            }

            // The shift binds tighter than &, so this is (1 << eRight) & GuildRight compared with
            // the bit itself. For GUILD_AUZ_GROUP_MANAGER, value 6, the bit is 64: a GuildRight of
            // 70 (64+4+2) passes, and 63 fails.
            return (1 << (int)eRight & GuildRight) == (1 << (int)eRight);
        }

        /// <summary>
        /// A generic int read by any key. It returns -1 when there is no role object; otherwise it
        /// returns whatever QueryPropInt leaves in val, which starts at -1.
        /// </summary>
        public int QueryPropInt(string strPropName)
        {
            int val = -1;
            if (mRoleObj != null) mRoleObj.QueryPropInt(strPropName, ref val);
            return val;

        }

        /// <summary>
        /// 未读战报数量
        /// </summary>
        public int UnreadReportAmount
        {
            // Reads UNREAD_REPORT_NUM, whose key is BattleReportUnreadNums.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(UNREAD_REPORT_NUM, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 纸鹤飞天次数
        /// </summary>
        public int TWW_Count
        {
            // Returns the raw int of TWW_COUNT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(TWW_COUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 木马传奇次数
        /// </summary>
        public int TTP_Count
        {
            // Returns the raw int of TTP_COUNT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(TTP_COUNT, ref val);
                    return val;
                }
                return 0;
            }
        }
        /// <summary>
        /// 冒泡商店 刷新次数，每日重置
        /// </summary>
        public int PubRefreshCnt
        {
            // Returns the raw int of PUBREFRESHCNT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(PUBREFRESHCNT, ref val);
                    return val;
                }
                return 0;
            }
        }
        /// <summary>
        /// 冒泡商店 特殊时段刷新CD的时间，重置时间变为特殊时段开始时间
        /// </summary>
        public long LastSpecialRecruitTime
        {
            // A 64-bit value; 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(LASTSPECIALRECRUITTIME, ref val);
                    return val;
                }
                return 0;
            }
        }
        /// <summary>
        /// 是否弹出警告
        /// </summary>
        public bool AlertFlag
        {
            // True only for a stored 1.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(ALERTFLAG, ref val);
                    return val == 1;
                }
                return false;
            }
        }

        /// <summary>
        ///首次登陆显示美酒
        /// </summary>
        public int ChallengeFlag
        {
            // Returned as the raw int, not reduced to a bool like AlertFlag.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(CHALLENGEFLAG, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 已闪烁的挑战关卡
        /// </summary>
        public int GernalChallengLevel
        {
            // Returns the raw int of GERNALCHALLENGLEVEL, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(GERNALCHALLENGLEVEL, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 当天领取功勋领奖
        /// </summary>
        public bool GeneralRewardStatus
        {
            // True only for a stored 1.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(GENERALREWARDSTATUS, ref val);
                    return val == 1;
                }
                return false;
            }
        }

        /// <summary>
        /// 功勋刷新次数
        /// </summary>
        public int ExploitRefCount
        {
            // Returns the raw int of EXPLOITREFCOUNT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(EXPLOITREFCOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 竞技场刷新次数
        /// </summary>
        public int ArenaRefCount
        {
            // Returns the raw int of ARENAREFCOUNT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(ARENAREFCOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }


        /// <summary>
        /// 竞技场积分
        /// </summary>
        public int ArenaScorePoint
        {
            // Returns the raw int of ARENASCOREPOINT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(ARENASCOREPOINT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 当月累计登录天数
        /// </summary>
        public int MonthlyLoginCount
        {
            // Returns the raw int of MONTHLYLOGINCOUNT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(MONTHLYLOGINCOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 绑定状态
        /// </summary>
        public bool BindPhoneStatus
        {
            // True only for a stored 1 under PhoneBindState.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(PHONEBIND_STATE, ref val);
                    return val == 1;
                }
                return false;
            }
        }

        /// <summary>
        /// 传送cd时间
        /// </summary>
        public long MoveCoolTime
        {
            // A 64-bit value; 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(MOVECOOLTIME, ref val);
                    return val;
                }
                return 0;
            }
        }

        //今日将领列表显示位置
        public int GeneralFinalRound
        {
            // Returns the raw int of GENERALFINALROUND, or 0 without a role object.
            get
            {
                if (null != mRoleObj)
                {
                    int retVal = 0;
                    mRoleObj.QueryPropInt(RolePropertyManager.GENERALFINALROUND, ref retVal);
                    return retVal;
                }
                return 0;
            }
        }

        //是否关闭城防自动驻防开关
        public int AutoDefend
        {
            // Returns the DisableAutoDefend value as stored, not inverted, despite the name
            // AutoDefend.
            get
            {
                if (null != mRoleObj)
                {
                    int retVal = 0;
                    mRoleObj.QueryPropInt(RolePropertyManager.DISABLEAutoDefend, ref retVal);
                    return retVal;
                }
                return 0;
            }
        }

        //迁城次数
        public int MigrateCount
        {
            // Returns the raw int of MIGRATECOUNT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(MIGRATECOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        //下次免费迁城时间
        public long NextMigrateTime
        {
            // A 64-bit value; 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(NEXTMIGRATETIME, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 占领该玩家主城的玩家
        /// </summary>
        public string OccupyMainCity
        {
            // Wide string read; empty without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    string val = string.Empty;
                    mRoleObj.QueryPropStringW(OCCUPYMAINCITY, ref val);
                    return val;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 角色创建时间
        /// </summary>
        public long RoleCreateTime
        {
            // A 64-bit value; 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(ROLE_CREATE_TIME, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 当前战船的样式
        /// </summary>
        public int BoatStyle
        {
            // The starting value is the local API.Setting.BoatType, set before the server query.
            // With no role object the result is 0, not that setting.
            get
            {
                if (mRoleObj != null)
                {
                    int val = API.Setting.BoatType;//当前战船的样式
                    mRoleObj.QueryPropInt(BOAT_STYLE, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 当前队形的样式
        /// </summary>
        public int MarchStyle
        {
            // Returns the raw int of MARCH_STYLE, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(MARCH_STYLE, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 当前的队形等级
        /// </summary>
        public int MarchLevel
        {
            // Returns the raw int of MARCH_LEVEL, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(MARCH_LEVEL, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 当前城市样式重置时间
        /// </summary>
        public long StyleResetCDTime
        {
            // A 64-bit value; 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(STYLE_RESET_CD_TIME, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 获取登录station
        /// </summary>
        public string RankID
        {
            // Plain QueryPropString read of the RankID key.
            get
            {
                if (mRoleObj != null)
                {
                    string val = string.Empty;
                    mRoleObj.QueryPropString(RANK_ID, ref val);
                    return val;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 最近失去城市资源
        /// </summary>
        public string LostResInfo
        {
            // Returned as the raw string; no parsing is done here.
            get
            {
                if (mRoleObj != null)
                {
                    string val = string.Empty;
                    mRoleObj.QueryPropString(LOSTRESINFO, ref val);
                    return val;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 失去原因
        /// </summary>
        public LostCityReasonType LostCityReason
        {
            // With a role object, val starts at 0, which casts to LOST_REASON_BE_OCCUPY; only a
            // missing role object gives None.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(LOSTCITYREASON, ref val);
                    return (LostCityReasonType)val;
                }
                return LostCityReasonType.None;
            }
        }

        /// <summary>
        /// Reads LOSTCITYREASON, not a world property, and is true only when it equals 2, the value
        /// of LOST_REASON_MERGE_SERVER.
        /// </summary>
        public bool NewWrold
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(LOSTCITYREASON, ref val);
                    return val == 2;
                }
                return false;
            }
        }

        /// <summary>
        /// Also reads LOSTCITYREASON, and is true only for 5, one above the highest listed
        /// LostCityReasonType member.
        /// </summary>
        public bool AncientWorld
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(LOSTCITYREASON, ref val);
                    return val == 5;
                }
                return false;
            }
        }

        /// <summary>
        /// 资源城数量
        /// </summary>
        public int PlayerResCount
        {
            // Returns the raw int of PLAYERRESCOUNT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(PLAYERRESCOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 活动值
        /// </summary>
        public int ActivityVaule
        {
            // Reads the key VitalityValue.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(ACTIVITYVAULE, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 领取功勋奖励等级
        /// </summary>
        public int ActivityAward
        {
            // Reads the key VitalityRecv.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(ACTIVITYAWARD, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 是否成功迁入遗迹
        /// </summary>
        public int IsInRuinsVal
        {
            // Returned as the raw int from the IsInRuins key, not reduced to a bool.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(IsInRuins, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 迁入遗迹时间
        /// </summary>
        public long EnterRuinsTime
        {
            // A 64-bit value; 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(ENTERRUINSTIME, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 充值表识（0未充值 大于0已充值）
        /// </summary>
        public int IsRechargeFlag
        {
            // Returns the raw int of RechargeFlag, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(RechargeFlag, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 当前城市: 外城样式
        /// </summary>
        public int OuterCityStyle
        {
            // Returns the raw int of OUTERCITYSTYLE, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(OUTERCITYSTYLE, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 当前城市: 城墙样式
        /// </summary>
        public int WarStyle
        {
            // Returns the raw int of WARSTYLE, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(WARSTYLE, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 当前城市: 内城样式
        /// </summary>
        public int InnerCityStyle
        {
            // Returns the raw int of INNERCITYSTYLE, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(INNERCITYSTYLE, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 是否霸业 完成
        /// </summary>
        public bool NewWorldChat
        {
            // Reads the key HegemonyFlag and is true only for a stored 1.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(NEWWORLDCHAT, ref val);
                    return val == 1;
                }
                return false;
            }
        }

        /// <summary>
        /// 城市稳定
        /// </summary>
        public int CityStable
        {
            // Returns the raw int of CITYSTABLE, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(CITYSTABLE, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 城市短期繁荣buff
        /// </summary>
        public int CityBoom
        {
            // Returns the raw int of CITYBOOM, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(CITYBOOM, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 超时空时光海航速加成
        /// </summary>
        public int SeaSpeedAdd
        {
            // Returns the raw int of SEASPEEDADD, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(SEASPEEDADD, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 第一登陆省份数据
        /// </summary>
        public int FirstLoginFlag
        {
            // Defaults to 1, which IsAlreadyChooseProvince treats as not yet chosen, so a missing
            // role object reads as a first login.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 1;
                    mRoleObj.QueryPropInt(FIRSTLOGINFLAG, ref val);
                    return val;
                }
                return 1;
            }
        }

        /// <summary>
        /// 图标新增标记
        /// </summary>
        public bool AncientFlagNew
        {
            // True only for a stored 1.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(ANCIENTFLAGNEW, ref val);
                    return val == 1;
                }
                return false;
            }
        }

        /// <summary>
        /// 创建角色国家区域
        /// </summary>
        public string AncientOpen
        {
            // Reads the key CreateRoleCountry. NoviceRegion parses the separate
            // CreateRoleCountryNew key instead.
            get
            {
                if (mRoleObj != null)
                {
                    string val = string.Empty;
                    mRoleObj.QueryPropString(ANCIENTOPEN, ref val);
                    return val;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Plain string read; NoviceRegion parses it.
        /// </summary>
        public string CreateRoleCountryNew
        {
            get
            {
                if (mRoleObj != null)
                {
                    string val = string.Empty;
                    mRoleObj.QueryPropString(CREATEROLECOUNTRYNEW, ref val);
                    return val;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Parses CreateRoleCountryNew as entries separated by ';', each split on ','. The first
        /// field of every entry with at least two fields is parsed as an int and added once. For
        /// example, 3,a;5,b;3,c;7 gives [3, 5]: the repeated 3 is skipped and 7 has only one field.
        /// Returns a new empty list when the property is empty or there is no role object.
        /// </summary>
        public List<int> NoviceRegion
        {
            get
            {
                List<int> retVal = new List<int>();
                string CountryNode = CreateRoleCountryNew;
                if (!string.IsNullOrEmpty(CountryNode))
                {
                    // Empty entries are removed by the split, so a trailing ';' adds nothing.
                    string[] CountryNodes = API.StringHelper.Split(CountryNode, ';', StringSplitOptions.RemoveEmptyEntries);
                    if (null != CountryNodes)
                    {
                        for (int i = 0; i < CountryNodes.Length; i++)
                        {
                            string CountryInfo = CountryNodes[i];
                            if (!string.IsNullOrEmpty(CountryInfo))
                            {
                                string[] CountryInfos = API.StringHelper.Split(CountryInfo, ',', StringSplitOptions.RemoveEmptyEntries);
                                if (null != CountryInfos && CountryInfos.Length > 1)
                                {
                                    int key = API.Tools.IntParse(CountryInfos[0], 0);
                                    // The Contains check keeps the list free of duplicates while
                                    // preserving first-seen order.
                                    if (!retVal.Contains(key))
                                    {
                                        retVal.Add(key);
                                    }
                                }
                            }
                        }
                    }
                }
                return retVal;
            }
        }


        /// <summary>
        /// 是否开启新挑战
        /// </summary>
        public bool OpenNewChallenge
        {
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    // Uses the query's bool result: false when the query fails, otherwise true
                    // only for a stored 1.
                    if (mRoleObj.QueryPropInt(OPENNEWCHALLENGE, ref val))
                    {
                        return val == 1 ? true : false;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// 头像ID
        /// </summary>
        public int RoleIconID
        {
            // val starts at 1 before the query, but the no-role result is -1.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 1;
                    mRoleObj.QueryPropInt(PHOTOID, ref val);
                    return val;
                }
                return -1;
            }
        }

        /// <summary>
        /// 玩家在孤岛幸存中状态
        /// </summary>
        public ISLAND_MSG.IsLandSurvivePlayerState IslandSurviveState
        {
            // Casts the raw int; ISP_NULL only when there is no role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(ISLAND_SURVIVE_STATE, ref val);
                    return (ISLAND_MSG.IsLandSurvivePlayerState)val;
                }
                return ISLAND_MSG.IsLandSurvivePlayerState.ISP_NULL;
            }           
        }

        /// <summary>
        /// 玩家在孤岛幸存放弃次数重置时间
        /// </summary>
        public long IslandSurviveGiveUpTime
        {
            // A 64-bit value; 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(ISLAND_SUR_GIVEUP_TIME, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 双倍银币剩余
        /// </summary>
        public int DoubleSilverLeftCount
        {
            // Returns 20 minus the stored count, so a stored 7 gives 13 and a stored 25 gives -5.
            // If the query leaves val at its starting 1, the result is 19; with no role object it
            // is -1.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 1;
                    mRoleObj.QueryPropInt(DOUBLESILVERLEFTCOUNT, ref val);
                    return 20 - val;
                }
                return -1;
            }
        }

        /// <summary>
        /// 双倍经验剩余
        /// </summary>
        public int DoubleExpLeftCount
        {
            // Same formula as DoubleSilverLeftCount: 20 minus the stored DoubleExpCount, or -1
            // without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 1;
                    mRoleObj.QueryPropInt(DOUBLEEXPLEFTCOUNT, ref val);
                    return 20 - val;
                }
                return -1;
            }
        }

        /// <summary>
        /// 奇珍异兽当前购买次数
        /// </summary>
        public int CS_CurBuyCount
        {
            // Starts at 1 before the query; -1 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 1;
                    mRoleObj.QueryPropInt(CS_CURBUYCOUNT, ref val);
                    return val;
                }
                return -1;
            }
        }


        /// <summary>
        /// 出生保护时间戳
        /// </summary>
        public long OccupyProtectTime
        {
            // A 64-bit value that starts at 1 before the query; -1 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 1;
                    mRoleObj.QueryPropInt64(OCCUPYPROTECTTIME, ref val);
                    return val;
                }
                return -1;
            }
        }

        /// <summary>
        /// 已经选择省份了
        /// </summary>
        /// <returns></returns>
        public bool IsAlreadyChooseProvince()
        {
            // True only when FirstLoginFlag is 0. Any other value, including the default 1, means
            // not chosen.
            if (FirstLoginFlag == 0)
                return true;
            return false;
        }

        /// <summary>
        /// 首次登陆省份设置
        /// </summary>
        public void SetCreateRoleScene()
        {
            // Called from Init. When no province has been chosen it asks for a scene switch;
            // otherwise it does nothing.
            if (!IsAlreadyChooseProvince())
            {
                // The event payload carries two ints in order: the target state MAIN_SROOM, then
                // 1.
                VarStore svs = VarStore.CreateVarStore();
                svs.AddInt((int)(GlobalState.MAIN_SROOM));
                svs.AddInt(1);
                // Sent through API.Event; the switch itself is handled by listeners of
                // Scene_Switch.
                API.Event.Send(EventDefine.Scene_Switch, svs);
            }
        }

        /// <summary>
        /// 当前科技ID
        /// </summary>
        public int ScieTechID
        {
            // Returns the raw int of SCIETECHID, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(SCIETECHID, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 登陆时间
        /// </summary>
        public long RoleLoginTimeProp
        {
            // Reads the RoleLoginTime key as a 64-bit value.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(RoleLoginTime, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 当前科技完成时间(服务器秒为单位)
        /// </summary>
        public long STFinishTime
        {
            // A 64-bit value; 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(STFINISHTIME, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 军队出征时间加速加成
        /// </summary>
        public int STMilitarySpeedAdd
        {
            // Returns the raw int of STMILITARYSPEEDADD, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(STMILITARYSPEEDADD, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 建造花费时间加速加成
        /// </summary>
        public int STProduceSpeedAdd
        {
            // Returns the raw int of STPRODUCESPEEDADD, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(STPRODUCESPEEDADD, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 内部建筑升级花费加速加成
        /// </summary>
        public int STInteriorSpeedAdd
        {
            // Returns the raw int of STINTERIORSPEEDADD, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(STINTERIORSPEEDADD, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 属性加成总和，务必请勿使用该值加成主UI的任何倒计时，玩家建筑学习本科技之后该值退还
        /// </summary>
        public int STAllSpeedAdd
        {
            // Stored separately from the three speed additions above; nothing here sums them.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(STALLSPEEDADD, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 进度加速次数
        /// </summary>
        public int STExtandRandCount
        {
            // Returns the raw int of STEXTANDRANDCOUNT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(STEXTANDRANDCOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 进度重置次数
        /// </summary>
        public int STRefreshCount
        {
            // Returns the raw int of STREFRESHCOUNT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(STREFRESHCOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 当前所在竞技场段位
        /// </summary>
        public int ArenaGrade
        {
            // With a role object the grade is at least 1. Without one it is 0, the only path that
            // returns a value below 1.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(ArenaRegion, ref val);
                    // Clamps 0 and negative values to 1: a stored 0 gives 1, and a stored 4 gives
                    // 4.
                    if (val < 1) val = 1;
                    return val;
                }
                return 0;
            }

        }

        /// <summary>
        /// 今日结算状态
        /// </summary>
        public int ArenaTodayState
        {
            // Reads the ArenaTodayStatus key; 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(ArenaTodayStatus, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 明日段位
        /// </summary>
        public int ArenaTomorrowState
        {
            // Reads the ArenaTomorrowStatus key; 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(ArenaTomorrowStatus, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 今日胜利场数
        /// </summary>
        public int ArenaTodayVictoryCount
        {
            // One of the three counts that ArenaTodayFailureCount subtracts.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(ARENATODAYVICTORY, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 今日平局场数
        /// </summary>
        public int ArenaTodayDrawCount
        {
            // One of the three counts that ArenaTodayFailureCount subtracts.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(ARENATODAYDRAW, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 今日失败场数
        /// </summary>
        public int ArenaTodayFailureCount
        {
            // Derived, not stored: total challenges minus draws minus victories, each a separate
            // query. For 10 challenges, 2 draws and 5 victories the result is 3; without a role
            // object all three are 0, and so is the result.
            get { return ArenaTodayChallengeCount - ArenaTodayDrawCount - ArenaTodayVictoryCount; }
        }

        /// <summary>
        /// 今日挑战总场数
        /// </summary>
        public int ArenaTodayChallengeCount
        {
            // The total from which ArenaTodayFailureCount subtracts draws and victories.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(ARENATODAYCHALLENGECOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 玩家让利宫新手甜蜜大礼包状态，俗称按钮状态
        /// </summary>
        public int BJIsDrawNewGift
        {
            // Returned as the raw int, not reduced to a bool.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(BJ_IsDrawNewGift, ref val);
                    return val;
                }
                return 0;
            }
        }
        /// <summary>
        /// 玩家是否是QQ玩家
        /// </summary>
        public int BJIsQQUser
        {
            // Queries with the key exactly as declared, leading space included.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(BJ_IsQQUser, ref val);
                    return val;
                }
                return 0;
            }
        }
        /// <summary>
        /// 玩家让利宫QQ大礼包
        /// </summary>
        public int BJIsDrawNewGiftForQQ
        {
            // Returned as the raw int, not reduced to a bool.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(BJ_IsDrawNewGiftForQQ, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 当前玩家购买的让利宫类型
        /// </summary>
        public BJType BjType
        {
            // Casts the raw int to BJType; BJ_NONE only when there is no role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(BJ_Type, ref val);
                    return (BJType)val;
                }
                return BJType.BJ_NONE;
            }
        }

        /// <summary>
        /// 含多少档
        /// </summary>
        public int BJLevel
        {
            // Returns the raw int of BJ_Level, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(BJ_Level, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 年让利宫
        /// </summary>
        public int BJIsYear
        {
            // Returned as the raw int, not reduced to a bool.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(BJ_IsYear, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 截至当日时间
        /// </summary>
        public long BJCurDrawTime
        {
            // A 64-bit value of BJ_CurDrawTime; 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(BJ_CurDrawTime, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 争霸让利宫截至当日时间
        /// </summary>
        public long BJLuxuryCurDrawTime
        {
            // Reads the BJ_CurDrawTime1 key as a 64-bit value.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(BJ_CurDrawTime1, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 年让利宫截至当日时间
        /// </summary>
        public long BJAnnualCurDrawTime
        {
            // Reads the BJ_CurDrawTime2 key as a 64-bit value.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(BJ_CurDrawTime2, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 当前QQ礼包截至当日时间
        /// </summary>
        public long BJCurDrawTimeForQQ
        {
            // A 64-bit value; 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    long val = 0;
                    mRoleObj.QueryPropInt64(BJ_CurDrawTimeForQQ, ref val);
                    return val;
                }
                return 0;
            }
        }


        /// <summary>
        /// 玩家神将进阶 可购买英雄经验池次数
        /// </summary>
        public int HeroLvTrainCount
        {
            // Reads the HERO_TRAIN_COUNT key, whose string is HeroTrainCount.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(HERO_TRAIN_COUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 当前交易次数
        /// </summary>
        public int TradeHouseExchangeCount
        {
            // The stored count that TradeHouseRemainingExchangeCount subtracts from the fixed
            // maximum.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(TRADEHOUSEEXCHANGECOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }
        /// <summary>
        /// 剩余交易次数
        /// </summary>
        public int TradeHouseRemainingExchangeCount
        {
            get
            {
                // The fixed maximum of 3 minus the stored count: a stored 1 gives 2, and a stored
                // count above 3 gives a negative result.
                return TradeHouseMaxExchangeCount - TradeHouseExchangeCount;
            }
        }
        /// <summary>
        /// 每日最大交易次数
        /// </summary>
        public int TradeHouseMaxExchangeCount
        {
            get
            {
                // A constant, not a server property.
                return 3;
            }
        }

        /// <summary>
        /// 船厂升级带来的交易容量上限
        /// </summary>
        public int TradeShipyardLevelUpCap
        {
            // One of the two caps that TradeCap adds together.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(TRADESHIPYARDLEVELUPCAP, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 舰船带来的交易容量上限
        /// </summary>
        public int TradeBoatCap
        {
            // One of the two caps that TradeCap adds together.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(TRADEBOATCAP, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 运送容量
        /// </summary>
        public int TradeCap
        {
            get
            {
                // The sum of the two stored caps; each contributes 0 without a role object.
                return TradeShipyardLevelUpCap + TradeBoatCap;
            }
        }

        /// <summary>
        /// 完成派遣任务的计数
        /// </summary>
        public int TradeHouseTaskCompleteCount
        {
            // Returns the raw int of TRADEHOUSETASKCOMPLETECOUNT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(TRADEHOUSETASKCOMPLETECOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 派遣次数上限
        /// </summary>
        public int TradeHouseTaskMaxDispatchCount
        {
            // Returns the raw int of TRADEHOUSETASKMAXDISPATCHCOUNT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(TRADEHOUSETASKMAXDISPATCHCOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 完成任务的次数上限
        /// </summary>
        public int TradeHouseTaskMaxCompleteCount
        {
            // Returns the raw int of TRADEHOUSETASKMAXCOMPLETECOUNT, or 0 without a role object.
            get
            {
                if (mRoleObj != null)
                {
                    int val = 0;
                    mRoleObj.QueryPropInt(TRADEHOUSETASKMAXCOMPLETECOUNT, ref val);
                    return val;
                }
                return 0;
            }
        }

        /// <summary>
        /// 玩家已使用的出征次数
        /// </summary>
        public int TradeHouseTaskMaxCount
        {
            // Computed, not stored: 3 plus 1 for each card whose end date has not passed. With
            // only an active month card the result is 4; with both cards it is 5.
            get
            {
                // Both end dates are doubles compared directly against this value, so they must
                // share the encoding that GetCurrentEncodeDate2 uses.
                double nowTime = API.UITools.GetCurrentEncodeDate2();
                double monthEndTime = MonthCardEndDate;
                double quarterEndTime = QuarterCardEndDate;
                int count = 3;
                // The >= comparison makes a card still count at the exact moment it ends.
                if (monthEndTime >= nowTime)
                {
                    count++;
                }
                if (quarterEndTime >= nowTime)
                {
                    count++;
                }
                return count;
            }
        }

        /// <summary>
        /// There is no null check on mRoleObj here, so this getter needs Inited to be true;
        /// MedalCur and MedalGiftCount follow the same rule.
        /// </summary>
        public int MedalMax
        {
            get
            {
               int val = 0;
                mRoleObj.QueryPropInt(MEDALMAX, ref val);
                return val;
              }
        }

        /// <summary>
        /// Reads MEDALCUR directly from mRoleObj, so it needs Inited to be true.
        /// </summary>
        public int MedalCur
        {
            get
            {
                int val = 0;
                mRoleObj.QueryPropInt(MEDALCUR, ref val);
                return val;
            }
        }

        /// <summary>
        /// Reads MEDALGIFTCOUNT directly from mRoleObj, so it needs Inited to be true.
        /// </summary>
        public int MedalGiftCount
        {
            get
            {
                int val = 0;
                mRoleObj.QueryPropInt(MEDALGIFTCOUNT, ref val);
                return val;
            }
        }

        /// <summary>
        /// 角色区域跳转次数
        /// </summary>
        public int DailyAreaCount
        {
            // Returns the raw int of DAILYAREACOUNT, or 0 without a role object.
            get
            {
                if (null != mRoleObj)
                {
                    int retVal = 0;
                    mRoleObj.QueryPropInt(DAILYAREACOUNT, ref retVal);
                    return retVal;
                }
                return 0;
            }
        }
        /// <summary>
        /// 角色跳出区域次数
        /// </summary>
        public int DailyWorldCount
        {
            // Returns the raw int of DAILYWORLDCOUNT, or 0 without a role object.
            get
            {
                if (null != mRoleObj)
                {
                    int retVal = 0;
                    mRoleObj.QueryPropInt(DAILYWORLDCOUNT, ref retVal);
                    return retVal;
                }
                return 0;
            }
        }

        /// <summary>
        /// 是否拥有月卡
        /// </summary>
        public bool HasMonthCard
        {
            // Active while the end date is at or after now, the same comparison
            // TradeHouseTaskMaxCount makes. With no role object the end date read is 0.
            get
            {
                double nowTime = API.UITools.GetCurrentEncodeDate2();
                return MonthCardEndDate >= nowTime;
            }
        }

        /// <summary>
        /// 是否拥有季卡
        /// </summary>
        public bool HasQuarterCard
        {
            // Same check as HasMonthCard, applied to QuarterCardEndDate.
            get
            {
                double nowTime = API.UITools.GetCurrentEncodeDate2();
                return QuarterCardEndDate >= nowTime;
            }
        }

        /// <summary>
        /// 【战场数据】上次结算时间
        /// </summary>
        public long BattleField_LastBalanceTime
        {
            // Like the other battlefield getters, it has no null check, so it needs Inited to be
            // true.
            get
            {
                long val = 0;
                mRoleObj.QueryPropInt64(RolePropertyManager.BATTLEFIELD_LASTBALANCETIME, ref val);
                return val;
            }
        }

        /// <summary>
        /// 【战场数据】总的英雄经验
        /// </summary>
        public int BattleField_TotalHeroExp
        {
            // Queries mRoleObj without a null check; needs Inited to be true.
            get
            {
                int val = 0;
                mRoleObj.QueryPropInt(RolePropertyManager.BATTLEFIELD_TOTALHEROEXP, ref val);
                return val;
            }
        }

        /// <summary>
        /// 【战场数据】总的在线时长
        /// </summary>
        public int BattleField_TotalOnlineTime
        {
            // Queries mRoleObj without a null check; needs Inited to be true.
            get
            {
                int val = 0;
                mRoleObj.QueryPropInt(RolePropertyManager.BATTLEFIELD_TOTALONLINETIME, ref val);
                return val;
            }
        }

        /// <summary>
        /// 【战场数据】挡位(0:默认 1:低 2:中 3:高)
        /// </summary>
        public int BattleField_Gear
        {
            // Queries mRoleObj without a null check; needs Inited to be true.
            get
            {
                int val = 0;
                mRoleObj.QueryPropInt(RolePropertyManager.BATTLEFIELD_GEAR, ref val);
                return val;
            }
        }

        /// <summary>
        /// 黑幕小手表
        /// </summary>
        public long BlackCurTain
        {
            // Guards the query inline and returns 0 when there is no role object.
            get
            {
                long val = 0;
                if(mRoleObj != null)
                     mRoleObj.QueryPropInt64(RolePropertyManager.BLACKCURTAIN, ref val);
                return val;
            }
        }
        /// <summary>
        /// Guards the query inline and returns 0 when there is no role object.
        /// </summary>
        public int BlackType
        {
            get
            {
                int val = 0;
                if (mRoleObj != null)
                    mRoleObj.QueryPropInt(RolePropertyManager.BLACKTYPE, ref val);
                return val;
            }
        }

    }
}
