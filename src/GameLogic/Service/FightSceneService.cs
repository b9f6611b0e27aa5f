/*
 * Runs one battle replay scene from a report, from loading to the result panel. Create builds the
 * Battle and subscribes to its events. Start reads the report fields from a VarStore, queues the
 * battle resources, the "Battle" scene and the background sprites, and reports success with
 * Scene_Switch_Result. When loading completes, the backgrounds are placed, the camera is fitted,
 * and the main and team-head panels open; the team-head show event loads the battle. From there
 * the battle's events drive the start animation, the once-a-second heart timer, the optional
 * challenge dialogs and the closing result panel and rewards, all working from fields that
 * ParseBattleParam fills.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.LoadUtils;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.Fight;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Native;
using System;
using System.Collections.Generic;
using UnityEngine;
using MessageDefine = Civilization.Launch.Event.EventDefine;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Service for the fight scene. Fields set by ParseBattleParam are shared by every handler
    /// below, so a replay that re-parses parameters changes what later handlers see.
    /// </summary>
    public class FightSceneService : BaseService
    {
        /// <summary>
        /// Name of the repeating heart timer. CreateRepeatTimer, DestroyTimer and
        /// UpdateDurationForCount all find the same timer through this string, so it must stay the
        /// same in all of them.
        /// </summary>
        private const string BATTLE_HEART_TIME_COUNT = "Battle_Heart_Time_Count";
        /// <summary>
        /// Background sound parameter key. Replay sets it to Sound_Type_Normal (0) and the
        /// attack-state event sets it to Sound_Type_Attack (1).
        /// </summary>
        private const string BATTLE_SOUND_KEY = "rtpc_music_switch";
        private const float Sound_Type_Normal = 0;
        private const float Sound_Type_Attack = 1;
        /// <summary>
        /// Read from the VarStore first, then overwritten in ParseBattleParam with the report
        /// unit's mBrrColResult, so the report unit's value is the one used.
        /// </summary>
        private FightResultType mResult;
        /// <summary>
        /// Attacker and defender JSON are kept for mBattle.Load and BattleReportDetail. Stop clears
        /// them to empty.
        /// </summary>
        private string mAttacker_Json;
        private string mDefender_Json;
        /// <summary>
        /// Only filled when the report comes from GuideBattle; otherwise null. It is passed to the
        /// main and team-head panels after mSelectUnitdata.
        /// </summary>
        private DGuideBattleDialogInfo mDialogInfo;
        /// <summary>
        /// Result text, passed to Battle.SetBattleData and to BattleReportDetail for the result
        /// panel.
        /// </summary>
        private string mResultInfo;
        /// <summary>
        /// Upper bound for the fight camera's orthographic size, used by CameraAdaptation. It is
        /// CameraMinmizeMaxSize (5.0), or 5.12 when the terrain config gives show type 1 for the
        /// current scene type.
        /// </summary>
        public float CameraMaxSize
        {
            get 
            { 
                // Before Create has built the battle, or after Destroy has dropped it, the plain
                // 5.0 bound is returned.
                if ( mBattle == null )
                    return CameraMinmizeMaxSize;

                var sceneSerializer = API.Serial.GetXmlSerializer<DBattleTerrainTypeSer>( string.Empty );
                if ( sceneSerializer != null )
                {                    
                    // The scene type is an enum on Battle and is cast to int for the lookup. A
                    // missing serializer also falls through to 5.0.
                    if ( sceneSerializer.GetShowType( ( int )mBattle.mShowSceneType ) == 1 )
                    {
                        return CameraMinmizeMaxSize + 0.12f;
                    }
                }

                return CameraMinmizeMaxSize;
            }
        }

        /// <summary>
        /// Action list from the report: entries separated by '#', fields within an entry separated
        /// by ','. parseTalentAndFlagByActionInfo reads it, and it is also handed to
        /// BattleReportDetail.
        /// </summary>
        private string mStrActionInfo = string.Empty;
        /// <summary>
        /// Built from the JSON strings. Their Position is reset to 0 when the start animation ends
        /// and when the fight stops, before team data is read again.
        /// </summary>
        private ArmyData attackerData;
        private ArmyData defenderData;
        /// <summary>
        /// Flag and free-talent data taken from the action list, passed to mBattle.Load. Destroy
        /// sets it to null.
        /// </summary>
        private ArmyDataPlus mArmyDataPlus;

        /// <summary>
        /// Built once and given "Battle" to load. It is added to a loader queue only on the run
        /// that creates it.
        /// </summary>
        private SceneLoader mSceneLoader;

        /// <summary>
        /// Where the report was opened from. It decides whether a loading screen shows, whether
        /// rewards are queried, and how the result panel opens.
        /// </summary>
        private ReportFrom mReportFrom = ReportFrom.MainPanel;
		
        /// <summary>
        /// Built in Create and released in Destroy. Handlers check for null because events and UI
        /// messages can arrive after Destroy.
        /// </summary>
        private  Battle mBattle;

        /// <summary>
        /// Report unit read from the VarStore. Its terrain, scene type, seed, battle id, result,
        /// challenge and battle type drive most decisions here.
        /// </summary>
        private BattleReportUnit mSelectUnitdata;

        private string mChatRoleUI = string.Empty;
        /// <summary>
        /// City uid for the result panel. When empty, API.Role.MainCityUID is used instead.
        /// </summary>
        private string CityUID = string.Empty;

        /// <summary>
        /// Set when the general-challenge begin-dialog conditions hold. ShowDialogWhenStopFight
        /// only opens an end dialog when it is true.
        /// </summary>
        private bool mbShowCDialog = false;

        private bool bMainCity = false;

        /// <summary>
        /// Camera position for returning to the main city. Vector3.zero means none was given, and
        /// OnShowBattleResultPanel then looks for another source.
        /// </summary>
        private Vector3 mMainCityCameraPos = Vector3.zero;

        /// <summary>
        /// Extra data from the previous scene, used by TryPlayRewardsAfterPlaying. The BT_YANWU
        /// reward path sets it to null once the reward is shown.
        /// </summary>
        private CrossSceneCustomData customData;

        /// <summary>
        /// Team-head panel. It is created on the first load completion, and its show event starts
        /// mBattle.Load. Stop destroys it.
        /// </summary>
        private FightTeamHeadPanel mTeamHeadPanel;

        /// <summary>
        /// Only created when the FightSceneLighting setting is on. It is given to the battle, set
        /// up when loading completes, and cleared in Stop.
        /// </summary>
        private FightWarFogMgr mFightWarFogMgr;

        /// <summary>
        /// Subscribes to six battle events and to the screen-change message, and creates the
        /// background cache. Because the cache lives from Create to Destroy, backgrounds loaded in
        /// one run are reused after Stop and Start.
        /// </summary>
        public override bool Create()
        {
            if ( base.Create() )
            {                
                mBattle = new Battle();
                mBattle.AddEventListener( BubbleEventType.EVENT_BATTLE_OVER_MSG, OnBattleOverHandler );
                mBattle.AddEventListener( BubbleEventType.EVENT_BATTLE_CREATE_MSG, OnBattleCreateHandler );
                mBattle.AddEventListener( BubbleEventType.EVENT_BATTLE_CREATE_FAILED_MSG, OnBattleCreateFailedHandler );
                mBattle.AddEventListener( BubbleEventType.EVENT_BATTLE_ATTACK_STATE_MSG, OnBattleAttackStateHandler ); 
                mBattle.AddEventListener( BubbleEventType.EVENT_BATTLE_CREATE_TEAM_MSG, OnBattleCreateTeamHandler);               
                mBattle.AddEventListener( BubbleEventType.EVENT_BATTLE_EFFECT_MSG, OnBattleEffectHandler);
                // A screen change refits the fight camera through CameraAdaptation.
                API.Event.Add(MessageDefine.Reserved_Message_Define_9, OnScreenChanged);
                bgObjDic = new Dictionary<string, GameObject>();
                return true;
            }            
            return false;
        }

        /// <summary>
        /// Needs both a successful base.Start and a non-null VarStore. Only then are the report
        /// fields parsed and the seven fight UI messages subscribed; Stop removes the same seven.
        /// The scene switch result is sent in both cases, with true or false.
        /// </summary>
        public override bool Start( VarStore varStore = null )
        {
            if ( base.Start( varStore ) && varStore != null )
            {                
                ParseBattleParam( varStore );
                API.Event.Add( MessageDefine.Fight_Replay, OnFightRePlayHandler );
                API.Event.Add( MessageDefine.Fight_Stop, OnFightStopHandler );
                API.Event.Add( MessageDefine.Fight_Change_ShowName, OnFightShowNameHandler );
                API.Event.Add( MessageDefine.Fight_Add_Speed, OnFightAddSpeedHandler );
                API.Event.Add( MessageDefine.Fight_Slow_Speed, OnFightSlowSpeedHandler );
                API.Event.Add( MessageDefine.Fight_Pause, OnFightPauseHandler );
                API.Event.Add( MessageDefine.Fight_Result_Close, OnFightResultCloseHandler );
                // Other parts wait for Scene_Switch_Result, so it is sent whether or not the start
                // worked.
                SendChangeSceneResult( true );
                return true;
            }
            LogHelper.LogWarning( "FightSceneService Start varstore is null" );
            SendChangeSceneResult( false );

            return false;
        }

        /// <summary>
        /// Payload is the fight scene type as an int, followed by the success flag, in that order.
        /// </summary>
        private void SendChangeSceneResult( bool bEnterSceneSuccess )
        {
            VarStore vsSend = VarStore.CreateVarStore();
            vsSend.AddInt( ( int )SceneManager.SceneType.FightScene );
            vsSend.AddBool( bEnterSceneSuccess );
            API.Event.Send( Launch.Event.EventDefine.Scene_Switch_Result , vsSend );
        }

        /// <summary>
        /// Reads the report fields in a fixed order, so the order of the Get calls must match how
        /// the VarStore was built. It is called from Start and, for a replay, from
        /// OnFightRePlayHandler. It also sets up the battle data, the loading screen and the
        /// resource loading.
        /// </summary>
        private void ParseBattleParam( VarStore varStore )
        {
            if ( varStore == null )
                return;
            // Reading starts at index 1, so entry 0 of the store is never read here.
            varStore.Position = 1;
            mStrActionInfo = varStore.GetString();
            mResult = ( FightResultType )varStore.GetInt();
            mAttacker_Json = varStore.GetString();
            mDefender_Json = varStore.GetString();
            mResultInfo = varStore.GetString();
            attackerData = new ArmyData( mAttacker_Json );
            defenderData = new ArmyData( mDefender_Json );
            mSelectUnitdata = varStore.GetObject() as BattleReportUnit;
            mResult = ( FightResultType )mSelectUnitdata.mBrrColResult;
            
            // The layout depends on the source. For GuideBattle an extra dialog-info object comes
            // next, and every field after it is shifted by one.
            mReportFrom = ( ReportFrom )varStore.GetInt();
            mDialogInfo = null;
            if ( mReportFrom == ReportFrom.GuideBattle )
            {
                mDialogInfo = varStore.GetObject() as DGuideBattleDialogInfo;
            }

            mChatRoleUI = varStore.GetString();
            CityUID = varStore.GetString();
            bMainCity = varStore.GetBool();
            mMainCityCameraPos = varStore.GetVector3();
            customData = varStore.GetObject() as CrossSceneCustomData;

            // Fills mArmyDataPlus from the action list. It must run after both ArmyData objects
            // are built, because talents are matched against their teams.
            parseTalentAndFlagByActionInfo(mStrActionInfo, attackerData, defenderData, out mArmyDataPlus);

            // The loading screen is skipped only when coming from the main city for a BattleOver
            // or GeneralChallenge report. In that case OnLoadFightSceneComplete calls PlayReverse
            // instead.
            if ( API.Scene.PrevSceneType != SceneManager.SceneType.MainCityScene ||
                ( mReportFrom != ReportFrom.BattleOver && mReportFrom != ReportFrom.GeneralChallenge ) )
            {
                API.CommonUI.StartLoading();
            }
            
            // When the terrain config has no entry for the report's show scene type, the type is
            // set to 25 before it reaches the battle. All later lookups and CameraMaxSize then use
            // 25.
            if (mSelectUnitdata != null )
            {
                var sceneSerializer = API.Serial.GetXmlSerializer<DBattleTerrainTypeSer>(string.Empty);
                if (sceneSerializer != null)
                {
                    var terrainInfo = sceneSerializer.GetByType(mSelectUnitdata.mShowSceneType);
                    if (terrainInfo == null)
                    {
                        mSelectUnitdata.mShowSceneType = 25;
                    }
                }
                // Enum and int fields are cast to uint for the battle. The result passed here is
                // the one just taken from the report unit.
                mBattle.SetBattleData(( uint )mSelectUnitdata.mTerrainType,
                    ( uint )mSelectUnitdata.mShowSceneType,
                    ( uint )mSelectUnitdata.mRandomSeed,
                    mSelectUnitdata.mBattleId,
                    mResultInfo,
                    mResult,
                    mSelectUnitdata.mBrrColSubType
                );
            }
           
            // A new loading pass only starts when no queue exists. OnLoadFightSceneComplete
            // destroys the queue and sets it to null, so a later re-parse, such as a replay with
            // data, loads again.
            if ( mLoaderQueue == null )
            {
                mLoaderQueue = new LoaderQueue();

                // BattleResUtils is one static instance held on Battle. It is created on first use
                // and given the current terrain each time.
                if (Battle.InsBattleRes == null)
                    Battle.InsBattleRes = new BattleResUtils();
                Battle.InsBattleRes.SetTerrainType(mBattle.mShowSceneType);

                mLoaderQueue.Add( Battle.InsBattleRes );
                // The scene loader is created and queued only once. Later passes load only the
                // battle resources and any backgrounds not yet cached.
                if (mSceneLoader == null)
                {
                    mSceneLoader = new SceneLoader();
                    mSceneLoader.Load("Battle");
                    mLoaderQueue.Add(mSceneLoader);
                }


                // Completion and progress listeners. OnLoadFightSceneComplete removes both before
                // destroying the queue.
                mLoaderQueue.AddEventListener( BubbleEventType.EVENT_RESOURCE_GROUP_COMPLETE, OnLoadFightSceneComplete );
                mLoaderQueue.AddEventListener( BubbleEventType.EVENT_RESOURCE_PROGRESS, OnLoadFightSceneProgress );
                

                var sceneSerializer = API.Serial.GetXmlSerializer<DBattleTerrainTypeSer>( string.Empty );
                if ( sceneSerializer != null )
                {
                    // The upground path is reset to empty on every pass, so terrains whose
                    // ShowType is not 1 have no upground. The background path is only set when
                    // terrain info exists.
                    mUpgroundPath = string.Empty;
                    var terrainInfo = sceneSerializer.GetByType( ( int )mBattle.mShowSceneType );
                    if ( terrainInfo != null )
                    {
                        // ShowType 1 terrains add an upground layer. The BattleOverview45 setting
                        // picks the "45" asset name for both layers.
                        if ( terrainInfo.ShowType == 1 )
                        {
                            if ( API.Setting.BattleOverview45 )
                            {
                                mUpgroundPath = API.StringHelper.StringBuilder(ResourceDefine.FightBackgroundPath, terrainInfo.Upground45);
                            }
                            else
                            {
                                mUpgroundPath = API.StringHelper.StringBuilder(ResourceDefine.FightBackgroundPath, terrainInfo.Upground);
                            }
                            // Paths already in bgObjDic were instantiated on an earlier run, so
                            // they are not loaded again. OnLoadFightSceneComplete takes them from
                            // the cache instead.
                            if ( !bgObjDic.ContainsKey( mUpgroundPath ) )
                            {
                                mLoaderQueue.Add( new ResLoader( mUpgroundPath ) );
                            }
                        }
                        
                        
                        if ( API.Setting.BattleOverview45 )
                        {
                            mBackgroundPath = API.StringHelper.StringBuilder(ResourceDefine.FightBackgroundPath, terrainInfo.Background45);
                        }
                        else
                        {
                            mBackgroundPath = API.StringHelper.StringBuilder(ResourceDefine.FightBackgroundPath, terrainInfo.Background);
                        }
                        if (!bgObjDic.ContainsKey(mBackgroundPath))
                        {
                            mLoaderQueue.Add(new ResLoader(mBackgroundPath));
                        }
                    }
                }
               
                // The queue starts only after every loader and listener has been added.
                mLoaderQueue.Start();

                // The fog manager is reused if it exists and handed to the battle. Its Init waits
                // for load completion.
                if ( API.Setting.FightSceneLighting )
                {
                    if ( mFightWarFogMgr == null )
                    {
                        mFightWarFogMgr = new FightWarFogMgr();
                    }

                    if ( mBattle != null && mFightWarFogMgr != null )
                    {
                        mBattle.SetFightWarFog( mFightWarFogMgr );
                    }
                }
            }
            
        }

        /// <summary>
        /// Turns the action list into armyDataPlus. Flag entries have the form
        /// "id,atkType,atkLv,defType,defLv". Talent-book entries have the form
        /// "id,camp,heroId,templateId[,heroId,templateId...]", where camp 0 is the attacker and
        /// camp 1 the defender. Each heroId is matched against that side's teams, and a match adds
        /// FreeTalentData with the team's armyPos plus 10000.
        /// </summary>
        void parseTalentAndFlagByActionInfo( string actionInfo, ArmyData attackArmyData, ArmyData defArmyData, out ArmyDataPlus armyDataPlus )
        {
            // Created before any check, so the out value is never null even when the armies have
            // no teams.
            armyDataPlus = new ArmyDataPlus();

            // Without teams on both sides nothing is parsed, and armyDataPlus keeps its defaults.
            if ( attackArmyData == null || attackArmyData.teams == null ||
                defArmyData == null || defArmyData.teams == null )
            {
                return;
            }

            var eachAction = actionInfo.Split( '#' );
            foreach ( var action in eachAction )
            {
                var actionItem = action.Split( ',' );
                // An empty or non-numeric action id, for example one left by a trailing '#', parses
                // to -1 and matches no action.
                int id = API.Tools.IntParse( actionItem[0], -1 );
                switch ( ( ActionID )id )
                {
                    case Civilization.GameLogic.UI.ActionID.BAI_BATTLE_FLAG_TYPE:
                        {
                            // length should be 5.
                            if ( actionItem.Length > 4 )
                            {
                                // Unparsable fields become 0. With fewer than five fields the flag
                                // values are left at their defaults.
                                armyDataPlus.atkFlagType = API.Tools.IntParse( actionItem[1] , 0);
                                armyDataPlus.atkFlagLv = API.Tools.IntParse( actionItem[2], 0);
                                armyDataPlus.defFlagType = API.Tools.IntParse( actionItem[3], 0);
                                armyDataPlus.defFlagLv = API.Tools.IntParse( actionItem[4], 0);
                            }
                        }
                        break;
                    case ActionID.BAI_BATTLE_TALENT_BOOK:
                        {
                            // A camp other than 0 or 1 matches neither branch, so every hero and
                            // template pair in the entry is ignored.
                            var actionCamp = API.Tools.IntParse( actionItem[1], 0);
                            string heroId = null;
                            string templateId = null;
                            // Fields are read in pairs from index 2. For example,
                            // "id,0,h7,t3,h9,t4" gives (h7,t3) and then (h9,t4).
                            for ( int i = 2; i < actionItem.Length; i += 2 )
                            {
                                heroId = actionItem[i];
                                templateId = actionItem[i+1];
                                if ( actionCamp == 0 )
                                {
                                    for ( int j = 0; j < attackArmyData.teams.Length; j++ )
                                    {
                                        if ( attackArmyData.teams[j].heroId == heroId )
                                        {
                                            // For example, an attacker team with heroId "h7" at
                                            // armyPos 3 gives FreeTalentData("h7", "t3", 10003).
                                            // The attacker loop stops at the first matching team.
                                            armyDataPlus.attackFreeTalentList.Add( new FreeTalentData( heroId, 
                                                templateId, attackArmyData.teams[j].armyPos + 10000 ) );
                                            break;
                                        }
                                    }
                                }
                                else if ( actionCamp == 1 )
                                {
                                    for ( int j = 0; j < defArmyData.teams.Length; j++ )
                                    {
                                        if ( defArmyData.teams[j].heroId == heroId )
                                        {
                                            // The defender loop has no break, so every defender
                                            // team whose heroId matches adds an entry.
                                            armyDataPlus.defenceFreeTalentList.Add( new FreeTalentData( heroId, 
                                                templateId, defArmyData.teams[j].armyPos + 10000 ) );
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Tears down what one run set up: the main panel, the heart timer, the team-head panel,
        /// the animations, the fog, the seven UI subscriptions from Start, and the background
        /// sound. The battle object, its event listeners and the background cache stay until
        /// Destroy.
        /// </summary>
        public override bool Stop()
        {
            if ( base.Stop() )
            {
                mAttacker_Json = string.Empty;
                mDefender_Json = string.Empty;
                // Resetting the flag lets the next run send its own reward query.
                bQueryReward = false;
                API.UIService.Close<FightMainPanelService>();
                Helper.Timer.DestroyTimer( BATTLE_HEART_TIME_COUNT );
                Helper.GUI.HidePanel<FightTeamHeadPanel>();
                // The panel is cleared, destroyed, unsubscribed and set to null. The next load
                // completion then creates a new one through ShowPanelLow.
                if ( mTeamHeadPanel != null )
                {
                    mTeamHeadPanel.Clear();
                    mTeamHeadPanel.Destroy();
                    mTeamHeadPanel.RemoveEventListener(BubbleEventType.EVENT_TEAMHEAD_SHOW, OnTeamHeadShowHandler);
                    mTeamHeadPanel = null;
                }

                if ( StartAnimation != null )
                    GameObject.Destroy( StartAnimation );

                if ( EndAnimation != null )
                    GameObject.Destroy( EndAnimation );

                // Set to null here, so ParseBattleParam creates a new manager on the next run when
                // lighting is on.
                if ( mFightWarFogMgr != null )
                {
                    mFightWarFogMgr.Clear();
                    mFightWarFogMgr = null;
                }

                API.Event.Remove( MessageDefine.Fight_Replay, OnFightRePlayHandler );
                API.Event.Remove( MessageDefine.Fight_Stop, OnFightStopHandler );
                API.Event.Remove( MessageDefine.Fight_Change_ShowName, OnFightShowNameHandler );
                API.Event.Remove( MessageDefine.Fight_Add_Speed, OnFightAddSpeedHandler );
                API.Event.Remove( MessageDefine.Fight_Slow_Speed, OnFightSlowSpeedHandler );
                API.Event.Remove( MessageDefine.Fight_Pause, OnFightPauseHandler );
                API.Event.Remove( MessageDefine.Fight_Result_Close, OnFightResultCloseHandler );

                API.Sound.StopBGAndAmbSound();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Final release. It returns the pooled task-finish effect, removes the six battle
        /// listeners and the screen listener added in Create, destroys the battle, and destroys
        /// every cached background object.
        /// </summary>
        public override bool Destroy()
        {
            if ( base.Destroy() )
            {
                if ( mTaskFinishEffect != null && mTaskFinishEffect.gameObject != null )
                {
                    // Pushed back under the same pool key that TryPlayRewardsAfterPlaying uses
                    // with PopItem.
                    API.CityPool.PushItem( "Effect_UI_TaskFinush_2", mTaskFinishEffect.gameObject );
                }

                mBattle.RemoveEventListener( BubbleEventType.EVENT_BATTLE_CREATE_TEAM_MSG, OnBattleCreateTeamHandler );
                mBattle.RemoveEventListener( BubbleEventType.EVENT_BATTLE_OVER_MSG, OnBattleOverHandler );
                mBattle.RemoveEventListener( BubbleEventType.EVENT_BATTLE_CREATE_MSG, OnBattleCreateHandler );
                mBattle.RemoveEventListener( BubbleEventType.EVENT_BATTLE_CREATE_FAILED_MSG, OnBattleCreateFailedHandler );
                mBattle.RemoveEventListener( BubbleEventType.EVENT_BATTLE_ATTACK_STATE_MSG, OnBattleAttackStateHandler );
                mBattle.RemoveEventListener( BubbleEventType.EVENT_BATTLE_EFFECT_MSG, OnBattleEffectHandler );
                API.Event.Remove(MessageDefine.Reserved_Message_Define_9, OnScreenChanged);

                // The listeners are removed before the battle is destroyed and set to null.
                // Handlers that check for null then do nothing.
                mBattle.Destroy();
                mBattle = null;
                // Each cached background is destroyed, then the cache is set to null. Only Create
                // builds it again.
                if (bgObjDic != null)
                {
                    foreach (var objBgPair in bgObjDic)
                    {
                        if (objBgPair.Value != null)
                        {
                            Helper.Asset.Destroy(objBgPair.Value);
                        }
                    }
                    bgObjDic.Clear();
                    bgObjDic = null;
                }
                Helper.GUI.DestroyPanel<FightTeamHeadPanel>();
                mArmyDataPlus = null;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds nothing to the base reset. Fight state is cleared only by Stop and Destroy.
        /// </summary>
        public override bool Reset()
        {
            if ( base.Reset() )
            {
                return true;
            }
            return false;
        }

        #region event
        /// <summary>
        /// Closing the result panel stops the battle's actors, if the battle still exists.
        /// </summary>
        private void OnFightResultCloseHandler( ObjectEvent oEvent )
        {
            if ( mBattle != null )
            {
                mBattle.StopActor();
            }
        }

        /// <summary>
        /// Forwards a battle effect to the team-head panel. The event data holds, in order, a
        /// parameter string, a position and a tag object. With three or more parameters, the effect
        /// type comes from [0] and the text from [1]. With one or two, the type comes from [0]
        /// (unparsable gives -1) and [0] is also passed as the text.
        /// </summary>
        private void OnBattleEffectHandler( BubbleEventBase bEvent )
        {
            if ( mTeamHeadPanel != null )
            {
                BubbleEvent battleEvent = bEvent as BubbleEvent;
                if ( battleEvent != null )
                {
                    string battleEffectParamStr = battleEvent.data.GetString();
                    string[] paramArray = BattleUtils.ResolveBattleParam( battleEffectParamStr );
                    if ( paramArray != null )
                    {
                        if ( paramArray.Length >= 3 )
                        {
                            int effectTypeInt = API.StringHelper.IntParse( paramArray[0] );
                            // The position and tag are read after the string, matching the order
                            // in which the event data was written.
                            Vector3 pos = battleEvent.data.GetVector3();
                            object tag = battleEvent.data.GetObject();
                            VarStore vs = VarStore.CreateVarStore();
                            vs.AddString( paramArray[1] );
                            vs.AddObject( tag );
                            mTeamHeadPanel.PlayEffect( ( FightTeamHeadPanel.EffectType )effectTypeInt, pos, vs );
                        }
                        else if ( paramArray.Length >= 1 )
                        {
                            int effectTypeInt = API.Tools.IntParse( paramArray[0], -1 );
                            Vector3 pos = battleEvent.data.GetVector3();
                            object tag = battleEvent.data.GetObject();
                            VarStore vs = VarStore.CreateVarStore();
                            vs.AddString( paramArray[0] );
                            vs.AddObject( tag );
                            mTeamHeadPanel.PlayEffect( ( FightTeamHeadPanel.EffectType )effectTypeInt, pos, vs );
                        }
                    }
                }
            }
        }

        private void OnFightStopHandler( ObjectEvent objectEvent )
        {
            StopFight();
        }

        /// <summary>
        /// Replays the current battle. It clears the heads, restarts the battle, re-parses the
        /// report when the message carries data, passes the unit and dialog info to a running main
        /// panel, and restarts the sound at the normal parameter.
        /// </summary>
        private void OnFightRePlayHandler( ObjectEvent oEvent )
        {
            if ( mBattle != null )
            {
                if ( mTeamHeadPanel != null )
                {
                    mTeamHeadPanel.Clear();
                }

                mBattle.Replay();
                // Re-parsing can start a new loader queue, because the first load completion sets
                // mLoaderQueue to null. The new completion then reuses the existing team-head
                // panel.
                if ( oEvent != null && oEvent.data != null )
                    ParseBattleParam( oEvent.data );
                if ( API.UIService.StateRunning<FightMainPanelService>() )
                {
                    VarStore vs = new VarStore();
                    vs.AddObject( this.mSelectUnitdata );
                    vs.AddObject( this.mDialogInfo );
                    API.UIService.Get<FightMainPanelService>().Replay( vs );
                }

                API.Sound.PlayBGAndAmbSound();
                API.Sound.SetBGSoundParamter( BATTLE_SOUND_KEY, Sound_Type_Normal );
            }
        }

        /// <summary>
        /// Seconds count shown in the main panel. It is reset to 0 when the start animation ends
        /// and when the fight stops.
        /// </summary>
        int time;
        /// <summary>
        /// Heart timer tick, repeated every 1 / battle speed seconds. It pushes both sides' soldier
        /// counts and the time count to a running main panel and refreshes the team heads. The
        /// count advances only while BattlePause is off.
        /// </summary>
        void OnBattleHeartTimer(VarStore varStore)
        {
            if (mBattle != null)
            {
                if ( API.UIService.StateRunning<FightMainPanelService>() && mBattle != null )
                {
                    API.UIService.Get<FightMainPanelService>().ChangeTeamCount( mBattle.AttackTeamSoldier, mBattle.DefendTeamSoldier );
                    if ( !API.Setting.BattlePause )
                    {
                        // Post-increment shows the current value and then adds one. Ticks show 0,
                        // 1, 2, and while paused the same value is shown again.
                        API.UIService.Get<FightMainPanelService>().SetTimeCount( time++ );
                    }
                    else
                    {
                        API.UIService.Get<FightMainPanelService>().SetTimeCount( time );
                    }
                }

                if (mTeamHeadPanel != null)
                {
                    mTeamHeadPanel.RefreshInfo();
                }
            }

            // Only a diagnostic. It logs when the main panel service runs during a fight.
            if (API.UIService.StateRunning<MainPanelService>())
            {
                LogHelper.LogWarning("MainPanelService is running when fighting!\t time:" + time.ToString());
            }
        }

        private void OnFightShowNameHandler( ObjectEvent oEvent )
        {
            if ( mTeamHeadPanel != null )
            {
                mTeamHeadPanel.SetHeadNameActive();
            }
        }

        /// <summary>
        /// Holds the result of the last reward send. A failed send leaves it false, so the next
        /// ReQueryReward tries again.
        /// </summary>
        private bool bQueryReward = false;

        /// <summary>
        /// Instance of the start animation. Stop and StopFight destroy it if it is still alive.
        /// </summary>
        private GameObject StartAnimation;
        private GameObject EndAnimation;
        /// <summary>
        /// Async callback for the start animation. When the battle has already stopped, no instance
        /// is made. Otherwise its AnimationDispatcher finish event starts the battle.
        /// </summary>
        void OnLoadGameStartAnimation(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            var asset = oAsset as GameObject;
            if (asset != null && mBattle != null)
            {                
                if ( !mBattle.isStop )
                {
                    StartAnimation = Helper.Asset.Instantiate( asset ) as GameObject;
                    StartAnimation.transform.localScale = Vector3.one;
                    StartAnimation.transform.localPosition = Vector3.zero;
                    StartAnimation.transform.localRotation = Quaternion.identity;

                    var dis = StartAnimation.GetComponent<AnimationDispatcher>();
                    if ( dis != null )
                    {
                        dis.AddEventListener( BubbleEventType.EVENT_ANIMATION_FINISH, OnStartAnimFinished );
                    }
                }
            }
            else
            {
                LogHelper.LogWarning("FightSceneService::OnLoadGameStartAnimation Load Failed.");
            }
        }

        /// <summary>
        /// Runs when the start animation ends. It resets the time and the army read positions,
        /// destroys the animation object, ticks the heart once, starts the repeating heart timer,
        /// and starts the battle with the report's delta time.
        /// </summary>
        private void OnStartAnimFinished(BubbleEventBase bEvent)
        {
            LogHelper.Log("Fight OnStartAnimFinished 1");
            if (API.UIService.StateRunning<MainPanelService>())
            {
                LogHelper.Log("MainPanelService is running!");
            }
            Launch.Event.AnimationEvent animationEvent = bEvent as Launch.Event.AnimationEvent;
            if (animationEvent != null)
            {
                time = 0;
                attackerData.Position = 0;
                defenderData.Position = 0;
                Helper.Asset.Destroy(animationEvent.target);
                if (mBattle != null)
                {
                    // The direct call shows time 0 at once, which leaves time at 1 for the first
                    // timer tick.
                    OnBattleHeartTimer(null);
                    Helper.Timer.CreateRepeatTimer(BATTLE_HEART_TIME_COUNT, 1, OnBattleHeartTimer);
                    if (mSelectUnitdata != null)
                    {
                        mBattle.Start(mSelectUnitdata.mBattleDeltaTime); // delta time             
                    }                   
                }  
            }
        }

        /// <summary>
        /// Loads the start animation unless this is a general-challenge BT_YANWU report whose date
        /// is within 5 of the server timestamp and whose round has a begin dialog. In that case the
        /// dialog opened from the create-team handler triggers the animation when it changes.
        /// </summary>
        private void OnBattleCreateHandler( BubbleEventBase bEvent )
        {
            LogHelper.Log("Fight OnBattleCreateHandler 1");
            if (API.UIService.StateRunning<MainPanelService>())
            {
                LogHelper.Log("MainPanelService is running!");
            }
            var csdsr = API.Serial.GetXmlSerializer<DCDialogSer>(string.Empty);
            var cgKVShip = API.Serial.GetXmlSerializer<DCDialogGeneralChallengeKVSer>(string.Empty);
            if (cgKVShip != null && csdsr != null && mSelectUnitdata != null && mSelectUnitdata.challengeType == ChallengeType.CHALLENGE_GENERAL &&
                mSelectUnitdata.mBattleType == BattleType.BT_YANWU && Mathf.Abs(API.GameTime.GetServerTimestamp - this.mSelectUnitdata.mBrrColDate) < 5.0f)
            {
                var cgInfo = cgKVShip.GetByRoundID(mSelectUnitdata.challengeLevel);
                if (cgInfo != null && csdsr.GetByID(cgInfo.BeginDialogID) != null)
                {
                    return;
                }
            }
            Helper.Asset.LoadAssetAsync( ResourceDefine.FIGHT_GAMESTART_ANIMATION, OnLoadGameStartAnimation );
        }

        /// <summary>
        /// When battle creation fails, the result panel opens at once, with no timer or dialogs.
        /// </summary>
        private void OnBattleCreateFailedHandler( BubbleEventBase bEvent )
        {
            OnShowBattleResultPanel();
        }

        /// <summary>
        /// Any attack-state event moves the background sound parameter to the attack value.
        /// </summary>
        private void OnBattleAttackStateHandler(BubbleEventBase bEvent)
        {
            BubbleEvent eve = bEvent as BubbleEvent;
            if (eve != null)
            {
                API.Sound.SetBGSoundParamter( BATTLE_SOUND_KEY, Sound_Type_Attack );
            }
        }

        /// <summary>
        /// Creates the head for a new team, using the team data of the matching side. Non-attack
        /// camps use the defender data. It then tries the begin dialog on every team event.
        /// </summary>
        void OnBattleCreateTeamHandler(BubbleEventBase bEvent)
        {
            BubbleEvent eve = bEvent as BubbleEvent;
            if (eve != null)
            {
                var vs = eve.data;
                if (vs != null)
                {
                    Team team = vs.GetObject() as Team;
                    if ( team != null)
                    {
                        if ( mTeamHeadPanel != null )
                        {
                            if ( team.Camp == BATTLE_CAMP.ATTACK )
                            {
                                mTeamHeadPanel.CreateTeam( team, attackerData.GetTeamData() );
                            }
                            else
                            {
                                mTeamHeadPanel.CreateTeam( team, defenderData.GetTeamData() );
                            }
                        }
                    }
                }
            }

            ShowDialogWhenBeginFight();
        }

        /// <summary>
        /// Opens the round's begin dialog under the same conditions OnBattleCreateHandler checks.
        /// It returns true only when the dialog opens. A dialog panel that is already running is
        /// not opened again, so repeated team events don't stack dialogs.
        /// </summary>
        private bool ShowDialogWhenBeginFight()
        {
            var csdsr = API.Serial.GetXmlSerializer<DCDialogSer>(string.Empty);
            var cgKVShip = API.Serial.GetXmlSerializer<DCDialogGeneralChallengeKVSer>(string.Empty);
            if (cgKVShip != null && csdsr != null && mSelectUnitdata != null && mSelectUnitdata.challengeType == ChallengeType.CHALLENGE_GENERAL &&
                mSelectUnitdata.mBattleType == BattleType.BT_YANWU && Mathf.Abs(API.GameTime.GetServerTimestamp - this.mSelectUnitdata.mBrrColDate) < 5.0f)
            {
                // Set as soon as the report qualifies, even when no dialog is found or opened.
                // This enables the end dialog later.
                mbShowCDialog = true;
                var cgInfo = cgKVShip.GetByRoundID(mSelectUnitdata.challengeLevel);
                if (cgInfo != null && csdsr.GetByID(cgInfo.BeginDialogID) != null &&
                    !API.UIService.StateRunning<CDialogPanelService>())
                {
                    VarStore vs = VarStore.CreateVarStore();
                    vs.AddObject(new CDialogDataFromOuter(cgInfo.BeginDialogID, "UI_Dialog_BeginFight_Title", null, null));
                    API.UIService.Open<CDialogPanelService>(vs);
                    API.UIService.Get<CDialogPanelService>().AddEventListener(
                        BubbleEventType.EVENT_DIALOG_CHANGE, OnDialogSvrStateChangeWhenBegin);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Picks the end dialog by the report's result code: 1 win, 2 failure, 0 draw, 3
        /// all-failure. Any other code leaves -1, which is looked up like any id. It has no
        /// timestamp check and needs mbShowCDialog. It returns true when a dialog opened, and
        /// StopFight then waits for it.
        /// </summary>
        private bool ShowDialogWhenStopFight()
        {
            var csdsr = API.Serial.GetXmlSerializer<DCDialogSer>(string.Empty);
            var cgKVShip = API.Serial.GetXmlSerializer<DCDialogGeneralChallengeKVSer>(string.Empty);
            if (cgKVShip != null && csdsr != null && mSelectUnitdata != null && mSelectUnitdata.challengeType == ChallengeType.CHALLENGE_GENERAL &&
                mbShowCDialog && mSelectUnitdata.mBattleType == BattleType.BT_YANWU)
            {
                var cgInfo = cgKVShip.GetByRoundID(mSelectUnitdata.challengeLevel);
                if (cgInfo != null)
                {
                    int dialogId = -1;
                    if (mSelectUnitdata.mBrrColResult == 1)
                    {
                        dialogId = cgInfo.WinDialogID;
                    }
                    else if (mSelectUnitdata.mBrrColResult == 2)
                    {
                        dialogId = cgInfo.FailureDialogID;
                    }
                    else if (mSelectUnitdata.mBrrColResult == 0)
                    {
                        dialogId = cgInfo.DrawDialogID;
                    }
                    else if (mSelectUnitdata.mBrrColResult == 3)
                    {
                        dialogId = cgInfo.AllFailureDailogID;
                    }
                    if (csdsr.GetByID(dialogId) != null && !API.UIService.StateRunning<CDialogPanelService>())
                    {
                        VarStore vs = VarStore.CreateVarStore();
                        vs.AddObject(new CDialogDataFromOuter(dialogId, "UI_Dialog_BeginFight_Title", null, null));
                        API.UIService.Open<CDialogPanelService>(vs);
                        API.UIService.Get<CDialogPanelService>().AddEventListener(
                            BubbleEventType.EVENT_DIALOG_CHANGE, OnDialogSvrStateChangeWhenEnd);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Begin-dialog change handler. The data holds a window name and an int. When the name
        /// contains "CDialogPanel" and the int is 0, the start animation loads, so the battle
        /// begins only after this dialog state.
        /// </summary>
        private void OnDialogSvrStateChangeWhenBegin(BubbleEventBase bEvent)
        {
            if (bEvent == null)
                return;

            var eve = bEvent as BubbleEvent;
            if (eve == null || eve.data == null)
                return;
            // The read position is reset before the indexed reads at 0 and 1.
            eve.data.Position = 0;

            var windowName = eve.data.GetString(0);
            var lost = eve.data.GetInt(1);
            if (windowName.Contains("CDialogPanel") && lost == 0)
            {
                Helper.Asset.LoadAssetAsync(ResourceDefine.FIGHT_GAMESTART_ANIMATION, OnLoadGameStartAnimation);
            }
        }

        /// <summary>
        /// End-dialog change handler. Under the same name and 0 check, it runs the tail StopFight
        /// skipped: reward query, result panel and Fight_End.
        /// </summary>
        private void OnDialogSvrStateChangeWhenEnd(BubbleEventBase bEvent)
        {
            if (bEvent == null)
                return;

            var eve = bEvent as BubbleEvent;
            if (eve == null || eve.data == null)
                return;
            eve.data.Position = 0;

            var windowName = eve.data.GetString(0);
            var lost = eve.data.GetInt(1);
            if (windowName.Contains("CDialogPanel") && lost == 0)
            {
                ReQueryReward();
                OnShowBattleResultPanel();

                API.Event.Send(MessageDefine.Fight_End, null);
            }
        }

        /// <summary>
        /// Queries the battle reward once per run, only for BattleOver and GeneralChallenge reports
        /// with a report uid. The payload is int 1 followed by the uid.
        /// </summary>
        private void ReQueryReward()
        {
            if (mReportFrom == ReportFrom.BattleOver || mReportFrom == ReportFrom.GeneralChallenge)
            {
                if (!bQueryReward && mSelectUnitdata != null && !string.IsNullOrEmpty(mSelectUnitdata.mstrBrrColUid))
                {
                    VarStore store = VarStore.CreateVarStore();
                    store.AddInt(1);
                    store.AddString(mSelectUnitdata.mstrBrrColUid);
                    bQueryReward = Helper.Net.SendCustom(ProtoCommand.ViewBattleReward, store);
                }
            }
        }

        private void OnBattleOverHandler(BubbleEventBase bEvent)
        {
            StopFight();
        }

        /// <summary>
        /// Ends the fight. It takes a last heart tick, destroys the timer, resets the counters and
        /// the army read positions, removes the animations, stops the battle and the sound, and
        /// then either waits for an end dialog or queries rewards, shows results and sends
        /// Fight_End.
        /// </summary>
        private void StopFight()
        {
            // The final tick pushes the last soldier counts and time before the timer is destroyed
            // and time is reset.
            OnBattleHeartTimer(null);
            Helper.Timer.DestroyTimer(BATTLE_HEART_TIME_COUNT);
            time = 0;
            if (attackerData != null)
                attackerData.Position = 0;
            if (defenderData != null)
                defenderData.Position = 0;

            if (StartAnimation != null)
                GameObject.Destroy(StartAnimation);
            if (EndAnimation != null)
                GameObject.Destroy(EndAnimation);

            if (mBattle != null)
            {
                if (mTeamHeadPanel != null)
                {
                    mTeamHeadPanel.Clear();
                }
                mBattle.Stop();
                API.Sound.StopBGAndAmbSound();
            }

            // When an end dialog opens, the result panel, reward query and Fight_End are left to
            // OnDialogSvrStateChangeWhenEnd.
            if (ShowDialogWhenStopFight())
                return;

            ReQueryReward();
            OnShowBattleResultPanel();

            API.Event.Send(MessageDefine.Fight_End, null);
        }

        /// <summary>
        /// Runs after the result panel. For BT_ARENA with result 1 it calls customData.DoSth. For
        /// BT_YANWU with result 1 and a reward id, it shows the award panel and plays the pooled
        /// task-finish effect on the fight camera, then sets customData to null so this reward is
        /// not shown again.
        /// </summary>
        void TryPlayRewardsAfterPlaying()
        {
            if ( null != customData )
            {
                switch ( customData.battleType )
                {
                    case BattleType.BT_ARENA:
                        {
                            if ( 1 == mSelectUnitdata.mBrrColResult )
                                customData.DoSth();

                        }
                        break;
                    case BattleType.BT_YANWU:
                        {
                            if ( 1 == mSelectUnitdata.mBrrColResult && 
                                !string.IsNullOrEmpty(customData.RewardID) )
                            {
                                var rewardIDList = new List<string>();
                                rewardIDList.Add( customData.RewardID );
                                API.CommonUI.ShowAwardPanel( rewardIDList );
                                GameObject obj = API.CityPool.PopItem( "Effect_UI_TaskFinush_2" );
                                if ( obj != null )
                                {
                                    mTaskFinishEffect = obj.GetComponent<EffectWatcher>();
                                    if ( mTaskFinishEffect != null )
                                    {
                                        // Attached to the fight camera at local (0, 0, 12), facing
                                        // the same way, at half scale, then restarted.
                                        mTaskFinishEffect.transform.SetParent( API.Camera.FightCamera.transform );
                                        mTaskFinishEffect.transform.localPosition = new Vector3( 0, 0, 12 );
                                        mTaskFinishEffect.transform.localRotation = Quaternion.identity;
                                        mTaskFinishEffect.transform.localScale = Vector3.one * 0.5f;
                                        mTaskFinishEffect.ResetEffect();
                                    }
                                }
                                customData = null;
                            }
                        }
                        break;
                }                
            }
        }

        /// <summary>
        /// Opens the battle result panel and tells a running main panel to show the result. The
        /// open mode comes from mReportFrom: MainPanel gives ReportPanel, BattleOver gives None,
        /// FormationChallenge gives FormationChallenge, GeneralChallenge gives GeneralChallenge for
        /// BT_YANWU and OverView otherwise, AliBattle and InnerCity give OverView, World_Chat and
        /// MainTips give Chat, and GuideBattle and any other source give OverView.
        /// </summary>
        private void OnShowBattleResultPanel()
        {
            LogHelper.Log("Fight OnShowBattleResultPanel 1");
            if (API.UIService.StateRunning<MainPanelService>())
            {
                LogHelper.Log("MainPanelService is running!");
            }
            if (mSelectUnitdata != null )
            {
                FightTurnSceneData turnSceneData = null;
                FightTurnSceneData.OpenType openType;

                switch ( mReportFrom )
                {
                    case ReportFrom.MainPanel:
                    case ReportFrom.BattleOver:
                    case ReportFrom.AliBattle:
                    case ReportFrom.InnerCity:
                    case ReportFrom.GeneralChallenge:
                    case ReportFrom.FormationChallenge:
                        {
                            openType = FightTurnSceneData.OpenType.OverView;
                            string castName = string.Empty;
                            if ( mReportFrom == ReportFrom.FormationChallenge )
                            {
                                openType = FightTurnSceneData.OpenType.FormationChallenge;
                                castName = "NewFormationChallengePanel";
                            }
                            else if ( mReportFrom == ReportFrom.GeneralChallenge )
                            {
                                if ( this.mSelectUnitdata != null && this.mSelectUnitdata.mBattleType == BattleType.BT_YANWU )
                                {
                                    openType = FightTurnSceneData.OpenType.GeneralChallenge;
                                    castName = "NewGeneralChallengePanel";
                                }
                            }
                            else if ( mReportFrom == ReportFrom.MainPanel )
                            {
                                openType = FightTurnSceneData.OpenType.ReportPanel;
                            }
                            else if ( mReportFrom == ReportFrom.BattleOver )
                            {
                                openType = FightTurnSceneData.OpenType.None;
                            }
                            // For the first group of sources, scene data is built only while the
                            // current scene is the fight scene. Otherwise null is passed as
                            // turnSceneData.
                            if ( API.Scene.CurSceneType == SceneManager.SceneType.FightScene )
                            {
                                // Coming from the main city, the camera target is tried from three
                                // sources in turn: the given position, then chunk 2 from a running
                                // TaskDataService, then the MainCityCastlePos config value. Each
                                // later source is used only when the one before gave Vector3.zero.
                                if ( API.Scene.PrevSceneType == SceneManager.SceneType.MainCityScene )
                                {                                    
                                    var cameraPos = mMainCityCameraPos;
                                    if ( cameraPos == Vector3.zero )
                                    {
                                        if ( API.DataService.StateRunning<TaskDataService>() )
                                        {
                                            var taskDataService = API.DataService.Get<TaskDataService>();
                                            if ( taskDataService != null )
                                                cameraPos = taskDataService.GetInnerCityChunckPosition( 2 );
                                        }
                                        if ( cameraPos == Vector3.zero )
                                        {
                                            cameraPos = API.StringHelper.ParseVector3(API.Text.GetGameConfigString(GameConfigDefine.MainCityCastlePos));
                                        }
                                    }
                                    turnSceneData = new FightTurnSceneData( openType, mReportFrom,
                                    string.IsNullOrEmpty( CityUID )? API.Role.MainCityUID : CityUID,
                                    cameraPos, castName );
                                }
                                else
                                {
                                    // Other previous scenes use the role's main city x and y as a
                                    // Vector2, with no panel name.
                                    turnSceneData = new FightTurnSceneData(openType, mReportFrom, new Vector2(API.Role.MainCityPos.x, API.Role.MainCityPos.y), string.Empty);
                                }
                            }
                        }
                        break;
                    case ReportFrom.World_Chat:
                    case ReportFrom.MainTips:
                        {
                            openType = FightTurnSceneData.OpenType.Chat;
                            turnSceneData = new FightTurnSceneData(openType, mReportFrom, new Vector2(API.Role.MainCityPos.x, API.Role.MainCityPos.y), string.Empty);
                        }
                        break;
                    case ReportFrom.GuideBattle:
                        {
                            openType = FightTurnSceneData.OpenType.OverView;
                            turnSceneData = new FightTurnSceneData(openType, mReportFrom, new Vector2(API.Role.MainCityPos.x, API.Role.MainCityPos.y), string.Empty);
                        }
                        break;
                    default:
                        {
                            openType = FightTurnSceneData.OpenType.OverView;
                            turnSceneData = new FightTurnSceneData(openType, mReportFrom, new Vector2(API.Role.MainCityPos.x, API.Role.MainCityPos.y), string.Empty);
                        }
                        break;
                }

                // The panel gets scene data, the report unit and the report detail in this order.
                // The detail bundles the result text, action list and both JSON strings.
                BattleReportDetail mBrrDetail = new BattleReportDetail( mSelectUnitdata, mResultInfo, mStrActionInfo, mAttacker_Json, mDefender_Json );
                VarStore vs = VarStore.CreateVarStore();
                vs.AddObject( turnSceneData ); //  FightTurnSceneData
                vs.AddObject( mSelectUnitdata ); //  BattleReportUnit
                vs.AddObject( mBrrDetail ); //  BattleReportDetail
                API.UIService.Open<BattleResultPanelService>( vs );                

                if ( API.UIService.StateRunning<FightMainPanelService>() )
                {
                    FightMainPanelService mFightMainService = API.UIService.Get<FightMainPanelService>();
                    mFightMainService.ShowResult();
                }
            }

            // Runs even when mSelectUnitdata is null and no panel opened.
            TryPlayRewardsAfterPlaying();
        }

        /// <summary>
        /// Lowers the speed by 0.1 only while the result stays above zero, and sets the heart timer
        /// period to 1 / speed. For example, 1.0 becomes 0.9 with a period of about 1.11 s. At 0.1
        /// the result is 0 and nothing changes.
        /// </summary>
        private void OnFightSlowSpeedHandler(ObjectEvent oEvent)
        {
            if (mBattle != null && mBattle.Speed > 0)
            {
                float newSpeed = mBattle.Speed - 0.1f;
                if (newSpeed > 0)
                {
                    mBattle.SetSpeed(newSpeed);
                    Helper.Timer.UpdateDurationForCount(BATTLE_HEART_TIME_COUNT, 1 / mBattle.Speed);

                    if (API.UIService.StateRunning<FightMainPanelService>())
                    {
                        API.UIService.Get<FightMainPanelService>().SetSpeed(newSpeed);
                    }
                }
            }
        }

        /// <summary>
        /// Only pauses the battle. The heart timer keeps firing, and the BattlePause setting alone
        /// decides whether time advances.
        /// </summary>
        private void OnFightPauseHandler(ObjectEvent oEvent)
        {
            if (mBattle != null)
            {
                mBattle.Pause();
            }            
        }

        /// <summary>
        /// Raises the speed by 0.1 with no upper limit and shortens the heart period to match. For
        /// example, 1.0 becomes 1.1 with a period of about 0.91 s.
        /// </summary>
        private void OnFightAddSpeedHandler(ObjectEvent oEvent)
        {
            if (mBattle != null && mBattle.Speed >= 0)
            {
                float newSpeed = mBattle.Speed + 0.1f;
                mBattle.SetSpeed(newSpeed);
                Helper.Timer.UpdateDurationForCount(BATTLE_HEART_TIME_COUNT, 1 / mBattle.Speed);

                if (API.UIService.StateRunning<FightMainPanelService>())
                {
                    API.UIService.Get<FightMainPanelService>().SetSpeed(newSpeed);
                }
            }
        }
        #endregion

        #region 部分接口实现
        /// <summary>
        /// Lower clamp and base upper clamp for the fight camera's orthographic size in
        /// CameraAdaptation.
        /// </summary>
        public const float CameraMinSize = 2.8f;
        public const float CameraMinmizeMaxSize = 5.0f;

        public void SwitchEffect()
        {
            if (mBattle == null)
                return;
        }

        /// <summary>
        /// Forwards to the battle's SwitchFlag when a battle exists.
        /// </summary>
        public void SwitchFlag()
        {
            if (mBattle == null)
                return;
            mBattle.SwitchFlag();
        }
        #endregion

        /// <summary>
        /// Forwards the actor pointer to the battle. Without a battle the result is
        /// ActorLayer.None.
        /// </summary>
        public Actor.ActorLayer GetActorLayer(IntPtr pActor)
        {
            if (mBattle == null)
                return Actor.ActorLayer.None;
            return mBattle.GetActorLayer(pActor);
        }

        /// <summary>
        /// Same forwarding as GetActorLayer, returning null when no battle exists.
        /// </summary>
        public Actor GetActor(IntPtr pActor)
        {
            if (mBattle == null)
                return null;
            return mBattle.GetActor(pActor);
        }

        #region 背景资源加载
        /// <summary>
        /// Non-null only between ParseBattleParam starting a load and OnLoadFightSceneComplete
        /// destroying it.
        /// </summary>
        private LoaderQueue mLoaderQueue;
        /// <summary>
        /// Instantiated background objects keyed by their full resource path. Objects for other
        /// terrains are deactivated, not destroyed, until Destroy.
        /// </summary>
        Dictionary<string, GameObject> bgObjDic;
        private string mBackgroundPath = string.Empty;
        private string mUpgroundPath = string.Empty;
        /// <summary>
        /// Passes progress to the common loading UI against a total of 1.
        /// </summary>
        void OnLoadFightSceneProgress(BubbleEventBase bEvent)
        {
            ProgressEvent eve = bEvent as ProgressEvent;
            if (eve != null)
            {
                API.CommonUI.LoadProgress(eve.progress, 1f);
            }
        }
        /// <summary>
        /// Finishes scene loading. It takes each background layer from the cache or instantiates it
        /// from the finished loader, places it at the world origin, deactivates the other cached
        /// layers, sets up the fog, and makes sure a fight camera exists. It then fits the camera,
        /// opens the panels, starts the sound, tears down the queue and announces load completion.
        /// </summary>
        void OnLoadFightSceneComplete(BubbleEventBase bEvent)
        {
            Vector3 bgViewScale = Vector3.one;
            if (mLoaderQueue != null)
            {
                GameObject bg = null;
                GameObject objGround = null;
                #region bg
                if (bgObjDic.ContainsKey(mBackgroundPath))
                {
                    bg = bgObjDic[mBackgroundPath];
                }
                else
                {
                    ResLoader resLoader = mLoaderQueue.GetCompleteLoader(mBackgroundPath) as ResLoader;
                    if (resLoader != null)
                    {
                        var res = resLoader.Data as GameObject;
                        if (res != null)
                        {
                            bg = Helper.Asset.Instantiate(res) as GameObject;
                            // Cached right after instantiation, so later runs with the same
                            // terrain skip both loading and instantiation.
                            bgObjDic.Add(mBackgroundPath, bg);
                        }
                    }
                }

                if (bg != null)
                {
                    bg.transform.SetParent(null);
                    bg.transform.position = Vector2.zero;
                    bg.transform.localScale = Vector3.one;
                    bg.gameObject.SetActive(true);
                }
                #endregion

                #region upground
                // With no upground, the path is empty. The lookup then finds nothing and no loader
                // is returned for it.
                if (bgObjDic.ContainsKey(mUpgroundPath))
                {
                    objGround = bgObjDic[mUpgroundPath];
                }
                else
                {                    
                    ResLoader tmpResLoader = mLoaderQueue.GetCompleteLoader(mUpgroundPath) as ResLoader;
                    if (tmpResLoader != null)
                    {
                        var groundRes = tmpResLoader.Data as GameObject;
                        if (groundRes != null)
                        {
                            objGround = Helper.Asset.Instantiate(groundRes) as GameObject;
                            bgObjDic.Add(mUpgroundPath, objGround);
                        }
                    }
                }

                if (objGround != null)
                {
                    objGround.transform.SetParent(null);
                    var position = Vector2.zero;
                    objGround.transform.position = position;
                    objGround.transform.localScale = Vector3.one;
                    objGround.gameObject.SetActive(true);

                    var sr_deep = objGround.GetComponent<SpriteRenderDeep>();
                    if ( sr_deep == null )
                    {
                        // The upground draws at Layer_Higher, so a SpriteRenderDeep is added when
                        // the prefab lacks one.
                        sr_deep = objGround.AddComponent<SpriteRenderDeep>();
                    }
                    sr_deep.Layer = Launch.Define.GameLayerSortDefine.Layer_Higher;
                    // Read after localScale was set to one, so the fog receives (1,1,1) in either
                    // case.
                    bgViewScale = objGround.transform.localScale;

                    var render = objGround.GetComponent<SpriteRenderer>();
                    if (render != null)
                    {
                        float renderHeight = render.sprite.rect.height;
                        // The upground is centered horizontally, and its screen y is spriteHeight
                        // * Screen.height / 2048. For example, a 512-pixel-high sprite on a
                        // 1080-high screen gives y = 256 / (1024 / 1080) = 270. The point is then
                        // converted through the fight camera.
                        var screenPos = new Vector2(Screen.width / 2, renderHeight/ 2 / ((float)1024/ Screen.height) );
                        Vector2 worldPos = API.Camera.FightCamera.ScreenToWorldPoint( screenPos );
                        objGround.transform.position = worldPos;
                    }
                }
                #endregion
                // Backgrounds cached from other terrains stay in the dictionary but are hidden.
                foreach (KeyValuePair<string, GameObject> objBgPair in bgObjDic)
                {
                    if (objBgPair.Value != null && objBgPair.Key != mUpgroundPath && objBgPair.Key != mBackgroundPath)
                    {
                        objBgPair.Value.SetActive(false);
                    }

                }

                if ( mFightWarFogMgr != null )
                {
                    mFightWarFogMgr.Init( bgViewScale, Vector2.zero );
                }
            }

            // This pairs with the loading screen skipped in ParseBattleParam for the same sources:
            // the transition plays in reverse instead.
            if ( API.Scene.PrevSceneType == SceneManager.SceneType.MainCityScene )
            {
                if ( mReportFrom == ReportFrom.BattleOver
                    || mReportFrom == ReportFrom.GeneralChallenge )
                {
                    API.CommonUI.PlayReverse();
                }
            }

            // The fight scene's camera, found by its tag (API.Camera.FightCamera).
            if ( API.Camera.FightCamera == null )
            {
                GameObject camera = new GameObject( "FightCamera" );
                camera.tag = "FightCamera";
                camera.AddComponent<Camera>().orthographic = true;
            }
            // Runs after the camera is known to exist, because CameraAdaptation reads its aspect.
            CameraAdaptation();
            VarStore vs = new VarStore();
            vs.AddObject( this.mSelectUnitdata );
            vs.AddObject( this.mDialogInfo );
            // Both panels receive the unit and dialog info in this order.
            if ( !API.UIService.StateRunning<FightMainPanelService>() )
            {
                API.UIService.OpenGround<FightMainPanelService>( vs );
            }
            if ( mTeamHeadPanel == null )
            {
                // The first time, the panel is created and subscribed, and its show event loads
                // the battle. When the panel is reused, it gets new data and the load handler is
                // called directly.
                mTeamHeadPanel = Helper.GUI.ShowPanelLow<FightTeamHeadPanel>( vs );
                mTeamHeadPanel.AddEventListener(BubbleEventType.EVENT_TEAMHEAD_SHOW, OnTeamHeadShowHandler);
            }
            else
            {
                mTeamHeadPanel.SetBattleData( vs );
                OnTeamHeadShowHandler( null );
            }
            API.Sound.PlayBGAndAmbSound();

            // Both listeners are removed before the queue is destroyed and set to null. The next
            // ParseBattleParam then builds a fresh queue.
            mLoaderQueue.RemoveEventListener( BubbleEventType.EVENT_RESOURCE_GROUP_COMPLETE, OnLoadFightSceneComplete );
            mLoaderQueue.RemoveEventListener( BubbleEventType.EVENT_RESOURCE_PROGRESS, OnLoadFightSceneProgress );
            mLoaderQueue.Destroy();
            mLoaderQueue = null;

            var varStoreForSceneLoadComplete = VarStore.CreateVarStore();
            varStoreForSceneLoadComplete.AddInt( ( int )API.Scene.CurSceneType );
            // Payload is the current scene type as an int.
            API.Event.Send( Launch.Event.EventDefine.MainCitySceneServiceLoadCompleteEvent, varStoreForSceneLoadComplete );
                        
        }
        #endregion

        /// <summary>
        /// 摄像机自适应
        /// </summary>
        private void OnScreenChanged(ObjectEvent oEvent)
        {
            CameraAdaptation();
        }

        /// <summary>
        /// Fits the orthographic size. The target aspect is the larger of 16:9 and the screen
        /// aspect, the scale is target / camera aspect, and the size is scale * CameraMaxSize
        /// clamped to [2.8, CameraMaxSize]. For example, a camera aspect of 2.0 on a 16:9 screen
        /// gives 1.778 / 2.0 = 0.889 and a size of 4.44. A 4:3 camera aspect gives 1.333, which is
        /// clamped to 5.0.
        /// </summary>
        private void CameraAdaptation()
        {
            var cameraB = API.Camera.FightCamera;
            var bestAspectRatio = cameraB.aspect;
            var targetAspectRatio = 16.0f / 9.0f;
            var screenAspecctRatio = (float)Screen.width / Screen.height;
            targetAspectRatio = targetAspectRatio < screenAspecctRatio ? screenAspecctRatio : targetAspectRatio;            
            var scaleValue = targetAspectRatio / bestAspectRatio;
            cameraB.orthographicSize = Mathf.Clamp(scaleValue * CameraMaxSize, CameraMinSize, CameraMaxSize);
            if (mFightWarFogMgr != null)
            {
                // True when the scale is 1 or more. In the 2.0 example above it is false.
                mFightWarFogMgr.mCalculateBattlePosAlongWidth = (scaleValue < 1 ? false : true );
            }
        }

        /// <summary>
        /// Hides the loading screen and loads the battle from both JSON strings and the parsed flag
        /// and talent data. A failed load is only logged.
        /// </summary>
        void OnTeamHeadShowHandler(BubbleEventBase bEvent)
        {
            API.CommonUI.StopLoading();
            if (!mBattle.Load(mAttacker_Json, mDefender_Json, mArmyDataPlus))
            {
                LogHelper.LogError("FightSceneService::Start BattleLogic Load Failed!");
            }
        }

        #region powerbar
        /// <summary>
        /// Pooled effect taken in TryPlayRewardsAfterPlaying and pushed back to the pool in
        /// Destroy.
        /// </summary>
        private EffectWatcher mTaskFinishEffect;
        #endregion
    }
}
