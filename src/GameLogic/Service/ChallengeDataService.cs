/*
 * Keeps the client's view of inner-city challenges and reacts to challenge battles. Six record
 * objects are made in Create, queried from the server in Start, cleared in Stop and destroyed in
 * Destroy, while config tables are loaded lazily through cached serializer properties. Two custom
 * server channels come in through OnChallengeMsg and OnInnerCityFightHanlder: the first creates,
 * moves or removes challenge armies in the main-city scene when the message's city UID matches the
 * current city; the second decides whether to fetch a report, show rewards or tell the server the
 * replay was skipped. New personal reports and incoming battle details can open the battle
 * overview, or build a positional argument list for a replay. Public methods let UI code query
 * challenge state, open the panel for a challenge type, and send challenge or skip requests.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;
using Civilization.Logic.InnerCity;
using Helper = Civilization.Core.Helpers.Helper;
using Civilization.GameLogic.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Delegate;
using Civilization.Core.Net;
using Civilization.GameLogic.ServerData;
using City = Civilization.GameLogic.ServerData.City;
using Civilization.GameLogic.UI;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Lifecycle order matters: Create must run before Start, because Start calls QueryData on
    /// records without null checks, and Reset relies on Stop and Start being callable again on the
    /// same records.
    /// </summary>
    public class ChallengeDataService : BaseService
    {
        /// <summary>
        /// Sub-command codes sent as the first int of CLIENT_CUSTOMMSG_CHALLENGE by TryChallenge
        /// and TrySkipChallenge; JUMP_OVER is also the first int of the delayed-reward message sent
        /// from OnInnerCityFightHanlder.
        /// </summary>
        public enum CS_CHALLENGE_MSG
        {
            CS_CHALLENGE_MSG_CHALLENGE =1, //挑战
            CS_CHALLENGE_MSG_JUMP_OVER =2,//跳过战斗
            CS_CHALLENGE_MSG_CHALLENGE_TWO =3,//再次打
        };

        /// <summary>
        /// Sub-command codes the server puts at offset 2 of SERVER_CUSTOMMSG_CHALLENGE;
        /// OnChallengeMsg branches on them, and each code has its own layout for the fields that
        /// follow.
        /// </summary>
        public enum SC_CHALLENGE_MSG
        {
            SC_CHALLENGE_MSG_CHALLENGE_OVER   = 1,  //挑战结束
            SC_CHALLENGE_MSG_MARCH            = 2,  //行军
            SC_CHALLENGE_MSG_RETURN           = 3,  //行军返回
            SC_CHALLENGE_MSG_OPEN             = 4,  //开启
            SC_CHALLENGE_MSG_JUMP_OVER        = 5,  //跳过战斗
        }

        /// <summary>
        /// First field of the inner-fight message; only INNER_FIGHT_INSIGHT leads to any action in
        /// OnInnerCityFightHanlder, and fights out of sight are ignored.
        /// </summary>
        private enum INNER_FIGHT_VIEW
        {
            INNER_FIGHT_INSIGHT = 1, // 在视野里的战斗
            INNER_FIGHT_OUTSIGHT = 2,// 不在视野里的战斗
        }

        public enum S2C_DELAYPULLINFO
        {
            S2C_DELAY_BATTLE_PULL_FIGHT_INFO = 1, // 挑战刷兵回调
        }

        /// <summary>
        /// The six records below are public and shared with other code. They stay null until Create
        /// succeeds, are refilled by QueryData in Start, and are emptied by Clear in Stop.
        /// </summary>
        public ChallengeRewardRecord challengeRewardRecord;
        public ChallengeRecord challengeRecord;
        /// <summary>
        /// Backs newFormationChallengeData, GetNewFormationChallengeData and the
        /// CHALLENGE_FORMATION_NEW branches of HasChallenge, OpenChallenge and
        /// GetChallengeMarchData.
        /// </summary>
        public NewFormationChallengeRecord newFormationChallengeRecord;
        /// <summary>
        /// Backs rankChallengeData, GetRankChallengeData and the CHALLENGE_FORMATION_RANK branches.
        /// </summary>
        public RankChallengeRecord rankChallengeRecord;
        public RankChalRewardRecord rankChaRewardRecord;
        public NewFormationChallengeGuardRecord newFormationChallengeGuardRecord;


        /// <summary>
        /// Reloads the table whenever the cached instance is null or DataIsEmpty reports no rows,
        /// so an empty table is fetched again on the next access instead of staying cached.
        /// </summary>
        private DFormationChallengeNewSer newFormationSerializer
        {
            get
            {
                if (m_newFormationSerializer == null || m_newFormationSerializer.DataIsEmpty())
                {
                    m_newFormationSerializer = API.Serial.GetXmlSerializer<DFormationChallengeNewSer>();
                }
                return m_newFormationSerializer;
            }
        }

      
        /// <summary>
        /// Same reload-on-empty rule. This table maps a challenge type and city type to a scene
        /// LineID, and GetChallengeConfInfo and RemoveChallengeNpc read it through this property.
        /// </summary>
        private DChallengeConfSer challengeConfSerializer
        {
            get
            {
                if (m_challengeConfSerializer == null || m_challengeConfSerializer.DataIsEmpty())
                {
                    m_challengeConfSerializer = API.Serial.GetXmlSerializer<DChallengeConfSer>();
                }
                return m_challengeConfSerializer;
            }
        }

        /// <summary>
        /// Unlike the two XML tables above, this one and the two below are cached on the first
        /// non-null result and are not fetched again if they hold no data.
        /// </summary>
        private FormationChallengeSerializer formationSerializer
        {
            get
            {
                if (m_formationSerializer == null)
                {
                    m_formationSerializer = API.Serial.GetSerializer<FormationChallengeSerializer>();
                }
                return m_formationSerializer;
            }
        }
        private EliteChallengeSerializer eliteSerializer
        {
            get
            {
                if (m_eliteSerializer == null)
                {
                    m_eliteSerializer = API.Serial.GetSerializer<EliteChallengeSerializer>();
                }
                return m_eliteSerializer;
            }
        }

        private GeneralChallengeSerializer generalSerializer
        {
            get
            {
                if (m_generalSerializer == null)
                {
                    m_generalSerializer = API.Serial.GetSerializer<GeneralChallengeSerializer>();
                }
                return m_generalSerializer;
            }
        }


        /// <summary>
        /// Null when the record does not exist yet, for example before Create; otherwise the
        /// record's live list, not a copy made here.
        /// </summary>
        public List<NewFormationChallengeData> newFormationChallengeData
        {
            get
            {
                if (newFormationChallengeRecord == null)
                {
                    return null;
                }
                return newFormationChallengeRecord.Data;
            }
        }

        public List<RankChallengeData> rankChallengeData
        {
            get
            {
                if (rankChallengeRecord == null)
                {
                    return null;
                }
                return rankChallengeRecord.Data;
            }
        }

        public List<RankChalRewardData> rankChalRewardData
        {
            get
            {
                if (rankChallengeRecord == null)
                {
                    return null;
                }
                return rankChaRewardRecord.Data;
            }
        }

        /// <summary>
        /// Written only by SaveTempNewChallengeEnemyArmy and reset to 0 in Create.
        /// </summary>
        public int NewNpcArmyID
        {
            get;
            private set;
        }

        /// <summary>
        /// Copies the NPC army ID of the first new-formation entry. When the list is null or empty
        /// the method returns early and the earlier value, possibly from a previous challenge, is
        /// kept.
        /// </summary>
        public void SaveTempNewChallengeEnemyArmy()
        {
            if (newFormationChallengeData == null || newFormationChallengeData.Count < 1)
            {
                return;
            }

            NewNpcArmyID = newFormationChallengeData[0].NPCArmyID;
        }


        /// <summary>
        /// Written only by SaveTemRankChallengeEnemyArmy and reset to 0 in Create.
        /// </summary>
        public int RankChaNpcArmyID
        {
            get;
            private set;
        }

        /// <summary>
        /// Same as the method above but for the rank challenge list: it takes entry 0's NPCArmyID
        /// and leaves the old value when there is no entry.
        /// </summary>
        public void SaveTemRankChallengeEnemyArmy()
        {
            if (rankChallengeData == null || rankChallengeData.Count < 1)
            {
                return;
            }

            RankChaNpcArmyID = rankChallengeData[0].NPCArmyID;
        }

        /// <summary>
        /// City type used as the second key for challenge config rows. It is 0 when the main-city
        /// scene service is running and bMainCity is true, and 1 when it is running and bMainCity
        /// is false. When the service is not running or cannot be fetched it falls back to 0.
        /// </summary>
        private int mCityType
        {
            get
            {
                if (API.SceneService.StateRunning<MainCitySceneService>())
                {
                    MainCitySceneService mMainCitySceneService = API.SceneService.Get<MainCitySceneService>();
                    if (mMainCitySceneService != null)
                    {
                        return mMainCitySceneService.bMainCity ? 0 : 1;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// The handler body is empty; it is added in Start and removed in Stop so the subscription
        /// stays paired.
        /// </summary>
        private void MainCitySceneServiceLoadComplete(Event.ObjectEvent oEvent)
        {

        }

        /// <summary>
        /// Allocates the records and zeroes both saved NPC army IDs only when base.Create succeeds;
        /// on failure it returns false and every record field stays null.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                challengeRewardRecord = new ChallengeRewardRecord();
                challengeRecord = new ChallengeRecord();
                newFormationChallengeRecord = new NewFormationChallengeRecord();
                rankChallengeRecord = new RankChallengeRecord();
                rankChaRewardRecord = new RankChalRewardRecord();
                newFormationChallengeGuardRecord = new NewFormationChallengeGuardRecord();
                NewNpcArmyID = 0;
                RankChaNpcArmyID = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does its work only when base.Start succeeds. It registers the two server channels, the
        /// red points and the events, then asks every record to query its data.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Both channels deliver a VarStore whose payload the handlers start reading at
                // index 2.
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_CHALLENGE, OnChallengeMsg);
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_INNER_FIGHT, OnInnerCityFightHanlder);

                // Registers the five challenge red-point types with a null callback; Stop
                // unregisters the same five.
                API.RedPoint.RegisterInnerCityRedPoint(RedPoint.RedPointType.RED_TYPE_CGFOMATION, null);
                API.RedPoint.RegisterInnerCityRedPoint(RedPoint.RedPointType.RED_TYPE_CGGENERAL, null);
                API.RedPoint.RegisterInnerCityRedPoint(RedPoint.RedPointType.RED_TYPE_ELITE, null);
                API.RedPoint.RegisterInnerCityRedPoint(RedPoint.RedPointType.RED_TYPE_NEW_FOMATION, null);
                API.RedPoint.RegisterInnerCityRedPoint(RedPoint.RedPointType.RED_TYPE_RANK_FOMATION, null);


                API.Event.Add(Launch.Event.EventDefine.Reserved_Message_Define_8, OnBattleDetailChange);
                API.Event.Add(Launch.Event.EventDefine.MainCitySceneServiceLoadCompleteEvent, MainCitySceneServiceLoadComplete);
                if (challengeRewardRecord != null)
                {
                    challengeRewardRecord.QueryData();
                }
                // These calls need Create to have run first, because only challengeRewardRecord is
                // null-checked.
                challengeRecord.QueryData();
                newFormationChallengeRecord.QueryData();
                rankChallengeRecord.QueryData();
                rankChaRewardRecord.QueryData();
                newFormationChallengeGuardRecord.QueryData();

                // Subscribes to personal report changes only if BattleReportDataService is running
                // at this moment; if that service starts later, this Start does not subscribe.
                if (API.DataService.StateRunning<BattleReportDataService>())
                {
                    BattleReportDataService mBattleReportDataService = API.DataService.Get<BattleReportDataService>();
                    if (mBattleReportDataService.reportPersonallyRecord != null)
                    {
                        mBattleReportDataService.reportPersonallyRecord.RegistCallback(OnPersonalReportRecordChange);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Undoes Start in reverse groups: red points, server channels, events and the report
        /// subscription. It then removes scene armies and clears the records, but keeps the record
        /// objects so Start can query them again.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                API.RedPoint.UnRegisterInnerCityRedPoint(RedPoint.RedPointType.RED_TYPE_CGFOMATION);
                API.RedPoint.UnRegisterInnerCityRedPoint(RedPoint.RedPointType.RED_TYPE_CGGENERAL);
                API.RedPoint.UnRegisterInnerCityRedPoint(RedPoint.RedPointType.RED_TYPE_ELITE);
                API.RedPoint.UnRegisterInnerCityRedPoint(RedPoint.RedPointType.RED_TYPE_NEW_FOMATION);
                API.RedPoint.UnRegisterInnerCityRedPoint(RedPoint.RedPointType.RED_TYPE_RANK_FOMATION);

                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_CHALLENGE, OnChallengeMsg);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_INNER_FIGHT, OnInnerCityFightHanlder);

                API.Event.Remove(Launch.Event.EventDefine.MainCitySceneServiceLoadCompleteEvent, MainCitySceneServiceLoadComplete);
                API.Event.Remove(Launch.Event.EventDefine.Reserved_Message_Define_8, OnBattleDetailChange);

                if (API.DataService.StateRunning<BattleReportDataService>())
                {
                    BattleReportDataService mBattleReportDataService = API.DataService.Get<BattleReportDataService>();
                    if (mBattleReportDataService.reportPersonallyRecord != null)
                    {
                        mBattleReportDataService.reportPersonallyRecord.UnRegistCallback(OnPersonalReportRecordChange);
                    }
                }

                // Removes the armies of every config row for the current city type from the scene,
                // whatever their state, before the records are cleared.
                RemoveChallengeNpc();

                if (challengeRewardRecord != null)
                {
                    challengeRewardRecord.Clear();
                }
                challengeRecord.Clear();
                newFormationChallengeRecord.Clear();
                rankChallengeRecord.Clear();
                rankChaRewardRecord.Clear();
                newFormationChallengeGuardRecord.Clear();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calls Destory on each record that exists but does not null the fields, so the same
        /// objects stay referenced after Destroy.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (challengeRewardRecord != null)
                {
                    challengeRewardRecord.Destory();
                }

                if (challengeRecord != null)
                {
                    challengeRecord.Destory();
                }

                if (newFormationChallengeRecord != null)
                {
                    newFormationChallengeRecord.Destory();
                }

                if (rankChallengeRecord != null)
                {
                    rankChallengeRecord.Destory();
                }

                if (rankChaRewardRecord != null)
                {
                    rankChaRewardRecord.Destory();
                }

                if (newFormationChallengeGuardRecord != null)
                {
                    newFormationChallengeGuardRecord.Destory();
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs a full Stop and then Start with no VarStore, which unregisters, clears,
        /// re-registers and re-queries everything.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
                Stop();
                Start();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs only for rows added to the personal report record. It opens the battle overview for
        /// a new report only in the main-city scene and only when neither the overview nor the
        /// report panel is already open.
        /// </summary>
        private void OnPersonalReportRecordChange(RecordMode mode, Record<BaseReportData> record, BaseReportData item, int row)
        {
            if (mode != RecordMode.ADD)
            {
                return;
            }

            if (item != null)
            {
                BattleReportUnit mBattleReportUnit = item.ReportUnitData;
                // Both checks below also require NotSkipGeneralChallengeReview to be false,
                // meaning the player's setting skips the in-scene replay; the overview panel then
                // shows the result instead.
                if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene && !API.UIService.StateRunning<BattleOverViewPanelService>() && !API.UIService.StateRunning<BattleReportPanelService>())
                {
                    // Matches a general challenge fought as BT_YANWU whose result code is not 1.
                    if (!NotSkipGeneralChallengeReview() && mBattleReportUnit.mBattleType == BattleType.BT_YANWU && mBattleReportUnit.challengeType == ChallengeType.CHALLENGE_GENERAL && mBattleReportUnit.mBrrColResult != 1)
                    {
                        BattleReportDataService mReportData = API.DataService.Get<BattleReportDataService>();
                        if (mReportData != null)
                        {
                            // The detail request is sent before the panel opens; the panel
                            // receives the turn data first and the report unit second, and the
                            // order of AddObject calls is the order it reads them.
                            mReportData.SendRequstReportDetail(mBattleReportUnit.mstrBrrColUid);
                        }
                        FightTurnSceneData fightTurnData = new FightTurnSceneData(FightTurnSceneData.OpenType.OverView, ReportFrom.InnerCity);
                        VarStore args = VarStore.CreateVarStore();
                        args.AddObject(fightTurnData);
                        args.AddObject(mBattleReportUnit);
                        API.UIService.Open<BattleOverViewPanelService>(args);
                    }
                    // Matches any BT_UNLOCK report whose result code is not 1; this and the branch
                    // above cannot both match, because the battle types differ.
                    if (!NotSkipGeneralChallengeReview() && mBattleReportUnit.mBattleType == BattleType.BT_UNLOCK && mBattleReportUnit.mBrrColResult != 1)
                    {
                        BattleReportDataService mReportData = API.DataService.Get<BattleReportDataService>();
                        if (mReportData != null)
                        {
                            mReportData.SendRequstReportDetail(mBattleReportUnit.mstrBrrColUid);
                        }
                        FightTurnSceneData fightTurnData = new FightTurnSceneData(FightTurnSceneData.OpenType.OverView, ReportFrom.InnerCity);
                        VarStore args = VarStore.CreateVarStore();
                        args.AddObject(fightTurnData);
                        args.AddObject(mBattleReportUnit);
                        API.UIService.Open<BattleOverViewPanelService>(args);
                    }
                }
            }
        }

        /// <summary>
        /// Handles an event whose first object should be a BattleReportDetail, and does nothing
        /// while the overview or report panel is open. It builds a positional argument list for a
        /// replay from the detail.
        /// </summary>
        private void OnBattleDetailChange(Event.ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0 && !API.UIService.StateRunning<BattleOverViewPanelService>() && !API.UIService.StateRunning<BattleReportPanelService>())
            {
                BattleReportDetail mBattleReportDetail = oEvent.data.GetObject(0) as BattleReportDetail;

                if (mBattleReportDetail == null)
                {
                    return;
                }

                string strAwardID = string.Empty;
                int challengeType = -1;
                Vector3 npcPos = Vector3.zero;
                BattleReportUnit battleUnitData = mBattleReportDetail.BattleUnitdata;

                if (battleUnitData == null)
                {
                    return;
                }

                // CanPlay is still called for every type because it fills strAwardID,
                // challengeType and npcPos. For BT_YANWU and BT_UNLOCK its result is then replaced
                // by NotSkipGeneralChallengeReview; for any other type CanPlay returns false, so
                // nothing is played.
                bool canPlay = CanPlay(battleUnitData.mBattleType, battleUnitData.mAdditional_info, ref strAwardID, ref challengeType, ref npcPos);

                if (battleUnitData.mBattleType == BattleType.BT_YANWU)
                {
                    canPlay = NotSkipGeneralChallengeReview();
                }
                else if (battleUnitData.mBattleType == BattleType.BT_UNLOCK)
                {
                    canPlay = NotSkipGeneralChallengeReview();
                }

                if (canPlay)
                {
                    //攻击方1  防守方2  观察者 3
                    VarStore args4Battle = VarStore.CreateVarStore();
                    // Role code 3, the observer in the attacker 1 / defender 2 / observer 3 scheme
                    // noted above. Every value from here on is read by position, so the order of
                    // the Add calls must not change.
                    args4Battle.AddInt(3);
                    args4Battle.AddString(mBattleReportDetail.mStrActionInfo);
                    args4Battle.AddInt((int)battleUnitData.mOccupyState);    //占领状态
                    args4Battle.AddString(mBattleReportDetail.attack_json);
                    args4Battle.AddString(mBattleReportDetail.defend_json);
                    args4Battle.AddString(mBattleReportDetail.result_info);  //增加战斗战报
                    args4Battle.AddObject(battleUnitData);                   //增加战斗战报简信息
                    args4Battle.AddInt(9); //是不是来自玩家行军到城内的战报  0不是  1是 9 为免报错 没用的数据
                    args4Battle.AddString(string.Empty);//玩家行军到的cityUID,用于返回按钮的逻辑
                    // Prefers the city of the current main city. If that cannot be found, it uses
                    // the city that owns the army in the report.
                    City city = GetCurrentCity();

                    if (city == null)
                    {
                        ArmyInfoService mArmyInfoService = API.DataService.Get<ArmyInfoService>();
                        if (mArmyInfoService != null)
                        {
                            ArmyInfo mArmyInfo = mArmyInfoService.GetArmyInfoByUID(battleUnitData.ArmyID);
                            if (mArmyInfo != null)
                            {
                                city = GetCity(mArmyInfo.strCityUID);
                            }
                        }
                    }

                    // Both branches append a city UID string, a main-city bool and the NPC
                    // position, so later arguments keep the same positions whether or not a city
                    // was found.
                    if (city != null)
                    {
                        args4Battle.AddString(city.strUID);
                        args4Battle.AddBool(city.nMainCity);//是否是主城被攻击 才需要显示复活

                        args4Battle.AddVector3(npcPos);
                    }
                    else
                    {
                        args4Battle.AddString(string.Empty);//玩家行军到的cityUID,用于返回按钮的逻辑
                        args4Battle.AddBool(false);//是否是主城被攻击 才需要显示复活
                        args4Battle.AddVector3(npcPos);
                        LogHelper.LogError("Get City Faild When Challenging ");
                    }

                    // Reward data is attached only for a BT_YANWU report with result code 1.
                    // Otherwise a null object is added so the argument count stays the same.
                    if (battleUnitData.mBattleType == BattleType.BT_YANWU && battleUnitData.mBrrColResult == 1)
                    {
                        YanWuCustomData data = new YanWuCustomData(strAwardID, string.Empty);
                        args4Battle.AddObject(data);
                    }
                    else
                    {
                        args4Battle.AddObject(null);
                    }

                    // In the fight scene the list is sent as a replay event; in the main-city
                    // scene it switches to the battle scene. In any other scene the built list is
                    // dropped.
                    if (API.Scene.CurSceneType == SceneManager.SceneType.FightScene)
                    { 
                        API.Event.Send(Launch.Event.EventDefine.Fight_Replay, args4Battle);
                    }
                    else if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
                    {   
                        API.CommonUI.GotoBattleScene(args4Battle);
                    }
                }
            }
        }

        private void OnInnerCityFightHanlder(VarStore args)
        {
            // Message fields start at index 2: view flag, battle unit UID, battle type, fight
            // result and a wide-string info field, read in this exact order.
            int index = 2;
            int mView = args.GetInt(index++);
            string battleUnitUid = args.GetString(index++);
            BattleType mBattleType = (BattleType)args.GetInt(index++);
            FightResultType mFightResultType = (FightResultType)args.GetInt(index++);
            string additional_info = args.GetWideStr(index++);
            string strAwardID = string.Empty;
            int challengeType = -1;
            Vector3 npcPos = Vector3.zero;

            // With the default values above, challengeType stays -1 unless CanPlay parses a
            // three-part BT_YANWU info string, so the general branch below needs that parse to
            // succeed.
            bool canPlay = CanPlay(mBattleType, additional_info, ref strAwardID, ref challengeType, ref npcPos);

            // An unlock fight in view with a non-empty info string. It requests the personal
            // report detail unless the fight was won and the replay is set to be skipped.
            if (mView == (int)INNER_FIGHT_VIEW.INNER_FIGHT_INSIGHT && mBattleType == BattleType.BT_UNLOCK && canPlay)
            {
                BattleReportDataService mRreportData = API.DataService.Get<BattleReportDataService>();

            
                if (mRreportData != null)
                {
                    if (mFightResultType != FightResultType.Win || NotSkipGeneralChallengeReview())
                    {
                        mRreportData.SendRequstReportDetail(ReportType.BATTLE_REPORT_TYPE_PERSONALLY, battleUnitUid);
                    }
                }
            }
            else if (mView == (int)INNER_FIGHT_VIEW.INNER_FIGHT_INSIGHT && mBattleType == BattleType.BT_YANWU && challengeType == (int)ChallengeType.CHALLENGE_GENERAL)
            {
                // The replay is skipped and the fight was won, so instead of a replay it shows the
                // reward from GetAwardID, if one was found, sends the task event, and opens the
                // general challenge panel with the general type.
                if (!NotSkipGeneralChallengeReview() && mFightResultType == FightResultType.Win)
                {
                    if (!string.IsNullOrEmpty(strAwardID))
                    {
                        List<string> awardlist = new List<string>();
                        awardlist.Add(strAwardID);
                        API.CommonUI.ShowAwardPanel(awardlist);

                        API.Event.Send(Launch.Event.EventDefine.OnCommitTaskSuccess, null);
                    }
                    VarStore mVarStore = VarStore.CreateVarStore();
                    mVarStore.AddInt((int)ChallengeType.CHALLENGE_GENERAL);

                    API.UIService.Open<NewGeneralChallengePanelService>(mVarStore);
                }
                else
                {
                    // In every other case, including a loss, it re-queries the personal report
                    // record and requests this unit's detail, which can later reach
                    // OnPersonalReportRecordChange and OnBattleDetailChange.
                    BattleReportDataService mRreportData = API.DataService.Get<BattleReportDataService>();
                    if (mRreportData != null)
                    {
                        if (mRreportData.reportPersonallyRecord != null)
                        {
                            mRreportData.reportPersonallyRecord.QueryData();
                        }
                        mRreportData.SendRequstReportDetail(ReportType.BATTLE_REPORT_TYPE_PERSONALLY, battleUnitUid);
                    }                    
                }
                
                // Sent for every in-view general BT_YANWU fight, whichever branch ran above. It
                // carries the JUMP_OVER code, the unit UID, and 1 when CanPlay allowed playing or
                // 2 when the type is listed in UnplayChallengeType.
                VarStore mNewChallengeVarStore = VarStore.CreateVarStore();
                mNewChallengeVarStore.AddInt((int)CS_CHALLENGE_MSG.CS_CHALLENGE_MSG_JUMP_OVER);
                mNewChallengeVarStore.AddString(battleUnitUid);
                mNewChallengeVarStore.AddInt(canPlay ? 1 : 2);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_DELAY_BT_REWARD, mNewChallengeVarStore);
            }
        }

        /// <summary>
        /// For the general type it compares the highest hero level with the level of the current
        /// general challenge NPC. For example, with a max hero level of 25 and an NPC level of 30
        /// the result is false. Other types, or the general type when GeneralInfoService is
        /// missing, test a bit of the role's challenge flags.
        /// </summary>
        public bool HasChallengeFlag(ChallengeType type)
        {
            if (type == ChallengeType.CHALLENGE_GENERAL)
            {
                GeneralInfoService generalService = API.DataService.Get<GeneralInfoService>();
                if (generalService != null)
                {
                    return generalService.GetMaxHeroLv() >= GetCurGeneralChallengeHeroLv();
                }
            }
            // Tests bit number type in ChallengeFlag; for type 3 the mask is 1 << 3 = 8, and the
            // result is true only when that bit is set. C# uses only the low five bits of the
            // shift count for int, so a type of 33 would test bit 1.
            return (1 << (int)type) == ((1 << (int)type) & API.Role.ChallengeFlag);
        }

        /// <summary>
        /// Returns true when the general challenge replay should be played. With the default skip
        /// level 31 and a role level of 20 it returns true. With level 40 it returns true only
        /// while the per-account, per-server PlayerPrefs key is 0, and PlayerPrefs.GetInt also
        /// gives 0 when the key was never written.
        /// </summary>
        private bool NotSkipGeneralChallengeReview()
        {
            // The config string is parsed with 31 as the value passed in for when parsing fails.
            int skipLv = API.StringHelper.IntParse(API.Text.GetGameConfigString(Define.GameConfigDefine.GeneralChallengeSkipLevel), 31);

            if (API.Role.GernalChallengLevel < skipLv)
            {
                return true;
            }
            else
            {
                string noSkip = API.StringHelper.StringBuilder("SkipChallengeMovie", API.Role.Account, API.Role.ServerID);
                int locarl = PlayerPrefs.GetInt(noSkip);
                if (locarl == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Parses additional_info and writes the NPC spawn position, the challenge type and the
        /// award ID through the ref arguments. npcPos stays unchanged, Vector3.zero at both call
        /// sites, when the main-city scene helper is not available.
        /// </summary>
        private bool CanPlay(BattleType battleType, string additional_info, ref string strAwardID, ref int challengeType, ref Vector3 npcPos)
        {
            ScenePathingHelper mHelper = null;
            if (API.SceneService.StateRunning<MainCitySceneService>())
            {
                MainCitySceneService mMainCitySceneService = API.SceneService.Get<MainCitySceneService>();
                if (mMainCitySceneService != null)
                {
                    mHelper = mMainCitySceneService.SceneHelper;
                }
            }
            switch (battleType)
            {
                // An unlock fight needs at least one comma field, the NPC ID. For example, "17" or
                // "17,4" both return true, and the position lookup is skipped without the scene
                // helper.
                case BattleType.BT_UNLOCK:
                    {
                        string[] arr_mAdditional_info = API.StringHelper.Split(additional_info, ',', StringSplitOptions.RemoveEmptyEntries);
                        if (arr_mAdditional_info.Length > 0)
                        {
                            int npcID = API.Tools.IntParse(arr_mAdditional_info[0], 0);
                            if (mHelper != null)
                            {
                                npcPos = mHelper.GetNpcBronPosition(npcID);
                            }
                            return true;
                        }
                        else
                        {
                            // With no fields, for example an empty string, it logs the error and
                            // falls through to return false.
                            LogHelper.LogError("additional_info is error  ", additional_info);
                        }
                    }
                    break;
                case BattleType.BT_YANWU:
                    {
                        string[] arr_mAdditional_info = API.StringHelper.Split(additional_info, ',', StringSplitOptions.RemoveEmptyEntries);
                        // A general-style fight needs exactly three fields: NPC ID, challenge type
                        // and team index. For example, "12,2,5" gives NPC 12, challenge type 2 and
                        // index 5, and the award comes from GetAwardID(2, 5).
                        if (arr_mAdditional_info.Length == 3)
                        {
                            int npcID = API.Tools.IntParse(arr_mAdditional_info[0], 0);
                            challengeType = API.Tools.IntParse(arr_mAdditional_info[1], 0);
                            int mCurIndex = API.Tools.IntParse(arr_mAdditional_info[2], 0);
                            strAwardID = GetAwardID(challengeType, mCurIndex);
                            if (mHelper != null)
                            {
                                npcPos = mHelper.GetNpcBronPosition(npcID);
                            }

                            var gameSerializer = API.Serial.GetSerializer<GameConfigSerializer>();

                            if (gameSerializer != null)
                            {
                                // Challenge types listed in the comma-separated
                                // UnplayChallengeType config are not played; this is the only way
                                // the three-field case returns false.
                                var closeChallengeTypeStr = gameSerializer.GetGameConfigById("UnplayChallengeType");

                                List<int> closeChallengeTypeList = API.StringHelper.SplitInt(closeChallengeTypeStr, ',');

                                if (closeChallengeTypeList.Contains(challengeType))
                                {
                                    return false;
                                }

                                return true;
                            }
                        }
                        else
                        {
                            // A field count other than three is logged, but the case still returns
                            // true, and strAwardID and challengeType keep the caller's values.
                            LogHelper.LogError("additional_info is error  ", additional_info);
                        }
                    }
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <param name="mCurIndex">队伍序号</param>
        private string GetAwardID(int challengtype, int mCurIndex)
        {
            // Looks the index up in the config table for the challenge type and returns that row's
            // Reward. An unknown type or a missing row gives an empty string, never null from this
            // method.
            switch (challengtype)
            {
                case (int)ChallengeType.CHALLENGE_FORMATION:
                    {
                        FormationChallengeInfo mInfo = GetFormationChallengeInfo(mCurIndex);
                        if (mInfo != null)
                        {
                            return mInfo.Reward;
                        }
                    }
                    return string.Empty;
                case (int)ChallengeType.CHALLENGE_GENERAL:
                    {
                        GeneralChallengeInfo mInfo = GetGeneralChallengeInfo(mCurIndex);
                        if (mInfo != null)
                        {
                            return mInfo.Reward;
                        }
                    }
                    return string.Empty;
                case (int)ChallengeType.CHALLENGE_ELITE:
                    {
                        EliteChallengeInfo mInfo = GetEliteChallengeInfo(mCurIndex);
                        if (mInfo != null)
                        {
                            return mInfo.Reward;
                        }
                    }
                    return string.Empty;
                default:
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns null unless both MainCityDataService and CityInfoService are running; otherwise
        /// it looks up the city whose UID the main-city data currently holds.
        /// </summary>
        private City GetCurrentCity()
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mainCityData = API.DataService.Get<MainCityDataService>();
                if (mainCityData != null)
                {
                    if (API.DataService.StateRunning<CityInfoService>())
                    {
                        CityInfoService mCityInfoService = API.DataService.Get<CityInfoService>();
                        if (mCityInfoService != null)
                        {
                            return mCityInfoService.GetCityByUID(mainCityData.strCityUID);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up any city by UID; null when CityInfoService is not running.
        /// </summary>
        private City GetCity(string cityUID)
        {
            if (API.DataService.StateRunning<CityInfoService>())
            {
                CityInfoService mCityInfoService = API.DataService.Get<CityInfoService>();
                if (mCityInfoService != null)
                {
                    return mCityInfoService.GetCityByUID(cityUID);
                }
            }
            return null;
        }
               
        /// <summary>
        /// 副本挑战消息解析
        /// </summary>
        /// <param name="args">参数</param>
        private void OnChallengeMsg(VarStore args)
        {
            // Fields start at offset 2, where the sub-command sits; each branch then reads its own
            // fields in order through the shared offset.
            int offset = 2;
            int cs = args.GetInt(offset++);

            //挑战成功，移除NPC
            if (cs == (int)SC_CHALLENGE_MSG.SC_CHALLENGE_MSG_CHALLENGE_OVER)
            {
                // CHALLENGE_OVER carries the challenge type and then the city UID. A message for a
                // city other than the current one is ignored.
                int ChallengeType = args.GetInt(offset++);
                string CityUID = args.GetString(offset++);
                if (CityUID.Equals(GetCityUID()))
                {
                    if (API.SceneService.StateRunning<MainCitySceneService>())
                    {
                        MainCitySceneService mMainCitySceneService = API.SceneService.Get<MainCitySceneService>();
                        if (mMainCitySceneService != null)
                        {
                            // The config row for this challenge type and the current city type
                            // gives the LineID that names the army on the scene's challenge line.
                            DChallengeConfInfo mDChallengeConfInfo = GetChallengeConfInfo(ChallengeType, mCityType);
                            if (mDChallengeConfInfo != null)
                            {
                                mMainCitySceneService.SceneHelper.RemoveChallengeArmy(mDChallengeConfInfo.LineID);
                            }
                        }
                    }

                    if (API.UIService.StateRunning<NewGeneralChallengePanelService>())
                    {
                        NewGeneralChallengePanelService mNewGeneralChallengePanelService = API.UIService.Get<NewGeneralChallengePanelService>();
                        if (mNewGeneralChallengePanelService != null)
                        {
                            // The general challenge panel is refreshed only if it is open; that
                            // happens even when the scene service is not running.
                            mNewGeneralChallengePanelService.FreshPanel();
                        }
                    }
                }
            }
            //行军
            else if (cs == (int)SC_CHALLENGE_MSG.SC_CHALLENGE_MSG_MARCH)
            {
                // MARCH reads the city UID only after march data for the type is found. Without
                // local data the rest of the message is not read and nothing is created.
                int ChallengeType = args.GetInt(offset++);
                ChallengeMarchData mChallengeMarchData = GetChallengeMarchData(ChallengeType);
                if (mChallengeMarchData != null)
                {
                    string CityUID = args.GetString(offset++);
                    if (CityUID.Equals(GetCityUID()))
                    {
                        if (API.SceneService.StateRunning<MainCitySceneService>())
                        {
                            MainCitySceneService mMainCitySceneService = API.SceneService.Get<MainCitySceneService>();
                            if (mMainCitySceneService != null)
                            {
                                DChallengeConfInfo mDChallengeConfInfo = GetChallengeConfInfo(ChallengeType, mCityType);
                                if (mDChallengeConfInfo != null)
                                {
                                    // Creates the marching army on the configured line using a
                                    // snapshot of the local record's march state.
                                    mMainCitySceneService.SceneHelper.CreatChallengeArmy(mDChallengeConfInfo.LineID, mChallengeMarchData);
                                }
                            }
                        }
                    }
                }
            }
            //行军返回
            else if (cs == (int)SC_CHALLENGE_MSG.SC_CHALLENGE_MSG_RETURN)
            {
                // RETURN updates the existing army with a fresh march snapshot, which may be null
                // if the record no longer has this type.
                int ChallengeType = args.GetInt(offset++);
                string CityUID = args.GetString(offset++);
                if (CityUID.Equals(GetCityUID()))
                {
                    if (API.SceneService.StateRunning<MainCitySceneService>())
                    {
                        MainCitySceneService mMainCitySceneService = API.SceneService.Get<MainCitySceneService>();
                        if (mMainCitySceneService != null)
                        {
                            DChallengeConfInfo mDChallengeConfInfo = GetChallengeConfInfo(ChallengeType, mCityType);
                            if (mDChallengeConfInfo != null)
                            {
                                mMainCitySceneService.SceneHelper.UpdateChallengeArmy(mDChallengeConfInfo.LineID, GetChallengeMarchData(ChallengeType));
                            }
                        }
                    }
                }
            }
            else if (cs == (int)SC_CHALLENGE_MSG.SC_CHALLENGE_MSG_OPEN)
            {
                // OPEN rebuilds only the basic challenge record by clearing it, or creating it
                // when null, and then querying it again; the new-formation and rank records are
                // not touched.
                if (challengeRecord != null)
                {
                    challengeRecord.Clear();
                }
                else
                {
                    challengeRecord = new ChallengeRecord();
                }
                challengeRecord.QueryData();
            }
            else if (cs == (int)SC_CHALLENGE_MSG.SC_CHALLENGE_MSG_JUMP_OVER)
            {
                // JUMP_OVER only refreshes the general challenge panel when it is open.
                if (API.UIService.StateRunning<NewGeneralChallengePanelService>())
                {
                    NewGeneralChallengePanelService mNewGeneralChallengePanelService = API.UIService.Get<NewGeneralChallengePanelService>();
                    if (mNewGeneralChallengePanelService != null)
                    {
                        mNewGeneralChallengePanelService.FreshPanel();
                    }
                }
            }
        }

        /// <summary>
        /// Reading challengeConfSerializer may load the table. Every config row whose CityType
        /// equals the current mCityType has its army removed, for example all rows with CityType 0
        /// while in the main city.
        /// </summary>
        private void RemoveChallengeNpc()
        {
            ///如果是登出，挑战记录里面的皆不显示
            if (challengeConfSerializer != null && API.SceneService.StateRunning<MainCitySceneService>())
            {
                MainCitySceneService mMainCitySceneService = API.SceneService.Get<MainCitySceneService>();
                if (mMainCitySceneService != null && mMainCitySceneService.SceneHelper != null)
                {
                    List<DChallengeConfInfo> mLists = challengeConfSerializer.GetList;
                    if (mLists != null && mLists.Count > 0)
                    {
                        DChallengeConfInfo mDChallengeConfInfo = null;
                        for (int i = 0; i < mLists.Count; ++i)
                        {
                            mDChallengeConfInfo = mLists[i];
                            if (mDChallengeConfInfo != null && mDChallengeConfInfo.CityType == mCityType)
                            {
                                mMainCitySceneService.SceneHelper.RemoveChallengeArmy(mDChallengeConfInfo.LineID);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 判断是否挑战中
        /// </summary>
        public bool HasChallenge(int challengeType)
        {
            // Routes the basic types to challengeRecord and the new-formation and rank types to
            // their own records. Unknown types, or a null record, give false.
            switch ((ChallengeType)challengeType)
            {
                case ChallengeType.CHALLENGE_FORMATION:
                case ChallengeType.CHALLENGE_GENERAL:
                case ChallengeType.CHALLENGE_ELITE:
                    {
                        if (challengeRecord != null)
                        {
                            return challengeRecord.HasChallenge(challengeType);
                        }
                    }
                    break;
                case ChallengeType.CHALLENGE_FORMATION_NEW:
                    {
                        if (newFormationChallengeRecord != null)
                        {
                            return newFormationChallengeRecord.HasChallenge(challengeType);
                        }
                    }
                    break;
                case ChallengeType.CHALLENGE_FORMATION_RANK:
                    {
                        if (rankChallengeRecord != null)
                        {
                            return rankChallengeRecord.HasChallenge(challengeType);
                        }
                    }
                    break;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Returns an empty string when no main-city data is available. Handlers compare server
        /// UIDs against it, so a message with a non-empty city UID never matches then.
        /// </summary>
        private string GetCityUID()
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService ms = API.DataService.Get<MainCityDataService>();
                if (ms != null)
                {
                    return ms.strCityUID;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 检查是否是挑战行军中
        /// </summary>
        public bool QueryChallenge()
        {
            // Resyncs scene armies for basic challenges that are marching or returning. A
            // challenge is updated only if it has a positive start time and an army UID, and that
            // army belongs to the current city. New-formation and rank records are not scanned.
            // The method always returns true.
            if (challengeRecord != null && API.SceneService.StateRunning<MainCitySceneService>())
            {
                MainCitySceneService mMainCitySceneService = API.SceneService.Get<MainCitySceneService>();
                if (mMainCitySceneService != null && API.DataService.StateRunning<ArmyInfoService>())
                {
                    ArmyInfoService mArmyInfoService = API.DataService.Get<ArmyInfoService>();
                    if (mArmyInfoService != null)
                    {
                        ChallengeData mChallengeData = null;
                        for (int i = 0; i < challengeRecord.Data.Count; ++i)
                        {
                            mChallengeData = challengeRecord.Data[i];
                            if (mChallengeData != null)
                            {
                                if (mChallengeData.ChallengeState == ChallengeState.CHALLENGE_MARCH || mChallengeData.ChallengeState == ChallengeState.CHALLENGE_RETURN)
                                {
                                    if (mChallengeData.ChallengeStartTime > 0 && !string.IsNullOrEmpty(mChallengeData.PlayerArmyUID))
                                    {
                                        ArmyInfo mArmyInfo = mArmyInfoService.GetArmyInfoByUID(mChallengeData.PlayerArmyUID);
                                        if (mArmyInfo != null && mArmyInfo.strCityUID.Equals(GetCityUID()))
                                        {
                                            DChallengeConfInfo mDChallengeConfInfo = GetChallengeConfInfo(mChallengeData.ChallengeType, mCityType);
                                            if (mDChallengeConfInfo != null)
                                            {
                                                mMainCitySceneService.SceneHelper.UpdateChallengeArmy(mDChallengeConfInfo.LineID, GetChallengeMarchData(mChallengeData.ChallengeType));
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a new march snapshot, made of type, state, start time and army UID, from the
        /// record that owns the type: new-formation, rank, or the basic record for every other
        /// value. It returns null when no entry exists.
        /// </summary>
        public ChallengeMarchData GetChallengeMarchData(int challengeType)
        {
            switch ((ChallengeType)challengeType)
            {
                case ChallengeType.CHALLENGE_FORMATION_NEW:
                    {
                        NewFormationChallengeData mChallengeData = GetNewFormationChallengeData(challengeType);
                        if (mChallengeData != null)
                        {
                            return new ChallengeMarchData(mChallengeData.ChallengeType, mChallengeData.ChallengeState, mChallengeData.ChallengeStartTime, mChallengeData.PlayerArmyUID);
                        }
                    }
                    break;
                case ChallengeType.CHALLENGE_FORMATION_RANK:
                    {
                        RankChallengeData mChallengeData = GetRankChallengeData(challengeType);
                        if (mChallengeData != null)
                        {
                            return new ChallengeMarchData(mChallengeData.ChallengeType, mChallengeData.ChallengeState, mChallengeData.ChallengeStartTime, mChallengeData.PlayerArmyUID);
                        }
                    }
                    break;
                default:
                    {
                        ChallengeData mChallengeData = GetChallengeData(challengeType);
                        if (mChallengeData != null)
                        {
                            return new ChallengeMarchData(mChallengeData.ChallengeType, mChallengeData.ChallengeState, mChallengeData.ChallengeStartTime, mChallengeData.PlayerArmyUID);
                        }
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// These three lookups return null when their record is null and otherwise pass the type on
        /// to the record.
        /// </summary>
        public ChallengeData GetChallengeData(int ChallengeType)
        {
            if (challengeRecord != null)
            {
                return challengeRecord.GetChallengeData(ChallengeType);
            }
            return null;
        }

        public NewFormationChallengeData GetNewFormationChallengeData(int ChallengeType)
        {
            if (newFormationChallengeRecord != null)
            {
                return newFormationChallengeRecord.GetNewFormationChallengeData(ChallengeType);
            }
            return null;
        }

        public RankChallengeData GetRankChallengeData(int ChallengeType)
        {
            if (rankChallengeRecord != null)
            {
                return rankChallengeRecord.GetRankChallengeData(ChallengeType);
            }
            return null;
        }

        /// <summary>
        /// Row lookup by army index in the formation table; null when the serializer could not be
        /// fetched.
        /// </summary>
        public FormationChallengeInfo GetFormationChallengeInfo(int ArmyIndex)
        {
            if (formationSerializer != null)
            {
                return formationSerializer.GetFormationChallengeInfo(ArmyIndex);
            }
            return null;
        }

        public EliteChallengeInfo GetEliteChallengeInfo(int ArmyIndex)
        {
            if (eliteSerializer != null)
            {
                return eliteSerializer.GetEliteChallengeInfo(ArmyIndex);
            }
            return null;
        }

        public GeneralChallengeInfo GetGeneralChallengeInfo(int ArmyIndex)
        {
            if (generalSerializer != null)
            {
                return generalSerializer.GetGeneralChallengeInfo(ArmyIndex);
            }
            return null;
        }

        /// <summary>
        /// Number of rows in the general challenge table, or 0 when the serializer is missing.
        /// </summary>
        public int GeneralCount()
        {
            if (generalSerializer != null)
            {
                return generalSerializer.Count;
            }
            return 0;
        }

        /// <summary>
        /// Uses the current mCityType as the second key.
        /// </summary>
        public DChallengeConfInfo GetChallengeConfInfo(int ChallengeType)
        {
            return GetChallengeConfInfo(ChallengeType, mCityType);
        }

        public DChallengeConfInfo GetChallengeConfInfo(int ChallengeType, int CityType)
        {
            if (challengeConfSerializer != null)
            {
                return challengeConfSerializer.GetChallengeConfInfo(ChallengeType, CityType);
            }
            return null;
        }

        /// <summary>
        /// Finds a challenge config row by NPC ID instead of by challenge type.
        /// </summary>
        public DChallengeConfInfo GetChallengeConfInfoByID(int npcID)
        {
            if (challengeConfSerializer != null)
            {
                return challengeConfSerializer.GetByNpcID(npcID);
            }
            return null;
        }
        
        /// <summary>
        /// Follows the chain from the current general challenge index to its config row, then to
        /// the NPC army config loaded for that NpcID, and returns the Level of the first property
        /// entry. Any missing step returns 0, and HasChallengeFlag then compares the max hero level
        /// against 0.
        /// </summary>
        public int GetCurGeneralChallengeHeroLv()
        {
            ChallengeData mGeneralChallengeData = GetChallengeData((int)ChallengeType.CHALLENGE_GENERAL);
            if (mGeneralChallengeData != null)
            {
                GeneralChallengeInfo mGeneralChallengeInfo = GetGeneralChallengeInfo(mGeneralChallengeData.mCurIndex);
                if (mGeneralChallengeInfo != null)
                {
                    npc_army_confSerializer serializer = API.Serial.GetCombineSerializer<npc_army_confSerializer>(mGeneralChallengeInfo.NpcID);
                    if (serializer != null)
                    {
                        npc_army_confInfo mNpc_army_confInfo = serializer.GetNpcArmy(mGeneralChallengeInfo.NpcID);
                        if (mNpc_army_confInfo != null && mNpc_army_confInfo.Arrays != null && mNpc_army_confInfo.Arrays.Length > 0)
                        {
                            PropertyInfo mPropertyInfo = mNpc_army_confInfo.Arrays[0];
                            return mPropertyInfo.Level;
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Opens the panel for a challenge type after checks. Basic types need both a record entry
        /// and a config row for the current city type. New-formation and rank types open their own
        /// panels only when their data exists, and show nothing otherwise.
        /// </summary>
        public void OpenChallenge(int mChallengeType)
        {
            switch ((ChallengeType)mChallengeType)
            {
                case ChallengeType.CHALLENGE_FORMATION:
                case ChallengeType.CHALLENGE_GENERAL:
                case ChallengeType.CHALLENGE_ELITE:
                    {
                        ChallengeData mData = GetChallengeData(mChallengeType);
                        if (mData == null)
                        {
                            LogHelper.LogError(API.StringHelper.StringBuilder("GetChallengeRecord  Faild !   ChallengeType: ", mChallengeType.ToString()));
                            return;
                        }

                        DChallengeConfInfo mConfInfo = GetChallengeConfInfo(mChallengeType, mCityType);
                        if (mConfInfo != null)
                        {
                            switch (mChallengeType)
                            {
                                case (int)ChallengeType.CHALLENGE_GENERAL:
                                    {
                                        // Past the final round the notice is shown, but the panel
                                        // still opens below.
                                        if (mData.mCurIndex > API.Role.GeneralFinalRound)
                                        {
                                            API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChallenge001"), Lanuch.SystemText.SystemType.Text, false);
                                        }

                                        VarStore s = VarStore.CreateVarStore();
                                        s.AddInt(mChallengeType);
                                        API.UIService.Open<NewGeneralChallengePanelService>(s);
                                    }
                                    break;
                                case (int)ChallengeType.CHALLENGE_FORMATION:
                                    {
                                        // The daily limit blocks the panel. With DailyCount 3, a
                                        // ChallengeCount of 2 opens the panel and 3 shows the
                                        // notice.
                                        if (mData.ChallengeCount >= mConfInfo.DailyCount)
                                        {
                                            API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChallenge002"), Lanuch.SystemText.SystemType.Text, false);
                                        }
                                        else
                                        {
                                            VarStore s = VarStore.CreateVarStore();
                                            s.AddInt(mChallengeType);
                                            API.UIService.Open<NewGeneralChallengePanelService>(s);
                                        }
                                    }
                                    break;
                                case (int)ChallengeType.CHALLENGE_ELITE:
                                    {
                                        // Same daily-limit rule as the formation case, and it
                                        // opens the same panel with the elite type.
                                        if (mData.ChallengeCount >= mConfInfo.DailyCount)
                                        {
                                            API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChallenge002"), Lanuch.SystemText.SystemType.Text, false);
                                        }
                                        else
                                        {
                                            VarStore s = VarStore.CreateVarStore();
                                            s.AddInt(mChallengeType);
                                            API.UIService.Open<NewGeneralChallengePanelService>(s);
                                        }
                                    }
                                    break;

                            }
                        }
                        else
                        {
                            LogHelper.LogError(" Get ChallengeConf Faild !");
                        }
                    }
                    break;
                case ChallengeType.CHALLENGE_FORMATION_NEW:
                    {
                        NewFormationChallengeData mData32 = GetNewFormationChallengeData(mChallengeType);
                        if (mData32 != null)
                        {
                            // The type value in the panel arguments is written from the enum, not
                            // from the passed int, though both are equal on this path.
                            VarStore args10 = VarStore.CreateVarStore();
                            args10.AddInt((int)ChallengeType.CHALLENGE_FORMATION_NEW);
                            API.UIService.Open<NewFormationChallengePanelService>(args10);
                        }
                    }
                    break;
                case ChallengeType.CHALLENGE_FORMATION_RANK:
                    {
                        RankChallengeData mData32 = GetRankChallengeData(mChallengeType);
                        if (mData32 != null)
                        {
                            VarStore args10 = VarStore.CreateVarStore();
                            args10.AddInt((int)ChallengeType.CHALLENGE_FORMATION_RANK);
                            API.UIService.Open<RankChallengePanelService>(args10);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Resolves the city UID in order: the argument, then the current main city, then the city
        /// of the given army. It returns false with a log when the army UID is empty or no city is
        /// found, and otherwise returns the result of the send.
        /// </summary>
        public bool TryChallenge(string ArmyUID, int ChallengeType, CS_CHALLENGE_MSG challengeType = ChallengeDataService.CS_CHALLENGE_MSG.CS_CHALLENGE_MSG_CHALLENGE, string cityUID = "")
        {
            if (string.IsNullOrEmpty(ArmyUID))
            {
                LogHelper.LogError("ArmyUID is Null");
                return false;
            }

            if (string.IsNullOrEmpty(cityUID))
            {
                cityUID = GetCityUID();
            }

            if (string.IsNullOrEmpty(cityUID))
            {
                ArmyInfoService ms = API.DataService.Get<ArmyInfoService>();
                ArmyInfo mArmyInfo = ms.GetArmyInfoByUID(ArmyUID);
                if (mArmyInfo != null)
                {
                    cityUID = mArmyInfo.strCityUID;
                }
            }

            if (string.IsNullOrEmpty(cityUID))
            {
                LogHelper.LogError("Get City UID is Null");
                return false;
            }

            // Payload order is the sub-command, challenge type, army UID and city UID; the server
            // side reads them by position.
            VarStore s = VarStore.CreateVarStore();
            s.AddInt((int)challengeType);
            s.AddInt(ChallengeType);
            s.AddString(ArmyUID);
            s.AddString(cityUID);

            return Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_CHALLENGE, s);
        }

        /// <summary>
        /// Sends only the JUMP_OVER code and the challenge type, with no army or city.
        /// </summary>
        public bool TrySkipChallenge(int ChallengeType)
        {
            VarStore s = VarStore.CreateVarStore();
            s.AddInt((int)CS_CHALLENGE_MSG.CS_CHALLENGE_MSG_JUMP_OVER);
            s.AddInt(ChallengeType);

            return Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_CHALLENGE, s);
        }

        /// <summary>
        /// Backing fields for the lazy serializer properties above; read them through those
        /// properties so the null and empty checks run.
        /// </summary>
        DFormationChallengeNewSer m_newFormationSerializer = null;
        DChallengeConfSer m_challengeConfSerializer = null;
        FormationChallengeSerializer m_formationSerializer = null;
        EliteChallengeSerializer m_eliteSerializer = null;
        GeneralChallengeSerializer m_generalSerializer = null;
    }
}
