/*
 * Builds and tracks the scene objects of an inner city: regions, chunks and buildings, each a
 * component on its own GameObject under one root object. After Init fetches the running
 * MainCityDataService, CreatBuilding makes the root and creates regions, then chunks, then
 * buildings from that service's data. Each kind goes through a Has/Creat/Init chain that either
 * re-initializes the unit already stored under its ID or creates and stores a new one. Units
 * created during this first load whose rectangle lies outside the camera rectangle are queued, and
 * only get their model when LateCreat runs. Two event handlers create later chunks and buildings
 * with their models set at once, and Destroy unregisters those handlers and removes every unit.
 */
using Civilization.GameLogic;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using System.Collections.Generic;
using UnityEngine;
namespace Civilization.Logic.InnerCity
{
    public class BuildingHelper : Civilization.Core.Interface.IDestroy
    {
        public const string CommonAssetCloud = "yun";

        /// <summary>
        /// Region units keyed by ID; HasRegion looks them up by the config's AreaID, so an existing
        /// region is re-initialized instead of duplicated.
        /// </summary>
        Dictionary<int, RegionUnit> RegionDic;
        /// <summary>
        /// Chunk units keyed by chunk ID; BuildInit also looks here, by the same ID a building was
        /// placed on, to unlock the chunk under it.
        /// </summary>
        Dictionary<int, ChunkUnit> ChunkDic;
        /// <summary>
        /// Building units keyed by the value of GetBuildID; HasBuild looks them up by the chunk
        /// (blank) ID, so those two values must match for an existing building to be found again.
        /// </summary>
        Dictionary<int, BuildUnit> BuildDic;

        /// <summary>
        /// Units created during the initial load while outside the camera rectangle; their model is
        /// not set until LateCreat drains this list.
        /// </summary>
        List<BaseBuildUint> WaitLoding;

        /// <summary>
        /// Stays null unless Init found the service running; every creation pass then returns early
        /// and creates nothing.
        /// </summary>
        Civilization.GameLogic.Service.MainCityDataService DataService;

        GameObject mBuildRoot;

        /// <summary>
        /// Camera area in world units, compared against each unit's rectangle by InVisual during
        /// the initial load.
        /// </summary>
        Rect mCameraRect;

        /// <summary>
        /// Chooses which config rows are created: CityType 0 when true, CityType 1 when false; rows
        /// with any other CityType are never created.
        /// </summary>
        bool bMainCity;
        public BuildingHelper()
        {
            RegionDic = new Dictionary<int, RegionUnit>();
            ChunkDic = new Dictionary<int, ChunkUnit>();
            BuildDic = new Dictionary<int, BuildUnit>();
            WaitLoding = new List<BaseBuildUint>();
        }

        /// <summary>
        /// Must run before CreatBuilding, because the region, chunk and building passes all depend
        /// on the DataService field it fills.
        /// </summary>
        public void Init()
        {
            if (Civilization.GameLogic.API.DataService.StateRunning<Civilization.GameLogic.Service.MainCityDataService>())
            {
                DataService = Civilization.GameLogic.API.DataService.Get<Civilization.GameLogic.Service.MainCityDataService>();
            }
        }

        /// <summary>
        /// Asks every stored region, chunk and building unit to reset itself; the dictionaries keep
        /// their entries, unlike Destroy, which empties them.
        /// </summary>
        public void Reset()
        {
            if (null != RegionDic)
            {
                foreach (KeyValuePair<int, RegionUnit> kv in RegionDic)
                {
                    kv.Value.OnReset();
                }
            }
            if (null != ChunkDic)
            {
                foreach (KeyValuePair<int, ChunkUnit> kv in ChunkDic)
                {
                    kv.Value.OnReset();
                }
            }
            if (null != BuildDic)
            {
                foreach (KeyValuePair<int, BuildUnit> kv in BuildDic)
                {
                    kv.Value.OnReset();
                }
            }
        }
        /// <summary>
        /// The order matters: chunks are created before buildings so that BuildInit can find the
        /// chunk under each building in ChunkDic and unlock it. The event handlers are registered
        /// only after the initial pass, and Destroy removes them again.
        /// </summary>
        public void CreatBuilding(bool maincity, Rect rect)
        {
            bMainCity = maincity;
            mCameraRect = rect;
            // Every region, chunk and building GameObject is parented to this root, so destroying
            // it in Destroy takes all of them down together.
            mBuildRoot = new GameObject("BuildRoot");
            mBuildRoot.transform.position = Vector3.zero;
            mBuildRoot.transform.rotation = Quaternion.identity;
            mBuildRoot.transform.localScale = Vector3.one;
            CreatRegionArea();

            CreatBlacks();

            CreatBuilds();

            API.Event.Add(EventDefine.CreatBuild, CreatBuildHandler);
            API.Event.Add(EventDefine.CreatChunk, CreatChunkHandler);
        }

        /// <summary>
        /// A one-shot next-frame callback: it unregisters itself first so that it runs once rather
        /// than every frame, then runs the region pass again.
        /// </summary>
        void NextCreatArea(Core.Var.VarStore varStore)
        {
            API.NextFrame.Remove(NextCreatArea);
            CreatRegionArea();
        }

        /// <summary>
        /// 滑动之后并未创建的建筑
        /// </summary>
        public void LateCreat()
        {
            // Every queued unit gets its model here regardless of whether it is now inside the
            // camera rectangle, and the list is cleared so no unit is loaded twice.
            if (null != WaitLoding && WaitLoding.Count > 0)
            {
                BaseBuildUint buildUnit = null;

                for (int i = 0; i < WaitLoding.Count; i++)
                {
                    buildUnit = WaitLoding[i];
                    if (buildUnit != null)
                    {
                        buildUnit.SetModel(null);
                    }
                }
                WaitLoding.Clear();
            }
        }

#region 区域
        /// <summary>
        /// 创建所有开启的区域
        /// </summary>
        void CreatRegionArea()
        {
            // With no data service there is no config to read, so nothing is created.
            if(null == DataService)
            {
                return;
            }
            var RegionDicValue = DataService.GetRegionConfigDic();
            AreaInfoRecInfo info = null;
            if (RegionDicValue != null && RegionDicValue.Count > 0)
            {
                for (int i = 0; i < RegionDicValue.Count; i++)
                {
                    info = RegionDicValue.GetValue(i);
                    if (info != null)
                    {
                        // Writes the area's current lock state back onto the config record itself,
                        // so RegionInit later packs the state as it is at creation time rather
                        // than a stale value.
                        info.RegionState = (int)DataService.bUnLockArea(info.AreaID);

                        bool creat = false;
                        if (bMainCity)
                        {
                            if (info.CityType == 0)
                            {
                                creat = true;
                            }
                        }
                        else
                        {
                            if (info.CityType == 1)
                            {
                                creat = true;
                            }
                        }

                        if (creat)
                        {
                            // HasRegion takes its input as a VarStore holding a single object, so
                            // the config row is wrapped before the call.
                            Core.Var.VarStore varStore = Core.Var.VarStore.CreateVarStore();
                            varStore.AddObject(info);
                            HasRegion(varStore, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 检查是否创建该区域
        /// </summary>
        /// <param name="varstore"></param>
        void HasRegion(Core.Var.VarStore varstore, bool OnLoading)
        {
            if (varstore == null || varstore.GetCount() == 0)
            {
                return;
            }
            // Rewinds the store so the read starts from the first entry even if the store was read
            // before.
            varstore.Position = 0;
            AreaInfoRecInfo Info = varstore.GetObject() as AreaInfoRecInfo;
            if (Info == null)
            {
                LogHelper.LogError("this Innercity_regionInfo is Null");
                return;
            }

            RegionUnit Unit = null;
            // A stored entry means the region already exists, so it is only re-initialized with
            // the new config; otherwise a new GameObject and unit are created.
            if (RegionDic.TryGetValue(Info.AreaID, out Unit))
            {
                if (null == Unit)
                {
                    LogHelper.LogError("Region has Exist，this RegionUnit is Null");
                    return;
                }
                RegionInit(Unit, Info, OnLoading);
            }
            else
            {
                if (null != Unit)
                {
                    LogHelper.LogError("Region Not Has Exist，this RegionUnit is Exist");
                    return;
                }
                CreatRegion(Info, OnLoading);
            }
        }

        /// <summary>
        /// 创建一个区域
        /// </summary>
        /// <param name="Info"></param>
        void CreatRegion(AreaInfoRecInfo Info, bool OnLoading)
        {
            if (Info == null)
            {
                return;
            }

            // Named "Region_" followed by the area ID, e.g. area 7 gives "Region_7".
            GameObject Region = new GameObject(API.StringHelper.StringBuilder("Region_", Info.AreaID));
            Region.transform.SetParent(mBuildRoot.transform);
            Region.transform.position = Vector3.zero;
            Region.transform.localScale = Vector3.one;
            RegionUnit Unit = Region.AddComponent<RegionUnit>();
      
            if (null != Unit)
            {
                RegionInit(Unit, Info, OnLoading);

                // Only the initial load defers off-screen regions; a region created outside that
                // load gets its model straight away.
                if (OnLoading)
                {
                    if (InVisual(Unit.mBuildRect))
                    {
                        Unit.SetModel(null);
                    }
                    else
                    {
                        WaitLoding.Add(Unit);
                    }
                }
                else
                {
                    Unit.SetModel(null);
                }

                // Dictionary.Add throws on a duplicate key, so each region ID may be created only
                // once; HasRegion's lookup is what keeps a second creation from reaching this
                // line.
                RegionDic.Add(Unit.GetRegionID(), Unit);
            }
        }

        void RegionInit(RegionUnit unit, AreaInfoRecInfo Info, bool OnLoading)
        {
            if (null == unit || Info == null)
            {
                return;
            }
            // The values are appended in a fixed order (layer, position, model path, state, area
            // ID, cloud effect path, army ID), so anything reading this store positionally must
            // read them back in that order.
            Core.Var.VarStore varstore = Core.Var.VarStore.CreateVarStore();
            varstore.AddInt(Info.Layer);
            varstore.AddVector3(Info.Position);
            varstore.AddString(Info.ModelPath);
            varstore.AddInt(Info.RegionState);
            varstore.AddInt(Info.AreaID);
            varstore.AddString(Info.CloudEffectPath);
            varstore.AddInt(Info.ArmyID);

            // The rectangle is centred on the config position and sized from the config width and
            // height through GetRect.
            unit.Init(GetRect(Info.Position, Info.Width, Info.Height), varstore);

        }

        #endregion

        #region 黑块
        /// <summary>
        /// Same pass as the region one, but a chunk is created only when its CityType matches and
        /// its area is currently UNLOCKED; chunks in locked areas are skipped entirely.
        /// </summary>
        void CreatBlacks()
        {
            if (null == DataService)
            {
                return;
            }
            var ChunkDicValue = DataService.GetCityChunkDic();
            InnerCityChunkInfo info = null;
            if (ChunkDicValue != null && ChunkDicValue.Count > 0)
            {
                for (int i = 0; i < ChunkDicValue.Count; i++)
                {
                    info = ChunkDicValue.GetValue(i);
                    if (info != null)
                    {
                        bool creat = false;
                        if (bMainCity)
                        {
                            if (info.CityType == 0)
                            {
                                creat = true;
                            }
                        }
                        else
                        {
                            if (info.CityType == 1)
                            {
                                creat = true;
                            }
                        }

                        if (creat && DataService.bUnLockArea(info.AreaID) == RegionState.UNLOCKED)
                        {
                            HasChunk(info, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 查询区域碰撞块是否已创建
        /// </summary>
        /// <param name="Info"></param>
        void HasChunk(InnerCityChunkInfo Info, bool OnLoading)
        {
            if (Info == null)
            {
                LogHelper.LogError("this Innercity_chunkInfo is Null");
                return;
            }
            ChunkUnit Unit = null;
            // An existing chunk under this ID is re-initialized; otherwise a new one is created
            // and stored.
            if (ChunkDic.TryGetValue(Info.ChunkID, out Unit))
            {
                if (null == Unit)
                {
                    LogHelper.LogError("Chunk has Exist，this ChunkUnit is Null");
                    return;
                }
                ChunkInit(Unit, Info, OnLoading);
            }
            else
            {
                if (null != Unit)
                {
                    LogHelper.LogError("Region Not Has Exist，this RegionUnit is Exist");
                    return;
                }
                CreatChunk(Info, OnLoading);
            }
        }

        /// <summary>
        /// 创建区域碰撞块
        /// </summary>
        /// <param name="Info"></param>
        void CreatChunk(InnerCityChunkInfo Info, bool OnLoading)
        {
            if (Info == null)
            {
                return;
            }

            // Named "Chunk_" followed by the chunk ID; like regions and buildings it sits under
            // the build root at the origin.
            GameObject Chunk = new GameObject(API.StringHelper.StringBuilder("Chunk_", Info.ChunkID));
            Chunk.transform.SetParent(mBuildRoot.transform);
            Chunk.transform.position = Vector3.zero;
            Chunk.transform.localScale = Vector3.one;
            ChunkUnit Unit = Chunk.AddComponent<ChunkUnit>();

            if (null != Unit)
            {
                ChunkInit(Unit, Info, OnLoading);
                // Off-screen chunks are deferred only during the initial load; chunks created from
                // an event get their model immediately.
                if (OnLoading)
                {
                    if (InVisual(Unit.mBuildRect))
                    {
                        Unit.SetModel(null);
                    }
                    else
                    {
                        WaitLoding.Add(Unit);
                    }
                }
                else
                {
                    Unit.SetModel(null);
                }

                // Stored under GetChunkID, which must equal the config's ChunkID for HasChunk and
                // BuildInit to find this chunk again; Add throws on a repeated key.
                ChunkDic.Add(Unit.GetChunkID(), Unit);
            }
        }

        void ChunkInit(ChunkUnit unit, InnerCityChunkInfo Info, bool OnLoading)
        {
            if (null == unit || Info == null)
            {
                return;
            }
            // Positional payload: layer, position, model path, a false flag and the chunk ID.
            // BuildInit later calls SetUnLock(true) on this unit when a building is placed on the
            // same chunk ID.
            Core.Var.VarStore varstore = Core.Var.VarStore.CreateVarStore();
            varstore.AddInt(Info.Layer);
            varstore.AddVector3(Info.Position);
            varstore.AddString(Info.ModelPath);
            varstore.AddBool(false);
            varstore.AddInt(Info.ChunkID);

            unit.Init(GetRect(Info.Position, Info.Width, Info.Height), varstore);
        }

        /// <summary>
        /// Handles a chunk-creation event whose first int is the chunk ID. A chunk is only created
        /// if its config exists and its area is UNLOCKED, and it is created with OnLoading false,
        /// so its model is set even if it is off-screen.
        /// </summary>
        void CreatChunkHandler(GameLogic.Event.ObjectEvent oEvent)
        {
            LogHelper.Log($"CreatChunkHandler 1");
            if (oEvent == null || oEvent.data == null || oEvent.data.GetCount() == 0)
            {
                return;
            }
            LogHelper.Log($"CreatChunkHandler 2");
            if (null == DataService)
            {
                return;
            }
            // Rewinds the event payload so the chunk ID is read from its first entry.
            oEvent.data.Position = 0;
            int chunkID = oEvent.data.GetInt();
            LogHelper.Log($"CreatChunkHandler 3"+ $" ChunkID:{chunkID}");
            var innercityChunkInfo = DataService.GetInnerCityChunkInfo(chunkID);

            if (null != innercityChunkInfo)
            {
                LogHelper.Log($"CreatChunkHandler 4" );
                if (DataService.bUnLockArea(innercityChunkInfo.AreaID) == RegionState.UNLOCKED)
                {
                    LogHelper.Log($"CreatChunkHandler 5");
                    Core.Var.VarStore varstore = Core.Var.VarStore.CreateVarStore();
                    varstore.AddObject(innercityChunkInfo);
                    HasChunk(innercityChunkInfo, false);
                }
            }
        }
        #endregion

        #region 建筑
        /// <summary>
        /// 创建所有已建建筑
        /// </summary>
        void CreatBuilds()
        {
            if (null == DataService)
            {
                return;
            }
            // Creates a unit for every building the service reports as already built, skipping any
            // whose chunk or level config cannot be found.
            var buildList = DataService.GetAllExsitBuildings();
            if (buildList != null && buildList.Count > 0)
            {
                SBuildingInfo info = null;
                for (int i = 0; i < buildList.Count; i++)
                {
                    info = buildList[i];
                    if (info != null)
                    {
                        var mInfo = DataService.GetInnerCityChunkInfo(info.mChunkID);
                        if (null != mInfo)
                        {
                            // Levels below 1 are treated as 1, so a building reported at level 0
                            // still finds a config, e.g. mBuildLevel 0 looks up level 1.
                            int level = info.mBuildLevel < 1 ? 1 : info.mBuildLevel;
                            var buildInfo = DataService.GetInnercityLevelupInfo(info.mBuildType, level);
                            if (null != buildInfo)
                            {
                                // Stores the chunk ID on the level-up config record returned by
                                // the service, so that record carries the chunk of the last
                                // building processed for it.
                                buildInfo.mChunkID = info.mChunkID;

                                // HasBuild reads this store positionally as position, chunk
                                // (blank) ID, build type and a creation flag; the flag is 0 for
                                // buildings that already exist.
                                Core.Var.VarStore varstore = Core.Var.VarStore.CreateVarStore();
                                varstore.AddVector3(mInfo.ModelPosition);
                                varstore.AddInt(info.mChunkID);
                                varstore.AddInt(buildInfo.BuildType);
                                varstore.AddInt(0);
                                HasBuild(varstore, true);
                            }
                        }
                    }
                }
            }
            // Always runs after the real buildings, so the building on chunk 22 exists even when
            // the server list is empty; it goes through HasBuild like any other building, so an
            // existing unit there is re-initialized.
            FakeCreateAssistHall();
        }

        //假建筑
        void FakeCreateAssistHall()
        {
            var mInfo = DataService.GetInnerCityChunkInfo(22);
            if (mInfo != null)
            {
                int level = 1;
                var buildInfo = DataService.GetInnercityLevelupInfo(mInfo.BuildTypeList[0], level);
                if (null != buildInfo)
                {
                    buildInfo.mChunkID = mInfo.ChunkID;

                    Core.Var.VarStore varstore = Core.Var.VarStore.CreateVarStore();
                    varstore.AddVector3(mInfo.ModelPosition);
                    varstore.AddInt(mInfo.ChunkID);
                    varstore.AddInt(buildInfo.BuildType);
                    varstore.AddInt(0);
                    HasBuild(varstore, true);
                }
            }
        }
        /// <summary>
        /// Same as FakeCreateAssistHall but for chunk 55: a level 1 building of the first type
        /// listed for that chunk, passed to HasBuild as part of the initial load.
        /// </summary>
        void FakeCreateSearboneTrade()
        {
            var mInfo = DataService.GetInnerCityChunkInfo(55);
            if (mInfo != null)
            {
                int level = 1;
                var buildInfo = DataService.GetInnercityLevelupInfo(mInfo.BuildTypeList[0], level);
                if (null != buildInfo)
                {
                    buildInfo.mChunkID = mInfo.ChunkID;

                    Core.Var.VarStore varstore = Core.Var.VarStore.CreateVarStore();
                    varstore.AddVector3(mInfo.ModelPosition);
                    varstore.AddInt(mInfo.ChunkID);
                    varstore.AddInt(buildInfo.BuildType);
                    varstore.AddInt(0);
                    HasBuild(varstore, true);
                }
            }
        }
        /// <summary>
        /// 建造建筑回调
        /// </summary>
        /// <param name="oEvent"></param>
        void CreatBuildHandler(GameLogic.Event.ObjectEvent oEvent)
        {
            LogHelper.Log($"CreatBuildHandler 1");
            if (oEvent == null || oEvent.data == null || oEvent.data.GetCount() == 0)
            {
                return;
            }
            LogHelper.Log($"CreatBuildHandler 2");
            if (null == DataService)
            {
                return;
            }
            LogHelper.Log($"CreatBuildHandler 3");
            oEvent.data.Position = 0;
            int blank = oEvent.data.GetInt();
            int buildType = oEvent.data.GetInt();
            LogHelper.Log($"CreatBuildHandler 4" + $"mBlankID:{blank}" + $"mBuildType{buildType}");
            var innercityChunkInfo = DataService.GetInnerCityChunkInfo(blank);
            if (null != innercityChunkInfo && DataService.bUnLockArea(innercityChunkInfo.AreaID) == RegionState.UNLOCKED)
            {
                LogHelper.Log($"CreatBuildHandler 5");
                var innerCityLevelup = DataService.GetInnercityLevelupInfo(buildType, 1);
                if (null != innerCityLevelup)
                {
                    LogHelper.Log($"CreatBuildHandler 6");
                    Core.Var.VarStore varstore = Core.Var.VarStore.CreateVarStore();
                    varstore.AddVector3(innercityChunkInfo.ModelPosition);
                    varstore.AddInt(innercityChunkInfo.ChunkID);
                    varstore.AddInt(innerCityLevelup.BuildType);
                    varstore.AddInt(1);
                    HasBuild(varstore, false);
                }
            }
        }

        /// <summary>
        /// Unpacks a store built by CreatBuilds, a fake-building method or CreatBuildHandler and
        /// decides between re-initializing and creating. For an existing unit, the type and level
        /// come from the service's current SBuildingInfo for that chunk, so the store's build type
        /// is not used in that case. For a new unit, the store's build type is used at level 1. In
        /// either case nothing happens unless the base build config has an entry for that type.
        /// </summary>
        void HasBuild(Core.Var.VarStore varstore, bool OnLoading)
        {
            LogHelper.Log($"HasBuild 1");
            if (varstore == null || varstore.GetCount() == 0)
            {
                return;
            }
            LogHelper.Log($"HasBuild 2");
            // Fetched from the API on every call rather than through the DataService field, so
            // this works whenever the service can be obtained, independent of Init.
            var mainCity = Civilization.GameLogic.API.DataService.Get<Civilization.GameLogic.Service.MainCityDataService>();
            if (null == mainCity)
            {
                return;
            }
            LogHelper.Log($"HasBuild 3");
            Dictionary<int, InnerCityBuildInfo> buildConfig = mainCity.GetBaseBuildConfig();

            if (null == buildConfig || buildConfig.Count == 0)
            {
                return;
            }
            LogHelper.Log($"HasBuild 4");
            // The four values must be read in the order the callers appended them; reading out of
            // order would turn the position or IDs into the wrong values.
            varstore.Position = 0;

            var mPosition = varstore.GetVector3();
            int mBlankID = varstore.GetInt();
            int buildType = varstore.GetInt();
            int bCreate = varstore.GetInt();

            BuildUnit unit = null;
            LogHelper.Log($"HasBuild 5" +$"mBlankID:{mBlankID}");
            if (BuildDic.TryGetValue(mBlankID, out unit))
            {
                LogHelper.Log($"HasBuild 6");
                if (null == unit)
                {
                    LogHelper.LogError("Build has Exist，this BuildUnit is Null");
                    return;
                }
                LogHelper.Log($"HasBuild 7");
                // If the service has no building record for this chunk, the existing unit is left
                // as it is.
                var sBuildingInfo = mainCity.GetSBuildingInfo(mBlankID);
                if (null != sBuildingInfo)
                {
                    var Info = mainCity.GetInnercityLevelupInfo(sBuildingInfo.mBuildType, sBuildingInfo.mBuildLevel);
                    if (Info == null)
                    {
                        LogHelper.LogError("this Innercity_LevelupInfo is Null");
                        return;
                    }
                    LogHelper.Log($"HasBuild 8");
                    if (buildConfig.ContainsKey(Info.BuildType))
                    {
                        var build = buildConfig[Info.BuildType];
                        if (build != null)
                        {
                            LogHelper.Log($"HasBuild 9");
                            BuildInit(unit, Info, build, mPosition, mBlankID, OnLoading, bCreate);
                        }
                    }
                }

                
            }
            else
            {
                LogHelper.Log($"HasBuild A");
                if (null != unit)
                {
                    LogHelper.LogError("Region Not Has Exist，this RegionUnit is Exist");
                    return;
                }
                var Info = mainCity.GetInnercityLevelupInfo(buildType, 1);//创建建筑只需要从一级开始
                LogHelper.Log($"HasBuild B");
                if (Info == null)
                {
                    LogHelper.LogError("this Innercity_LevelupInfo is Null");
                    return;
                }
                LogHelper.Log($"HasBuild C");
                if (buildConfig.ContainsKey(Info.BuildType))
                {
                    var build = buildConfig[Info.BuildType];
                    if (build != null)
                    {
                        LogHelper.Log($"HasBuild D");
                        CreatBuild(Info, build, mPosition, mBlankID, bCreate, OnLoading);
                    }
                }
            }
        }

        /// <summary>
        /// 建造一个新建筑
        /// </summary>
        void CreatBuild(InnercityLevelupInfo Info, InnerCityBuildInfo BuildInfo, Vector3 vPosition ,int mBlankID, int bCreate, bool OnLoading)
        {
            if (Info == null || BuildInfo == null)
            {
                return;
            }

            // Named from type and level, e.g. type 3 at level 1 gives "Build_3_1".
            GameObject obj = new GameObject(API.StringHelper.StringBuilder("Build_", BuildInfo.BuildType, "_", Info.Level));
            obj.transform.SetParent(mBuildRoot.transform);
            obj.transform.position = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            BuildUnit unit = obj.AddComponent<BuildUnit>();
            LogHelper.Log($"CreatBuild 1");
            if (null != unit)
            {
                BuildInit(unit, Info, BuildInfo, vPosition, mBlankID, OnLoading, bCreate);
                // Like regions and chunks, only the initial load defers off-screen buildings to
                // WaitLoding.
                if (OnLoading)
                {
                    LogHelper.Log($"CreatBuild 2");
                    if (InVisual(unit.mBuildRect))
                    {
                        unit.SetModel(null);
                    }
                    else
                    {
                        WaitLoding.Add(unit);
                    }
                }
                else
                {
                    LogHelper.Log($"CreatBuild A");
                    unit.SetModel(null);
                }

                // HasBuild finds this unit later by chunk (blank) ID, so GetBuildID must return
                // that ID; a second Add under the same key throws.
                BuildDic.Add(unit.GetBuildID(), unit);
            }
            
        }

        void BuildInit(BuildUnit unit, InnercityLevelupInfo Info, InnerCityBuildInfo BuildInfo, Vector3 vPosition, int mBlankID, bool onLoading, int bCreate = 0)
        {
            LogHelper.Log($"BuildInit 1");
            if (null == unit || Info == null || BuildInfo == null)
            {
                return;
            }
            // Positional payload: layer, position, model path, chunk (blank) ID, level and build
            // type; unlike regions and chunks, the position comes from the chunk's ModelPosition
            // rather than from the building config.
            Core.Var.VarStore varstore = Core.Var.VarStore.CreateVarStore();
            varstore.AddInt(BuildInfo.Layer);
            varstore.AddVector3(vPosition);
            varstore.AddString(BuildInfo.ModelPath);
            varstore.AddInt(mBlankID);
            varstore.AddInt(Info.Level);
            varstore.AddInt(Info.BuildType);
            LogHelper.Log($"BuildInit 2");
            // Width and height come from the building config, so a building's visibility rectangle
            // can differ from the chunk it stands on.
            unit.Init(GetRect(vPosition, BuildInfo.Width, BuildInfo.Height), varstore);
            LogHelper.Log($"BuildInit 3");
            // Marks the chunk under the building as unlocked; if the chunk was never created, for
            // example because its area was locked during CreatBlacks, this step is skipped.
            if (ChunkDic.ContainsKey(mBlankID))
            {
                LogHelper.Log($"BuildInit 4");
                var ChunkUnit = ChunkDic[mBlankID];
                ChunkUnit.SetUnLock(true);
            }
        }

        /// <summary>
        /// Returns a status code followed by two timer values: 1 with the upgrade timer and the
        /// next level's build time when this building is counting down an upgrade, 2 with the
        /// recruit timer and the total recruit time when its type is recruiting, otherwise 0, 0, 0.
        /// The store is shorter when a lookup fails: the next-level config or the cost info can be
        /// missing, and it is empty if the service or any argument is null. Readers must check
        /// GetCount before reading.
        /// </summary>
        Core.Var.VarStore CheckBuildState(BuildUnit unit, InnercityLevelupInfo Info, InnerCityBuildInfo BuildInfo)
        {
            if (null == unit || Info == null || BuildInfo == null)
            {
                return null;
            }
            Core.Var.VarStore buildState = Core.Var.VarStore.CreateVarStore();
            if (null != DataService)
            {
                var building = DataService.GetVirtualCityObject().GetBuildingRecord.InTimerCountDown(unit.GetBuildID());
                if (null != building)
                {
                    buildState.AddInt(1);
                    buildState.AddInt64(building.Timer);
                    // The time needed is that of the level being built towards, e.g. an upgrade
                    // from level 4 looks up level 5.
                    var mInfo = DataService.GetInnercityLevelupInfo(building.mBuildType, building.mBuildLevel + 1);
                    if (mInfo != null)
                    {
                        buildState.AddInt64(mInfo.Time);
                    }
                    return buildState;
                }
                else
                {
                    var currentbuilding = DataService.GetVirtualCityObject().GetBuildingRecruitRecord.InTimerCountDown(BuildInfo.BuildType);
                    if (null != currentbuilding)
                    {
                        buildState.AddInt(2);
                        buildState.AddInt64(currentbuilding.Timer);
                        var CorpCostInfo = API.Serial.GetSerializer<Lanuch.Serializer.CorpsCostSerializer>();
                        if (null != CorpCostInfo)
                        {
                            var info = CorpCostInfo.GetCorpsCostInfo(BuildInfo.SoldierLvType);
                            if (info != null)
                            {
                                // Total time is the per-unit cost time times the recruit count,
                                // floored, e.g. CostTime 12.5 and RedifNum 3 give 37.5, stored as
                                // 37.
                                buildState.AddInt64(Mathf.FloorToInt(((info.CostTime) * (currentbuilding.RedifNum))));
                            }
                            return buildState;
                        }
                    }
                    else
                    {
                        buildState.AddInt(0);
                        buildState.AddInt64(0);
                        buildState.AddInt64(0);
                    }
                }
            }
            return buildState;
        }
        #endregion


        /// <summary>
        /// Returns null both for an unknown ID and when no building exists yet.
        /// </summary>
        public BuildUnit GetBuildUnit(int BuildID)
        {
            if (null == BuildDic || BuildDic.Count == 0)
            {
                return null;
            }
            BuildUnit buildUnit = null;
            if (BuildDic.TryGetValue(BuildID, out buildUnit))
            {
                return buildUnit;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Counts stored units whose type equals the given type, e.g. three farms and one barracks
        /// give 3 for the farm type; null entries are skipped.
        /// </summary>
        public int GetSameBuildCount(int BuildType)
        {
            if (null == BuildDic || BuildDic.Count == 0)
            {
                return 0;
            }
            int Count = 0;
            foreach (KeyValuePair<int, BuildUnit> kv in BuildDic)
            {
                if (null != kv.Value)
                {
                    if ((int)(kv.Value.GetBuildType()) == BuildType)
                    {
                        Count++;
                    }
                }
            }
            return Count;
        }

        /// <summary>
        /// Treats the position as the centre and converts width and height by dividing by 100, e.g.
        /// position (3, 2), width 200 and height 100 give a rect at x 2, y 1.5, size 2 by 1.
        /// </summary>
        Rect GetRect(Vector3 position, float Width, float Height)
        {
            return new Rect(position.x - Width / 200f, position.y - Height / 200f, Width / 100f, Height / 100f);
        }
        /// <summary>
        /// An axis-aligned overlap test that counts touching edges as visible, e.g. a rect with
        /// xMax 5 is visible against a camera with xMin 5; only a rect entirely to one side on
        /// either axis is rejected.
        /// </summary>
        bool InVisual(Rect rect)
        {
            if (rect.xMax < mCameraRect.xMin || rect.xMin > mCameraRect.xMax)
            {
                return false;
            }
            if (rect.yMax < mCameraRect.yMin || rect.yMin > mCameraRect.yMax)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// The handlers are removed first, so no event can create a unit while the dictionaries are
        /// being emptied. Each unit is asked to remove itself before its dictionary is cleared, and
        /// the root object is destroyed last.
        /// </summary>
        public void Destroy()
        {
            API.Event.Remove(EventDefine.CreatBuild, CreatBuildHandler);
            API.Event.Remove(EventDefine.CreatChunk, CreatChunkHandler);
            if (null != RegionDic)
            {
                foreach (KeyValuePair<int, RegionUnit> kv in RegionDic)
                {
                    if (null != kv.Value)
                    {
                        kv.Value.OnRemove();
                    }
                }
                RegionDic.Clear();
            }
            if (null != ChunkDic)
            {
                foreach (KeyValuePair<int, ChunkUnit> kv in ChunkDic)
                {
                    if (null != kv.Value)
                    {
                        kv.Value.OnRemove();
                    }
                }
                ChunkDic.Clear();
            }
            if (null != BuildDic)
            {
                foreach (KeyValuePair<int, BuildUnit> kv in BuildDic)
                {
                    if (null != kv.Value)
                    {
                        kv.Value.OnRemove();
                    }
                }
                BuildDic.Clear();
            }
            GameObject.Destroy(mBuildRoot);
            mBuildRoot = null;
        }
    }

}
