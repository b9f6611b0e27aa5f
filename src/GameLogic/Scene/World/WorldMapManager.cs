using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using UnityEngine;

namespace Civilization.GameLogic.Scene.World
{
    /// <summary>
    /// The world map of the world scene. It owns the tile map (TileMap), the tiles' and buildings'
    /// data (WorldTile, WorldBuild), the cities drawn on the map, the map effects and the armies
    /// standing on each tile, and raises the tile map's events (TileMap.WorldMapEvent) to the
    /// world scene: init finished, view ready, and the tile and range queries to send to the
    /// server (their payloads are the world scene's grid query messages).
    /// Positions named data or x, y are server tile coordinates; tile coordinates are the tile
    /// map's own.
    /// </summary>
    public class WorldMapManager : EventDispatcher
    {
        public enum ClickMode
        {
            None,
            DontClick,  //地图不响应点击
        }

        /// <summary>
        /// Raised after every refresh of the view.
        /// </summary>
        public const int EVENT_VIEW_COMPLETE = 1006;

        /// <summary>
        /// Raised with each range query, as the query of other players' personal buildings in the
        /// range (CS_QUERY_OTHER_BUILD_INFO, x, y, w, h).
        /// </summary>
        public const int EVENT_QUERY_RANGE_PERSONAL_BUILD = 1007;

        // 默认查询范围（格）
        private const int QUERY_RANGE_W = 14;
        private const int QUERY_RANGE_H = 10;

        private static WorldMapManager sInstance;

        public static WorldMapManager Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new WorldMapManager();
                }
                return sInstance;
            }
        }

        private GameObject mMapRoot;
        private DynamicEffectManager mEffects;
        private WorldMapEffectMgr mMapEffects;
        private Tile mSelectedTile;
        private bool mViewReady;

        public TileMap TileMap { get; private set; }

        public WorldBuildInfoManager WorldBuild { get; private set; }

        public WorldTileInfoManager WorldTile { get; private set; }

        public WorldCityLogic mWorldCity { get; private set; }

        public MapCityManager mCityManager { get; private set; }

        public UIAtlas Atlas
        {
            get { return TileMap != null ? TileMap.GetCityAtlas() : null; }
        }

        public bool Inited { get; private set; }

        public ClickMode eCurMode = ClickMode.None;

        /// <summary>
        /// The tile last clicked (or gone to with a selection).
        /// </summary>
        public IntVector2 CurClickCoord;

        /// <summary>
        /// The tile at the centre of the view.
        /// </summary>
        public IntVector2 CurDataCoord;

        /// <summary>
        /// The armies standing on each tile, by packed tile coordinate.
        /// </summary>
        public Dictionary<uint, List<ArmyPosBase>> mAllArmiesCountDic = new Dictionary<uint, List<ArmyPosBase>>();

        private WorldMapManager()
        {
        }

        #region 生命周期
        /// <summary>
        /// Makes the tile map; WORLD_MAP_INIT_FINISHED follows once it has loaded its data.
        /// </summary>
        public void Create()
        {
            // The map's data is loaded once, the first time the world scene asks for the map; the
            // map is made when it has come, unless the world scene has been left meanwhile.
            if (MapResInitManager.INSTANCE.GetTileMapData() == null)
            {
                MapResInitManager.INSTANCE.RegionClassCall(() => MapResInitManager.INSTANCE.TileMapDataCall(() => MapResInitManager.INSTANCE.MapDataABCall(() =>
                {
                    if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                    {
                        Create();
                    }
                })));
                return;
            }
            if (TileMap == null)
            {
                // The world scene's objects the tile map looks up: the UI root, its camera, and the
                // rotated UI space that holds the map's panels.
                mMapRoot = new GameObject("WorldMap");
                mMapRoot.AddComponent<UIRoot>();
                GameObject space = new GameObject("UISpaceRotation");
                space.transform.parent = mMapRoot.transform;
                space.transform.rotation = Quaternion.Euler(new Vector3(0, 0, TileMap.mapRotAngle));
                space.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
                GameObject camera = new GameObject("Camera");
                camera.tag = "MainCamera";
                camera.transform.parent = mMapRoot.transform;
                TileMap = mMapRoot.AddComponent<TileMap>();
                TileMap.mCamera = camera.AddComponent<Camera>();
                camera.AddComponent<RtsCameraMouse>();
                TileMap.panelRoot = space;
                TileMap.OnInitFinish = OnTileMapInitFinish;
                TileMap.OnRefreshView = OnTileMapRefreshView;
                TileMap.SetOnClickTileHandler = OnClickTile;
                TileMap.onJumpEnd = OnJumpEnd;
            }
            if (WorldBuild == null)
            {
                WorldBuild = new WorldBuildInfoManager();
            }
            if (WorldTile == null)
            {
                WorldTile = new WorldTileInfoManager();
            }
            mViewReady = false;
        }

        private void OnTileMapInitFinish()
        {
            mWorldCity = new WorldCityLogic(TileMap);
            mCityManager = new MapCityManager(TileMap);
            mEffects = new DynamicEffectManager(TileMap);
            mMapEffects = new WorldMapEffectMgr(TileMap);
            Inited = true;
            DispatchEvent(new BubbleEvent((int)TileMap.WorldMapEvent.WORLD_MAP_INIT_FINISHED, null));
        }

        private void OnTileMapRefreshView()
        {
            DispatchEvent(new BubbleEvent(EVENT_VIEW_COMPLETE, null));
            if (!mViewReady)
            {
                mViewReady = true;
                DispatchEvent(new BubbleEvent((int)TileMap.WorldMapEvent.INIT_VIEW_FINISHED, null));
            }
        }

        public void Start()
        {
            if (mEffects != null)
            {
                mEffects.Start();
            }
            Enable();
        }

        /// <summary>
        /// Leaving the world scene: the buildings, cities, effects and armies are dropped and the
        /// map is hidden.
        /// </summary>
        public void Stop()
        {
            if (mEffects != null)
            {
                mEffects.Stop();
                mEffects.Reset();
            }
            if (mWorldCity != null)
            {
                mWorldCity.Stop();
            }
            if (mCityManager != null)
            {
                mCityManager.Clear();
            }
            if (WorldBuild != null)
            {
                WorldBuild.Clear();
            }
            if (WorldTile != null)
            {
                WorldTile.Clear();
            }
            mAllArmiesCountDic.Clear();
            mSelectedTile = null;
            Disable();
            // The map goes with the world scene: its pooled tiles and sprites are let go while they
            // still stand, and a scene that loads none (login, role creation) keeps no map that the
            // panels' check would show again over cleared tiles.
            TileMap.Clear();
            GameObject.Destroy(mMapRoot);
            TileMap = null;
        }

        /// <summary>
        /// Entering the world scene again: the map's data is emptied for the server to send anew.
        /// </summary>
        public void Reset()
        {
            if (mWorldCity != null)
            {
                mWorldCity.Reset();
            }
            if (mEffects != null)
            {
                mEffects.Reset();
            }
            if (WorldBuild != null)
            {
                WorldBuild.Clear();
            }
            if (WorldTile != null)
            {
                WorldTile.Clear();
            }
            mAllArmiesCountDic.Clear();
            mSelectedTile = null;
            eCurMode = ClickMode.None;
        }

        public void Enable()
        {
            if (TileMap != null)
            {
                TileMap.SetActive(true);
            }
        }

        public void Disable()
        {
            if (TileMap != null)
            {
                TileMap.SetActive(false);
            }
        }

        /// <summary>
        /// The create-role map needs only the map data and the regions: they are loaded and tied
        /// together without a tile map.
        /// </summary>
        public void CreateRoleInitMap()
        {
            TileMapData mapData = MapResInitManager.INSTANCE.GetTileMapData();
            RegionClass regionClass = GetRegionClass_CreateRole();
            if (mapData != null && regionClass != null)
            {
                mapData.MappingArea2ReginClass(regionClass);
            }
        }

        /// <summary>
        /// Starts the view on the given server tile, the player's main city or the city the scene
        /// was opened for.
        /// </summary>
        public void MainCityPosInit(int x, int y)
        {
            CurDataCoord = new IntVector2(x, y);
            CurClickCoord = new IntVector2(x, y);
        }
        #endregion

        #region 镜头
        /// <summary>
        /// Moves the view to a server tile. With setGridColor the tile becomes the clicked one and its
        /// details are asked for; autoScanToCenter moves at once instead of gliding. The tiles around it are
        /// asked for either way.
        /// </summary>
        public void OnWorldMapGotoPos(int x, int y, bool setGridColor = false, bool autoScanToCenter = false, int viewOffsetX = 0, int offsetZ = 0)
        {
            if (TileMap == null)
            {
                return;
            }
            int tileX = 0;
            int tileY = 0;
            TileMap.GetTileCoordByData(x, y, ref tileX, ref tileY);
            if (autoScanToCenter)
            {
                TileMap.MoveAndLookAtTileImmediately(tileX, tileY);
            }
            else
            {
                TileMap.MoveAndLookAtTile(tileX, tileY, viewOffsetX, offsetZ);
            }
            CurDataCoord = new IntVector2(x, y);
            if (setGridColor)
            {
                CurClickCoord = new IntVector2(x, y);
                QueryTile(x, y);
            }
            QueryRangInfo(x, y, true);
        }

        public void Follow(Transform target)
        {
            if (TileMap != null)
            {
                TileMap.Follow(target);
            }
        }

        public bool NeedJump(Vector3 target)
        {
            return TileMap != null && TileMap.NeedJump(target);
        }

        public void AllowMousePan(bool value)
        {
            if (TileMap != null)
            {
                TileMap.AllowMousePan(value);
            }
        }

        public void AllowZoom(bool value)
        {
            if (TileMap != null)
            {
                TileMap.AllowZoom(value);
            }
        }

        public void SetCameraDistance(RtsCameraDistance distance)
        {
            if (TileMap != null)
            {
                TileMap.SetCameraDistance(distance);
            }
        }

        /// <summary>
        /// The server tile at the centre of the view.
        /// </summary>
        public void GetCurWorldPos(ref int x, ref int y)
        {
            if (TileMap == null)
            {
                return;
            }
            TileMap.GetDataCoordByUIPos((int)TileMap.camCenterUIPos.x, (int)TileMap.camCenterUIPos.y, ref x, ref y);
        }

        public void GetDataPosByWorldPos(Vector3 worldPos, ref int x, ref int y)
        {
            if (TileMap == null)
            {
                return;
            }
            Vector3 uiPos = TileMap.WorldPos2UIPos(worldPos);
            TileMap.GetDataCoordByUIPos((int)uiPos.x, (int)uiPos.y, ref x, ref y);
        }

        private void OnJumpEnd(int dataX, int dataY)
        {
            CurDataCoord = new IntVector2(dataX, dataY);
        }
        #endregion

        #region 服务器查询
        private void OnClickTile(Tile tile)
        {
            if (tile == null || eCurMode == ClickMode.DontClick)
            {
                return;
            }
            CurClickCoord = new IntVector2(tile.dataX, tile.dataY);
            QueryTile(tile.dataX, tile.dataY);

            // The tile's menu opens on the tapped tile (its tile info, then the tile); an empty
            // tile has a blank tile info of its coordinate.
            uint coord = Civilization.Launch.Tools.MathTools.SpellInt((ushort)tile.dataX, (ushort)tile.dataY);
            TileInfo tileInfo = WorldTile != null ? WorldTile.GetTileInfo(coord) : null;
            if (tileInfo == null)
            {
                tileInfo = new TileInfo(0, coord);
            }
            // A big treasure opens its own panel (its tile, its row and its kind) instead.
            if (tileInfo.CityType == CityType.CONF_CITY_TYPE_BIG_TREASURE)
            {
                VarStore treasure = VarStore.CreateVarStore();
                treasure.AddInt(tileInfo.ServerX);
                treasure.AddInt(tileInfo.ServerY);
                treasure.AddInt(tileInfo.bigtreasureID);
                treasure.AddInt(tileInfo.bigtreasureType);
                API.UIService.Open<Service.BigTreasurePanelService>(treasure);
                return;
            }
            // A singularity site opens its panel on the site's building.
            WorldBuildInfo site = WorldBuild != null ? WorldBuild.GetBuildInfo(tileInfo.ServerX, tileInfo.ServerY) : null;
            if (tileInfo.CityType == CityType.CONF_CITY_TYPE_PERSONAL_SINGULARITY && site != null)
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddObject(site);
                API.UIService.Open<Service.SingularityPanelService>(store);
                return;
            }
            // A small treasure opens the world treasure panel on its tile and its resource (box * 100 + level).
            if (tileInfo.bTreasureBox())
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(tileInfo.ServerX);
                store.AddInt(tileInfo.ServerY);
                store.AddInt(tileInfo.SmallTreasureResID * 100 + tileInfo.SmallTreasureLevel);
                API.UIService.Open<Service.WorldTreasurePanelService>(store);
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(tileInfo);
            varStore.AddObject(tile);
            if (API.UIService.StateRunning<Service.RedeployPanelService>())
            {
                API.UIService.Get<Service.RedeployPanelService>().Update(varStore);
            }
            else
            {
                API.UIService.Open<Service.RedeployPanelService>(varStore);
            }
        }

        /// <summary>
        /// Asks for one tile's details (WORLD_MAP_QUERY_TILE: sub message, x, y).
        /// </summary>
        private void QueryTile(int x, int y)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(Service.WorldSceneService.CS_SUB_MSG_QUERY_GRID);
            varStore.AddInt(x);
            varStore.AddInt(y);
            DispatchEvent(new BubbleEvent((int)TileMap.WorldMapEvent.WORLD_MAP_QUERY_TILE, varStore));
        }

        /// <summary>
        /// Asks for the tiles around a server tile, the view's default size. Without bForce the
        /// view's own centre is not asked for twice in a row.
        /// </summary>
        public void QueryRangInfo(int x, int y, bool bForce)
        {
            if (!bForce && mLastQuery.x == x && mLastQuery.y == y)
            {
                return;
            }
            RefreshGridsInfo(x, y, QUERY_RANGE_W, QUERY_RANGE_H, bForce);
        }

        private IntVector2 mLastQuery = new IntVector2(int.MinValue, int.MinValue);

        /// <summary>
        /// Asks for the tiles in a w by h range centred on a server tile (WORLD_MAP_QUERY_RANGE:
        /// sub message, x, y, w, h, whether to send even unchanged tiles).
        /// </summary>
        public void RefreshGridsInfo(int x, int y, int w, int h, bool bForce)
        {
            mLastQuery = new IntVector2(x, y);
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(Service.WorldSceneService.CS_SUB_MSG_QUERY_GRIDS);
            varStore.AddInt(x);
            varStore.AddInt(y);
            varStore.AddInt(w);
            varStore.AddInt(h);
            varStore.AddBool(bForce);
            DispatchEvent(new BubbleEvent((int)TileMap.WorldMapEvent.WORLD_MAP_QUERY_RANGE, varStore));

            VarStore buildQuery = VarStore.CreateVarStore();
            buildQuery.AddInt(Service.PersonalBuildDataService.CS_QUERY_OTHER_BUILD_INFO);
            buildQuery.AddInt(x);
            buildQuery.AddInt(y);
            buildQuery.AddInt(w);
            buildQuery.AddInt(h);
            DispatchEvent(new BubbleEvent(EVENT_QUERY_RANGE_PERSONAL_BUILD, buildQuery));
        }

        /// <summary>
        /// Asks for the armies standing in a w by h range centred on a server tile.
        /// </summary>
        public void QueryRangArmiesInfo(int x, int y, int w, int h)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(Service.WorldSceneService.CS_SUB_MSG_QUERY_ARMIES_ON_MAP);
            varStore.AddInt(x);
            varStore.AddInt(y);
            varStore.AddInt(w);
            varStore.AddInt(h);
            DispatchEvent(new BubbleEvent((int)TileMap.WorldMapEvent.WORLD_MAP_QUERY_RANGE, varStore));
        }

        /// <summary>
        /// New details of a tile arrived; the tile menu shows them when it is open on that tile, and
        /// an open big treasure's panel when they are its tile's.
        /// </summary>
        public void UpdateReddployPanelUpdateInfo(TileDetailInfo info)
        {
            UI.BigTreasurePanel treasurePanel;
            if (info != null && API.UIService.StateRunning<Service.BigTreasurePanelService>() && Core.Helpers.Helper.GUI.TryGetPanel(out treasurePanel))
            {
                treasurePanel.UpdateTileDetail(info);
            }
            if (info == null || !API.UIService.StateRunning<Service.RedeployPanelService>())
            {
                return;
            }
            if (CurClickCoord.x == info.ServerX && CurClickCoord.y == info.ServerY)
            {
                API.UIService.Get<Service.RedeployPanelService>().UpdateTileDetail(info);
            }
        }
        #endregion

        #region 地块
        public Tile GetTileByDataCoord(int x, int y)
        {
            if (TileMap == null)
            {
                return null;
            }
            int tileX = 0;
            int tileY = 0;
            TileMap.GetTileCoordByData(x, y, ref tileX, ref tileY);
            return Tile.Get(tileX, tileY);
        }

        public Tile GetTileByDataCoord(uint coord)
        {
            ushort x, y;
            Civilization.Launch.Tools.MathTools.SplitShort(coord, out x, out y);
            return GetTileByDataCoord(x, y);
        }

        public GameObject GetTopContainer(int x, int y)
        {
            Tile tile = GetTileByDataCoord(x, y);
            return tile != null ? tile.GetTopContainer() : null;
        }

        public GameObject GetCityInfoRootObj(int x, int y, MapBuildType buildType)
        {
            return mCityManager != null ? mCityManager.GetCityInfoRootObj((ushort)x, (ushort)y, buildType) : null;
        }

        /// <summary>
        /// Marks the tile of a building or tile as the selected one.
        /// </summary>
        public void SetTileMapAdscrip(TileBase info)
        {
            ResetSelectedTileMapAdscrip();
            if (info != null)
            {
                mSelectedTile = GetTileByDataCoord(info.ServerX, info.ServerY);
                SetSelectedTileMapAdscrip();
            }
        }

        public void SetSelectedTileMapAdscrip()
        {
            if (mSelectedTile != null)
            {
                mSelectedTile.Tint(TileBgColor.Blue);
            }
        }

        public void ResetSelectedTileMapAdscrip()
        {
            if (mSelectedTile != null)
            {
                mSelectedTile.ResetResBg();
                mSelectedTile = null;
            }
        }

        public void ResetAllTileBg()
        {
            if (TileMap != null)
            {
                TileMap.ResetAllTileBg();
            }
        }

        /// <summary>
        /// Whether a server tile is clear of the war fog (its area's fog, as FogWarService sets
        /// it); its callers take false for a tile in the fog.
        /// </summary>
        public bool bFogWarTile(int x, int y)
        {
            Area area = TileMap == null ? null : GetArea(x, y);
            return area != null && !area.fog;
        }

        /// <summary>
        /// A fogged tile has to be explored before it can be used.
        /// </summary>
        public bool FogNeedExplore(int x, int y)
        {
            return !bFogWarTile(x, y);
        }

        /// <summary>
        /// A trade target under fog shows the explorer's hint instead of its details.
        /// </summary>
        public bool ShowExplorerTip(int x, int y)
        {
            return !bFogWarTile(x, y);
        }

        public void SetWarFog(ushort areaIndex, bool value, float alpha)
        {
            if (TileMap != null)
            {
                TileMap.SetWarFog(areaIndex, value, alpha);
            }
        }

        public void ApplyWarFog()
        {
            if (TileMap != null)
            {
                TileMap.ApplyWarFog();
            }
        }

        public void SetAreaVisible(ushort areaIndex, bool value)
        {
            if (TileMap != null)
            {
                TileMap.SetAreaVisible(areaIndex, value);
            }
        }

        public void SetPosVisible(int tileX, int tileY, bool value)
        {
            if (TileMap != null)
            {
                TileMap.SetPosVisible(tileX, tileY, value);
            }
        }

        public void ApplyAreaVisibleSet()
        {
            if (TileMap != null)
            {
                TileMap.ApplyAreaVisibleSet();
            }
        }

        /// <summary>
        /// Cuts the area for marches (true) or opens it (false), as the region and bridge services
        /// call it: SetAreaSmooth(false) for the areas the player may pass.
        /// </summary>
        public void SetAreaSmooth(ushort areaIndex, bool smooth)
        {
            if (TileMap != null)
            {
                TileMap.SetAreaBlock(areaIndex, smooth);
            }
        }

        public void SetLineAtlas(UIAtlas atlas)
        {
            if (TileMap != null)
            {
                TileMap.SetLineAtlas(atlas);
            }
        }

        /// <summary>
        /// Direction of the clicked tile from the fort's tile, as ComponentDirection numbers them:
        /// 0 up (y grows), 1 right (x grows), 2 down, 3 left; the longer offset decides.
        /// </summary>
        public ComponentDirection GetExtendDir(int x, int y, Tile tile)
        {
            if (tile == null)
            {
                return (ComponentDirection)0;
            }
            int dx = tile.dataX - x;
            int dy = tile.dataY - y;
            if (Math.Abs(dy) >= Math.Abs(dx))
            {
                return (ComponentDirection)(dy >= 0 ? 0 : 2);
            }
            return (ComponentDirection)(dx >= 0 ? 1 : 3);
        }
        #endregion

        #region 建筑
        public void CreatCity(int x, int y, int cityType, int subType, MapBuildType buildType, int level, int subRegionID, int styleID)
        {
            if (mCityManager != null)
            {
                mCityManager.CreatCity((ushort)x, (ushort)y, cityType, (ushort)subType, buildType, level, subRegionID, styleID);
            }
        }

        public void DeleteBuild(int x, int y, MapBuildType buildType)
        {
            if (mCityManager != null)
            {
                mCityManager.DeleteBuild((ushort)x, (ushort)y, buildType);
            }
        }

        /// <summary>
        /// A tile inside a city's area stands for the city: the position moves to the area's
        /// centre when a building stands there.
        /// </summary>
        public void GetBuildPosByPos(ref int x, ref int y)
        {
            Area area = GetArea(x, y);
            if (area == null || WorldBuild == null)
            {
                return;
            }
            if (WorldBuild.GetBuildInfo((ushort)x, (ushort)y) == null
                && WorldBuild.GetBuildInfo((ushort)area.center.x, (ushort)area.center.y) != null)
            {
                x = area.center.x;
                y = area.center.y;
            }
        }

        /// <summary>
        /// A catapult stone falls on each target tile (server coordinates).
        /// </summary>
        public void CreateCatapultEffect(List<Vector2Int> targets)
        {
            if (TileMap == null || mMapEffects == null || targets == null)
            {
                return;
            }
            for (int i = 0; i < targets.Count; i++)
            {
                Vector3 localPos = TileMap.GetUIPosByData(targets[i].x, targets[i].y);
                mMapEffects.ShowToneEffect(localPos, targets[i]);
            }
        }
        #endregion

        #region 特效
        public void AddEffect(DynamicEffectBase effect)
        {
            if (mEffects != null && effect != null)
            {
                mEffects.AddEffect(effect);
            }
        }

        public void RemoveEffect(DynamicEffectBase effect)
        {
            if (mEffects != null && effect != null)
            {
                mEffects.RemoveEffect(effect);
            }
        }

        public void RemoveEffect<T>(string effectId) where T : DynamicEffectBase
        {
            if (mEffects != null)
            {
                mEffects.RemoveEffect<T>(effectId);
            }
        }

        /// <summary>
        /// The barbarians on the map, by id.
        /// </summary>
        private Dictionary<string, Service.BarbarianInfo> mBarbarians = new Dictionary<string, Service.BarbarianInfo>();

        public void AddMapBarbarian(Service.BarbarianInfo info)
        {
            mBarbarians[info.id] = info;
        }

        public void UpdateMapBarbarian(Service.BarbarianInfo info)
        {
            mBarbarians[info.id] = info;
        }

        public void DeleteMapBarbarian(string id)
        {
            mBarbarians.Remove(id);
        }

        public void ClearAllBarbarian()
        {
            mBarbarians.Clear();
        }

        public T GetEffect<T>(string effectId) where T : DynamicEffectBase
        {
            return mEffects != null ? mEffects.GetEffect<T>(effectId) : null;
        }

        public void RemoveAll<T>() where T : DynamicEffectBase
        {
            if (mEffects == null)
            {
                return;
            }
            List<T> effects = mEffects.GetEffects<T>();
            for (int i = 0; i < effects.Count; i++)
            {
                mEffects.RemoveEffect(effects[i]);
            }
        }
        #endregion

        #region 区域
        private TileMapData MapData
        {
            get
            {
                if (TileMap != null && TileMap.mapData != null)
                {
                    return TileMap.mapData;
                }
                return MapResInitManager.INSTANCE.GetTileMapData();
            }
        }

        public RegionClass GetRegionClass()
        {
            return TileMap != null ? TileMap.GetRegionClass() : TileMap.StaticLoadRegionClass();
        }

        public RegionClass GetRegionClass_CreateRole()
        {
            return TileMap.StaticLoadRegionClass();
        }

        /// <summary>
        /// The sub-region (the area's parent region) at a pixel of the create-role map; cityName
        /// gets its name key.
        /// </summary>
        public int GetRegionId_CreateRole(int x, int y, ref string cityName)
        {
            TileMapData mapData = MapResInitManager.INSTANCE.GetTileMapData();
            RegionClass regionClass = GetRegionClass_CreateRole();
            if (mapData == null || regionClass == null)
            {
                return -1;
            }
            ushort areaIndex = mapData.GetAreaAt(x, y, true);
            int regionId = regionClass.GetAreaParent(areaIndex);
            cityName = GetSubRegionName(regionClass, regionId);
            return regionId;
        }

        public ushort GetAreaId(int x, int y)
        {
            TileMapData mapData = MapData;
            return mapData != null ? mapData.GetAreaAt(x, y, true) : (ushort)0;
        }

        public Area GetArea(int areaIndex)
        {
            TileMapData mapData = MapData;
            return mapData != null ? mapData.GetAreaByIndex((ushort)areaIndex) : null;
        }

        public Area GetArea(int x, int y)
        {
            TileMapData mapData = MapData;
            return mapData != null ? mapData.GetAreaByIndex(mapData.GetAreaAt(x, y, true)) : null;
        }

        public List<Area> GetAreas()
        {
            return new List<Area>(GetAllAreas().Values);
        }

        public Dictionary<ushort, Area> GetAllAreas()
        {
            Dictionary<ushort, Area> areas = new Dictionary<ushort, Area>();
            TileMapData mapData = MapData;
            if (mapData != null && mapData.areas != null)
            {
                foreach (Area area in mapData.areas.Values)
                {
                    if (area != null && !areas.ContainsKey(area.index))
                    {
                        areas.Add(area.index, area);
                    }
                }
            }
            return areas;
        }

        /// <summary>
        /// Whether marches cannot pass the area (its link is cut, see TileMap.SetAreaBlock).
        /// </summary>
        public bool GetAreaBlock(ushort areaIndex)
        {
            Area area = MapData != null ? MapData.GetAreaByIndex(areaIndex) : null;
            return area != null && !area.link;
        }

        /// <summary>
        /// The centre of a sub-region: the centre of the first of its areas.
        /// </summary>
        public IntVector2 GetAreaCenter(int regionId)
        {
            List<Area> areas = GetSubRegion(regionId);
            return areas.Count > 0 ? areas[0].center : IntVector2.NONE;
        }

        public List<Area> GetSubRegion(int regionId)
        {
            TileMapData mapData = MapData;
            List<Area> areas = mapData != null ? mapData.GetSubRegionAreas(regionId) : null;
            return areas ?? new List<Area>();
        }

        /// <summary>
        /// The province of an area: the parent of the area's sub-region.
        /// </summary>
        public int GetRegionProvinceId(int areaId)
        {
            RegionClass regionClass = GetRegionClass();
            if (regionClass == null)
            {
                return -1;
            }
            int subRegionId = regionClass.GetAreaParent((ushort)areaId);
            for (int i = 0; i < regionClass.regions.Count; i++)
            {
                RegionType region = regionClass.regions[i];
                for (int j = 0; j < region.subRegions.Count; j++)
                {
                    if (region.subRegions[j].id == subRegionId)
                    {
                        return region.id;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// The name key of the province that holds a server tile.
        /// </summary>
        public string GetRegionCityName(int x, int y)
        {
            return GetProvinceName(GetAreaId(x, y));
        }

        /// <summary>
        /// The name key of the province that holds an area.
        /// </summary>
        public string GetProvinceName(int areaId)
        {
            RegionClass regionClass = GetRegionClass();
            if (regionClass == null)
            {
                return string.Empty;
            }
            int provinceId = GetRegionProvinceId(areaId);
            for (int i = 0; i < regionClass.regions.Count; i++)
            {
                if (regionClass.regions[i].id == provinceId)
                {
                    return regionClass.regions[i].name;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The name key of the sub-region (the city's region) that holds a server tile.
        /// </summary>
        public string GetRegionCityName2(int x, int y)
        {
            RegionClass regionClass = GetRegionClass();
            if (regionClass == null)
            {
                return string.Empty;
            }
            return GetSubRegionName(regionClass, regionClass.GetAreaParent(GetAreaId(x, y)));
        }

        private static string GetSubRegionName(RegionClass regionClass, int subRegionId)
        {
            for (int i = 0; i < regionClass.regions.Count; i++)
            {
                RegionType region = regionClass.regions[i];
                for (int j = 0; j < region.subRegions.Count; j++)
                {
                    if (region.subRegions[j].id == subRegionId)
                    {
                        return region.subRegions[j].name;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The centre of every city area (the area types that are city types, C_0 to S) and its
        /// area type.
        /// </summary>
        public Dictionary<IntVector2, AreaType> GetAllCityArea()
        {
            Dictionary<IntVector2, AreaType> cities = new Dictionary<IntVector2, AreaType>();
            foreach (Area area in GetAllAreas().Values)
            {
                int cityType = (int)area.type;
                bool isCity = cityType >= (int)CityType.CONF_CITY_TYPE_C_0 && cityType <= (int)CityType.CONF_CITY_TYPE_S;
                if (isCity && !cities.ContainsKey(area.center))
                {
                    cities.Add(area.center, area.type);
                }
            }
            return cities;
        }

        public IntVector2 DataCoordToMiniMap(int x, int y)
        {
            if (TileMap == null)
            {
                return IntVector2.NONE;
            }
            int tileX = 0;
            int tileY = 0;
            TileMap.GetTileCoordByData(x, y, ref tileX, ref tileY);
            Vector3 pos = TileMap.TileCoordToMimimap(tileX, tileY);
            return new IntVector2((int)pos.x, (int)pos.y);
        }

        public IntVector2 MiniMapCoordToData(IntVector2 miniMapPos)
        {
            if (TileMap == null)
            {
                return IntVector2.NONE;
            }
            IntVector2 tile = TileMap.MiniMapSpaceToWorld(new Vector3(miniMapPos.x, miniMapPos.y, 0));
            int x = 0;
            int y = 0;
            TileMap.GetDataCoordByTile(tile.x, tile.y, ref x, ref y);
            return new IntVector2(x, y);
        }
        #endregion

        #region 寻路
        /// <summary>
        /// The way from one tile to another: the centres of the areas between, ending on the target
        /// tile itself (within one area, the two tiles).
        /// </summary>
        public List<IntVector2> FindPath(IntVector2 from, IntVector2 to, MarchType marchType)
        {
            bool isTrade = marchType == MarchType.PURPOSE_TYPE_TRADE_HOME_TO_SRC
                || marchType == MarchType.PURPOSE_TYPE_TRADE_SRC_TO_DST
                || marchType == MarchType.PURPOSE_TYPE_TRADE_DST_TO_SRC;
            if (TileMap == null)
            {
                // Out of the world scene (in a city) the tile map is gone: the way is found on the
                // map's data as the tile map finds it, ending on the target tile.
                List<IntVector2> path = PathManager.CalculatePath(from, to, isTrade).ConvertAll(a => a.center);
                if (path.Count > 1)
                {
                    path[path.Count - 1] = to;
                    return path;
                }
                TileMapData data = MapData;
                return data != null && data.GetAreaAt(from.x, from.y, true) == data.GetAreaAt(to.x, to.y, true) ? new List<IntVector2> { from, to } : new List<IntVector2>();
            }
            return TileMap.RequestPathClosest(from, to, isTrade);
        }

        /// <summary>
        /// A path reaches the target when it has two points at least and ends on the target.
        /// </summary>
        public bool PathComplete(List<IntVector2> path, IntVector2 target)
        {
            return path.Count >= 2 && path[path.Count - 1] == target;
        }

        /// <summary>
        /// A path of areas reaches the target when its last area holds the target tile.
        /// </summary>
        public bool PathComplete(List<Area> path, IntVector2 target)
        {
            if (path == null || path.Count == 0)
            {
                return false;
            }
            return path[path.Count - 1].index == GetAreaId(target.x, target.y);
        }
        #endregion
    }
}
