/*
 * Drives MainPanel. Create subscribes to game events for marches, armies, defensive positions,
 * records and region states, to three server custom messages and to role property bindings. Start
 * shows MainPanel and wires its button events to handlers that mostly open other UI services or
 * send custom network messages. Stop and Destroy remove these again. Incoming events become panel
 * refreshes, most of them guarded by a null check on mPanel, because events subscribed in Create
 * can fire before Start has shown the panel. Reset replays Stop, Destroy, Create and Start. Static
 * first-entry state sends the map data version request at most once while the class stays loaded.
 */
using Civilization.GameLogic.UI;
using UnityEngine;
using Civilization.Logic.InnerCity;
using Civilization.GameLogic.Event;
using System.Collections.Generic;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using System;
using Civilization.Core.Var;
using Civilization.Core.Net;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Manager;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Utils;
using LogHelper = Civilization.Launch.Helpers.LogHelper;
namespace Civilization.GameLogic.Service
{
    public class MainPanelService : BaseService
    {
        private static int mOldReportNums = -1;
        private bool mIsMainSendReport = false;
        /// <summary>
        /// Per-instance guard so that OnPanelShow binds Prestige and IsInRuins only on the first
        /// Start after Create. Destroy removes those bindings and sets this back to true, so a
        /// Stop/Start pair without Destroy does not bind them a second time.
        /// </summary>
        private bool isFirstHandlerShow = true;
        /// <summary>
        /// Static, so every instance shares it and it survives Destroy. Once OnPanelShow has
        /// registered OnSceneHandler and sent the version request, it stays false. A later instance
        /// created after Destroy neither registers OnSceneHandler again nor resends the request.
        /// </summary>
        private static bool mblIsFirstEnterScene = true;
        /// <summary>
        /// Set in Start from the shown MainPanel and cleared only in Destroy, so between Stop and
        /// Destroy it still refers to the hidden panel. Before the first Start and after Destroy it
        /// is null, which is why nearly every handler checks it first.
        /// </summary>
        private MainPanel mPanel = null;
        /// <summary>
        /// Built on the first Start by OnCreateBeAttackEffect and kept across Stop, so later Starts
        /// only refresh it. Destroy tears it down and clears the reference.
        /// </summary>
        private BeAttackEffect mBeAttackEffect;
        /// <summary>
        /// Armies seen entering the fight status, at most one entry per army strUID. It is
        /// allocated in Create, set to null in Destroy, and trimmed through OnClearFightNoctice.
        /// </summary>
        private List<FightArmyItemData> mFightArmyList = null;
        private bool bSecretMsgFlag = false;

        /// <summary>
        /// Empty until the asynchronous bind-status callback started in Create returns with data.
        /// ClickBindPhone uses its emptiness to decide whether to pass a number to the bind panel.
        /// </summary>
        private string mobile = string.Empty;
        /// <summary>
        /// Reads and writes the same field the bind-status callback fills, so setting it changes
        /// what ClickBindPhone passes on.
        /// </summary>
        public string Mobile
        {
            get
            { return mobile; }
            set
            { mobile = value; }
        }

        private Civilization.Lanuch.Serializer.FormationChallengeSerializer m_formationSerializer;
        /// <summary>
        /// Lazily fetched and cached. While GetSerializer keeps returning null, the getter simply
        /// tries again on the next access, and callers see null meanwhile.
        /// </summary>
        private Civilization.Lanuch.Serializer.FormationChallengeSerializer formationSerializer
        {
            get
            {
                if (m_formationSerializer == null)
                {
                    m_formationSerializer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.FormationChallengeSerializer>();
                }
                return m_formationSerializer;
            }
        }

        private Civilization.Lanuch.Serializer.GeneralChallengeSerializer m_generalSerializer;
        /// <summary>
        /// Same fetch-and-cache pattern as formationSerializer, for the general challenge table.
        /// </summary>
        private Civilization.Lanuch.Serializer.GeneralChallengeSerializer generalSerializer
        {
            get
            {
                if (m_generalSerializer == null)
                {
                    m_generalSerializer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.GeneralChallengeSerializer>();
                }
                return m_generalSerializer;
            }
        }

        private Civilization.Lanuch.Serializer.EliteChallengeSerializer m_eliteSerializer;
        /// <summary>
        /// Same fetch-and-cache pattern again, for the elite challenge table.
        /// </summary>
        private Civilization.Lanuch.Serializer.EliteChallengeSerializer eliteSerializer
        {
            get
            {
                if (m_eliteSerializer == null)
                {
                    m_eliteSerializer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.EliteChallengeSerializer>();
                }
                return m_eliteSerializer;
            }
        }

        public override bool Create()
        {
            LogHelper.Log("MainPanelService.Create, \tCurSceneType: " + API.Scene.CurSceneType);
            // Refused before the base class runs, so in FightScene nothing below is subscribed and
            // the service is not created.
            if (API.Scene.CurSceneType == SceneManager.SceneType.FightScene)
            {
                return false;//行军途中(战役进行中)不可打开
            }

            // Subscriptions happen only when the base Create succeeds. Each event, server callback
            // and property binding added here has a matching removal in Destroy. March_Create,
            // March_Update and March_UpdateUI share OnMarchChangeHandler, while March_Destroy has
            // its own handler.
            if (base.Create())
            {
                // A fresh empty list for each Create. Destroy sets it to null, so the handlers
                // that add to or remove from it rely on running between Create and Destroy.
                mFightArmyList = new List<FightArmyItemData>();
                API.Event.Add(EventDefine.March_Create, OnMarchChangeHandler);
                API.Event.Add(EventDefine.March_Destroy, OnMarchDeleteHandler);
                API.Event.Add(EventDefine.March_Update, OnMarchChangeHandler);
                API.Event.Add(EventDefine.March_UpdateUI, OnMarchChangeHandler);
                API.Event.Add(EventDefine.ArmyInfoDataView_Change, OnArmyChangeHandler);
                API.Event.Add(EventDefine.Reserved_Message_Define_18, OnAutoArmyChangeHandler);
                API.Event.Add(EventDefine.ArmyPos_Create, OnDefendChangeHandler);
                API.Event.Add(EventDefine.ArmyPos_Destroy, OnDefendChangeHandler);
                API.Event.Add(EventDefine.Main_RedTipper, OnRedTipper);
                API.Event.Add(EventDefine.CityRecord_Change, OnCityRecordChange);
                API.Event.Add(EventDefine.ResourceRecord_Change, OnResourceRecordChange);
                API.Event.Add(EventDefine.Region_State_Change, OnRegionStateChange);
                API.Event.Add(EventDefine.Region_State_All_Change, OnRegionStatesChange);
                API.Event.Add(EventDefine.CapitalRecord_Change, OnCapitalChange);
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_BATTLE_RESULT, OnReportHandler);
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_DYNAMIC_RES_BATTLE_RESULT, OnRscReportHandler);
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_LOGIN_REWARD, OnLoginRewardHandler);
                
                API.Event.Add(Civilization.Launch.Event.EventDefine.OnTaskRecordChange, OnChangeTask);
                API.Event.Add(EventDefine.Reserved_Message_Define_0, OnBattleAlertClrChange);
                API.Role.BindProp("MainCityPos", OnMainCityPosChange);
                API.Role.BindProp("GuildAttacted", OnGuildAttacted);
                API.Role.BindProp("PlayerNobility", OnNoBilityChange);

                // OnSendGetChosedClr is called only when AllianceService is running; otherwise the
                // step is skipped without retry.
                if (API.DataService.StateRunning<AllianceService>())
                {
                    API.DataService.Get<AllianceService>().OnSendGetChosedClr();
                }

                

                // Accounts whose name begins with "$#" skip the bind-status query, so mobile stays
                // empty for them. For other accounts the callback runs later, and a non-null reply
                // stores its "mobile" value, which ClickBindPhone sees from then on.
                if (!API.Role.Account.StartsWith("$#"))
                {
                    Civilization.Core.Helpers.Helper.Sdk.Aided.iOSGetBindMobileOrEmailStatus(
                    delegate(LitJson.JsonData info)
                    {
                        if (info != null)
                        {
                            // A null reply leaves mobile as it was.
                            mobile = info["mobile"].ToString();
                            string email = info["email"].ToString();
                        }
                    }
                );
                }

                return true;
            }
            return false;
        }

        private void OnCreateBeAttackEffect()
        {
            // Builds the effect once and displays it with the current AlertFlag right away. On the
            // first Start, the OnAlertFlag call that runs earlier in Start finds no effect yet and
            // does nothing.
            if (mBeAttackEffect == null)
            {
                mBeAttackEffect = new BeAttackEffect();
                mBeAttackEffect.Init();
                mBeAttackEffect.DisplayEffect(API.Role.AlertFlag);
            }
        }
        private void OnLoginRewardHandler(Civilization.Core.Var.VarStore args)
        {
            // Fields are read in order starting at index 2, past the first two entries of the
            // message. The notice type comes first and decides which ints follow.
            int index = 2;
            RewardNotice mRewardNotice = (RewardNotice)args.GetInt(index++);
            switch (mRewardNotice)
            {
                case RewardNotice.ONE_DAY_REWARD:
                case RewardNotice.TWO_DAY_REWARD:
                case RewardNotice.THREE_DAY_REWARD:
                    {
                        int mLogDataID = args.GetInt(index++);
                        int LogFlg = args.GetInt(index++);
                        int RewardID = args.GetInt(index++);
                        // Only a flag of 1 shows anything. The award panel receives the RewardID
                        // of the login reward config entry looked up by mLogDataID, and a missing
                        // entry shows nothing. Notice types other than the three day rewards fall
                        // through the switch and are ignored.
                        if (LogFlg == 1)
                        {

                            Civilization.GameLogic.Xml.Serializer.DLoginRewardInfo mLoginRewardInfo = Civilization.GameLogic.Xml.Serializer.WorldConveSer.Ins.GetLoginRewardByID(mLogDataID);
                            if (mLoginRewardInfo != null)
                            {
                                List<string> strs = new List<string>();
                                strs.Add(mLoginRewardInfo.RewardID.ToString());
                                API.CommonUI.ShowAwardPanel(strs);
                            }
                        }
                    }
                    break;
            }
        }

        //判断是否显示战报
        private bool CanPlay(BattleType battleType, string additional_info, FightResultType result, ref string Content, ref string strAwardID)
        {
            // Content and strAwardID are written through ref as soon as additional_info parses,
            // even when the method then returns false. The result is true only when the scene NPC
            // is found and is Invisible. A missing city scene service, scene helper or NPC logs an
            // error and gives false. Battle types other than BT_UNLOCK and BT_YANWU give false and
            // leave both ref values untouched.
            switch (battleType)
            {
                case BattleType.BT_UNLOCK:
                    {
                        // Expects exactly two comma-separated parts: npc id, then building id.
                        // Empty parts are dropped, so "12,,51" still yields two, and unparsable
                        // parts become 0. Example: "12,51" names building 51 through GetBuildName
                        // and looks up NPC 12 in the UNLockAreaNpc group.
                        string[] InfoArr = API.StringHelper.Split(additional_info, ',', StringSplitOptions.RemoveEmptyEntries);
                        if (InfoArr.Length == 2)
                        {
                            int npcID = API.Tools.IntParse(InfoArr[0], 0);
                            int buildID = API.Tools.IntParse(InfoArr[1], 0);
                            Content = API.Text.GetUIString("BattleResult001", GetBuildName(buildID), GetBattelResultName(result));
                            MainCitySceneService mMainCitySceneService = API.SceneService.Get<MainCitySceneService>();
                            if (mMainCitySceneService != null)
                            {
                                ScenePathingHelper m_SceneHelper = mMainCitySceneService.SceneHelper;
                                if (m_SceneHelper != null)
                                {
                                    PathingObject mPathingObject = m_SceneHelper.GetPathingObject("UNLockAreaNpc", npcID);
                                    if (mPathingObject != null)
                                    {
                                        return mPathingObject.Invisible;
                                    }
                                    else
                                    {
                                        LogHelper.LogError("Can Not find Npc ", npcID);
                                    }
                                }
                                else
                                {
                                    LogHelper.LogError("ScenePathingHelper is null   ");
                                }
                            }
                            else
                            {
                                LogHelper.LogError(" MainCity is null  ");
                            }
                        }
                        else
                        {
                            LogHelper.LogError("additional_info is error  ", additional_info);
                        }
                    }
                    break;
                case BattleType.BT_YANWU:
                    {
                        // Expects three parts: npc id, challenge type and index. Example: "7,2,4"
                        // reads type 2, fetches the award of general challenge 4, and formats
                        // BattleResult003 with the index 4. Types 1 and 3 use BattleResult002
                        // without the index. The NPC is then looked up in the ChallengeNpc group.
                        string[] InfoArr = API.StringHelper.Split(additional_info, ',', StringSplitOptions.RemoveEmptyEntries);
                        if (InfoArr.Length == 3)
                        {
                            int npcID = API.Tools.IntParse(InfoArr[0], 0);
                            int challengtype = API.Tools.IntParse(InfoArr[1], 0);
                            int mCurIndex = API.Tools.IntParse(InfoArr[2], 0);
                            strAwardID = GetAwardID(challengtype, mCurIndex);
                            if (challengtype == 2)
                            {
                                Content = API.Text.GetUIString("BattleResult003", GetChallengeName(challengtype), mCurIndex, GetBattelResultName(result));
                            }
                            else
                            {
                                Content = API.Text.GetUIString("BattleResult002", GetChallengeName(challengtype), GetBattelResultName(result));
                            }
                            MainCitySceneService mMainCitySceneService = API.SceneService.Get<MainCitySceneService>();
                            if (mMainCitySceneService != null)
                            {
                                ScenePathingHelper m_SceneHelper = mMainCitySceneService.SceneHelper;
                                if (m_SceneHelper != null)
                                {
                                    PathingObject mPathingObject = m_SceneHelper.GetPathingObject("ChallengeNpc", npcID);
                                    if (mPathingObject != null)
                                    {
                                        return mPathingObject.Invisible;
                                    }
                                    else
                                    {
                                        LogHelper.LogError("Can Not find Npc ", npcID);
                                    }
                                }
                                else
                                {
                                    LogHelper.LogError("ScenePathingHelper is null   ");
                                }
                            }
                            else
                            {
                                LogHelper.LogError(" MainCity is null  ");
                            }
                        }
                        else
                        {
                            LogHelper.LogError("additional_info is error  ", additional_info);
                        }
                    }
                    break;
            }
            return false;
        }


        private string GetAwardID(int challengtype, int mCurIndex)
        {
            // Type 1 reads the formation table, type 2 the general table and type 3 the elite
            // table, each by mCurIndex. An unknown type or a missing row gives an empty string,
            // never null, so the caller's strAwardID is always a string.
            switch (challengtype)
            {
                //阵形挑战
                case 1:
                    {
                        Civilization.Lanuch.Serializer.FormationChallengeInfo mLandInfo = GetFormationChallengeInfo(mCurIndex);
                        if (mLandInfo != null)
                        {
                            return mLandInfo.Reward;
                        }
                        return string.Empty;
                    }
                //名将挑战
                case 2:
                    {
                        Civilization.Lanuch.Serializer.GeneralChallengeInfo mLandInfo = GetGeneralChallengeInfo(mCurIndex);
                        if (mLandInfo != null)
                        {
                            return mLandInfo.Reward;
                        }
                        return string.Empty;
                    }
                //精英挑战
                case 3:
                    {
                        Civilization.Lanuch.Serializer.EliteChallengeInfo mLandInfo = GetEliteChallengeInfo(mCurIndex);
                        if (mLandInfo != null)
                        {
                            return mLandInfo.Reward;
                        }
                        return string.Empty;
                    }
            }

            return string.Empty;
        }

        public Civilization.Lanuch.Serializer.FormationChallengeInfo GetFormationChallengeInfo(int ArmyIndex)
        {
            // Null when the serializer could not be obtained or has no row for ArmyIndex. The
            // general and elite getters below behave the same way for their tables.
            if (formationSerializer != null)
            {
                return formationSerializer.GetFormationChallengeInfo(ArmyIndex);
            }
            return null;
        }

        public Civilization.Lanuch.Serializer.GeneralChallengeInfo GetGeneralChallengeInfo(int ArmyIndex)
        {
            if (generalSerializer != null)
            {
                return generalSerializer.GetGeneralChallengeInfo(ArmyIndex);
            }
            return null;
        }

        public Civilization.Lanuch.Serializer.EliteChallengeInfo GetEliteChallengeInfo(int ArmyIndex)
        {
            if (eliteSerializer != null)
            {
                return eliteSerializer.GetEliteChallengeInfo(ArmyIndex);
            }
            return null;
        }

        private string GetChallengeName(int challengeType)
        {
            // An unknown type gives an empty string, which is then formatted into the battle text
            // as an empty name.
            switch (challengeType)
            {
                case 1:
                    return API.Text.GetUIString("UIBattleReport_ZhenXing");
                case 2:
                    return API.Text.GetUIString("UIBattleReport_MingJiang");
                case 3:
                    return API.Text.GetUIString("UIBattleReport_JingYing");
                default:
                    return string.Empty;
            }
        }

        private string GetBuildName(int buildId)
        {
            // Each id in the 50s shares its name with the matching id in the 150s: 51 and 151, 52
            // and 152, 53 and 153, 54 and 154. Ids 54 and 154 return the same "Farm" text as 51
            // and 151. Any other id gives an empty string.
            switch (buildId)
            {
                case 51:
                case 151:
                    return API.Text.GetUIString("Farm");
                case 52:
                case 152:
                    return API.Text.GetUIString("LumberYard");
                case 53:
                case 153:
                    return API.Text.GetUIString("MiningField");
                case 54:
                case 154:
                    return API.Text.GetUIString("Farm");
                default:
                    break;
            }
            return string.Empty;
        }
        private string GetBattelResultName(FightResultType battleType)
        {
            // Any result not listed in the switch gives an empty string.
            switch (battleType)
            {
                //平局
                case FightResultType.Draw:
                    return API.Text.GetUIString("UI_BattleResult_3");
                //胜利
                case FightResultType.Win:
                    return API.Text.GetUIString("UI_BattleResult_1");
                //失败
                case FightResultType.Failure:
                    return API.Text.GetUIString("UI_BattleResult_2");
                //全灭
                case FightResultType.ALL_DIE:
                    return API.Text.GetUIString("UI_BattleResult_4");
                //撤退（未交战）
                case FightResultType.NoFight:
                    return API.Text.GetUIString("UI_BattleResult_5");
            }
            return string.Empty;
        }
        private bool CanPlay()
        {
            // True only in MainCityScene, when none of the five listed UI services is reported
            // running and the stored flag is still 0. The key is "SkipChallengeMovie" followed
            // directly by the account and the server id, so the flag is kept per account and
            // server. PlayerPrefs.GetInt returns 0 for a key that was never set, so the result
            // stays true until a non-zero value is stored under that key.
            if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
            {
                
                if(API.UIService.HasRunningService(new Type[] { typeof(MainPanelService), typeof(MainCityPanelService), typeof(BuildFunctionPanelService), typeof(HeadInfoPanelService), typeof(GuidePanelService) }))
                {
                    return false;
                }
                string szkey = "SkipChallengeMovie" + API.Role.Account + API.Role.ServerID;
                int iHasPlayed = PlayerPrefs.GetInt(szkey);
                if (iHasPlayed == 0)
                {
                    return true;
                }
            }
            return false;
        }

        private void ShowGuide()
        {
            // Runs the guide data service's Init on every Start, but only when that service is
            // running.
            if (API.DataService.StateRunning<GuideDataService>())
            {
                GuideDataService mGuideDataService = API.DataService.Get<GuideDataService>();
                if (mGuideDataService != null)
                {
                    mGuideDataService.Init();
                }
            }
        }

        public override bool Start(VarStore varStore = null)
        {
            LogHelper.Log("MainPanelService.Start, \tCurSceneType: " + API.Scene.CurSceneType);
            // The panel is shown and stored in mPanel before any listener is added, because every
            // AddEventListener call below goes through it.
            if (base.Start(varStore))
            {
                // Mouse panning of the world map is switched on only in MainScene. Stop and
                // Destroy switch it off whatever the scene is.
                if (WorldMapManager.Instance != null && API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                {
                    WorldMapManager.Instance.AllowMousePan(true);
                }
                mPanel = Helper.GUI.ShowPanelLow<MainPanel>(varStore, true);
                ShowGuide();

                // Each panel event added here has a matching RemoveEventListener in Stop with the
                // same handler reference. When a button is added, both lists need the new line.
                mPanel.AddEventListener(MainPanel.SELECT_MARCH_HANDLE, SendMarchPos);
                mPanel.AddEventListener(MainPanel.CLICK_MIP_MAP, OpenWorldMap);
                mPanel.AddEventListener(MainPanel.GOTO_CITY_POS, SelectCity);
                mPanel.AddEventListener(MainPanel.OPEN_GM, OpenGm);
                mPanel.AddEventListener(MainPanel.RETREAT_MARCH, RetreatMarch);
                mPanel.AddEventListener(MainPanel.CLICK_MAIL, ClickMail);
                mPanel.AddEventListener(MainPanel.CLICK_BAG, ClickBag);
                mPanel.AddEventListener(MainPanel.CLICK_INNER_BAG, OnClickInnerBag);
                mPanel.AddEventListener(MainPanel.CLICK_TASK, OnClickTask);
                mPanel.AddEventListener(MainPanel.CLICK_ALLIANCE, ClickAlliance);
                mPanel.AddEventListener(MainPanel.CLICK_CITY, ClickMainCity);
                mPanel.AddEventListener(MainPanel.CLICK_REPORT, ClickReport);
                mPanel.AddEventListener(MainPanel.CLICK_INNER_GM, ClickInnerGM);
                mPanel.AddEventListener(MainPanel.CLICK_INNER_CITY, ClickInnerCity);
                mPanel.AddEventListener(MainPanel.CLICK_CHAT, OnClickChat);
                mPanel.AddEventListener(MainPanel.QUERY_FIGHT, QueryFight);
                mPanel.AddEventListener(MainPanel.CLICK_ARMY, OnClickArmy);
                mPanel.AddEventListener(MainPanel.CLICK_Trend, OnClickTrend);
                mPanel.AddEventListener(MainPanel.CLICK_RANK, OnClickRank);
                mPanel.AddEventListener(MainPanel.CLICK_LandInfo, OpenLandInfo);
                mPanel.AddEventListener(MainPanel.CLICK_ResInfo, OpenResInfo);
                mPanel.AddEventListener(MainPanel.CLICK_SHOP, OnClickShopHandler);
                mPanel.AddEventListener(MainPanel.CLICK_ACTIVITY, ClickActivity);
                mPanel.AddEventListener(MainPanel.CLICK_LOGIN_ACTIVITY, ClickLoginActivity);
                mPanel.AddEventListener(MainPanel.CLICK_AMERICA_TREASURE, OnClickAmericaTreasure);
                mPanel.AddEventListener(MainPanel.CLICK_OCEANIA_TREASURE, OnClickOceaniaTreasure);
                mPanel.AddEventListener(MainPanel.CLICK_ARMY_CNT_ACTIVITY, ClickArmyCntActivity);
                mPanel.AddEventListener(MainPanel.CLICK_ARENA, ClickArena);
                mPanel.AddEventListener(MainPanel.CLICK_SENEVNLOGIN, ClickSevenLogin);
                mPanel.AddEventListener(MainPanel.CLICK_OTHERTASK, ClickOtherTask);
                mPanel.AddEventListener(MainPanel.CLICK_BINDPHONE, ClickBindPhone);
                mPanel.AddEventListener(MainPanel.CLICK_WELFARE, ClickWelfare);
                mPanel.AddEventListener(MainPanel.CLICK_ALLIANCEACTIVITY, ClickAllianceActivity);
                mPanel.AddEventListener(MainPanel.CLICK_GROWTHBUTTON, ClickGrowthBtnClick);
                mPanel.AddEventListener(MainPanel.CLICK_Blue_Diamond, ClickBlueDiamond);
                mPanel.AddEventListener(MainPanel.CLICK_QQ_Welfare, ClickQQWelfare);
                mPanel.AddEventListener(MainPanel.CLICK_INTRADUCTION, ClickIntraduction);                
                mPanel.AddEventListener(MainPanel.CLICK_SEARCH, ClickSearchBtn);
                mPanel.AddEventListener(MainPanel.CLICK_RUINS_BATTLE, ClickRuinsBattleBtn);
                mPanel.AddEventListener(MainPanel.CLICK_FACEBOOK, ClickFaceBook);



                // AlertFlag is bound on each Start and unbound in Stop, unlike the bindings made
                // in Create. The calls that follow run in this order: OnPanelShow refreshes
                // prestige and tasks and does the one-time setup, OnAlertFlag updates an effect
                // that already exists, ShowReSelectRegion may open the city panel, and
                // OnCreateBeAttackEffect builds the effect on the first Start.
                API.Role.BindProp("AlertFlag", OnAlertFlag);
                OnPanelShow();
                OnAlertFlag();
                ShowReSelectRegion();
                OnCreateBeAttackEffect();
                return true;
            }
            return false;
        }
        public override bool Stop()
        {
            LogHelper.Log("MainPanelService.Stop 1, \tCurSceneType: " + API.Scene.CurSceneType);
            // Cleanup runs only when the base Stop succeeds. The panel is hidden in both branches,
            // so a failed base Stop still hides MainPanel but keeps the listeners and the
            // AlertFlag binding, and it returns false.
            if (base.Stop())
            {
                LogHelper.Log("MainPanelService.Stop 2, \tCurSceneType: " + API.Scene.CurSceneType);
                if (WorldMapManager.Instance != null)
                {
                    WorldMapManager.Instance.AllowMousePan(false);
                }
                API.Role.UnBindProp("AlertFlag", OnAlertFlag);
                // The panel reference is kept here; only Destroy clears it.
                if (mPanel != null)
                {
                    LogHelper.Log("MainPanelService.Stop 3, \tCurSceneType: " + API.Scene.CurSceneType);
                    mPanel.RemoveEventListener(MainPanel.SELECT_MARCH_HANDLE, SendMarchPos);
                    mPanel.RemoveEventListener(MainPanel.CLICK_MIP_MAP, OpenWorldMap);
                    mPanel.RemoveEventListener(MainPanel.GOTO_CITY_POS, SelectCity);
                    mPanel.RemoveEventListener(MainPanel.OPEN_GM, OpenGm);
                    mPanel.RemoveEventListener(MainPanel.RETREAT_MARCH, RetreatMarch);
                    mPanel.RemoveEventListener(MainPanel.CLICK_MAIL, ClickMail);
                    mPanel.RemoveEventListener(MainPanel.CLICK_BAG, ClickBag);
                    mPanel.RemoveEventListener(MainPanel.CLICK_INNER_BAG, OnClickInnerBag);
                    mPanel.RemoveEventListener(MainPanel.CLICK_TASK, OnClickTask);
                    mPanel.RemoveEventListener(MainPanel.CLICK_ALLIANCE, ClickAlliance);
                    mPanel.RemoveEventListener(MainPanel.CLICK_CITY, ClickMainCity);
                    mPanel.RemoveEventListener(MainPanel.CLICK_REPORT, ClickReport);
                    mPanel.RemoveEventListener(MainPanel.CLICK_INNER_GM, ClickInnerGM);
                    mPanel.RemoveEventListener(MainPanel.CLICK_INNER_CITY, ClickInnerCity);
                    mPanel.RemoveEventListener(MainPanel.CLICK_CHAT, OnClickChat);
                    mPanel.RemoveEventListener(MainPanel.QUERY_FIGHT, QueryFight);
                    mPanel.RemoveEventListener(MainPanel.CLICK_ARMY, OnClickArmy);
                    mPanel.RemoveEventListener(MainPanel.CLICK_Trend, OnClickTrend);
                    mPanel.RemoveEventListener(MainPanel.CLICK_RANK, OnClickRank);
                    mPanel.RemoveEventListener(MainPanel.CLICK_LandInfo, OpenLandInfo);
                    mPanel.RemoveEventListener(MainPanel.CLICK_ResInfo, OpenResInfo);
                    mPanel.RemoveEventListener(MainPanel.CLICK_SHOP, OnClickShopHandler);
                    mPanel.RemoveEventListener(MainPanel.CLICK_ACTIVITY, ClickActivity);
                    mPanel.RemoveEventListener(MainPanel.CLICK_LOGIN_ACTIVITY, ClickLoginActivity);
                    mPanel.RemoveEventListener(MainPanel.CLICK_AMERICA_TREASURE, OnClickAmericaTreasure);
                    mPanel.RemoveEventListener(MainPanel.CLICK_OCEANIA_TREASURE, OnClickOceaniaTreasure);
                    mPanel.RemoveEventListener(MainPanel.CLICK_ARMY_CNT_ACTIVITY, ClickArmyCntActivity);
                    mPanel.RemoveEventListener(MainPanel.CLICK_ARENA, ClickArena);
                    mPanel.RemoveEventListener(MainPanel.CLICK_OTHERTASK, ClickOtherTask);
                    mPanel.RemoveEventListener(MainPanel.CLICK_SENEVNLOGIN, ClickSevenLogin);
                    mPanel.RemoveEventListener(MainPanel.CLICK_BINDPHONE, ClickBindPhone);
                    mPanel.RemoveEventListener(MainPanel.CLICK_WELFARE, ClickWelfare);
                    mPanel.RemoveEventListener(MainPanel.CLICK_ALLIANCEACTIVITY, ClickAllianceActivity);
                    mPanel.RemoveEventListener(MainPanel.CLICK_GROWTHBUTTON, ClickGrowthBtnClick);                    
                    mPanel.RemoveEventListener(MainPanel.CLICK_SEARCH, ClickSearchBtn);
                    mPanel.RemoveEventListener(MainPanel.CLICK_RUINS_BATTLE, ClickRuinsBattleBtn);
                    mPanel.RemoveEventListener(MainPanel.CLICK_FACEBOOK, ClickFaceBook);
                    mPanel.RemoveEventListener(MainPanel.CLICK_Blue_Diamond, ClickBlueDiamond);
                    mPanel.RemoveEventListener(MainPanel.CLICK_QQ_Welfare, ClickQQWelfare);
                    mPanel.RemoveEventListener(MainPanel.CLICK_INTRADUCTION, ClickIntraduction);
                }
                LogHelper.Log("MainPanelService.Stop 4, \tCurSceneType: " + API.Scene.CurSceneType);
                Helper.GUI.HidePanel<MainPanel>();
                LogHelper.Log("MainPanelService.Stop 5, \tCurSceneType: " + API.Scene.CurSceneType);
                return true;
            }
            Helper.GUI.HidePanel<MainPanel>();
            LogHelper.Log("MainPanelService.Stop A, \tCurSceneType: " + API.Scene.CurSceneType);
            return false;
        }

        public override bool Destroy()
        {
            LogHelper.Log("MainPanelService.Destroy, \tCurSceneType: " + API.Scene.CurSceneType);
            // Removes everything added in Create plus the Prestige and IsInRuins bindings from
            // OnPanelShow, then destroys the panel. It resets isFirstHandlerShow so the next
            // Create and Start bind those properties again. Destroy does not call Stop, so the
            // panel listeners and the AlertFlag binding are removed only if Stop ran first, as it
            // does in Reset.
            if (base.Destroy())
            {
                if (WorldMapManager.Instance != null)
                {
                    WorldMapManager.Instance.AllowMousePan(false);
                }
                API.Role.UnBindProp("Prestige", OnPrestigeChange);
                API.Role.UnBindProp("IsInRuins", GetShowTask);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnSceneHandler);
                isFirstHandlerShow = true;
                API.Event.Remove(EventDefine.March_Create, OnMarchChangeHandler);
                API.Event.Remove(EventDefine.March_Destroy, OnMarchDeleteHandler);
                API.Event.Remove(EventDefine.March_Update, OnMarchChangeHandler);
                API.Event.Remove(EventDefine.March_UpdateUI, OnMarchChangeHandler);
                API.Event.Remove(EventDefine.ArmyInfoDataView_Change, OnArmyChangeHandler);
                API.Event.Remove(EventDefine.Reserved_Message_Define_18, OnAutoArmyChangeHandler);
                API.Event.Remove(EventDefine.Main_RedTipper, OnRedTipper);
                API.Event.Remove(EventDefine.CityRecord_Change, OnCityRecordChange);
                API.Event.Remove(EventDefine.ResourceRecord_Change, OnResourceRecordChange);
                API.Event.Remove(EventDefine.ArmyPos_Create, OnDefendChangeHandler);
                API.Event.Remove(EventDefine.ArmyPos_Destroy, OnDefendChangeHandler);

                API.Event.Remove(Civilization.Launch.Event.EventDefine.OnTaskRecordChange, OnChangeTask);
                API.Event.Remove(EventDefine.Region_State_Change, OnRegionStateChange);
                API.Event.Remove(EventDefine.Region_State_All_Change, OnRegionStatesChange);
                API.Event.Remove(EventDefine.CapitalRecord_Change, OnCapitalChange);
                API.Event.Remove(EventDefine.Reserved_Message_Define_0, OnBattleAlertClrChange);
                API.Role.UnBindProp("MainCityPos", OnMainCityPosChange);
                API.Role.UnBindProp("GuildAttacted", OnGuildAttacted);
                API.Role.UnBindProp("PlayerNobility", OnNoBilityChange);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_BATTLE_RESULT, OnReportHandler);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_DYNAMIC_RES_BATTLE_RESULT, OnRscReportHandler);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_LOGIN_REWARD, OnLoginRewardHandler);
                // After this mPanel is null, so public methods that check it become no-ops until
                // the next Start.
                Helper.GUI.DestroyPanel<MainPanel>();
                mPanel = null;
                bSecretMsgFlag = false;
                // The list is emptied and dropped, and the next Create allocates a new one.
                if (mFightArmyList != null)
                {
                    mFightArmyList.Clear();
                    mFightArmyList = null;
                }
                // The effect is torn down with the service, so a later Start after a new Create
                // builds a fresh one.
                if (mBeAttackEffect != null)
                {
                    mBeAttackEffect.Destroy();
                    mBeAttackEffect = null;
                }
                return true;
            }
            return false;
        }
        public override bool Reset()
        {
            // After base.Reset succeeds, replays Stop, Destroy, Create and Start in that order.
            // Their return values are not checked, and true is returned either way.
            if (base.Reset())
            {
                Stop();
                Destroy();
                Create();
                Start();
                return true;
            }
            return false;
        }


        private void OnChangeTask(ObjectEvent oEvent)
        {
            GetShowTask();
        }

        private void GetShowTask()
        {
            // Both task infos start as null and are filled by the task data service, and the panel
            // receives them even if either stays null. Nothing happens when TaskDataService is not
            // running. This runs on task record changes, on IsInRuins changes and on every panel
            // show.
            if (API.DataService.StateRunning<TaskDataService>())
            {
                TaskDataService mTaskDataService = API.DataService.Get<TaskDataService>();
                if (mTaskDataService != null)
                {
                    Civilization.GameLogic.Xml.Serializer.TaskMainInfo mCurTaskMainInfo = null;
                    Civilization.GameLogic.Xml.Serializer.TaskMainInfo mNextTaskMainInfo = null;
                    mTaskDataService.GetShowTask(ref mCurTaskMainInfo, ref mNextTaskMainInfo);

                    if (mPanel != null)
                    {
                        mPanel.OnShowTask(mCurTaskMainInfo, mNextTaskMainInfo);
                    }
                }
            }
        }

        public void OnClearFightNoctice(FightArmyItemData item)
        {
            // List.Remove drops the first matching entry and does nothing for an item that is not
            // in the list. Either way the panel is refreshed: the fight notice is hidden when the
            // list is empty, and otherwise it is redrawn with the remaining entries. Example: with
            // two armies noticed and one cleared, the notice is redrawn with one.
            mFightArmyList.Remove(item);
            if (mFightArmyList.Count == 0)
            {
                if (mPanel != null)
                {
                    mPanel.OnHideFightArmy();
                }
            }
            else
            {
                if (mPanel != null)
                {
                    mPanel.OnFightNotice(mFightArmyList);
                }
            }
        }
        //玩家当前主城不存在，要弹出重新选择的界面
        private void ShowReSelectRegion()
        {
            // Acts only when a province has been chosen and the main city no longer exists. With
            // at least one sub city or extra city, it shows the change-city button and opens the
            // city panel. With none of either, nothing happens.
            if (API.Role != null && API.Role.IsAlreadyChooseProvince() && !API.Role.IsMainCityExist)
            {
                if (API.Role.SubCityCount != 0 || API.Role.ExtraCityCount != 0)
                {
                    ShowChangeCity(true);
                    API.UIService.Open<CityPanleService>(null);                    
                }
            }
        }

        //显示和隐藏切城按钮
        public void ShowChangeCity(bool bFalg)
        {
            // Passes through to the panel and is ignored while no panel is shown;
            // ShowMainLeftMidPart and ShowPart below follow the same rule.
            if (mPanel != null)
            {
                mPanel.ShowChangeCity(bFalg);
            }
        }
        public void ShowMainLeftMidPart()
        {
            if (mPanel != null)
            {
                mPanel.ShowMainPartByPartType(MainPanel.PartType.LeftMid);
            }
        }
        /// <summary>
        /// 显示可操作性面板-包括聊天 战异 军队 邮箱 活动 背包 成就 世界趋势等按钮
        /// </summary>     
        public void ShowPart()
        {
            if (mPanel != null)
            {
                mPanel.ShowMainPart();
            }
        }
        #region BT0305 添加界面点击事件

        private void OnClickShopHandler(BubbleEventBase bEvent)
        {
            // The shop opens only when the game config value OpenPayPanel is exactly "1". Any
            // other value, including an empty one, leaves the click without effect.
            if (API.Text.GetGameConfigString("OpenPayPanel") == "1")
            {
                API.UIService.Open<ShopPanelService>(null);
            }
        }
        private void ClickActivity(BubbleEventBase bEvent)
        {
            API.UIService.Open<OperationActivityService>(null);
        }
        private void ClickLoginActivity(BubbleEventBase bEvent)
        {
            API.UIService.Open<LoginActivityPanelService>(null);
        }
        private void OnClickAmericaTreasure(BubbleEventBase bEvent)
        {
            // Asks for confirmation first. OnClickAmericaTreasureSure, given as the box callback,
            // sends the transfer request. ClickRuinsBattleBtn also calls this with a null event,
            // which is harmless because the event is never read.
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_AmericaTreasureSure"), MessageBoxType.OK_CANCEL, OnClickAmericaTreasureSure);
        }
        private void OnClickAmericaTreasureSure(VarStore var)
        {
            API.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_TRANSFER_WW);
        }
        private void OnClickOceaniaTreasure(BubbleEventBase bEvent)
        {
            // Same confirmation flow as the other treasure, with its own text and its own transfer
            // message.
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_OceaniaTreasureSure"), MessageBoxType.OK_CANCEL, OnClickOceaniaTreasureSure);
        }
        private void OnClickIslandBattle(RuinsBattleDataService.BATTLE_MODEL_STATUS redPointType)
        {
            // Any other island status opens the alliance activity panel with a first int of 0,
            // without any confirmation.
            if (redPointType == RuinsBattleDataService.BATTLE_MODEL_STATUS.ISLAND_ENTER) //进入岛屿战
            {
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_IslandEnterSure"), MessageBoxType.OK_CANCEL, OnClickIslandBattleSure, null, null, null, string.Empty, string.Empty, "UI_IslandBattle");
            }
            else
            {
                
                VarStore var = VarStore.CreateVarStore();
                var.AddInt(0);
                API.UIService.Open<AllianceActivityPanelService>(var);
            }
        }
        private void OnClickOceaniaTreasureSure(VarStore var)
        {
            API.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_TRANSFER_TP);
        }
        private void OnClickIslandBattleSure(VarStore var)
        {
            VarStore store = VarStore.CreateVarStore();
            // The migration request carries the single int 10 as its whole payload.
            store.AddInt(10);
            API.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_CITY_MIGRATION, store);
        }
        private void OnClickIslandBattleGiveUp(VarStore var)
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(Define.ClientMsgDefine.ISLAND_MSG.CS_IS_SUB_MSG_GIVE_UP);
            API.Net.SendCustom(Define.ClientMsgDefine.ISLAND_MSG.CLIENT_CUSTOMMSG_ISLAND_SURVIVE, store);
        }
        private void ClickArmyCntActivity(BubbleEventBase bEvent)
        {
            API.UIService.Open<ArmyCntActivityService>(null);
        }
        // 点击竞技场按钮
        private void ClickArena(BubbleEventBase bEvent)
        {
            // 设置点击打开竞技场标签
            VarStore varStroe = VarStore.CreateVarStore();
            varStroe.AddInt(19);
            API.UIService.Open<OperationActivityService>(varStroe);
        }
        private void ClickSevenLogin(BubbleEventBase bEvent)
        {
            API.UIService.Open<SevenDayTaskPanelService>(null);
        }
        
        private void ClickOtherTask(BubbleEventBase bEvent)
        {
            API.UIService.Open<OtherTaskPanelService>(null);
        }
        private void ClickBindPhone(BubbleEventBase bEvent)
        {
            // With mobile still empty, the bind panel opens with no store. Otherwise the number is
            // passed as the store's first string.
            if (string.IsNullOrEmpty(mobile))
            {
                API.UIService.Open<BindPhonePanelService>();
            }
            else
            {
                VarStore varstore = VarStore.CreateVarStore();
                varstore.AddString(mobile);
                API.UIService.Open<BindPhonePanelService>(varstore);
            }
        }
        
        private void ClickWelfare(BubbleEventBase bEvent)
        {
            API.UIService.Open<WelfarePanelService>(null);
        }
        
        private void ClickAllianceActivity(BubbleEventBase bEvent)
        {
            API.UIService.Open<AllianceActivityPanelService>(null);
        }
        
        private void ClickGrowthBtnClick(Civilization.Launch.Event.BubbleEventBase bEevent)
        {
            API.UIService.Open<GrowthRewardPanelService>(null);
        }      
        
        private void ClickSearchBtn(BubbleEventBase bEvent)
        {
            // If the research panel is already running, the click calls PopRightSelecSubPanel on
            // it instead of opening a second instance.
            if (API.UIService.StateRunning<ResearchPanelService>())
            {
                API.UIService.Get<ResearchPanelService>().PopRightSelecSubPanel();
            }
            else
            {
                API.UIService.Open<ResearchPanelService>(null);
            }
        }

        private void ClickBlueDiamond(Civilization.Launch.Event.BubbleEventBase bEevent)
        {
            API.UIService.Open<BDWelfarePanelService>(null);
        }
        private void ClickQQWelfare(Civilization.Launch.Event.BubbleEventBase bEevent)
        {
            API.UIService.Open<QQWelfarePanelService>(null);
        }
        private void ClickIntraduction(BubbleEventBase bEvent)
        {
            // A null or empty IntroductionUrl only logs a warning. Otherwise the URL is wrapped in
            // a WWW object, and its url property is handed to Application.OpenURL, which opens it
            // outside the game.
            if (string.IsNullOrEmpty(Config.IntroductionUrl))
            {
                LogHelper.LogWarning("Introduction Url is nil!");
                return;
            }
            WWW www = new WWW(Config.IntroductionUrl);
            Application.OpenURL(www.url);
        }




        private void ClickRuinsBattleBtn(Civilization.Launch.Event.BubbleEventBase bEevent)
        {
            // Dispatches on mRuinStatus. RUINS_BEGIN and RUINS_PREPARE open the activity panel
            // with a first int of 17. BATTLE opens HelpEra1PanelService. AMERICA_BEGIN and
            // OCEANIA_BEGIN reuse the treasure confirmations. Statuses from ISLAND_BEGIN to
            // ISLAND_END go to OnClickIslandBattle. Any other status, or a missing data service,
            // does nothing.
            RuinsBattleDataService mRuinsBattleDataService = API.DataService.Get<RuinsBattleDataService>();
            if (mRuinsBattleDataService != null)
            {
                RuinsBattleDataService.BATTLE_MODEL_STATUS redPointType = mRuinsBattleDataService.mRuinStatus;
                if(redPointType == RuinsBattleDataService.BATTLE_MODEL_STATUS.RUINS_BEGIN || redPointType == RuinsBattleDataService.BATTLE_MODEL_STATUS.RUINS_PREPARE)
                {
                    VarStore varStroe = VarStore.CreateVarStore();
                    varStroe.AddInt(17);
                    API.UIService.Open<Civilization.GameLogic.Service.OperationActivityService>(varStroe);
                }
                else if(redPointType == RuinsBattleDataService.BATTLE_MODEL_STATUS.BATTLE)
                {
                    API.UIService.Open<HelpEra1PanelService>(null);
                }
                else if(redPointType == RuinsBattleDataService.BATTLE_MODEL_STATUS.AMERICA_BEGIN)
                {
                    OnClickAmericaTreasure(null);
                }
                else if (redPointType == RuinsBattleDataService.BATTLE_MODEL_STATUS.OCEANIA_BEGIN)
                {
                    OnClickOceaniaTreasure(null);
                }
                else if(redPointType >= RuinsBattleDataService.BATTLE_MODEL_STATUS.ISLAND_BEGIN && redPointType <= RuinsBattleDataService.BATTLE_MODEL_STATUS.ISLAND_END)
                {
                    OnClickIslandBattle(redPointType);
                }

            }
        }
        private void ClickFaceBook(BubbleEventBase bEvent)
        {
            API.UIService.Open<FacebookSharePanelService>();
        }

        #endregion
        private void OnAlertFlag()
        {
            // Does nothing until the effect exists, which happens on the first Start. After that,
            // each AlertFlag change redraws it.
            if (mBeAttackEffect != null)
            {
                mBeAttackEffect.DisplayEffect(API.Role.AlertFlag);
            }
        }
        private void OpenLandInfo(BubbleEventBase bEvent)
        {
            // OpenLandInfo and OpenResInfo send the same store, a single int 0, to the same panel.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(0);
            API.UIService.Open<PlayerResInfoPanelService>(varStore);
        }
        private void OpenResInfo(BubbleEventBase bEvent)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(0);
            API.UIService.Open<PlayerResInfoPanelService>(varStore);
        }
        private void OnClickRank(BubbleEventBase bEvent)
        {
            API.UIService.Open<RankPanelService>(null);
        }
        private void OnClickArmy(BubbleEventBase bEvent)
        {
            API.UIService.Open<ArmyPanelService>(null);
        }
        private void OnClickTrend(BubbleEventBase bEvent)
        {
            // The world trend panel is blocked while a guide is active. When the guide service is
            // not running, the panel opens normally.
            if (API.DataService.StateRunning<GuideDataService>())
            {
                GuideDataService mGuideDataService = API.DataService.Get<GuideDataService>();
                if (mGuideDataService != null && mGuideDataService.HasGuide())
                {
                    return;
                }
            }
            API.UIService.Open<WorldTrendPanelService>(null);
        }
        private void QueryFight(BubbleEventBase bEvent)
        {
            // Only a BubbleEvent that carries data opens the war panel, and that data is passed on
            // unchanged. SendMarchPos and SelectCity below forward their data the same way, as
            // game events.
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                API.UIService.Open<AllianceWarPanelService>(bubbleEvent.data);
            }
        }
        private void OnAutoArmyChangeHandler(ObjectEvent oEvent)
        {
            if (mPanel != null)
            {
                mPanel.UpdateRereatHandler(null);
            }
        }
        private void OnArmyChangeHandler(ObjectEvent oEvent)
        {
            // Entry 0 of the data is the view mode and entry 1 the ArmyInfo. Both UPDATEVIEWOBJ
            // and REMOVEOBJ refresh the retreat view for that army, only UPDATEVIEWOBJ can add to
            // mFightArmyList, and other modes are ignored.
            if (oEvent != null && oEvent.data != null)
            {
                ViewMode viewMode = (ViewMode)oEvent.data.GetInt(0);
                if (viewMode == ViewMode.UPDATEVIEWOBJ)
                {
                    ArmyInfo mArmyInfo = oEvent.data.GetObject(1) as ArmyInfo;
                    if (mPanel != null && mArmyInfo != null)
                    {
                        mPanel.UpdateRereatHandler(mArmyInfo);
                    }
                    // An army that goes into a fight is noticed, with its return tile, until it is
                    // chosen from the notice panel.
                    if (mArmyInfo != null && mArmyInfo.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_FIGHT && !mFightArmyList.Exists(item => item.armyInfo.strUID == mArmyInfo.strUID))
                    {
                        // Because of the strUID check, repeated updates for an army already in the
                        // list neither add a second entry nor refresh its stored return position.
                        // The panel is told only when an entry is actually added.
                        mFightArmyList.Add(new FightArmyItemData(mArmyInfo, mArmyInfo.nReturnX, mArmyInfo.nReturnY));
                        if (mPanel != null)
                        {
                            mPanel.OnFightNotice(mFightArmyList);
                        }
                    }
                }
                else if (viewMode == ViewMode.REMOVEOBJ)
                {
                    ArmyInfo mArmyInfo = oEvent.data.GetObject(1) as ArmyInfo;
                    if (mPanel != null && mArmyInfo != null)
                    {
                        mPanel.UpdateRereatHandler(mArmyInfo);
                    }
                }
            }
        }
        private void OnClickChat(BubbleEventBase bEvent)
        {
            API.UIService.Open<ChatPanelService>(null);
            bSecretMsgFlag = false;
        }
        private void SendMarchPos(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                API.Event.Send(EventDefine.March_GotoPos, bubbleEvent.data);
            }
        }
        private void OpenWorldMap(BubbleEventBase bEvents)
        {
            API.UIService.Open<WorldMapPanelService>(null);
        }
        private void SelectCity(BubbleEventBase eve)
        {
            Civilization.Launch.Event.BubbleEvent be = eve as Civilization.Launch.Event.BubbleEvent;
            if (be != null && be.data != null)
            {
                API.Event.Send(EventDefine.WorldMap_GotoCityByPos, be.data);
            }
        }
        void OpenGm(BubbleEventBase bEvent)
        {
            API.UIService.Open<GMPanelService>(null);
        }
        private void RetreatMarch(BubbleEventBase bEvent)
        {
            // Entry 0 must be a RetreatInfoCellData; anything else is ignored.
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                VarStore store = bubbleEvent.data;
                RetreatInfoCellData data = store.GetObject(0) as RetreatInfoCellData;
                if (data != null)
                {
                    // Own marches come as SELF, own armies standing on tiles as MINE.
                    if (data.relation == MarchInfo.Relation.REL_TYPE_SELF || data.relation == MarchInfo.Relation.REL_TYPE_MINE)
                    {
                        // A store with more than one entry sends ALLIANCE_AID with only the army
                        // UID. A single entry sends ALLIANCE_REQUEST with the UID, a literal 1,
                        // the end position and then the start position. Coordinates are cast to
                        // int, which truncates toward zero, so 12.9 becomes 12.
                        if (store.GetCount() > 1)
                        {
                            VarStore newStore = VarStore.CreateVarStore();
                            newStore.AddInt((int)ALLIANCE.ALLIANCE_AID);
                            newStore.AddString(data.strArmyUID);
                            API.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, newStore);
                        }
                        else
                        {
                            VarStore newStore = VarStore.CreateVarStore();
                            newStore.AddInt((int)ALLIANCE.ALLIANCE_REQUEST);
                            newStore.AddString(data.strArmyUID);
                            newStore.AddInt(1);
                            newStore.AddInt((int)data.verEndPos.x);
                            newStore.AddInt((int)data.verEndPos.y);
                            newStore.AddInt((int)data.verStartPos.x);
                            newStore.AddInt((int)data.verStartPos.y);
                            API.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, newStore);
                        }
                    }
                    else
                    {
                        // For armies of others nothing is sent; the role info panel opens with the
                        // player and alliance names and the start position.
                        VarStore newStore = VarStore.CreateVarStore();
                        newStore.AddInt((int)ALLIANCE.ALLIANCE_APPLY);
                        newStore.AddString(data.playerName);
                        newStore.AddString(data.allianceName);
                        newStore.AddInt((int)data.verStartPos.x);
                        newStore.AddInt((int)data.verStartPos.y);
                        API.UIService.Open<RoleInfoPanelService>(newStore);
                    }
                }
            }
        }
        private void ClickMail(BubbleEventBase eve)
        {
            API.UIService.Open<MailPanelService>(null);
        }
        /// <summary>
        /// 打开背包
        /// </summary>
        /// <param name="eve"></param>
        private void ClickBag(BubbleEventBase eve)
        {
            // Opens the hero cards panel with ints 0 and 0. OnClickInnerBag opens the same panel
            // with 1 and 0, so only the first int tells the two buttons apart.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(0);
            varStore.AddInt(0);
            API.UIService.Open<HeroCardsPanelService>(varStore);
        }
        /// <summary>
        /// 打开内政
        /// </summary>
        /// <param name="eve"></param>
        private void OnClickInnerBag(BubbleEventBase eve)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(1);
            varStore.AddInt(0);
            API.UIService.Open<HeroCardsPanelService>(varStore);
        }
        private void OnClickTask(BubbleEventBase eve)
        {
            // Only a BubbleEvent reaches the task panel, and its data, which may be null, is
            // passed on as it is.
            if (eve != null)
            {
                BubbleEvent mBubbleEvent = eve as BubbleEvent;
                if (mBubbleEvent != null)
                {
                    API.UIService.Open<TaskPanelService>(mBubbleEvent.data);
                }
            }
        }
        private void ClickAlliance(BubbleEventBase eve)
        {
            //本次联盟打开判断放在服务器
            if (API.DataService.StateRunning<AllianceService>())
            {
                // Nothing happens when AllianceService is not running.
                API.DataService.Get<AllianceService>().LaunchPanelService(false);
            }
        }

        /// <summary>
        /// 跳转到主城城堡
        /// </summary>
        /// <param name="eve"></param>
        private void ClickMainCity(BubbleEventBase eve)
        {
            // With a main city UID, the castle position is parsed from the MainCityCastlePos
            // config string and the city scene is entered there. With a null or empty UID, the
            // city panel opens instead and a warning is logged.
            if (!string.IsNullOrEmpty(API.Role.MainCityUID))
            {
                Vector3 castlePos = API.StringHelper.ParseVector3(API.Text.GetGameConfigString(Define.GameConfigDefine.MainCityCastlePos));
                API.CommonUI.GotoCityScene(API.Role.MainCityUID, true, castlePos, null, null);
            }
            else
            {
                API.UIService.Open<CityPanleService>(null);

                LogHelper.LogWarning("API.Role.MainCityUID is null ");
            }
        }
        private void ClickReport(BubbleEventBase eve)
        {
            FightTurnSceneData mData = new FightTurnSceneData(FightTurnSceneData.OpenType.ReportPanel, ReportFrom.MainPanel);
            VarStore mVarStore = VarStore.CreateVarStore();
            mVarStore.AddObject(mData);
            API.UIService.Open<BattleReportPanelService>(mVarStore);
        }
        private void ClickInnerGM(BubbleEventBase eve)
        {
            API.UIService.Open<GMPanelService>(null);
        }

        private void ClickInnerCity(BubbleEventBase eve)
        {
            // Looks the city up by the main city data service's strCityUID and falls back to
            // CityInfoService.MainCity. If a city is found, the world scene is entered at its
            // position; otherwise the city panel opens. When MainCityDataService is not running,
            // neither happens and only the march step below runs.
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mMainCityDataService = API.DataService.Get<MainCityDataService>();
                if (mMainCityDataService != null)
                {
                    City mCity = GetCity(mMainCityDataService.strCityUID);
                    if (mCity == null)
                    {
                        if (API.DataService.StateRunning<CityInfoService>())
                            mCity = API.DataService.Get<CityInfoService>().MainCity;
                    }
                    if (mCity != null)
                    {
                        API.CommonUI.GotoWorldScene(mCity.nPosX, mCity.nPosY);
                    }
                    else
                    {
                        API.UIService.Open<CityPanleService>(null);
                    }
                }

            }
            //-【进入/退出回内政】返回空城时，大地图部队动画播放不完整
            if (API.SceneService.StateRunning<WorldSceneService>())
            {
                // Runs on every click, whether or not the world scene was entered above, as long
                // as WorldSceneService is running.
                MarchLogic mWorldMarch = API.SceneService.Get<WorldSceneService>().mWorldMarch;
                if (mWorldMarch != null)
                {
                    mWorldMarch.mbDelayCreateMarch = true;
                }
            }
        }

        private City GetCity(string strUID)
        {
            // Null when CityInfoService is not running or has no city with that UID.
            if (API.DataService.StateRunning<CityInfoService>())
            {
                CityInfoService mCityInfoService = API.DataService.Get<CityInfoService>();
                if (mCityInfoService != null)
                {
                    return mCityInfoService.GetCityByUID(strUID);
                }
            }
            return null;
        }
        private void OnPanelShow()
        {
            // Prestige is refreshed on every show. The first show after Create adds the Prestige
            // and IsInRuins bindings. The first show since the class was loaded registers
            // OnSceneHandler before SendMapVersionRequest goes out, so the reply has a listener.
            // Tasks are refreshed last.
            OnPrestigeChange();
            if (isFirstHandlerShow)
            {
                API.Role.BindProp("Prestige", OnPrestigeChange, true);
                API.Role.BindProp("IsInRuins", GetShowTask);
                isFirstHandlerShow = false;

                if (mblIsFirstEnterScene)
                {
                    API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnSceneHandler);
                    SendMapVersionRequest();
                    mblIsFirstEnterScene = false;
                }
            }
            GetShowTask();
        }
        
        private void OnSceneHandler(Civilization.Core.Var.VarStore args)
        {
            // Reads from index 2: the sub type, then, for a version reply, three name/value pairs
            // in the order area data, region class and map data. Only the three int values are
            // passed on. The last read uses index without incrementing because nothing follows it.
            // Other sub types are ignored.
            int index = 2;
            Civilization.GameLogic.Net.Base.ANCIENTKINGDOM ancientkingdom = (Civilization.GameLogic.Net.Base.ANCIENTKINGDOM)args.GetInt(index++);
            if (ancientkingdom == Civilization.GameLogic.Net.Base.ANCIENTKINGDOM.ANCIENTKINGDOM_VERSION_REP)
            {
                string mAreadataVersion = args.GetString(index++);
                int mAreadataVersionValue = args.GetInt(index++);
                string mRegionclassVersion = args.GetString(index++);
                int mRegionclassVersionValue = args.GetInt(index++);
                string mMapdataVersion = args.GetString(index++);
                int mMapdataVersionValue = args.GetInt(index);
                CompereMapDataVersion(mAreadataVersionValue, mRegionclassVersionValue, mMapdataVersionValue);
            }
        }

        private void CompereMapDataVersion(int fAreaVersion, int fRegionclassVersion, int fMapdataVersion)
        {
            // The server's three values must all be equal before any is compared with the client.
            // (5,5,5) checks each against MapResInitManager and logs one error per mismatch, while
            // (5,5,6) logs a single error and skips the per-table checks. Only logging happens;
            // nothing is blocked or changed.
            if (fAreaVersion == fRegionclassVersion && fAreaVersion == fMapdataVersion && fMapdataVersion == fRegionclassVersion)
            {
                if (fAreaVersion != MapResInitManager.INSTANCE.AreadataVersion)
                { 
                   
                    LogHelper.LogError("client vs server CompereMapDataVersion() cs version error!!!! server fAreaVersion:"
                               + fAreaVersion + "|client API.MapResInit.AreadataVersion:" + MapResInitManager.INSTANCE.AreadataVersion);
                }

                if (fRegionclassVersion != MapResInitManager.INSTANCE.RegionclassVersion)
                {
                    LogHelper.LogError("client vs server  CompereMapDataVersion() cs version error!!!! server fRegionclassVersion:"
                                + fRegionclassVersion + "|client API.MapResInit.RegionclassVersion:" + MapResInitManager.INSTANCE.RegionclassVersion);
                }

                if (fMapdataVersion != MapResInitManager.INSTANCE.MapdataVersion)
                {
                    LogHelper.LogError("client vs server CompereMapDataVersion() cs version error!!!! server fMapdataVersion:"
                                + fMapdataVersion + "|client API.MapResInit.MapdataVersion:" + MapResInitManager.INSTANCE.MapdataVersion);
                }
            }
            else
            {
                LogHelper.LogError("CompereMapDataVersion() server three version is error!!!! fAreaVersion:" + fAreaVersion + "|fRegionclassVersion:" + fRegionclassVersion + " |fMapdataVersion:" + fMapdataVersion);
            }
        }
        private void OnCapitalChange(ObjectEvent oEvent)
        {
            if (mPanel != null)
            {
                // Rewinds the store to position 0 so the parameterless GetObject reads the first
                // entry even if the store was read before. A wrong object type arrives as null
                // through the cast and is passed on as null. OnRegionStateChange and
                // OnResourceRecordChange do the same.
                oEvent.data.Position = 0;
                CapitalData mCapitalData = oEvent.data.GetObject() as CapitalData;
                mPanel.SetCapital(mCapitalData);
            }
        }
        private void OnBattleAlertClrChange(ObjectEvent oEvent)
        {
            // Before the first Start there is no effect, and the event is ignored.
            if (mBeAttackEffect != null)
            {
                mBeAttackEffect.Update();
            }
        }
        private void OnRegionStateChange(ObjectEvent oEvent)
        {
            if (mPanel != null)
            {
                oEvent.data.Position = 0;
                RegionState mRegionState = oEvent.data.GetObject() as RegionState;
                mPanel.SetMapRegionState(mRegionState);
            }
        }
        private void OnRegionStatesChange(ObjectEvent oEvent)
        {
            if (mPanel != null)
            {
                mPanel.SetMapRegionStates();
            }
        }
        private void OnPrestigeChange()
        {
            if (mPanel != null)
            {
                // A prestige change refreshes the panel's tile count display.
                mPanel.ShowTileCount();
            }
        }
        private void OnTileCountChange(ObjectEvent oEvent)
        {
           
        }

        private void OnReportHandler(VarStore args)
        {

        }

        public void ShowLastReport(BattleReportUnit unitData)
        {
            // A null report is ignored. Otherwise the panel resolves it, if one is shown.
            if (unitData == null)
            {
                return;
            }
            if (mPanel != null)
            {
                mPanel.ResolveReport(unitData);
            }
        }
        private void OnRscReportHandler(VarStore args)
        {
            // Reads from index 2 the result, four award ints in the order wood, stone, gold and
            // treasure, then two award id strings. Only a Win shows the reward panel, with an
            // empty item list and these values. Every other result shows nothing.
            int index = 2;
            FightResultType mFightResultType = (FightResultType)args.GetInt(index++);
            int mawardWood = args.GetInt(index++);
            int mawardStone = args.GetInt(index++);
            int mawardGold = args.GetInt(index++);
            int mawardTreasure = args.GetInt(index++);
            string mAwardID = args.GetString(index++);
            string resAwardID = args.GetString(index++);
            if (mFightResultType == FightResultType.Win)
            {
                List<AwardItemCellData> data = new List<AwardItemCellData>();
                //-【体贴】打完比赛弹出获得奖励时，资源数量显示[+600]
                API.CommonUI.ShowWorldTreasureAwardPanel(data, mawardWood, mawardStone, mawardGold, mawardTreasure, mAwardID, resAwardID);
            }

        }
        public void UpdateArmyInfo(VarStore varStore)
        {
            if (mPanel != null)
            {
                // Entry 0 must be a TileInfo, and its server coordinates are cast to int for the
                // retreat info. Nothing happens without a panel or with another object type.
                int index = 0;
                TileInfo mTileInfo = varStore.GetObject(index++) as TileInfo;
                if (mTileInfo != null)
                {
                    mPanel.ShowRetreatInfo((int)mTileInfo.ServerX, (int)mTileInfo.ServerY);
                }
            }
        }

        public void OnSelectMarchInfo(MarchInfo armyInfo)
        {
            mPanel.ShowRetreatInfo(armyInfo);
        }

        public void HideArmyInfo()
        {
            if (mPanel != null)
            {
                mPanel.HideArmyInfo();
            }
        }

        public void SetGmButtonActive(bool active)
        {
            // Besides the GM button, this sets the public isHideQQ to the opposite of active, even
            // when no panel is shown. SetQQButtonActive does not touch that field.
            if (mPanel != null)
            {
                mPanel.SetGmButtonActive(active);
            }
            isHideQQ = !active;
        }

        public void SetQQButtonActive(bool active)
        {
            if (mPanel != null)
            {
                mPanel.SetQQButtonActive(active);
            }

        }
        /// <summary>
        /// In this class it is written only by SetGmButtonActive, as the inverse of the GM button
        /// state.
        /// </summary>
        public bool isHideQQ = false;

        private void OnResourceRecordChange(ObjectEvent oEvent)
        {
            if (mPanel != null)
            {
                oEvent.data.Position = 0;
                ResourceInfo mResourceInfo = oEvent.data.GetObject() as ResourceInfo;
                mPanel.SetResourceInfo(mResourceInfo);
            }
        }
        private void OnCityRecordChange(ObjectEvent oEvent)
        {
            if (mPanel != null)
            {
                // The sub city count comes from CityInfoService, while the maximum and the extra
                // counts come from the role. The refresh is skipped when CityInfoService is not
                // running.
                if (API.DataService.StateRunning<CityInfoService>())
                {
                    mPanel.SetCityCount(API.DataService.Get<CityInfoService>().SubCityCount, API.Role.PartCityMaxCount, API.Role.ExtraCityCount, API.Role.ExtraCityMaxCount);
                }
            }
        }
        private void OnRedTipper(ObjectEvent oEvent)
        {
            if (mPanel != null)
            {
                // The whole event is handed over, so the panel itself reads which tip changed.
                mPanel.OnRedTipper(oEvent);
            }
        }
        /// <summary>
        /// 增加屯田或者出现NPC正面界面
        /// </summary>
        /// <param name="oEvent"></param>
        private void OnDefendChangeHandler(ObjectEvent oEvent)
        {
            // Both ArmyPos_Create and ArmyPos_Destroy end here and rebuild the left army grid with
            // a null argument, the same call the march handlers make.
            if (mPanel != null)
            {
                mPanel.UpdateLeftArmyGrid(null);
            }
        }
        public void UpdateArmyDeviation()
        {
            if (mPanel != null)
            {
                mPanel.UpdateArmyDeviation();
            }
        }

        public void UpdateDiscordFaceBookBtn()
        {
            if (mPanel != null)
            {
                mPanel.UpdateDiscordFaceBookBtn();
            }
        }

        private void OnMarchChangeHandler(ObjectEvent oEvent)
        {
            if (mPanel != null)
            {
                if (oEvent != null && oEvent.data != null)
                {
                    // Entry 0 must be a MarchInfo. Only self, enemy and alert-enemy marches
                    // rebuild the left army grid, and any other relation is ignored.
                    // OnMarchDeleteHandler applies the same filter for March_Destroy.
                    MarchInfo aMarchInfo = oEvent.data.GetObject(0) as MarchInfo;
                    if (aMarchInfo == null) return;
                    MarchInfo.Relation relation = aMarchInfo.relation;
                    if (relation == MarchInfo.Relation.REL_TYPE_SELF || relation == MarchInfo.Relation.REL_TYPE_ENEMY || relation == MarchInfo.Relation.REL_TYPE_ALERT_ENEMY)
                    {
                        
                        mPanel.UpdateLeftArmyGrid(null);
                    }
                }
            }
        }

        private void OnMarchDeleteHandler(ObjectEvent oEvent)
        {
            if (mPanel != null)
            {
                if (oEvent != null && oEvent.data != null)
                {
                    MarchInfo aMarchInfo = oEvent.data.GetObject(0) as MarchInfo;
                    if (aMarchInfo == null) return;
                    MarchInfo.Relation relation = aMarchInfo.relation;
                    if (relation == MarchInfo.Relation.REL_TYPE_SELF || relation == MarchInfo.Relation.REL_TYPE_ENEMY || relation == MarchInfo.Relation.REL_TYPE_ALERT_ENEMY)
                    {
                        mPanel.UpdateLeftArmyGrid(null);
                    }
                }
            }
        }

        private void OnNoBilityChange()
        {
            // Looks up the config row for the role's current nobility level. When that row has a
            // non-empty GoogleId, it asks the SDK to unlock that award. A missing serializer or
            // row does nothing.
            Civilization.Lanuch.Serializer.NobilityConfSerializer mNobilityInfoSerializer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.NobilityConfSerializer>();
            if (mNobilityInfoSerializer != null)
            {
                int mResNobility = API.Role.Nobility;                
                Civilization.Lanuch.Serializer.NobilityConfInfo mNobilityInfo = mNobilityInfoSerializer.GetNobilityInfoById(mResNobility);
                if (mNobilityInfo != null && !string.IsNullOrEmpty(mNobilityInfo.GoogleId))
                {
                    Helper.Sdk.Abroad.UnLockGoogleAward(mNobilityInfo.GoogleId);
                }
            }
        }

        /// <summary>
        /// 被攻击头像置灰隐藏，显示为点击到此
        /// </summary>
        private void OnGuildAttacted()
        {
            if (mPanel != null)
            {
                // Passes the role's current GuildAttacted value to the panel.
                mPanel.OnGuildAttacted(API.Role.GuildAttacted);
            }
        }

        private void OnMainCityPosChange()
        {
            // Bound to MainCityPos in Create, so every change of that property forces a minimap
            // update at the new position.
            ForcedUpdateMiniMap(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
        }

        public void UpdateMiniMap(int dataX, int dataY)
        {
            if (mPanel != null)
            {
                mPanel.UpdateMiniMap(dataX, dataY);
            }
        }
        private void SendMapVersionRequest()
        {
            VarStore store = VarStore.CreateVarStore();
            // Sends ALLIANCE_VERSION_REQ over the map channel. The reply comes back as
            // SERVER_CUSTOMMSG_MAP and is read by OnSceneHandler, which OnPanelShow registers
            // first.
            store.AddInt((int)ALLIANCE.ALLIANCE_VERSION_REQ);
            API.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, store);
        }

        public void ForcedUpdateMiniMap()
        {
            mPanel.ForcedUpdateMiniMap();
        }

        public void ForcedUpdateMiniMap(int posX, int posY)
        {
            mPanel.ForcedUpdateMiniMap(posX, posY);
        }

        public void SetShowState(bool bShow)
        {
            // Logs every request, then applies it only while a panel exists.
            LogHelper.Log("MainPanelService.SetShowState:" + bShow);
            if (mPanel != null)
            {
                mPanel.SetShowState(bShow);
            }
        }
        public void UpdateScreenResolution()
        {
            if (mPanel != null)
            {
                mPanel.UpdateScreenResolution();
            }
        }

        public int GetOrderInLayer()
        {
            // Returns the panel's Deep value, or 0 when no panel has been shown or it has been
            // destroyed.
            if (mPanel != null)
            {
                return mPanel.Deep;
            }
            return 0;
        }
    }
}
