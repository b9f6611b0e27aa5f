/*
 * Runs an isometric tile world map in Unity. It converts between data, tile, UI-space and world
 * coordinates, keeps map regions loaded around the camera, drives the fog of war, and turns mouse,
 * touch and screen-edge input into camera pans, clicks and callbacks. Start sets things up in a
 * fixed order: tile size, map and path data, atlas preloading, camera, display layers and fog,
 * then ocean links, and last the OnInitFinish callback. Each frame, Update resizes the view
 * rectangles from the camera distance and handles input. UpdateView then decides whether the
 * camera moved far enough to rebuild visible regions, free distant ones, refresh the fog and
 * notify listeners. Camera jumps are queued as waypoints that later view updates consume, and an
 * idle countdown throttles refreshing to every sixth tick.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.AI;

using Civilization.Launch.Helpers;

/// <summary>
/// Besides per-instance state, the class keeps static state that every map shares: tile size,
/// region size and the list of started maps. Each Start therefore writes the same tile size for all
/// instances.
/// </summary>
public class TileMap : MonoBehaviour
{
    public delegate void InitFinish();
    /// <summary>
    /// Receives the object hit on the March layer by a click. Returning true consumes the click, so
    /// no tile click is reported for it.
    /// </summary>
    public delegate bool OnClickMarchArmyHandler(GameObject obj);
    public delegate void OnClickTileHandler(Tile tile);
    /// <summary>
    /// Receives the data coordinates under the camera target once a multi-step jump has reached its
    /// last waypoint.
    /// </summary>
    public delegate void OnJumpEnd(int dataX, int dataY);
    /// <summary>
    /// Used by SetMouseMovingHandler during drags and by SetMouseStopMovingHandler after the view
    /// rests; both receive data coordinates.
    /// </summary>
    public delegate void OnNewGridHandler(int x, int y);
    /// <summary>
    /// Type of OnRefreshHandler, which receives the data coordinates of the camera centre after
    /// every move refresh.
    /// </summary>
    public delegate void Refresh(int x, int y);
    /// <summary>
    /// Type of OnRefreshView, which fires once, when the countdown set by RefreshView reaches its
    /// last step.
    /// </summary>
    public delegate void RefreshViewFun();

    /// <summary>
    /// Events WorldMapManager raises to the world scene for this map.
    /// </summary>
    public enum WorldMapEvent
    {
        WORLD_MAP_INIT_FINISHED = 1001, // 地图初始化完成
        WORLD_MAP_QUERY_TILE = 1002,    // 查询单格地块
        WORLD_MAP_QUERY_RANGE = 1003,   // 查询范围格子
        INIT_VIEW_FINISHED = 1004,      // 首次视野刷新完成
    }

    public const int TILEMAPSIZE = 8192;

    public static string ResPath = "TileMap/TileMapRes/";
    /// <summary>
    /// Number of resource display layers created above the terrain layers in MapInit. Added to
    /// TileMapData.MaxTerrainLayer, it also gives the touch panel depth.
    /// </summary>
    public static int MaxResLayer = 5;

    /// <summary>
    /// Texture edge of one tile. ComputeTileSize projects it by cos 45° to get the map tile size:
    /// 410 × 0.7071 ≈ 289.9, truncated to 289.
    /// </summary>
    public static float tileTexSize = 410f;
    /// <summary>
    /// Z rotation given to the touch panel and to custom layers, so their content lines up with the
    /// diagonal map.
    /// </summary>
    public static float mapRotAngle = -45f;
    /// <summary>
    /// Camera tilt and yaw. LookAtPostion uses the tangent of the 20° tilt and the cosine of the
    /// 45° yaw to offset the camera from the point it must face.
    /// </summary>
    public static float X_ROT = 20f;
    public static float X_ROT_COS = Mathf.Cos(X_ROT * Mathf.Deg2Rad);
    public static float X_ROT_TAN = Mathf.Tan(X_ROT * Mathf.Deg2Rad);
    public static float Y_ROT = 45f;
    public static float Y_ROT_COS = Mathf.Cos(Y_ROT * Mathf.Deg2Rad);
    // 这个值标志一块tilemap小块 x方向排列数量
    public static int reginDataW = 8;
    // 这个值标志一块tilemap小块 y方向排列数量
    public static int reginDataH = 8;
    /// <summary>
    /// Set in MapInit as map width over reginDataW, e.g. 8192 / 8 = 1024.
    /// </summary>
    public int regionCol = 0;//所有小块 列的数量
    public int regionRow = 0;//所有小块 行的数量

    public int SceneWidth;
    public int SceneHeight;

    /// <summary>
    /// Region under the camera centre, reassigned by every UpdateView(Vector3) call. It stays null
    /// when Regin.Get finds nothing at that spot.
    /// </summary>
    public Regin centerRegin;
    /// <summary>
    /// Cleared at the start of every move refresh, before regions are rechecked. ResetAllTileBg
    /// walks this list.
    /// </summary>
    public System.Collections.Generic.List<Regin> visibleRegions = new System.Collections.Generic.List<Regin>();

    /// <summary>
    /// May be assigned before Start. Otherwise Start loads it and initialises path finding and the
    /// area-to-region mapping from it.
    /// </summary>
    public TileMapData mapData;

    // 单位大小 非缩放之后
    public static int tileWidth = 0;
    /// <summary>
    /// Both sizes are zero until Start sets them to ComputeTileSize(). GetTileCoordByUIPos returns
    /// without writing its outputs while either is zero.
    /// </summary>
    public static int tileHeight = 0;

    /// <summary>
    /// These are computed while tileWidth is still 0, so they stay 0 until MapInit recomputes them,
    /// e.g. 289 × 8 = 2312 UI units per region.
    /// </summary>
    public static int reginWidth = tileWidth * reginDataW;
    public static int reginHeight = tileHeight * reginDataH;

    public int ID = 0;
    /// <summary>
    /// Every started map adds itself here. SetPosVisible always addresses list[0], and the static
    /// Clear empties the list.
    /// </summary>
    public static List<TileMap> list = new List<TileMap>();

    /// <summary>
    /// Refreshed by a ray cast from the screen centre on each processed UpdateView. It is
    /// Vector3.zero when the ray hits nothing.
    /// </summary>
    public Vector3 camCenterWorldPos = Vector3.zero; // 镜头正中心的世界坐标
    public Vector3 camCenterUIPos = Vector3.zero;    // 镜头正中心的UI坐标
    /// <summary>
    /// Only its width and height are used. Update and OnScreenChanged size it from the camera
    /// distance, and UpdateView(Vector3) centres a copy on a point.
    /// </summary>
    public Rect visibleRectangel = new Rect();   // 摄像机可见范围
    /// <summary>
    /// Sized 50 UI units larger than the visible size on each axis, which gives a 25-unit margin on
    /// every side.
    /// </summary>
    private Rect freeRectangle = new Rect();     // 可回收小块范围
    private Rect cameraRectangle = new Rect();   //初始相机移动范围
    /// <summary>
    /// Reused by each UpdateView(Vector3) call. It holds the visible rectangle centred on the last
    /// point processed, which OnDrawGizmos draws.
    /// </summary>
    private Rect tempVisibleRectangel = new Rect(); //临时变量
    private Rect tempfreeRectangle = new Rect();    //临时变量
    private Rect CameraMoveableRectangle = new Rect();//camera能移动的范围
    private Rect ScreenRectangle = new Rect();

    public InitFinish OnInitFinish = null;
    /// <summary>
    /// These handlers have private getters, so other code can only install them and only this class
    /// invokes them.
    /// </summary>
    public OnClickMarchArmyHandler SetOnClickMarchArmyHandler { private get; set; }
    public OnClickTileHandler SetOnClickTileHandler { private get; set; }
    public OnJumpEnd onJumpEnd = null;
    public OnClickTileHandler SetMouseOverHandler { private get; set; }
    /// <summary>
    /// Called with the centre tile each time keyboard-mode edge panning builds up more than 5 units
    /// on an axis.
    /// </summary>
    public OnClickTileHandler OnUpdatePositionHandler { private get; set; }
    public OnNewGridHandler SetMouseMovingHandler { private get; set; }
    public OnNewGridHandler SetMouseStopMovingHandler { private get; set; }
    /// <summary>
    /// Called after each drag pan step. Exceptions it throws are logged.
    /// </summary>
    public Action SetMousePostionHandler { private get; set; }
    public RefreshViewFun OnRefreshView = null;
    public Refresh OnRefreshHandler = null;


    /// <summary>
    /// Built in MapInit from the camera rotation, placed at a depth equal to the camera's local z
    /// divided by the cosine of its x tilt.
    /// </summary>
    private Matrix4x4 NormalCameraMatrix;

    /// <summary>
    /// While true, UpdateView calls that are not forced only go ahead on every sixth tick.
    /// </summary>
    private bool m_Sleeping = false;
    /// <summary>
    /// Idle countdown. Wakeup sets it to 30, and each processed UpdateView without a move request
    /// takes one off; reaching 0 calls Sleep.
    /// </summary>
    private int m_SleepTick = 0;
    /// <summary>
    /// Advanced after every move refresh. Regions whose stamp differs from it are the ones asked to
    /// free themselves with CheckFree.
    /// </summary>
    public int visibleTimeStamp = 0;

    private UIAtlas mResAtlas;
    private UIAtlas mTileLineAtlas;
    public Camera mCamera;
    public GameObject panelRoot;

    /// <summary>
    /// Panel spanning the whole scene. Its box collider is what the screen-centre ray cast hits to
    /// locate the camera on the map.
    /// </summary>
    private UIPanel mTouchPanel;
    private int touchMask;
    private NavMeshData navMeshData;
    private bool initFinish = false;

    /// <summary>
    /// Transform of the scene object UISpaceRotation. Its matrices convert between world space and
    /// map UI space in every coordinate helper and in the World2UIMatrix shader constant.
    /// </summary>
    private Transform UISpaceTransform;

    /// <summary>
    /// Counts the UpdateView calls that got past the camera checks; the sleep throttle tests it
    /// modulo 6.
    /// </summary>
    private int tick = 0;

    private RtsCamera mRtsCamera;
    private RtsCameraMouse mRtsMouse;

    private WarFog m_WarFog;
    public NavMeshManager navMeshMgr;

    private RegionClass m_RegioncClass;

    /// <summary>
    /// Loaded once and shared by all instances. SetWarFog by subregion reads it directly, so
    /// GetRegionClass or StaticLoadRegionClass must have run before that call.
    /// </summary>
    private static RegionClass s_RegioncClass = null;

    /// <summary>
    /// Countdown set by RefreshView. OnRefreshView fires on the processed UpdateView call that
    /// finds it at 1.
    /// </summary>
    private int requestRefreshViewTick;
    /// <summary>
    /// Number of processed UpdateView calls that a multi-step jump waits before it starts moving
    /// the camera.
    /// </summary>
    private int waitJum;
    /// <summary>
    /// While true, camera motion does not start move refreshes. UpdateCameraJump clears it on
    /// arrival, and StopJump clears it on cancel.
    /// </summary>
    private bool jumping;
    private GameObject go;
    /// <summary>
    /// Set during one UpdateView call when a refresh is due, and reset at the end of that call.
    /// </summary>
    private bool MoveRequest;
    private Texture2D warfog_mask_tex;
    private Texture2D heightMap;
    private Vector3 clickDownPos;
    private Vector3 clickUpPos;
    private Vector3 mPrevCamCenterWorldPos;
    private Vector3 mCurrentCamCenterWorldPos;
    private float mPrevMouseNotMoveTime;
    private UITexture oldDisplayObject;
    private bool movingState;

    /// <summary>
    /// Camera centre at the last move refresh. Moving more than RefreshDistance away from it starts
    /// the next refresh.
    /// </summary>
    private Vector3 oldCamPos = Vector3.zero;
    /// <summary>
    /// UI-space points, besides the camera centre, that each move refresh also builds visible
    /// regions around; their free rectangles join freeRts. JumpTo fills the list with the jump's
    /// last two waypoints.
    /// </summary>
    private System.Collections.Generic.List<Vector3> customViewPoints = new System.Collections.Generic.List<Vector3>();
    /// <summary>
    /// Rebuilt on each move refresh and passed to CheckFree on regions that were not stamped in
    /// that pass.
    /// </summary>
    private System.Collections.Generic.List<Rect> freeRts = new System.Collections.Generic.List<Rect>();
    /// <summary>
    /// World distance the camera centre must move to start a region refresh. RefreshView also uses
    /// it to choose between a long and a short wait.
    /// </summary>
    public float RefreshDistance = 1.5f;
    private Rect cviewRect = new Rect();
    /// <summary>
    /// Pushed to the _LightDir shader global on every processed frame.
    /// </summary>
    public Vector3 LightDir = new Vector3(0.18f, 0.25f, -0.2f);
    private Vector3 downPos = Vector3.zero;
    private Vector3 upPos = Vector3.zero;
    private Vector3 oriPos = Vector3.zero;
    private Vector3 mMovingQueryPos = Vector3.zero;
    private Vector3 mPrevMovingQueryTilePos = Vector3.zero;
    private bool first = true;


    /// <summary>
    /// Re-enabling resets the idle countdown, so refreshing runs at full rate again.
    /// </summary>
    protected virtual void OnEnable()
    {

        Wakeup();
    }

    /// <summary>
    /// Clears the jump queue and any follow target, so a disabled map resumes without a
    /// half-finished jump, then throttles refreshing.
    /// </summary>
    protected virtual void OnDisable()
    {
        StopJump();
        Sleep();
    }

    /// <summary>
    /// m_WarFog is created with new in MapInit, not attached as a component, so toggling the
    /// GameObject does not reach it and it is toggled separately.
    /// </summary>
    public void SetActive(bool bShow)
    {
        if (this.gameObject != null)
        {
            this.gameObject.SetActive(bShow);
        }
        if (m_WarFog != null)
        {
            m_WarFog.SetActive(bShow);
        }
    }

/// <summary>
/// The order of steps matters: tile sizes must exist before MapInit derives region and scene sizes
/// from them, and mapData must exist before anything reads areas.
/// </summary>
void Start()
    {
        TileMap.list.Add(this);
        TileMap.tileWidth = TileMap.tileHeight = ComputeTileSize();

        // GameObject.Find only returns active objects, so an active object named UISpaceRotation
        // must exist when Start runs.
        UISpaceTransform = GameObject.Find("UISpaceRotation").transform;
        if (mapData == null)
        {
            // Only taken when no map data was assigned in advance. Path finding and the region
            // mapping are initialised from the same data.
            mapData = MapResInitManager.INSTANCE.GetTileMapData();
            PathManager.Init(mapData);
            mapData.MappingArea2ReginClass(GetRegionClass());
        }
        PreloadResidPrefabHandler();
        // CameraInit must come before MapInit, because OnScreenChanged inside MapInit reads
        // mRtsCamera.Distance.
        CameraInit();
        MapInit();
        // Runs after MapInit. BuildOceanConnection walks mapData.areas to mark J-type areas as
        // linked to the ocean.
        LoadNavMeshData();

        if (null != OnInitFinish)
        {
            // A throwing callback is logged and not rethrown, so Start still completes.
            try
            {
                OnInitFinish();
            }
            catch (System.Exception e)
            {
                Debug.Log(string.Format("Invoke OnInitFinish callback error, info {0}", e.ToString()));
            }
        }
    }
    /// <summary>
    /// Snaps the camera to the tile and forces one update, then sets a countdown for OnRefreshView.
    /// The distance is measured against camCenterWorldPos as the forced update left it. If it is
    /// over 1.5 the wait is 15, otherwise 2. With 2, the first later processed UpdateView lowers it
    /// to 1 and the second fires the callback.
    /// </summary>
    public void RefreshView(int tileX, int tileY)
    {
        MoveAndLookAtTileImmediately(tileX, tileY);
        Vector3 center = TileCoordToWorldPos(tileX, tileY);
        float distance = Vector3.Distance(center, camCenterWorldPos);
        if (distance > RefreshDistance)
        {
            requestRefreshViewTick = 15;
        }
        else
        {
            requestRefreshViewTick = 2;
        }
    }
    /// <summary>
    /// Per-instance cache over the shared loader. The first call on each map builds the
    /// relationship map on the object the shared loader returns.
    /// </summary>
    public RegionClass GetRegionClass()
    {
        if (m_RegioncClass == null)
        {
            m_RegioncClass = StaticLoadRegionClass();
            if (null != m_RegioncClass)
            {
                m_RegioncClass.BuildRelationshipMap();
            }
        }
        return m_RegioncClass;
    }

    /// <summary>
    /// Loads once from MapResInitManager. A null result leaves the field null, so later calls try
    /// again.
    /// </summary>
    public static RegionClass StaticLoadRegionClass()
    {
        if (null == s_RegioncClass)
        {
            s_RegioncClass = MapResInitManager.INSTANCE.GetRegionClass();
        }
        return s_RegioncClass;
    }

    /// <summary>
    /// An RtsCamera is added if the camera lacks one. RtsCameraMouse is only looked up, so
    /// mRtsMouse can be null; UpdateControl then skips input, but the zoom and pan setters would
    /// fail.
    /// </summary>
    private void CameraInit()
    {
        mRtsCamera = mCamera.gameObject.GetComponent<RtsCamera>();
        if (mRtsCamera == null)
        {
            mRtsCamera = mCamera.gameObject.AddComponent<RtsCamera>();
        }
        mRtsCamera.Init();
        mRtsMouse = mCamera.GetComponent<RtsCameraMouse>();
    }
    public void ZoomSpeed(float val)
    {
        mRtsMouse.ZoomSpeed = val;
    }
    public void ViewDistance(float value)
    {
        mRtsCamera.Distance = value;
    }
    public void AllowZoom(bool value)
    {
        mRtsMouse.AllowZoom = value;
    }

    public void SetCameraDistance(RtsCameraDistance distance)
    {
        mRtsCamera.SetCameraDistance(distance);
    }

    /// <summary>
    /// Only tiles of regions now listed in visibleRegions are reset.
    /// </summary>
    public void ResetAllTileBg()
    {
        for (int i = 0; i < visibleRegions.Count; i++)
        {
            List<Tile> tiles = visibleRegions[i].tiles;
            for (int j = 0; j < tiles.Count; j++)
            {
                tiles[j].ResetResBg();
            }
        }
    }

    /// <summary>
    /// Measures in the XY plane by zeroing the source z. For example, a target 4 units away is
    /// beyond jumpStep 3 and needs a multi-step jump.
    /// </summary>
    public bool NeedJump(Vector3 target)
    {
        Vector3 source = mRtsCamera.CameraTarget.transform.position;
        source.z = 0;
        float dis = Vector3.Distance(source, target);
        LogHelper.Log("NeedJump, Distance: " + dis);
        if (dis > jumpStep)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The offsets are added to the target's x and y in world units. Short jumps always snap,
    /// whatever snap says. Long jumps queue four waypoints, e.g. from (0,0) to (10,0): (0,0),
    /// (0.15,0), (9.85,0), (10,0), with only the third one snapping.
    /// </summary>
    public void JumpTo(Vector3 target, bool snap = false, int viewOffsetX = 0, int viewOffsetY = 0)
    {
        Vector3 newPos = new Vector3(target.x + viewOffsetX, target.y + viewOffsetY, target.z);
        // With no camera target there is no start point to plan from, so the camera gets the
        // position directly with the caller's snap flag.
        if (mRtsCamera.CameraTarget == null)
        {
            mRtsCamera.JumpTo(newPos, snap);
            return;
        }
        // A new jump replaces any queued one.
        m_JumpPoints.Clear();
        m_JumpTags.Clear();
        Vector3 source = mRtsCamera.CameraTarget.transform.position;
        if (NeedJump(newPos))
        {
            Vector3 dir = (newPos - source).normalized;
            Vector3 p1 = source;
            // Both inner points sit 5% of jumpStep (0.15 units) inside the ends. That 0.15 is
            // within the 0.2 arrival radius of UpdateCameraJump.
            Vector3 p2 = source + dir * jumpStep * 0.05f;
            Vector3 p3 = newPos - dir * jumpStep * 0.05f;
            Vector3 p4 = newPos;
            m_JumpPoints.Add(p1);
            m_JumpPoints.Add(p2);
            m_JumpPoints.Add(p3);
            m_JumpPoints.Add(p4);
            // One tag per waypoint: true snaps straight to that point, false steps toward it.
            m_JumpTags.Add(false);
            m_JumpTags.Add(false);
            m_JumpTags.Add(true);
            m_JumpTags.Add(false);

            // The camera holds still for two processed view updates, giving the destination
            // regions a chance to load first.
            waitJum = 2;

            // These are stored in UI space, since UpdateView(Vector3) builds rectangles from UI
            // coordinates.
            customViewPoints.Clear();
            customViewPoints.Add(WorldPos2UIPos(p3));
            customViewPoints.Add(WorldPos2UIPos(p4));

            // Runs before jumping is set, so this refresh can still count the current camera
            // motion as a move.
            UpdateView(false);
            jumping = true;
        }
        else
        {
            mRtsCamera.JumpTo(newPos, true);
        }
    }

    /// <summary>
    /// Consumes one waypoint step per call and returns true while the camera is being moved. When
    /// the last waypoint is reached, it clears jump state, refreshes fog at the camera centre and
    /// reports onJumpEnd.
    /// </summary>
    private bool UpdateCameraJump()
    {
        if (m_JumpPoints.Count > 0)
        {
            if (waitJum > 0)
            {
                waitJum--;
                // The countdown step counts as no movement.
                return false;
            }
            Vector3 source = mRtsCamera.CameraTarget.transform.position;
            Vector3 target = m_JumpPoints[0];
            float dis = Vector3.Distance(source, target);
            // A waypoint within 0.2 world units counts as reached. Only one waypoint is dropped
            // per call.
            if (dis < 0.2f)
            {
                m_JumpPoints.RemoveAt(0);
                m_JumpTags.RemoveAt(0);
            }
            if (m_JumpPoints.Count > 0)
            {
                if (!m_JumpTags[0])
                {
                    // Non-snap waypoints move the target 0.3 units per call toward the point,
                    // without snapping.
                    Vector3 vc = Vector3.Normalize(m_JumpPoints[0] - source);
                    mRtsCamera.JumpTo(mRtsCamera.CameraTarget.transform.position + vc * 0.3f, false);
                }
                else
                {
                    mRtsCamera.JumpTo(m_JumpPoints[0], true);
                }
                return true;
            }
            else
            {
                // Arrival: the extra view points are dropped and the fog is recomputed for the
                // tile under the last camera centre, with its last argument set to true.
                customViewPoints.Clear();
                jumping = false;
                if (m_WarFog != null)
                {
                    int tileX = 0;
                    int tileY = 0;
                    GetTileCoordByUIPos((int)camCenterUIPos.x, (int)camCenterUIPos.y, ref tileX, ref tileY);
                    m_WarFog.Update(tileX, tileY, true);
                }
                if (null != onJumpEnd)
                {
                    int dataX = 0;
                    int dataY = 0;
                    // Reports the tile under the camera target rather than under the last
                    // screen-centre ray hit, converted to data coordinates with y flipped.
                    UnityEngine.Vector3 temp = WorldPos2UIPos(mRtsCamera.CameraTarget.transform.position);
                    GetDataCoordByUIPos((int)temp.x, (int)temp.y, ref dataX, ref dataY);
                    onJumpEnd(dataX, dataY);
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Does the same fog update as jump arrival, using the last computed camera centre rather than
    /// a new ray cast.
    /// </summary>
    public void ForceUpdateWarFog()
    {
        if (m_WarFog != null)
        {
            int tileX = 0;
            int tileY = 0;
            GetTileCoordByUIPos((int)camCenterUIPos.x, (int)camCenterUIPos.y, ref tileX, ref tileY);
            m_WarFog.Update(tileX, tileY, true);
        }
    }

    /// <summary>
    /// Cancels a jump at any stage. The camera keeps whatever position it has reached.
    /// </summary>
    public void StopJump()
    {
        m_JumpPoints.Clear();
        m_JumpTags.Clear();
        customViewPoints.Clear();
        jumping = false;
        EndFollow();
    }

    public void Follow(Transform followTarget, bool snap = false)
    {
        mRtsCamera.Follow(followTarget, snap);
    }

    public void EndFollow()
    {
        mRtsCamera.EndFollow();
    }
    /// <summary>
    /// Disabling also switches off the RtsCameraMouse component itself, and UpdateControl stops
    /// drag panning once AllowPan is false.
    /// </summary>
    public void AllowMousePan(bool value)
    {
        mRtsMouse.AllowPan = value;
        mRtsMouse.enabled = value;
    }

    public bool IsMoving()
    {
        return mRtsCamera.moving;
    }

    /// <summary>
    /// Of the navigation setup, only ocean links are set here, through BuildOceanConnection.
    /// </summary>
    private void LoadNavMeshData()
    {
        ConnectElementData element = ConnectElementData.Get(null, null);
        BuildOceanConnection();
    }
    /// <summary>
    /// Example: cos 45° × 410 = 289.91, and the int cast truncates it to 289.
    /// </summary>
    public static int ComputeTileSize()
    {
        float cosval = Mathf.Cos(45f * Mathf.Deg2Rad);
        float tileSize = cosval * tileTexSize;
        return (int)tileSize;
    }
    /// <summary>
    /// index is a cell key y × mapWidth + x, as FilterPoints builds it. FilterPoints treats a null
    /// result as an ordinary cell.
    /// </summary>
    public MapConnectElementBase GetConnectElement(int index)
    {
        ConnectElementData element = ConnectElementData.Get(null, null);
        return element.GetElement(index);
    }
    public void AddConnectSite(ConnectElementType type, int id)
    {
    }

    public void RemoveConnectSite(ConnectElementType type, int id)
    {
    }

    /// <summary>
    /// Only ever sets the flag to true. Areas of other types keep whatever linkOcean value they
    /// had.
    /// </summary>
    public void BuildOceanConnection()
    {
        foreach (var item in mapData.areas)
        {
            Area area = item.Value;
            if (area.type == AreaType.J)
            {
                area.linkOcean = true;
            }
        }
    }
    /// <summary>
    /// block true cuts the area off from the ocean and false links it. An unknown index is ignored.
    /// </summary>
    public void SetOceanLink(ushort index, bool block)
    {
        Area area = mapData.GetAreaByIndex(index);
        if (null == area)
        {
            return;
        }
        if (!block)
        {
            area.linkOcean = true;
        }
        else
        {
            area.linkOcean = false;
        }
    }
    /// <summary>
    /// An unknown index is ignored. Otherwise the flag is stored as given.
    /// </summary>
    public void SetAreaForceLink(ushort index, bool link)
    {
        Area area = mapData.GetAreaByIndex(index);
        if (object.ReferenceEquals(area, null))
        {
            return;
        }
        area.forceLink = link;
    }
    /// <summary>
    /// Every area's link becomes the opposite of block. N-type areas also get linkOcean set the
    /// same way, so blocking one cuts both its land link and its ocean link.
    /// </summary>
    public void SetAreaBlock(ushort index, bool block)
    {
        Area area = mapData.GetAreaByIndex(index);
        if (object.ReferenceEquals(area, null))
        {
            return;
        }
        if (area.type == AreaType.N)
        {
            if (!block)
            {
                area.linkOcean = true;
            }
            else
            {
                area.linkOcean = false;
            }
        }
        if (!block)
        {
            area.link = true;
        }
        else
        {
            area.link = false;
        }
    }
    /// <summary>
    /// Linear scan of lhd's neighbour list only. The answer depends on that list alone, not on
    /// rhd's list.
    /// </summary>
    public bool IsNeightbor(ushort lhd, ushort rhd)
    {
        Area areaa = mapData.GetAreaByIndex(lhd);
        for (int k = 0; k < areaa.neightbors.Count; k++)
        {
            if (areaa.neightbors[k] == rhd)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// A path counts as complete only with at least two points and a last point equal to target. A
    /// one-point path that starts at the target is not complete.
    /// </summary>
    public bool PathComplete(System.Collections.Generic.List<IntVector2> path, IntVector2 target)
    {
        if (path.Count < 2)
        {
            return false;
        }

        if (path[path.Count - 1] != target)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Reduces a point list to one point per cell key. Connect-element cells are kept once each.
    /// For other cells, the first point met in each area is kept and later points in the same area
    /// are dropped. Input order is preserved.
    /// </summary>
    private System.Collections.Generic.List<IntVector2> FilterPoints(System.Collections.Generic.List<IntVector2> points)
    {
        System.Collections.Generic.Dictionary<int, bool> dic = new System.Collections.Generic.Dictionary<int, bool>();
        System.Collections.Generic.List<IntVector2> list = new System.Collections.Generic.List<IntVector2>();
        for (int i = 0; i < points.Count; ++i)
        {
            IntVector2 pos = points[i];
            // Row-major key, e.g. (3, 2) on a map 8192 wide gives 2 × 8192 + 3 = 16387.
            int hashVal = pos.y * mapData.mapWidth + pos.x;
            MapConnectElementBase element = GetConnectElement(hashVal);
            if (null != element)
            {
                // 特殊点直接添加
                if (!dic.ContainsKey(hashVal))
                {
                    dic.Add(hashVal, true);
                    list.Add(pos);
                }
            }
            else
            {
                // 现有点添加对应的区域中心点
                ushort areaIndex = mapData.GetAreaAt(pos.x, pos.y, true);
                Area area = mapData.GetAreaByIndex(areaIndex);

                // Keyed by the area centre, so every point in one area maps to the same key.
                int tmphashVal = area.center.y * mapData.mapWidth + area.center.x;
                if (!dic.ContainsKey(tmphashVal))
                {
                    dic.Add(tmphashVal, true);
                    list.Add(pos);
                }
            }
        }
        return list;
    }
    /// <summary>
    /// Sums IntVector2.Distance over consecutive pairs. An empty or one-point path gives 0, because
    /// imax is then −1 or 0.
    /// </summary>
    public int CalulateDistance(System.Collections.Generic.List<IntVector2> path)
    {
        int distance = 0;
        for (int i = 0, imax = path.Count - 1; i < imax; ++i)
        {
            distance += IntVector2.Distance(path[i], path[i + 1]);
        }
        return distance;
    }
    /// <summary>
    /// Builds a path of area centres and swaps the last centre for the exact target, e.g. centres
    /// [A, B, C] become [A, B, target]. If the path has at most one point and both ends share an
    /// area, it returns [source, target]. Otherwise the short list is returned as is.
    /// </summary>
    public System.Collections.Generic.List<IntVector2> RequestPathClosest(IntVector2 source, IntVector2 target, bool isTrade = false)
    {
        ushort sourceIndex = mapData.GetAreaAt(source.x, source.y, true);
        ushort targetIndex = mapData.GetAreaAt(target.x, target.y, true);
        System.Collections.Generic.List<IntVector2> emptylist = null;
        emptylist = new System.Collections.Generic.List<IntVector2>();
        emptylist = RequestPath(source, target, isTrade);
        if (emptylist.Count > 1)
        {
            emptylist.RemoveAt(emptylist.Count - 1);
            emptylist.Add(target);
            return emptylist;
        }
        else
        {
            if (targetIndex == sourceIndex)
            {
                emptylist.Clear();
                emptylist.Add(source);
                emptylist.Add(target);
                return emptylist;
            }
        }
        return emptylist;
    }

    /// <summary>
    /// Same as RequestPath for area indices, returning the area list.
    /// </summary>
    public System.Collections.Generic.List<Area> RequestPathClosest(ushort sourceIndex, ushort targetIndex, bool isTrade = false)
    {
        System.Collections.Generic.List<Area> emptylist = new System.Collections.Generic.List<Area>();
        Area sa = mapData.GetAreaByIndex(sourceIndex);
        Area ta = mapData.GetAreaByIndex(targetIndex);
        emptylist = RequestPath(sourceIndex, targetIndex, isTrade);
        return emptylist;
    }
    /// <summary>
    /// Looks up both areas by index and lets PathManager plan over them. isTrade is passed through.
    /// </summary>
    public System.Collections.Generic.List<Area> RequestPath(ushort sourceIndex, ushort targetIndex, bool isTrade = false)
    {

        return PathManager.CalculatePath(mapData.GetAreaByIndex(sourceIndex), mapData.GetAreaByIndex(targetIndex), isTrade);
    }
    /// <summary>
    /// PathManager plans from the two positions. Each area on the result is replaced by its centre,
    /// so the list starts and ends at area centres, not at the given positions. No route gives an
    /// empty list.
    /// </summary>
    public System.Collections.Generic.List<IntVector2> RequestPath(IntVector2 sourcePos, IntVector2 targetPos, bool isTrade = false)
    {
        ushort sourceIndex = mapData.GetAreaAt(sourcePos.x, sourcePos.y, true);
        ushort targetIndex = mapData.GetAreaAt(targetPos.x, targetPos.y, true);

        System.Collections.Generic.List<IntVector2> result = new System.Collections.Generic.List<IntVector2>();
        System.Collections.Generic.List<Area> list = PathManager.CalculatePath(sourcePos, targetPos, isTrade);

        System.Collections.Generic.List<UInt16> ll = new System.Collections.Generic.List<ushort>();
        if (list.Count > 0)
        {
            for (int k = 0; k < list.Count; k++)
            {
                result.Add(list[k].center);
            }
        }
        return result;
    }

    /// <summary>
    /// Derives region counts and scene size from the tile size, then creates the display layers,
    /// the touch panel, the camera matrix, the height map and the fog. It must run after tileWidth
    /// is set and after CameraInit.
    /// </summary>
    private void MapInit()
    {
        // Recomputed here because the static initialisers ran while tileWidth was still 0.
        reginWidth = TileMap.tileWidth * reginDataW;
        reginHeight = TileMap.tileHeight * reginDataH;
        this.regionCol = mapData.mapWidth / reginDataW;
        this.regionRow = mapData.mapHeight / reginDataH;
        // In UI units, e.g. 8192 tiles × 289 = 2,367,488 units wide.
        this.SceneWidth = mapData.mapWidth * tileWidth;
        this.SceneHeight = mapData.mapHeight * tileHeight;
        // Called after SceneWidth is set, because it copies the scene width into the camera
        // bounds.
        OnScreenChanged();

        UIRoot root = UIRoot.list[0];
        // 初始化图层
        for (int i = 0; i < TileMapData.MaxTerrainLayer + MaxResLayer; i++)
        {
            // One GameObject per layer index, named after the LayerSetting.TypeEnum value of that
            // index. layerTextures only gets an empty slot for each terrain layer.
            GameObject panelObj = new GameObject();
            panelObj.transform.parent = panelRoot.transform;
            panelObj.transform.localScale = Vector3.one;
            panelObj.layer = UnityEngine.LayerMask.NameToLayer("UI");
            panelObj.name = "Panel" + i + '_' + ((LayerSetting.TypeEnum)i).ToString();

            layers.Add(panelObj);
            if (i < TileMapData.MaxTerrainLayer)
            {
                layerTextures.Add(null);
            }
        }

        // Appended after the terrain slots, so it is the last texture; GetWarFogTexture relies on
        // that.
        Texture2D fogLTex = Civilization.Launch.Utils.DelegateProxy.Instance.OnLoadAsset(Civilization.Launch.Define.TileMapResDefine.layer_Fog, null) as Texture2D;
        layerTextures.Add(fogLTex);

        // Panel Touch 响应
        mTouchPanel = NGUITools.AddChild<UIPanel>(panelRoot);
        mTouchPanel.name = string.Format("TouchPanel");
        // Placed one depth step above the highest layer index.
        mTouchPanel.depth = TileMapData.MaxTerrainLayer + MaxResLayer;
        mTouchPanel.transform.rotation = Quaternion.Euler(new Vector3(0, 0, mapRotAngle));
        NGUITools.AddWidgetCollider(mTouchPanel.gameObject);
        BoxCollider bc = mTouchPanel.GetComponent<BoxCollider>();
        // The collider covers the whole scene with its corner at the origin, so screen-centre rays
        // hit it anywhere on the map.
        bc.size = new Vector3(SceneWidth, SceneHeight, 1);
        bc.center = new Vector3(SceneWidth / 2, SceneHeight / 2);
        mTouchPanel.gameObject.AddComponent<UIButton>();
        string[] touchLM = { "UI" };
        this.touchMask = LayerMask.GetMask(touchLM);

        UnityEngine.Camera camera = GetCamera();
        // Example: a 20° x tilt and a local z of −10 give zd = −10 / 0.9397 ≈ −10.64.
        float cosYrot = Mathf.Cos(camera.transform.localEulerAngles.x * Mathf.Deg2Rad);
        float zd = camera.transform.localPosition.z / cosYrot;
        this.NormalCameraMatrix = new UnityEngine.Matrix4x4();
        this.NormalCameraMatrix.SetTRS(new Vector3(0, 0, zd), camera.transform.rotation, Vector3.one);

        if (heightMap == null)
        {
            heightMap = Civilization.Launch.Utils.DelegateProxy.Instance.OnLoadAsset(Civilization.Launch.Define.TileMapResDefine.HeightMap, null) as Texture2D;
        }
        // Created after the layers and the touch panel, sized to the map in tiles.
        m_WarFog = new WarFog(mapData.mapWidth, mapData.mapHeight, this);

        // On the first run only, the stored key is created and area lines are switched on
        // globally. Later runs leave the shader value as it is.
        if (!UnityEngine.PlayerPrefs.HasKey("AreaLineInit"))
        {
            UnityEngine.PlayerPrefs.SetInt("AreaLineInit", 1);
            Shader.SetGlobalFloat("AreaLineVisible", 1);
        }

        if (!UnityEngine.PlayerPrefs.HasKey("AreaLineInit"))
        {
            UnityEngine.PlayerPrefs.SetInt("AreaLineInit", 1);
            Shader.SetGlobalFloat("AreaLineVisible", 1);
        }
    }

    /// <summary>
    /// Does nothing unless the screen size has changed since the last call, so the rectangles are
    /// rebuilt once per resolution change.
    /// </summary>
    protected void OnScreenChanged()
    {
        if (ScreenRectangle.width == Screen.width && ScreenRectangle.height == Screen.height)
        {
            return;
        }

        float fieldOfViewAngle = 30;
        // 屏幕宽高比例，用于算出屏幕看到的宽度
        float screenRatio = (float)Screen.width / (float)Screen.height;
        // The half view height follows a fixed 30° field of view. Example: distance 10 at 16:9
        // gives half height 2.679 and half width 4.763, so the rectangle is 5715 + 3000 = 8715 by
        // 4823 + 3000 = 7823 UI units.
        float viewHalfHeight = mRtsCamera.Distance * Mathf.Tan(fieldOfViewAngle * 0.5f * Mathf.Deg2Rad);
        float viewHalfWidth = viewHalfHeight * screenRatio;
        int viewWidth = (int)(viewHalfWidth * 1200) + 3000;
        int viewHeight = (int)(viewHalfHeight * 1800) + 3000;
        visibleRectangel = new Rect(0, 0, viewWidth, viewHeight);
        freeRectangle = new Rect(0, 0, viewWidth + 50, viewHeight + 50);

        CameraMoveableRectangle.xMin = 0;
        CameraMoveableRectangle.xMax = SceneWidth;
        CameraMoveableRectangle.yMin = 0;
        CameraMoveableRectangle.yMax = SceneWidth;

        // Storing the size is what lets the early return above skip work on later calls.
        ScreenRectangle.width = Screen.width;
        ScreenRectangle.height = Screen.height;
    }
    /// <summary>
    /// 把complex中id的区域设为是否已探索
    /// </summary>
    /// <param name="subRegionID">complex id</param>
    /// <param name="value">whether is discovered</param>
    public void SetWarFog(int subRegionID, bool value, float alpha = 1f)
    {
        // Reads the shared static region class directly. Each area id is a ushort, so the calls
        // below pick the per-area overload, and the fog change is applied once after the loop.
        System.Collections.Generic.List<ushort> areaList = s_RegioncClass.GetSubRegionAreaIDs(subRegionID);

        for (int i = 0; i < areaList.Count; ++i)
        {
            SetWarFog(areaList[i], value, alpha);
        }
        ApplyWarFog();
    }

    /// <summary>
    /// Marks every listed area, then applies the change once.
    /// </summary>
    public void SetWarFog(System.Collections.Generic.List<ushort> areaIDs, bool value, float alpha = 1f)
    {
        for (int i = 0; i < areaIDs.Count; ++i)
        {
            SetWarFog(areaIDs[i], value, alpha);
        }
        ApplyWarFog();
    }

    /// <summary>
    /// 把id的区域设为是否可展示
    /// </summary>
    /// <param name="areaIndex">区域id</param>
    /// <param name="value">whether show or hide</param>
    public void SetWarFog(ushort areaIndex, bool value, float alpha = 1f)
    {
        // Index 0 is treated as no area. This overload does not apply the change; callers follow
        // with ApplyWarFog.
        if (areaIndex < 1) //无效区域忽略
            return;

        Area area = mapData.GetAreaByIndex(areaIndex);
        if (area != null)
        {
            area.SetFog(value, alpha);
        }
    }

    /// <summary>
    /// Index 0 is ignored. The change takes effect after ApplyAreaVisibleSet.
    /// </summary>
    public void SetAreaVisible(ushort areaIndex, bool value)
    {
        if (areaIndex < 1) //无效区域忽略
            return;

        Area area = mapData.GetAreaByIndex(areaIndex);
        if (area != null)
        {
            area.SetVisible(value);
        }
    }
    /// <summary>
    /// Also empties the static Regin and Tile caches, so every map must be started again
    /// afterwards.
    /// </summary>
    public static void Clear()
    {
        if (null != TileMap.list && TileMap.list.Count > 0)
        {
            TileMap.list.Clear();
        }
        Regin.Clear();
        Tile.Clear();
    }
    public void SetPosVisible(int tileX, int tileY, bool value)
    {
        // Always targets the first started map and flips y before calling, e.g. tileY 0 becomes
        // 8191.
        TileMap.list[0].SetVisible(tileX, 8191 - tileY, value);
    }

    /// <summary>
    /// Commits through the same AppyFogChange call that ApplyWarFog uses.
    /// </summary>
    public void ApplyAreaVisibleSet()
    {

        m_WarFog.AppyFogChange();
    }

    /// <summary>
    /// Does the same as the per-area SetWarFog: ignores index 0 and does not apply the change.
    /// </summary>
    public void SetWarFogTest(ushort areaIndex, bool value, float alpha = 1f)
    {
        if (areaIndex < 1) //无效区域忽略
            return;

        Area area = mapData.GetAreaByIndex(areaIndex);
        if (area != null)
        {
            area.SetFog(value, alpha);
        }
    }
    /// <summary>
    /// 把一个tile的显示层参数改变
    /// </summary>
    /// <param name="value">whether recover from data</param>
    /// <param name="tileX">tile x</param>
    /// <param name="tileY">tile y</param>
    public void SetVisible(int tileX, int tileY, bool value)
    {
        // Passes the tile coordinates to WarFog unchanged; SetPosVisible flips y before it gets
        // here.
        m_WarFog.SetVisible(tileX, tileY, value);
    }

    /// <summary>
    /// 把一个tile的战争层战争迷雾参数改变
    /// </summary>
    /// <param name="value">whether recover from data</param>
    /// <param name="tileX">tile x</param>
    /// <param name="tileY">tile y</param>
    public void SetWarFog(int tileX, int tileY, bool value, float alpha = 1f)
    {
        // The tile coordinates go straight to WarFog.SetFog.
        m_WarFog.SetFog(tileX, tileY, value);
    }

    public void ApplyWarFog()
    {
        m_WarFog.AppyFogChange();
    }

    public bool GetWarFogValue(int tileX, int tileY)
    {
        return m_WarFog.GetWarFogValue(tileX, tileY);
    }

    public UIPanel GetTouchPanel()
    {
        return mTouchPanel;
    }
    /// <summary>
    /// Creates a named layer once and returns the same object on later calls, whatever depth is
    /// passed then. The returned object sits under a half-height scale and a −45° rotation, so
    /// children placed in its local space line up with the diamond map.
    /// </summary>
    public GameObject GetCustomLayer(string layerName, int depth = -1)
    {
        if (!customLayers.ContainsKey(layerName))
        {
            UIPanel panel = NGUITools.AddChild<UIPanel>(panelRoot);
            panel.name = layerName;
            // Depth 0 or less selects the automatic depth, e.g. the third custom layer gets
            // MaxTerrainLayer + 1 + 2.
            if (depth > 0)
            {
                panel.depth = depth;
            }
            else
            {
                panel.depth = TileMapData.MaxTerrainLayer + 1 + customLayers.Count;
            }
            GameObject scaleGo = new GameObject();
            scaleGo.transform.parent = panel.transform;
            // Halving y after rotating gives the isometric look.
            scaleGo.transform.localScale = new Vector3(1, 0.5f, 1);
            scaleGo.name = "ScaleGo";
            scaleGo.layer = UnityEngine.LayerMask.NameToLayer("UI");
            GameObject rotGo = new GameObject();
            // The world rotation is set before parenting. Assigning transform.parent keeps the
            // world pose, so the −45° holds in world space.
            rotGo.transform.rotation = Quaternion.Euler(new Vector3(0, 0, mapRotAngle));
            rotGo.transform.parent = scaleGo.transform;
            rotGo.transform.localScale = Vector3.one;
            rotGo.name = "RotGo";
            rotGo.layer = UnityEngine.LayerMask.NameToLayer("UI");
            customLayers.Add(layerName, rotGo);
        }
        return customLayers[layerName];
    }
    /// <summary>
    /// The resource path is the TileMapRes prefix followed by name. The result is null if the asset
    /// is not a Texture2D.
    /// </summary>
    public Texture2D GetResTexture(string name)
    {
        return Civilization.Launch.Utils.DelegateProxy.Instance.OnLoadAsset(Civilization.Lanuch.Utils.LaunchUtils.StringBuilder(Civilization.Launch.Define.TileMapResDefine.TileMapRes, name), null) as Texture2D;
    }

    /// <summary>
    /// Not forced: it refreshes regions only if the camera actually moved more than
    /// RefreshDistance. FourceUpdate is the forced version.
    /// </summary>
    public void ForceUpdate()
    {
        UpdateView(false);
    }
    /// <summary>
    /// Loads ahead the atlas of every prefab path whose mapped value is above 1.
    /// </summary>
    private void PreloadResidPrefabHandler()
    {
        ResIDMaper maper = ResIDMaper.Get();
        if (maper == null || maper.mPrefabDic == null)
        {
            return;
        }
        foreach (var item in maper.mPrefabDic)
        {
            if (item.Value <= 1)
            {
                continue;
            }
            GetCustomResAtlas(item.Key);

        }
    }


    /// <summary>
    /// Caches atlases by path. An empty path returns null. A failed load is logged and not cached,
    /// so the next call tries again.
    /// </summary>
    public UIAtlas GetCustomResAtlas(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        if (customResAtlasMap.ContainsKey(path))
        {
            return customResAtlasMap[path];
        }
        GameObject go = Civilization.Launch.Utils.DelegateProxy.Instance.OnLoadAsset(path, null) as GameObject;
        UIAtlas atlas = null;
        if (go != null)
        {
            atlas = go.GetComponent<UIAtlas>();
        }
        if (atlas == null)
        {
            Debug.LogError(string.Format("Check Res Atlas Path {0} Correct!", path));
            return null;
        }
        customResAtlasMap.Add(path, atlas);
        return atlas;
    }
    public UIAtlas GetLineAtlas()
    {
        return mTileLineAtlas;
    }

    public void SetLineAtlas(UIAtlas value)
    {
        mTileLineAtlas = value;
    }
    private UIAtlas m_CityAtlas;
    /// <summary>
    /// Loaded on first use and cached. A missing asset throws on the GetComponent call.
    /// </summary>
    public UIAtlas GetCityAtlas()
    {
        if (null == m_CityAtlas)
        {
            GameObject atlasGO = Civilization.Launch.Utils.DelegateProxy.Instance.OnLoadAsset(Civilization.Launch.Define.TileMapResDefine.CityBuilds, null) as GameObject;
            m_CityAtlas = atlasGO.GetComponent<UIAtlas>();
        }
        return m_CityAtlas;
    }
    private UIAtlas m_FortressAtlas;
    public UIAtlas GetFortressAtlas()
    {
        if (null == m_FortressAtlas)
        {
            GameObject atlasGO = Civilization.Launch.Utils.DelegateProxy.Instance.OnLoadAsset(Civilization.Launch.Define.TileMapResDefine.Fortress, null) as GameObject;
            m_FortressAtlas = atlasGO.GetComponent<UIAtlas>();
        }
        return m_FortressAtlas;
    }
    private CityConfig m_CityConfig;
    public CityConfig GetCityConfig()
    {
        if (null == m_CityConfig)
        {
            m_CityConfig = Civilization.Launch.Utils.DelegateProxy.Instance.OnLoadAsset(Civilization.Launch.Define.TileMapResDefine.CityConfig, null) as CityConfig;
        }
        return m_CityConfig;
    }
    private FortressConfig m_FortressConfig;
    public FortressConfig GetFortressConfig()
    {
        if (null == m_FortressConfig)
        {
            m_FortressConfig = Civilization.Launch.Utils.DelegateProxy.Instance.OnLoadAsset(Civilization.Launch.Define.TileMapResDefine.FortressConfig, null) as FortressConfig;
        }
        return m_FortressConfig;
    }

    public UIRoot GetRoot()
    {
        return UIRoot.list[0];
    }

    public UnityEngine.Camera GetCamera()
    {
        return mCamera;
    }

    /// <summary>
    /// Returns null for indices past the end. A negative index is not checked.
    /// </summary>
    public GameObject GetLayer(int index)
    {
        if (index >= layers.Count)
        {
            return null;
        }
        return layers[index];
    }
    /// <summary>
    /// Terrain indices return the empty slots that MapInit added, and the last index holds the fog
    /// texture.
    /// </summary>
    public Texture GetLayerTexture(int index)
    {
        return layerTextures[index];
    }

    /// <summary>
    /// Relies on MapInit appending the fog texture last.
    /// </summary>
    public Texture GetWarFogTexture()
    {
        return layerTextures[layerTextures.Count - 1];
    }





    /// <summary>
    /// Used by CheckValueChange. lastValue starts at 0, so the first frame with a nonzero distance
    /// counts as a change.
    /// </summary>
    private float lastValue;     // 存储上一次更新的值
    private float timer;         // 计时器累积
    private bool valueChanged;   // 检测值的变化
    /// <summary>
    /// Per frame: resize the view, watch for zoom settling, handle input, then refresh the view, so
    /// pans made this frame show in this frame's refresh.
    /// </summary>
    void Update()
    {

        if (mRtsCamera != null)
        {
            float fieldOfViewAngle = 30;
            // 屏幕宽高比例，用于算出屏幕看到的宽度
            float screenRatio = (float)Screen.width / (float)Screen.height;
            float viewHalfHeight = mRtsCamera.Distance * Mathf.Tan(fieldOfViewAngle * 0.5f * Mathf.Deg2Rad);
            float viewHalfWidth = viewHalfHeight * screenRatio;
            // Recomputed every frame, because zoom changes the camera distance without changing
            // the screen size that OnScreenChanged watches.
            int viewWidth = (int)(viewHalfWidth * 1200) + 3000;
            int viewHeight = (int)(viewHalfHeight * 1800) + 3000;
            visibleRectangel = new Rect(0, 0, viewWidth, viewHeight);
            freeRectangle = new Rect(0, 0, viewWidth + 50, viewHeight + 50);
            //手势缩放地图快时判断
            CheckValueChange();
        }
        OnScreenChanged();
        UpdateControl();
        UpdateView();
        if (m_WarFog != null)
        {
            m_WarFog.UpdateFogLerp();
        }

    }

    /// <summary>
    /// Smallest change in camera distance that counts as a zoom.
    /// </summary>
    public float threshold = 0.001f;   // 设定变动阈值
    public float checkInterval = 3f;  // 每3秒检查一次
    /// <summary>
    /// Forces one full refresh once the camera distance has held still for checkInterval seconds
    /// after changing. Example: a pinch ending at t = 0 refreshes at about t = 3 s. Any further
    /// change restarts the timer.
    /// </summary>
    void CheckValueChange()
    {
        float currentValue = mRtsCamera.Distance;
        // 检测 Distance 是否有变化
        if (Mathf.Abs(currentValue - lastValue) > threshold)
        {
            valueChanged = true;
            timer = 0f; // 重置计时器
            lastValue = currentValue;
        }
        else
        {
            timer += Time.deltaTime;

            // 达到检测时间
            if (timer >= checkInterval)
            {
                if (valueChanged)
                {
                    FourceUpdate();
                    valueChanged = false;
                }
                timer = 0f; // 重置计时器
            }
        }
    }

    /// <summary>
    /// Forced refresh: it ignores sleep throttling and always rebuilds regions.
    /// </summary>
    public void FourceUpdate()
    {
        UpdateView(true);
    }
    public void Sleep()
    {
        m_Sleeping = true;
    }

    public void Wakeup()
    {
        m_SleepTick = 30;
        m_Sleeping = false;
    }

    /// <summary>
    /// Each processed call ray-casts the camera centre and decides whether a move refresh is due. A
    /// refresh is due when the camera moved over RefreshDistance outside a jump, or when the call
    /// is forced. A move refresh rebuilds visible regions, frees regions outside all free
    /// rectangles, updates fog and notifies OnRefreshHandler; otherwise only NGUI panel upkeep
    /// runs.
    /// </summary>
    private void UpdateView(bool fource = false)
    {
        // An inactive hierarchy logs and returns before tick counts or countdowns advance.
        if (!this.gameObject.activeInHierarchy)
        {
            LogHelper.LogError(new object[] { "Invoke updateView failed when activeInHierarchy is false !!" });
            return;
        }
        if (!this.gameObject.activeSelf)
        {
            LogHelper.LogError(new object[] { "Invoke updateView failed !!" });
        }
        if (mCamera == null || !mCamera.enabled)
        {
            return;
        }
        tick++;

        // tick is counted before this test, so a sleeping map proceeds when tick reaches 6, 12, 18
        // and so on.
        if (m_Sleeping && !fource)
        {
            if (tick % 6 != 0)
            {
                return;
            }
        }
        // Counts down even when no callback is set, so the callback fires a fixed number of
        // processed calls after RefreshView.
        if (requestRefreshViewTick > 0)
        {
            if (requestRefreshViewTick == 1)
            {
                if (null != OnRefreshView)
                {
                    try
                    {
                        OnRefreshView();
                    }
                    catch (System.Exception exp)
                    {
                        Debug.Log(string.Format("Invoke OnRefreshView callback error, info {0}", exp.ToString()));
                    }
                }
            }
            requestRefreshViewTick--;
        }
        // Advances any queued jump before the centre is sampled, so this frame sees the camera's
        // new spot.
        if (UpdateCameraJump())
        {
        }
        camCenterWorldPos = DoneTouchPanelRayCast(Screen.width / 2, Screen.height / 2);
        // During jumps, movement is not checked and oldCamPos is left unchanged.
        if (!jumping)
        {
            float realmovedist = Vector3.Distance(oldCamPos, camCenterWorldPos);
            if (realmovedist > RefreshDistance)
            {
                oldCamPos = camCenterWorldPos;
                MoveRequest = true;
                Wakeup();
            }
        }
        if (fource)
        {
            MoveRequest = true;
            Wakeup();
        }
        // Only idle frames count down toward sleep. A move refresh has already set the countdown
        // back to 30 through Wakeup.
        if (!MoveRequest && !m_Sleeping)
        {
            if (m_SleepTick >= 1)
            {
                m_SleepTick--;
                if (m_SleepTick == 0)
                {
                    Sleep();
                }
            }
        }

        // Recomputed every call, since fog, the regions and input code all read the UI-space
        // centre.
        camCenterUIPos = WorldPos2UIPos(camCenterWorldPos);
        UpdateShaderConst();
        if (MoveRequest)
        {
            // Order matters: regions are rechecked and visibleRegions cleared before the centre
            // region and each extra view point mark what is visible.
            Regin.ReCheckVisible(this);
            visibleRegions.Clear();
            UpdateView(camCenterUIPos);
            freeRts.Clear();
            // Each extra view point adds its own free rectangle, so regions near a jump
            // destination are also kept.
            freeRts.Add(tempfreeRectangle);
            for (int i = 0; i < customViewPoints.Count; i++)
            {
                freeRts.Add(UpdateView(customViewPoints[i]));
            }
            // Only regions of this map that were not stamped in this pass are asked to free
            // themselves.
            for (int i = 0; i < Regin.reginMap.Count; i++)
            {
                Regin r = Regin.reginMap[i];
                if (r.map == this && r.visibleTimeStamp != visibleTimeStamp)
                {
                    r.CheckFree(freeRts);
                }
            }

            // The stamp advances after freeing, so the next pass tells its regions apart from this
            // one's.
            UIPanel.UpdateAll();
            visibleTimeStamp += 1;
        }
        else
        {
            // Without a move, the full NGUI upkeep runs: update, sort, render order and draw-call
            // cleanup.
            UIPanel.UpdateAll();
            UIPanel.SortPanel();
            UIPanel.UpdateRenderOrder();
            UIPanel.DestroyUnusedDrawCall();
        }
        if (MoveRequest)
        {
            int tileX = 0;
            int tileY = 0;
            GetTileCoordByUIPos((int)camCenterUIPos.x, (int)camCenterUIPos.y, ref tileX, ref tileY);
            // Fog is recomputed for the centre tile with its last argument set to false; jump
            // arrival and ForceUpdateWarFog pass true.
            m_WarFog.Update(tileX, tileY, false);
        }
        // Listeners receive data coordinates, with y flipped from tile coordinates.
        if (MoveRequest && null != OnRefreshHandler)
        {
            int dataX = 0;
            int dataY = 0;
            GetDataCoordByUIPos((int)camCenterUIPos.x, (int)camCenterUIPos.y, ref dataX, ref dataY);
            try
            {
                OnRefreshHandler(dataX, dataY);
            }
            catch (System.Exception exp)
            {
                Debug.Log(string.Format("Invoke OnRefreshHandler callback error, info {0}", exp.ToString()));
            }
        }
        // Reset at the end, so every request lasts a single call.
        MoveRequest = false;
    }
    //新的画线是这样的，需要建立区域和index的对应关系
    public System.Collections.Generic.Dictionary<UInt16,int> curViewAreaIds=new System.Collections.Generic.Dictionary<UInt16, int>();
    /// <summary>
    /// Reference count per area: two pushes leave 2, and the area stays listed until it has been
    /// removed twice.
    /// </summary>
    public void PushVisibleArea(UInt16 areaID) {
        if (!curViewAreaIds.ContainsKey(areaID) ) {
            curViewAreaIds.Add(areaID,0);
        }
        curViewAreaIds[areaID]++;
    }
    /// <summary>
    /// An unknown id is ignored. The entry is deleted when its count falls below 1.
    /// </summary>
    public void RemoveInVisibleArea(UInt16 areaID) {
        if (!curViewAreaIds.ContainsKey(areaID))
            return;
        curViewAreaIds[areaID] --;
        if (curViewAreaIds[areaID] < 1)
        {
            curViewAreaIds.Remove(areaID);
        }
    }

    /// <summary>
    /// Centres both rectangles on the given UI point, e.g. width 8715 and x = 10000 give x = 10000
    /// − 4357.5 = 5642.5. The region under the point then checks its tiles against them.
    /// </summary>
    public Rect UpdateView(Vector3 camCenterUIPos)
    {
        // 构造可见范围的矩形
        tempVisibleRectangel.x = -visibleRectangel.width / 2;
        tempVisibleRectangel.y = -visibleRectangel.height / 2;
        tempVisibleRectangel.width = visibleRectangel.width;
        tempVisibleRectangel.height = visibleRectangel.height;
        tempVisibleRectangel.x += camCenterUIPos.x;
        tempVisibleRectangel.y += camCenterUIPos.y;

        // 构造释放范围的矩形
        cviewRect.x = -freeRectangle.width / 2;
        cviewRect.y = -freeRectangle.height / 2;
        cviewRect.width = freeRectangle.width;
        cviewRect.height = freeRectangle.height;
        cviewRect.x += camCenterUIPos.x;
        cviewRect.y += camCenterUIPos.y;

        // 获取中心点所在的Regin
        centerRegin = GetRegin(camCenterUIPos);
        if (centerRegin != null)
        {
            // 检查Regin所属Tile 是否可见
            centerRegin.CheckVisible(tempVisibleRectangel, cviewRect);
        }
        // Rect is a struct, so the caller gets a copy; freeRts keeps separate rectangles even
        // though cviewRect is reused.
        return cviewRect;
    }

    /// <summary>
    /// Loaded on first use and cached.
    /// </summary>
    public Texture2D GetWarFogTex()
    {
        if (warfog_mask_tex == null)
        {
            warfog_mask_tex = Civilization.Launch.Utils.DelegateProxy.Instance.OnLoadAsset(Civilization.Launch.Define.TileMapResDefine.warfog_mask, null) as Texture2D;
        }
        return warfog_mask_tex;
    }


    /// <summary>
    /// Called on every processed UpdateView. The zoom-out limit is 11, or 44 while ShowFps.KeyBoard
    /// is on.
    /// </summary>
    private void UpdateShaderConst()
    {
        mRtsCamera.MaxDistance =  11;
        if (ShowFps.KeyBoard)
        {
            mRtsCamera.MaxDistance = 44;
        }

        // Shaders receive the same world-to-UI matrix that WorldPos2UIPos uses.
        Shader.SetGlobalMatrix("World2UIMatrix", UISpaceTransform.worldToLocalMatrix);
        Shader.SetGlobalFloat("TileWidth", tileWidth);
        Shader.SetGlobalFloat("TileHeight", tileHeight);
        Shader.SetGlobalVector("_LightPos", camCenterWorldPos);
        Shader.SetGlobalVector("_LightDir", LightDir);
        Shader.SetGlobalTexture("_HeightMap", heightMap);
    }

    /// <summary>
    /// Inverse of TileCoordToMimimap for a minimap in 0..1 space: the point is centred, rotated
    /// +45°, scaled by 0.7071, shifted back and scaled to the map. Example on an 8192 map: (0.5, 1)
    /// → (0, 0.5) → (−0.25, 0.25) → (0.25, 0.75) → tile (2048, 6144).
    /// </summary>
    public IntVector2 MiniMapSpaceToWorld(Vector3 pos)
    {
        pos.x -= 0.5f; pos.y -= 0.5f;

        float scale = 0.7071f;
        Matrix4x4 matri = new Matrix4x4();
        matri.SetTRS(Vector3.zero, Quaternion.Euler(0, 0, 45), new Vector3(scale, scale, 1));
        pos = matri.MultiplyPoint(pos);

        pos.x += 0.5f; pos.y += 0.5f;
        pos.x *= mapData.mapWidth; pos.y *= mapData.mapHeight;

        return new IntVector2((int)pos.x, (int)pos.y);
    }

    /// <summary>
    /// Normalises the tile to 0..1, rotates it −45° and scales by √2 around the centre. Example:
    /// tile (2048, 6144) on an 8192 map gives (0.5, 1).
    /// </summary>
    public Vector3 TileCoordToMimimap(int tileX, int tileY)
    {
        float posx = (float)tileX / (float)mapData.mapWidth;
        float posy = (float)tileY / (float)mapData.mapHeight;
        posx -= 0.5f; posy -= 0.5f;
        Vector3 pos = new Vector3(posx, posy, 0);

        float scale = 1.414227f;
        Matrix4x4 matri = new Matrix4x4();
        matri.SetTRS(Vector3.zero, Quaternion.Euler(0, 0, -45), new Vector3(scale, scale, 1));
        pos = matri.MultiplyPoint(pos);

        pos.x += 0.5f; pos.y += 0.5f;

        return pos;
    }

    /// <summary>
    /// Feeds UI-space tile coordinates into LookAtPostion.
    /// </summary>
    public Vector3 LookAtTile(int tileX, int tileY)
    {
        int tileUIPostX = tileX * tileWidth;
        int tileUIPostY = tileY * tileHeight;
        return LookAtPostion(new Vector3(tileUIPostX, tileUIPostY));
    }

    /// <summary>
    /// Animated move: long distances go through the waypoint jump, and a forced refresh follows.
    /// </summary>
    public void MoveAndLookAtPos(Vector3 postion)
    {
        Vector3 pos = LookAtPostion(postion);
        JumpTo(pos);
        FourceUpdate();

    }

    /// <summary>
    /// Snaps the camera target at once, then forces a refresh.
    /// </summary>
    public void MoveAndLookAtPosImmediately(Vector3 postion)
    {
        Vector3 pos = LookAtPostion(postion);
        mRtsCamera.JumpTo(pos, true);
        FourceUpdate();
    }
    /// <summary>
    /// Moves the camera transform itself instead of the RtsCamera target.
    /// </summary>
    public void MoveAndLookAtPosLegacy(Vector3 postion)
    {
        // 此 case 已经过时，代码保留
        Vector3 pos = LookAtPostion(postion);
        GetCamera().transform.position = pos;
        FourceUpdate();
    }

    /// <summary>
    /// The argument is treated as a point in UISpaceRotation space, not world space. The camera is
    /// shifted by cos45° × tan20° × its local z on both axes. Example: z = −10 gives an offset of
    /// −2.574, so x grows and y shrinks by 2.574, and the result is converted to world space.
    /// </summary>
    public Vector3 LookAtPostion(Vector3 worldPostion)
    {
        float targetZ = X_ROT_TAN * GetCamera().transform.localPosition.z;
        float offsetValue = Y_ROT_COS * targetZ;
        Vector3 vector = new Vector3(worldPostion.x - offsetValue, worldPostion.y + offsetValue, GetCamera().transform.localPosition.z);
        return UISpaceTransform.localToWorldMatrix.MultiplyPoint(vector);
    }
    // 移动镜头并看向目标点
    public void MoveAndLookAtTileImmediately(int tileX, int tileY)
    {
        // Tile to UI to world, then a snap jump and a forced refresh.
        Vector3 worldPos = TileCoordToWorldPos(tileX, tileY);
        mRtsCamera.JumpTo(worldPos, true);
        FourceUpdate();
    }

    // 使跳转镜头看向目标点
    public void MoveAndLookAtTile(int tileX, int tileY, int viewOffsetX = 0, int viewOffsetY = 0)
    {
        // Uses the waypoint jump with the offsets in world units, then forces a refresh.
        Vector3 worldPos = TileCoordToWorldPos(tileX, tileY);
        JumpTo(worldPos, false, viewOffsetX, viewOffsetY);
        FourceUpdate();
    }

    /// <summary>
    /// Returns the world point under a screen position. Screen positions outside the screen, and
    /// rays that miss everything, both give Vector3.zero, which looks the same as a real hit at the
    /// origin. The ray tests every layer, not only the touch panel.
    /// </summary>
    public Vector3 DoneTouchPanelRayCast(float screenX, float screenY)
    {
        BoxCollider rootBC = mTouchPanel.GetComponent<BoxCollider>();
        if (rootBC == null)
        {
            NGUITools.AddWidgetCollider(mTouchPanel.gameObject);
            rootBC = mTouchPanel.GetComponent<BoxCollider>();
            rootBC.size = new Vector3(SceneWidth, SceneHeight, 1);
            rootBC.center = new Vector3(SceneWidth / 2, SceneHeight / 2);
        }
        // Screen bounds are half-open: x equal to Screen.width already counts as outside.
        if (screenX < 0 || screenX >= Screen.width || screenY < 0 || screenY >= Screen.height)
            return Vector3.zero;
        Ray ray = GetCamera().ScreenPointToRay(new Vector3(screenX, screenY, 0));
        RaycastHit hit = default(RaycastHit);
        if (Physics.Raycast(ray, out hit))
        {
            return hit.point;
        }
        return Vector3.zero;
    }
    /// <summary>
    /// Only colliders on the March layer within 10,000,000 units count. A miss or an off-screen
    /// point gives null.
    /// </summary>
    private GameObject DoneTouchPanelRayCastReturnObj(float screenX, float screenY)
    {
        if (screenX < 0 || screenX >= Screen.width || screenY < 0 || screenY >= Screen.height)
            return null;
        Ray ray = GetCamera().ScreenPointToRay(new Vector3(screenX, screenY, 0));
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 10000000f, 1 << LayerMask.NameToLayer("March")))
        {
            return hit.collider.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Floors by region size, e.g. x = 5000 with 2312-unit regions lands in column 2. Negative UI
    /// positions give negative indices.
    /// </summary>
    private Regin GetRegin(Vector3 pos)
    {
        int rx = Mathf.FloorToInt(pos.x / reginWidth);
        int ry = Mathf.FloorToInt(pos.y / reginHeight);
        return Regin.Get(rx, ry, this);
    }
    /// <summary>
    /// Tile coordinates times the tile size give UI space, which is then taken into world space.
    /// </summary>
    public Vector3 TileCoordToWorldPos(int tileX, int tileY)
    {
        Vector3 UIPos = GetUIPosByTileCoord(tileX, tileY);
        return UIPosToWorldPos(UIPos);
    }
    public Vector3 UIPosToWorldPos(Vector3 uiPos)
    {
        return UISpaceTransform.localToWorldMatrix.MultiplyPoint(uiPos);
    }

    public Vector3 WorldPos2UIPos(Vector3 worldPos)
    {
        return UISpaceTransform.worldToLocalMatrix.MultiplyPoint(worldPos);
    }
    public Vector3 WorldPos2TilePos(Vector3 worldPos)
    {
        Vector3 UIPos = WorldPos2UIPos(worldPos);
        int tileX = 0;
        int tileY = 0;
        GetDataCoordByUIPos((int)UIPos.x, (int)UIPos.y, ref tileX, ref tileY);
        return new Vector3(tileX, tileY);
    }

    /// <summary>
    /// No rounding: tile (3, 4) maps to (867, 1156) with 289-unit tiles.
    /// </summary>
    public Vector3 GetUIPosByTileCoord(int tileCoordX, int tileCoordY)
    {
        float x = tileCoordX * tileWidth;
        float y = tileCoordY * tileHeight;
        return new Vector3(x, y, 0);
    }

    /// <summary>
    /// Flips y from data to tile coordinates before scaling.
    /// </summary>
    public Vector3 GetUIPosByData(int dataX, int dataY)
    {
        int tileCoordX = 0;
        int tileCoordY = 0;
        GetTileCoordByData(dataX, dataY, ref tileCoordX, ref tileCoordY);
        return GetUIPosByTileCoord(tileCoordX, tileCoordY);
    }

    public Vector3 GetWorldPosByData(int dataX, int dataY)
    {
        int tileCoordX = 0;
        int tileCoordY = 0;
        GetTileCoordByData(dataX, dataY, ref tileCoordX, ref tileCoordY);
        Vector3 uiPos = GetUIPosByTileCoord(tileCoordX, tileCoordY);
        return UIPosToWorldPos(uiPos);
    }

    /// <summary>
    /// Flips y, e.g. tile y 0 becomes data y 8191 on an 8192-high map. Doing it twice restores the
    /// input.
    /// </summary>
    public void GetDataCoordByTile(int tileCoordX, int tileCoordY, ref int dataX, ref int dataY)
    {
        dataX = tileCoordX;
        dataY = mapData.mapHeight - tileCoordY - 1;
    }
    /// <summary>
    /// The same flip as GetDataCoordByTile, so the two are inverses of each other.
    /// </summary>
    public void GetTileCoordByData(int dataX, int dataY, ref int tileCoordX, ref int tileCoordY)
    {
        tileCoordX = dataX;
        tileCoordY = mapData.mapHeight - dataY - 1;
    }

    /// <summary>
    /// Float version of GetWorldPosByData that keeps fractions, e.g. data x 2.5 lies halfway
    /// between two tiles.
    /// </summary>
    public Vector3 GetWorldPosByFloadData(float dataX, float dataY)
    {
        float tileCoordX = dataX;
        float tileCoordY = mapData.mapHeight - dataY - 1;
        float innerPosX = tileCoordX * tileWidth;
        float innerPosY = tileCoordY * tileHeight;
        Vector3 uiPos = new Vector3(innerPosX, innerPosY, 0);
        return UIPosToWorldPos(uiPos);
    }
    /// <summary>
    /// UI to tile to data. The int arguments go through the float overload of GetTileCoordByUIPos.
    /// </summary>
    public void GetDataCoordByUIPos(int uiPosX, int uiPosY, ref int dataX, ref int dataY)
    {
        int tileCoordX = 0;
        int tileCoordY = 0;
        GetTileCoordByUIPos(uiPosX, uiPosY, ref tileCoordX, ref tileCoordY);
        GetDataCoordByTile(tileCoordX, tileCoordY, ref dataX, ref dataY);
    }
    /// <summary>
    /// Rounds to the nearest tile centre. With 289-unit tiles the half tile is 144 in integer
    /// division, so x = 433 gives tile 1 and x = 434 gives tile 2. The int cast and division
    /// truncate toward zero, so small negatives give tile 0.
    /// </summary>
    public void GetTileCoordByUIPos(float uiPosX, float uiPosY, ref int tileCoordX, ref int tileCoordY)
    {
        if (tileWidth == 0 || tileHeight == 0)
            return;
        tileCoordX = ((int)(uiPosX + tileWidth / 2)) / tileWidth;
        tileCoordY = ((int)(uiPosY + tileHeight / 2)) / tileHeight;
    }
    /// <summary>
    /// A ray miss gives Vector3.zero, which maps to tile (0, 0).
    /// </summary>
    public void GetTileCoordByScreenPos(Vector3 screenPos, ref int tileCoordX, ref int tileCoordY)
    {
        Vector3 postion = DoneTouchPanelRayCast(screenPos.x, screenPos.y);
        Vector3 UIPos = WorldPos2UIPos(postion);
        GetTileCoordByUIPos(UIPos.x, UIPos.y, ref tileCoordX, ref tileCoordY);
    }

    /// <summary>
    /// Editor view: regions in blue, the last visible rectangle in yellow and the free rectangle in
    /// black.
    /// </summary>
    void OnDrawGizmos()
    {
        for (int i = 0; i < Regin.reginMap.Count; i++)
        {
            DrawRectangel(Regin.reginMap[i].rectangle, new Color(0, 0, 1));
        }
        DrawRectangel(tempVisibleRectangel, new Color(1, 1, 0));
        DrawRectangel(tempfreeRectangle, new Color(0, 0, 0));
    }

    /// <summary>
    /// Draws in the first UIRoot's space, and skips drawing when no UIRoot exists.
    /// </summary>
    void DrawRectangel(Rect rect, Color color)
    {
        if (UIRoot.list == null || UIRoot.list.Count < 1)
        {
            return;
        }
        UIRoot root = UIRoot.list[0];
        Gizmos.matrix = root.transform.localToWorldMatrix;
        Gizmos.color = color;

        float xmin = rect.xMin;
        float xmax = rect.xMax;
        float ymin = rect.yMin;
        float ymax = rect.yMax;

        Vector3 pos_min = new Vector3(xmin, ymin);
        Vector3 pos_max = new Vector3(xmax, ymin);
        Vector3 pos_mix = new Vector3(xmin, ymax);
        Vector3 pos_may = new Vector3(xmax, ymax);
        Gizmos.DrawLine(pos_min, pos_max);
        Gizmos.DrawLine(pos_max, pos_may);
        Gizmos.DrawLine(pos_mix, pos_may);
        Gizmos.DrawLine(pos_min, pos_mix);
    }
    /// <summary>
    /// Terrain and resource layers in creation order; GetLayer indexes into this list.
    /// </summary>
    private System.Collections.Generic.List<UnityEngine.GameObject> layers = new System.Collections.Generic.List<UnityEngine.GameObject>();
    private System.Collections.Generic.Dictionary<string, UnityEngine.GameObject> customLayers = new System.Collections.Generic.Dictionary<string, UnityEngine.GameObject>();
    /// <summary>
    /// Terrain-layer slots first (left null by MapInit), then the fog texture last.
    /// </summary>
    private System.Collections.Generic.List<Texture2D> layerTextures = new System.Collections.Generic.List<Texture2D>();
    public UnityEngine.Vector3 initPos = UnityEngine.Vector3.zero;

    public System.Collections.Generic.List<UInt16> visibleAreas = new System.Collections.Generic.List<UInt16>();
    public System.Collections.Generic.List<UInt16> fogAreas = new System.Collections.Generic.List<UInt16>();
    public System.Collections.Generic.List<UInt16> fogAreas2 = new System.Collections.Generic.List<UInt16>();

    /// <summary>
    /// Queued jump waypoints with snap flags at the same index. Entries are always added and
    /// removed in pairs.
    /// </summary>
    private System.Collections.Generic.List<Vector3> m_JumpPoints = new System.Collections.Generic.List<Vector3>();
    private System.Collections.Generic.List<bool> m_JumpTags = new System.Collections.Generic.List<bool>();
    /// <summary>
    /// Jumps longer than this many world units use waypoints; shorter ones snap.
    /// </summary>
    private float jumpStep = 3f;
    private System.Collections.Generic.Dictionary<int, bool> connect = new System.Collections.Generic.Dictionary<int, bool>();
    
    private UnityEngine.Color halffogCol = new UnityEngine.Color(0.4f, 1f, 1f, 1f);

    /// <summary>
    /// Cache for GetCustomResAtlas, keyed by asset path.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, UIAtlas> customResAtlasMap = new System.Collections.Generic.Dictionary<string, UIAtlas>();
    /// <summary>
    /// Running total of edge-pan steps, used only for the keyboard-mode position report.
    /// </summary>
    Vector3 tempPos;

    /// <summary>
    /// Turns input into camera motion and callbacks. Screen-edge panning applies only in keyboard
    /// mode. Press, drag and release track the camera centre in data coordinates, report drags and
    /// rests, and tell clicks apart from drags on release. Finger dragging pans the camera while
    /// AllowPan is on.
    /// </summary>
    void UpdateControl()
    {
        if (mCamera == null || !mCamera.enabled)
        {
            return;
        }
        if (mRtsMouse != null)
        {
            float screen_width = Screen.width, screen_height = Screen.height;
            // The pointer within 50 pixels of a screen edge pans by 0.1 × ShowFps.MouseSpeed per
            // frame along that axis.
            float screen_edge = 50;
            Vector3 tempPan = Vector3.zero;
            if (Input.mousePosition.x < screen_edge)
            {
                tempPan += new Vector3(-0.1f * ShowFps.MouseSpeed, 0, 0);
            }
            else if (Input.mousePosition.x > screen_width - screen_edge)
            {
                tempPan += new Vector3(0.1f * ShowFps.MouseSpeed, 0, 0);
            }
            if (Input.mousePosition.y < screen_edge)
            {
                tempPan += new Vector3(0, -0.1f * ShowFps.MouseSpeed, 0);
            }
            else if (Input.mousePosition.y > screen_height - screen_edge)
            {
                tempPan += new Vector3(0, 0.1f * ShowFps.MouseSpeed, 0);
            }

            // This total grows even outside keyboard mode, though only keyboard mode reads and
            // resets it.
            tempPos += tempPan;
            if (ShowFps.KeyBoard)
            {
                // When the total passes 5 on either axis it resets, and the handler gets the tile
                // under the camera centre.
                if (Math.Abs(tempPos.x) > 5 || Math.Abs(tempPos.y) > 5)
                {
                    tempPos = Vector3.zero;
                    if (null != OnUpdatePositionHandler)
                    {
                        camCenterUIPos = WorldPos2UIPos(camCenterWorldPos);
                                int tileX = 0;
                        int tileY = 0;
                        GetTileCoordByUIPos(camCenterUIPos.x, camCenterUIPos.y, ref tileX, ref tileY);
                        Tile tile = Tile.Get(tileX, tileY);
                        OnUpdatePositionHandler(tile);
                    }

                }

                if (mRtsMouse.AllowPan)
                {
                    mRtsCamera.AddToPosition(tempPan.x, tempPan.y, 0);
                    if (mRtsMouse.PanBreaksFollow)
                    {

                        if (Mathf.Abs(tempPan.x) > 0.001f || Mathf.Abs(tempPan.y) > 0.001f)
                        {
                            mRtsCamera.EndFollow();
                        }
                    }
                }
            }

            // Presses over UI elements are ignored, so they never start a map drag.
            if (Input.GetMouseButtonDown(0)
            || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began))
            {
                if (EventSystem.current != null && !EventSystem.current.IsPointerOverGameObject())
                {
                    camCenterUIPos = WorldPos2UIPos(camCenterWorldPos);
                    int dataX = 0;
                    int dataY = 0;
                    GetDataCoordByUIPos(
                        (int)camCenterUIPos.x, (int)camCenterUIPos.y,
                        ref dataX, ref dataY);
                    // The centre's data coordinates at press time are the baseline for drag
                    // reports.
                    mPrevMovingQueryTilePos = new Vector3(dataX, dataY);
                    clickDownPos = Input.mousePosition;
                    downPos = Input.mousePosition;
                    movingState = true;
                }
            }

            // While dragging, camera-centre samples from consecutive frames decide between a move
            // report and a rest report.
            if (Input.GetMouseButton(0)
            || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved))
            {
                if (movingState)
                {
                    mPrevCamCenterWorldPos = mCurrentCamCenterWorldPos;
                    mCurrentCamCenterWorldPos = camCenterWorldPos;
                    camCenterUIPos = WorldPos2UIPos(camCenterWorldPos);
                    int dataX = 0;
                    int dataY = 0;
                    GetDataCoordByUIPos(
                        (int)camCenterUIPos.x, (int)camCenterUIPos.y,
                        ref dataX, ref dataY);
                    mMovingQueryPos = new Vector3(dataX, dataY);
                    // A move over 10 tiles from the last report, e.g. from (100, 100) to (108,
                    // 107) at about 10.6, reports the new spot. The baseline only moves when a
                    // handler is set.
                    if ((mMovingQueryPos - mPrevMovingQueryTilePos).magnitude > 10.0f)
                    {
                        if (null != SetMouseMovingHandler)
                        {
                            mPrevMovingQueryTilePos = new Vector3(dataX, dataY);
                            SetMouseMovingHandler(dataX, dataY);
                        }
                    }
                    else if (mPrevCamCenterWorldPos == mCurrentCamCenterWorldPos)
                    {
                        // A centre that stayed still for over 0.3 seconds reports a rest, and only
                        // when the tile differs from the last one reported.
                        mPrevMouseNotMoveTime += Time.deltaTime;
                        if (mPrevMouseNotMoveTime > 0.3f && null != SetMouseStopMovingHandler)
                        {
                            mPrevMouseNotMoveTime = 0.0f;
                            if (mPrevMovingQueryTilePos.x != dataX || mPrevMovingQueryTilePos.y != dataY)
                            {
                                mPrevMovingQueryTilePos = new Vector3(dataX, dataY);
                                SetMouseStopMovingHandler(dataX, dataY);
                            }
                        }
                    }

                    // Any camera motion restarts the stillness timer.
                    if (mPrevCamCenterWorldPos != mCurrentCamCenterWorldPos)
                    {
                        mPrevMouseNotMoveTime = 0;
                    }
                }
            }

            // Releases over UI elements are ignored.
            if (Input.GetMouseButtonUp(0)
            || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                if (EventSystem.current != null && !EventSystem.current.IsPointerOverGameObject())
                {
                    downPos = Input.mousePosition;
                    upPos = Input.mousePosition;
                    clickUpPos = Input.mousePosition;
                    movingState = false;
                    // A release within 1 pixel of the press counts as a click. A release more than
                    // 10 pixels away on either axis counts as a drag. Anything in between triggers
                    // no callback.
                    if (Math.Abs(clickUpPos.x - clickDownPos.x) < 1 && Math.Abs(clickUpPos.y - clickDownPos.y) < 1)
                    {
                        GameObject retObj = this.DoneTouchPanelRayCastReturnObj(Input.mousePosition.x, Input.mousePosition.y);
                        if (retObj != null)
                        {
                            bool eventConsume = false;
                            if (null != SetOnClickMarchArmyHandler)
                            {
                                // A March-layer object under the click is offered first. A true
                                // return ends input handling for this frame, so there is no tile
                                // click and no drag pan.
                                eventConsume = SetOnClickMarchArmyHandler(retObj);
                            }
                            if (eventConsume)
                            {
                                return;
                            }

                        }
                        // The tile click uses the tile under the pointer, not the camera centre.
                        int tileX = 0;
                        int tileY = 0;
                        Vector3 postion = DoneTouchPanelRayCast(Input.mousePosition.x, Input.mousePosition.y);
                        Vector3 UIPos = WorldPos2UIPos(postion);
                        GetTileCoordByUIPos(UIPos.x, UIPos.y, ref tileX, ref tileY);
                        var tile = Tile.Get(tileX, tileY);
                        if (tile != null)
                        {
                            if (null != SetOnClickTileHandler)
                            {
                                try
                                {
                                    SetOnClickTileHandler(tile);
                                }
                                catch (System.Exception exp)
                                {
                                    LogHelper.LogWarning(new object[] { "Invoke SetOnClickTileHandler callback error, info ", exp.ToString() });
                                }

                            }
                        }
                    }
                    else
                    {
                        // A drag release reports the tile under the camera centre to the
                        // mouse-over handler.
                        if (Math.Abs(clickUpPos.x - clickDownPos.x) > 10 || Math.Abs(clickUpPos.y - clickDownPos.y) > 10)
                        {
                            if (null != SetMouseOverHandler)
                            {
                                camCenterUIPos = WorldPos2UIPos(camCenterWorldPos);
                                int tileX = 0;
                                int tileY = 0;
                                GetTileCoordByUIPos(camCenterUIPos.x, camCenterUIPos.y, ref tileX, ref tileY);
                                Tile tile = Tile.Get(tileX, tileY);
                                SetMouseOverHandler(tile);
                            }
                        }
                    }
                }
            }
            // With panning off, the press and release handling above still runs, but drags do not
            // move the camera.
            if (!mRtsMouse.AllowPan)
            {
                return;
            }

            if (Input.GetMouseButton(0)
            || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved))
            {
                if (EventSystem.current != null && !EventSystem.current.IsPointerOverGameObject())
                {
                    if (movingState)
                    {
                        upPos = Input.mousePosition;
                        // Incremental pan opposite to the finger, so the map follows it: a
                        // 100-pixel drag to the right moves the camera by −0.5.
                        Vector3 pan = (downPos - upPos) * 0.005f;
                        if (mRtsMouse.AllowPan)
                        {
                            mRtsCamera.AddToPosition(pan.x, pan.y, 0);
                            if (mRtsMouse.PanBreaksFollow)
                            {

                                if (Mathf.Abs(pan.x) > 0.001f || Mathf.Abs(pan.y) > 0.001f)
                                {
                                    mRtsCamera.EndFollow();
                                }
                            }
                        }
                        // The press position is reset every frame, so each pan covers only this
                        // frame's pointer motion.
                        downPos = Input.mousePosition;
                        if (null != SetMousePostionHandler)
                        {
                            try
                            {
                                SetMousePostionHandler();
                            }
                            catch (System.Exception exp)
                            {
                                Debug.Log(string.Format("Invoke SetMousePostionHandler callback error, info {0}", exp.ToString()));
                            }
                        }

                    }
                }
            }
        }
    }

}
