/*
 * Mirrors a battle simulated by the native library behind NativeToolsEx as Unity teams and actors.
 * The constructor registers one managed handler per native team or actor message. SetBattleData
 * and then Load lead to Create, which builds the native battle from the navmesh asset; the native
 * create callbacks fill the team dictionary, the team list and the actor list. Start runs the
 * native skill stages and plays the preparation phase. When that phase reports completion, frame
 * hooks start stepping the native simulation at a fixed rate. When the end check passes, Stop
 * plays the win and fail animations and a timer dispatches the exit event. Destroy unregisters
 * every handler and frees the native battle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Civilization.GameLogic.Scene.Fight.Phase;
using Civilization.Lanuch.Utils;
using Civilization.Core.Timer;
using Civilization.Core.Var;

namespace Civilization.GameLogic.Scene.Fight
{
    /// <summary>
    /// Scene-level battle controller; also an event dispatcher whose listeners receive the loading,
    /// start, fail, exit, team and actor init, and fight effect events raised below.
    /// </summary>
    public class Battle : Civilization.Launch.Event.EventDispatcher
    {
        public enum BattleResultType
        {
            BR_TYPEDEF_NONE = -1,
            BR_TYPEDEF_DRAW = 0,         //平手
            BR_TYPEDEF_ATK_WIN = 1,      //进攻方获胜
            BR_TYPEDEF_DEF_WIN = 2,      //防守方获胜
            BR_TYPEDEF_ALL_LOSE = 3,     //双方失败
            BR_TYPEDEF_MAX = 4,
        };

        /// <summary>
        /// Each member is cast to int and passed to RegisterNativeTeamCallBack and
        /// UnRegisterNativeTeamCallBack, so its number is the key its handler is registered under.
        /// </summary>
        public enum TEAM_MESSAGE_TYPE
        {
            BATTLE_TEAM_CREATE = 0,           //创建部队
            BATTLE_TEAM_DESTROY = 1,          //销毁部队
            BATTLE_TEAM_STATE = 2,              //改变状态
            BATTLE_TEAM_USE_SKILL = 3,              //使用技能
            BATTLE_TEAM_ADD_BUFF = 4,              //增加效果Buff
            BATTLE_TEAM_EXCUTE_BUFF = 5,              //执行效果Buff
            BATTLE_TEAM_REMOVE_BUFF = 6,
            BATTLE_TEAM_DEAD = 7,
        }

        /// <summary>
        /// The numbers are the keys for RegisterNativeActorCallBack; BATTLE_ACTOR_EFFECT is also
        /// the key for the two-actor callback that the constructor registers off Android.
        /// </summary>
        public enum ACTOR_MESSAGE_TYPE
        {
            BATTLE_ACTOR_CREATE = 0,           //创建士兵
            BATTLE_ACTOR_DESTROY = 1,          //销毁士兵
            BATTLE_ACTOR_STATE = 2,              //改变状态
            BATTLE_ACTOR_EFFECT = 3,
            BATTLE_ACTOR_USE_SKILL = 4,              //使用技能
            BATTLE_ACTOR_ADD_BUFF = 5,              //增加效果Buff
            BATTLE_ACTOR_EXCUTE_BUFF = 6,              //执行效果Buff
            BATTLE_ACTOR_REMOVE_BUFF = 7,              //移除效果Buff
            BATTLE_ACTOR_SWITCH_TARGET = 8,              //改变目标
            BATTLE_ACTOR_DEAD = 9,
            BATTLE_ACTOR_REVIVE = 10,              //复活
            BATTLE_ACTOR_ATTACK = 11,              //射击
            BATTLE_ACTOR_CHANGE_LAYER = 12,        //改变视野层级
            BATTLE_ACTOR_TRANSFORM = 13,              //改变士兵兵种
        }
        /// <summary>
        /// ActorFactory casts the InsBattleRes type lookup to this enum; numbering starts at 1, so
        /// Infantry is 1, Cavalry 2 and so on up to CrazyCavalry at 12. Any other number goes to
        /// the factory's default branch.
        /// </summary>
        public enum ACTOR_TYPE
        {
            Infantry = 1,
            Cavalry,
            Archer,
            Shield,
            Gunman,
            Swordsman,
            Hussar,
            BowCavalry,
            HeavyCavalry,
            Catapult,
            SkyActor,
            CrazyCavalry,
        }
        /// <summary>
        /// The second field of an add-buff message is cast to this and decides whether its third
        /// field is an actor id or a team id.
        /// </summary>
        public enum EffectObjectType
        {
            OBJECT_TYPE_ACTOR = 0, // 单元格
            OBJECT_TYPE_TEAM = 1,   // 部队
        }

        /// <summary>
        /// Number of Update calls between fog position refreshes; InitArmyData lowers it to 2 when
        /// any rider exists and otherwise keeps 4.
        /// </summary>
        private int mUpdateFightFogFrequency = 4;
        /// <summary>
        /// Timer key shared by OnEnterGameOver, which creates the end timer, and Stop, which
        /// destroys it.
        /// </summary>
        private string FIGHT_END_TIME_KEY = "Fight_End_Time_Key";
        /// <summary>
        /// Returns the live actor list itself, so callers see actors being added and removed while
        /// the battle runs.
        /// </summary>
        public List<Actor> actors { get { return mBattleActorList; } }
        /// <summary>
        /// Kept in step with mBattleTeamDict by Add and Remove; the list gives ordered iteration,
        /// the dictionary gives lookup by team id.
        /// </summary>
        private List<Team> mBattleTeamList;              //战斗部队列表
        private List<Actor> mBattleActorList;            //战斗士兵列表
        private Dictionary<int, Team> mBattleTeamDict;   //战斗部队对照表 key = teamId value = Team
        /// <summary>
        /// Root "BattleRoot" object; each team gets a child named by its team id, and
        /// OnBattleActorCreateHandler finds that child by name to parent actors.
        /// </summary>
        private GameObject mBattleObjects;                      //战斗
        private BattleCamera mBattleCamera;
        private FightWarFogMgr mFightWarFogMgr;
        /// <summary>
        /// Incremented on every Update call while fog exists; compared modulo
        /// mUpdateFightFogFrequency.
        /// </summary>
        private int mUpdateFightFogCount;
        /// <summary>
        /// Zero means no native battle exists; Create sets it, Replay and Destroy free it and reset
        /// it to zero, and the update and speed paths skip native work while it is zero.
        /// </summary>
        private IntPtr m_pBattle = System.IntPtr.Zero;          //本地BATTLE c++指针
        /// <summary>
        /// Static, so the non-guide debug parameter is pushed only by the first Battle built in the
        /// process; the guide ID 1 path pushes its value on every construction.
        /// </summary>
        private static bool mSetBattleParm = false;
        private ArmyDataPlus mArmyDataPlus;
        private bool mEnablePause;
        /// <summary>
        /// Holds a PreparationPhase from Create until OnPreparationComplete replaces it with a
        /// BattlePhase; the four team skill and buff handlers forward to whichever phase is
        /// current.
        /// </summary>
        Civilization.GameLogic.Scene.Fight.Phase.PhaseBase SkillPhase;
        /// <summary>
        /// 进攻方json
        /// </summary>
        public string attacker_json { get; private set; }
        /// <summary>
        /// 防守方json
        /// </summary>
        public string defender_json { get; private set; }
        /// <summary>
        /// 战斗是否结束
        /// </summary>
        public bool IsBattleEnd
        {
            // On UWP the end is computed here from the managed actors; on other platforms the
            // native battle answers.
            get
            {
                if (Civilization.Launch.LaunchInfo.bUWP)
                {
                    // With no teams yet the battle never counts as ended on UWP.
                    if (mBattleTeamList != null && mBattleTeamList.Count > 0)
                    {
                        bool is_teamleft_dead = true;
                        bool is_teamright_dead = true;
                        List<Actor> actors = null;
                        Team tempTeam = null;
                        Actor tempActor = null;
                        // Each side starts as dead and is marked alive by the first non-dead actor
                        // in any of its teams; teams facing neither Left_Blue nor Right_Red affect
                        // neither flag.
                        for (int i = 0; i < mBattleTeamList.Count; i++)
                        {
                            tempTeam = mBattleTeamList[i];
                            if (tempTeam == null)
                            {
                                continue;
                            }
                            actors = tempTeam.Actors;
                            if (actors == null)
                            {
                                continue;
                            }

                            for (int j = 0; j < actors.Count; j++)
                            {
                                tempActor = actors[j];
                                if (tempActor == null)
                                {
                                    continue;
                                }
                                // One living actor is enough for its team's side, so the inner
                                // loop stops at the first one found.
                                if (tempActor.State != Actor.ActorBaseState.ACTOR_BASE_STATE_DEAD)
                                {
                                    if (tempTeam.showDirection == Direction.Left_Blue)
                                    {
                                        is_teamleft_dead = false;
                                    }
                                    else if (tempTeam.showDirection == Direction.Right_Red)
                                    {
                                        is_teamright_dead = false;
                                    }
                                    break;
                                }
                            }
                        }
                        // Ends when either side has no living actor, or when simulated time passes
                        // 30 seconds; with a 100 ms step that takes roughly 300 native steps. If
                        // no team faces Left_Blue at all, the left flag stays true and the battle
                        // ends at once.
                        if (is_teamleft_dead || is_teamright_dead||mSimTimeLine > 30)
                        {
                            return true;
                        }
                        else {
                            return false;
                        }
                    }
                    return false;
                }
                else {
                    return NativeToolsEx.IsBattleEnd(m_pBattle);
                }
            }
        }
        /// <summary>
        ///战斗加速速度 n 倍
        /// </summary>
        public float Speed
        {
            get { return mSpeed; }
        }
        /// <summary>
        /// 进攻方士兵数量
        /// </summary>
        public int AttackTeamSoldier
        {
            // Sum of TeamSoldierCount over teams facing Left_Blue.
            get { return GetDireSoldier(Direction.Left_Blue); }
        }

        /// <summary>
        /// 防守方士兵数量
        /// </summary>
        public int DefendTeamSoldier
        {
            // Sum of TeamSoldierCount over teams facing Right_Red.
            get { return GetDireSoldier(Direction.Right_Red); }
        }

        /// <summary>
        /// Set by SetBattleData and passed to CrateBattleWar when the native battle is built.
        /// </summary>
        public uint mTerrainType { get; private set; }

        public uint mShowSceneType { get; private set; }

        public bool isStop
        {
            get { return misStop; }
        }

        /// <summary>
        /// Initialised from the Battle_Default_Speed config (0 when unparsable) and changed by
        /// SetSpeed; Replay reloads it from config.
        /// </summary>
        private float mSpeed = 0;
        private int mFightEndTime;
        /// <summary>
        /// Fixed native step in milliseconds, passed to each NativeToolsEx.Update call.
        /// </summary>
        private int mFightDeltaTime;
        /// <summary>
        /// The same step in seconds, such as 50 ms giving 0.05; it sets how far mSimTimeLine
        /// advances per native step and is the delta given to every team update.
        /// </summary>
        private float mRealFightDeltaTime;
        /// <summary>
        /// Real seconds accumulated by Update since Start, not counting paused frames.
        /// </summary>
        private float mFightTimeLine = 0;
        /// <summary>
        /// Seconds of simulation done so far; it grows by one step per native update and trails
        /// mFightTimeLine.
        /// </summary>
        private float mSimTimeLine = 0;
        /// <summary>
        /// Time.time of the previous Update; 0 marks the first frame after Start.
        /// </summary>
        private float mLastTime;
        private string mBattleId = string.Empty;
        /// <summary>
        /// True until Create or Start and again after Stop.
        /// </summary>
        private bool misStop = true;

        /// <summary>
        /// Static resources used by ActorFactory and the add-buff handler; Destroy clears it and
        /// sets it to null.
        /// </summary>
        public static BattleResUtils InsBattleRes = null;
        /// <summary>
        /// Static attack manager replaced by each constructor; it records attackers from attack
        /// messages and may take over pending deaths.
        /// </summary>
        public static Civilization.Lanuch.Utils.AttackManager ShootManager = null;
        /// <summary>
        /// Seed handed to CrateBattleWar; set only through SetBattleData.
        /// </summary>
        private uint mBattleRandomSeed = 0;
        /// <summary>
        /// Chooses in Stop which camp plays the win animation and which plays the fail animation.
        /// </summary>
        private FightResultType mFightResult;
        private string ServerResultInfo = string.Empty;
        /// <summary>
        /// Set by Replay and sent as the bool in the exit event.
        /// </summary>
        private bool isReplay = false;
        /// <summary>
        /// Separate owner object for UpdateFrame, so OnAttackUpdate can unsubscribe itself without
        /// removing OnUpdate, which is registered under this.
        /// </summary>
        private Civilization.Launch.Event.EventDispatcher attackDispatcher = null;
        /// <summary>
        /// Cast from the state passed to SetBattleData; handed to every Team and Actor and used by
        /// Stop to map result to camps.
        /// </summary>
        private ShowAttack mAttackState;

        public Battle()
            : base()
        {
            // Both config reads fall back to 0 when the value cannot be parsed.
            mFightEndTime = API.StringHelper.IntParse(API.Text.GetGameConfigString("Battle_End_Time"), 0);
            mSpeed = API.StringHelper.FloatParse(API.Text.GetGameConfigString("Battle_Default_Speed"), 0f);
            // Initialises the native side before any callback is registered; Destroy calls
            // UnInitNative as its last step.
            NativeToolsEx.InitNative();

            mBattleTeamList = new List<Team>();
            mBattleTeamDict = new Dictionary<int, Team>();
            mBattleActorList = new List<Actor>();
            attackDispatcher = new Civilization.Launch.Event.EventDispatcher();
            ShootManager = new Civilization.Lanuch.Utils.AttackManager();
            // Every handler here must be unregistered in Destroy; the same message numbers are
            // used as keys there.
            NativeToolsEx.RegisterNativeTeamCallBack((int)TEAM_MESSAGE_TYPE.BATTLE_TEAM_CREATE, OnBattleTeamCreateHandler);
            NativeToolsEx.RegisterNativeTeamCallBack((int)TEAM_MESSAGE_TYPE.BATTLE_TEAM_DESTROY, OnBattleTeamDestroyHandler);
            NativeToolsEx.RegisterNativeTeamCallBack((int)TEAM_MESSAGE_TYPE.BATTLE_TEAM_STATE, OnBattleTeamStateHandler);
            NativeToolsEx.RegisterNativeTeamCallBack((int)TEAM_MESSAGE_TYPE.BATTLE_TEAM_DEAD, OnBattleTeamDeadHandler);
            NativeToolsEx.RegisterNativeTeamCallBack((int)TEAM_MESSAGE_TYPE.BATTLE_TEAM_USE_SKILL, OnBattleTeamUseSkillHandler);
            NativeToolsEx.RegisterNativeTeamCallBack((int)TEAM_MESSAGE_TYPE.BATTLE_TEAM_ADD_BUFF, OnBattleTeamAddBuffHandler);
            NativeToolsEx.RegisterNativeTeamCallBack((int)TEAM_MESSAGE_TYPE.BATTLE_TEAM_EXCUTE_BUFF, OnBattleTeamExecuteBuffHandler);
            NativeToolsEx.RegisterNativeTeamCallBack((int)TEAM_MESSAGE_TYPE.BATTLE_TEAM_REMOVE_BUFF, OnBattleTeamRemoveBuffHandler);
            NativeToolsEx.RegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_CREATE, OnBattleActorCreateHandler);
            NativeToolsEx.RegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_DESTROY, OnBattleActorDestroyHandler);
            NativeToolsEx.RegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_REVIVE, OnBattleActorReviveHandler);
            NativeToolsEx.RegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_DEAD, OnBattleActorDeadHandler);
            NativeToolsEx.RegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_STATE, OnBattleActorStateHandler);
            NativeToolsEx.RegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_CHANGE_LAYER, OnBattleActorChangeLayerHandler);
            NativeToolsEx.RegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_ATTACK, OnBattleActorAttackHandler);
            NativeToolsEx.RegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_EFFECT, OnBattleActorEffectHandler);
            NativeToolsEx.RegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_ADD_BUFF, OnBattleActorAddEffectHandler);
            NativeToolsEx.RegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_EXCUTE_BUFF, OnBattleActorExcuteEffectHandler);
            NativeToolsEx.RegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_REMOVE_BUFF, OnBattleActorRemoveBuffHandler);
            NativeToolsEx.RegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_SWITCH_TARGET, OnBattleActorSwitchTargetHandler);
            // On Android the two-actor effect callback is not registered, so
            // OnBattleActorToActorEffectHandler never runs there.
            if (!Civilization.Launch.LaunchInfo.bAndroid)
            {
                NativeToolsEx.RegisterNativeTwoActorsCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_EFFECT, OnBattleActorToActorEffectHandler);
            }
            // Guide ID 1 pushes the true variant of debug parameter 1 on every construction; other
            // cases push the false variant once per process through mSetBattleParm.
            var guide = API.DataService.Get<Civilization.GameLogic.Service.GuideDataService>();
            if (guide != null && guide.mGuideID == 1)
            {
                NativeToolsEx.SetDebugParam(1, true, false);
            }
            else if (!mSetBattleParm)
            {
                NativeToolsEx.SetDebugParam(1, false, false);
                mSetBattleParm = true;
            }
        }

        /// <summary>
        /// Must be called before Load: Create reads the seed, terrain and battle id, and team and
        /// actor creation read mAttackState.
        /// </summary>
        public void SetBattleData(uint terrainType, uint showSceneType, uint battleRandomSeed, string battleId, string resultInfo, FightResultType result, int state)
        {
            mTerrainType = terrainType;
            mShowSceneType = showSceneType;
            mBattleRandomSeed = battleRandomSeed;
            mBattleId = battleId;
            ServerResultInfo = resultInfo;
            mFightResult = result;
            mAttackState = (ShowAttack)state;
        }

        /// <summary>
        /// 加载SLG数据
        /// </summary>
        /// <param name="attacker">进攻方json</param>
        /// <param name="defender">防守方json</param>
        /// <returns></returns>
        public bool Load(string attacker, string defender, ArmyDataPlus armyDataPlus)
        {
            TestParam();

            // Stored before the json check; Create reads its talent lists to build the
            // PreparationPhase, so it is needed whenever both strings are non-empty.
            mArmyDataPlus = armyDataPlus;
            // An empty side returns false without touching the native battle and leaves the
            // previous json properties unchanged.
            if (String.IsNullOrEmpty(attacker) || String.IsNullOrEmpty(defender))
            {
                return false;
            }
            else
            {
                attacker_json = attacker;
                defender_json = defender;
                // The result is Create's: false if the navmesh, the native battle or the army init
                // fails, each of which has also dispatched START_FIGHT_FAIL.
                return Create(); ;
            }
        }

        private void TestParam()
        {
        }

        /// <summary>
        /// 开始战斗
        /// </summary>
        public void Start(int deltaTime)
        {
            // Resets both timelines and the last-frame time so Update treats the next frame as the
            // first and starts simulation from zero.
            misStop = false;
            mLastTime = 0;
            mFightTimeLine = 0;
            mSimTimeLine = 0;
            mFightDeltaTime = deltaTime;
            // Converts milliseconds to seconds, such as 100 giving 0.1, and publishes it through
            // BattleUtils for other battle code.
            mRealFightDeltaTime = deltaTime * 0.001f;
            BattleUtils.RealFightDeltaTime = mRealFightDeltaTime;
            // Clears the global pause setting and the local copy together so a pause left over
            // from an earlier fight does not freeze this one.
            API.Setting.BattlePause = mEnablePause = false;
            mBattleCamera = new BattleCamera();

            // The passive skill stage runs before the command skill stage, and both run before the
            // preparation phase plays.
            NativeToolsEx.BattlePassiveSkillStage(m_pBattle);
            NativeToolsEx.BattleCommandSkillStage(m_pBattle);

            // Frame hooks are only added in OnPreparationComplete, so if SkillPhase is not a
            // PreparationPhase here the battle logs a warning and never starts stepping.
            if(SkillPhase is PreparationPhase)
            {
                (SkillPhase as PreparationPhase).Play();
            }
            else
            {
                Civilization.Launch.Helpers.LogHelper.LogWarning("Battle::Start failed , SkillPhase is null !");
            }
            // The fight panel is told only when its UI state is already running.
            if (API.UIService.StateRunning<Civilization.GameLogic.Service.FightMainPanelService>())
            {
                API.UIService.Get<Civilization.GameLogic.Service.FightMainPanelService>().BeginFight();
            }
            Civilization.Launch.Helpers.LogHelper.Log(" Battle Native Version = " + NativeToolsEx.Version);
        }

        void OnPreparationComplete(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            // The preparation phase is destroyed before the battle phase replaces it, so later
            // team skill and buff messages reach the battle phase only.
            SkillPhase.Destroy();
            SkillPhase = new BattlePhase(this);

            // OnUpdate and OnLateUpdate share the owner key this, while OnAttackUpdate uses
            // attackDispatcher so it can be removed on its own.
            API.UpdateFrame.Add(this, OnUpdate);
            API.LateUpdateFrame.Add(this, OnLateUpdate);
            API.UpdateFrame.Add(attackDispatcher, OnAttackUpdate);
            if (mBattleCamera != null)
            {
                // The camera sizes itself from the actors present when preparation finishes.
                mBattleCamera.StartOrthoSize(mBattleActorList);
            }
        }

        /// <summary>
        /// 终止战斗
        /// 1.外界接口调用
        /// 2.战役结束
        /// </summary>
        public void Stop()
        {
            // Marks the battle stopped, cancels any pending exit timer, halts the camera and
            // shooting, destroys the current phase, and unhooks all three frame handlers before
            // playing result animations.
            misStop = true;
            Civilization.Core.Helpers.Helper.Timer.DestroyTimer(FIGHT_END_TIME_KEY);
            if (mBattleCamera != null)
            {
                mBattleCamera.Stop();
            }
            if (ShootManager != null) {
                ShootManager.Clear();
            }
            if (SkillPhase != null)
            {
                SkillPhase.Destroy();
            }
            API.UpdateFrame.Remove(this);
            API.LateUpdateFrame.Remove(this);
            API.UpdateFrame.Remove(attackDispatcher);

            // Maps the server result to camps through mAttackState: with Attack, Win makes ATTACK
            // teams win and DEFENSE teams fail; with any other state the camps swap, so Win makes
            // DEFENSE teams win. Results other than Win and Failure make both camps fail.
            BATTLE_CAMP attackCamp = (mAttackState == ShowAttack.Attack) ? BATTLE_CAMP.ATTACK : BATTLE_CAMP.DEFENSE;
            BATTLE_CAMP defendCamp = (mAttackState == ShowAttack.Attack) ? BATTLE_CAMP.DEFENSE : BATTLE_CAMP.ATTACK;
            switch (mFightResult)
            {
                case FightResultType.Win:
                    PlayBattleResultWin(attackCamp);
                    PlayBattleResultFail(defendCamp);
                    API.Sound.PlayUIAudio("battle_army_cheer");
                    break;

                case FightResultType.Failure:
                    PlayBattleResultFail(attackCamp);
                    PlayBattleResultWin(defendCamp);
                    break;

                default:
                    PlayBattleResultFail(attackCamp);
                    PlayBattleResultFail(defendCamp);
                    break;
            }
        }

        /// <summary>
        /// Calls Stop on every team; no null check per team.
        /// </summary>
        public void StopActor()
        {
            if (mBattleTeamList != null)
            {
                int count = mBattleTeamList.Count;
                for (int i = 0; i < count; i++)
                {
                    mBattleTeamList[i].Stop();
                }
            }
        }

        public void SetSpeed(float speed)
        {
            // The speed is always stored but only pushed to teams while a native battle exists.
            mSpeed = speed;
            if (m_pBattle != IntPtr.Zero)
            {
                int count = mBattleTeamList.Count;
                for (int i = 0; i < count; i++)
                {
                    mBattleTeamList[i].SetSpeed(speed);
                }
            }
        }

        private void OnLateUpdate(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            // When the end check passes the handler unsubscribes itself before calling
            // OnEnterGameOver, so game-over handling runs once per hookup.
            if (IsBattleEnd)
            {
                API.LateUpdateFrame.Remove(this);
                OnEnterGameOver();
            }
            else
            {
                // Team updates run only while the battle continues.
                LateUpdate();
            }
        }

        void OnEnterGameOver()
        {
            Stop();
            // In super battle debug mode no exit timer is created, so the exit event is never
            // dispatched after the fight ends.
            if (!API.Setting.SuperBattleDebugMode)
            {
                // Delay is reread from the Battle_End_Time config, 0 when unparsable, and handed
                // to the timer under FIGHT_END_TIME_KEY.
                var mFightEndTime = API.StringHelper.IntParse(API.Text.GetGameConfigString("Battle_End_Time"), 0);
                Civilization.Core.Helpers.Helper.Timer.CreateNormalTimer(FIGHT_END_TIME_KEY, mFightEndTime,OnExitBattleScene);
            }
        }

        /// <summary>
        /// Plays the win animation on every team whose camp matches.
        /// </summary>
        void PlayBattleResultWin(BATTLE_CAMP camp)
        {
            for (int i = 0; i < mBattleTeamList.Count; i++)
            {
                if (camp == mBattleTeamList[i].Camp)
                {
                    mBattleTeamList[i].Win();
                }
            }
        }

        /// <summary>
        /// Plays the fail animation on every team whose camp matches.
        /// </summary>
        void PlayBattleResultFail(BATTLE_CAMP camp)
        {
            for (int i = 0; i < mBattleTeamList.Count; i++)
            {
                if (camp == mBattleTeamList[i].Camp)
                {
                    mBattleTeamList[i].Fail();
                }
            }
        }

        /// <summary>
        /// The timer's store is ignored; a new store carrying only isReplay goes with
        /// EXIT_BATTLE_SCENE.
        /// </summary>
        void OnExitBattleScene(VarStore varStore)
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddBool(isReplay);
            DispatchEvent(new Civilization.Launch.Event.BubbleEvent((int)SceneEventType.EXIT_BATTLE_SCENE, store));
        }

        void OnFoucsTarget(Civilization.GameLogic.Event.ObjectEvent oEvent)
        {
            if (mBattleCamera != null)
            {
                // Picks a random child of BattleRoot, that is a random team object; the upper
                // bound of the integer Range is exclusive.
                var index = UnityEngine.Random.Range(0, mBattleObjects.transform.childCount);
                mBattleCamera.FoucsTarget(mBattleObjects.transform.GetChild(index));
            }
        }

        /// <summary>
        /// Polls every frame until the first team reports attack state, then unsubscribes and
        /// dispatches START_BATTLE_SCENE exactly once per hookup.
        /// </summary>
        private void OnAttackUpdate(Launch.Event.BubbleEventBase bEvent)
        {
            for (int i = 0; i < mBattleTeamList.Count; i++)
            {
                if (mBattleTeamList[i].IsAttackState)
                {
                    API.UpdateFrame.Remove(attackDispatcher);
                    DispatchEvent(new Civilization.Launch.Event.BubbleEvent((int)SceneEventType.START_BATTLE_SCENE, null));
                    return;
                }
            }
        }

        /// <summary>
        /// Stops stepping once the end check passes; OnLateUpdate performs the same check and
        /// handles game over.
        /// </summary>
        private void OnUpdate(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            if (IsBattleEnd)
            {
                API.UpdateFrame.Remove(this);
            }
            else
            {
                // The native step runs first, then the shoot manager for this frame.
                Update(mFightDeltaTime);
                if (ShootManager != null) {
                    ShootManager.Update();
                }
            }
        }

        public void Replay()
        {
            // Marks replay mode for the exit event, resets the camera and stops the fight, which
            // also plays the result animations.
            isReplay = true;
            if (mBattleCamera != null)
            {
                mBattleCamera.Rest();
            }
            this.Stop();

            mSpeed = API.StringHelper.FloatParse(API.Text.GetGameConfigString("Battle_Default_Speed"), 0f);

            // Destroys every team, then clears the managed collections and shared BattleData
            // before freeing the native battle.
            for (int i = 0;i<mBattleTeamList.Count;i++) {
                mBattleTeamList[i].Destroy();
            }

            mBattleActorList.Clear();
            mBattleTeamDict.Clear();
            mBattleTeamList.Clear();
            BattleData.Ins.Clear();
            NativeToolsEx.BattleDestroy(m_pBattle);
            // Destroyed immediately rather than at end of frame, so a later Create can make a new
            // BattleRoot without two roots coexisting; the native callbacks stay registered, so a
            // later Load can rebuild on this same instance.
            UnityEngine.Object.DestroyImmediate(mBattleObjects);
            m_pBattle = IntPtr.Zero;
        }

        public override void Destroy()
        {
            // Tears down camera, shooting, frame hooks, teams and phase before the native side, so
            // no managed object is left pointing at freed native data.
            if (mBattleCamera != null)
            {
                mBattleCamera.Destroy();
            }

            if (ShootManager != null)
            {
                ShootManager.Destroy();
            }
            API.UpdateFrame.Remove(this);
            API.LateUpdateFrame.Remove(this);
            for (int i = 0; i < mBattleTeamList.Count; i++)
            {
                mBattleTeamList[i].Destroy();
            }

            if (SkillPhase != null)
            {
                SkillPhase.Destroy();
            }

            // The static resource holder is cleared and nulled, so a later Battle must have it set
            // again before actors are created.
            if (InsBattleRes != null)
            {
                InsBattleRes.ClearWhenLeaveFightScene();
                InsBattleRes = null;
            }

            mBattleActorList.Clear();
            mBattleTeamDict.Clear();
            mBattleTeamList.Clear();
            BattleData.Ins.Clear();
            // Unregisters every message registered in the constructor, using the same keys.
            NativeToolsEx.UnRegisterNativeTeamCallBack((int)TEAM_MESSAGE_TYPE.BATTLE_TEAM_CREATE);
            NativeToolsEx.UnRegisterNativeTeamCallBack((int)TEAM_MESSAGE_TYPE.BATTLE_TEAM_DESTROY);
            NativeToolsEx.UnRegisterNativeTeamCallBack((int)TEAM_MESSAGE_TYPE.BATTLE_TEAM_STATE);
            NativeToolsEx.UnRegisterNativeTeamCallBack((int)TEAM_MESSAGE_TYPE.BATTLE_TEAM_DEAD);
            NativeToolsEx.UnRegisterNativeTeamCallBack((int)TEAM_MESSAGE_TYPE.BATTLE_TEAM_USE_SKILL);
            NativeToolsEx.UnRegisterNativeTeamCallBack((int)TEAM_MESSAGE_TYPE.BATTLE_TEAM_ADD_BUFF);
            NativeToolsEx.UnRegisterNativeTeamCallBack((int)TEAM_MESSAGE_TYPE.BATTLE_TEAM_EXCUTE_BUFF);
            NativeToolsEx.UnRegisterNativeTeamCallBack((int)TEAM_MESSAGE_TYPE.BATTLE_TEAM_REMOVE_BUFF);
            NativeToolsEx.UnRegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_CREATE);
            NativeToolsEx.UnRegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_DESTROY);
            NativeToolsEx.UnRegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_REVIVE);
            NativeToolsEx.UnRegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_DEAD);
            NativeToolsEx.UnRegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_STATE);
            NativeToolsEx.UnRegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_ATTACK);
            NativeToolsEx.UnRegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_EFFECT);
            NativeToolsEx.UnRegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_ADD_BUFF);
            NativeToolsEx.UnRegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_EXCUTE_BUFF);
            NativeToolsEx.UnRegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_REMOVE_BUFF);
            NativeToolsEx.UnRegisterNativeActorCallBack((int)ACTOR_MESSAGE_TYPE.BATTLE_ACTOR_SWITCH_TARGET);
            // The native battle is freed before UnInitNative, which runs last after the dispatcher
            // base is destroyed.
            NativeToolsEx.BattleDestroy(m_pBattle);
            m_pBattle = IntPtr.Zero;
            attacker_json = String.Empty;
            defender_json = String.Empty;
            UnityEngine.GameObject.Destroy(mBattleObjects);
            base.Destroy();
            NativeToolsEx.UnInitNative();
        }
        private bool Create()
        {
            // Builds the preparation phase and listens for its completion, loads static data and
            // the navmesh, creates BattleRoot and the native battle, then initialises armies; each
            // failure logs, dispatches START_FIGHT_FAIL and returns false.
            misStop = false;
            Civilization.Launch.Helpers.LogHelper.LogWarning("Battle::Create Version = " + NativeToolsEx.Version);
            // The phase is built from the talent lists of mArmyDataPlus before any native object
            // exists.
            SkillPhase = new PreparationPhase(this, mArmyDataPlus.attackFreeTalentList, mArmyDataPlus.defenceFreeTalentList);
            SkillPhase.AddEventListener((int)SceneEventType.SCENE_PREPARATION_COMPLETE, OnPreparationComplete);

            //加载战斗相关静态数据
            BattleLoadUtils.LoadBattleData();
            // 加载战斗寻路NavMesh
            UnityEngine.TextAsset asset = Civilization.Core.Helpers.Helper.Asset.LoadAsset(Define.ResourceDefine.FightNavMesh + "all_tiles_navmesh", null) as UnityEngine.TextAsset;
            // Without the navmesh asset no native battle is built.
            if (asset == null)
            {
                Civilization.Launch.Helpers.LogHelper.LogError("Battle::Create NavMesh load failed !");
                DispatchEvent(new Civilization.Launch.Event.BubbleEvent((int)SceneEventType.START_FIGHT_FAIL, null));
                return false;
            }

            // The root exists before the native battle is initialised so team create callbacks
            // have a parent for their objects.
            mBattleObjects = new GameObject("BattleRoot");
            
            // An exception from native creation is logged and control falls through to the
            // zero-pointer check below; the asset is unloaded only when no exception occurs.
            try {
                m_pBattle = NativeToolsEx.CrateBattleWar(asset.bytes, mBattleRandomSeed, mTerrainType, mBattleId);
                if (m_pBattle != IntPtr.Zero)
                {
                    // Bounds are published through BattleUtils only for a created battle.
                    BattleUtils.BattleBounds = NativeToolsEx.GetBattleBounds(m_pBattle);
                }
				Civilization.Core.Helpers.Helper.Asset.UnLoadAsset(asset);
            }
            catch (System.Exception ex )
            {
                Civilization.Launch.Helpers.LogHelper.LogError("Battle::Create Exception = "+ex.Message);
            }
            

            if (m_pBattle == IntPtr.Zero)
            {
                Civilization.Launch.Helpers.LogHelper.LogError("Battle::Create Crate Battle failed !");
                DispatchEvent(new Civilization.Launch.Event.BubbleEvent((int)SceneEventType.START_FIGHT_FAIL, null));
                return false;
            }
            // SCENE_LOADING_COMPLETE is dispatched only after armies initialise successfully.
            if (InitArmyData())
            {
                DispatchEvent(new Civilization.Launch.Event.BubbleEvent((int)SceneEventType.SCENE_LOADING_COMPLETE, null));
                return true;
            }
            else
            {
                Civilization.Launch.Helpers.LogHelper.LogError("Battle::Create Init ArmyData failed !");
                DispatchEvent(new Civilization.Launch.Event.BubbleEvent((int)SceneEventType.START_FIGHT_FAIL, null));
                return false;
            }
        }

        private bool InitArmyData()
        {
            // Checks the stored json rather than the Load arguments; both are set before Create
            // runs.
            if (String.IsNullOrEmpty(attacker_json) || String.IsNullOrEmpty(defender_json))
            {
                Civilization.Launch.Helpers.LogHelper.LogError("Battle::InitArmyData " +
                "attacker = " + attacker_json +
                " defender = " + defender_json);
                return false;
            }
            // Passes both armies' json to the native battle; the rider scan below reads
            // mBattleActorList right after this, so it sees the actors the create callbacks have
            // added by then.
            bool is_success = NativeToolsEx.BattleWarInit(m_pBattle, attacker_json, defender_json);
            // Fog work runs only if SetFightWarFog was called before Load; its result does not
            // change the returned init result.
            if (mFightWarFogMgr != null)
            {
                if (mBattleActorList != null)
                {
                    bool has_hourse = false;
                    for (var i = 0; i < mBattleActorList.Count; ++i)
                    {
                        if (mBattleActorList[i].SoldierType ==
                            Actor.Soldier_Type.SOLDIER_TYPE_RIDER)
                        {
                            has_hourse = true;
                        }
                    }
                    // Any rider halves the refresh interval, so fog follows actors every 2 frames
                    // instead of every 4.
                    mUpdateFightFogFrequency = has_hourse ? 2 : 4;
                }
                mFightWarFogMgr.UpdatePos(GetAllActorsPos());
                mFightWarFogMgr.ShowFogImmediately();
            }
            return is_success;
        }

        public void Pause()
        {
            // Takes the pause flag from the global setting; Update reads the local copy.
            mEnablePause = API.Setting.BattlePause;
        }

        private void Update(int deltaTime)
        {
            // The last-frame time is advanced before the pause check, so time spent paused is not
            // added to the timeline afterwards.
            float mNowTime = UnityEngine.Time.time;
            if (mLastTime == 0)
            {
                mLastTime = mNowTime;
            }
            float dtTime = mNowTime - mLastTime;
            mLastTime = mNowTime;
            if (mEnablePause)
            {
                return;
            }

            // Fixed-step accumulator with at most one native step per frame: with a 0.05 s step
            // and 0.12 s frames, the first frame reaches 0.12 ≥ 0.05 and steps to 0.05, the second
            // reaches 0.24 ≥ 0.10 and steps to 0.10, so slow frames leave the simulation behind
            // real time.
            mFightTimeLine += dtTime;
            if (mFightTimeLine >= mSimTimeLine + mRealFightDeltaTime)
            {
                mSimTimeLine += mRealFightDeltaTime;
                if (m_pBattle != IntPtr.Zero)
                {
                    NativeToolsEx.Update(m_pBattle, deltaTime);
                }
            }
            
            if (mFightWarFogMgr != null)
            {
                // Refreshes fog positions on calls 0, 4, 8 and so on at frequency 4, while LerpFog
                // runs every call.
                if (mUpdateFightFogCount++ % mUpdateFightFogFrequency == 0)
                {
                    mFightWarFogMgr.UpdatePos(GetAllActorsPos());
                }

                mFightWarFogMgr.LerpFog();
            }
        }

        private void LateUpdate()
        {
            // Teams advance by the fixed step in seconds each late frame, not by the real frame
            // time.
            if (m_pBattle != IntPtr.Zero)
            {
                int count = mBattleTeamList.Count;
                for (int i = 0; i < count; i++)
                {
                    mBattleTeamList[i].Update(mRealFightDeltaTime);
                }
            }
        }

        public void SetFightWarFog(FightWarFogMgr fightWarFogMgr)
        {
            mFightWarFogMgr = fightWarFogMgr;
        }

        /// <summary>
        /// Returns a new list holding only non-dead actors' positions; empty when the actor list is
        /// null.
        /// </summary>
        public List<UnityEngine.Vector2> GetAllActorsPos()
        {
            List<UnityEngine.Vector2> actorsPos = new List<UnityEngine.Vector2>();
            if (mBattleActorList == null)
            {
                return actorsPos;
            }
            for (int i = 0; i < mBattleActorList.Count; i++)
            {
                if (mBattleActorList[i].State == Actor.ActorBaseState.ACTOR_BASE_STATE_DEAD)
                {
                    continue;
                }
                actorsPos.Add(mBattleActorList[i].TransformPostion);
            }
            return actorsPos;
        }

        /// <summary>
        /// Searches every team for the id and returns the first match, or null when no team has it.
        /// </summary>
        private Actor GetActor(int actorId)
        {
            Actor actor = null;
            foreach (var item in mBattleTeamDict)
            {
                if (item.Value.TryGetActor(actorId, out actor))
                {
                    return actor;
                }
            }
            return actor;
        }

        /// <summary>
        /// An actor that cannot be resolved reports Layer None.
        /// </summary>
        public Actor.ActorLayer GetActorLayer(IntPtr pActor)
        {
            Actor actor = GetActor(pActor);
            if (actor == null)
            {
                return Actor.ActorLayer.None;
            }
            return actor.ActLayer;
        }

        /// <summary>
        /// Resolves a native actor by its native team id and actor id; returns null for a zero
        /// pointer, an unknown team (with a warning) or an unknown actor.
        /// </summary>
        public Actor GetActor(IntPtr pActor)
        {
            if (pActor != IntPtr.Zero)
            {
                int teamId = NativeToolsEx.GetActorTeamID(pActor);
                int actorId = NativeToolsEx.GetActorID(pActor);
                Team team = null;
                if (GetTeam(teamId, out team))
                {
                    Actor actor = team.GetActor(actorId);
                    if (actor != null)
                    {
                        return actor;
                    }
                }
                else
                {
                    Civilization.Launch.Helpers.LogHelper.LogWarning("BattleWar::OnBattleActorCreateHandler non-exist team teamId = " + teamId);
                }

            }
            return null;
        }


        /// <summary>
        /// Shows the effect on the resolved actor and records it in BattleData; nothing happens if
        /// the actor cannot be resolved.
        /// </summary>
        private void OnBattleActorEffectHandler(IntPtr pActor, string pParams)
        {
            if (pActor != IntPtr.Zero)
            {
                Actor actor = GetActor(pActor);
                if (actor != null)
                {
                    UnityEngine.Vector3 pos = actor.ShowPosition;
                    if (actor.ActLayer == Actor.ActorLayer.Sky)
                    {
                        pos += new UnityEngine.Vector3(-0.6f, 1.5f, 0);
                    }
                    else {
                        pos += new UnityEngine.Vector3(-0.6f, 0f, 0);
                    }
                    VarStore vars = VarStore.CreateVarStore();
                    vars.AddString(pParams);
                    vars.AddVector3(pos);
                    vars.AddObject(actor);
                    actor.ShowActorEffect(pParams);
                    BattleData.Ins.SetActorEffect(actor, pParams);
                }
            }
        }

        /// <summary>
        /// 在两个actor之间
        /// </summary>
        private void OnBattleActorToActorEffectHandler(IntPtr pSrcActor, IntPtr pTargetActor, string pParams)
        {
            if (pSrcActor != IntPtr.Zero && pTargetActor != IntPtr.Zero)
            {
                Actor actor = GetActor(pSrcActor);
                Actor targetActor = GetActor(pTargetActor);
                if (actor != null && targetActor != null)
                {
                    VarStore vars = VarStore.CreateVarStore();
                    string[] paramse = BattleUtils.ResolveBattleParam(pParams);
                    int type = API.StringHelper.IntParse(paramse[0], 0);
                    switch (type)
                    {
                        case 0:
                            {
                                UnityEngine.Vector3 pos = targetActor.ShowPosition;
                                if (targetActor.ActLayer == Actor.ActorLayer.Sky)
                                {
                                    pos += new UnityEngine.Vector3(-0.6f, 1.5f, 0);
                                }
                                else
                                {
                                    pos += new UnityEngine.Vector3(-0.6f, -0.3f, 0);
                                }
                                vars.AddString(pParams);
                                vars.AddVector3(pos);
                                vars.AddObject(targetActor);
                                // Each case dispatches SHOW_FIGHT_EFFECT carrying the raw
                                // parameters, the adjusted position and the chosen actor in that
                                // order, then shows and records the effect on the same actor.
                                DispatchEvent(new Launch.Event.BubbleEvent((int)SceneEventType.SHOW_FIGHT_EFFECT, vars));
                                targetActor.ShowActorEffect(pParams);
                                BattleData.Ins.SetActorEffect(targetActor, pParams);
                            }
                            break;
                        case 1:
                        case 2:
                            {
                                UnityEngine.Vector3 pos = actor.ShowPosition;
                                if (actor.ActLayer == Actor.ActorLayer.Sky)
                                {
                                    pos += new UnityEngine.Vector3(-0.6f, 1.9f, 0);
                                }
                                else
                                {
                                    pos += new UnityEngine.Vector3(-0.6f, 0f, 0);
                                }
                                vars.AddString(pParams);
                                vars.AddVector3(pos);
                                vars.AddObject(actor);
                                DispatchEvent(new Launch.Event.BubbleEvent((int)SceneEventType.SHOW_FIGHT_EFFECT, vars));
                                actor.ShowActorEffect(pParams);
                                BattleData.Ins.SetActorEffect(actor, pParams);
                            }
                            break;
                        default:
                            {
                                UnityEngine.Vector3 pos = targetActor.ShowPosition;
                                if (targetActor.ActLayer == Actor.ActorLayer.Sky)
                                {
                                    pos += new UnityEngine.Vector3(-0.6f, 1.9f, 0);
                                }
                                vars.AddString(pParams);
                                vars.AddVector3(pos);
                                vars.AddObject(targetActor);
                                DispatchEvent(new Launch.Event.BubbleEvent((int)SceneEventType.SHOW_FIGHT_EFFECT, vars));
                                targetActor.ShowActorEffect(pParams);
                                BattleData.Ins.SetActorEffect(targetActor, pParams);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the resolved actor to refresh its target; the message's parameters are not read.
        /// </summary>
        private void OnBattleActorSwitchTargetHandler(IntPtr pActor, string pParams)
        {
            if (pActor != IntPtr.Zero)
            {
                Actor actor = GetActor(pActor);
                if (actor != null)
                {
                    actor.UpdateTarget();
                }
            }
        }

        /// <summary>
        /// The first field is parsed as the buff id, 0 when unparsable; BattleData gets the parsed
        /// number as text, so "07" is recorded as "7".
        /// </summary>
        private void OnBattleActorRemoveBuffHandler(IntPtr pActor, string pParams)
        {
            if (pActor != IntPtr.Zero)
            {
                Actor actor = GetActor(pActor);
                if (actor != null && !String.IsNullOrEmpty(pParams))
                {
                    // 0 表示 BuffId
                    string[] paramses = BattleUtils.ResolveBattleParam(pParams);
                    if (paramses.Length > 0)
                    {
                        int buffId = API.StringHelper.IntParse(paramses[0], 0);
                        actor.RemoveBuff(buffId);
                        BattleData.Ins.RemoveActorBuff(actor, buffId.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Unlike removal, the first field is passed on as text without parsing.
        /// </summary>
        private void OnBattleActorExcuteEffectHandler(IntPtr pActor, string pParams)
        {
            if (pActor != IntPtr.Zero)
            {
                Actor actor = GetActor(pActor);
                if (actor != null && !String.IsNullOrEmpty(pParams))
                {
                    // [效果Id]
                    string[] paramses = BattleUtils.ResolveBattleParam(pParams);
                    if (paramses.Length > 0)
                    {
                        string buffId = paramses[0];
                        actor.ExecuteBuff(buffId);
                        BattleData.Ins.SetActorExeBuff(actor, buffId);
                    }
                }
            }
        }

        /// <summary>
        /// Calls SwitchEffect on every actor in the flat list.
        /// </summary>
        public void SwitchEffect()
        {
            if (mBattleActorList == null)
            {
                return;
            }
            for (int i = 0; i < mBattleActorList.Count; ++i)
            {
                mBattleActorList[i].SwitchEffect();
            }
        }

        /// <summary>
        /// Calls SwitchFlag on every team.
        /// </summary>
        public  void SwitchFlag()
        {
            if (mBattleTeamList== null)
            {
                return;
            }
            for (int i = 0; i < mBattleTeamList.Count; ++i)
            {
                mBattleTeamList[i].SwitchFlag();
            }
        }


        private void OnBattleActorAddEffectHandler(IntPtr pActor, string pParams)
        {
            if (pActor != IntPtr.Zero)
            {
                Actor actor = GetActor(pActor);
                if (actor != null && !string.IsNullOrEmpty(pParams))
                {
                    // [buffId, objectType, objectId]
                    string[] paramses = BattleUtils.ResolveBattleParam(pParams);
                    // All three fields are read, so at least three are required; objectId comes
                    // from index 2.
                    if (paramses.Length > 2)
                    {
                        string buffId = paramses[0];
                        // The object type and id use API.Tools.IntParse, while other handlers use
                        // API.StringHelper.IntParse.
                        EffectObjectType effectObjectType = (EffectObjectType)API.Tools.IntParse(paramses[1]);
                        int objectId = API.Tools.IntParse(paramses[2]);
                        // The source actor always gets the buff and a BattleData record; the
                        // effect lookup below only affects the targets.
                        actor.AddBuff(buffId);
                        BattleData.Ins.SetActorAddBuff(actor, buffId);
                        // 播放BUFF Add
                        Civilization.GameLogic.Xml.Serializer.DBattleEffectInfo effectInfo =  InsBattleRes.GetEffect(buffId + "_Add");
                        if (effectInfo != null) {
                            // An actor target is found by id across all teams; a team target
                            // applies to every actor of that team, dead ones included. Each target
                            // refreshes its target, plays the effect's animation if one is set,
                            // and gets the effect's SourceID as a buff if one is set.
                            if (effectObjectType == EffectObjectType.OBJECT_TYPE_ACTOR)
                            {
                                Actor targetActor = GetActor(objectId);
                                if (targetActor != null)
                                {
                                    targetActor.UpdateTarget();
                                    if (!string.IsNullOrEmpty(effectInfo.Animation)) {
                                        targetActor.DoAnimation(effectInfo.Animation);
                                    }
                                    if (effectInfo != null && !string.IsNullOrEmpty(effectInfo.SourceID))
                                    {
                                        targetActor.AddBuff(effectInfo.SourceID);
                                    }
                                }
                            }
                            else if (effectObjectType == EffectObjectType.OBJECT_TYPE_TEAM)
                            {
                                Team team = null;
                                if (GetTeam(objectId, out team))
                                {
                                    for (int i = 0; i < team.Actors.Count; ++i)
                                    {
                                        team.Actors[i].UpdateTarget();
                                        if (!string.IsNullOrEmpty(effectInfo.Animation))
                                        {
                                            team.Actors[i].DoAnimation(effectInfo.Animation);
                                        }
                                        if (effectInfo != null && !string.IsNullOrEmpty(effectInfo.SourceID))
                                        {
                                            team.Actors[i].AddBuff(effectInfo.SourceID);
                                        }
                                    }
                                }

                            }
                        }
                    }

                }
            }
        }

        private void OnBattleActorStateHandler(IntPtr pActor, string param)
        {
            if (pActor != IntPtr.Zero)
            {
            }
        }

        /// <summary>
        /// The actor leaves the flat list first, then its team; it is destroyed only when the team
        /// reports the removal succeeded.
        /// </summary>
        private void OnBattleActorDestroyHandler(IntPtr pActor, string param)
        {
            if (pActor != IntPtr.Zero)
            {
                int teamId = NativeToolsEx.GetActorTeamID(pActor);
                int actorId = NativeToolsEx.GetActorID(pActor);
                Team team = null;
                if (GetTeam(teamId, out team))
                {
                    Actor actor = team.GetActor(actorId);
                    if (actor != null)
                    {
                        mBattleActorList.Remove(actor);
                        if (team.RemoveActor(actor))
                        {
                            actor.Destroy();
                        }
                    }
                }
                else
                {
                    Civilization.Launch.Helpers.LogHelper.LogWarning("BattleWar::OnBattleActorCreateHandler non-exist team teamId = " + teamId);
                }
            }
        }

        /// <summary>
        /// Revives the actor if found, and refreshes the team's flag colour whether or not the
        /// actor was found.
        /// </summary>
        private void OnBattleActorReviveHandler(IntPtr pActor, string pParams)
        {
            if (pActor != IntPtr.Zero)
            {
                int teamId = NativeToolsEx.GetActorTeamID(pActor);
                int actorId = NativeToolsEx.GetActorID(pActor);
                Team team = null;
                if (GetTeam(teamId, out team))
                {
                    Actor actor = team.GetActor(actorId);
                    if (actor != null)
                    {
                        actor.Reviev();
                    }

                    team.SetFlagColorByActorsState();
                }
                else
                {
                    Civilization.Launch.Helpers.LogHelper.LogWarning("BattleWar::OnBattleActorReviveHandler non-exist team teamId = " + teamId);
                }
            }
        }

        private void OnBattleActorAttackHandler(IntPtr pActor, string pParams)
        {
            if (pActor != IntPtr.Zero)
            {
                // The first '|' field is the target id; the actor is registered with ShootManager
                // only when its Attack call accepts that target.
                string[] pParm = pParams.Split('|');
                if (pParm == null || pParm.Length < 1)
                {
                    return;
                }
                int targetId = API.Tools.IntParse(pParm[0]);

                int teamId = NativeToolsEx.GetActorTeamID(pActor);
                int actorId = NativeToolsEx.GetActorID(pActor);
                Team team = null;
                if (GetTeam(teamId, out team))
                {
                    Actor actor = team.GetActor(actorId);
                    if (null != actor && actor.Attack(targetId))
                    {
                        ShootManager.AddAttacker(actorId);
                    }
                }
                else
                {
                    Civilization.Launch.Helpers.LogHelper.LogWarning("BattleWar::OnBattleActorDeadHandler non-exist team teamId = " + teamId);
                }
            }
        }

        private void OnBattleActorChangeLayerHandler(IntPtr pActor, string pParams)
        {
            if (pActor == IntPtr.Zero)
            {
                return;
            }
            if (String.IsNullOrEmpty(pParams))
            {
                return;
            }

            // Requires exactly two fields, the target id and the layer number, which is cast to
            // ActorLayer; the team's flag colour is refreshed even if the actor is not found.
            string[] pParm = pParams.Split('|');
            if (pParm == null || pParm.Length != 2)
            {
                return;
            }
            int targetId = API.Tools.IntParse(pParm[0]);
            int layer = API.Tools.IntParse(pParm[1]);

            int teamId = NativeToolsEx.GetActorTeamID(pActor);
            int actorId = NativeToolsEx.GetActorID(pActor);
            Team team = null;
            if (GetTeam(teamId, out team))
            {
                Actor.ActorLayer actorLayer = (Actor.ActorLayer)layer;
                Actor actor = team.GetActor(actorId);
                if (actor != null)
                {
                    actor.ChangeLayer(targetId, actorLayer);
                }
                team.SetFlagColorByActorsState();
            }
        }

        private void OnBattleActorDeadHandler(IntPtr pActor, string pParams)
        {
            if (pActor != IntPtr.Zero)
            {
                int teamId = NativeToolsEx.GetActorTeamID(pActor);
                int actorId = NativeToolsEx.GetActorID(pActor);
                // The first non-empty field is the attacker's id; an empty list only logs a
                // warning.
                string [] param_arr = API.StringHelper.Split(pParams,'|',StringSplitOptions.RemoveEmptyEntries);
                if (param_arr.Length > 0)
                {
                    int attackerId = API.StringHelper.IntParse(param_arr[0]);
                    Team team = null;
                    if (GetTeam(teamId, out team))
                    {
                        Actor actor = team.GetActor(actorId);
                        if (actor != null)
                        {
                            // When AddDeceased returns false the actor dies right away; otherwise
                            // its death is left to ShootManager.
                            if (!ShootManager.AddDeceased(attackerId,actor)) {
                                actor.Dead();
                            }
                        }
                        // The flag colour is refreshed after the death is handled, even if the
                        // actor was not found.
                        team.SetFlagColorByActorsState();
                    }
                    else
                    {
                        Civilization.Launch.Helpers.LogHelper.LogWarning("BattleWar::OnBattleActorDeadHandler non-exist team teamId = " + teamId);
                    }
                }
                else
                {
                    Civilization.Launch.Helpers.LogHelper.LogWarning("BattleWar::OnBattleActorDeadHandler pParams = " + pParams);
                }
            }
        }

        private void OnBattleActorCreateHandler(IntPtr pActor, string param)
        {
            if (pActor != IntPtr.Zero)
            {
                int teamId = NativeToolsEx.GetActorTeamID(pActor);
                Team team = null;
                if (GetTeam(teamId, out team))
                {
                    // The team's child object is found by its team-id name, which
                    // OnBattleTeamCreateHandler gave it, so team creation must come first.
                    Transform trans = mBattleObjects.transform.Find(teamId.ToString());
                    if (trans != null)
                    {
                        Actor actor = ActorFactory(team, pActor, trans.gameObject, mAttackState);
                        // A rejected actor is destroyed and never enters the flat list; an
                        // accepted one is announced first, then its model loads and its initial
                        // properties are recorded.
                        if (team.AddActor(actor))
                        {
                            if (HasEventListener((int)SceneEventType.INIT_FIGHT_ACTOR))
                            {
                                VarStore store = VarStore.CreateVarStore();
                                store.AddObject(team);
                                store.AddObject(actor);
                                DispatchEvent(new Launch.Event.BubbleEvent((int)SceneEventType.INIT_FIGHT_ACTOR, store));
                            }
                            actor.LoadModel();
                            mBattleActorList.Add(actor);
                            BattleData.Ins.SetInitActorProp(actor, actor.GetActorProp());
                        }
                        else
                        {
                            actor.Destroy();
                        }
                    }
                    else
                    {
                        Civilization.Launch.Helpers.LogHelper.LogWarning("BattleWar::OnBattleActorCreateHandler non-exist team Transform = ", teamId);
                    }
                }
                else
                {
                    Civilization.Launch.Helpers.LogHelper.LogWarning("BattleWar::OnBattleActorCreateHandler non-exist team teamId = ", teamId);
                }
            }
        }

        private Actor ActorFactory(Team team, IntPtr pActor, GameObject parent, ShowAttack showAttack)
        {
            // The native sub-soldier type is mapped through InsBattleRes to an ACTOR_TYPE, which
            // picks the class: Cavalry, Hussar, HeavyCavalry and CrazyCavalry all build
            // CrazyCavalry2D, and unknown types log a warning and fall back to ActorBase2D.
            int type = NativeToolsEx.GetSubSoldierType(pActor);
            ACTOR_TYPE actorType = (ACTOR_TYPE)InsBattleRes.GetActorType(type);
            Civilization.Launch.Define.GameDefine.SoldierType soldierType = InsBattleRes.GetSoldierType(type);
            bool use3Dmodle = false;
            switch (actorType)
            {
                case ACTOR_TYPE.Infantry:
                case ACTOR_TYPE.Archer:
                case ACTOR_TYPE.Shield:
                case ACTOR_TYPE.Gunman:
                case ACTOR_TYPE.Swordsman:
                    if (showAttack == ShowAttack.Attack)
                    {
                        if (use3Dmodle)
                        {
                            return new ActorBase3D(team, pActor, parent, showAttack);
                        }
                        else
                        {
                            return new ActorBase2D(team, pActor, parent, showAttack);
                        }
                    }
                    else
                    {
                        if (use3Dmodle)
                        {
                            return new ActorBase3D(team, pActor, parent, showAttack);
                        }
                        else
                        {
                            return new ActorBase2D(team, pActor, parent, showAttack);
                        }
                    }

                case ACTOR_TYPE.Cavalry:
                case ACTOR_TYPE.Hussar:
                case ACTOR_TYPE.HeavyCavalry:
                    return new CrazyCavalry2D(team, pActor, parent, showAttack);
                case ACTOR_TYPE.CrazyCavalry:
                    return new CrazyCavalry2D(team, pActor, parent, showAttack);
                case ACTOR_TYPE.BowCavalry:
                    return new BowCavlary2D(team, pActor, parent, showAttack);
                case ACTOR_TYPE.Catapult:
                    return new Catapult2D(team, pActor, parent, showAttack);
                case ACTOR_TYPE.SkyActor:
                    return new SkyActor2D(team, pActor, parent, showAttack);
                default:
                    Launch.Helpers.LogHelper.LogWarning("Battle::ActorFactory not found type = " + actorType);
                    return new ActorBase2D(team, pActor, parent, showAttack);
            }
        }

        private int GetDireSoldier(Direction direction)
        {
            int solderCount = 0;
            for (int i = 0; i < mBattleTeamList.Count; i++)
            {
                if (mBattleTeamList[i].showDirection == direction)
                {
                    solderCount += mBattleTeamList[i].TeamSoldierCount;
                }
            }
            return solderCount;
        }

        /// <summary>
        /// Leaves team null when the id is not registered.
        /// </summary>
        public bool GetTeam(int teamId, out Team team)
        {
            if (mBattleTeamDict.TryGetValue(teamId, out team))
            {
                return true;
            }
            return false;
        }

        private bool Contains(int teamId)
        {
            return mBattleTeamDict.ContainsKey(teamId);
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated id, so callers check Contains first, as the team
        /// create handler does.
        /// </summary>
        private void Add(int teamId, Team team)
        {
            mBattleTeamDict.Add(teamId, team);
            mBattleTeamList.Add(team);
        }

        /// <summary>
        /// Removes the team from both collections and destroys it; an unknown id only logs a
        /// warning.
        /// </summary>
        private void Remove(int teamId)
        {
            if (mBattleTeamDict != null)
            {
                Team team = null;
                if (mBattleTeamDict.TryGetValue(teamId, out team))
                {
                    mBattleTeamDict.Remove(teamId);
                    mBattleTeamList.Remove(team);
                    team.Destroy();
                }
                else
                {
                    Civilization.Launch.Helpers.LogHelper.LogWarning("BattleWar::Remove Destroy a non-existent unit teamId = " + teamId);
                }
            }
            else
            {
                Civilization.Launch.Helpers.LogHelper.LogWarning("BattleWar::Remove mBattleTeamDict is null teamId = " + teamId);
            }
        }

        /// <summary>
        /// The four team skill and buff handlers forward to whichever phase is current and are
        /// dropped while SkillPhase is null.
        /// </summary>
        private void OnBattleTeamRemoveBuffHandler(IntPtr pTeam, string pParams)
        {
            if (SkillPhase != null)
            {
                SkillPhase.OnBattleTeamRemoveBuffHandler(pTeam, pParams);
            }
        }

        private void OnBattleTeamAddBuffHandler(IntPtr pTeam, string pParams)
        {
            if (SkillPhase != null)
            {
                SkillPhase.OnBattleTeamAddBuffHandler(pTeam, pParams);
            }
        }

        private void OnBattleTeamExecuteBuffHandler(IntPtr pTeam, string pParams)
        {
            if (SkillPhase != null)
            {
                SkillPhase.OnBattleTeamExecuteBuffHandler(pTeam, pParams);
            }
        }

        private void OnBattleTeamUseSkillHandler(IntPtr pTeam, string pParams)
        {
            if (SkillPhase != null)
            {
                SkillPhase.OnBattleTeamUseSkillHandler(pTeam, pParams);
            }
        }

        /// <summary>
        /// The first field is the new state number, 0 when unparsable; messages for unknown teams
        /// or with empty parameters are ignored.
        /// </summary>
        private void OnBattleTeamStateHandler(IntPtr pTeam, string param)
        {
            if (pTeam != IntPtr.Zero)
            {
                Team team = null;
                int teamId = NativeToolsEx.GetTeamID(pTeam);
                if (GetTeam(teamId, out team))
                {
                    // 0 表示状态类型
                    if (!String.IsNullOrEmpty(param))
                    {
                        string[] paramses = BattleUtils.ResolveBattleParam(param);
                        if (paramses.Length > 0)
                        {
                            int teamState = API.StringHelper.IntParse(paramses[0], 0);
                            team.ChangeState(teamState);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plays the team's death handling; unknown team ids are ignored silently.
        /// </summary>
        private void OnBattleTeamDeadHandler(IntPtr pTeam, string pParams)
        {
            if (pTeam != IntPtr.Zero)
            {
                int teamId = NativeToolsEx.GetTeamID(pTeam);
                Team team = null;
                if (GetTeam(teamId, out team))
                {
                    team.Dead();
                }
            }
        }

        /// <summary>
        /// Removes and destroys the managed team; its actors are not removed from the flat actor
        /// list here.
        /// </summary>
        private void OnBattleTeamDestroyHandler(IntPtr pTeam, string param)
        {
            if (pTeam != IntPtr.Zero)
            {
                int teamId = NativeToolsEx.GetTeamID(pTeam);
                Remove(teamId);
            }
        }

        /// <summary>
        /// Creates a child of BattleRoot named by the team id with identity local transform, loads
        /// the team, registers it, records its initial properties and announces it; a repeated team
        /// id only logs a warning.
        /// </summary>
        private void OnBattleTeamCreateHandler(IntPtr pTeam, string param)
        {
            if (pTeam != IntPtr.Zero)
            {
                int teamId = NativeToolsEx.GetTeamID(pTeam);
                if (!Contains(teamId))
                {
                    GameObject go = new GameObject(teamId.ToString());

                    go.transform.SetParent(mBattleObjects.transform);
                    go.transform.localScale = Vector3.one;
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = Quaternion.identity;

                    Team team = new Team(pTeam, go, mAttackState, mArmyDataPlus);
                    team.Load();
                    Add(teamId, team);
                    BattleData.Ins.SetInitTeamProp(team, team.GetTeamProp());
                    if (HasEventListener((int)SceneEventType.INIT_FIGHT_TEAM))
                    {
                        VarStore store = VarStore.CreateVarStore();
                        store.AddObject(team);
                        DispatchEvent(new Launch.Event.BubbleEvent((int)SceneEventType.INIT_FIGHT_TEAM, store));
                    }
                }
                else
                {
                    Civilization.Launch.Helpers.LogHelper.LogWarning("BattleWar::OnBattleTeamCreateHandler create an already exist team IntPtr = " + pTeam);
                }
            }
        }
    }

}
