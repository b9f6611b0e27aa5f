/*
 * Represents one marching army on the world map. It builds the scene objects: a root, a "follow"
 * child that carries a collider and a smoke effect, a boat, a soldier formation and an optional
 * special soldier. It then moves the follow object along the server's waypoints (paths, with
 * matching data.times) as a chain of WorldMarchPaths tweens, one per segment. Each segment's
 * update event pushes the position into the state machine and the path line; its finish event asks
 * GetNextPosition for the next segment, or raises March_Destroy at the end. A Create overload must
 * run before Begin, Rebegin or UpdateMarchTween, because they need data, follow and fsmMgr.
 * pathIndex is the state they share, and Destroy tears everything down.
 */
using System;
using System.Collections.Generic;
using Civilization;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Tools;
using Civilization.Launch.Utils.Character;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using UnityEngine;
using static Civilization.Launch.Define.GameDefine;

namespace Civilization.GameLogic.Scene.World
{
    public class MarchObject : ArmyObject
    {
        /// <summary>
        /// Server timestamp at which the fade-out starts. The fade handler does nothing while this
        /// is 0 or still in the future; the full Create resets it to 0.
        /// </summary>
        public long DelayDestroyTimeStamp;
        /// <summary>
        /// Name of the repeating fade timer. The full Create makes it per army from data.uniqueId,
        /// so two marches never share a timer unless they share an id.
        /// </summary>
        public string mDelayDestroyCrossFadeTimer = string.Empty;

        /// <summary>
        /// Cached from the path object through the path setter; SetPathFactor writes the travelled
        /// fraction into its percent.
        /// </summary>
        private PathLine m_pathLine;
        private UnityEngine.GameObject mPathObject;
        private UnityEngine.SphereCollider box;
        /// <summary>
        /// Set to true by TransformModel when the march is over water and switches to the boat.
        /// </summary>
        private bool transformModel;
        /// <summary>
        /// Index in paths and data.times of the waypoint the current tween is heading for.
        /// GetStartPosition leaves it at the segment's end index, GetNextPosition advances it by
        /// one per segment, and GetUpdatePosition reads the segment pathIndex-1 → pathIndex.
        /// </summary>
        private int pathIndex;
        /// <summary>
        /// Filled from the march-flag style config in CreateSPSoldier; it stays zero if no config
        /// entry is found.
        /// </summary>
        public Vector3 LandShowOffset = Vector3.zero;
        /// <summary>
        /// Tween for the current path segment. Begin and UpdateMarchTween destroy it before
        /// replacing it; Destroy ends it.
        /// </summary>
        private WorldMarchPaths m_marchArmyTween;

        private const float Scale_Value = 0.7f;
        /// <summary>
        /// Scale given to every soldier and special soldier: (300, 600, 300) × 0.7 = (210, 420,
        /// 210).
        /// </summary>
        private readonly UnityEngine.Vector3 Scale = new UnityEngine.Vector3(300, 600, 300) * Scale_Value;
        private const float DEFAULT_SPEED = 2f;

        /// <summary>
        /// 45° roll about Z, set as localRotation on every soldier created here.
        /// </summary>
        private UnityEngine.Quaternion rotation = UnityEngine.Quaternion.Euler(0, 0, 45);
        /// <summary>
        /// Public so a caller can set it before the smoke asset finishes loading;
        /// OnLoadSmokeComplete applies it as the smoke's local rotation.
        /// </summary>
        public UnityEngine.Quaternion smokeAngle = UnityEngine.Quaternion.identity;
        private bool _attackState = false;
        private bool isEnemy;
      
        /// <summary>
        /// Preview-layout spacings are given in units of 1/450. For example Spacing_x = 40/450 ≈
        /// 0.089, Spacing_y = 45/450 = 0.1, and each unit width = 70/450 ≈ 0.156.
        /// </summary>
        private const float Spacing_Scale = 450f;
        private const float Spacing_x = 40 / Spacing_Scale;
        private const float Spacing_y = 45 / Spacing_Scale;
        private const float RiderWidth = 70 / Spacing_Scale;
        private const float ArcherWidth = 70 / Spacing_Scale;
        private const float FootManWidth = 70 / Spacing_Scale;
        private const float SPWidth = 230 / Spacing_Scale;

        /// <summary>
        /// Soldiers per column in the preview layout built by CreateSoldier(..., Direction, bSelf,
        /// ...).
        /// </summary>
        private const int FOOTMAN_COUNT = 4;
        private const int ARCHER_COUNT = 4;
        private const int RIDER_COUNT = 3;
        /// <summary>
        /// Running count of soldier controllers created; the full Create resets it to 0 and each
        /// creation path adds one per soldier.
        /// </summary>
        private int SoldierCount;

        public const float ColLen = 0.85f;	  //vertical 
        public const float LineLen = 0.7f;    //Horizontal 

        /// <summary>
        /// Cell sizes for the win/fail layouts: BigCol = ColLen/4, SmallCol = ColLen/7 (0.85/7 ≈
        /// 0.1214), BigLine = LineLen/2, SmallLine = LineLen/2.6 (≈ 0.2692).
        /// </summary>
        public const float BigCol = 0.2125f;
        public const float SmallCol = 0.12142857f;
        public const float BigLine = 0.35f;
        public const float SmallLine = 0.26923078f;

        private const int SMALL_SPACE__SP = 3;
        private const int BIG__SPACE_SP = 2;
        /// <summary>
        /// Soldiers per column in CreateSoldier: seven for footmen, archers and lancers, four for
        /// riders.
        /// </summary>
        private const int SMALL_SOLDIER_COUNT = 7;
        private const int BIG_SOLDIER_COUNT = 4;

        /// <summary>
        /// Result of GetNextPosition. OnMarchArmyTweenFinished acts only on Sucess (start the next
        /// tween) and FinishedMoving (send March_Destroy); the other two values start no new tween,
        /// so the army stays where the last one ended.
        /// </summary>
        private enum GetNextPosType
        {
            Sucess,
            FinishedMoving,
            CantGetNextTime,
            CantGetNextPoint,
        }
        /// <summary>
        /// Built by CreateFSM with the move, attack, boat-attack, boat-move and idle states. Play
        /// switches it to idle with the segment endpoints, and UpdataArmyState feeds it every tween
        /// tick.
        /// </summary>
        private MarchFSMMgr fsmMgr;
        public int mMarchType;//行军styleId
        public int mMarchLv;//行军styleLevel

        #region Setting
        public UnityEngine.GameObject gameObject { get; private set; }
        /// <summary>
        /// Assigning null is ignored, so the previous path object and its PathLine stay in place. A
        /// non-null value also re-reads the PathLine component, which may itself be null.
        /// </summary>
        public UnityEngine.GameObject path
        {
            get
            {
                return mPathObject;
            }
            set
            {
                if (value != null)
                {
                    mPathObject = value;
                    m_pathLine = mPathObject.GetComponent<PathLine>();
                }
            }
        }
        public UnityEngine.GameObject follow { get; private set; }
        /// <summary>
        /// Proxy for follow's localPosition, in the same UI space as paths. It reads Vector3.zero
        /// when follow is missing, and Distance and GetUpdatePosition take zero to mean "not placed
        /// yet".
        /// </summary>
        public UnityEngine.Vector3 position 
        { 
            get 
            { 
                if (follow != null)
                    return follow.transform.localPosition; 
                return Vector3.zero; 
            } 
            set 
            { 
                if (follow != null)
                    follow.transform.localPosition = value; 
            } 
        }
        public UnityEngine.Vector3 WorldPos { get; private set; }
        /// <summary>
        /// Converts WorldPos to UI coordinates, truncates them to int and asks the tile map for
        /// data coordinates. z is always 0.
        /// </summary>
        public UnityEngine.Vector3 TilePos
        {
            get
            {
                var uiPos = WorldMapManager.Instance.TileMap.WorldPos2UIPos(WorldPos);
                int tx = 0;
                int ty = 0;
                WorldMapManager.Instance.TileMap.GetDataCoordByUIPos((int)uiPos.x, (int)uiPos.y, ref tx, ref ty);
                return new Vector3(tx, ty);
            }
        }
        public MarchInfo data { get; private set; }
        public Vector3[] m_paths { get; private set; }
        public Vector3 m_startPos { get; private set; }
        public Vector3 m_endPos { get; private set; }
        /// <summary>
        /// The start and end positions are updated only for arrays of two or more points. A
        /// one-point array is stored but leaves the previous m_startPos and m_endPos in place, and
        /// null is logged and ignored.
        /// </summary>
        public Vector3[] paths
        {
            get { return m_paths; }
            set
            {
                if (value != null)
                {
                    m_paths = value;
                    if (m_paths.Length > 1)
                    {
                        m_startPos = m_paths[0];
                        m_endPos = m_paths[m_paths.Length - 1];
                    }
                }
                else
                {
                    LogHelper.LogWarning("MarchObject::Paths set is null.");
                }
            }
        }

        /// <summary>
        /// Straight-line distance from the current position to the last waypoint, not the remaining
        /// length along the path. It is 0 when there are no paths or the position is still zero.
        /// </summary>
        public float Distance
        {
            get
            {
                if (paths == null || paths.Length == 0 || position == UnityEngine.Vector3.zero)
                {
                    return 0;
                }
                return (paths[paths.Length - 1] - position).magnitude;
            }
        }
        public uint tileId { get; private set; }
        public bool needAttackAnim { get; set; }
        public BoatController boatController { get; private set; }
        public List<MapArmyController> armyControllers { get; private set; }
        public MapArmyController spControllers { get; private set; }

        public MarchAttackManager marchAttack { get; private set; } 
        /// <summary>
        /// While attacking, the follow object's sphere collider is turned off, and it is turned
        /// back on otherwise. If no collider exists yet, only the flag changes.
        /// </summary>
        public bool attackState
        {
            get
            {
                return _attackState;
            }
            set
            {
                if (box != null)
                {
                    if (value == true)
                        box.enabled = false;
                    else
                        box.enabled = true;
                }
                _attackState = value;
            }
        }
        
        

        public UnityEngine.GameObject mSmokeObje { get; private set; }
        #endregion

        #region Public Functions
        /// <summary>
        /// Light overload: it uses the parent's own GameObject as the root instead of creating one,
        /// and builds no boat or formation. It only creates follow, loads the smoke and sets up the
        /// state machine, and marchAttack is a fresh manager rather than a shared one.
        /// </summary>
        public void Create(MarchInfo data, UnityEngine.Transform parent, uint tileId)
        {
            this.WorldPos = UnityEngine.Vector3.zero;
            this.tileId = tileId;
            this.data = data;
            marchAttack = new MarchAttackManager();
            gameObject = parent.gameObject;

            // follow is the object every movement tween moves. Its sphere collider (radius 150)
            // sits on the "March" layer.
            follow = new UnityEngine.GameObject("follow");
            follow.transform.SetParent(gameObject.transform, false);
            box = follow.AddComponent<UnityEngine.SphereCollider>();
            box.radius = 150;
            follow.layer = UnityEngine.LayerMask.NameToLayer("March");

            // The smoke loads asynchronously. If follow is gone by the time it arrives,
            // OnLoadSmokeComplete drops it.
            Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.EffectsUIPath, "Effect_Army_OnRoad2_1"), OnLoadSmokeComplete);


            CreateFSM();
        }
        private void CreateFSM()
        {
            // Each state gets this object, so states can reach the controllers, data and attack
            // manager.
            MarchArmyMoveState _moveState = new MarchArmyMoveState(this);
            MarchArmyAttackState _attackState = new MarchArmyAttackState(this);
            MarchBoatAttackState _boatAttackState = new MarchBoatAttackState(this);
            MarchBoatMoveState _boatMoveState = new MarchBoatMoveState(this);
            MarchArmyIdleState _idleState = new MarchArmyIdleState(this);
            //行军状态机
            this.fsmMgr = new MarchFSMMgr();
            this.fsmMgr.AddState(_moveState);
            this.fsmMgr.AddState(_attackState);
            this.fsmMgr.AddState(_boatAttackState);
            this.fsmMgr.AddState(_boatMoveState);
            this.fsmMgr.AddState(_idleState);
        }
        /// <summary>
        /// Full overload used for real marches. A null MarchInfo returns at once and leaves every
        /// field unset, so later calls like Begin would find no follow or state machine.
        /// </summary>
        public void Create(MarchInfo data, MarchAttackManager marchAttack, UnityEngine.Transform parent, uint tileId)
        {
            if (data == null)
            {
                return;
            }
            this.DelayDestroyTimeStamp = 0L;
            // A leftover fade timer with the same per-army name is removed, so a fade started for
            // an earlier march with this id can't act on the new objects.
            this.mDelayDestroyCrossFadeTimer = API.StringHelper.StringBuilder("mDelayDestroyCrossFadeTimer", data.uniqueId);
            if (Helper.Timer.IsHaveTimer(this.mDelayDestroyCrossFadeTimer))
            {
                Helper.Timer.DestroyTimer(this.mDelayDestroyCrossFadeTimer);
            }
          
            this.tileId = tileId;
            this.data = data;
            this.marchAttack = marchAttack;
            // Every soldier controller receives !isEnemy as its first argument, so this relation
            // decides how the whole formation is built.
            isEnemy = data.relation == MarchInfo.Relation.REL_TYPE_ENEMY;
            mMarchType = data.marchStyleID;
            mMarchLv = data.marchStyleLv;

            attackState = false;
            // The root object is first named with playerId, then renamed with data.key.
            gameObject = new UnityEngine.GameObject(data.playerId);
            gameObject.name = data.key;
            gameObject.transform.SetParent(parent);
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localRotation = Quaternion.identity;

            follow = new UnityEngine.GameObject("follow");
            follow.transform.SetParent(gameObject.transform, false);
            box = follow.AddComponent<UnityEngine.SphereCollider>();
            box.radius = 150;
            follow.layer = UnityEngine.LayerMask.NameToLayer("March");

            // Only storm and sweep marches play the arrival attack animation.
            needAttackAnim = data.eventType == MarchType.PURPOSE_TYPE_STORM || data.eventType == MarchType.PURPOSE_TYPE_SWEEP;

            // Must be reset before the formation builders below add to it.
            SoldierCount = 0;
            
            // A boat is always built at the root with the march's boat style and level.
            // TransformModel shows it once the army reaches water.
            boatController = new BoatController(gameObject, Vector3.zero, data.boatStyle, data.boatLv, "Lower");
            boatController.Init();
            boatController.SetAlpha(1f);
            boatController.attackManager = marchAttack;


            // Defaults to the European style. It becomes false only when the style config for the
            // local player's MarchStyle (API.Role, not this march's style) has ContinentStyle
            // other than 0.
            bool bEuroStyle = true;
            var styleConfSerializer = API.Serial.GetXmlSerializer<StyleConfSerializer>(string.Empty);
            if (styleConfSerializer != null)
            {
                StyleConfInfo confInfo = styleConfSerializer.GetDataByID(API.Role.MarchStyle);
                if (confInfo != null)
                {
                    bEuroStyle = confInfo.ContinentStyle == 0 ? true : false;
                }
            }

            // A failed march gets the small one-soldier-per-type formation and no smoke; any other
            // result gets the column formation plus the smoke effect. Both are skipped when
            // soldierTypes is null.
            if (data.fightResult == FightResultType.Failure)
            {
                if (data.soldierTypes != null)
                    CreateFormationFail(gameObject, data.soldierTypes, bEuroStyle);
            }
            else 
            {
                if (data.soldierTypes != null)
                {
                    CreateFormationWin(gameObject, data.soldierTypes, bEuroStyle);

                    Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.EffectsUIPath, "Effect_Army_OnRoad2_1"), OnLoadSmokeComplete);
                }
            }
            // The state machine is built last, after the controllers it drives exist.
            CreateFSM();
        }

        void OnLoadSmokeComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            // The follow check covers a load that finishes after Destroy. The smoke's local scale
            // ends up 0.7 × 0.7 = 0.49.
            if (oAsset != null&&follow!=null)
            {
                mSmokeObje = Helper.Asset.Instantiate(oAsset) as UnityEngine.GameObject;
                mSmokeObje.transform.SetParent(this.follow.transform, false);
                mSmokeObje.transform.localPosition = Vector3.zero;
                mSmokeObje.transform.localScale = Vector3.one * Scale_Value  * 0.7f;
                mSmokeObje.transform.localRotation = smokeAngle;
            }
        }
        /// <summary>
        /// Adopts new server data and restarts movement from the point the server time implies.
        /// pathIndex must be zeroed first because GetStartPosition counts it up from there.
        /// </summary>
        public void Rebegin(MarchInfo marchInfo)
        {
            data = marchInfo;
            UnityEngine.Vector3 from = Vector3.zero;
            UnityEngine.Vector3 to = Vector3.zero;
            float duration = 0;
            pathIndex = 0;
            if (GetStartPosition(ref from, ref to, ref duration))
            {
                // Play runs before the tween exists, so the state machine faces the new segment
                // before the first update tick.
                Play(from, to);
                if (follow != null)
                {
                    m_marchArmyTween = WorldMarchPaths.Begin(follow, duration, from, to);
                    if (m_marchArmyTween != null)
                    {
                        m_marchArmyTween.enabled = true;
                        m_marchArmyTween.AddEventListener(DispatchEventDefine.WorldMarchPathsEvent_Finished, OnMarchArmyTweenFinished);
                        m_marchArmyTween.AddEventListener(DispatchEventDefine.WorldMarchPathsEvent_Update, OnMarchArmyTweenUpdate);
                    }
                }
                else
                {
                    // The failure cases are only logged; no tween is started, so the army stays
                    // where it is.
                    LogHelper.LogError( API.StringHelper.StringBuilder( "GetUpdatePosition currentPos = " , from , " to = " , to , " duration = " , duration , " index = " , pathIndex , " follow is null." ,"PlayerUID: ",marchInfo.playerId,"  ArmyID: ",marchInfo.uniqueId));
                }
            }
            else
            {
                LogHelper.LogError(API.StringHelper.StringBuilder("MarchObject Rebegin() cant GetStartPosition， so query MarchData again.   PlayerUID: ", marchInfo.playerId, "  ArmyID: ", marchInfo.uniqueId));
            }
        }

        /// <summary>
        /// Starts movement from the current server time. It needs paths already set, and it
        /// destroys any earlier tween before creating the next so that two tweens never drive
        /// follow at once.
        /// </summary>
        public void Begin()
        {
            pathIndex = 0;
            long serverTime = API.GameTime.GetServerTimestamp;

            if (paths != null)
            {
                UnityEngine.Vector3 from = Vector3.zero;
                UnityEngine.Vector3 to = Vector3.zero;
                float duration = 0;
                if (GetStartPosition(ref from, ref to, ref duration))
                {
                    Play(from, to);
                    if (m_marchArmyTween != null)
                    {
                        m_marchArmyTween.Destroy();
                    }
                    // The tween moves follow from `from` to `to` over `duration`. Its Update event
                    // drives the army state and its Finished event chains to the next segment.
                    m_marchArmyTween = WorldMarchPaths.Begin(follow, duration, from, to);
                    if (m_marchArmyTween != null)
                    {
                        m_marchArmyTween.AddEventListener(DispatchEventDefine.WorldMarchPathsEvent_Finished, OnMarchArmyTweenFinished);
                        m_marchArmyTween.AddEventListener(DispatchEventDefine.WorldMarchPathsEvent_Update, OnMarchArmyTweenUpdate);
                    }
                }
                else
                {
                    LogHelper.LogWarning("MarchObject::Begin GetStartPosition Failed. So destroying ");
                }
            }
            else
            {
                LogHelper.LogWarning("MarchObject::Begin Path cannot be empty ! So destroying");
            }
        }

        /// <summary>
        /// Only leaves an army or boat attack state; any other state is kept. Idle is entered with
        /// no endpoint arguments.
        /// </summary>
        public void StopAttack()
        {
            if (fsmMgr != null)
            {
                if (fsmMgr.CurrentStateType == MarchFSMType.ARMY_ATTACK || fsmMgr.CurrentStateType == MarchFSMType.BOAT_ATTACK)
                {
                    fsmMgr.TranslateState(MarchFSMType.ARMY_IDLE, null);
                }
            }
        }

        
        /// <summary>
        /// Returns null when there is no data, no ArmyInfoService, or no army with this uniqueId.
        /// </summary>
        private ArmyInfo GetArmyInfo()
        {
            if (data != null)
            {
                var service = API.DataService.Get<ArmyInfoService>();
                if (service != null)
                {
                    var armyInfo = service.GetArmyInfoByUID(data.uniqueId);
                    return armyInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Predicts the total march time. speed comes from the army info when it is known;
        /// otherwise it is the first segment's distance over its time, scaled by 263. passTime is
        /// the time elapsed since the first waypoint's time. The result subtracts 2.5 per
        /// intermediate waypoint, truncated: five points give 2.5 × 3 = 7.5 → 7.
        /// </summary>
        public long CalculateArmyPredictTime(out float passTime)
        {
            float speed = 0;
            passTime = 0;
            var armyInfo = GetArmyInfo();
            if (armyInfo != null)
            {
                speed = armyInfo.Speed;
            }
            else
            {
                float fDistance = UnityEngine.Vector2.Distance(data.points[0], data.points[1]);
                float time = data.times[1] - data.times[0];

                speed = ((float)fDistance / time) * 263f;
            }

            Vector2[] p = new Vector2[data.points.Length];
            for (int i = 0; i < paths.Length; i++)
            {
                p[i] = data.points[i];
            }
            long nowTime = API.GameTime.GetServerTimestamp;
            long startTime = data.times[0];
            passTime = (int)nowTime - (int)startTime;
            return API.UITools.GetMarchTimeBySpeedAndPaths(p, speed) - (int)(2.5f * (p.Length -2));
        }

        /// <summary>
        /// Fraction of the total path length (x/y distance only) covered at the current server
        /// time. It is 1 once the last time has passed and 0 before the first. Inside a segment,
        /// the travelled part is linear in time and is added to the full length of the earlier
        /// segments. Example: points (0,0), (10,0), (10,10), times 0, 10, 30, now 20 → segment 1,
        /// 10 of 20 s → 5 + 10 = 15 of 20 = 0.75.
        /// </summary>
        public float GetPercent()
        {
            var time = this.data.times;
            var log_time = API.GameTime.GetDoubleServerTimestamp;
            if (log_time >= time[time.Count-1])
            {
                return 1;
            }
            int i = 0;
            double current = 0;
            double total = 0;
            long f;
            long t;
            for (i = 0; i < time.Count - 1; i++)
            {
                f = time[i];
                t = time[i + 1];
                if (log_time >= f && log_time <= t)
                {
                    Vector3 from = this.paths[i];
                    Vector3 to = this.paths[i + 1];
                    double d_log = (int)log_time - (int)f;//已经走的时间
                    float distace = UnityEngine.Vector2.Distance(from, to);
                    float speed = distace / (t - f);//速度
                    current = speed * d_log;//当前时间的已经走的长度
                    for (int j = 0; j < i; j++)
                    {
                        current += UnityEngine.Vector2.Distance(this.paths[j], this.paths[j + 1]);
                    }
                }
            }
            
            // The total runs over every segment. An empty or single-point path makes it 0.
            for (i = 0; i < paths.Length-1; i++)
            {
                total += UnityEngine.Vector2.Distance(this.paths[i], this.paths[i+1]);
            }
            return (float)(current / total);
        }
        #region PrivateFunctions
        /// <summary>
        /// Finds the segment to play first and returns its start point, end point and remaining
        /// duration. Callers must zero pathIndex first, because it is incremented once per segment
        /// checked and ends on the segment's end index.
        /// </summary>
        private bool GetStartPosition(ref UnityEngine.Vector3 from, ref UnityEngine.Vector3 to, ref float duration)
        {
            long serverTime = API.GameTime.GetServerTimestamp;
            int time = (int)(serverTime - data.startTime); 
            var times = data.times;
            int from_idx = 0;
            int to_idx = 0;
            long from_time = 0;
            long to_time = 0;
            // The march has started. The segment whose [from_time, to_time) range contains the
            // server time is found, and its start point is moved forward by speed × elapsed.
            // Example: times 100, 160, points (0,0) to (60,0), now 130 → speed 1, 30 units
            // travelled, duration 160 − 130 = 30.
            if (time > 0)
            {
                for (from_idx = 0; from_idx < times.Count; from_idx++)
                {
                    pathIndex++;
                    to_idx = from_idx + 1;
                    if (to_idx < times.Count)
                    {
                        from_time = times[from_idx];
                        to_time = times[to_idx];
                        if (serverTime >= from_time && serverTime < to_time)
                        {
                            from = paths[from_idx];
                            to = paths[to_idx];
                            int d_log = (int)serverTime - (int)from_time;
                            float distace = UnityEngine.Vector2.Distance(from, to);
                            float speed = distace / (to_time - from_time);
                            float now = speed * d_log;
                            from = MathTools.GetBetweenPoint(from, to, now);
                            duration = to_time - (from_time + d_log);
                            return true;
                        }
                    }
                }
                // The server time is outside every segment, for example past the last time, so the
                // caller gets nothing to play.
                return false;
            }
            else
            {
                // The march has not started yet, so the whole first segment is played with its
                // full duration. The method still returns true with zero vectors when there are
                // fewer than two points or times.
                from_idx = 0;
                to_idx = from_idx + 1;
                if (to_idx < times.Count && to_idx < paths.Length)
                {
                    from = paths[from_idx];
                    to = paths[to_idx];
                    from_time = times[from_idx];
                    to_time = times[to_idx];
                    duration = to_time - from_time;
                    pathIndex++;
                }
                return true;
            }
        }
        /// <summary>
        /// Gives the next segment once a tween finishes. When the server sent fewer times than
        /// waypoints, the missing times are first computed and appended to data.times, which
        /// changes the shared MarchInfo.
        /// </summary>
        private GetNextPosType GetNextPosition(ref UnityEngine.Vector3 from, ref UnityEngine.Vector3 to, ref float fromTime, ref float toTime, ref float duration)
        {
            if(data == null)
            {
                return GetNextPosType.CantGetNextPoint;
            }
            
            long serverTime = API.GameTime.GetServerTimestamp;
            int from_idx = pathIndex;
            int to_idx = pathIndex + 1;
            // Missing times are produced one waypoint at a time. Each is the march time between
            // the tile coordinates of two neighbouring waypoints at data.moveSpeed, added up from
            // the last known time. Example: 3 times, to_idx 3 → one time appended: times[2] +
            // time(waypoint 2 → 3).
            if (to_idx > 0 && data.times.Count > 0 && to_idx < paths.Length && to_idx >= data.times.Count)
            {
                //计算缺少的数据
                List<IntVector2> v2List = new List<IntVector2>();
                long start2 = data.times[data.times.Count - 1];
                long preTime = 0;
                for (int i = data.times.Count; i <= to_idx && i < data.points.Length; ++i)
                {
                    v2List.Clear();
                    var tile1 = WorldMapManager.Instance.TileMap.UIPosToWorldPos(paths[i - 1]);
                    var tile2 = WorldMapManager.Instance.TileMap.UIPosToWorldPos(paths[i]);

                    var p1 = WorldMapManager.Instance.TileMap.WorldPos2TilePos(tile1);
                    var p2 = WorldMapManager.Instance.TileMap.WorldPos2TilePos(tile2);
                    v2List.Add(new IntVector2(p1.x, p1.y));
                    v2List.Add(new IntVector2(p2.x, p2.y));
                    long times = API.UITools.GetMarchTimeBySpeedAndPaths(v2List, data.moveSpeed);
                    preTime += times;
                    data.times.Add(preTime + start2);
                }
            }


            // Duration is the time left until the target waypoint's timestamp, not the segment's
            // full length, so a segment that starts late runs shorter and catches up with the
            // server schedule.
            if (paths.Length > to_idx && data.times.Count > to_idx)
            {
                from = paths[from_idx];
                to = paths[to_idx];
                duration = data.times[to_idx] - serverTime;
                pathIndex++;
                return GetNextPosType.Sucess;
            }
            else if (data.times.Count <= to_idx && data.times.Count < paths.Length)
            {
                if (from_idx > 0 && from_idx < data.times.Count && paths.Length > to_idx)
                {
                    from = paths[from_idx];
                    to = paths[to_idx];
                    pathIndex++;
                }
                return GetNextPosType.CantGetNextTime;
            }
            else if (paths.Length == to_idx)
            {
                return GetNextPosType.FinishedMoving;
            }
            return GetNextPosType.CantGetNextPoint;
        }
        /// <summary>
        /// Rebuilds the current segment pathIndex-1 → pathIndex from fresh data. It returns false
        /// when pathIndex has no time entry or when the segment's end time has already passed.
        /// </summary>
        private bool GetUpdatePosition(ref UnityEngine.Vector3 currentPos, ref UnityEngine.Vector3 to, ref float duration)
        {
            long serverTime = API.GameTime.GetServerTimestamp;
            var times = data.times;
            int from_idx = pathIndex - 1;
            int to_idx = pathIndex;
            long from_time = 0;
            long to_time = 0;
            if (pathIndex < times.Count)
            {
                from_time = times[from_idx];
                to_time = times[to_idx];

                // Example: from_time 100, to_time 200, now 150 → f_duration 50, t_duration 100,
                // duration left 50.
                float f_duration = serverTime - from_time;
                float t_duration = to_time - from_time;
                duration = t_duration - f_duration;

                UnityEngine.Vector3 from = paths[from_idx];
                to = paths[to_idx];

                // A follow object that was never placed starts at the point its time fraction
                // implies, here halfway at 50/100. Otherwise movement continues from where follow
                // is now, so the army does not jump.
                if (position == UnityEngine.Vector3.zero)
                    currentPos = (to - from) * (f_duration / t_duration) + from;
                else
                    currentPos = position;

                if (duration <= 0)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Runs every tween tick; event types other than WorldMarchPathsEvent are ignored.
        /// </summary>
        private void OnMarchArmyTweenUpdate(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            WorldMarchPathsEvent worldMarchPathsEvent = bEvent as WorldMarchPathsEvent;
            if (worldMarchPathsEvent != null)
            {
                UpdataArmyState(worldMarchPathsEvent.value, worldMarchPathsEvent.to, worldMarchPathsEvent.duration, worldMarchPathsEvent.factor);
            }
        }

        private void OnMarchArmyTweenFinished(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            UnityEngine.Vector3 from = Vector3.zero;
            UnityEngine.Vector3 to = Vector3.zero;
            float duration = 0;
            float f = 0;
            float t = 0;
            // Only Sucess and FinishedMoving cause anything here. At the end, the march's data is
            // sent with March_Destroy for other code to remove it.
            var result = GetNextPosition(ref from, ref to, ref f, ref t, ref duration);
            if (result == GetNextPosType.Sucess)
            {
                Play(from, to);
                m_marchArmyTween = WorldMarchPaths.Begin(follow, duration, from, to);
            }
            else if (result == GetNextPosType.FinishedMoving)
            {
                VarStore v = VarStore.CreateVarStore();
                v.AddObject(data);
                API.Event.Send(EventDefine.March_Destroy, v);
            }
        }
        /// <summary>
        /// Replaces data and re-aims the current segment after a server update, keeping the same
        /// pathIndex. The tween gets at least 0.3 s so it never has zero length, and nothing
        /// happens when GetUpdatePosition returns false.
        /// </summary>
        public void UpdateMarchTween(MarchInfo marchInfo)
        {
            data = marchInfo;
            UnityEngine.Vector3 from = Vector3.zero;
            UnityEngine.Vector3 to = Vector3.zero;
            float duration = 0;
            if (GetUpdatePosition(ref from, ref to, ref duration))
            {
                if (follow != null)
                {
                    if (m_marchArmyTween != null)
                    {
                        m_marchArmyTween.Destroy();
                    }
                    m_marchArmyTween = WorldMarchPaths.Begin(follow, Mathf.Max(duration, 0.3f), from, to);
                    if (m_marchArmyTween != null)
                    {
                        m_marchArmyTween.enabled = true;
                        m_marchArmyTween.AddEventListener(DispatchEventDefine.WorldMarchPathsEvent_Finished, OnMarchArmyTweenFinished);
                        m_marchArmyTween.AddEventListener(DispatchEventDefine.WorldMarchPathsEvent_Update, OnMarchArmyTweenUpdate);
                    }
                }
                else
                {
                    LogHelper.LogError("GetUpdatePosition currentPos = ", from, " to = ", to, " duration = ", duration, " index = ", pathIndex, " follow is null.");
                }
            }
        }
        /// <summary>
        /// 更改方向，切换动作
        /// </summary>
        public override void Play(UnityEngine.Vector3 cPos, UnityEngine.Vector3 tPos)
        {
            // 方向不一样 动作不一样
            if (WorldMapManager.Instance.TileMap != null)
            {
                // Converts the UI-space segment ends to world space, records the start as WorldPos
                // and restarts idle with both points. This whole step is skipped while the tile
                // map is missing.
                UnityEngine.Vector3 from = WorldMapManager.Instance.TileMap.UIPosToWorldPos(cPos);
                UnityEngine.Vector3 to = WorldMapManager.Instance.TileMap.UIPosToWorldPos(tPos);
                VarStore v = VarStore.CreateVarStore();
                this.WorldPos = from;
                v.AddVector3(from);
                v.AddVector3(to);
                fsmMgr.TranslateState(MarchFSMType.ARMY_IDLE, v);
            }

            // Visibility only depends on the player's own and guild marches, and is refreshed only
            // while WorldViewService is running.
            if (API.DataService.StateRunning<WorldViewService>())
            {
                if (data.relation == MarchInfo.Relation.REL_TYPE_GUILD || data.relation == MarchInfo.Relation.REL_TYPE_SELF)
                {
                    API.DataService.Get<WorldViewService>().UpdateArmyVisiblePos();
                }
            }
        }
        #endregion

        /// <summary>
        /// Starts the fade-out timer, which ticks every 0.05 s. Event types in the enum range
        /// SUBDUE through KING_GUILD_GUIDER_CITY are left alone, and any timer already running
        /// under this name is restarted.
        /// </summary>
        public void DelayDestroyCrossFade()
        {
            if (data != null && (data.eventType >= MarchType.PURPOSE_TYPE_SUBDUE && data.eventType <= MarchType.PURPOSE_TYPE_KING_GUILD_GUIDER_CITY))
            {
                return;
            }
            if(Helper.Timer.IsHaveTimer(this.mDelayDestroyCrossFadeTimer))
            {
                Helper.Timer.DestroyTimer(this.mDelayDestroyCrossFadeTimer);
            }
            Helper.Timer.CreateRepeatTimer(this.mDelayDestroyCrossFadeTimer, 0.05f, DelayDestroyCrossFadeTimerHandler, null);
        }

        /// <summary>
        /// Does nothing until DelayDestroyTimeStamp is set and in the past. Then the boat, special
        /// soldier and every soldier get alpha Lerp(1, 0.15, elapsed). Mathf.Lerp clamps elapsed to
        /// [0, 1], so once it reaches 1 the alpha is 0.15 and the timer removes itself.
        /// </summary>
        private void DelayDestroyCrossFadeTimerHandler(VarStore v)
        {
            if (this != null && DelayDestroyTimeStamp != 0L && DelayDestroyTimeStamp < API.GameTime.GetServerTimestamp)
            {
                float tmp = (float)API.GameTime.GetServerTimestamp - DelayDestroyTimeStamp;
                float time = tmp / 1.0f;

                if (boatController != null)
                {
                    boatController.SetAlpha(Mathf.Lerp(1, 0.15f, time));
                }
                if (spControllers != null)
                {
                    spControllers.SetAlpha(Mathf.Lerp(1, 0.15f, time));
                }
                if (this.armyControllers != null)
                {
                    for (int i = 0; i < this.armyControllers.Count; i++)
                    {
                        this.armyControllers[i].SetAlpha(Mathf.Lerp(1, 0.15f, time));
                    }
                }
                if(Mathf.Lerp(1, 0.15f, time) <= 0.15f)
                {
                    Helper.Timer.DestroyTimer(this.mDelayDestroyCrossFadeTimer);
                    return;
                }
            }

        }

        /// <summary>
        /// Tears down in order: timer, state machine, tween, controllers, boat, then the root and
        /// path objects. The timer name is cleared only if a timer existed. data is kept, so the
        /// visibility refresh at the end can still check the relation.
        /// </summary>
        public void Destroy()
        {
            if (Helper.Timer.IsHaveTimer(this.mDelayDestroyCrossFadeTimer))
            {
                Helper.Timer.DestroyTimer(this.mDelayDestroyCrossFadeTimer);
                this.mDelayDestroyCrossFadeTimer = string.Empty;
            }
            if (fsmMgr != null)
            {
                fsmMgr.Clear();
                fsmMgr = null;
            }
            if (m_marchArmyTween != null)
            {
                m_marchArmyTween.Destroy();
            }
            if (spControllers != null)
            {
                spControllers.Destroy();
                spControllers = null;
            }
            if (armyControllers != null && armyControllers.Count > 0)
            {
                for (int i = 0; i < armyControllers.Count; i++)
                {
                    armyControllers[i].Destroy();
                }
                armyControllers.Clear();
                armyControllers = null;
            }
            if (boatController != null)
            {
                boatController.Destroy();
            }
            // Destroying the root also removes follow and the smoke, which sit under it in the
            // full Create.
            Helper.Asset.Destroy(gameObject);
            Helper.Asset.Destroy(path);
            needAttackAnim = false;
            WorldPos = UnityEngine.Vector3.zero;
            if (API.DataService.StateRunning<WorldViewService>() && data != null)
            {
                if (data.relation == MarchInfo.Relation.REL_TYPE_GUILD || data.relation == MarchInfo.Relation.REL_TYPE_SELF)
                {
                    API.DataService.Get<WorldViewService>().UpdateArmyVisiblePos();
                }
            }
        }

        /// <summary>
        /// Called every tween tick. It moves follow, stores the world position, and passes from,
        /// to, duration and factor to the current state in that order. The path line gets
        /// GetPercent() (progress along the whole route) rather than the tween's per-segment
        /// factor.
        /// </summary>
        public void UpdataArmyState(UnityEngine.Vector3 value, UnityEngine.Vector3 to, float duration, float factor)
        {
            position = value;
            UnityEngine.Vector3 fromWorldPos = WorldMapManager.Instance.TileMap.UIPosToWorldPos(value);
            UnityEngine.Vector3 toWorldPos = WorldMapManager.Instance.TileMap.UIPosToWorldPos(to);
            this.WorldPos = fromWorldPos;
           
            VarStore v = VarStore.CreateVarStore();
            v.AddVector3(fromWorldPos);
            v.AddVector3(toWorldPos);
            v.AddFloat(duration);
            v.AddFloat(factor);

            this.fsmMgr.OnUpdate(v);

            if (API.DataService.StateRunning<WorldViewService>())
            {
                if (data.relation == MarchInfo.Relation.REL_TYPE_GUILD || data.relation == MarchInfo.Relation.REL_TYPE_SELF)
                {
                    API.DataService.Get<WorldViewService>().UpdateArmyVisiblePos();
                }
            }

            UpdataLineState(this.GetPercent());
        }
        public void UpdataLineState(float factor)
        {
            SetPathFactor(factor);
        }

        /// <summary>
        /// A missing follow is only logged, and the percent is still set when a PathLine exists.
        /// </summary>
        private void SetPathFactor(float factor)
        {
            if (follow == null)
            {
                LogHelper.LogError("follow is NULL at SetPathFactor() by armyUID = " + data.uniqueId);
            }
            if (m_pathLine != null)
            {
                m_pathLine.percent = factor;
            }
        }

        #endregion

        /// <summary>
        /// Older fail layout built with the 1/450 spacings: one soldier per type at three fixed
        /// slots. The first type moves right by its width plus spacing and later ones move left.
        /// Example: an archer first → x = 0.089 + 0.156 + 0.089 ≈ 0.333.
        /// </summary>
        private void CreateFormationFail_(UnityEngine.GameObject formation, SoldierType[] soldierTypes, bool bEuroStyle)
        {
            armyControllers = new List<MapArmyController>();
            Vector3[] sp = new Vector3[3] 
            {
                new Vector3(Spacing_x, 0, 0),
                new Vector3(0, Spacing_y, 0),
                new Vector3(-Spacing_x, -Spacing_y, 0),
            };
            float x = Spacing_x;
            for (int i = 0; i < soldierTypes.Length; i++)
            {
                var soldierType = soldierTypes[i];
                if (soldierType == SoldierType.SOLDIER_TYPE_ARCHER)
                {
                    if (i == 0)
                    {
                        x += ArcherWidth + Spacing_x;
                    }
                    else
                    {
                        x -= ArcherWidth + Spacing_x;
                    }
                    sp[i].x = x;
                }
                else if (soldierType == SoldierType.SOLDIER_TYPE_FOOTMAN)
                {
                    if (i == 0)
                    {
                        x += FootManWidth + Spacing_x;
                    }
                    else
                    {
                        x -= FootManWidth + Spacing_x;
                    }
                    sp[i].x = x;
                }
                else if (soldierType == SoldierType.SOLDIER_TYPE_RIDER)
                {
                    if (i == 0)
                    {
                        x += RiderWidth + Spacing_x;
                    }
                    else
                    {
                        x -= RiderWidth + Spacing_x;
                    }
                    sp[i].x = x;
                }
            }
            // Only up to three soldiers are created, one per slot, each at speed 2 and named by
            // its index.
            for (int i = 0; i < sp.Length; i++)
            {
                if (soldierTypes.Length > i)
                {
                    SoldierCount++;
                    MapArmyController soldierFactory = new MapArmyController(!this.isEnemy, soldierTypes[i], bEuroStyle, formation.transform, Scale);
                    soldierFactory.gameObject.name = API.StringHelper.StringBuilder(i);
                    soldierFactory.gameObject.transform.localRotation = rotation;
                    soldierFactory.gameObject.transform.position = sp[i];
                    soldierFactory.SetSpeed(2f);
                    soldierFactory.formationPos = soldierFactory.gameObject.transform.position;
                    soldierFactory.Init();
                    soldierFactory.AutoPlay();
                    soldierFactory.SetAlpha(1f);
                    armyControllers.Add(soldierFactory);
                }
            }
        }

        /// <summary>
        /// One soldier per type in three slots: right, top and lower-left. x starts at SmallLine;
        /// the first type moves it right and later ones move it left, by BigLine for riders and
        /// SmallLine otherwise. Example [Footman, Rider, Archer]: x 0.538 → 0.188 → −0.081, so the
        /// soldiers sit at (0.538, 0), (0.188, 0.121) and (−0.081, −0.121).
        /// </summary>
        public void CreateFormationFail(UnityEngine.GameObject formation, SoldierType[] soldierTypes, bool bEuroStyle)
        {
            armyControllers = new List<MapArmyController>();
            Vector3[] sp = new Vector3[3] 
            {
                new Vector3(SmallLine, 0, 0),
                new Vector3(0, SmallCol, 0),
                new Vector3(-SmallLine, -SmallCol, 0),
            };

            float x = SmallLine;
            for (int i = 0; i < soldierTypes.Length; i++)
            {
                var soldierType = soldierTypes[i];
                if (soldierType == SoldierType.SOLDIER_TYPE_ARCHER)
                {
                    if (i == 0)
                    {
                        x += SmallLine;
                    }
                    else
                    {
                        x -= SmallLine;
                    }
                    // Only these three types rewrite their slot's x; any other type keeps the
                    // slot's default x.
                    sp[i].x = x;
                }
                else if (soldierType == SoldierType.SOLDIER_TYPE_FOOTMAN)
                {
                    if (i == 0)
                    {
                        x += SmallLine;
                    }
                    else
                    {
                        x -= SmallLine;
                    }
                    sp[i].x = x;
                }
                else if (soldierType == SoldierType.SOLDIER_TYPE_RIDER)
                {
                    if (i == 0)
                    {
                        x += BigLine;
                    }
                    else
                    {
                        x -= BigLine;
                    }
                    sp[i].x = x;
                }
            }


            // At most three soldiers, even if soldierTypes is longer. Positions are set as world
            // positions, not local ones.
            for (int i = 0; i < sp.Length; i++)
            {
                if (soldierTypes.Length > i)
                {
                    SoldierCount++;
                    MapArmyController soldierFactory = new MapArmyController(!this.isEnemy, soldierTypes[i], bEuroStyle, formation.transform, Scale);
                    soldierFactory.gameObject.transform.localRotation = rotation;
                    soldierFactory.gameObject.transform.position = sp[i];
                    soldierFactory.formationPos = soldierFactory.gameObject.transform.position;
                    soldierFactory.Init();
                    soldierFactory.AutoPlay();
                    soldierFactory.SetAlpha(1f);
                    armyControllers.Add(soldierFactory);
                }
            }

        }

        /// <summary>
        /// Converts a data coordinate to a tile through the first tile map. On lake, river or ocean
        /// tiles it hides the soldiers, special soldier and smoke and plays the boat from star to
        /// end. On land nothing changes, and nothing here switches back.
        /// </summary>
        public void TransformModel(UnityEngine.Vector2 pos,UnityEngine.Vector3 star,UnityEngine.Vector3 end)
        {
            int tx = 0;
            int ty = 0;
            TileMap.list[0].GetTileCoordByData((int)pos.x,(int)pos.y, ref tx, ref ty);
            var tile = Tile.Get(tx,ty);
            if (tile != null)
            {
                LayerSetting.TypeEnum tileType = tile.GetTerrainType();

                if(tileType == LayerSetting.TypeEnum.Lake || tileType == LayerSetting.TypeEnum.River||tileType == LayerSetting.TypeEnum.Ocean)
                {
                    transformModel = true;
                    // armyControllers must already exist; one of the Create paths that builds a
                    // formation sets it.
                    for (int i = 0; i < this.armyControllers.Count; i++)
                    {
                        this.armyControllers[i].Hide();
                    }
                    if (this.spControllers != null)
                    {
                        this.spControllers.Hide();
                    }
                    if (mSmokeObje != null)
                    {
                        mSmokeObje.SetActive(false);
                    }
                    if (this.boatController != null)
                    {
                        boatController.Show();
                        boatController.gameObject.transform.position = star;
                        boatController.Play(star, end);
                    }
                }
            }          
        }

        /// <summary>
        /// Standalone preview formation. It replaces boatController and armyControllers; bSelf
        /// marks the player's own army, so isEnemy is its opposite.
        /// </summary>
        public List<MapArmyController> CreateSoldier(UnityEngine.GameObject formation, SoldierType[] soldierTypes, Direction direction, bool bSelf, bool bEuroStyle)
        {
            // Replaces any existing boat with one of style 0, level 1, and throws away earlier
            // soldier controllers, so this method is meant to build a standalone formation.
            boatController = new BoatController(formation, Vector3.zero, 0, 1, "Lower");
            boatController.Init();

            int arriveCount = soldierTypes.Length;
            armyControllers = new List<MapArmyController>();

            // Columns are laid out right to left, starting at Spacing_x. Example [Archer,
            // Footman]: archers at x ≈ 0.089, footmen at 0.089 − 0.244 ≈ −0.156.
            float x = Spacing_x;

            isEnemy = !bSelf;
            for (int i = 0; i < arriveCount; i++)
            {
                if (soldierTypes.Length > i)
                {
                    var soldierType = soldierTypes[i];
                    if (soldierType == SoldierType.SOLDIER_TYPE_ARCHER)
                    {
                        CreateArcherColumn(formation, (int)soldierType, x, bEuroStyle, direction, "Stand");
                        x -= ArcherWidth + Spacing_x;
                    }
                    else if (soldierType == SoldierType.SOLDIER_TYPE_FOOTMAN)
                    {
                        CreateFootManColumn(formation, (int)soldierType, x, bEuroStyle, direction, "Stand");
                        x -= FootManWidth + Spacing_x;
                    }
                    else if (soldierType == SoldierType.SOLDIER_TYPE_RIDER)
                    {
                        CreateRiderColumn(formation, (int)soldierType, x, bEuroStyle, direction, "Stand");
                        x -= RiderWidth + Spacing_x;
                    }
                    else if ((int)soldierType >= 300 && (int)soldierType < 400)
                    {
                        spControllers = CreateSPSoldier(formation, (int)soldierType, 1, 0.6f, 0.05f, direction, "Collect");
                        armyControllers.Add(spControllers);
                    }
                }
            }
            // The returned list is the same object as armyControllers, not a copy.
            return armyControllers;
        }
        
        
        /// <summary>
        /// Column formation for a march that did not fail. The special soldier at (0.8, 0) uses
        /// this march's own style and is skipped in simple march style. It is kept only in
        /// spControllers, not in armyControllers.
        /// </summary>
        public void CreateFormationWin(UnityEngine.GameObject formation, SoldierType[] soldierTypes, bool bEuroStyle)
        {
            armyControllers = new List<MapArmyController>();
            if (!API.Setting.SimpleMarchStyle)
            {
                spControllers = CreateSPSoldier(formation, mMarchType, mMarchLv, 0.8f, 0f, Direction.Left);
            }
            
            // Up to three columns from x = 0.2 leftwards; riders take BigLine and the others
            // SmallLine. Example [Rider, Footman, Archer]: columns at 0.2, −0.15 and −0.419.
            float x = 0.19999999f;
            for (int i = 0; i < 3; i++)
            {
                if (soldierTypes.Length > i)
                {
                    var soldierType = soldierTypes[i];
                    if (soldierType == SoldierType.SOLDIER_TYPE_ARCHER)
                    {
                        CreateSoldier(formation, soldierType, x, bEuroStyle, false);

                        x -= SmallLine;
                    }
                    else if (soldierType == SoldierType.SOLDIER_TYPE_FOOTMAN)
                    {
                        CreateSoldier(formation, soldierType, x, bEuroStyle, false);

                        x -= SmallLine;
                    }
                    else if (soldierType == SoldierType.SOLDIER_TYPE_RIDER)
                    {
                        CreateSoldier(formation, soldierType, x, bEuroStyle, false);

                        x -= BigLine;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one vertical column at x = _x. Archers attack remotely and every other type
        /// fights in melee. Without playname each soldier auto-plays; otherwise the named animation
        /// plays.
        /// </summary>
        private void CreateSoldier(UnityEngine.GameObject formation, SoldierType soldierType, float _x, bool bEuroStyle, bool showSp,Direction direction = Direction.Left, string playname = "")
        {
            MapArmyController.AttackType attackType = soldierType == SoldierType.SOLDIER_TYPE_ARCHER ? MapArmyController.AttackType.Remote : MapArmyController.AttackType.Melee;
            int num = 0;
            List<float> _ys = new List<float>();

            switch (soldierType)
            {
                case SoldierType.SOLDIER_TYPE_FOOTMAN:
                case SoldierType.SOLDIER_TYPE_ARCHER:
                case SoldierType.SOLDIER_TYPE_LANCER:
                    {
                        // Seven slots spaced SmallCol and centred on 0: y = 0.425 − 0.1214 × (i +
                        // 0.5), from 0.364 down to −0.364. With showSp, slots 2–4 stay empty,
                        // leaving a gap in the middle.
                        num = SMALL_SOLDIER_COUNT;

                        if (showSp)
                        {
                            for (int i = 0; i < num; i++)
                            {
                                if (i >= 2 && i <= 4)
                                {
                                    continue;
                                }
                                _ys.Add(ColLen / 2f - SmallCol * (i + 0.5f));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < num; i++)
                            {
                                _ys.Add(ColLen / 2f - SmallCol * (i + 0.5f ));
                            }
                        }
                    }
                    break;
                case SoldierType.SOLDIER_TYPE_RIDER:
                    {
                        // Four rider slots spaced BigCol: y = 0.319, 0.106, −0.106, −0.319. With
                        // showSp, slots 1–2 stay empty.
                        num = BIG_SOLDIER_COUNT;

                        if (showSp)
                        {
                            for (int i = 0; i < num; i++)
                            {
                                if (i >= 1 && i <= 2)
                                {
                                    continue;
                                }
                                _ys.Add(ColLen / 2f - BigCol * (i + 0.5f ));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < num; i++)
                            {
                                _ys.Add(ColLen / 2f - BigCol * (i + 0.5f));
                            }
                        }
                    }
                    break;
                // Any other soldier type produces no slots, so no soldiers are created for it.
                default:

                    break;
            }

            for (int i = 0; i < _ys.Count; i++)
            {
                SoldierCount++;
                MapArmyController controller = new MapArmyController(!this.isEnemy, soldierType, bEuroStyle, formation.transform, Scale);
                controller.gameObject.transform.position = new Vector3(_x, _ys[i], 0f); ;
                controller.gameObject.transform.localRotation = rotation;
                controller.formationPos =controller.gameObject.transform.position;
                controller.attackType = attackType;
                controller.attackManager = marchAttack;
                controller.Init();
                // direction is set after Init, just before the animation starts.
                controller.direction = direction;
                controller.SetColor(Color.white);
                if (string.IsNullOrEmpty(playname))
                {
                    controller.AutoPlay();
                }
                else
                {
                    controller.Play(playname);
                }
                armyControllers.Add(controller);
            }
        }

        /// <summary>
        /// Builds the special soldier from a march style id and level. Id 0 or a negative level is
        /// logged and replaced by style 300, level 1. It also sets LandShowOffset from the
        /// march-flag style config when an entry exists.
        /// </summary>
        private MapArmyController CreateSPSoldier(UnityEngine.GameObject formation, int marchType,int marchLv, float _x, float _y, Direction direction = Direction.Left, string playname = "")
        {
            if (marchType == 0 || marchLv < 0)
            {
                LogHelper.LogError("MarchType: " + marchType + "  MarchLevel: " + marchLv);
                marchType = 300;
                marchLv = 1;
            }

            //飘字坐标获取
            var serializer = API.Serial.GetXmlSerializer<StyleConfSerializer>(string.Empty);
            if (serializer != null)
            {
                var data = serializer.GetDataByID(marchType, STYLE_TYPE.STYLE_TYPE_MARCHFLAG);
                if (data != null)
                {
                    LandShowOffset = data.LandShowOffset;
                }
            }
            // Unlike the regular soldiers, this controller is created without the formation
            // transform, and its local scale is set here directly.
            MapArmyController controller = new MapArmyController(!this.isEnemy, marchType, marchLv, "Lower", 100);
            controller.gameObject.transform.position = new Vector3(_x, _y, 0f);
            controller.gameObject.transform.localScale = Scale;
            controller.gameObject.transform.localRotation = rotation;
            controller.formationPos = controller.gameObject.transform.position;
            controller.attackType = MapArmyController.AttackType.Melee;
            controller.attackManager = marchAttack;
            controller.SetSpeed(DEFAULT_SPEED);
            controller.Init();
            controller.direction = direction;
            controller.SetColor(Color.white);
            controller.SetAlpha(1f);
            if (string.IsNullOrEmpty(playname))
            {
                controller.AutoPlay();
            }
            else
            {
                controller.Play(playname);
            }

            return controller;
        }

        /// <summary>
        /// Three riders stacked at the same x, at y = 0.15, 0 and −0.15, each named "type_index".
        /// </summary>
        private void CreateRiderColumn(UnityEngine.GameObject formation, int type, float _x, bool bEuroStyle, Direction direction = Direction.Left, string playname = "")
        {
            float _y = 0.15f;
            for (int i = 0; i < RIDER_COUNT; i++)
            {
                SoldierCount++;
                MapArmyController soldierFactory = new MapArmyController(!this.isEnemy, (SoldierType)type, bEuroStyle, formation.transform, Scale);
                soldierFactory.gameObject.name = API.StringHelper.StringBuilder(type,"_" ,i);
                soldierFactory.gameObject.transform.position = new Vector3(_x, _y, 0f); ;
                soldierFactory.gameObject.transform.localRotation = rotation;
                soldierFactory.formationPos = soldierFactory.gameObject.transform.position;
                soldierFactory.attackType = MapArmyController.AttackType.Melee;
                soldierFactory.attackManager = marchAttack;
                soldierFactory.SetSpeed(DEFAULT_SPEED);
                soldierFactory.Init();
                soldierFactory.direction = direction;
                soldierFactory.SetColor(Color.white);
                if (string.IsNullOrEmpty(playname))
                {
                    soldierFactory.AutoPlay();
                }
                else
                {
                    soldierFactory.Play(playname);
                }

                armyControllers.Add(soldierFactory);
                _y -= 0.15f;
            }
        }

        /// <summary>
        /// Four footmen at y = 0.15, 0.05, −0.05 and −0.15 (step Spacing_y = 0.1), all in melee.
        /// </summary>
        private void CreateFootManColumn(UnityEngine.GameObject formation, int type, float _x, bool bEuroStyle, Direction direction = Direction.Left, string playname = "")
        {
            float _y = 0.15f;

            for (int i = 0; i < FOOTMAN_COUNT; i++)
            {
                // 创建FOOTMAN_COUNT个 兵
                SoldierCount++;
                MapArmyController soldierFactory = new MapArmyController(!this.isEnemy, (SoldierType)type, bEuroStyle, formation.transform, Scale);
                soldierFactory.gameObject.name = API.StringHelper.StringBuilder(type, "_", i);
                soldierFactory.gameObject.transform.position = new Vector3(_x, _y, 0f); ;
                soldierFactory.gameObject.transform.localRotation = rotation;
                soldierFactory.formationPos = soldierFactory.gameObject.transform.position;
                soldierFactory.attackType = MapArmyController.AttackType.Melee;
                soldierFactory.attackManager = marchAttack;
                soldierFactory.SetSpeed(DEFAULT_SPEED);
                soldierFactory.Init();
                soldierFactory.direction = direction;
                soldierFactory.SetColor(Color.white);
                if (string.IsNullOrEmpty(playname))
                {
                    soldierFactory.AutoPlay();
                }
                else
                {
                    soldierFactory.Play(playname);
                }

                armyControllers.Add(soldierFactory);
                _y -= Spacing_y;
            }
        }

        /// <summary>
        /// Same column as the footmen, four soldiers 0.1 apart from y = 0.15, but set to remote
        /// attack.
        /// </summary>
        private void CreateArcherColumn(UnityEngine.GameObject formation, int type, float _x, bool bEuroStyle, Direction direction = Direction.Left, string playname = "")
        {
            float _y = 0.15f;
            for (int i = 0; i < ARCHER_COUNT; i++)
            {
                SoldierCount++;
                MapArmyController soldierFactory = new MapArmyController(!this.isEnemy, (SoldierType)type, bEuroStyle, formation.transform, Scale);
                soldierFactory.gameObject.name = API.StringHelper.StringBuilder(type, "_", i);
                soldierFactory.gameObject.transform.position = new Vector3(_x, _y, 0f); ;
                soldierFactory.gameObject.transform.localRotation = rotation;
                soldierFactory.formationPos = soldierFactory.gameObject.transform.position;
                soldierFactory.attackType = MapArmyController.AttackType.Remote;
                soldierFactory.attackManager = marchAttack;
                soldierFactory.SetSpeed(DEFAULT_SPEED);
                soldierFactory.Init();
                soldierFactory.direction = direction;
                soldierFactory.SetColor(Color.white);
                if (string.IsNullOrEmpty(playname))
                {
                    soldierFactory.AutoPlay();
                }
                else
                {
                    soldierFactory.Play(playname);
                }
                armyControllers.Add(soldierFactory);
                _y -= Spacing_y;
            }
        }
    }
}
