/*
 * Shows one battle soldier whose simulation runs in native code. It reads the soldier's id, camp,
 * position, velocity, state and attack data through a pointer and mirrors them onto a pooled 2D
 * sprite model. The constructor caches the native data and builds a root object. LoadModel then
 * picks a red or blue model name, and LoadSoldier pops that model from a prefab pool, wraps it in
 * an ActorController and subscribes to its animation events. Each Update eases the root toward the
 * native position, turns the sprite along its velocity and maps the native state to an animation
 * clip, while buff effects, an optional flag and a delayed death explosion follow the same facing,
 * speed and alpha. Destroy announces itself, unhooks the handlers, returns the model to its pool
 * and clears the native pointer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Civilization.GameLogic.Define;
using Civilization.Core.Pools;
using Civilization.Core.Helpers;
using Civilization.Launch.Helpers;
using Civilization.Launch.Event;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.Var;
using Civilization.Launch.Define;
using Civilization.Lanuch.Utils;
using Civilization.Launch.Tools;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.Launch.Utils.Character;
using Civilization.Launch.Utils.Character.Data;

namespace Civilization.GameLogic.Scene.Fight
{
    /// <summary>
    /// 士兵类
    /// </summary>
    public class ActorBase2D : Actor
    {
        #region 属性变量

        /// <summary>
        /// 士兵控制器
        /// </summary>
        protected ActorController actorController = null;
        /// <summary>
        /// Shadow taken from the shared "ActorShadow" pool by LoadShadow and handed back by
        /// ReleaseShadow; a non-null value means this actor currently holds a shadow.
        /// </summary>
        protected GameObject mShadowObj = null;
        /// <summary>
        /// Renderer of the held shadow, set only when the shadow could be parented under parentObj.
        /// </summary>
        protected SpriteRenderer mShadowRender = null;

        /// <summary>
        /// 上一次转换目标时间
        /// </summary>
        protected float mPrevTurnTargetTime = 0f;
        /// <summary>
        /// 多向数据
        /// </summary>
        protected MultidireData multidireData = null;

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="team">阵营</param>
        /// <param name="pActor">士兵指针</param>
        /// <param name="parent">父容器</param>
        /// <param name="showAttack">主显示攻击方</param>
        public ActorBase2D(Team team, IntPtr pActor, GameObject parent ,ShowAttack showAttack)
            : base(team, pActor, parent, showAttack)
        {  
            // 赋值成员对象
            mTeam = team;
            m_pActor = pActor;
            // Starting battle speed comes from the "Battle_Default_Speed" config string; if it
            // does not parse, 0 is used until SetSpeed replaces it.
            BattleSpeed = API.StringHelper.FloatParse(API.Text.GetGameConfigString("Battle_Default_Speed"), 0f);
            effects = new List<Effect>();
            attackMeActorId = new List<int>();
            // Position and velocity start at zero so that code reading them before the first
            // successful native query sees a known value.
            mPosition = GameDefine.ACTOR_POS_ZERO;
            mVelocity = GameDefine.ACTOR_POS_ZERO;

            // 士兵类型
            mSoldierType = (Soldier_Type)NativeToolsEx.GetSoldierType(m_pActor);
            // The native sub soldier type selects the model in LoadModel and the type info looked
            // up at the end of this constructor.
            mSubSoliderType = NativeToolsEx.GetSubSoldierType(m_pActor);

            // 战斗阵营
            BATTLE_CAMP eCamp = (BATTLE_CAMP)NativeToolsEx.GetActorCamp(m_pActor);

            mActorId = NativeToolsEx.GetActorID(m_pActor);
            mTeamId = NativeToolsEx.GetActorTeamID(m_pActor);
            // Velocity is filled in place through ref; the success flag is not checked here, so a
            // failed read leaves the zero set above.
            NativeToolsEx.GetActorVelocity(m_pActor, ref mVelocity);

            // 初始化角色对象
            theObj = new GameObject(mActorId.ToString());
            // The root transform is cached and attached under the given parent with
            // worldPositionStays false, so it keeps local coordinates relative to that parent.
            mTransfrom = theObj.transform;
            mTransfrom.SetParent(parent.transform, false);

            // 转换系数
            directionCoefficient = (showAttack == ShowAttack.Attack ? 1 : -1);
            // 计算方向
            showDirection = BattleUtils.GetBattleDiretion(showAttack, eCamp);

            // The sub type is read again for the type-info lookup; when no serializer is
            // registered, mSsTypeInfo stays unset and PlayExplosionEffect later skips the death
            // explosion.
            int subType = NativeToolsEx.GetSubSoldierType(m_pActor);
            DSubSoldierTypeInfoSer serializer = API.Serial.GetXmlSerializer<DSubSoldierTypeInfoSer>(string.Empty);
            if (null != serializer)
            {
                mSsTypeInfo = serializer.GetInfoBySubSoldierType(subType);
            }
        }

        /// <summary>
        /// Facing comes from the animation controller once a model is loaded; before that, or when
        /// the model had no MultidireData, it reports Right.
        /// </summary>
        public override GameDefine.Direction direction
        {
            get
            {
                if (actorController != null)
                {
                    return actorController.direction;
                }

                return GameDefine.Direction.Right;
            }
        }

        /// <summary>
        /// Two actors are equal when they wrap the same native pointer, whatever their concrete
        /// class; any object that is not an Actor compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var actor = obj as Actor;
            if (actor != null)
            {
                return actor.m_pActor == m_pActor;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion

        /// <summary>
        /// 加载模型
        /// </summary>
        /// <returns></returns>
        public override void LoadModel(float modelHeight = 0f)
        {
            // Both model names are filled through ref by the battle resources; either may come
            // back empty.
            string blue = string.Empty;
            string red = string.Empty;
            Battle.InsBattleRes.GetSoldierModel(mSubSoliderType, ref blue, ref red);

            // A model loads only when at least one name is present and the show direction is
            // Left_Blue or Right_Red; any other direction loads nothing and logs nothing.
            if (string.IsNullOrEmpty(blue) && string.IsNullOrEmpty(red))
            {
                LogHelper.LogError("Loaded model " + mSubSoliderType.ToString() + " failure!");
            }
            else if(showDirection == Direction.Left_Blue)
            {
                // When InnerCityStyle is 1 the name sources swap but the suffix keeps the side,
                // e.g. blue "A" and red "B" on the blue side give "B_Blue" instead of "A_Blue".
                string soldierb = API.Role.InnerCityStyle == 1 ? red : blue;
                LoadSoldier(soldierb + "_Blue", modelHeight);
            }
            else if (showDirection == Direction.Right_Red)
            {
                string soldierr = API.Role.InnerCityStyle == 1 ? blue : red;
                LoadSoldier(soldierr + "_Red", modelHeight);
            }

            // Only actors whose id is a multiple of 4 carry a flag, e.g. ids 0, 4 and 8 do and 5
            // does not; the flag arrives later in OnLoadFlagComplete.
            if(ActorId % 4 == 0)
            {
                Helper.Asset.LoadAssetAsync(ResourceDefine.FlagModel + "SmallFlag", OnLoadFlagComplete);
            }
        }

        protected void LoadShadow()
        {
            // At most one shadow is held per actor, so a second call does nothing.
            if (mShadowObj != null)
            {
                return;
            }

            string shadowPrefabName = "ActorShadow";

            // The pool is looked up by prefab name; the first actor to ask creates it from a clone
            // of the battle prefab, and later actors reuse it.
            Pools pools = null;
            mShadowPrefabPools = null;
            if (Helper.Pool.TryGetPools(shadowPrefabName, out pools))
            {
                mShadowPrefabPools = pools as PrefabPools;
            }
            else
            {
                GameObject prefab = Battle.InsBattleRes.GetPrefab(shadowPrefabName, ResourceDefine.SoldierModel);
                if (null != prefab)
                {
                    mShadowPrefabPools = Helper.Pool.Create(shadowPrefabName, UnityEngine.Object.Instantiate(prefab));
                }
                else
                {
                    LogHelper.LogWarning("Create " + shadowPrefabName + " shadow Pools failure");
                }
            }
            // Without a pool, because the prefab is missing, the actor simply has no shadow.
            if (mShadowPrefabPools == null)
            {
                return;
            }
            mShadowObj = mShadowPrefabPools.PopItem();

            // Without a parent the popped shadow is neither parented nor activated, and
            // mShadowRender stays null.
            if (parentObj != null)
            {
                mShadowObj.transform.SetParent(parentObj.transform, false);
                mShadowObj.gameObject.SetActive(true);

                mShadowRender = mShadowObj.GetComponent<SpriteRenderer>();
            }
        }

        /// <summary>
        /// Nothing to release when no shadow is held.
        /// </summary>
        protected void ReleaseShadow()
        {
            if (mShadowObj == null)
            {
                return;
            }

            string shadowPrefabName = "ActorShadow";

            Pools pools = null;
            mShadowPrefabPools = null;
            // The shadow goes back only if its pool is still registered; otherwise mShadowObj is
            // kept, so a later LoadShadow returns early.
            if (Helper.Pool.TryGetPools(shadowPrefabName, out pools))
            {
                mShadowPrefabPools = pools as PrefabPools;
                mShadowPrefabPools.PushItem(mShadowObj);
                mShadowObj = null;
            }
        }

        /// <summary>
        /// 加载士兵
        /// </summary>
        /// <param name="soldierName">士兵名称</param>
        /// <returns></returns>
        protected void LoadSoldier(string soldierName, float modelHeight = 0f)
        {
            // Cleared first so that a load that finds no MultidireData does not leave the previous
            // model's component in place.
            multidireData = null;
            // Reload path: when a model is already loaded, every effect's visuals are cleared and
            // the current controller is dimmed to half alpha on the "Low" sorting layer before the
            // new model is popped.
            if (null != modelObj && mSoldierPrefabPools != null && mTeam != null)
            {
                if (effects != null)
                {
                    for (int i = 0; i < effects.Count; i++)
                    {
                        if (effects[i] != null)
                        {
                            effects[i].ClearEffect();
                        }
                    }
                }

                actorController.SetSortingLayerName("Low");
                SetAlpha(0.5f);
            }

            Pools pools = null;
            mSoldierPrefabPools = null;
            // Same pool-or-create step as LoadShadow, keyed by the full soldier name such as
            // "X_Blue", so each side and colour has its own pool.
            if (Helper.Pool.TryGetPools(soldierName, out pools))
            {
                mSoldierPrefabPools = pools as PrefabPools;
            }
            else
            {
                GameObject prefab = Battle.InsBattleRes.GetPrefab(soldierName, ResourceDefine.SoldierModel);
                if (null != prefab)
                {
                    mSoldierPrefabPools = Helper.Pool.Create(soldierName, UnityEngine.Object.Instantiate(prefab));
                }
                else
                {
                    LogHelper.LogWarning("Create " + soldierName + " soldier Pools failure");
                }
            }
            // With no pool the method stops early: no new model, no facing, no show state and no
            // ACTOR_CREATED event.
            if (mSoldierPrefabPools == null)
            {
                return;
            }

            // The pooled instance is renamed to its pool key and gets unit scale, so every reuse
            // starts from the same size under parentObj.
            modelObj = mSoldierPrefabPools.PopItem();
            modelObj.name = soldierName;
            if (parentObj != null)
            {
                modelObj.transform.SetParent(parentObj.transform, false);
                modelObj.transform.localScale = Vector3.one;
            }

            // A controller is built only when the prefab carries MultidireData; otherwise
            // actorController keeps its previous value and the new model is not animated through
            // it.
            multidireData = modelObj.GetComponent<MultidireData>();
            if (multidireData != null)
            {
                actorController = new ActorController(multidireData);

                actorController.Init();
                actorController.SetSortingLayerName("Normal");
                actorController.AutoPlay();

                // These four handlers are removed again in Destroy; a new controller created on
                // reload gets its own subscriptions.
                actorController.AddEventListener(BubbleEventType.ANIMATION_FINISH, AnimationFinishedHandler);
                actorController.AddEventListener(BubbleEventType.ANIMATION_PAUSE, AnimationPauseHandler);
                actorController.AddEventListener(BubbleEventType.ANIMATION_KEY, AnimationKeyHandler);
                actorController.AddEventListener(BubbleEventType.ANIMATION_SOUND, AnimationSoundHandler);
                SetAlpha(1f);
            }
            // Update(1f) gives Vector3.Lerp a factor of 1, which snaps position and scale straight
            // to the native values; a deltaTime of exactly 1 also skips the death-effect
            // countdown.
            Update(1f);

            // Initial facing is aimed from a point built from the native x (with y fixed at 1,
            // mapped through directionCoefficient) toward targetPos, and only when the native
            // position read succeeds.
            if (NativeToolsEx.GetActorPos(m_pActor, ref mPosition))
            {
                Vector2 currentPos = Vector3.zero;
                Vector2 targetPos = BattleUtils.RotateRound(Vector3.zero, currentPos, new Vector3(0, 0, 1), BattleUtils.BattleRotationAngle);

                Vector3 p = Vector3.zero;
                BattleUtils.TransformShowPos(new Vector3(mPosition.position.x, 1, 0), directionCoefficient, ref p);

                SetDirection(p, targetPos);
            }

            // A hidden actor drops back to half alpha here, overriding the full alpha set when the
            // controller was built.
            SetShowState();
            modelObj.SetActive(true);
            // modelHeight lifts the model above the parent origin; LoadModel passes 0 unless a
            // caller supplies a height.
            modelObj.transform.localPosition = new Vector3(0, modelHeight, 0);

            Civilization.Launch.Event.BubbleEvent createEvent = null;
            // The event and its VarStore are built only when someone listens; the payload is this
            // actor.
            if (HasEventListener(ACTOR_CREATED))
            {
                VarStore q = VarStore.CreateVarStore();
                q.AddObject(this);

                createEvent = new BubbleEvent(ACTOR_CREATED, q);

                DispatchEvent(createEvent);
            }

            // Effects still in the list are moved under the new model so that they follow it.
            if(effects != null)
            {
                for (int i = 0; i < effects.Count; i++)
                {
                    if(effects[i] != null)
                    {
                        effects[i].SetParent(modelObj.transform);
                    }
                }
            }

        }

        /// <summary>
        /// 旗帜加载回调
        /// </summary>
        /// <param name="oAsset">资源对象</param>
        /// <param name="strFileName">资源名称</param>
        /// <param name="varStore">其他变量</param>
        private void OnLoadFlagComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            // A failed load (null asset) leaves the actor without a flag.
            if (oAsset != null)
            {
                flagObject = Helper.Asset.Instantiate(oAsset) as GameObject;
                // The flag needs a NonoDirData component to be driven; without one the instance is
                // destroyed right away.
                NonoDirData data = flagObject.GetComponent<NonoDirData>();
                if (data != null)
                {
                    flagController = new FlagController(data);

                    flagController.Init();
                    flagController.AutoPlay();

                    if (parentObj != null)
                    {
                        flagObject.transform.SetParent(parentObj.transform, false);
                        // The flag sits at the parent origin, offset from the model only by a tiny
                        // z step.
                        flagObject.transform.localPosition = new Vector3(0, 0, 0.0001f);
                    }

                    // The new flag is turned at once from the current show position toward the
                    // origin, so it does not wait for the next move.
                    SetDirection(mShowPos, Vector3.zero);
                }
                else
                {
                    Helper.Asset.Destroy(flagObject);
                }
            }
        }

        /// <summary>
        /// 士兵加载回调
        /// </summary>
        /// <param name="oAsset">资源对象</param>
        /// <param name="strFileName">资源名称</param>
        /// <param name="varStore">其他变量</param>
        private void OnLoadComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            // Builds the model from a freshly instantiated asset instead of a pool, and then runs
            // the same controller setup, snap update, facing and created event as LoadSoldier.
            if (oAsset != null)
            {
                modelObj = Helper.Asset.Instantiate(oAsset) as GameObject;
                if (parentObj != null)
                {
                    modelObj.transform.SetParent(parentObj.transform, false);
                }

                multidireData = modelObj.GetComponent<MultidireData>();
                actorController = new ActorController(multidireData);

                actorController.Init();
                actorController.SetSortingLayerName("Normal");
                actorController.AutoPlay();

                actorController.AddEventListener(BubbleEventType.ANIMATION_FINISH, AnimationFinishedHandler);
                actorController.AddEventListener(BubbleEventType.ANIMATION_PAUSE, AnimationPauseHandler);
                actorController.AddEventListener(BubbleEventType.ANIMATION_KEY, AnimationKeyHandler);
                actorController.AddEventListener(BubbleEventType.ANIMATION_SOUND, AnimationSoundHandler);

                // 更新
                Update(1f);

                // 方向
                SetDirection(new Vector3(mShowPos.x, 0), Vector3.zero);

                SetShowState();

                if (HasEventListener(ACTOR_CREATED))
                {
                    VarStore q = VarStore.CreateVarStore();
                    q.AddObject(this);
                    BubbleEvent createEvent = new BubbleEvent(ACTOR_CREATED, q);
                    DispatchEvent(createEvent);
                }
            }
        }

        /// <summary>
        /// 停止动作
        /// </summary>
        public override void Stop()
        {
            // Animation stops only when a controller exists, but effects are cleared in every
            // case.
            if (actorController != null)
            {
                actorController.Stop(); 
            }
            ClearEffect();
        }

        /// <summary>
        /// 胜利
        /// </summary>
        public override void Win()
        {
            // Dead actors keep their death pose; living ones cheer facing Right with any colour
            // tint reset to white.
            if (mCurState != ActorBaseState.ACTOR_BASE_STATE_DEAD && actorController != null)
            {
                actorController.Play(GameDefine.Direction.Right, "Cheer");
                actorController.SetColor(Color.white);
            }
            ClearEffect();
        }

        /// <summary>
        /// 失败
        /// </summary>
        public override void Fail(int teamSoldierCount)
        {
            // Fail(0) kills even a living actor, while a positive count makes it stand, e.g. 3
            // survivors means "Stand". An actor the native side already marks dead goes through
            // Dead, which plays the death animation only if it has not played yet.
            if (mCurState != ActorBaseState.ACTOR_BASE_STATE_DEAD)
            {
                if (teamSoldierCount <= 0)
                {
                    Dead();
                }
                else if (actorController != null)
                {
                    actorController.Play("Stand");
                    actorController.SetColor(Color.white);
                }
            }
            else
            {
                Dead();
            }
            ClearEffect();
           
        }

        /// <summary>
        /// 设置速度
        /// </summary>
        /// <param name="speed">速度</param>
        public override void SetSpeed(float speed)
        {
            // BattleSpeed is stored only when a controller exists; without one the flag still gets
            // the new speed, but later UpdateSpeed calls keep using the old BattleSpeed.
            if (actorController != null)
            {
                BattleSpeed = speed;
                actorController.SetSpeed(speed);
            }

            if (flagController != null)
            {
                flagController.SetSpeed(speed);
            }
        }

        /// <summary>
        /// 执行BUFFER
        /// </summary>
        /// <param name="buffId">BufferID</param>
        public override void ExecuteBuff(string buffId)
        {
            // Buffs executed here attach to parentObj rather than the model, and at most one is
            // kept: any existing first entry is destroyed before the new one is added.
            if (effects != null && mCurState != ActorBaseState.ACTOR_BASE_STATE_DEAD)
            {
                Effect eff = new Effect();
                if (eff.ExecuteBuff(buffId, parentObj.transform))
                {
                    if (effects.Count > 0)
                    {
                        // 只上一个buff
                        Effect oldEffect = effects[0];
                        effects.RemoveAt(0);
                        oldEffect.Destroy();
                    }

                    effects.Add(eff);

                    // 执行偏移设置层级
                    eff.Load(SetEffectsLayerHandler);
                }
                else
                {
                    eff.Destroy();
                }
            }
        }

        /// <summary>
        /// 设置特效层级
        /// </summary>
        protected bool SetEffectsLayerHandler()
        {
            // Ground actors put effects on "High" at order 100 and sky actors on "Highest" at
            // order 1000; any other layer leaves sorting unchanged. It always reports success.
            switch (mActorLayer)
            {
                case ActorLayer.Ground:
                    SetEffectSortingLayer("High", 100);
                    break;
                case ActorLayer.Sky:
                    SetEffectSortingLayer("Highest", 1000);
                    break;
            }

            return true;
        }

        /// <summary>
        /// 添加BUFF
        /// </summary>
        /// <param name="buffId">Buffer对应的特效id</param>
        public override void AddBuff(string buffId)
        {
            //战斗特效设置过滤
            if (API.Setting.BattleEffectSetting <= 0)
            {
                return;
            }

            if (effects != null && mCurState != ActorBaseState.ACTOR_BASE_STATE_DEAD)
            {
                // An id already present only restarts that effect's life time. The match is a
                // substring test, so an effect whose stored id contains buffId, for example with a
                // suffix added, counts as present.
                for (int i = 0; i < effects.Count; i++)
                {
                    if (effects[i].effectId.Contains(buffId))
                    {
                        effects[i].ResetLifeTime();
                        return;
                    }
                }
            
                Effect eff = new Effect();
                if (eff.AddBuff(buffId, modelObj.transform))
                {
                    // 超过buff上限,移除最早的一个.
                    if (effects.Count > 5)
                    {
                        Effect oldEffect = effects[0];
                        effects.RemoveAt(0);
                        oldEffect.Destroy();
                    }

                    effects.Add(eff);

                    // 执行偏移设置层级
                    eff.Load(SetEffectsLayerHandler);

                    // Direction-following effects take the controller's current facing immediately
                    // instead of waiting for the next SetDirection.
                    if (eff.TurnDir && actorController != null)
                    {
                        eff.SetDir(actorController.direction);
                    }
                }
                else
                {
                    eff.Destroy();
                }
            }
        }

        public override void SwitchEffect()
        {
            if (effects == null) return;

            // The show setting is read for each effect, and every effect is shown or hidden to
            // match it.
            for (int i = 0; i < effects.Count; i++)
            {
                if (!API.Setting.ShowBattleEffect)
                {
                    effects[i].Hide();
                }
                else
                {
                    effects[i].Show();
                }
            }
        }

        /// <summary>
        /// 移除Buffer
        /// </summary>
        /// <param name="buffId">BufferId</param>
        public override void RemoveBuff(int buffId)
        {
            if (effects != null && mCurState != ActorBaseState.ACTOR_BASE_STATE_DEAD)
            {
                Effect eff = null;
                // The key is the numeric id with the suffix from Effect.GetAddSuffix and must
                // match exactly in EffectContains; only the first match is removed and destroyed.
                if (EffectContains(Effect.GetAddSuffix(buffId.ToString()), ref eff))
                {
                    effects.Remove(eff);
                    eff.Destroy();
                }
            } 
        }

        /// <summary>
        /// Linear scan that returns the first effect with exactly this id through ref; on a miss
        /// the ref argument is left as it was and false is returned.
        /// </summary>
        private bool EffectContains(string buffId, ref Effect effect)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                if (effects[i].effectId == buffId)
                {
                    effect = effects[i];
                    return true;
                }
            }

            return false;
        }
 
        /// <summary>
        /// 设置方向
        /// </summary>
        /// <param name="cPos">当前方向</param>
        /// <param name="tPos">目标方向</param>
        protected void SetDirection(Vector3 cPos, Vector3 tPos)
        {
            // The cast calls the Play overload on CharacterController that takes the current and
            // target positions.
            if (actorController != null)
            {
                ((Civilization.Launch.Utils.Character.CharacterController)actorController).Play(cPos, tPos);
            }

            if (flagController != null)
            {
                flagController.Play(cPos, tPos);
            }

            // 播放特效
            if (effects != null)
            {
                // Direction-following effects copy the facing the controller settled on, so they
                // must be updated after the controller plays.
                for (int i = 0; i < effects.Count; i++)
                {
                    if (effects[i] != null && effects[i].TurnDir && actorController != null)
                    {
                        effects[i].SetDir(actorController.direction);
                    }
                }
            }
        }

        #region 状态管理

        /// <summary>
        /// 更新坐标
        /// </summary>
        /// <param name="deltaTime"></param>
        protected virtual void UpdatePos2D(float deltaTime)
        {
            // The native position is mapped to screen space, mirrored by directionCoefficient, and
            // a scale is derived from the same position; both are skipped when the native read
            // fails.
            if (NativeToolsEx.GetActorPos(m_pActor, ref mPosition))
            {
                BattleUtils.TransformShowPos(mPosition.position, directionCoefficient, ref mShowPos);
                BattleUtils.TransformShowScale(mPosition.position, ref mScale);

                // deltaTime is the Lerp factor, so 0.1 covers 10% of the remaining gap per call
                // and 1 or more jumps straight to the target, since Vector3.Lerp clamps the
                // factor.
                mTransfrom.position = Vector3.Lerp(mTransfrom.position, mShowPos, deltaTime);
                mTransfrom.localScale = Vector3.Lerp(mTransfrom.localScale, mScale, deltaTime);
            }

            // Facing follows the velocity only while it is non-zero; a standing actor keeps the
            // last direction it faced.
            if (NativeToolsEx.GetActorVelocity(m_pActor, ref mVelocity) && mVelocity.position != Vector3.zero)
            {
                SetDirection(mShowPos, mShowPos + Velocity);
            }
        }

        /// <summary>
        /// 获取C++中的士兵状态
        /// </summary>
        /// <returns></returns>
        public ActorBaseState GetActorBaseState()
        {
            // Reads the native state without storing it, unlike UpdateState2D, which overwrites
            // mCurState.
            return (ActorBaseState)NativeToolsEx.GetActorState(m_pActor);
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        protected virtual void UpdateState2D()
        {
            // 状态控制
            ActorBaseState prevState = mCurState;
            // The native state replaces the local one on every tick, including a DEAD value set
            // locally by Dead.
            mCurState = (ActorBaseState)NativeToolsEx.GetActorState(m_pActor);

            // Entering and leaving the dizzy state are logged with the server time, converted from
            // milliseconds to seconds and printed as minutes and seconds.
            if (mCurState == ActorBaseState.ACTOR_BASE_STATE_DIZZY && prevState != ActorBaseState.ACTOR_BASE_STATE_DIZZY)
            {
                LogHelper.Log("Time[" + API.GameTime.ConvertSecsToDateTime(API.GameTime.GetServerTimestamp / 1000).ToString("mm:ss] ") + "ActorID: " + mActorId + " State： " + prevState.ToString() + "    to ACTOR_BASE_STATE_DIZZY ");
            }

            if (mCurState != ActorBaseState.ACTOR_BASE_STATE_DIZZY && prevState == ActorBaseState.ACTOR_BASE_STATE_DIZZY)
            {
                LogHelper.Log("Time[" + API.GameTime.ConvertSecsToDateTime(API.GameTime.GetServerTimestamp / 1000).ToString("mm:ss] ") + "ActorID: " + mActorId + " State from ACTOR_BASE_STATE_DIZZY to " + mCurState.ToString());
            }

            // States with no case here, such as DEAD, start no animation, so the death clip played
            // by Dead is left alone.
            switch (mCurState)
            {
                case ActorBaseState.ACTOR_BASE_STATE_IDLE:
                    ActorStateIdle();
                    break;
                case ActorBaseState.ACTOR_BASE_STATE_MOVE:
                    ActorStateRun();
                    break;
                case ActorBaseState.ACTOR_BASE_STATE_ATTACK:
                    // These calls pass 0, so the "ForceAttack" branch of ActorStateAttack is never
                    // chosen from this switch.
                    ActorStateAttack(0);
                    break;
                case ActorBaseState.ACTOR_BASE_STATE_MOVE_ATTACK:
                    ActorStateMoveAttack(0);
                    break;
                case ActorBaseState.ACTOR_BASE_STATE_DIZZY:
                    ActorStateDizzy();
                    break;
            }
        }

        /// <summary>
        /// 攻击
        /// </summary>
        /// <returns></returns>
        public override bool Attack(int attackType)
        {
            return base.Attack(attackType);
        }

        /// <summary>
        /// 直接执行动作
        /// </summary>
        public override bool DoAnimation(string animation)
        {
            // The speed is refreshed before playing; the result is false when there is no
            // controller to play on.
            UpdateSpeed();
            if (actorController != null)
            {
                actorController.Play(animation);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取士兵属性
        /// </summary>
        /// <returns></returns>
        public override string GetActorProp()
        {
            return base.GetActorProp();
        }

        /// <summary>
        /// 更新目标
        /// </summary>
        public override void UpdateTarget()
        {
            // The native target pointer is resolved to a managed actor and its layer through the
            // fight scene service; a zero pointer or a missing service leaves the target
            // untouched.
            IntPtr targetPtr = NativeToolsEx.GetActorTarget(m_pActor);
            FightSceneService service = API.SceneService.Get<FightSceneService>();
            if (targetPtr != IntPtr.Zero && service != null)
            {
                //目标的pos
                var targetLayer = ActorLayer.None;
                targetLayer = service.GetActorLayer(targetPtr);
                Actor actor = service.GetActor(targetPtr);
                if (actor != null)
                {
                    // The target position is refreshed on every call, even when turning is
                    // throttled below.
                    mTargetPos = actor.ShowPosition;
                    Vector3 finalPos = mTargetPos;

                    // Turns are at most one per 0.2 s of game time: after a turn at 10.0, a call
                    // at 10.1 only updates mTargetPos and returns, while a call at 10.25 turns and
                    // records the new time.
                    if (API.GameTime.Time - mPrevTurnTargetTime < 0.2f)
                    {
                        if (targetLayer == ActorLayer.Sky)
                        {
                            // Targets in the sky are aimed 1.5 units higher.
                            mTargetPos += new Vector3(0, 1.5f, 0);
                        }
                        return;
                    }

                    // 此处修改方向 解决问题：兵种攻击目标位置和朝向问题
                    float finalAngle = MathTools.GetAngle(mShowPos, mTargetPos);
                    var finalDirection = GameDefine.Direction.NULL;
                    finalDirection = MathTools.Get8Direction(mShowPos, finalPos);
                    // The turn time is recorded before turning, which starts the next 0.2 s
                    // window.
                    mPrevTurnTargetTime = API.GameTime.Time;

                    // Facing uses the target's ground position; the sky offset is added only
                    // afterward, so it affects mTargetPos but not the direction.
                    SetDirection(mShowPos, finalPos);
                    if (targetLayer == ActorLayer.Sky)
                    {
                        mTargetPos += new Vector3(0, 1.5f, 0);
                    }
                }
            }
        }

        /// <summary>
        /// 站立状态执行
        /// </summary>
        protected virtual void ActorStateIdle()
        {
            // Uses the State property rather than mCurState to skip dead actors.
            if (State != ActorBaseState.ACTOR_BASE_STATE_DEAD)
            {
                UpdateSpeed();

                if (actorController != null)
                {
                    actorController.Play("Stand");
                }
            }
        }

        /// <summary>
        /// 眩晕状态执行
        /// </summary>
        protected virtual void ActorStateDizzy()
        {
            // Dizzy reuses the standing clip; only its speed setting is refreshed first.
            UpdateSpeed();

            if (actorController != null)
            {
                actorController.Play("Stand");
            }
        }

        /// <summary>
        /// 跑步状态执行
        /// </summary>
        protected virtual void ActorStateRun()
        {
            UpdateSpeed();

            if (actorController != null)
            {
                actorController.Play("Run");
            }
        }

        /// <summary>
        /// 移动状态执行
        /// </summary>
        protected virtual bool ActorStateMoveAttack(int attackState)
        {
            UpdateSpeed();

            if (actorController != null)
            {
                // Returns whether the controller accepted the "MoveAttack" clip.
                return actorController.Play("MoveAttack");
            }
            return false;
        }

        /// <summary>
        /// 攻击状态执行
        /// </summary>
        protected virtual bool ActorStateAttack(int attackState)
        {
            // The native attack type picks the clip: melee plays "Attack" and ranged plays
            // "RemoteAttack", unless attackState 1 forces "ForceAttack". Each path turns toward
            // the target first, and other attack types return false.
            byte eAttackType = (byte)NativeToolsEx.GetActorAttackType(m_pActor);

            if (attackState == 1)
            {
                if (actorController != null)
                {
                    UpdateTarget();

                    if (actorController.Play("ForceAttack"))
                    {
                        return true;
                    }
                }
            }
            else if (eAttackType == (byte)AttackType.ATTACK_TYPE_MELEE)
            {
                if (actorController != null)
                {
                    UpdateTarget();

                    if (actorController.Play("Attack"))
                    {
                        return true;
                    }
                }
            }
            else if (eAttackType == (byte)AttackType.ATTACK_TYPE_RANGED)
            {
                if (actorController != null)
                {
                    UpdateTarget();

                    if (actorController.Play("RemoteAttack"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// 显示
        /// </summary>
        public override void Show()
        {
            // Show and Hidden only switch alpha between 1 and 0.5; a hidden actor stays half
            // visible.
            mShow = true;
            SetShowState();
        }

        /// <summary>
        /// 隐藏
        /// </summary>
        public override void Hidden()
        {
            mShow = false;
            SetShowState();
        }

        /// <summary>
        /// 设置显示状态
        /// </summary>
        protected void SetShowState()
        {
            // Without a controller nothing changes now, but mShow is applied by SetShowState when
            // LoadSoldier builds one.
            if (actorController != null)
            {
                if (mShow)
                {
                    SetAlpha(1.0f);
                }
                else
                {
                    SetAlpha(0.5f);
                }
            }
        }

        /// <summary>
        /// 设置透明度
        /// </summary>
        /// <param name="value"></param>
        protected void SetAlpha(float value)
        {
            // Effects are dimmed along with the model, but only when a controller exists; without
            // one this call does nothing at all.
            if (actorController != null)
            {
                actorController.SetAlpha(value);
                if (effects != null)
                {
                    for (int i = 0; i < effects.Count; i++)
                    {
                        if (effects[i] != null)
                        {
                            effects[i].SetAlpha(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="deltaTime">增量时间</param>
        public override void Update(float deltaTime)
        {
            // Position and state are processed only once the root transform exists, and state only
            // once a controller exists.
            if (mTransfrom != null)
            {
                UpdatePos2D(deltaTime);
                if (actorController != null)
                {
                    UpdateState2D();
                }
            }

            // Death explosion countdown, skipped when deltaTime is exactly 1 so that snap updates
            // do not use it up. After a delay of 1.5 s with 0.5 s frames, it reaches 1.0, 0.5, 0.0
            // and then -0.5, firing on the fourth frame. It is then set to MaxValue so it fires
            // once.
            if (deltaTime != 1)
            {
                playDeadEffectSecond -= deltaTime;
                if (playDeadEffectSecond < 0)
                {
                    playDeadEffectSecond = float.MaxValue;
                    PlayExplosionEffect();
                }
            }

        }

        protected void UpdateSpeed()
        {
            // While attacking, the native percent is added to the base speed rather than
            // multiplied: base 1 with 50 gives 1.5, and with -20 gives 0.8. A percent of 0 leaves
            // the current speed unchanged.
            if (mCurState == ActorBaseState.ACTOR_BASE_STATE_ATTACK)
            {
                int attackSpeedPencent = NativeToolsEx.GetActorAttackSpeedPercent(m_pActor);
                if (attackSpeedPencent != 0)
                {
                    float ratio = attackSpeedPencent / 100f;

                    if (actorController != null)
                    {
                        actorController.SetSpeed(BattleSpeed + ratio);
                    }

                    if (flagController != null)
                    {
                        flagController.SetSpeed(BattleSpeed + ratio);
                    }
                }
            }
            else
            {
                // Outside attack, animation and flag both return to the plain BattleSpeed.
                if (actorController != null)
                {
                    actorController.SetSpeed(BattleSpeed);
                }

                if (flagController != null)
                {
                    flagController.SetSpeed(BattleSpeed);
                }
            }

        }

        protected void PlayExplosionEffect()
        {
            // The explosion prefab is named by the sub type's DeadEffect item and loaded
            // asynchronously; without type info or a DeadEffect there is no explosion.
            if (mSsTypeInfo != null && mSsTypeInfo.DeadEffect != null)
            {
                Helper.Asset.LoadAssetAsync(ResourceDefine.EffectSkillPathNew + mSsTypeInfo.DeadEffect.ItemName, OnExplosionEffectLoaded);
            }
        }

        private void OnExplosionEffectLoaded(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            if (oAsset != null)
            {
                Vector3 pos = Vector3.zero;
                BattleUtils.TransformShowPos(mPosition.position, directionCoefficient, ref pos);
                GameObject eff = Helper.Asset.Instantiate(oAsset) as GameObject;
                // The explosion is placed at the parent's origin and activated only when a parent
                // exists.
                if (parentObj != null)
                {
                    eff.transform.SetParent(parentObj.transform, false);
                    eff.transform.localPosition = Vector3.zero;
                    eff.gameObject.SetActive(true);
                }
            }
        }


        /// <summary>
        /// 死亡
        /// </summary>
        public override void Dead()
        {
            // Effects are cleared on every call, even when the death animation has already played.
            ClearEffect();

            // The flag makes the rest idempotent, so repeated Fail or Dead calls do not restart
            // the death clip or the explosion countdown.
            if (mbPlayedDeadAni)
                return;

            if (mSsTypeInfo != null && mSsTypeInfo.DeadEffect != null)
            {
                // ItemVaule is the explosion delay in seconds, counted down by Update.
                playDeadEffectSecond = mSsTypeInfo.DeadEffect.ItemVaule;
            }

            mbPlayedDeadAni = true;
            // Marked dead locally; the next UpdateState2D replaces this with the native state.
            mCurState = ActorBaseState.ACTOR_BASE_STATE_DEAD;

            if (actorController != null)
            {
                UpdateSpeed();
                actorController.SetColor(Color.white);
                actorController.Play("Death");
                // The corpse moves to the "Low" sorting layer, the same layer used for a model
                // being replaced.
                actorController.SetSortingLayerName("Low");
            }

            // The flag is hidden and its animation stopped, and Reviev reverses both.
            if (flagObject != null)
            {
                flagObject.SetActive(false);
            }
            if (flagController != null)
            {
                flagController.Stop();
            }
        }

        /// <summary>
        /// 复活
        /// </summary>
        public override void Reviev()
        {
            // Clearing the flag lets a later Dead play the death clip again; mCurState is not
            // reset here and comes back from the next UpdateState2D.
            mbPlayedDeadAni = false;

            if (actorController != null)
            {
                UpdateSpeed();
                actorController.Play("Stand");
                // Full alpha undoes the half alpha applied when the death clip finished.
                SetAlpha(1f);
            }

            if (flagObject != null)
            {
                flagObject.SetActive(true);
            }

            if (flagController != null)
            {
                flagController.Start();
            }
        }

        /// <summary>
        /// 清理特效
        /// </summary>
        public virtual void ClearEffect()
        {
            // Every effect is destroyed and the list emptied, but the list itself is kept for
            // later buffs.
            if (effects != null)
            {
                Effect eff = null;
                for (int i = 0; i < effects.Count; i++)
                {
                    eff = effects[i];
                    if (eff != null)
                    {
                        eff.Destroy();
                    }
                }
                effects.Clear();
            }
        }

        /// <summary>
        /// Applies one sorting layer and order to every current effect; effects added later get
        /// theirs through SetEffectsLayerHandler.
        /// </summary>
        public void SetEffectSortingLayer(string sortingLayer, int sortingOrder)
        {
            if (effects != null)
            {
                Effect eff = null;
                for (int i = 0; i < effects.Count; i++)
                {
                    eff = effects[i];
                    if (eff != null)
                    {
                        eff.SetSortingLayer(sortingLayer, sortingOrder);
                    }
                }
            }
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public override void Destroy()
        {
            // The destroy event is sent first, while the model, controller and pointer are still
            // valid for listeners.
            if (HasEventListener(ACTOR_DESTROY))
            {
                VarStore q = VarStore.CreateVarStore();
                q.AddObject(this);
                BubbleEvent destroyEvt = new BubbleEvent(ACTOR_DESTROY, q);
                DispatchEvent(destroyEvt);
            }

            // Handlers are removed before the controller is destroyed, so no animation event
            // reaches this actor afterward.
            if (actorController != null)
            {
                actorController.RemoveEventListener(BubbleEventType.ANIMATION_FINISH, AnimationFinishedHandler);
                actorController.RemoveEventListener(BubbleEventType.ANIMATION_PAUSE, AnimationPauseHandler);
                actorController.RemoveEventListener(BubbleEventType.ANIMATION_KEY, AnimationKeyHandler);
                actorController.RemoveEventListener(BubbleEventType.ANIMATION_SOUND, AnimationSoundHandler);
                actorController.Destroy();
            }
            ClearEffect();

            // The model goes back to its pool instead of being destroyed, so another actor can
            // reuse it.
            if (mSoldierPrefabPools != null)
            {
                mSoldierPrefabPools.PushItem(modelObj);
                mSoldierPrefabPools = null;
            }

            if (flagController != null)
            {
                flagController.Destroy();
            }

            // The root object made in the constructor is destroyed, not pooled.
            if(theObj != null)
            {
                UnityEngine.Object.Destroy(theObj);
            }

            // The native pointer is zeroed just before the base cleanup.
            m_pActor = IntPtr.Zero;
            base.Destroy();
        }

        private void AnimationSoundHandler(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            // Events that are not sound events are ignored; the sound plays on parentObj.
            SpriteAnimationSoundEvent evt = bEvent as SpriteAnimationSoundEvent;
            if (evt != null)
            {
                AnimationSound e = evt.sound;
                if (e != null && parentObj != null)
                {
                    API.Sound.PlayObjectAudio(e.SoundId, parentObj);
                }
            }
        }

        private void AnimationKeyHandler(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            // A key frame's parameter string is passed to Shoot.
            SpriteAnimationKeyEvent evt = bEvent as SpriteAnimationKeyEvent;
            if (evt != null)
            {
                string param = evt.param;
                Shoot(param);
            }
        }

        protected virtual void Shoot(string keyParam)
        {
            // The first ';'-separated token names the projectile prefab, and each later token is
            // parsed as a Vector3 offset that launches one projectile. Fewer than two tokens
            // launches nothing.
            if (!string.IsNullOrEmpty(keyParam))
            {
                string[] datas = API.StringHelper.Split(keyParam, ';', StringSplitOptions.RemoveEmptyEntries);
                if (datas.Length >= 2)
                {
                    string shootPrefabName = datas[0];

                    Pools pools = null;
                    PrefabPools shootPrefabPools = null;
                    // Same pool-or-create step as the models, keyed by the projectile name.
                    if (Helper.Pool.TryGetPools(shootPrefabName, out pools))
                    {
                        shootPrefabPools = pools as PrefabPools;
                    }
                    else
                    {
                        GameObject prefab = Battle.InsBattleRes.GetPrefab(shootPrefabName);
                        if (null != prefab)
                        {
                            shootPrefabPools = Helper.Pool.Create(shootPrefabName, UnityEngine.Object.Instantiate(prefab));
                        }
                        else
                        {
                            LogHelper.LogWarning("Create " + shootPrefabName + "failure");
                        }
                    }

                    for (int i = 1; i < datas.Length; i++)
                    {
                        Vector3 pos = API.StringHelper.ParseVector3(datas[i]);

                        if (shootPrefabPools != null)
                        {
                            GameObject shoot = shootPrefabPools.PopItem();
                            if (shoot != null)
                            {
                                float angle = 0f;
                                // Facing becomes an angle in degrees counterclockwise from Right;
                                // a direction not listed, such as NULL, gives 0.
                                switch (direction)
                                {
                                    case GameDefine.Direction.Down:
                                        angle = 270;
                                        break;
                                    case GameDefine.Direction.Down_Right:
                                        angle = 315;
                                        break;
                                    case GameDefine.Direction.Right:
                                        angle = 0;
                                        break;
                                    case GameDefine.Direction.Up:
                                        angle = 90;
                                        break;
                                    case GameDefine.Direction.Up_Right:
                                        angle = 45;
                                        break;
                                    case GameDefine.Direction.Down_Left:
                                        angle = 225;
                                        break;
                                    case GameDefine.Direction.Up_Left:
                                        angle = 135;
                                        break;
                                    case GameDefine.Direction.Left:
                                        angle = 180;
                                        break;
                                }
                                // The offset is rotated by the facing angle about Z and added to
                                // the show position: facing Up (90) turns offset (1,0,0) into
                                // (0,1,0).
                                Vector3 target = mShowPos + (Quaternion.AngleAxis(angle, new Vector3(0, 0, 1)) * pos);
                                // The projectile is detached to the scene root so that later actor
                                // movement does not carry it along.
                                shoot.transform.SetParent(null, false);
                                shoot.transform.localRotation = Quaternion.Euler(0, 0, angle);

                                ShootGravity sg = shoot.GetComponent<ShootGravity>();
                                // Only projectiles with a ShootGravity component are configured,
                                // activated and handed to the shoot manager, together with their
                                // pool, owner id, start and target.
                                if (sg != null)
                                {
                                    sg.prefabPools = shootPrefabPools;
                                    sg.actorId = ActorId;
                                    sg.initPos = target;
                                    sg.targetPos = TargetPos;
                                    sg.Reset();
                                    shoot.SetActive(true);
                                    Battle.ShootManager.AddShoot(sg);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empty hook that subclasses can override; pause events do nothing here.
        /// </summary>
        protected virtual void AnimationPauseHandler(Civilization.Launch.Event.BubbleEventBase bEvent)
        {

        }

        protected virtual void AnimationFinishedHandler(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            SpriteAnimationEvent evt = bEvent as SpriteAnimationEvent;
            if (evt != null)
            {
                // At the end of "Death" the corpse is dimmed to half alpha; any other clip
                // reapplies speed, so attack-speed changes take effect at clip boundaries.
                if (evt.controller.AnimationName == "Death")
                {
                    SetAlpha(0.5f);
                }
                else
                {
                    UpdateSpeed();
                }
            }
        }

        public override void ShowActorEffect(string strParams)
        {
            // The first resolved parameter is read as an int, defaulting to 0, and shown as a buff
            // with that id.
            string[] strUtf8 = BattleUtils.ResolveBattleParam(strParams);
            if (strUtf8 != null && strUtf8.Length >= 1)
            {
                int id = API.StringHelper.IntParse(strUtf8[0], 0);
                ShowActorEffect(id);
            }
        }

        public virtual void ShowActorEffect(int effectType)
        {
            // Actor effects reuse the buff path, so they obey its setting filter, refresh rule and
            // six-effect cap.
            AddBuff(effectType.ToString());
        }

        /// <summary>
        /// Layer changes are accepted without any visible change in this class.
        /// </summary>
        public override void ChangeLayer(float time, ActorLayer layer)
        {
        }
    }
}
