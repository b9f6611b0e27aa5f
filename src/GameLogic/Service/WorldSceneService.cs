/*
 * Runs the world-map scene and turns world-map server packets into the tile and building records
 * that WorldMapManager keeps. Start registers the server-message and event handlers and loads the
 * "WorldMap" scene through a LoaderQueue; when the queue finishes, CreateWorldMap creates the map
 * manager, and its init event then fixes the starting tile, opens the march and army data services
 * and starts the sound. Server packets are read from index 2 with a running cursor p, decoded into
 * TileInfo and WorldBuildInfo entries and pushed to mWorldCity, while cells of the requested
 * rectangles that a grid packet leaves out are reset. The loading bar is advanced in fixed steps
 * by SetProgress and hidden once both the initial view and the region data report finished, with a
 * count timer as fallback. Stop, Reset and Destroy remove the same handlers that Start adds, close
 * the opened services and clear the cached buildings, so any handler added in one place has to be
 * mirrored in the others.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.LoadUtils;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Utils;
using Civilization.GameLogic.View;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Tools;
using Civilization.Lanuch.Serializer;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 场景内容业务控制类
    /// </summary>
    public class WorldSceneService : BaseService
    {
        /// <summary>
        /// Client-to-server sub-message ids, written as the first int of a CLIENT_CUSTOMMSG_MAP
        /// payload (OnClickArmyMarch writes CS_SUB_MSG_MARCH this way); the values are not
        /// contiguous and are not in numeric order, for example 16 is declared after 21.
        /// </summary>
        public const int CS_SUB_MSG_QUERY_GRIDS = 1;
        public const int CS_SUB_MSG_QUERY_GRID = 2;
        public const int CS_SUB_MSG_MARCH = 3;
        public const int CS_SUB_MSG_MAIN_CITY = 4;
        public const int CS_SUB_MSG_QUERY_ARMY_COUNT = 5;
        public const int CS_SUB_MSG_WITHDRAW_NOW = 6;
        public const int CS_SUB_MSG_BYTE_FILE_VERSION = 7;

        // 占领
        public const int CS_SUB_MSG_DROP_GRID = 8;
        public const int CS_SUB_MSG_CANCEL_DROP = 9;
        public const int CS_SUB_MSG_DROP_CITY = 10;
        public const int CS_SUB_MSG_CANCEL_DROP_CITY = 11;
        public const int CS_SUB_MSG_RESGRID_REACH_LIMIT = 12;   // 资源田占领达到上限
        public const int CS_SUB_MSG_INIT_AVOID_WAR = 13;        // 初始免战
        public const int CS_SUB_MSG_CANCEL_INIT_AVOID_WAR = 14; // 取消初始免战
        public const int CS_SUB_MSG_QUERY_AVOID_STATE = 15;     // 查询免战状态
        public const int CS_SUB_MSG_GRIDS_LIST = 17; // 查询地块列表
        public const int CS_SUB_MSG_GRID_ONE = 18; // 查询单格地块
        public const int CS_SUB_MSG_INIT_ALL_AVOID_WAR = 21; // 查询全部免战状态
        public const int CS_SUB_MSG_GROUP_ARMY_RECRUIT = 16; // 本城出征部队批量召回
        public const int CS_SUB_MSG_GROUP_MARCH = 22; // 批量出征
        public const int CS_SUB_MSG_FORCEFULLY_DECLARE = 23; // 强制宣战
        public const int CS_SUB_MSG_FORCEFULLY_DECLARE_CANCEL = 24; // 取消强制宣战
        public const int CS_SUB_MSG_FORCEFULLY_DECLARE_QUERY = 25; // 强制宣战查询
        public const int CS_SUB_MSG_WILD_OCCUPATION = 29; //查询野岛占领
        public const int CS_SUB_MSG_QUERY_ARMIES_ON_MAP = 40; // 统一批量查询格子信息
        public const int CS_SUB_MSG_CANCEL_AUTO_MARCH = 50; // 取消自动往返

        /// <summary>
        /// Server-to-client sub-message ids that OnSceneHandler reads at index 2 of a
        /// SERVER_CUSTOMMSG_MAP packet; several reuse numbers of the client-side table, so the two
        /// tables must not be mixed up when matching a packet.
        /// </summary>
        public const int SC_SUB_MSG_QUERY_GRIDS = 1;
        public const int SC_SUB_MSG_MAIN_CITY = 2;
        public const int SC_SUB_MSG_GRID_INFO = 3;
        public const int SC_SUB_MSG_GRID_REFRESH = 4;
        public const int SC_SUB_MSG_QUERY_CITIES = 5;
        public const int SC_SUB_MSG_QUERY_ARMY_COUNT = 6;
        public const int SC_SUB_MSG_BYTE_FILE_VERSION = 7;
        // 占领
        public const int SC_SUB_MSG_DROP_GRID = 8;
        public const int SC_SUB_MSG_CANCEL_DROP = 9;
        public const int SC_SUB_MSG_DROP_CITY = 10;
        public const int SC_SUB_MSG_CANCEL_DROP_CITY = 11;
        public const int SC_SUB_MSG_RESGRID_REACH_LIMIT = 12; // 资源田占领达到上限
        public const int SC_SUB_MSG_INIT_AVOID_WAR = 13; // 初始免战
        public const int SC_SUB_MSG_CANCEL_INIT_AVOID_WAR = 14; // 取消初始免战
        public const int SC_SUB_MSG_DYNAMIC_RES_INFO = 15; // 函数消息
        public const int SC_SUB_MSG_UPDATE_CITIES = 16; // 主动推送玩家新获得黄金矿点城池
        public const int SC_SUB_MSG_GRID_LIST = 19; // 查询地块列表
        public const int SC_SUB_MSG_GRID_ONE = 20; // 查询单格地块
        public const int SC_SUB_MSG_UPDATE_CITIES_OPP = 21; // 主动推送玩家新获得黄金矿点城池
        public const int SC_SUB_MSG_FORCEFULLY_DECLARE_QUERY = 25; // 强制宣战查询
        public const int SC_SUB_MSG_WILD_OCCUPATION = 26; // 野岛查询
        public const int SC_SUB_MSG_GO_TO = 27; // GM强制传送
        public const int SC_SUB_WILD_BUILG_INFO = 28; // GM测试冒出来一个野建

        /// <summary>
        /// Refresh cadence codes, where 0 marks an unset value.
        /// </summary>
        public enum WildRefreshType
        {
            REFRESH_TYPE_INVALID = 0,
            REFRESH_TYPE_WEEKDAY = 1,
            REFRESH_TYPE_DAY = 2,
        }

        /// <summary>
        /// Fight result codes numbered implicitly from 0 upwards, so SUCCESS is 1, NEXT_WEEK is 2
        /// and NEXT_DAY is 3; inserting a member shifts all values that follow.
        /// </summary>
        public enum WildIslandFightResult
        {
            ISLAND_FIGHT_RESULT_INVALID = 0,// 无效
            ISLAND_FIGHT_RESULT_SUCCESS,// 1 成功
            ISLAND_FIGHT_RESULT_NEXT_WEEK,// 2 下周活动
            ISLAND_FIGHT_RESULT_NEXT_DAY,// 3 下日活动
        }

        /// <summary>
        /// Sub-message ids that OnBigTreasureCallBack reads at index 2 of a
        /// SERVER_CUSTOMMSG_BIG_TREASURE packet.
        /// </summary>
        public enum BIG_TREASURE_SUBMSG
        {
            BIG_TREASURE_SUB_MSG_REWARD_TIPS = 1,
            BIG_TREASURE_SUB_MSG_DESTORY_TREASURE = 2,
        }

        /// <summary>
        /// One entry of the player table at the head of a grid packet; OnNewMapGridsHandler keys it
        /// by its 1-based position in that table, and mAllianceID is likewise a 1-based position in
        /// the packet's alliance table, not a global id.
        /// </summary>
        public class GridPlayerRelationClass
        {
            public int mPlayerID;
            public int mAllianceID;
            public string mPlayerName;
            public string mPlayerUID;

            public GridPlayerRelationClass(int playerID, int allianceID, string playerName, string playerUID)
            {
                mPlayerID = playerID;
                mAllianceID = allianceID;
                mPlayerName = playerName;
                mPlayerUID = playerUID;
            }
        }

        /// <summary>
        /// One entry of the packet's alliance table; mAds is the relation sent by the server, which
        /// the SetTileBelongData helpers may replace with GRID_BELONG_ALLIANCE or GRID_BELONG_SELF
        /// when the name matches the local role.
        /// </summary>
        public class GridAllianceRelationClass
        {
            public int mAllianceID;
            public string mAllianceFullName;
            public string mAllianceShortName;
            public TileAds mAds;

            public GridAllianceRelationClass(int allianceID, string allianceFullName, string allianceShortName, TileAds ads)
            {
                mAllianceID = allianceID;
                mAllianceFullName = allianceFullName;
                mAllianceShortName = allianceShortName;
                mAds = ads;
            }
        }

        /// <summary>
        /// Server coordinates of the main city taken from the last SC_SUB_MSG_MAIN_CITY packet;
        /// OnRecivedMainInfo also forwards them to API.Role through StartWorldMap.
        /// </summary>
        public IntVector2 MainPosition;

        /// <summary>
        /// Starting tile in server coordinates; int.MinValue means Start received none, and
        /// TileMapInitFinished then falls back to the role's main city or the first sub or extra
        /// city. TilMapInitViewFinished later refreshes grid info around this same tile.
        /// </summary>
        private int TileX = int.MinValue;
        private int TileY = int.MinValue;
        /// <summary>
        /// Set only by TilMapInitViewFinished; SetProgress and OnCheckLoadTimerHandler hide the
        /// loading screen only when this and the region service's load flag are both true.
        /// </summary>
        private bool mbTileMapInitViewFinished = false;

        /// <summary>
        /// Taken from WorldMapManager in TileMapInitFinished and null until then, which is why most
        /// handlers test it before refreshing tiles or builds.
        /// </summary>
        public WorldCityLogic mWorldCity { get; private set; }

        /// <summary>
        /// Created in TileMapInitFinished over the tile map; Stop and Reset clear it, Destroy
        /// destroys it.
        /// </summary>
        public MarchLogic mWorldMarch { get; private set; }

        /// <summary>
        /// Packed coordinate of the last tile whose detail info arrived; whenever a later packet
        /// changes that same coordinate, the handlers call RequestTileDedailInfo again so the
        /// detail view shows current data.
        /// </summary>
        public uint mLastRequestDetailInfoCoord { get; private set; }

        /// <summary>
        /// Fake loading fraction raised by 0.08 on every SetProgress() call without an argument and
        /// capped at 0.79; Start and Stop reset it to 0.
        /// </summary>
        private float mPrevLoadQueueVal = 0;

        /// <summary>
        /// Queue that loads the "WorldMap" scene; its completion event is what starts map creation,
        /// and Stop detaches that listener so a scene left early never builds its map.
        /// </summary>
        private LoaderQueue mLoaderQueue;

        /// <summary>
        /// Role name parsed from the main-city packet by StartWorldMap.
        /// </summary>
        private string mRoleName;

        /// <summary>
        /// “表现”层很多数据引用点
        /// </summary>
        private Transform transform;

        /// <summary>
        /// “逻辑”层数据：便于缓存已建造建筑
        /// </summary>
        private Dictionary<uint, WorldBuildInfo> mSaveCitynormalTileCoordList = null; // 存放建筑对象\地块坐标
        /// <summary>
        /// The local player's personal builds as last shown; UpdateSelfPersonalBuild diffs the new
        /// set against it and then replaces it, and ClearAllBuild removes every entry from the
        /// display.
        /// </summary>
        private Dictionary<uint, WorldBuildInfo> mSaveSelfPersonalList = null;
        /// <summary>
        /// Other players' personal builds tracked for removal; ClearAllBuild removes each of them
        /// through mWorldCity and empties the dictionary.
        /// </summary>
        private Dictionary<uint, WorldBuildInfo> mSaveOtherPersonalList = null;

        /// <summary>
        /// Capital-area cells keyed by position, filled in TileMapInitFinished;
        /// OnTileAllocateHandler does nothing while this is still null.
        /// </summary>
        private Dictionary<IntVector2, AreaType> mAllCityArea = null;

        /// <summary>
        /// SceneManager下载完成后，下一帧需做的操作
        /// </summary>
        private VarStore mLoadSceneCompleteActionVar = null;
        /// <summary>
        /// Optional callback passed at index 3 of Start's VarStore; OnLoaderQueueComplete queues it
        /// for the next frame with mLoadSceneCompleteActionVar, which holds the values from index 4
        /// on.
        /// </summary>
        private OnNextEnterFrameDelegate mLoadSceneCompleteAction = null;

        /// <summary>
        /// True only on screens at least 1.46 times wider than tall that are not iPhone or Android;
        /// it decides whether OnTileAllocateHandler is subscribed, both in Start and in Reset.
        /// </summary>
        private bool mShowResImed = false;
        /// <summary>
        /// Timer name shared by SetProgress, OnCheckLoadTimerHandler, Stop and Destroy, so every
        /// one of them addresses the same single fallback timer.
        /// </summary>
        private const string mCheckProgressTimer = "LoadProgressTimer111";

        /// <summary>
        /// 世界城镇、资源等数据信息（初始化NONE，顶部放置新的数据，非顶部论作类型、等级数据优先级更新）
        ///客户端用的选中边框、文字信息层使用，从层数到图数
        /// </summary>
        private Dictionary<uint, Dictionary<WorldSceneItemType, WorldSceneSubData>> mWorldSceneItemDic;

        /// <summary>
        /// Allocates the three build caches and the scene-item dictionary only when the base
        /// service created successfully; later code such as UpdateSelfPersonalBuild copies
        /// mSaveSelfPersonalList.Values without a null check and depends on this having run.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                mSaveCitynormalTileCoordList = new Dictionary<uint, WorldBuildInfo>();
                mSaveSelfPersonalList = new Dictionary<uint, WorldBuildInfo>();
                mSaveOtherPersonalList = new Dictionary<uint, WorldBuildInfo>();
                mWorldSceneItemDic = new Dictionary<uint, Dictionary<WorldSceneItemType, WorldSceneSubData>>();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Expects an optional VarStore where index 1 and 2 hold the starting tile, index 3 a
        /// next-frame delegate and indices from 4 on the delegate's arguments; it subscribes every
        /// handler, starts the scene load and reports the switch result. With x=120, y=340, a
        /// delegate and two arguments in a 6-value store, TileX=120, TileY=340 and a 2-value
        /// argument store are kept.
        /// </summary>
        public override bool Start(VarStore varStore)
        {
            // 经验条，服务器连接中的
            mPrevLoadQueueVal = 0;

            if (base.Start(varStore))
            {
                // Only a started base service goes on to register handlers; a failed base start
                // jumps to SendChangeSceneResult(false).
                LogHelper.LogWarning(" 流程日志： WorldSceneService  Start");
                // More than one value is required before the tile is read; a null or short store
                // leaves TileX and TileY at int.MinValue, which TileMapInitFinished treats as "no
                // start tile".
                if (varStore != null && varStore.GetCount() > 1)
                {
                    TileX = varStore.GetInt(1);
                    TileY = varStore.GetInt(2);

                    // A delegate is only looked for when the store holds more than three values,
                    // so a store with just the tile leaves mLoadSceneCompleteAction null and
                    // nothing is queued after loading.
                    if (varStore.GetCount() > 3)
                    {
                        mLoadSceneCompleteAction = varStore.GetDelegate(3) as OnNextEnterFrameDelegate;

                        // A separate store is created for the delegate's arguments so they remain
                        // available after Start returns and the caller's store is reused.
                        mLoadSceneCompleteActionVar = VarStore.CreateVarStore();
                        mLoadSceneCompleteActionVar.Append(varStore, 4, varStore.GetCount());
                    }
                }

                //High Mode
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_CATAPULT_RESULT, OnCatapultHandler);

                // Server-message handlers added here are removed in Stop and removed then re-added
                // in Reset; each new registration needs the matching removal in both places or a
                // stale handler keeps firing after the scene ends.
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnSceneHandler);
                //alliance fort
                API.Recived.RegistCustomCallback((ushort)OP.OPCode.SC_CUSTOM, OnFortHandler);
                //big treasure
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_BIG_TREASURE, OnBigTreasureCallBack);
                //grid
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_NEW_MAP_GRIDS, OnNewMapGridsHandler);
                // Navigation and city-record events from other services; Stop and Reset remove
                // exactly this set.
                API.Event.Add(EventDefine.WorldMap_GotoPos, OnWorldMapGotoPosHandler);
                API.Event.Add(EventDefine.WorldMap_GotoCityByPos, OnWorldMapGotoMainCityHandler);
                API.Event.Add(EventDefine.March_GotoPos, OnMarchGotoPosHandler);
                API.Event.Add(EventDefine.CityRecord_Change, OnCityRecordChange);
                API.Event.Add(EventDefine.ExtraCityRecord_Change, OnExtraCityRecordChange);

                // Reserved event ids carry other players' personal build updates, singularity
                // updates and army-on-grid changes, routed to the three handlers below.
                API.Event.Add(EventDefine.Reserved_Message_Define_2, OnUpdateOtherPersonalBuild);
                API.Event.Add(EventDefine.Reserved_Message_Define_10, OnReceiveSingularityInfo);
                API.Event.Add(EventDefine.Reserved_Message_Define_11, OnUpdateArmyOnGrid);

                // For a 1920x1080 desktop the ratio is about 1.78, so buildings are refreshed
                // immediately on tile allocation; a 1024x768 window (about 1.33) or any phone
                // skips that subscription.
                float curScreenRate = (float)Screen.width / (float)Screen.height;
                if (curScreenRate < 1.46f || LaunchInfo.bIPhone || LaunchInfo.bAndroid)
                {
                    mShowResImed = false;
                }
                else
                {
                    mShowResImed = true;
                    LaunchObjectEventListener.Ins.Add(LaunchEventDefine.TileAllocate, OnTileAllocateHandler);
                }

                // Subscribes to the player's personal build record before querying it, so the
                // answer to QuerySelfPesonalData already reaches OnSelfPersonalRecordChange.
                PersonalBuildDataService perBuildDataService = API.DataService.Get<PersonalBuildDataService>();
                if (perBuildDataService != null && perBuildDataService.perBuildRecord != null)
                {
                    perBuildDataService.perBuildRecord.RegistCallback(OnSelfPersonalRecordChange);
                    perBuildDataService.QuerySelfPesonalData();
                }
                // Rebinding the guild name lets OnGuildNameChange relabel the main city when the
                // player's alliance changes.
                API.Role.BindProp("GuildName", OnGuildNameChange);

                // The loading screen is shown only when not coming from the main city scene;
                // SetProgress checks the same condition, so progress updates are skipped whenever
                // no loading screen was opened.
                if (API.Scene.PrevSceneType != SceneManager.SceneType.MainCityScene)
                {
                    API.CommonUI.StartLoading();
                }

                // Arriving from login or character creation counts as a fresh login: it is
                // reported to the channel tracking SDK and the nobility level's Google award, if
                // one is configured, is unlocked.
                if (API.Scene.PrevSceneType == SceneManager.SceneType.LoginScene || API.Scene.PrevSceneType == SceneManager.SceneType.CreatScene)
                {

                    Helper.Sdk.TrackChannel.ChannelTrackSubmitLogin(API.Role.Level, API.Role.Name, API.Role.UniqueId,
                        0, API.Role.ServerID.ToString(), Civilization.Launch.Utils.Config.serverName, API.Role.AccountID.ToString(), API.Role.RoleCreateTime.ToString());

                    // 勋爵成就
                    NobilityConfSerializer NobilityInfoSer = API.Serial.GetSerializer<NobilityConfSerializer>();
                    if (NobilityInfoSer != null)
                    {
                        int iLevel = API.Role.Nobility;
                        NobilityConfInfo tNobilityInfo = NobilityInfoSer.GetNobilityInfoById(iLevel);
                        if ( tNobilityInfo != null && !string.IsNullOrEmpty(tNobilityInfo.GoogleId))
                        {
                            Helper.Sdk.Abroad.UnLockGoogleAward(tNobilityInfo.GoogleId);
                        }
                    }
                }

                // The global object pool is initialised before the scene starts loading so map
                // objects can be taken from it once the map is created.
                API.GlobalPool.Init();

                // Only the "WorldMap" scene is queued; OnLoaderQueueComplete continues the startup
                // when the queue reports completion.
                SceneLoader sceneLoader = new SceneLoader();
                sceneLoader.Load("WorldMap");
                mLoaderQueue = new LoaderQueue();
                mLoaderQueue.Add(sceneLoader);
                mLoaderQueue.AddEventListener(DispatchEventDefine.PROGRESSEVENT_COMPLETE, OnLoaderQueueComplete);
                mLoaderQueue.Start();

                // Success is reported as soon as loading has started, not when it finishes; the
                // finished load is announced separately by MainCitySceneServiceLoadCompleteEvent.
                SendChangeSceneResult(true);

                //推送当前主城区域起始点
                API.CommonUI.UpdateTileName();

                return true;
            }

            // A failed base start still sends a switch result, carrying false, so listeners
            // waiting for the scene switch are not left hanging.
            SendChangeSceneResult(false);

            return false;
        }

        /// <summary>
        /// Payload of Scene_Switch_Result: the MainScene type as an int, then the success flag as a
        /// bool.
        /// </summary>
        private void SendChangeSceneResult(bool bEnterSceneSuccess)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)SceneManager.SceneType.MainScene);
            varStore.AddBool(bEnterSceneSuccess);
            API.Event.Send(EventDefine.Scene_Switch_Result, varStore);
        }

        /// <summary>
        /// Removes from the display every building held in the three caches and then empties them;
        /// each entry sits in its own try block so that one failing removal is logged and the rest
        /// still run.
        /// </summary>
        private void ClearAllBuild()
        {
            if (mSaveCitynormalTileCoordList != null)
            {
                foreach (KeyValuePair<uint, WorldBuildInfo> pair in mSaveCitynormalTileCoordList)
                {
                    try
                    {
                        WorldBuildInfo info = pair.Value;
                        //移除【资源田、野地、野怪】
                        WorldMapManager.Instance.DeleteBuild(info.ServerX, info.ServerY, (MapBuildType)info.CityType);

                        // The build record is dropped only after its display object is deleted, so
                        // DeleteBuild still finds the object at its server coordinates.
                        WorldMapManager.Instance.WorldBuild.RemoveBuildInfo(info.Coord);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex.ToString());
                    }
                }

                // Cleared after the loop because a dictionary cannot be changed while it is being
                // enumerated.
                mSaveCitynormalTileCoordList.Clear();
            }
            if (mSaveOtherPersonalList != null)
            {
                foreach (KeyValuePair<uint, WorldBuildInfo> pair in mSaveOtherPersonalList)
                {
                    try
                    {
                        WorldBuildInfo info = pair.Value;

                        mWorldCity.RemovePersonalBuild(info);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex.ToString());
                    }
                }

                mSaveOtherPersonalList.Clear();
            }
            if (mSaveSelfPersonalList != null)
            {
                foreach (KeyValuePair<uint, WorldBuildInfo> pair in mSaveSelfPersonalList)
                {
                    try
                    {
                        WorldBuildInfo info = pair.Value;

                        mWorldCity.RemovePersonalBuild(info);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex.ToString());
                    }
                }

                mSaveSelfPersonalList.Clear();
            }
        }

        // 关闭场景逻辑
        public override bool Stop()
        {
            // Ends the scene: stops the fallback timer and the loading screen, detaches every
            // handler and map listener Start or CreateWorldMap added, closes the panels and data
            // services the scene opened, and clears marches and scene-item data; building caches
            // stay until Destroy.
            if (base.Stop())
            {
                // The fallback timer is destroyed first so its callback cannot run after the
                // handlers it depends on are gone.
                if (Helper.Timer.IsHaveTimer(mCheckProgressTimer))
                {
                    Helper.Timer.DestroyTimer(mCheckProgressTimer);
                }
                // A scene left while it loads leaves no loading screen over the next one.
                API.CommonUI.StopLoading();
                // Resetting the fake progress makes the next load start from 0 again.
                mPrevLoadQueueVal = 0;
                // A scene left before its load completed does not build its map afterwards.
                mLoaderQueue.RemoveEventListener(DispatchEventDefine.PROGRESSEVENT_COMPLETE, OnLoaderQueueComplete);

                // Same event set as Start and Reset; a missing removal here would keep a handler
                // of a stopped scene alive.
                API.Event.Remove(EventDefine.WorldMap_GotoPos, OnWorldMapGotoPosHandler);
                API.Event.Remove(EventDefine.WorldMap_GotoCityByPos, OnWorldMapGotoMainCityHandler);
                API.Event.Remove(EventDefine.March_GotoPos, OnMarchGotoPosHandler);
                API.Event.Remove(EventDefine.CityRecord_Change, OnCityRecordChange);
                API.Event.Remove(EventDefine.ExtraCityRecord_Change, OnExtraCityRecordChange);

                API.Event.Remove(EventDefine.Reserved_Message_Define_2, OnUpdateOtherPersonalBuild);
                API.Event.Remove(EventDefine.Reserved_Message_Define_10, OnReceiveSingularityInfo);
                API.Event.Remove(EventDefine.Reserved_Message_Define_11, OnUpdateArmyOnGrid);

                // Removed unconditionally, even when mShowResImed kept it from being added.
                LaunchObjectEventListener.Ins.Remove(LaunchEventDefine.TileAllocate, OnTileAllocateHandler);

                API.Role.UnBindProp("GuildName", OnGuildNameChange);

                // Server-message handlers are dropped so no packet arriving after the scene ends
                // touches the map.
                API.Recived.UnRegistCustomCallback((ushort)OP.OPCode.SC_CUSTOM, OnFortHandler);

                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnSceneHandler);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_NEW_MAP_GRIDS, OnNewMapGridsHandler);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_BIG_TREASURE, OnBigTreasureCallBack);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_CATAPULT_RESULT, OnCatapultHandler);

                // 清除监听事件
                WorldMapManager.Instance.RemoveEventListener((int)TileMap.WorldMapEvent.WORLD_MAP_INIT_FINISHED, TileMapInitFinished);
                // 查询单格地块回调
                WorldMapManager.Instance.RemoveEventListener((int)TileMap.WorldMapEvent.WORLD_MAP_QUERY_TILE, OnQueryTileInfo);
                // 查询范围格子回调
                WorldMapManager.Instance.RemoveEventListener((int)TileMap.WorldMapEvent.WORLD_MAP_QUERY_RANGE, OnQueryRangInfo);
                // 文字打断判断
                WorldMapManager.Instance.RemoveEventListener((int)TileMap.WorldMapEvent.INIT_VIEW_FINISHED, TilMapInitViewFinished);

                // Stops reacting to personal build record changes once the map is gone.
                PersonalBuildDataService perBuildDataService = API.DataService.Get<PersonalBuildDataService>();
                if (perBuildDataService != null && perBuildDataService.perBuildRecord != null)
                {
                    perBuildDataService.perBuildRecord.UnRegistCallback(OnSelfPersonalRecordChange);
                }

                // The main panel is only closed when it is running, because TilMapInitViewFinished
                // opens it only after the first view has been built.
                if (API.UIService.StateRunning<MainPanelService>())
                {
                    API.UIService.Close<MainPanelService>();
                }

                // These four services are the ones TileMapInitFinished opened.
                API.DataService.Close<FightArmyStateService>();
                // 关闭行军队列信息service
                API.DataService.Close<MarchingRecordService>();
                // 关闭步兵部队信息service
                API.DataService.Close<ArmyPosRecordService>();
                API.DataService.Close<BridgePierService>();

                // Stops the background and ambient sounds started in TileMapInitFinished.
                API.Sound.StopBGAndAmbSound();

                // Stops the map tools that Reset restarts.
                API.MapTools.Stop();
                API.CommonUI.ClearTileName();

                // Clears the marches but keeps the MarchLogic object; Destroy destroys it.
                if (mWorldMarch != null)
                {
                    mWorldMarch.Clear();
                }
                // Every inner dictionary is emptied before the outer one, so nothing holding a
                // reference to an inner dictionary keeps its stale entries.
                if (mWorldSceneItemDic != null)
                {
                    foreach (KeyValuePair<uint, Dictionary<WorldSceneItemType, WorldSceneSubData>> itemDic in mWorldSceneItemDic)
                    {
                        itemDic.Value.Clear();
                    }
                    mWorldSceneItemDic.Clear();
                }

                LogHelper.LogWarning("流程日志： WorldSceneService Stop ");

                return true;
            }

            return false;
        }

        // 关闭回收场景业务逻辑：处理场景上建筑物等对象（到目前為止，包括建筑对象、地块直接的联系）
        public override bool Destroy()
        {
            // Releases the scene for good: kills the fallback timer, stops WorldMapManager,
            // destroys the march logic and then removes all cached buildings with ClearAllBuild.
            if (base.Destroy())
            {
                if (Helper.Timer.IsHaveTimer(mCheckProgressTimer))
                {
                    Helper.Timer.DestroyTimer(mCheckProgressTimer);
                }

                // WorldMapManager may not exist if the scene was destroyed before the map was
                // created.
                if (WorldMapManager.Instance != null)
                {
                    // 销毁场景切换保存的建筑逻辑、建筑表现对象
                    WorldMapManager.Instance.Stop();
                }

                // mWorldMarch is null when TileMapInitFinished never ran.
                if (mWorldMarch != null)
                {
                    // 销毁场景个切换保存的“行军对象”列表
                    mWorldMarch.Destroy();
                }

                // ClearAllBuild runs last, after the map manager and marches have been stopped.
                ClearAllBuild();

                LogHelper.LogWarning(" 流程日志： WorldSceneService Destroy ");

                return true;
            }
            return false;
        }

        /// <summary>
        /// 重置数据：一般reset方法頻繁調用，調試用
        /// </summary>
        /// <returns></returns>
        public override bool Reset()
        {
            // Re-arms the scene without reloading it: each handler is removed and added again so
            // none is registered twice, then the map manager, map tools and main panel are reset
            // and the personal build data is requested again.
            if (base.Reset())
            {
                // Removal first, so that the additions further down never leave a handler
                // registered twice.
                API.Event.Remove(EventDefine.WorldMap_GotoPos, OnWorldMapGotoPosHandler);
                API.Event.Remove(EventDefine.WorldMap_GotoCityByPos, OnWorldMapGotoMainCityHandler);
                API.Event.Remove(EventDefine.March_GotoPos, OnMarchGotoPosHandler);
                API.Event.Remove(EventDefine.CityRecord_Change, OnCityRecordChange);
                API.Event.Remove(EventDefine.ExtraCityRecord_Change, OnExtraCityRecordChange);

                API.Event.Remove(EventDefine.Reserved_Message_Define_2, OnUpdateOtherPersonalBuild);
                API.Event.Remove(EventDefine.Reserved_Message_Define_10, OnReceiveSingularityInfo);
                API.Event.Remove(EventDefine.Reserved_Message_Define_11, OnUpdateArmyOnGrid);

                LaunchObjectEventListener.Ins.Remove(LaunchEventDefine.TileAllocate, OnTileAllocateHandler);

                API.Role.UnBindProp("GuildName", OnGuildNameChange);

                API.Recived.UnRegistCustomCallback((ushort)OP.OPCode.SC_CUSTOM, OnFortHandler);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_NEW_MAP_GRIDS, OnNewMapGridsHandler);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnSceneHandler);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_BIG_TREASURE, OnBigTreasureCallBack);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_CATAPULT_RESULT, OnCatapultHandler);

                // 行軍對象
                if (mWorldMarch != null)
                {
                    mWorldMarch.Clear();
                }
                API.CommonUI.ClearTileName();

                #region world map logic message

                // Same set of server handlers that Start registers, added again after their
                // removal above.
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnSceneHandler);
                // 查询、主城消息
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_NEW_MAP_GRIDS, OnNewMapGridsHandler);
                // 盟地、PVP戰斗狀態列表
                API.Recived.RegistCustomCallback((ushort)OP.OPCode.SC_CUSTOM, OnFortHandler);
                // 宝箱查询回包
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_BIG_TREASURE, OnBigTreasureCallBack);
                // High Mode
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_CATAPULT_RESULT, OnCatapultHandler);

                // Same event set as Start.
                API.Event.Add(EventDefine.WorldMap_GotoPos, OnWorldMapGotoPosHandler);
                API.Event.Add(EventDefine.WorldMap_GotoCityByPos, OnWorldMapGotoMainCityHandler);
                API.Event.Add(EventDefine.March_GotoPos, OnMarchGotoPosHandler);
                API.Event.Add(EventDefine.CityRecord_Change, OnCityRecordChange);
                API.Event.Add(EventDefine.ExtraCityRecord_Change, OnExtraCityRecordChange);

                API.Event.Add(EventDefine.Reserved_Message_Define_2, OnUpdateOtherPersonalBuild);
                API.Event.Add(EventDefine.Reserved_Message_Define_10, OnReceiveSingularityInfo);
                API.Event.Add(EventDefine.Reserved_Message_Define_11, OnUpdateArmyOnGrid);
                // Follows the same rule as Start: TileAllocate is only followed on wide non-mobile
                // screens.
                if (mShowResImed)
                {
                    LaunchObjectEventListener.Ins.Add(LaunchEventDefine.TileAllocate, OnTileAllocateHandler);
                }
                API.Role.BindProp("GuildName", OnGuildNameChange);

                // 地图初始化
                WorldMapManager.Instance.Reset();

                // 手机下载大地图资源
                API.MapTools.Reset();

                // Resets the main panel in place instead of closing and reopening it.
                API.UIService.Reset<MainPanelService>();

                // 个人建筑同步
                PersonalBuildDataService perBuildDataService = API.DataService.Get<PersonalBuildDataService>();
                // Personal builds are requested again because a reconnect may have happened while
                // a build was being placed.
                if (perBuildDataService != null && perBuildDataService.perBuildRecord != null)
                {
                    perBuildDataService.perBuildRecord.RegistCallback(OnSelfPersonalRecordChange);
                    perBuildDataService.QuerySelfPesonalData(); // 由于刚登进来成功继续之前的放置状态,需要主动请求
                }
                #endregion

                return true;
            }

            return false;
        }

        #region world map logic message
        /// <summary>
        /// One-shot handler for the map manager's init event: starts the manager, takes its city
        /// view, creates the march logic, picks the starting tile, centres the view on it and opens
        /// the data services the scene needs; it calls SetProgress at its start and at its end.
        /// </summary>
        private void TileMapInitFinished(BubbleEventBase evt)
        {
            LogHelper.LogWarning("mWorldCity TileMapInitFinished  1");
            SetProgress();

            // The manager is started before mWorldCity is read from it, so the city view taken
            // below belongs to the started map.
            WorldMapManager.Instance.Start();

            // Unsubscribes at once so a second init event cannot create another MarchLogic.
            WorldMapManager.Instance.RemoveEventListener((int)TileMap.WorldMapEvent.WORLD_MAP_INIT_FINISHED, TileMapInitFinished);

            // Once mWorldCity is set, the packet handlers start refreshing tiles and builds;
            // before this they skip that step.
            mWorldCity = WorldMapManager.Instance.mWorldCity;
            // The march logic shares the tile map and atlas of the map manager.
            mWorldMarch = new MarchLogic(WorldMapManager.Instance.TileMap);
            // 资源管理器
            mWorldMarch.Atlas = WorldMapManager.Instance.Atlas;

            // Without a start tile the fallback order is: the role's main city, then the first sub
            // city, then the first extra city; if none applies, TileX and TileY stay at
            // int.MinValue and are passed on unchanged. For example, with no main city,
            // SubCityCount 2 and a non-empty city list, the view starts at CityList[0].
            if ((TileX == int.MinValue) && (TileY == int.MinValue))
            {
                if (API.Role.MainCityPos != IntVector2.NONE)
                {
                    TileX = API.Role.MainCityPos.x;
                    TileY = API.Role.MainCityPos.y;
                }
                else if (API.DataService.StateRunning<CityInfoService>())
                {
                    CityInfoService srv = API.DataService.Get<CityInfoService>();
                    if ((API.Role.SubCityCount != 0) && (srv.CityList.Count > 0))
                    {
                        TileX = srv.CityList[0].nPosX;
                        TileY = srv.CityList[0].nPosY;
                    }
                    else if ((API.Role.ExtraCityCount != 0) && (srv.ExtraCityList.Count > 0))
                    {
                        TileX = srv.ExtraCityList[0].PosX;
                        TileY = srv.ExtraCityList[0].PosY;
                    }
                }
            }

            // 设置初始位置（服务器坐标，定义在“exel文件定义-coord的相关映射文件”）为中心
            WorldMapManager.Instance.MainCityPosInit(TileX, TileY);

            // Server coordinates are converted into tile-map data coordinates because RefreshView
            // works on the data grid.
            int dataX = 0;
            int dataY = 0;
            // The conversion writes into dataX and dataY by reference; both stay 0 if it assigns
            // nothing.
            WorldMapManager.Instance.TileMap.GetTileCoordByData(TileX, TileY, ref dataX, ref dataY);
            WorldMapManager.Instance.TileMap.RefreshView(dataX, dataY);

            // Stop closes these same four services.
            API.DataService.Open<MarchingRecordService>();
            API.DataService.Open<ArmyPosRecordService>();
            API.DataService.Open<BridgePierService>();
            API.DataService.Open<FightArmyStateService>();

            // 播放背景音效
            API.Sound.PlayBGAndAmbSound();

            LogHelper.LogWarning("mWorldCity TileMapInitFinished  2");

            // 取得所有都城的信息
            mAllCityArea = WorldMapManager.Instance.GetAllCityArea();

            // Second SetProgress of this handler.
            SetProgress();

        }

        /// <summary>
        /// Runs once the scene has loaded: fades the loading screen, steps the progress, detaches
        /// itself, creates the world map, destroys the queue, announces the finished load and
        /// queues the optional callback from Start for the next frame.
        /// </summary>
        private void OnLoaderQueueComplete(BubbleEventBase bEvent)
        {
            //CommonUI上的世界Loading界面后暗淡
            API.CommonUI.PlayReverse();

            LogHelper.LogWarning(" 流程日志： WorldSceneService  OnScene LoaderQueue Complete");
            SetProgress();

            // Detached before CreateWorldMap so a repeated completion event cannot create the map
            // twice.
            mLoaderQueue.RemoveEventListener(DispatchEventDefine.PROGRESSEVENT_COMPLETE, OnLoaderQueueComplete);
            //添加地图事件
            CreateWorldMap();
            // 删除加载队列
            mLoaderQueue.Destroy();

            // The event carries the current scene type so listeners can tell which scene finished
            // loading.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)API.Scene.CurSceneType);
            API.Event.Send(EventDefine.MainCitySceneServiceLoadCompleteEvent, var);
            // Run on the next frame, not now, so the callback sees a frame in which the map has
            // already been created.
            if (mLoadSceneCompleteAction != null)
            {
                API.NextFrame.Add(0, mLoadSceneCompleteAction, mLoadSceneCompleteActionVar);
            }
        }

        /// <summary>
        /// Without an argument it adds 0.08 per call, capped at 0.79: the calls in
        /// OnLoaderQueueComplete, CreateWorldMap and the two in TileMapInitFinished show 0.08,
        /// 0.16, 0.24 and 0.32. Any value other than -1 and 1.0 is shown as given. 1.0 is never
        /// shown; it only tries to hide the loading screen. Nothing happens when the previous scene
        /// was the main city.
        /// </summary>
        public void SetProgress(float value = -1)
        {
            // ATTENTION 截图Loading动画用的函数
            if (API.Scene.PrevSceneType != SceneManager.SceneType.MainCityScene)
            {
                // -1 is the default argument, so the check is an exact comparison against that
                // default.
                if (value == -1)
                {
                    // Ten plain calls would reach 0.80, so the cap holds the bar at 0.79 until
                    // loading ends.
                    mPrevLoadQueueVal += 0.08f;
                    if (mPrevLoadQueueVal > 0.79f)
                    {
                        mPrevLoadQueueVal = 0.79f;
                    }
                    API.CommonUI.LoadProgress(mPrevLoadQueueVal);
                }
                else if (value != 1.0f)
                {
                    API.CommonUI.LoadProgress(value);
                }

                // Finishing needs both the first tile view and the region data; when either is
                // missing, a count timer polls again through OnCheckLoadTimerHandler.
                if (value == 1.0f)
                {
                    WorldRegionService srv = API.DataService.Get<WorldRegionService>();

                    // The region service may still be closed, which counts as "not finished".
                    if (mbTileMapInitViewFinished && (srv != null) && srv.mbLoadRegionFinished)
                    {
                        API.CommonUI.StopLoading();
                    }
                    else
                    {
                        // An existing timer is destroyed first so a repeated 1.0 call restarts the
                        // wait and never creates a second timer under the same name.
                        if (Helper.Timer.IsHaveTimer(mCheckProgressTimer))
                        {
                            Helper.Timer.DestroyTimer(mCheckProgressTimer);
                        }

                        // The count timer calls OnCheckLoadTimerHandler with a remaining count;
                        // the loading screen is hidden either when both flags are set or when that
                        // count reaches zero.
                        Helper.Timer.CreateCountTimer(mCheckProgressTimer, 5f, OnCheckLoadTimerHandler);
                    }
                }
            }
        }

        /// <summary>
        /// Checks both flags on each tick and hides the loading screen once they are set; when
        /// iCount has reached 0 it hides the screen anyway, so loading never blocks longer than the
        /// timer runs.
        /// </summary>
        void OnCheckLoadTimerHandler(int iCount, VarStore varStore)
        {
            // The forced path tests API.CommonUI for null, because it may run after the UI is
            // gone.
            if (iCount <= 0)
            {
                if (API.CommonUI != null)
                {
                    API.CommonUI.StopLoading();
                }
                Helper.Timer.DestroyTimer(mCheckProgressTimer);
                return;
            }
            // Same two conditions as in SetProgress.
            WorldRegionService srv = API.DataService.Get<WorldRegionService>();

            if (mbTileMapInitViewFinished && (srv != null) && srv.mbLoadRegionFinished)
            {
                API.CommonUI.StopLoading();
                Helper.Timer.DestroyTimer(mCheckProgressTimer);
            }
        }

        //建造世界初始化
        private void CreateWorldMap()
        {
            // Map listeners are added before Create so that init and query events raised during
            // creation are caught; Stop removes all four.
            SetProgress();

            WorldMapManager.Instance.AddEventListener((int)TileMap.WorldMapEvent.WORLD_MAP_INIT_FINISHED, TileMapInitFinished);
            // 查询单格地块回调
            WorldMapManager.Instance.AddEventListener((int)TileMap.WorldMapEvent.WORLD_MAP_QUERY_TILE, OnQueryTileInfo);
            // 查询范围格子回调
            WorldMapManager.Instance.AddEventListener((int)TileMap.WorldMapEvent.WORLD_MAP_QUERY_RANGE, OnQueryRangInfo);
            // 文字打断判断
            WorldMapManager.Instance.AddEventListener((int)TileMap.WorldMapEvent.INIT_VIEW_FINISHED, TilMapInitViewFinished);
            // Create starts the map build; WORLD_MAP_INIT_FINISHED then leads to
            // TileMapInitFinished.
            WorldMapManager.Instance.Create();
        }

        /// <summary>
        /// Before the map exists it does nothing; afterwards, false clears all tile names and true
        /// does nothing here.
        /// </summary>
        public void SetCityNameActive(bool active)
        {
            if (mWorldCity == null)
            {
                return;
            }

            if ((API.CommonUI != null) && !active)
            {
                API.CommonUI.ClearTileName();
            }
        }

        /// <summary>
        /// Returns null until TileMapInitFinished has created the march logic.
        /// </summary>
        public List<MarchObject> GetMovingMarchObjects()
        {
            if (mWorldMarch != null)
            {
                return mWorldMarch.GetMovingMarchObjects();
            }
            return null;
        }

        //创建步兵部队
        private void OnArmyPosCreat(ObjectEvent oEvent)
        {
            // The event store is rewound to position 0 because it is read sequentially and may
            // already have been read by another listener; the ArmyPos is then matched to its tile.
            if (oEvent.data != null)
            {
                VarStore var = oEvent.data;
                var.Position = 0;
                ArmyPos army = var.GetObject() as ArmyPos;
                TileInfo tile = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)army.nPosX, (ushort)army.nPosY);
                CreatArmyPosStatus(army, tile);
            }
        }

        //移除步兵部队
        private void OnArmyPosDestroy(ObjectEvent oEvent)
        {
            // After an army leaves, the first army still recorded at the same coordinates is
            // reapplied to that tile; this is skipped while ArmyPosRecordService is not running.
            if (oEvent.data != null)
            {
                VarStore var = oEvent.data;
                var.Position = 0;
                ArmyPos army = var.GetObject() as ArmyPos;
                TileInfo tile = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)army.nPosX, (ushort)army.nPosY);
                if (API.DataService.StateRunning<ArmyPosRecordService>())
                {
                    List<ArmyPos> posList = API.DataService.Get<ArmyPosRecordService>().GetArmyPosInfo(army.nPosX, army.nPosY);
                    if (posList != null && posList.Count > 0)
                    {
                        CreatArmyPosStatus(posList[0], tile);
                    }
                }
            }
        }

        /// <summary>
        /// Logs and returns when the tile is null, then when the army is null; the tile is checked
        /// first.
        /// </summary>
        private void CreatArmyPosStatus(ArmyPos army, TileInfo tile)
        {
            if (tile == null)
            {
                LogHelper.Log("TileInfo is null by WorldSceneService.CreatArmyPosStatus");
                return;
            }
            if (army == null)
            {
                LogHelper.Log("ArmyPos is null by WorldSceneService.CreatArmyPosStatus");
                return;
            }
        }

        // 建造主城，城镇返回盟地框里的数据无法更新
        private void OnExtraCityRecordChange(ObjectEvent oEvent)
        {
            // Payload is [RecordMode, ExtraCity]; for ADD and UPDATE a missing build is created as
            // a C_0 city of the local player with sort FuShuCity, and an existing build whose name
            // differs from the record is relabelled and redrawn. A newly created build already
            // carries city.CityName, so the relabel block runs only for a build that was already
            // present under another name.
            if (oEvent.data != null)
            {
                // Rewound before reading because the same store reaches every listener of the
                // event.
                VarStore var = oEvent.data;
                var.Position = 0;
                RecordMode mode = (RecordMode)var.GetInt();
                ExtraCity city = var.GetObject() as ExtraCity;

                if (city == null)
                {
                    return;
                }
                // 后台取得基础数据信息
                if (Helper.worldTileCache != null)
                {
                    // Detail info is requested for every mode, CLEAR included, before the mode is
                    // checked.
                    Helper.worldTileCache.RequestTileDedailInfo(city.PosX, city.PosY);
                }

                // Redrawing needs both the build store and mWorldCity, so record changes arriving
                // before map init only trigger the detail request.
                if (city != null && WorldMapManager.Instance.WorldBuild != null && mWorldCity != null)
                {
                    switch (mode)
                    {
                        // CLEAR changes nothing on the map.
                        case RecordMode.CLEAR:
                            {
                                break;
                            }
                        case RecordMode.ADD:
                        case RecordMode.UPDATE:
                            {
                                // Looked up by the city's own server coordinates cast to ushort.
                                WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)city.PosX, (ushort)city.PosY);
                                if (buildInfo == null)
                                {
                                    // The coordinate is packed with MathTools.SpellInt, the same
                                    // key the build store uses elsewhere.
                                    buildInfo = WorldMapManager.Instance.WorldBuild.
                                        AddBuildInfo(MathTools.SpellInt((ushort)city.PosX, (ushort)city.PosY), CityType.CONF_CITY_TYPE_C_0, city.CityName, API.Role.GuildName, city.Level, API.Role.UniqueId, API.Role.GuildShort);
                                    buildInfo.CitySort = WorldBuildInfo.eCitySort.FuShuCity;

                                    buildInfo.Style = API.Role.OuterCityStyle;
                                    buildInfo.PlayerName = API.Role.Name;
                                }
                                // Comparing names decides whether anything has changed; a record
                                // with the same name leaves the build and its label untouched.
                                if (buildInfo != null && !buildInfo.Name.Equals(city.CityName))
                                {
                                    buildInfo.PlayerName = API.Role.Name;
                                    buildInfo.CitySort = WorldBuildInfo.eCitySort.FuShuCity;
                                    buildInfo.PlayerUID = API.Role.UniqueId;
                                    buildInfo.Name = city.CityName;
                                    buildInfo.AllianceName = API.Role.GuildName;
                                    buildInfo.AllianceShort = API.Role.GuildShort;
                                    // Only extra cities carry an abandon time; OnCityRecordChange
                                    // sets no such field.
                                    buildInfo.lAbandonTime = city.mAbandon;
                                    //刷新世界小点
                                    if (mWorldCity != null)
                                    {
                                        mWorldCity.RefreshBuild(buildInfo);
                                    }
                                    //刷新建筑名
                                    if (API.CommonUI != null)
                                    {
                                        API.CommonUI.UpdateTileName();
                                    }
                                }
                                break;
                            }
                    }
                }
            }
        }

        // 建造主城，城镇
        private void OnCityRecordChange(ObjectEvent oEvent)
        {
            // Like OnExtraCityRecordChange, but for the player's own cities: new builds start as
            // SubCity, and on relabel the sort becomes MainCity or SubCity from the record's
            // nMainCity flag.
            if (oEvent.data != null)
            {
                VarStore var = oEvent.data;
                var.Position = 0;
                RecordMode mode = (RecordMode)var.GetInt();
                City city = var.GetObject() as City;

                if (city == null)
                {
                    return;
                }
                // 后台取得基础数据信息
                if (Helper.worldTileCache != null)
                {
                    // The detail request goes out for every mode, before the mode is checked.
                    Helper.worldTileCache.RequestTileDedailInfo(city.nPosX, city.nPosY);
                }

                // Map edits wait until mWorldCity exists.
                if (city != null && WorldMapManager.Instance.WorldBuild != null && mWorldCity != null)
                {
                    switch (mode)
                    {
                        case RecordMode.CLEAR:
                            {
                                break;
                            }
                        case RecordMode.ADD:
                        case RecordMode.UPDATE:
                        // The default label shares this block, so REMOVE and any other mode not
                        // listed also take the add-or-update path.
                        default:
                            {
                                WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)city.nPosX, (ushort)city.nPosY);
                                if (buildInfo == null)
                                {
                                    buildInfo = WorldMapManager.Instance.WorldBuild.AddBuildInfo(MathTools.SpellInt((ushort)city.nPosX, (ushort)city.nPosY), CityType.CONF_CITY_TYPE_C_0, city.strName, API.Role.GuildName, city.Level, API.Role.UniqueId, API.Role.GuildShort);
                                    buildInfo.CitySort = WorldBuildInfo.eCitySort.SubCity;

                                    buildInfo.Style = API.Role.OuterCityStyle;
                                    buildInfo.PlayerName = API.Role.Name;
                                }
                                if (buildInfo != null && !buildInfo.Name.Equals(city.strName))
                                {
                                    buildInfo.PlayerName = API.Role.Name;
                                    // The sort follows the record on every relabel, so a city
                                    // promoted to main city is shown as main city after its next
                                    // rename.
                                    buildInfo.CitySort = (city.nMainCity) ? WorldBuildInfo.eCitySort.MainCity : WorldBuildInfo.eCitySort.SubCity;
                                    buildInfo.PlayerUID = API.Role.UniqueId;
                                    buildInfo.Name = city.strName;
                                    buildInfo.AllianceName = API.Role.GuildName;
                                    buildInfo.AllianceShort = API.Role.GuildShort;
                                    //刷新世界小点
                                    if (mWorldCity != null)
                                    {
                                        mWorldCity.RefreshBuild(buildInfo);
                                    }

                                    //刷新建筑名
                                    if (API.CommonUI != null)
                                    {
                                        API.CommonUI.UpdateTileName();
                                    }
                                }
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the role's new guild name and short name onto the main city's build and refreshes
        /// the tile labels; it does nothing before map init or when no build is found at
        /// MainCityPos.
        /// </summary>
        private void OnGuildNameChange()
        {
            if (mWorldCity != null)
            {
                //修改主城建筑意味着改变盟号
                WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)API.Role.MainCityPos.x, (ushort)API.Role.MainCityPos.y);
                if (buildInfo != null)
                {
                    WorldMapManager.Instance.GetCityInfoRootObj(buildInfo.ServerX, buildInfo.ServerY, MapBuildType.MapCity);
                    buildInfo.AllianceName = API.Role.GuildName;
                    buildInfo.AllianceShort = API.Role.GuildShort;
                    //刷新建筑名
                    if (API.CommonUI != null)
                    {
                        API.CommonUI.UpdateTileName();
                    }
                }
            }
        }
        #endregion
        #region 盟地部分
        /// <summary>
        /// Fort packets carry the sub-message at index 2 and their fields from index 3; p is passed
        /// by value, so every sub-handler reads from 3 on its own.
        /// </summary>
        private void OnFortHandler(VarStore args)
        {
            int p = 2;
            int protocol = args.GetInt(p++);

            switch (protocol)
            {
                case (int)AllianceFortMainPanelService.SC_SUB_MSG.SC_SUB_MSG_BUILD_FORT:
                    {
                        OnBuild(p, args);
                        break;
                    }
                case (int)AllianceFortMainPanelService.SC_SUB_MSG.SC_SUB_MSG_DESTORY_FORT:
                    {
                        DeleteFort(p, args);
                        break;
                    }
                case (int)AllianceFortMainPanelService.SC_SUB_MSG.SC_SUB_MSG_BUILD_RETREAT:
                    {
                        RemoveBuildTime(p, args);
                        break;
                    }
            }
        }

        /// <summary>
        /// Field order: wide-string name, x, y, total build value, city type; the fort is created,
        /// its coordinate is added to the tile-name set and the names are redrawn.
        /// </summary>
        private void OnBuild(int p, VarStore args)
        {
            string name = args.GetWideStr(p++);
            int x = args.GetInt(p++);
            int y = args.GetInt(p++);
            int curValue = args.GetInt(p++);
            int type = args.GetInt(p++);
            CreatAllianceFort(x, y, name, curValue, type);
            if (API.CommonUI != null)
            {
                API.CommonUI.InsertTileNameCoord(MathTools.SpellInt((ushort)x, (ushort)y));
                API.CommonUI.UpdateTileName();
            }
            // Detail info is requested again only when the fort sits on the tile whose details
            // were last shown.
            if (mLastRequestDetailInfoCoord == MathTools.SpellInt((ushort)x, (ushort)y))
            {
                Helper.worldTileCache.RequestTileDedailInfo(x, y);
            }
        }

        /// <summary>
        /// Reads x and y, removes the fort from the city view, closes an open redeploy panel and
        /// refreshes names; details are requested again when this is the last viewed tile.
        /// </summary>
        private void DeleteFort(int p, VarStore args)
        {
            int x = args.GetInt(p++);
            int y = args.GetInt(p++);

            // 城镇刷新
            mWorldCity.RemoveAllianceFort(x, y);

            if (API.UIService.StateRunning<RedeployPanelService>())
            {
                API.UIService.Close<RedeployPanelService>();
            }
            if (API.CommonUI != null)
            {
                API.CommonUI.UpdateTileName();
            }
            // Same refresh rule as in OnBuild.
            if (mLastRequestDetailInfoCoord == MathTools.SpellInt((ushort)x, (ushort)y))
            {
                Helper.worldTileCache.RequestTileDedailInfo(x, y);
            }
        }
        #endregion
        #region big treasure part
        /// <summary>
        /// Removes the treasure through the same RemoveAllianceFort path as forts and closes an
        /// open treasure panel.
        /// </summary>
        private void DeleteBigTreasure(int p, VarStore args)
        {
            int x = args.GetInt(p++);
            int y = args.GetInt(p++);

            // 城镇刷新
            mWorldCity.RemoveAllianceFort(x, y);

            if (API.UIService.StateRunning<BigTreasurePanelService>())
            {
                API.UIService.Close<BigTreasurePanelService>();
            }
        }

        /// <summary>
        /// Payload: a count at index 2, then count pairs of ints; with a count of 2, indices 3 and
        /// 4 form the first target and 5 and 6 the second. C# evaluates the two GetInt calls left
        /// to right, so x is always read before y.
        /// </summary>
        private void OnCatapultHandler(VarStore args)
        {
            // As with every custom message here, the payload begins at index 2.
            int p = 2;
            int size = args.GetInt(p++);

            List<Vector2Int> targets = new List<Vector2Int>();
            for (int i = 0; i < size; i++)
            {
                // The list is built completely before the effect starts, so every target belongs
                // to one effect call.
                targets.Add(new Vector2Int(args.GetInt(p++), args.GetInt(p++)));
            }

            // 炮击效果（视觉）传入目标点坐标
            WorldMapManager.Instance.CreateCatapultEffect(targets);
        }


        /// <summary>
        /// Dispatches big-treasure packets on the sub-message at index 2; unknown values are
        /// ignored.
        /// </summary>
        private void OnBigTreasureCallBack(VarStore args)
        {
            // Fields start at index 3.
            int p = 2;
            int subMsgType = args.GetInt(p++);

            switch ((BIG_TREASURE_SUBMSG)subMsgType)
            {
                case BIG_TREASURE_SUBMSG.BIG_TREASURE_SUB_MSG_REWARD_TIPS:
                    {
                        // Reward layout: resource id, amount, level, trooper count, then that many
                        // wide-string names.
                        List<string> trooperNameList = new List<string>();
                        int resID = args.GetInt(p++);
                        int resNum = args.GetInt(p++);
                        int level = args.GetInt(p++);
                        int trooperCount = args.GetInt(p++);
                        for (int i = 0; i < trooperCount; i++)
                        {
                            trooperNameList.Add(args.GetWideStr(p++));
                        }

                        // trooperCount is passed along with the list, so both stay equal to the
                        // count sent by the server.
                        BigTreasureRewardData data = new BigTreasureRewardData(resID, resNum, level, trooperCount, trooperNameList);
                        API.CommonUI.ShowBigTreasureAwardPanel(null, data);

                        // 大宝箱这里处理冒出低级野怪（如果场景在世界地图）
                        if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                        {
                            // After a reward shown on the world map, the range around the main
                            // city is queried again so that newly spawned low-level monsters
                            // appear.
                            WorldMapManager.Instance.QueryRangInfo(API.Role.MainCityPos.x, API.Role.MainCityPos.y, false);
                        }
                    }
                    break;
                case BIG_TREASURE_SUBMSG.BIG_TREASURE_SUB_MSG_DESTORY_TREASURE:
                    {
                        DeleteBigTreasure(p, args);
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region grid
        /// <summary>
        /// Decodes a grid packet: four packed rectangle corners, nine section counts, a player
        /// table, an alliance table and then seven sections in fixed order (resource tiles, god
        /// towers, big treasures, important builds, personal builds, alliance builds,
        /// singularities). Each section writes tiles and builds; the cells of both rectangles that
        /// the packet did not mention are then reset, style data is stored and an army refresh is
        /// scheduled. The field order of each section must match the server exactly, because a
        /// single extra or missing read shifts every field after it.
        /// </summary>
        private void OnNewMapGridsHandler(VarStore args)
        {
            // 检查
            if (args == null)
            {
                return;
            }

            // Looked up once per packet; each may be null, and every use below is guarded.
            DBigTreasureSerializer bigTreasureSerializer = API.Serial.GetXmlSerializer<DBigTreasureSerializer>(string.Empty);
            PersonalBuildDataService perBuildData = API.DataService.Get<PersonalBuildDataService>();
            Dbase_configSer dcfgSer = API.Serial.GetXmlSerializer<Dbase_configSer>(string.Empty);
            PlayerGridInfoService pgSrv = API.DataService.Get<PlayerGridInfoService>();
            DPersonalBuildInfoSer perBuildSer = API.Serial.GetXmlSerializer<DPersonalBuildInfoSer>(string.Empty);
            SingularityDataService singularityService = API.DataService.Get<SingularityDataService>();
            // One server timestamp is shared by the whole packet, so all builds in it carry the
            // same lUpdateTimeStamp, which OnTileAllocateHandler compares later.
            long curTimeStamp = API.GameTime.GetServerTimestamp;

            // 解包
            int p = 2;
            // 起始坐标
            Vector2Int topLeftPos = new Vector2Int();
            Vector2Int botRightPos = new Vector2Int();
            Vector2Int topLeftPos2 = new Vector2Int();
            Vector2Int botRightPos2 = new Vector2Int();

            // SplitShort unpacks each int into the x and y halves that MathTools.SpellInt packs
            // elsewhere; the two rectangles are the areas whose unmentioned cells are reset at the
            // end.
            MathTools.SplitShort((uint)args.GetInt(p++), ref topLeftPos);
            MathTools.SplitShort((uint)args.GetInt(p++), ref botRightPos);
            MathTools.SplitShort((uint)args.GetInt(p++), ref topLeftPos2);
            MathTools.SplitShort((uint)args.GetInt(p++), ref botRightPos2);
            // The nine counts read next come in the same order as the sections below; a count of 0
            // skips its section but still takes one slot in this header.
            LogHelper.Log("Receive TopLeft1: " + topLeftPos + "  BotRight1: " + botRightPos);
            LogHelper.Log("Receive TopLeft2: " + topLeftPos2 + "  BotRight2: " + botRightPos2);
            // 每种个数
            uint playerNum = (uint)args.GetInt(p++);
            uint allianceNum = (uint)args.GetInt(p++);
            int resCount = args.GetInt(p++);
            int godTowerCount = args.GetInt(p++);
            int bigTreasureCount = args.GetInt(p++);
            int buildCount = args.GetInt(p++);
            int personalBuildCount = args.GetInt(p++);
            int plunderBuildCount = args.GetInt(p++);
            int singularityCount = args.GetInt(p++);			//神殿个数

            // 包内玩家字典
            Dictionary<string, int> playerStyleDic = new Dictionary<string, int>();
            Dictionary<int, GridPlayerRelationClass> gridPlayerRelationDic = new Dictionary<int, GridPlayerRelationClass>();
            // Keys run 1..playerNum because sections refer to players by that position; a
            // reference of 0 or above the count finds nothing and the tile becomes ownerless. Each
            // entry takes three fields: alliance index, wide-string name, UID.
            for (int i = 1; i <= playerNum; i++)
            {
                gridPlayerRelationDic.Add(i, new GridPlayerRelationClass(i, args.GetInt(p++), args.GetWideStr(p++), args.GetString(p++)));
            }
            Dictionary<int, GridAllianceRelationClass> gridAllianceRelationDic = new Dictionary<int, GridAllianceRelationClass>();
            for (int j = 1; j <= allianceNum; j++)
            {
                // Each alliance entry takes three fields, wide full name, wide short name and
                // relation code, keyed 1..allianceNum in the same way.
                gridAllianceRelationDic.Add(j, new GridAllianceRelationClass(j, args.GetWideStr(p++), args.GetWideStr(p++), (TileAds)args.GetInt(p++)));
            }

            //普通野地
            ushort x = 0;
            // x and y are reused by every section as outputs of SplitShort.
            ushort y = 0;
            string lastName;
            string lastUID;
            string lastAnFull;
            string lastAnShort;
            // Starts as ownerless; every loop overwrites it through the SetTileBelongData helpers.
            TileAds ads = TileAds.GRID_BELONG_NULL;
            // 地表涉及的野地坐标
            List<uint> normalTileCoordList = new List<uint>();
            // normalTileCoordList collects every cell that received tile data in this packet and
            // createdTreasureList every cell that received a build; the revert passes at the end
            // leave those cells alone.
            List<uint> createdTreasureList = new List<uint>();
            // Resource tiles take two fields each: packed coordinate and an owner reference.
            for (int i = 0; i < resCount; i++)
            {
                uint coord = (uint)args.GetInt(p++);
                int flag = args.GetInt(p++);
                //添加地块数据
                MathTools.SplitShort(coord, out x, out y);
                // Recorded before AddTileInfo so the cell itself is never reset by
                // RevertNaturalTile.
                normalTileCoordList.Add(coord);

                lastAnFull = lastUID = lastName = lastAnShort = string.Empty;
                // 需要插入数据
                Tile titleTile = WorldMapManager.Instance.GetTileByDataCoord(x, y);
                // On tiles whose resId is -2 the reference is an alliance index; on every other
                // tile, including tiles not found, it is a player index.
                if (titleTile != null && titleTile.resId == -2)
                {
                    SetTileBelongDataByAllianceID(flag, gridAllianceRelationDic, out lastAnFull, out lastAnShort, out ads);
                }
                else
                {
                    SetTileBelongDataByPlayerID(flag, gridPlayerRelationDic, gridAllianceRelationDic, out lastName, out lastUID, out lastAnFull, out lastAnShort, out ads);
                }

                // Resource tiles are stored as plain BLOCK tiles with full duration; ownership is
                // carried by the name and relation fields.
                TileInfo tileInfo = new TileInfo(coord, 1.0f, 0, 0, 0, CityType.CONF_CITY_TYPE_BLOCK, lastName, lastUID, lastAnFull, lastAnShort, ads);
                // Any coordinates AddTileInfo returns are merged into normalTileCoordList without
                // duplicates, so the revert pass does not reset cells this tile covers.
                List<uint> crossCoordList = WorldMapManager.Instance.WorldTile.AddTileInfo(tileInfo);
                if (crossCoordList != null)
                {
                    for (int j = 0; j < crossCoordList.Count; j++)
                    {
                        if (!normalTileCoordList.Contains(crossCoordList[j]))
                        {
                            normalTileCoordList.Add(crossCoordList[j]);
                        }
                    }
                }

                // Abandon and delayed-occupation times are copied from the player's own grid data,
                // which the packet does not carry.
                if (pgSrv != null)
                {
                    PlayerGridInfo playerGridInfo = pgSrv.GetGridInfoByPos(x, y);
                    if (playerGridInfo != null)
                    {
                        //刷新绑定于格子上的服务端标志
                        tileInfo.AbandonTime = playerGridInfo.mAbandonTime;
                        tileInfo.OccupiedRestTime = playerGridInfo.mDelayedTime;
                    }
                }
                //刷新世界地图中的描边、【文本信息】
                if (mWorldCity != null)
                {
                    // Until map init the tile data is stored but not drawn.
                    mWorldCity.RefreshTile(tileInfo);
                }
            }

            // God towers take three fields: coordinate, type and level; they are stored as
            // ownerless BLOCK tiles with no build record.
            for (int i = 0; i < godTowerCount; i++)
            {
                uint coord = (uint)args.GetInt(p++);
                short godTowerType = (short)args.GetInt(p++);
                short godTowerLevel = (short)args.GetInt(p++);
                //添加地块数据				
                MathTools.SplitShort(coord, out x, out y);
                // Type and level go into the tile record itself, since no WorldBuildInfo is
                // created for towers.
                TileInfo tileInfo = new TileInfo(coord, 1.0f, godTowerType, godTowerLevel, 0, CityType.CONF_CITY_TYPE_BLOCK, string.Empty, string.Empty, string.Empty, string.Empty, TileAds.GRID_BELONG_NULL);
                tileInfo.lUpdateTimeStamp = curTimeStamp;
                List<uint> crossCoordList = WorldMapManager.Instance.WorldTile.AddTileInfo(tileInfo);
                if (crossCoordList != null)
                {
                    for (int j = 0; j < crossCoordList.Count; j++)
                    {
                        if (!normalTileCoordList.Contains(crossCoordList[j]))
                        {
                            normalTileCoordList.Add(crossCoordList[j]);
                        }
                    }
                }

                if (pgSrv != null)
                {
                    PlayerGridInfo playerGridInfo = pgSrv.GetGridInfoByPos(x, y);
                    if (playerGridInfo != null)
                    {
                        //刷新绑定于格子上地服务端标志
                        tileInfo.AbandonTime = playerGridInfo.mAbandonTime;
                        tileInfo.OccupiedRestTime = playerGridInfo.mDelayedTime;
                    }
                }

                if (mWorldCity != null)
                {
                    mWorldCity.RefreshTile(tileInfo);
                }

                // Details are requested again when the tower sits on the last viewed tile.
                if (mLastRequestDetailInfoCoord == coord)
                {
                    Helper.worldTileCache.RequestTileDedailInfo(x, y);
                }
            }

            //大宝箱
            for (int i = 0; i < bigTreasureCount; i++)
            {
                // Big treasures take three fields: coordinate, treasure id and remaining duration
                // in percent.
                uint coord = (uint)args.GetInt(p++);
                int bigTreasureID = args.GetInt(p++);
                // The percent becomes a fraction, so 15 gives 0.15, which is at or below 0.2 and
                // turns on the low-duration effect further down.
                float durationRate = args.GetInt(p++) / 100.0f;

                int bigTreasureLevel = 0;
                int bigTreasureType = 0;
                // Level and type come from the treasure config; an unknown id or missing
                // serializer leaves both at 0.
                if (bigTreasureSerializer != null)
                {
                    DBigTreasureInfo info = bigTreasureSerializer.GetBigTreasureInfo(bigTreasureID);
                    if (info != null)
                    {
                        bigTreasureLevel = info.Level;
                        bigTreasureType = info.TreasureType;
                    }
                }

                MathTools.SplitShort(coord, out x, out y);
                // The treasure's cell is protected from RevertBuild; it reaches
                // normalTileCoordList only through the coordinates AddTileInfo returns.
                createdTreasureList.Add(coord);

                TileInfo tileInfo = new TileInfo(coord, durationRate, 0, 0, 0, CityType.CONF_CITY_TYPE_BIG_TREASURE, string.Empty, string.Empty, string.Empty, string.Empty, TileAds.GRID_BELONG_NULL);
                tileInfo.bigtreasureID = bigTreasureID;
                tileInfo.bigtreasureType = bigTreasureType;
                tileInfo.lUpdateTimeStamp = curTimeStamp;
                List<uint> crossCoordList = WorldMapManager.Instance.WorldTile.AddTileInfo(tileInfo);
                if (crossCoordList != null)
                {
                    for (int j = 0; j < crossCoordList.Count; j++)
                    {
                        if (!normalTileCoordList.Contains(crossCoordList[j]))
                        {
                            normalTileCoordList.Add(crossCoordList[j]);
                        }
                    }
                }

                // Treasures are ownerless, so names, UID and alliance fields are empty and every
                // declaration, abandon and avoid-war field is zeroed.
                WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.AddBuildInfo(coord, CityType.CONF_CITY_TYPE_BIG_TREASURE, string.Empty, string.Empty, bigTreasureLevel, string.Empty, string.Empty);
                buildInfo.Style = bigTreasureType;
                buildInfo.CitySort = WorldBuildInfo.eCitySort.None;
                buildInfo.bShowLowDurationEffect = (durationRate <= 0.2f) ? true : false;
                buildInfo.lDeclareRestTime = 0;
                buildInfo.DeclareType = WorldBuildInfo.DeclareTypeEnum.None;
                buildInfo.lAbandonTime = 0;
                buildInfo.AvoidWarTime = 0;
                buildInfo.bigtreasureID = bigTreasureID;
                buildInfo.bigtreasureType = bigTreasureType;
                buildInfo.lUpdateTimeStamp = curTimeStamp;

                //刷新城镇
                if (mWorldCity != null)
                {
                    mWorldCity.RefreshBuild(buildInfo);
                }

            }

            //重要建筑城镇、港口、桥梁
            for (int i = 0; i < buildCount; i++)
            {
                // Important builds take twelve fields: coordinate, owner reference, city type,
                // level, sort, style, duration percent, wide name, declare end time (int64), avoid
                // state, avoid time (int64) and abandon time (int64).
                uint coord = (uint)args.GetInt(p++);
                int lastPlayer = args.GetInt(p++);
                CityType cityType = (CityType)args.GetInt(p++);
                int level = args.GetInt(p++);
                WorldBuildInfo.eCitySort eCitySortType = (WorldBuildInfo.eCitySort)args.GetInt(p++);
                int style = args.GetInt(p++);
                float durationRate = args.GetInt(p++) / 100.0f;
                string name = args.GetWideStr(p++);
                long restTime = args.GetInt64(p++);
                WorldBuildInfo.AvoidWarState avoidState = (WorldBuildInfo.AvoidWarState)args.GetInt(p++);
                long avoidTime = args.GetInt64(p++);
                long abandonTimeStamp = args.GetInt64(p++);

                MathTools.SplitShort(coord, out x, out y);
                normalTileCoordList.Add(coord);
                createdTreasureList.Add(coord);

                lastName = lastUID = lastAnFull = lastAnShort = string.Empty;
                // Resource cities, wonders and wonder types 1 to 30 belong to alliances, so their
                // owner reference is an alliance index; every other type uses a player index.
                if (cityType == CityType.CONF_CITY_TYPE_S || cityType == CityType.CONF_CITY_TYPE_WONDER || ((cityType >= CityType.CONF_CITY_TYPE_WONDER_1) && (cityType <= CityType.CONF_CITY_TYPE_WONDER_30)))
                {
                    SetTileBelongDataByAllianceID(lastPlayer, gridAllianceRelationDic, out lastAnFull, out lastAnShort, out ads);
                }
                else
                {
                    SetTileBelongDataByPlayerID(lastPlayer, gridPlayerRelationDic, gridAllianceRelationDic, out lastName, out lastUID, out lastAnFull, out lastAnShort, out ads);
                }

                TileInfo tileInfo = new TileInfo(coord, durationRate, 0, 0, coord, cityType, lastName, lastUID, lastAnFull, lastAnShort, ads);
                List<uint> crossCoordList = WorldMapManager.Instance.WorldTile.AddTileInfo(tileInfo);
                if (crossCoordList != null)
                {
                    for (int j = 0; j < crossCoordList.Count; j++)
                    {
                        if (!normalTileCoordList.Contains(crossCoordList[j]))
                        {
                            normalTileCoordList.Add(crossCoordList[j]);
                        }
                    }
                }

                //城镇暂时在插入数据层的时候特殊处理
                //建筑插入、刷新
                WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.AddBuildInfo(coord, cityType, name, lastAnFull, level, lastUID, lastAnShort);
                buildInfo.AvoidState = avoidState;
                buildInfo.PlayerName = lastName;
                buildInfo.CitySort = eCitySortType;
                buildInfo.Style = style;
                buildInfo.bShowLowDurationEffect = (durationRate <= 0.2f) ? true : false;
                buildInfo.lDeclareRestTime = restTime;
                // restTime is an absolute timestamp: with now 1000 and restTime 1600 the build
                // counts as declaring, while restTime 900 or 0 gives None.
                buildInfo.DeclareType = (curTimeStamp < restTime) ? WorldBuildInfo.DeclareTypeEnum.IsDeclaring : WorldBuildInfo.DeclareTypeEnum.None;
                buildInfo.lAbandonTime = abandonTimeStamp;
                buildInfo.AvoidWarTime = avoidTime;

                buildInfo.lUpdateTimeStamp = curTimeStamp;

                if (mWorldCity != null)
                {
                    mWorldCity.RefreshBuild(buildInfo);
                }

                //查询详细信息
                if (mLastRequestDetailInfoCoord == coord)
                {
                    Helper.worldTileCache.RequestTileDedailInfo(x, y);
                }

                // 记录城镇玩家
                if (!playerStyleDic.ContainsKey(lastUID))
                {
                    // The first style seen for a UID is kept; ownerless builds all share the empty
                    // UID, so only the first of them is stored under that key.
                    playerStyleDic.Add(lastUID, style);
                }

                LogHelper.Log("BuildIndex: " + i + "  Pos: " + buildInfo.ServerX + " , " + buildInfo.ServerY);
            }

            //个人建筑：玩家自己的个人建筑，放置中恢复
            for (int i = 0; i < personalBuildCount; i++)
            {
                // Personal builds take five fields: coordinate, owner reference, city type, level
                // and duration percent; the display name comes from the personal-build config, not
                // from the packet.
                uint coord = (uint)args.GetInt(p++);
                int lastPlayer = args.GetInt(p++);
                CityType cityType = (CityType)args.GetInt(p++);
                int level = args.GetInt(p++);
                float durationRate = args.GetInt(p++) / 100.0f;

                MathTools.SplitShort(coord, out x, out y);
                normalTileCoordList.Add(coord);
                createdTreasureList.Add(coord);

                // Ownership is resolved through the player table; it is overridden further down
                // when the cell holds one of the local player's own records.
                SetTileBelongDataByPlayerID(lastPlayer, gridPlayerRelationDic, gridAllianceRelationDic, out lastName, out lastUID, out lastAnFull, out lastAnShort, out ads);
                string name = string.Empty;
                if (perBuildSer != null)
                {
                    DPersonalBuildInfo buildCongfig = perBuildSer.GetBuildConfig((int)cityType);
                    if (buildCongfig != null)
                    {
                        name = buildCongfig.Name;
                    }
                }

                WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.AddBuildInfo(coord, cityType, name, lastAnFull, level, lastUID, lastAnShort);
                buildInfo.CitySort = WorldBuildInfo.eCitySort.PersonalBuild;
                // Level-0 builds are still being built, so only builds of level 1 or higher show
                // the low-duration effect.
                buildInfo.bShowLowDurationEffect = (buildInfo.Level >= 1 && durationRate <= 0.2f) ? true : false; // 资源田建造队列没人驻扎，前端显示“外边框”曲线;
                buildInfo.AvoidWarTime = 0;
                buildInfo.AvoidState = WorldBuildInfo.AvoidWarState.AVOID_WAR_NULL;

                buildInfo.PlayerName = lastName;
                buildInfo.PlayerUID = lastUID;

                buildInfo.lUpdateTimeStamp = curTimeStamp;

                // A matching local record replaces the packet data with the player's own timers
                // and counts and marks the tile as SELF; this must happen before the TileInfo
                // below is built so that the tile takes the SELF relation.
                if (perBuildData != null)
                {
                    PersonalBuildRecordData recordData = perBuildData.GetPersonalData(x, y);
                    if (recordData != null)
                    {
                        // Only ads is changed here; the TileInfo created below still takes its
                        // names from the packet.
                        ads = TileAds.GRID_BELONG_SELF;
                        buildInfo.NativeName = recordData.BuildName;
                        buildInfo.PlayerName = API.Role.Name;
                        buildInfo.PlayerUID = API.Role.UniqueId;
                        buildInfo.lDeclareRestTime = 0;
                        buildInfo.DeclareType = WorldBuildInfo.DeclareTypeEnum.None;
                        buildInfo.lAbandonTime = recordData.lAbandonTime;
                        buildInfo.buildingState = (WorldBuildInfo.BuildingState)recordData.BuildState;
                        buildInfo.lAbandonTime = recordData.lAbandonTime;
                        buildInfo.lOccupyBeginTime = recordData.lOccupyBeginTime;
                        buildInfo.lOccupyEndTime = recordData.lOccupyEndTime;
                        buildInfo.lBuildFinishTime = recordData.lBuildFinishTime;
                        buildInfo.UpgradeTime = recordData.lUpgradeTime;
                        buildInfo.nCurBuildArmyCount = recordData.nBuildCurArmyCount;
                        buildInfo.nMaxBuildArmyCount = recordData.nBuildMaxArmyCount;
                        buildInfo.Style = recordData.BuildingStyle;
                    }
                }

                // Built after the ownership override above, so a build of the local player gets
                // GRID_BELONG_SELF.
                TileInfo tileInfo = new TileInfo(coord, durationRate, 0, 0, 0, cityType, lastName, lastUID, lastAnFull, lastAnShort, ads);
                List<uint> crossCoordList = WorldMapManager.Instance.WorldTile.AddTileInfo(tileInfo);
                if (crossCoordList != null)
                {
                    for (int j = 0; j < crossCoordList.Count; j++)
                    {
                        if (!normalTileCoordList.Contains(crossCoordList[j]))
                        {
                            normalTileCoordList.Add(crossCoordList[j]);
                        }
                    }
                }

                if (mWorldCity != null)
                {
                    mWorldCity.RefreshBuild(buildInfo);
                }

                //查询详细信息
                if (mLastRequestDetailInfoCoord == coord)
                {
                    Helper.worldTileCache.RequestTileDedailInfo(x, y);
                }
            }

            //盟地批量建造中：// 资源田批量队列，前端显示“外边框”曲线
            for (int i = 0; i < plunderBuildCount; i++)
            {
                // Alliance builds take eight fields: coordinate, owner alliance, city type, level,
                // duration percent, wide name, one int64 time and the current army count.
                uint coord = (uint)args.GetInt(p++);
                int lastPlayer = args.GetInt(p++);
                CityType cityType = (CityType)args.GetInt(p++);
                int level = args.GetInt(p++);
                float durationRate = args.GetInt(p++) / 100.0f;
                string name = args.GetWideStr(p++); //向name从服务端获取
                long DurationTime = args.GetInt64(p++);
                int curArmyCount = args.GetInt(p++);

                MathTools.SplitShort(coord, out x, out y);
                normalTileCoordList.Add(coord);
                createdTreasureList.Add(coord);

                // The owner reference is an alliance index, and the tile carries no player name or
                // UID.
                SetTileBelongDataByAllianceID(lastPlayer, gridAllianceRelationDic, out lastAnFull, out lastAnShort, out ads);
                TileInfo tileInfo = new TileInfo(coord, durationRate, 0, 0, 0, cityType, string.Empty, string.Empty, lastAnFull, lastAnShort, ads);
                List<uint> crossCoordList = WorldMapManager.Instance.WorldTile.AddTileInfo(tileInfo);
                if (crossCoordList != null)
                {
                    for (int j = 0; j < crossCoordList.Count; j++)
                    {
                        if (!normalTileCoordList.Contains(crossCoordList[j]))
                        {
                            normalTileCoordList.Add(crossCoordList[j]);
                        }
                    }
                }

                WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.AddBuildInfo(coord, cityType, name, lastAnFull, level, string.Empty, lastAnShort);
                buildInfo.CitySort = WorldBuildInfo.eCitySort.PersonalBuild;
                buildInfo.AvoidWarTime = 0;
                buildInfo.AvoidState = WorldBuildInfo.AvoidWarState.AVOID_WAR_NULL;
                // All timers start at 0; only the one that matches the build's level is set below.
                buildInfo.lOccupyEndTime = buildInfo.lOccupyBeginTime =
                    buildInfo.UpgradeTime = buildInfo.lBuildFinishTime = 0;
                buildInfo.nCurBuildArmyCount = curArmyCount;
                buildInfo.lUpdateTimeStamp = curTimeStamp;

                // Level 0 or below means under construction, so the int64 is the construction end;
                // otherwise it is the upgrade end. With level 0, end 5000 and now 4000 the state
                // is Building; with now 6000 it is Normal.
                if (buildInfo.Level <= 0)
                {
                    buildInfo.bShowLowDurationEffect = false;
                    buildInfo.lBuildFinishTime = DurationTime;
                    buildInfo.buildingState = (DurationTime > curTimeStamp) ? WorldBuildInfo.BuildingState.Building : WorldBuildInfo.BuildingState.Normal;
                }
                else if (buildInfo.Level >= 1)
                {
                    buildInfo.bShowLowDurationEffect = (durationRate <= 0.2f) ? true : false;
                    buildInfo.UpgradeTime = DurationTime;
                    buildInfo.buildingState = (DurationTime > curTimeStamp) ? WorldBuildInfo.BuildingState.Upgrading : WorldBuildInfo.BuildingState.Normal;
                }
                if (mWorldCity != null)
                {
                    mWorldCity.RefreshBuild(buildInfo);
                }

                //查询详细信息
                if (mLastRequestDetailInfoCoord == coord)
                {
                    Helper.worldTileCache.RequestTileDedailInfo(x, y);
                }
            }

            // 神殿
            for (int i = 0; i < singularityCount; i++)
            {
                // Singularities take seven fields: coordinate, sub-type, level, current people,
                // max people, current study value and finish time (int64).
                SingularityDataService.SingularityInfo singularityInfo = new SingularityDataService.SingularityInfo();
                CityType cityType = CityType.CONF_CITY_TYPE_PERSONAL_SINGULARITY;
                // The city type is fixed to the personal singularity type; the packet sends none.
                uint coord = (uint)args.GetInt(p++);

                MathTools.SplitShort(coord, out x, out y);

                normalTileCoordList.Add(coord);
                createdTreasureList.Add(coord);

                singularityInfo.x = x;
                singularityInfo.y = y;
                singularityInfo.subType = args.GetInt(p++);
                singularityInfo.lv = args.GetInt(p++);
                singularityInfo.curPeople = args.GetInt(p++);
                singularityInfo.maxPeople = args.GetInt(p++);
                singularityInfo.curStudyValue = args.GetInt(p++);
                singularityInfo.finishTimeStamp = args.GetInt64(p++);

                if (dcfgSer != null)
                {
                    // A config entry overwrites the id, name, type, level, policy and total value;
                    // without one, only the raw packet fields remain and the rates stay unset.
                    Dbase_configInfo singularityCfgInfo = dcfgSer.GetByType(singularityInfo.subType, singularityInfo.lv);
                    if (singularityCfgInfo != null)
                    {
                        singularityInfo.nickName = singularityCfgInfo.NickNameID;
                        singularityInfo.singularityID = singularityCfgInfo.Id;
                        singularityInfo.subType = singularityCfgInfo.Type;
                        singularityInfo.lv = singularityCfgInfo.Level;
                        singularityInfo.policy = singularityCfgInfo.Policy;
                        singularityInfo.maxStudyValue = singularityCfgInfo.TotalValue;

                        // Rates are computed only while study is unfinished and time remains: with
                        // max 1000, current 400 and 300 seconds left the rate is 600 / 300 * 60 =
                        // 120 per minute and the percent is 40; the division happens before the
                        // multiplication by 60.
                        if (singularityInfo.maxStudyValue > singularityInfo.curStudyValue &&
                            curTimeStamp < singularityInfo.finishTimeStamp)
                        {
                            singularityInfo.remainSec = singularityInfo.finishTimeStamp - curTimeStamp;
                            singularityInfo.totalStudyValuePerMin = (singularityInfo.maxStudyValue - singularityInfo.curStudyValue) / singularityInfo.remainSec * 60;
                            singularityInfo.studyPercent = (int)(((float)singularityInfo.curStudyValue / (float)singularityInfo.maxStudyValue) * 100);
                        }

                        // One skill entry per configured skill, all at the single SkillLevel; a
                        // skill id listed twice would make Dictionary.Add throw.
                        if (singularityCfgInfo.Skills != null)
                        {
                            singularityInfo.skillCount = singularityCfgInfo.Skills.Count;
                            singularityInfo.skillIDList = new Dictionary<int, int>();
                            for (int j = 0; j < singularityInfo.skillCount; j++)
                            {
                                singularityInfo.skillIDList.Add(singularityCfgInfo.Skills[j], singularityCfgInfo.SkillLevel);
                            }
                        }

                    }
                }

                // The data service receives the complete info before the map build is created.
                if (singularityService != null)
                {
                    singularityService.SetSingularityInfo(singularityInfo.x, singularityInfo.y, singularityInfo);
                }

                // The tile is ownerless; the singularity's data lives in the data service and in
                // the build record.
                TileInfo tileInfo = new TileInfo(coord, 1.0f, 0, 0, 0, cityType, string.Empty, string.Empty, string.Empty, string.Empty, TileAds.GRID_BELONG_NULL);
                List<uint> crossCoordList = WorldMapManager.Instance.WorldTile.AddTileInfo(tileInfo);
                if (crossCoordList != null)
                {
                    for (int j = 0; j < crossCoordList.Count; j++)
                    {
                        if (!normalTileCoordList.Contains(crossCoordList[j]))
                        {
                            normalTileCoordList.Add(crossCoordList[j]);
                        }
                    }
                }

                // The config's nickname becomes the build name; without config it is whatever the
                // info's default holds.
                WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.AddBuildInfo(coord, cityType, singularityInfo.nickName, string.Empty, singularityInfo.lv, string.Empty, string.Empty);
                buildInfo.CitySort = WorldBuildInfo.eCitySort.PersonalBuild;
                buildInfo.bShowLowDurationEffect = false;
                buildInfo.AvoidWarTime = 0;
                buildInfo.AvoidState = WorldBuildInfo.AvoidWarState.AVOID_WAR_NULL;
                buildInfo.buildingState = WorldBuildInfo.BuildingState.Null;
                buildInfo.lOccupyEndTime = buildInfo.lOccupyBeginTime =
                    buildInfo.UpgradeTime = buildInfo.lBuildFinishTime = 0;
                buildInfo.lStudyFinishTime = singularityInfo.finishTimeStamp;
                buildInfo.nSubType = (ushort)singularityInfo.subType;
                buildInfo.nCurBuildArmyCount = 0;
                buildInfo.lUpdateTimeStamp = curTimeStamp;

                if (mWorldCity != null)
                {
                    mWorldCity.RefreshBuild(buildInfo);
                }
            }
            // Order matters: tiles are reset for both rectangles before builds are removed for
            // both, so every section above has already recorded its cells.
            RevertNaturalTile(normalTileCoordList, topLeftPos, botRightPos);
            //取消自然地的范围2
            RevertNaturalTile(normalTileCoordList, topLeftPos2, botRightPos2);

            //重新处理联盟建筑
            RevertBuild(createdTreasureList, topLeftPos, botRightPos);
            //取消联盟建筑的范围2
            RevertBuild(createdTreasureList, topLeftPos2, botRightPos2);

            // Styles gathered from important builds are passed to the region service, which
            // OnTileAllocateHandler queries later.
            WorldRegionService regionSrv = API.DataService.Get<WorldRegionService>();
            if (regionSrv != null)
            {
                foreach (KeyValuePair<string, int> pair in playerStyleDic)
                {
                    regionSrv.SetPlayerStyleData(pair.Key, pair.Value);
                }
            }

            // Schedules the army recount through the debounce timer instead of running it now.
            UpdateArmyOnGrid();
        }

        /// <summary>
        /// Resets every cell of the inclusive rectangle that the packet did not fill to an
        /// ownerless BLOCK tile and redraws it. Corners (10,20) and (12,21) cover 3 x 2 = 6 cells;
        /// a top-left corner beyond the bottom-right one covers none.
        /// </summary>
        private void RevertNaturalTile(List<uint> normalTileCoordList, Vector2Int topLeftPos, Vector2Int botRightPos)
        {
            if (normalTileCoordList == null)
            {
                return;
            }

            uint coord = 0;
            TileInfo tileInfo;
            for (int i = topLeftPos.x; i <= botRightPos.x; i++)
            {
                for (int j = topLeftPos.y; j <= botRightPos.y; j++)
                {
                    coord = MathTools.SpellInt((ushort)i, (ushort)j);
                    if (!normalTileCoordList.Contains(coord))
                    {
                        tileInfo = new TileInfo(coord, 1.0f, 0, 0, 0, CityType.CONF_CITY_TYPE_BLOCK, string.Empty, string.Empty, string.Empty, string.Empty, TileAds.GRID_BELONG_NULL);
                        WorldMapManager.Instance.WorldTile.AddTileInfo(tileInfo);

                        if (mWorldCity != null)
                        {
                            mWorldCity.RefreshTile(tileInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes, through mWorldCity.RemoveAllianceFort, every build in the inclusive rectangle
        /// that the packet did not send; the ServerX/ServerY check keeps only builds whose own
        /// coordinates are the cell being tested, so each build is handled at its origin only.
        /// </summary>
        private void RevertBuild(List<uint> buildCoordList, Vector2Int topLeftPos, Vector2Int botRightPos)
        {
            if (WorldMapManager.Instance.WorldBuild == null || buildCoordList == null)
            {
                return;
            }

            uint coord = 0;
            WorldBuildInfo buildInfo = null;
            for (int i = topLeftPos.x; i <= botRightPos.x; i++)
            {
                for (int j = topLeftPos.y; j <= botRightPos.y; j++)
                {
                    coord = MathTools.SpellInt((ushort)i, (ushort)j);
                    if (!buildCoordList.Contains(coord))
                    {
                        buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)i, (ushort)j);
                        if (buildInfo != null && buildInfo.ServerX == i && buildInfo.ServerY == j)
                        {
                            if (mWorldCity != null)
                            {
                                mWorldCity.RemoveAllianceFort(i, j);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Redraws cells in the rectangle that the packet did not mention: an existing build at its
        /// own origin is refreshed, otherwise an owned or treasure-holding BLOCK tile is. The
        /// bounds are exclusive here, so corners (10,20) and (12,21) cover only (10,20) and
        /// (11,20).
        /// </summary>
        private void RefreshTiles(List<uint> normalTileCoordList, List<uint> buildCoordList, Vector2Int topLeftPos, Vector2Int botRightPos)
        {
            if (buildCoordList == null ||
                WorldMapManager.Instance == null ||
                WorldMapManager.Instance.WorldBuild == null ||
                mWorldCity == null ||
                WorldMapManager.Instance.WorldTile == null)
            {
                return;
            }

            TileInfo tileInfo = null;
            WorldBuildInfo buildInfo = null;
            uint coord = 0;
            // Strict less-than, unlike the inclusive bounds of RevertNaturalTile and RevertBuild.
            for (int x = topLeftPos.x; x < botRightPos.x; x++)
            {
                for (int y = topLeftPos.y; y < botRightPos.y; y++)
                {
                    coord = MathTools.SpellInt((ushort)x, (ushort)y);
                    if (!buildCoordList.Contains(coord) && !normalTileCoordList.Contains(coord))
                    {
                        buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)x, (ushort)y);
                        if (buildInfo != null)
                        {
                            if (buildInfo.ServerX == x && buildInfo.ServerY == y)
                            {
                                mWorldCity.RefreshBuild(buildInfo);
                            }
                        }
                        else
                        {
                            tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)x, (ushort)y);

                            // Ownerless plain tiles without treasure are not redrawn.
                            if (tileInfo != null && tileInfo.CityType == CityType.CONF_CITY_TYPE_BLOCK)
                            {
                                if ((int)tileInfo.Adscription != (int)TileAds.GRID_BELONG_NULL || tileInfo.bTreasureBox())
                                {
                                    mWorldCity.RefreshTile(tileInfo);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a 1-based player reference into name, UID, alliance names and relation; the
        /// local role's own name gives SELF, otherwise its guild name gives ALLIANCE, otherwise the
        /// alliance's relation from the packet is kept. A player without a known alliance is
        /// NEUTRAL_ALLIANCE, and an unknown player gives NULL and returns false.
        /// </summary>
        private bool SetTileBelongDataByPlayerID(int playerID, Dictionary<int, GridPlayerRelationClass> gridPlayerRelationDic, Dictionary<int, GridAllianceRelationClass> gridAllianceRelationDic, out string playerName, out string playerUID, out string allianceFullName, out string allianceShortName, out TileAds tileAds)
        {
            tileAds = TileAds.GRID_BELONG_NULL;
            playerName = playerUID = allianceFullName = allianceShortName = string.Empty;

            if (gridPlayerRelationDic == null || gridAllianceRelationDic == null)
            {
                return false;
            }

            if (gridPlayerRelationDic.ContainsKey(playerID))
            {
                GridPlayerRelationClass playerRelation = gridPlayerRelationDic[playerID];
                if (playerRelation != null)
                {
                    playerName = playerRelation.mPlayerName;
                    playerUID = playerRelation.mPlayerUID;
                    if (gridAllianceRelationDic.ContainsKey(playerRelation.mAllianceID))
                    {
                        GridAllianceRelationClass allianceRelation = gridAllianceRelationDic[playerRelation.mAllianceID];
                        if (allianceRelation != null)
                        {
                            allianceFullName = allianceRelation.mAllianceFullName;
                            allianceShortName = allianceRelation.mAllianceShortName;
                            tileAds = allianceRelation.mAds;
                        }
                    }
                    else
                    {
                        // A player whose alliance reference is missing from the table is shown as
                        // a neutral alliance, not as ownerless.
                        tileAds = TileAds.GRID_BELONG_NEUTRAL_ALLIANCE;
                    }

                    //Determine the ads by name & ui
                    if (!string.IsNullOrEmpty(playerName) && playerName == API.Role.Name)
                    {
                        // Checked after the alliance relation, so a player's own tiles are always
                        // SELF whatever the server's relation code says.
                        tileAds = TileAds.GRID_BELONG_SELF;
                    }
                    else if (!string.IsNullOrEmpty(allianceFullName) && API.Role.GuildName == allianceFullName)
                    {
                        tileAds = TileAds.GRID_BELONG_ALLIANCE;
                    }
                    return true;
                }
            }

            // An unknown player reference ends with no names and an ownerless tile.
            tileAds = TileAds.GRID_BELONG_NULL;

            return false;
        }

        /// <summary>
        /// Resolves a 1-based alliance reference; the local guild's full name gives ALLIANCE,
        /// otherwise the packet's relation is used. Unlike the player helper, an unknown reference,
        /// 0 included, gives NEUTRAL_ALLIANCE, not NULL.
        /// </summary>
        private bool SetTileBelongDataByAllianceID(int allianceID, Dictionary<int, GridAllianceRelationClass> gridAllianceRelationDic, out string allianceFullName, out string allianceShortName, out TileAds tileAds)
        {
            allianceFullName = allianceShortName = string.Empty;
            tileAds = TileAds.GRID_BELONG_NULL;
            if (gridAllianceRelationDic == null)
            {
                return false;
            }
            if (gridAllianceRelationDic.ContainsKey(allianceID))
            {
                GridAllianceRelationClass allianceRelation = gridAllianceRelationDic[allianceID];
                if (allianceRelation != null)
                {
                    allianceFullName = allianceRelation.mAllianceFullName;
                    allianceShortName = allianceRelation.mAllianceShortName;
                    tileAds = allianceRelation.mAds;
                    if (!string.IsNullOrEmpty(allianceFullName) && allianceFullName == API.Role.GuildName)
                    {
                        tileAds = TileAds.GRID_BELONG_ALLIANCE;
                    }
                }
                return true;
            }
            // Outputs stay empty, but the relation is neutral.
            tileAds = TileAds.GRID_BELONG_NEUTRAL_ALLIANCE;
            return false;
        }

        /// <summary>
        /// Runs when the tile map allocates a tile, only on wide desktop screens: an existing build
        /// at that origin is restyled and redrawn, a capital-area cell without a build gets a
        /// level-1 placeholder build, and any other cell redraws its owned or treasure tile.
        /// </summary>
        private void OnTileAllocateHandler(LaunchObjectEvent oEvent)
        {
            uint coord;
            IntVector2 iPos;

            long curTime = API.GameTime.GetServerTimestamp;
            WorldRegionService regionSrv = API.DataService.Get<WorldRegionService>();

            if (oEvent != null && oEvent.data != null && mAllCityArea != null && regionSrv != null)
            {
                Tile tile = oEvent.data.GetObject(0) as Tile;
                if (tile != null)
                {
                    int x = tile.dataX;
                    int y = tile.dataY;

                    iPos = new IntVector2(x, y);
                    coord = MathTools.SpellInt((ushort)x, (ushort)y);
                    // 取得该格子上已存在的建筑
                    WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)x, (ushort)y);
                    if (buildInfo != null)
                    {
                        if (buildInfo.ServerX == x && buildInfo.ServerY == y)
                        {
                            int style = regionSrv.GetCityStyleByCityPos(x, y);
                            // The region style replaces the packet's style only when a style
                            // exists (int.MaxValue means none), the build is more than 5 seconds
                            // old and its city type lies between 1 and 5; a build updated at 1000
                            // keeps its packet style at 1003 and takes the region style at 1010.
                            if (style != int.MaxValue && curTime - buildInfo.lUpdateTimeStamp > 5L && (int)buildInfo.CityType >= 1 && (int)buildInfo.CityType <= 5)
                            {
                                buildInfo.Style = style;
                            }
                            // 刷新建筑   
                            mWorldCity.RefreshBuild(buildInfo);
                        }
                    }
                    else if (mAllCityArea.ContainsKey(iPos))
                    {
                        // Placeholders are created only when the region service knows a style for
                        // that capital cell; the type comes from the area table.
                        int style = regionSrv.GetCityStyleByCityPos(x, y);
                        if (style != int.MaxValue)
                        {
                            WorldBuildInfo info = WorldMapManager.Instance.WorldBuild.AddBuildInfo(coord,
                                (CityType)mAllCityArea[iPos], string.Empty, string.Empty, 1, string.Empty, string.Empty);
                            info.CitySort = WorldBuildInfo.eCitySort.None;
                            info.Style = style;
                            info.PlayerName = string.Empty;
                            if (mWorldCity != null)
                            {
                                mWorldCity.RefreshBuild(info);
                            }
                        }
                    }
                    else
                    {
                        // 取得该格子上已存在的地块
                        TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)x, (ushort)y);

                        // Same rule as RefreshTiles: only owned or treasure-holding BLOCK tiles
                        // are redrawn.
                        if (tileInfo != null && tileInfo.CityType == CityType.CONF_CITY_TYPE_BLOCK)
                        {
                            if ((int)tileInfo.Adscription != (int)TileAds.GRID_BELONG_NULL || tileInfo.bTreasureBox())
                            {
                                mWorldCity.RefreshTile(tileInfo);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches SERVER_CUSTOMMSG_MAP on the sub-message at index 2; p is passed by reference
        /// to the parsers so each consumes its own fields, and unlisted sub-messages are ignored.
        /// </summary>
        private void OnSceneHandler(VarStore args)
        {
            // 解包
            int p = 2;
            int protocol = args.GetInt(p++);
            //带SubMsg
            switch (protocol)
            {
                case SC_SUB_MSG_MAIN_CITY://建造主城区域gird.
                    OnRecivedMainInfo(ref p, args);
                    break;
                case SC_SUB_MSG_GRID_INFO://地块信息
                    OnRecivedTileInfo(ref p, args);
                    break;
                // The label is the client constant CS_SUB_MSG_INIT_ALL_AVOID_WAR, so any map
                // packet whose sub-message is 21 is read here as avoid-war flags.
                case CS_SUB_MSG_INIT_ALL_AVOID_WAR:
                    int nRecvAllAwardCount = args.GetInt(p);
                    p++;
                    for (int i = 0; i < nRecvAllAwardCount; i++)
                    {
                        int coord = args.GetInt(p);
                        p++;
                        int nSpecAward = args.GetInt(p);
                        p++;
                        int nAwardFlag = args.GetInt(p);
                        p++;
                        // Each entry takes three ints: packed coordinate, special flag and
                        // protection flag; only the value 1 sets a flag, and coordinates without a
                        // build are skipped after their fields have been read.
                        WorldBuildInfo info = WorldMapManager.Instance.WorldBuild.GetBuildInfo((uint)coord);
                        if (info != null)
                        {
                            info.bSpecialSCity = (nSpecAward == 1) ? true : false;
                            info.bProtectSCity = (nAwardFlag == 1) ? true : false;
                        }
                    }
                    break;
                // Moves the view directly when the world map is the current scene, otherwise
                // switches to the world scene at that position.
                case SC_SUB_MSG_GO_TO:
                    int gx = args.GetInt(p++);
                    int gy = args.GetInt(p++);
                    if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                    {
                        WorldMapManager.Instance.OnWorldMapGotoPos(gx, gy, true);
                    }
                    else
                    {
                        API.CommonUI.GotoWorldScene(gx, gy);
                    }
                    break;
            }
            return;
        }

        /// <summary>
        /// Reads x, y and a relation value and writes the relation onto the stored tile; details
        /// are requested again when this is the last viewed tile.
        /// </summary>
        private void OnReciveTileRefresh(ref int p, VarStore args)
        {
            int dataX = args.GetInt(p++);
            int dataY = args.GetInt(p++);
            int adscription = args.GetInt(p++);
            //ATTENTION 刷新地块隶属
            if (mLastRequestDetailInfoCoord == MathTools.SpellInt((ushort)dataX, (ushort)dataY))
            {
                Helper.worldTileCache.RequestTileDedailInfo(dataX, dataY);
            }

            if (WorldMapManager.Instance.WorldTile != null)
            {
                TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)dataX, (ushort)dataY);
                if (tileInfo != null)
                {
                    // The relation is written only when the tile exists.
                    tileInfo.SetAdscription(adscription);
                }
                // Called even when the tile lookup returned null.
                WorldMapManager.Instance.SetTileMapAdscrip(tileInfo);
            }
        }

        /// <summary>
        /// The TileDetailInfo constructor reads its fields from args and advances p by reference;
        /// its coordinate becomes the last viewed tile that the packet handlers compare against.
        /// </summary>
        private void OnRecivedTileInfo(ref int p, VarStore args)
        {
            // p is shared by reference, so whatever follows in the packet is read after the detail
            // fields.
            TileDetailInfo info = new TileDetailInfo(ref args, ref p);
            mLastRequestDetailInfoCoord = info.Coord;

            Helper.worldTileCache.UpdateTileDetailInfo(info);

            // 更新野地详细信息到reddeploy
            if (WorldMapManager.Instance != null)
            {
                WorldMapManager.Instance.UpdateReddployPanelUpdateInfo(info);
            }
        }

        /// <summary>
        /// Reads a wide name, x and y, stores them in MainPosition and repacks them into a new
        /// store so StartWorldMap can read from index 0; detail info for the city's tile is
        /// requested as well.
        /// </summary>
        private void OnRecivedMainInfo(ref int p, VarStore args)
        {
            //parse
            string name = args.GetWideStr(p++);
            int dataX = args.GetInt(p++);
            int dataY = args.GetInt(p++);
            // A fresh vector is assigned before the fields are set.
            MainPosition = new IntVector2(0, 0);
            MainPosition.x = dataX;
            MainPosition.y = dataY;

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(name);
            varStore.AddInt(dataX);//world x
            varStore.AddInt(dataY);//world y
            //read data from server
            Helper.worldTileCache.RequestTileDedailInfo(dataX, dataY);
            StartWorldMap(varStore);
        }

        /// <summary>
        /// Reads name, x and y in the order OnRecivedMainInfo wrote them and sets the role's main
        /// city position.
        /// </summary>
        private void StartWorldMap(VarStore store)
        {
            int p = 0;
            mRoleName = store.GetString(p++);
            int x = store.GetInt(p++);
            int y = store.GetInt(p++);
            API.Role.SetMainCityPos(x, y);
        }

        /// <summary>
        /// Forwards the map's range query to the server as a CLIENT_CUSTOMMSG_MAP message; an event
        /// without data is dropped.
        /// </summary>
        private void OnQueryRangInfo(BubbleEventBase bEvent)
        {
            BubbleEvent oEvent = bEvent as BubbleEvent;
            if (oEvent != null && oEvent.data != null)
            {
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, oEvent.data);
            }
        }

        #endregion
        #region 行军体表现部分
        /// <summary>
        /// Parses a tile record list and refreshes the tiles; it returns before reading anything
        /// when mWorldCity or mWorldMarch is missing, so p is then left unmoved.
        /// </summary>
        private void OnRecivedGrids(ref int p, VarStore args)
        {
            //check
            if (mWorldCity == null)
            {
                LogHelper.LogWarning("mWorldCity is NULL at OnRecivedGrids()");
                return;
            }
            if (mWorldMarch == null)
            {
                LogHelper.LogWarning("mWorldMarch is NULL at OnRecivedGrids()");
                return;
            }

            //parse
            int recordCount = args.GetInt(p++);
            // Each record takes fourteen fields; all are read before the tile check so that the
            // cursor stays aligned even when a record is skipped, and the alliance name and player
            // level are read but not stored.
            for (int i = 0; i < recordCount; i++)
            {
                int tileId = args.GetInt(p++);
                int smallTreasureLevel = args.GetInt(p++);
                int coord = args.GetInt(p++);
                int BoatStyle = args.GetInt(p++);
                int MarchStyle = args.GetInt(p++);

                string name = args.GetWideStr(p++);
                string allianceName = args.GetWideStr(p++);

                int playerLevel = args.GetInt(p++);
                int CoolArmyCount = args.GetInt(p++);
                long restTime = args.GetInt64(p++);
                long sumTime = args.GetInt64(p++);

                long abandonTimeStamp = args.GetInt64(p++);

                string allianceFullName = args.GetWideStr(p++);
                string allianceShortName = args.GetWideStr(p++);


                // AddTileInfo with an id returns null for an unknown location, and that record is
                // skipped.
                TileInfo tileInfo = WorldMapManager.Instance.WorldTile.AddTileInfo(tileId, (uint)coord);

                // 没找到这片地址，
                if (tileInfo == null)
                {
                    // The fields were already consumed, so skipping here keeps later records
                    // aligned.
                    continue;
                }
                tileInfo.AllianceName = allianceFullName;
                tileInfo.AllianceShort = allianceShortName;

                tileInfo.AbandonTime = abandonTimeStamp;
                tileInfo.SmallTreasureLevel = smallTreasureLevel;
                tileInfo.PlayerName = name;
                tileInfo.BoatStyle = BoatStyle;
                tileInfo.MarchStyle = MarchStyle;

                tileInfo.CoolArmyCount = CoolArmyCount;

                tileInfo.OccupiedRestTime = restTime;
                tileInfo.OccupiedSumTime = sumTime;

                mWorldCity.RefreshTile(tileInfo);
            }

            //刷新阵营文字
            WorldMapManager.Instance.SetSelectedTileMapAdscrip();
            //插入回收的队
            OnUpdateArmyOnGrid(null);
        }

        /// <summary>
        /// Debounces army refreshes: an existing timer has its 0.2-second duration restarted and no
        /// second one is created, so a burst of grid packets less than 0.2 seconds apart leads to
        /// one recount.
        /// </summary>
        private void UpdateArmyOnGrid()
        {
            if (Helper.Timer.IsHaveTimer("OnUpdateArmyOnGridHandler"))
            {
                Helper.Timer.ResetDuration("OnUpdateArmyOnGridHandler", 0.2f);
            }
            else
            {
                Helper.Timer.CreateNormalTimer("OnUpdateArmyOnGridHandler", 0.2f, OnUpdateArmyOnGridHandler, null);
            }
        }

        void OnUpdateArmyOnGridHandler(VarStore var)
        {
            OnUpdateArmyOnGrid(null);
        }

        /// <summary>
        /// Rebuilds WorldMapManager.mAllArmiesCountDic from scratch: marching armies staying at
        /// their target, a null entry for a just-removed march, and defending garrisons without
        /// duplicates, then marks every cell that has a known tile for a name refresh.
        /// </summary>
        private void OnUpdateArmyOnGrid(ObjectEvent oEvent)
        {
            MarchingRecordService marchSrv = API.DataService.Get<MarchingRecordService>();
            if ((marchSrv == null) || (marchSrv.MarchRecordList == null))
            {
                return;
            }

            ArmyPosRecordService armyPosSrv = API.DataService.Get<ArmyPosRecordService>();
            // Cleared first, so counts never pile up across calls.
            WorldMapManager.Instance.mAllArmiesCountDic.Clear();
            List<ArmyPosBase> armyCountList = null;
            List<MarchingRecordService.MarchRecordData> records = marchSrv.MarchRecordList;
            MarchingRecordService.MarchRecordData data = null;

            MarchInfo marchInfo = null;
            ArmyStateOnGrid state = ArmyStateOnGrid.GRID_STATUS_NULL;
            // 更新行军部队中的建筑信息
            for (int i = 0; i < records.Count; i++)
            {
                data = records[i];

                // Only live marches in the stay-on-target sub-state with a grid state are counted;
                // cleared or removed records are skipped.
                if (data == null || data.marchInfo == null || data.mode == RecordMode.CLEAR || data.mode == RecordMode.REMOVE || data.marchInfo.subMarchState != SubMarchState.PURPOSE_SUB_TYPE_STAY) // 分批就地驻扎中，
                {
                    continue;
                }

                marchInfo = data.marchInfo;

                state = marchInfo.armyStateOnGrid;

                if (state == ArmyStateOnGrid.GRID_STATUS_NULL)
                {
                    continue;
                }
                if (WorldMapManager.Instance.mAllArmiesCountDic.ContainsKey(marchInfo.EndCoord))
                {
                    armyCountList = WorldMapManager.Instance.mAllArmiesCountDic[marchInfo.EndCoord];
                }
                else
                {
                    armyCountList = new List<ArmyPosBase>();
                    WorldMapManager.Instance.mAllArmiesCountDic.Add(marchInfo.EndCoord, armyCountList);
                }

                // '待命中'状态停留时间刷新
                ArmyPosBase armyPos = null;
                // An existing army entry with the same unique id is reused, and its lFromTime is
                // set to the march end so the standby timer is current; otherwise a new entry is
                // built from the march.
                if (armyPosSrv != null)
                {
                    armyPos = armyPosSrv.GetAllArmyPosInfoInclude(marchInfo.uniqueId);
                    if (armyPos != null)
                    {
                        armyPos.lFromTime = marchInfo.endTime;
                    }
                }
                if (armyPos == null)
                {
                    armyPos = new ArmyPosBase(marchInfo, false);
                }

                armyCountList.Add(armyPos);
            }

            // Event payload is [RecordMode, MarchInfo]; a REMOVE for a cell with no armies left
            // adds a null entry so that the cell's tile name is still refreshed below.
            if (oEvent != null && oEvent.data != null &&
                oEvent.data.GetCount() > 0 && mWorldCity != null)
            {
                RecordMode mode = (RecordMode)oEvent.data.GetInt(0);
                MarchInfo info = oEvent.data.GetObject(1) as MarchInfo;
                // The null entry is only a marker; the next recount no longer adds it.
                if (mode == RecordMode.REMOVE && !WorldMapManager.Instance.mAllArmiesCountDic.ContainsKey(info.EndCoord))// ATTENTION 只是瞬时清理，待下次数据回刷
                {
                    WorldMapManager.Instance.mAllArmiesCountDic.Add(info.EndCoord, null);
                }
            }

            // 更新步兵部队的建筑信息
            ArmyPosRecordService srv = API.DataService.Get<ArmyPosRecordService>();
            if (srv != null)
            {
                List<ArmyPos> armyDatas = srv.ArmyDatas;
                for (int i = 0; i < armyDatas.Count; i++)
                {
                    bool bSame = false;

                    ArmyPos info = armyDatas[i];
                    // Only defending and second-defending garrisons are counted.
                    if (info.State != ArmyStateOnGrid.GRID_STATUS_DEFEND && info.State != ArmyStateOnGrid.GRID_STATUS_SEC_DEFEND)
                    {
                        continue;
                    }
                    if (WorldMapManager.Instance.mAllArmiesCountDic.ContainsKey(info.Coord))
                    {
                        armyCountList = WorldMapManager.Instance.mAllArmiesCountDic[info.Coord];
                        // A null marker left by a REMOVE is replaced by a real list before armies
                        // are added to it.
                        if (armyCountList == null)
                        {
                            armyCountList = new List<ArmyPosBase>();
                            WorldMapManager.Instance.mAllArmiesCountDic[info.Coord] = armyCountList;
                        }
                    }
                    else
                    {
                        armyCountList = new List<ArmyPosBase>();
                        WorldMapManager.Instance.mAllArmiesCountDic.Add(info.Coord, armyCountList);
                    }

                    // Compared by army UID so that an army already counted through its march
                    // record is not listed twice.
                    for (int k = 0; k < armyCountList.Count; k++)
                    {
                        if (armyCountList[k] != null && armyCountList[k].strArmyUID == info.strArmyUID)//修改刷新时，重複显示问题
                        {
                            bSame = true;
                            break;
                        }
                    }

                    if (!bSame)
                    {
                        armyCountList.Add(info);
                    }

                }
            }

            // Every counted cell with a known tile is queued for a name redraw, null-marker cells
            // included.
            foreach (KeyValuePair<uint, List<ArmyPosBase>> pair in WorldMapManager.Instance.mAllArmiesCountDic)
            {
                TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo(pair.Key);
                if (tileInfo == null)
                {
                    continue;
                }

                API.CommonUI.InsertTileNameCoord(tileInfo.Coord);
            }

            // One redraw for all queued cells.
            API.CommonUI.UpdateTileName();
        }

        /// <summary>
        /// Passes the cooldown count and coordinate on to the march logic when it exists.
        /// </summary>
        private void CheckTileDrawState(int nCoolCount, uint coord)
        {
            if (mWorldMarch != null)
            {
                mWorldMarch.TryCreateDrawState(nCoolCount, coord);
            }
        }
        #endregion
        #region 调试区域

        /// <summary>
        /// Parses a build list into the build store and returns the builds keyed by coordinate; it
        /// returns null when mWorldCity or mWorldMarch is missing. Each record has sixteen fixed
        /// fields and then a tail that depends on the type, and a failure inside a record is logged
        /// with the rest of the list still handled.
        /// </summary>
        private Dictionary<uint, WorldBuildInfo> OnRecivedCities(ref int p, VarStore args)
        {
            //check
            if (mWorldCity == null)
            {
                LogHelper.LogWarning("mWorldCity is NULL at OnRecivedCities()");
                return null;
            }
            if (mWorldMarch == null)
            {
                LogHelper.LogWarning("mWorldMarch is NULL at OnRecivedCities()");
                return null;
            }
            long curTimeStamp = API.GameTime.GetServerTimestamp;

            Dictionary<uint, WorldBuildInfo> newly = new Dictionary<uint, WorldBuildInfo>();
            //parse
            int buildCount = args.GetInt(p++);
            // The loop ends early when the cursor passes the end of the store, so a short packet
            // yields fewer builds than its count.
            for (int i = 0; i < buildCount; i++)
            {
                // Checked only before each record; a record cut in the middle is read inside the
                // try block.
                if (p >= args.GetCount())
                {
                    break;
                }

                int coord = args.GetInt(p++);
                CityType cityType = (CityType)args.GetInt(p++);
                string name = args.GetWideStr(p++);
                string allianceName = args.GetWideStr(p++);
                string allianceShortName = args.GetWideStr(p++);
                string uid = args.GetString(p++);

                int level = args.GetInt(p++);
                long restTime = args.GetInt64(p++);
                int flag = args.GetInt(p++);
                int graveFlag = args.GetInt(p++);
                WorldBuildInfo.eCitySort cityStyle = (WorldBuildInfo.eCitySort)args.GetInt(p++);
                string title = args.GetWideStr(p++);

                bool bShLowDurationEffect = args.GetInt(p++) == 1;
                int newPlayer = args.GetInt(p++);
                long nAbandonTime = args.GetInt64(p++);

                int nPlayerStyle = args.GetInt(p++);

                try
                {
                    WorldBuildInfo info = WorldMapManager.Instance.WorldBuild.AddBuildInfo((uint)coord, cityType, name, allianceName, level, uid, allianceShortName);
                    info.Style = nPlayerStyle;
                    info.lAbandonTime = nAbandonTime;
                    info.AvoidWarTime = restTime;
                    info.bShowLowDurationEffect = bShLowDurationEffect;//资源田 收不到广播
                    // A value of 2 means no avoid-war state; any other value means guide
                    // protection.
                    info.AvoidState = (newPlayer == 2) ? WorldBuildInfo.AvoidWarState.AVOID_WAR_NULL : WorldBuildInfo.AvoidWarState.AVOID_WAR_GUIDE;
                    if (!newly.ContainsKey(info.Coord))
                    {
                        newly.Add(info.Coord, info);
                    }

                    //非玩法建筑，读取描述建造队列信息
                    if ((int)cityType >= 101 && (int)cityType <= 147)
                    {
                        // Types 101 to 147 add six fields: state, level, build time, max army,
                        // current army and upgrade time; both times are relative and become
                        // absolute by adding now, so 300 at now 10000 gives 10300.
                        info.buildingState = (WorldBuildInfo.BuildingState)args.GetInt(p++);
                        info.Level = args.GetInt(p++);
                        info.lBuildFinishTime = args.GetInt(p++) + curTimeStamp;
                        info.nMaxBuildArmyCount = args.GetInt(p++);
                        info.nCurBuildArmyCount = args.GetInt(p++);
                        info.UpgradeTime = args.GetInt64(p++) + curTimeStamp;
                    }
                    else
                    {
                        // Types 1 to 7 with an alliance add a declare type and a relative declare
                        // time; resource cities and wonders add one absolute upgrade time; big
                        // treasures add type and id, in that order.
                        if (!string.IsNullOrEmpty(allianceName) && (int)cityType >= 1 && (int)cityType <= 7)
                        {
                            //declare
                            info.DeclareType = (WorldBuildInfo.DeclareTypeEnum)(args.GetInt(p++));
                            info.lDeclareRestTime = args.GetInt(p++) + curTimeStamp;
                        }
                        else if (info.CityType == CityType.CONF_CITY_TYPE_S || info.isWonder())
                        {
                            // This value is stored as sent, without adding the current time.
                            info.UpgradeTime = args.GetInt64(p++);//城建升级队列计时
                        }
                        else if (info.CityType == CityType.CONF_CITY_TYPE_BIG_TREASURE)
                        {
                            info.bigtreasureType = args.GetInt(p++);
                            info.bigtreasureID = args.GetInt(p++);
                        }

                        info.PlayerName = title;
                        info.CitySort = cityStyle;
                    }
                    mWorldCity.RefreshBuild(info);
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex.ToString());
                }
            }
            // The world view value is recalculated after the whole list has been read.
            if (API.DataService.StateRunning<WorldViewService>())
            {
                API.DataService.Get<WorldViewService>().UpdateViewValue();
            }
            return newly;
        }

        /// <summary>
        /// Compares the previous city list with the new one: builds missing from the new list
        /// (forts excepted) are deleted when more than 80 cells from the current view centre and
        /// otherwise carried into the new list, which then replaces the saved one. A build at
        /// (100,100) seen from (10,10) is about 127 cells away and is deleted.
        /// </summary>
        private void DeleteBuild(Dictionary<uint, WorldBuildInfo> curBuildnormalTileCoordList)
        {
            //遍历移除建筑
            if (curBuildnormalTileCoordList == null || mSaveCitynormalTileCoordList == null)
            {
                // Nothing changes unless both lists exist.
                return;
            }
            // The saved list is only read while iterating; all additions go to the new list.
            foreach (KeyValuePair<uint, WorldBuildInfo> pair in mSaveCitynormalTileCoordList)
            {
                try
                {
                    WorldBuildInfo info = pair.Value;

                    // Builds still present in the new list and alliance forts are left alone.
                    if (info != null && !curBuildnormalTileCoordList.ContainsKey(info.Coord) && !info.isAllianceFort())
                    {
                        // Types not listed below are cast straight to MapBuildType.
                        MapBuildType buildType = (MapBuildType)info.CityType;
                        switch (info.CityType)
                        {
                            case CityType.CONF_CITY_TYPE_ISLAND: // 港口建筑
                                buildType = MapBuildType.IslandCity; //全局，都会操作
                                break;
                            case CityType.CONF_CITY_TYPE_C_0: // 主城
                            case CityType.CONF_CITY_TYPE_C_1: // 城市
                            case CityType.CONF_CITY_TYPE_C_2: // 城镇
                            case CityType.CONF_CITY_TYPE_C_3: // 要塞
                            case CityType.CONF_CITY_TYPE_C_4: // 战争堡垒
                            case CityType.CONF_CITY_TYPE_A: // 野地建筑
                            case CityType.CONF_CITY_TYPE_B: // 野建
                            case CityType.CONF_CITY_TYPE_S: // 资源城
                            case CityType.CONF_CITY_TYPE_WONDER_1:
                            case CityType.CONF_CITY_TYPE_WONDER_2:
                            case CityType.CONF_CITY_TYPE_WONDER_3:
                            case CityType.CONF_CITY_TYPE_WONDER_4:
                            case CityType.CONF_CITY_TYPE_WONDER_5:
                            case CityType.CONF_CITY_TYPE_WONDER_6:
                            case CityType.CONF_CITY_TYPE_WONDER_7:
                            case CityType.CONF_CITY_TYPE_WONDER_8:
                            case CityType.CONF_CITY_TYPE_WONDER_9:
                            case CityType.CONF_CITY_TYPE_WONDER_10:
                            case CityType.CONF_CITY_TYPE_WONDER_11:
                            case CityType.CONF_CITY_TYPE_WONDER_12:
                            case CityType.CONF_CITY_TYPE_WONDER_13:
                            case CityType.CONF_CITY_TYPE_WONDER_14:
                            case CityType.CONF_CITY_TYPE_WONDER_15:
                            case CityType.CONF_CITY_TYPE_WONDER_16:
                            case CityType.CONF_CITY_TYPE_WONDER_17:
                            case CityType.CONF_CITY_TYPE_WONDER_18:
                            case CityType.CONF_CITY_TYPE_WONDER_19:
                            case CityType.CONF_CITY_TYPE_WONDER_20:
                            case CityType.CONF_CITY_TYPE_WONDER_21:
                            case CityType.CONF_CITY_TYPE_WONDER_22:
                            case CityType.CONF_CITY_TYPE_WONDER_23:
                            case CityType.CONF_CITY_TYPE_WONDER_24:
                            case CityType.CONF_CITY_TYPE_WONDER_25:
                            case CityType.CONF_CITY_TYPE_WONDER_26:
                            case CityType.CONF_CITY_TYPE_WONDER_27:
                            case CityType.CONF_CITY_TYPE_WONDER_28:
                            case CityType.CONF_CITY_TYPE_WONDER_29:
                            case CityType.CONF_CITY_TYPE_WONDER_30:
                                buildType = MapBuildType.MapCity;
                                break;
                            // Bridges and ports skip the rest of this loop: they are neither
                            // deleted nor carried into the new list.
                            case CityType.CONF_CITY_TYPE_BRIDGE: // 桥梁箭头不移除
                            case CityType.CONF_CITY_TYPE_PORT: // 港口建筑
                                continue;
                        }

                        // Distant builds are removed from both display and store; nearby ones stay
                        // until the view moves away.
                        if (IntVector2.Distance(WorldMapManager.Instance.CurDataCoord, new IntVector2(info.ServerX, info.ServerY)) > 80)
                        {
                            WorldMapManager.Instance.DeleteBuild(info.ServerX, info.ServerY, buildType);
                            if (WorldMapManager.Instance.WorldBuild != null)
                            {
                                WorldMapManager.Instance.WorldBuild.RemoveBuildInfo(info.Coord);
                            }
                        }
                        else
                        {
                            curBuildnormalTileCoordList.Add(info.Coord, info);
                        }

                    }
                }
                catch (Exception)
                {
                    // On an exception the new list is adopted as it stands and the remaining
                    // entries are not checked.
                    mSaveCitynormalTileCoordList = curBuildnormalTileCoordList;
                    return;
                }
            }

            // The new list becomes the saved one for the next comparison.
            mSaveCitynormalTileCoordList = curBuildnormalTileCoordList;
        }

        #endregion

        #region 盟地建造


        private void RemoveBuildTime(int p, VarStore args)
        {
            string name = args.GetString(p++);
        }

        /// <summary>
        /// 创建突击前线
        /// </summary>
        private void CreatAllianceFort(int nDatax, int nDatay, string strName, int nBuildTotalValue, int type)
        {
            // Turns the existing tile into the given fort type, stores it again and adds a level-0
            // build owned by the local guild, with current value 0 and the total value from the
            // packet, then draws it.
            TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)nDatax, (ushort)nDatay);
            tileInfo.CityType = (CityType)type;
            WorldMapManager.Instance.WorldTile.AddTileInfo(tileInfo);
            WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.AddBuildInfo(tileInfo.Coord, (CityType)type, strName, API.Role.GuildName, 0, "", API.Role.GuildShort);
            buildInfo.BuildCurValue = 0;
            buildInfo.BuildTotalValue = nBuildTotalValue;
            mWorldCity.RefreshBuild(buildInfo);
        }

        #endregion

        #region world map singularity message
        /// <summary>
        /// Copies finish time, current and max people and study percent from the event's
        /// singularity info onto its build; 40 percent becomes 0.4. The build is updated but not
        /// redrawn here.
        /// </summary>
        private void OnReceiveSingularityInfo(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data != null &&
                    oEvent.data.GetCount() > 0 && mWorldCity != null)
            {
                SingularityDataService.SingularityInfo oSingularityInfo = oEvent.data.GetObject(0) as SingularityDataService.SingularityInfo;
                if (oSingularityInfo != null)
                {
                    // Looked up by the info's own coordinates; an unknown cell is ignored.
                    var buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)oSingularityInfo.x, (ushort)oSingularityInfo.y);
                    if (buildInfo != null)
                    {
                        buildInfo.lStudyFinishTime = oSingularityInfo.finishTimeStamp;
                        buildInfo.nCurStudyArmyCount = oSingularityInfo.curPeople;
                        buildInfo.nMaxStudyArmyCount = oSingularityInfo.maxPeople;
                        buildInfo.nCurBuildPercent = ((float)oSingularityInfo.studyPercent) / 100;
                    }
                }
            }
        }

        #endregion

        #region 别人建造个人建筑
        private void OnUpdateOtherPersonalBuild(ObjectEvent oEvent)
        {
        }
        #endregion

        #region 个人建造同步
        /// <summary>
        /// Any change to the personal build record, whatever its mode or row, leads to a full
        /// rebuild and a tile-name redraw.
        /// </summary>
        private void OnSelfPersonalRecordChange(RecordMode mode, Record<PersonalBuildRecordData> record, PersonalBuildRecordData item, int row)
        {
            UpdateSelfPersonalBuild();
            API.CommonUI.UpdateTileName();
        }

        /// <summary>
        /// Rebuilds the local player's personal builds from the data service and diffs them against
        /// mSaveSelfPersonalList: builds identical in all six compared fields are kept, the
        /// remaining previous builds are removed from the city view and the city manager, and the
        /// new set becomes the saved list.
        /// </summary>
        private void UpdateSelfPersonalBuild()
        {
            PersonalBuildDataService srv = API.DataService.Get<PersonalBuildDataService>();
            List<ushort> pointsList = new List<ushort>(); // 没使用
            Dictionary<uint, WorldBuildInfo> personalBuildCoordList = new Dictionary<uint, WorldBuildInfo>();
            WorldBuildInfo info;
            // 建造建筑
            List<PersonalBuildRecordData> buildings = srv.GetBuildingsData();
            // Each record is packed into a coordinate, written into the build store as the local
            // player's personal build and drawn; a failure is logged and the next record
            // continues.
            for (int i = 0; i < buildings.Count; i++)
            {
                PersonalBuildRecordData rdata = buildings[i];
                // Build coordinates are packed with SpellInt, the same key the build store uses.
                uint coord = MathTools.SpellInt(rdata.BuildPosX, rdata.BuildPosY);
                pointsList.Add(rdata.CenterRoadPoints);
                try
                {
                    info = WorldMapManager.Instance.WorldBuild.AddBuildInfo(coord,
                        (CityType)rdata.ResType, rdata.BuildName,
                        string.Empty, rdata.Level, API.Role.UniqueId,
                        string.Empty);
                    info.CitySort = WorldBuildInfo.eCitySort.PersonalBuild;
                    info.AvoidState = WorldBuildInfo.AvoidWarState.AVOID_WAR_NULL;
                    info.AvoidWarTime = rdata.lAbandonTime;
                    info.lAbandonTime = rdata.lAbandonTime;
                    info.PlayerName = API.Role.Name;
                    info.PlayerUID = API.Role.UniqueId;
                    info.buildingState = (WorldBuildInfo.BuildingState)rdata.BuildState;
                    info.lAbandonTime = rdata.lAbandonTime;
                    info.lOccupyBeginTime = rdata.lOccupyBeginTime;
                    info.lOccupyEndTime = rdata.lOccupyEndTime;
                    info.lBuildFinishTime = rdata.lBuildFinishTime;
                    info.UpgradeTime = rdata.lUpgradeTime;
                    info.nCurBuildArmyCount = rdata.nBuildCurArmyCount;
                    info.nMaxBuildArmyCount = rdata.nBuildMaxArmyCount;
                    info.Style = rdata.BuildingStyle;
                    // A second record at the same coordinate makes Dictionary.Add throw; the catch
                    // logs it, and that record is not redrawn.
                    personalBuildCoordList.Add(coord, info);
                    LogHelper.LogWarning(" << 个人建筑展示刷新位置 >> : " + rdata.Coord);
                    if (mWorldCity != null)
                    {
                        mWorldCity.RefreshBuild(info);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex.ToString());
                }
            }

            // 除已展示建筑列表外，获得需要移除的建筑
            List<WorldBuildInfo> tempList = new List<WorldBuildInfo>(mSaveSelfPersonalList.Values);

            // tempList starts as every previously shown build, and each current build that matches
            // one removes that entry, so what remains is the set to remove.
            foreach (KeyValuePair<uint, WorldBuildInfo> item in personalBuildCoordList)
            {
                if (ContainsBuild(tempList, item.Value))
                {
                    // Removes only the first matching entry, so duplicates in the previous list
                    // are removed one per current match.
                    tempList.Remove(tempList.Find(b => ContainsBuild(new List<WorldBuildInfo> { b }, item.Value)));
                    continue;
                }
                if (mSaveSelfPersonalList.ContainsKey(item.Key))
                {
                    mSaveSelfPersonalList.Remove(item.Key);
                }
            }

            // Whatever was not matched is removed from the city view and from the city manager.
            if (tempList.Count > 0)
            {
                for (int i = 0; i < tempList.Count; i++)
                {
                    mWorldCity.RemovePersonalBuild(tempList[i]);
                    if (WorldMapManager.Instance.mCityManager != null)
                    {
                        WorldMapManager.Instance.mCityManager.DeleteBuild(tempList[i].ServerX, tempList[i].ServerY, (MapBuildType)tempList[i].CityType);
                    }
                }
                tempList.Clear();
            }

            // The new dictionary replaces the old one, so the next diff compares against the
            // current set.
            mSaveSelfPersonalList = personalBuildCoordList;
        }

        /// <summary>
        /// Two builds match when coordinate, type, alliance name, name, player UID and building
        /// state are all equal; a null list never matches.
        /// </summary>
        private bool ContainsBuild(List<WorldBuildInfo> l, WorldBuildInfo r)
        {
            if (l == null)
            {
                return false;
            }

            for (int i = 0; i < l.Count; i++)
            {
                if (l[i].Coord == r.Coord &&
                    l[i].CityType == r.CityType &&
                    l[i].AllianceName == r.AllianceName &&
                    l[i].Name == r.Name &&
                    l[i].PlayerUID == r.PlayerUID &&
                    l[i].buildingState == r.buildingState)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        // 注册、监听玩家点击【单格地块】回调
        private void OnQueryTileInfo(BubbleEventBase bEvent)
        {
            // Sends the event's data to the server as a map query; unlike the range handler, it
            // does not check the data for null.
            BubbleEvent oEvent = bEvent as BubbleEvent;
            if (oEvent != null)
            {
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, oEvent.data);
            }
        }

        #region 主动寻路到，行军队列点
        /// <summary>
        /// Two payloads are accepted: a march cell, whose moving object the camera follows after an
        /// optional jump, and an army cell, whose position the view moves to.
        /// </summary>
        private void OnMarchGotoPosHandler(ObjectEvent oEvent)
        {
            VarStore var = oEvent.data;

            //行军：记录、搜索，【行军队列】里移动路径
            if (var != null)
            {
                System.Object o = var.GetObject();

                // Other object types are ignored.
                if (o is MarchCellData)
                {
                    MarchCellData data = o as MarchCellData;

                    if (data != null && WorldMapManager.Instance != null && data.Source != null && data.Source.follow != null)
                    {
                        // Kept in a field so that OnJumpEndByGoto, which runs later, still knows
                        // what to follow.
                        transform = data.Source.follow.transform;

                        int x = 0;
                        int y = 0;
                        WorldMapManager.Instance.GetDataPosByWorldPos(data.Source.follow.transform.position, ref x, ref y);
                        // When the march is too far away for a direct follow, the view jumps first
                        // and OnJumpEndByGoto starts following once the jump ends; otherwise
                        // following starts at once.
                        if (WorldMapManager.Instance.NeedJump(data.Source.follow.transform.position))
                        {
                            // 冷却超时插入行军队列监听事件
                            WorldMapManager.Instance.TileMap.onJumpEnd += OnJumpEndByGoto;
                            // The onJumpEnd subscription above must be in place before this jump
                            // starts.
                            WorldMapManager.Instance.OnWorldMapGotoPos(x, y, true);
                        }
                        else
                        {
                            WorldMapManager.Instance.Follow(transform);
                        }
                    }
                }
                else if (o is ArmyPosCellData)
                {
                    // The army's own server coordinates are the target.
                    ArmyPosCellData data = o as ArmyPosCellData;
                    if (data != null)
                    {
                        WorldMapManager.Instance.OnWorldMapGotoPos(data.Source.nPosX, data.Source.nPosY, true);
                    }
                }
            }
        }


        /// <summary>
        /// One-shot: it unsubscribes itself and then follows the stored transform.
        /// </summary>
        void OnJumpEndByGoto(int dataX, int dataY)
        {
            // “跳转主船”冷却时间结束，跳转（视野、坐标等）到指定位置，移除事件监听
            WorldMapManager.Instance.TileMap.onJumpEnd -= OnJumpEndByGoto;
            WorldMapManager.Instance.Follow(transform);
        }
        #endregion

        #region 主动寻路到、返回坐标：个人主城
        /// <summary>
        /// Payload: x at index 0 and y at index 1; the view moves there.
        /// </summary>
        private void OnWorldMapGotoMainCityHandler(ObjectEvent oEvent)
        {
            VarStore mVar = oEvent.data;

            // Missing values would make these reads fail, so callers must send both.
            int w = mVar.GetInt(0);
            int h = mVar.GetInt(1);

            // 点击主城，定位到玩家个人主城位置（视野、camera坐标等）
            WorldMapManager.Instance.OnWorldMapGotoPos(w, h, true);
        }

        #endregion


        #region 主动寻路到：地图上“任意位置”
        /// <summary>
        /// Payload: x at 0, y at 1 and an optional camera-move flag at 2 that defaults to false
        /// when absent.
        /// </summary>
        private void OnWorldMapGotoPosHandler(ObjectEvent oEvent)
        {
            VarStore mVar = oEvent.data;

            int w = mVar.GetInt(0);
            int h = mVar.GetInt(1);
            bool bMoveCamera = false;
            // The flag is read only when a third value is present.
            if (mVar.GetCount() > 2)
            {
                bMoveCamera = mVar.GetBool(2);
            }
            WorldMapManager.Instance.OnWorldMapGotoPos(w, h, true, bMoveCamera);
        }
        #endregion

        #region 主动点击“行军队列”--》跳转OnMarchGotoPosHandler
        /// <summary>
        /// Reads x and y and sends a march request for army 1 with event type 0.
        /// </summary>
        private void OnMarchClickHandler(VarStore var)
        {
            int dataX = var.GetInt(0);
            int dataY = var.GetInt(1);
            OnClickArmyMarch(1, dataX, dataY, 0);
        }

        /// <summary>
        /// Payload in send order: sub-message CS_SUB_MSG_MARCH, army number, x, y, event type.
        /// </summary>
        private void OnClickArmyMarch(int armyNo, int dataX, int dataY, int eventType)
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(CS_SUB_MSG_MARCH);
            var.AddInt(armyNo);
            var.AddInt(dataX);
            var.AddInt(dataY);
            var.AddInt(eventType);//跳到服务器上跳转
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, var);
        }
        #endregion

        // 文字刷新后判断
        private void TilMapInitViewFinished(BubbleEventBase bEvent)
        {
            // The flag must be set before SetProgress(1.0f) so that the loading screen can close
            // now when the region data is already loaded.
            mbTileMapInitViewFinished = true;

            // 1.0 is the "finished" value that checks both conditions and starts the fallback
            // timer if needed.
            SetProgress(1.0f);

            // One-shot, like TileMapInitFinished.
            WorldMapManager.Instance.RemoveEventListener((int)TileMap.WorldMapEvent.INIT_VIEW_FINISHED, TilMapInitViewFinished);
            // 打开世界场景的Main界面
            API.UIService.OpenGround<MainPanelService>();
            // Grid info is requested around the starting tile once the main panel is open.
            WorldMapManager.Instance.RefreshGridsInfo(TileX, TileY, 14, 10, true);
        }

        #region 地块世界表现

        /// <summary>
        ///只有一个值，直接更新
        ///有值根据cal更新
        /// </summary>
        /// <param name="worldSceneSubDataList"></param>
        /// <param name="worldSceneItemType"></param>
        /// <param name="coord"></param>
        /// <param name="bCond"></param>
        /// <returns></returns>
        private bool RefreshWorldSceneItemTypeData(ref Dictionary<WorldSceneItemType, WorldSceneSubData> worldSceneSubDataList, WorldSceneItemType worldSceneItemType, uint coord, bool bCond)
        {
            // A null dictionary changes nothing and returns false.
            if (worldSceneSubDataList == null)
            {
                return false;
            }
            // true adds or replaces the entry and false removes it; the return value is true only
            // when a key was added or removed, so replacing an existing entry returns false.
            if (bCond)
            {
                if (!worldSceneSubDataList.ContainsKey(worldSceneItemType))
                {
                    worldSceneSubDataList.Add(worldSceneItemType, new WorldSceneSubData(coord, worldSceneItemType));
                    return true;
                }
                else
                {
                    // Replaced with a fresh object instead of being updated in place.
                    worldSceneSubDataList[worldSceneItemType] = new WorldSceneSubData(coord, worldSceneItemType);
                }
            }
            else
            {
                // Removing a missing entry returns false.
                if (worldSceneSubDataList.ContainsKey(worldSceneItemType))
                {
                    worldSceneSubDataList.Remove(worldSceneItemType);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For each listed cell with known tile data, decides which countdown indicators the cell
        /// shows; each is kept while its end time lies in the future and dropped otherwise, and the
        /// server time is read again for every check.
        /// </summary>
        public void RefreshWorldSceneItem(List<uint> normalTileCoordList)
        {
            if (normalTileCoordList == null)
            {
                return;
            }

            WorldBuildInfo buildInfo;
            TileInfo tileInfo;

            Dictionary<WorldSceneItemType, WorldSceneSubData> worldSceneSubDataList = null;
            for (int i = 0; i < normalTileCoordList.Count; i++)
            {
                tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo(normalTileCoordList[i]);
                if (tileInfo == null)
                {
                    continue;
                }
                // Each cell gets its own indicator dictionary the first time it is seen.
                if (!mWorldSceneItemDic.ContainsKey(tileInfo.Coord))
                {
                    mWorldSceneItemDic.Add(tileInfo.Coord, new Dictionary<WorldSceneItemType, WorldSceneSubData>());
                }
                worldSceneSubDataList = mWorldSceneItemDic[tileInfo.Coord];

                //模式：没有建筑的时候，检查野地
                RefreshWorldSceneItemTypeData(ref worldSceneSubDataList, WorldSceneItemType.AbandonTile, tileInfo.Coord, (tileInfo.BuildId == 0) && (tileInfo.AbandonTime - API.GameTime.GetServerTimestamp > 0));
                // AbandonTile, just above, shows only on cells with build id 0 and a future
                // abandon time; OccupyResTime shows while the occupation time has not run out.
                RefreshWorldSceneItemTypeData(ref worldSceneSubDataList, WorldSceneItemType.OccupyResTime, tileInfo.Coord, (tileInfo.OccupiedRestTime - API.GameTime.GetServerTimestamp > 0));

                // Cells without a build stop after the two tile indicators; cells with one also
                // check declaration, upgrade, study (only with people studying), construction
                // (army count 0 or more), abandon and occupation end times.
                buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo(tileInfo.Coord);
                if (buildInfo == null)
                {
                    continue;
                }

                //强制宣战代码
                switch (buildInfo.DeclareType)
                {
                    // With None the declaration indicator is removed; other DeclareType values not
                    // listed here leave it unchanged.
                    case WorldBuildInfo.DeclareTypeEnum.None:
                        RefreshWorldSceneItemTypeData(ref worldSceneSubDataList, WorldSceneItemType.DeclareTime, tileInfo.Coord, false);
                        break;
                    case WorldBuildInfo.DeclareTypeEnum.IsDeclaring:
                    case WorldBuildInfo.DeclareTypeEnum.IsCancellingDeclaring:
                        // Both declaring and cancelling show the countdown until the declaration
                        // end time has passed.
                        RefreshWorldSceneItemTypeData(ref worldSceneSubDataList, WorldSceneItemType.DeclareTime, tileInfo.Coord, (buildInfo.lDeclareRestTime - API.GameTime.GetServerTimestamp > 0));
                        break;
                }

                //城建升级建筑
                RefreshWorldSceneItemTypeData(ref worldSceneSubDataList, WorldSceneItemType.UpgradeBuild, tileInfo.Coord, (buildInfo.UpgradeTime - API.GameTime.GetServerTimestamp) > 0);

                //神殿倒计时
                RefreshWorldSceneItemTypeData(ref worldSceneSubDataList, WorldSceneItemType.StudySingularity, tileInfo.Coord, (buildInfo.nCurStudyArmyCount > 0) && ((buildInfo.lStudyFinishTime - API.GameTime.GetServerTimestamp) > 0));

                //个人建造建筑中
                RefreshWorldSceneItemTypeData(ref worldSceneSubDataList, WorldSceneItemType.ConstructBuild, tileInfo.Coord, (buildInfo.nCurBuildArmyCount >= 0) && (buildInfo.lBuildFinishTime - API.GameTime.GetServerTimestamp) > 0);

                //剩余价值倒计时
                RefreshWorldSceneItemTypeData(ref worldSceneSubDataList, WorldSceneItemType.AbandonBuild, tileInfo.Coord, (buildInfo.lAbandonTime - API.GameTime.GetServerTimestamp > 0));

                //资源田被占领剩余倒计时
                RefreshWorldSceneItemTypeData(ref worldSceneSubDataList, WorldSceneItemType.OccupyBuildTime, tileInfo.Coord, (buildInfo.lOccupyEndTime - API.GameTime.GetServerTimestamp > 0));
            }
        }
        #endregion
    }
}
