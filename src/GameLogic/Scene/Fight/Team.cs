/*
 * Wraps a native team handle (m_pTeam) and its Actor list. It reads camp, id, state, soldier count
 * and position through NativeToolsEx and relays stop, win, fail, speed and buff commands to each
 * actor. Load reads war-flag style data and loads the flag model asynchronously;
 * OnLoadFlagComplete instantiates it, and Update then eases it toward the team's display position
 * and scale every frame. State changes toggle actor visibility and flag transparency for the cover
 * states. Skills record the casting id in BattleData and dispatch bubble events. Destroy tears
 * everything down and zeroes the handle, after which the native-backed getters return defaults.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Pools;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using Civilization.Launch.Scene.Fight;
using Civilization.Launch.Utils.Character;
using Civilization.Core.Var;
using UnityEngine;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Define;
using Civilization.Core.Helpers;
using Civilization.Launch.Utils.Character.Data;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.UI;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.Scene.Fight
{
    public class Team : EventDispatcher
    {
        /// <summary>
        /// When this is IntPtr.Zero, as after Destroy, TeamState, IsAttackState, ShowPos and
        /// TeamSoldierCount fall back to defaults, and SetSpeed and Update skip the actor loop.
        /// </summary>
        private IntPtr m_pTeam = IntPtr.Zero;
        private GameObject mGameObject = null;
        private List<Actor> mActors = null;
        //此方向系数的来源于showAttack，1 靠近士兵正方向，-1靠近士兵反方向
        private int directionCoefficient = 1;
        /// <summary>
        /// Values are cast directly from the native team state integer, so their numbers must match
        /// it.
        /// </summary>
        public enum State
        {
            TS_TYPE_NONE = -1,
            TS_TYPE_MARCH = 0,			//行军
            TS_TYPE_COVER_MARCH = 1,		//掩护行军
            TS_TYPE_STANDBY = 2,			//待机
            TS_TYPE_TAKE_COVER = 3,		//隐蔽
            TS_TYPE_MARCH_TARGET = 4,	//打击目标
            TS_TYPE_FREE_MOVE = 5,		//自由移动
            TS_TYPE_WAIT_TARGET = 6,	//等待
            TS_TYPE_AVOID = 7,			//规避
            TS_TYPE_MAX = 8,
        };
        /// <summary>
        /// Event ids carried by BubbleEvent; PlayFreeTalent and PlaySkill dispatch the first two
        /// here.
        /// </summary>
        public const int TEAM_EVENT_USE_FREETALENT = 1010;
        public const int TEAM_EVENT_USE_SKILL = 1001;
        public const int TEAM_EVENT_ADD_SKILL_EFFECT = 1002;
        public const int TEAM_EVENT_REMOVE_SKILL_EFFECT = 1003;
        /// <summary>
        /// Camp, id and army position are read once from the native handle. directionCoefficient is
        /// 1 for ShowAttack.Attack and -1 otherwise, and the team's casting skill id in BattleData
        /// is reset to 0.
        /// </summary>
        public Team(IntPtr pTeam, GameObject gameobject, ShowAttack showAttack, ArmyDataPlus armydataPlus)
        {
            mGameObject = gameobject;
            mActors = new List<Actor>();
            effects = new List<Effect>();
            m_pTeam = pTeam;
            Camp = (BATTLE_CAMP)NativeToolsEx.GetTeamCamp(pTeam);
            mTeamId = NativeToolsEx.GetTeamID(pTeam);
            mArmyPos = NativeToolsEx.GetArmyPos(pTeam);
            mArmyDataPlus = armydataPlus;
            directionCoefficient = showAttack == ShowAttack.Attack ? 1 : -1;
            showDirection = BattleUtils.GetBattleDiretion(showAttack, Camp);
            BattleData.Ins.SetCastingSkillId(mTeamId, 0);
        }
        public GameObject gameObject
        {
            get { return mGameObject; }
        }

        public List<Actor> Actors
        {
            get { return mActors; }
        }

        public BATTLE_CAMP Camp
        {
            get;
            private set;
        }

        public Direction showDirection
        {
            get;
            private set;
        }
        //队伍ID 由CPP下传
        public int TeamId
        {
            get { return mTeamId; }
        }

        public int ArmyPos
        {
            get { return mArmyPos; }
        }

        /// <summary>
        /// Read live from native code on every access, not cached.
        /// </summary>
        public State TeamState
        {
            get
            {
                if (m_pTeam != IntPtr.Zero)
                {
                    return (State)NativeToolsEx.GetTeamState(m_pTeam);
                }
                return State.TS_TYPE_NONE;
            }
        }
        /// <summary>
        /// True as soon as one actor is attacking or move-attacking; an empty team gives false.
        /// </summary>
        public bool IsAttackState
        {
            get
            {
                if (m_pTeam != IntPtr.Zero)
                {
                    int aLen = mActors.Count;
                    Actor act;
                    for (int i = 0; i < aLen; ++i)
                    {
                        act = mActors[i];
                        if (act != null)
                        {
                            if (act.State == Actor.ActorBaseState.ACTOR_BASE_STATE_ATTACK ||
                                act.State == Actor.ActorBaseState.ACTOR_BASE_STATE_MOVE_ATTACK)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }

        //队伍的真实坐标
        private Vector3 mShowPos = Vector3.zero;
        /// <summary>
        /// Refreshes mShowPos from the native position when the read succeeds. Otherwise it returns
        /// the last computed value, which is Vector3.zero before any success.
        /// </summary>
        public Vector3 ShowPos
        {
            get
            {
                if (m_pTeam != IntPtr.Zero && NativeToolsEx.GetTeamPos(m_pTeam, ref mPosition))
                {
                    BattleUtils.TransformShowPos(mPosition.position, directionCoefficient, ref mShowPos);
                    return mShowPos;
                }
                return mShowPos;
            }
        }

        //队伍初始属性，包括各层属性、方向、当前状态、buff对象指针。
        public string GetTeamProp()
        {
            return NativeToolsEx.GetTeamProp(m_pTeam);
        }

        /// <summary>
        /// 表示当前Team是否一样
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>一样 返回 true ，不一样返回false</returns>
        public override bool Equals(object obj)
        {
            // Two Team objects are equal when they wrap the same native handle.
            Team temp = obj as Team;
            if (temp != null)
            {
                return temp.m_pTeam == this.m_pTeam;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns 0 once the handle is gone.
        /// </summary>
        public int TeamSoldierCount
        {
            get
            {
                int result = 0;
                if (m_pTeam != IntPtr.Zero)
                {
                    result = NativeToolsEx.GetTeamSoldierCount(m_pTeam);
                }
                return result;
            }
        }
        /// <summary>
        /// Picks flag data by showDirection: Left_Blue uses the blue arrays, Right_Red the red
        /// ones, and any other direction loads nothing. It returns early when the style serializer
        /// or mArmyDataPlus is missing.
        /// </summary>
        public void Load()
        {
            //加载军旗
            StyleConfSerializer serial = API.Serial.GetXmlSerializer<StyleConfSerializer>(string.Empty);
            if (serial == null || mArmyDataPlus == null)
            {
                return;
            }
            VarStore st = VarStore.CreateVarStore();
            if (showDirection == Direction.Left_Blue)
            {
                StyleConfInfo info = null;
                // On the blue side, directionCoefficient -1 picks defFlagType and 1 picks
                // atkFlagType.
                if (directionCoefficient == -1)
                {
                    info = serial.GetDataByID(mArmyDataPlus.defFlagType, STYLE_TYPE.STYLE_TYPE_WARFLAG);
                }
                else
                {
                    info = serial.GetDataByID(mArmyDataPlus.atkFlagType, STYLE_TYPE.STYLE_TYPE_WARFLAG);
                }
                if (info != null)
                {
                    // The level is clamped into the array. With 8 images, atkFlagLv 10 gives index
                    // 7 and atkFlagLv 0 gives index 0.
                    int flagLv = (mArmyDataPlus.atkFlagLv - 1); //索引是0开始的 flagLv是1到8的索引
                    if (flagLv >= info.BlueImgArray.Length)
                    {
                        flagLv = info.BlueImgArray.Length - 1;
                    }
                    flagLv = (flagLv < 0) ? 0 : flagLv;//天杀的容错
                    // Scale and offset go into the VarStore at positions 0 and 1, read back in
                    // OnLoadFlagComplete, and into the fields Update uses later.
                    st.AddFloat(info.BlueScaleArr[flagLv]);
                    st.AddVector3((Vector3)info.BlueOffsetArr[flagLv]);
                    mFlagScaleRate = info.BlueScaleArr[flagLv];
                    mFlagPosOffset = (Vector3)info.BlueOffsetArr[flagLv];
                    string strModelName = string.Empty;
                    // Walks upward from the chosen level to the first entry not equal to "0", so a
                    // level without its own model uses the next higher one.
                    for (int i = flagLv; i < info.BlueImgArray.Length; i++)
                    {
                        if (info.BlueImgArray[i] != "0")
                        {
                            strModelName = API.StringHelper.StringBuilder(ResourceDefine.FlagModel, info.BlueImgArray[i]);
                            break;
                        }
                    }
                    // Loading is asynchronous; the flag appears only once OnLoadFlagComplete runs.
                    Helper.Asset.LoadAssetAsync(strModelName, OnLoadFlagComplete, st);
                }
                else
                {
                    LogHelper.LogError("BattleWar:: atkFlagType: ", mArmyDataPlus.atkFlagType.ToString()," doesnt exist");
                }

            }
            else if (showDirection == Direction.Right_Red)
            {
                StyleConfInfo info = null;
                // Mirror of the blue branch: here -1 picks atkFlagType and 1 picks defFlagType,
                // and the level comes from defFlagLv.
                if (directionCoefficient == -1)
                {
                    info = serial.GetDataByID(mArmyDataPlus.atkFlagType, STYLE_TYPE.STYLE_TYPE_WARFLAG);
                }
                else
                {
                    info = serial.GetDataByID(mArmyDataPlus.defFlagType, STYLE_TYPE.STYLE_TYPE_WARFLAG);
                }
                if (info != null)
                {
                    int flagLv = (mArmyDataPlus.defFlagLv - 1); //索引是0开始的 flagLv是1到8的索引
                    if (flagLv >= info.RedImgArray.Length)
                    {
                        flagLv = info.RedImgArray.Length - 1;
                    }
                    flagLv = (flagLv < 0) ? 0 : flagLv;//天杀的容错
                    st.AddFloat(info.RedScaleArr[flagLv]);
                    st.AddVector3((Vector3)info.RedOffsetArr[flagLv]);
                    mFlagScaleRate = info.RedScaleArr[flagLv];
                    mFlagPosOffset = (Vector3)info.RedOffsetArr[flagLv];
                    string strModelName = string.Empty;
                    for (int i = flagLv; i < info.RedImgArray.Length; i++)
                    {
                        if (info.RedImgArray[i] != "0")
                        {
                            strModelName = API.StringHelper.StringBuilder(ResourceDefine.FlagModel, info.RedImgArray[i]);
                            break;
                        }
                    }
                    Helper.Asset.LoadAssetAsync(strModelName, OnLoadFlagComplete, st);
                }
                else
                {
                    LogHelper.LogError("BattleWar:: defFlagType: ", mArmyDataPlus.defFlagType.ToString(), " doesnt exist");
                }
            }
        }
        /// <summary>
        /// Reads the scale at index 0 and the offset at index 1, in the order Load added them.
        /// </summary>
        private void OnLoadFlagComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            if (oAsset != null && varStore != null)
            {
                float flagScale = varStore.GetFloat(0);
                Vector3 flagPosOffset = varStore.GetVector3(1);
                flagObject = Helper.Asset.Instantiate(oAsset) as GameObject;
                // Without a NonoDirData component, the instance is destroyed and no flag
                // controller is created.
                NonoDirData flagnonoData = flagObject.GetComponent<NonoDirData>();
                if (flagnonoData != null)
                {
                    flagController = new FlagController(flagnonoData);
                    flagController.Init();
                    // Plays Idle at the current display position; this ShowPos read also refreshes
                    // mShowPos, which is used below. The cover-state alpha is then applied.
                    flagController.Play(ShowPos, Vector3.zero, "Idle");
                    SetFlagShowHideState();
                    if (gameObject != null)
                    {
                        // Parenting with worldPositionStays false keeps local values; the world
                        // position is then set from mShowPos plus the style offset.
                        flagObject.transform.SetParent(gameObject.transform, false);
                        flagObject.transform.position = mShowPos + flagPosOffset;
                        flagObject.transform.localScale = flagObject.transform.localScale * flagScale;
                    }
                    // The visibility setting is applied last.
                    SwitchFlag();
                }
                else
                {
                    LogHelper.LogError("BattleWar:: NonoDirData is null");
                    Helper.Asset.Destroy(flagObject);
                }
            }else
            {
                LogHelper.LogError("BattleWar:: OnLoadFlagComplete failure");
            }
        }
        /// <summary>
        /// Shows or hides the flag according to the ShowBattleFlag setting.
        /// </summary>
        public void SwitchFlag()
        {
            if (flagObject != null)
            {
                flagObject.SetActive(API.Setting.ShowBattleFlag);
            }
        }

        /// <summary>
        /// Removes only the flag; the actors and the team object stay.
        /// </summary>
        public void Dead()
        {
            if (flagObject != null)
            {
                GameObject.Destroy(flagObject);
            }
        }

        /// <summary>
        /// Creates a team-level Effect on this team's transform. It is kept in effects and loaded
        /// only when Effect.ExecuteBuff reports success, so Destroy can release it later.
        /// </summary>
        public void ExecuteBuff(int buffId)
        {
            if (effects != null)
            {
                Effect newEffect = new Effect();
                if (newEffect.ExecuteBuff(buffId.ToString(), mGameObject.transform))
                {
                    effects.Add(newEffect);
                    newEffect.Load(null);
                }
            }
        }

        /// <summary>
        /// The buff id is passed to each actor as a string.
        /// </summary>
        public void AddBuff(int buffId)
        {
            if (mActors == null)
            {
                return;
            }
            for (int i = 0; i < mActors.Count; ++i)
            {
                if (mActors[i] != null)
                {
                    mActors[i].AddBuff(buffId.ToString());
                }
            }
        }

        /// <summary>
        /// Unlike AddBuff, the id is passed to each actor as an int.
        /// </summary>
        public void RemoveBuff(int buffId)
        {
            if (mActors == null)
            {
                return;
            }
            for (int i = 0; i < mActors.Count; ++i)
            {
                if (mActors[i] != null)
                {
                    mActors[i].RemoveBuff(buffId);
                }
            }
        }

        /// <summary>
        /// Linear search by effectId; on a hit it sets effect to the first match.
        /// </summary>
        bool EffectContains(string buffId, ref Effect effect)
        {
            for (int i = 0; i < effects.Count; ++i)
            {
                if (effects[i].effectId == buffId)
                {
                    effect = effects[i];
                    return true;
                }
            }
            return false;
        }
        //播放自由天赋
        public void PlayFreeTalent(string freeTalentID)
        {
            // Only dispatches the talent id as a string in a TEAM_EVENT_USE_FREETALENT event;
            // nothing is played here.
            VarStore store = VarStore.CreateVarStore();
            store.AddString(freeTalentID);
            DispatchEvent(new BubbleEvent(TEAM_EVENT_USE_FREETALENT, store));
        }
        //播放单排技能表现 技能表现播放完成直接发送
        public void PlaySkill(int skillId)
        {
            // The casting id is recorded before the lookup, so BattleData holds it even when no
            // SkillInfo exists.
            BattleData.Ins.SetCastingSkillId(mTeamId, skillId);
            SkillInfo skill = Battle.InsBattleRes.GetSkillInfoById(skillId.ToString());
            if (skill != null)
            {
                //播放技能音效
                if (!string.IsNullOrEmpty(skill.Sound))
                {
                    API.Sound.PlayObjectAudio(skill.Sound, gameObject);
                }

                //播放技能摄像机效果
                if (!string.IsNullOrEmpty(skill.CameraEffect))
                {
                    CameraEffectInfo cameraEffectInfo = Battle.InsBattleRes.GetCameraEffectInfo(skill.CameraEffect);
                    if (cameraEffectInfo != null)
                    {
                        API.Camera.StartFightShakeCamera(cameraEffectInfo.ShakeStrenth, cameraEffectInfo.Rate, cameraEffectInfo.ShakeTime);
                    }
                }
            }
            else
            {
                LogHelper.LogWarning("Actor::AddBuff GetSkillInfoById not found skillId = ", skillId);
            }
            // The event is dispatched whether or not the skill info was found.
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(skillId);
            DispatchEvent(new BubbleEvent(TEAM_EVENT_USE_SKILL, store));
        }
        //队伍状态改变
        public void ChangeState(int prev_state)
        {
            // Compares the caller-supplied previous state with the live native state, and nothing
            // happens when they are equal. Leaving a cover state shows actors and entering one
            // hides them. For example, TAKE_COVER to COVER_MARCH runs ShowActor and then
            // HiddenActor, leaving the actors hidden.
            State p_state = (State)prev_state;
            State n_state = TeamState;
            //界面隐蔽和非隐蔽层之间切换
            if (p_state != n_state)
            {
                if (p_state == State.TS_TYPE_TAKE_COVER || p_state == State.TS_TYPE_COVER_MARCH)
                {
                    ShowActor();
                }
                if (TeamState == State.TS_TYPE_TAKE_COVER || TeamState == State.TS_TYPE_COVER_MARCH)
                {
                    HiddenActor();
                }

                //声音响应按钮
                if (TeamState == State.TS_TYPE_MARCH || TeamState == State.TS_TYPE_MARCH_TARGET)
                {
                    API.Sound.PlayObjectAudio("system_button_all_3", gameObject);
                }
                else if (TeamState == State.TS_TYPE_FREE_MOVE)
                {
                    API.Sound.PlayObjectAudio("system_button_all_1", gameObject);
                }
            }
        }

        //停止，当谈判被拒绝的时候
        public void Stop()
        {
            int aLen = mActors.Count;
            Actor act;
            for (int i = 0; i < aLen; ++i)
            {
                act = mActors[i];
                if (act != null)
                {
                    act.Stop();
                }
            }
        }

        /// <summary>
        /// Each actor gets Win, then any models collected by RelaseModel go back to their pools.
        /// </summary>
        public void Win()
        {
            int aLen = mActors.Count;
            Actor act;
            for (int i = 0; i < aLen; ++i)
            {
                act = mActors[i];
                if (act != null)
                {
                    act.Win();
                }
            }
            if (mModelTrash != null)
            {
                mModelTrash.Clear();
            }
        }

        public void Fail()
        {
            int aLen = mActors.Count;
            Actor act;
            for (int i = 0; i < aLen; ++i)
            {
                act = mActors[i];
                if (act != null)
                {
                    // Each actor receives the team's live soldier count.
                    act.Fail(TeamSoldierCount);
                }
            }
            if (mModelTrash != null)
            {
                mModelTrash.Clear();
            }
        }

        /// <summary>
        /// Also resets the flag alpha from the new state.
        /// </summary>
        private void HiddenActor()
        {
            int aLen = mActors.Count;
            Actor act;
            for (int i = 0; i < aLen; ++i)
            {
                act = mActors[i];
                if (act != null)
                {
                    act.Hidden();
                }
            }
            SetFlagShowHideState();
        }

        private void ShowActor()
        {
            int aLen = mActors.Count;
            Actor act;
            for (int i = 0; i < aLen; ++i)
            {
                act = mActors[i];
                if (act != null)
                {
                    act.Show();
                }
            }
            SetFlagShowHideState();
        }
        /// <summary>
        /// Alpha is 0.5 in either cover state and 1 otherwise. SetFlagColorByActorsState also sets
        /// this alpha by its own rule, so whichever runs last decides.
        /// </summary>
        private void SetFlagShowHideState()
        {
            if (TeamState == State.TS_TYPE_TAKE_COVER || TeamState == State.TS_TYPE_COVER_MARCH)
            {
                //半透
                if (flagController != null)
                {
                    flagController.SetAlpha(0.5f);
                }
            }
            else
            {
                if (flagController != null)
                {
                    flagController.SetAlpha(1f);
                }
            }
        }

        /// <summary>
        /// Actors are destroyed before the list is cleared and nulled. Zeroing m_pTeam afterwards
        /// makes the native-backed getters return defaults; base.Destroy runs last.
        /// </summary>
        public override void Destroy()
        {
            int aLen = mActors.Count;
            Actor act;
            for (int i = 0; i < aLen; ++i)
            {
                act = mActors[i];
                if (act != null)
                {
                    act.Destroy();
                }
            }
            mActors.Clear();
            mActors = null;
            if (flagController != null)
            {
                flagController.Destroy();
            }
            for (int i = 0; i < effects.Count; ++i)
            {
                effects[i].Destroy();
            }
            effects.Clear();
            if (gameObject != null)
            {
                GameObject.Destroy(gameObject);
            }
            if (flagObject != null)
            {
                GameObject.Destroy(flagObject);
            }

            m_pTeam = IntPtr.Zero;
            base.Destroy();
        }
        /// <summary>
        /// Speed reaches the actors only while the handle is valid.
        /// </summary>
        public void SetSpeed(float speed)
        {
            if (m_pTeam != IntPtr.Zero)
            {
                int aLen = mActors.Count;
                Actor act;
                for (int i = 0; i < aLen; ++i)
                {
                    act = mActors[i];
                    if (act != null)
                    {
                        act.SetSpeed(speed);
                    }
                }
            }
        }

        public void UpdateLastPosition()
        {
        }
        /// <summary>
        /// Each frame, actors are ticked while the handle is valid, then the flag eases toward the
        /// display position plus offset and toward the display scale times the flag scale. Using
        /// deltaTime as the lerp factor closes that fraction of the gap, e.g. 0.016 at 60 fps
        /// closes about 1.6% per frame.
        /// </summary>
        public void Update(float deltaTime)
        {

            if (m_pTeam != IntPtr.Zero)
            {
                int aLen = mActors.Count;
                Actor act;
                for (int i = 0; i < aLen; ++i)
                {
                    act = mActors[i];
                    if (act != null)
                    {
                        act.Update(deltaTime);
                    }
                }
            }
            if (flagObject != null)
            {
                if (NativeToolsEx.GetTeamPos(m_pTeam, ref mPosition))
                {
                    BattleUtils.TransformShowPos(mPosition.position, directionCoefficient,ref mShowPos);
                    BattleUtils.TransformShowScale(mPosition.position, ref mScale);
                    flagObject.transform.position = Vector3.Lerp(flagObject.transform.position, mShowPos + mFlagPosOffset, deltaTime);
                    flagObject.transform.localScale = Vector3.Lerp(flagObject.transform.localScale, mScale * mFlagScaleRate, deltaTime);
                }
            }
        }
        #region private

        /// <summary>
        /// Reparents the object under the team while keeping its world pose, and records it so Win
        /// or Fail returns it to its pool. The trash holder is created on first use.
        /// </summary>
        public void RelaseModel(PrefabPools pools,GameObject go)
        {
            if (pools == null || go == null || mGameObject == null)
            {
                return;
            }
            if (mModelTrash == null)
            {
                mModelTrash = new ModelTrash();
            }
            mModelTrash.AddTrash(pools,go);
            go.transform.SetParent(mGameObject.transform,true);
        }
        /// <summary>
        /// Rejects an actor already in the list and re-evaluates the flag alpha after each
        /// successful add.
        /// </summary>
        public bool AddActor(Actor actor)
        {
            if (!ContainerActor(actor))
            {
                mActors.Add(actor);
                SetFlagColorByActorsState();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike AddActor, this does not recompute the flag alpha.
        /// </summary>
        public bool RemoveActor(Actor actor)
        {
            if (ContainerActor(actor)) 
            {
                mActors.Remove(actor);
                return true;
            }
            return false;
        }

        public bool ContainerActor(Actor actor)
        {
            return mActors.Contains(actor);
        }

        /// <summary>
        /// Returns the first actor with a matching ActorId; on a miss, actor is null and the result
        /// is false.
        /// </summary>
        public bool TryGetActor(int actorId,out Actor actor)
        {
            for (int i = 0; i < mActors.Count; ++i)
            {
                if (mActors[i].ActorId == actorId)
                {
                    actor = mActors[i];
                    return true;
                }
            }
            actor = null;
            return false;
        }

        public Actor GetActor(int actorId)
        {
            for (int i = 0; i < mActors.Count; ++i)
            {
                if (mActors[i].ActorId == actorId)
                {
                    return mActors[i];
                }
            }
            return null;
        }

        /// <summary>
        /// True for an empty list; false as soon as any actor is on the Sky layer.
        /// </summary>
        public bool AllActorsOnTheGround()
        {
            if (Actors == null) {
                return false;
            }
            for (int i = 0; i < Actors.Count; i++)
            {
                if (Actors[i].ActLayer == Actor.ActorLayer.Sky) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Team中actor全部阵亡
        /// </summary>
        /// <returns></returns>
        public bool AllActorsAreDead()
        {
            // Also true for an empty team.
            if (Actors == null)
            {
                return false;
            }
            for (int i = 0; i < Actors.Count; i++)
            {
                if (Actors[i].State != Actor.ActorBaseState.ACTOR_BASE_STATE_DEAD)
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Full alpha when no actor is in the sky or every actor is dead, half otherwise; does
        /// nothing until the flag has loaded.
        /// </summary>
        public void SetFlagColorByActorsState()
        {
            if (flagController != null) {
                flagController.SetAlpha(AllActorsOnTheGround() || AllActorsAreDead() ? 1f : 0.5f);
            }
        }

        private int mTeamId;
        private int mArmyPos;
        /// <summary>
        /// Written by TransformShowScale in Update and multiplied by mFlagScaleRate.
        /// </summary>
        Vector3 mScale = Vector3.one;
        /// <summary>
        /// Stays Vector3.one until Load sets it from the style data.
        /// </summary>
        Vector3 mFlagPosOffset = Vector3.one;
        float mFlagScaleRate = 1f;
        private GameObject flagObject = null;
        private FlagController flagController = null;

        private System.Collections.Generic.List<Effect> effects = null;
        private ArmyDataPlus mArmyDataPlus = null;
        private ModelTrash mModelTrash = null;
        /// <summary>
        /// Filled by GetTeamPos in ShowPos and Update.
        /// </summary>
        private Civilization.Launch.Scene.Fight.ActorPos mPosition;
        #endregion
    }
}
