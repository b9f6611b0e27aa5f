/*
 * Drives the on-screen 3D model for one battle unit whose real state lives in a native actor
 * reached through the m_pActor pointer. The constructor copies identity, camp and velocity from
 * the native side, creates a parent GameObject named after the actor id, and LoadModel fills it
 * with a pooled soldier model, an optional flag and the effects. Each frame Update reads native
 * position, target and state, then moves the transform, turns the model and picks an animation
 * through the BattleActorController3D. The effects list is shared by the buff, alpha, direction
 * and sorting methods, and Destroy hands the model back to its pool before dropping the native
 * pointer.
 */
namespace Civilization.GameLogic.Scene.Fight
{
    using Civilization.Core.Pools;
    using Civilization.GameLogic.Define;
    using Civilization.GameLogic.Service;
    using Civilization.Launch.Define;
    using Civilization.Launch.Delegate;
    using Civilization.Launch.Event;
    using Civilization.Launch.Helpers;
    using Civilization.Launch.Scene.Fight;
    using Civilization.Launch.Utils.Character;
    using Civilization.Launch.Utils.Character.Data;
    using Civilization.Lanuch.Utils;
    using System;
    using UnityEngine;

    /// <summary>
    /// The 3D battle actor. Most behaviour goes through actorController, which exists only once
    /// LoadSoldier has run, so nearly every method checks it for null and does nothing visible
    /// before a model is loaded.
    /// </summary>
    public class ActorBase3D : Actor
    {
        /// <summary>
        /// Set only by LoadSoldier. Until then, direction reports Right and animation, alpha and
        /// speed calls have no visible effect.
        /// </summary>
        protected BattleActorController3D actorController;
        /// <summary>
        /// Root object built in the constructor and named after the actor id. The model, shadow,
        /// flag and dead effects are all parented to it, and Destroy removes it with everything
        /// under it.
        /// </summary>
        protected GameObject mParentObj;
        protected GameObject mModel;
        /// <summary>
        /// Pool key and config key for the current model, including its _Blue or _Red suffix.
        /// TriggerAniKey and TriggerSoundKey look up their rows by this name.
        /// </summary>
        protected string mModelName;
        protected ActorAnimatorEventMono mAniEventMono;
        protected SpriteRenderer mShadowRender;
        protected GameObject mShadowObj;
        protected Animator mAnimator;

        /// <summary>
        /// Base values are filled from the native actor first. The parent object is then created
        /// and attached to the scene parent with its local transform kept, not its world position.
        /// directionCoefficient is 1 for ShowAttack.Attack and -1 otherwise, and TransformShowPos
        /// uses it to mirror native positions.
        /// </summary>
        public ActorBase3D(Team team, IntPtr pActor, GameObject parent, ShowAttack showAttack) : base(team, pActor, parent, showAttack)
        {
            this.mTeam = team;
            this.m_pActor = pActor;
            // Starting animation speed comes from the Battle_Default_Speed config string. If that
            // string cannot be parsed, FloatParse's fallback of 0 is used.
            base.BattleSpeed = API.StringHelper.FloatParse(API.Text.GetGameConfigString("Battle_Default_Speed"), 0f);
            base.effects = new System.Collections.Generic.List<Effect>();
            base.attackMeActorId = new System.Collections.Generic.List<int>();
            base.mPosition = GameDefine.ACTOR_POS_ZERO;
            base.mVelocity = GameDefine.ACTOR_POS_ZERO;
            base.mSoldierType = (Actor.Soldier_Type) NativeToolsEx.GetSoldierType(this.m_pActor);
            base.mSubSoliderType = NativeToolsEx.GetSubSoldierType(this.m_pActor);
            BATTLE_CAMP actorCamp = (BATTLE_CAMP) NativeToolsEx.GetActorCamp(this.m_pActor);
            base.mActorId = NativeToolsEx.GetActorID(this.m_pActor);
            base.mTeamId = NativeToolsEx.GetActorTeamID(this.m_pActor);
            NativeToolsEx.GetActorVelocity(this.m_pActor, ref base.mVelocity);
            this.mParentObj = new GameObject(base.mActorId.ToString());
            base.mTransfrom = this.mParentObj.transform;
            base.mTransfrom.SetParent(parent.transform, false);
            this.directionCoefficient = showAttack == ShowAttack.Attack ? 1 : -1;
            base.showDirection = BattleUtils.GetBattleDiretion(showAttack, actorCamp);
            int subSoldierType = NativeToolsEx.GetSubSoldierType(this.m_pActor);
            // mSsTypeInfo stays unset when the serializer is missing or has no row for this sub
            // type. Dead and PlayExplosionEffect check it for null before reading DeadEffect.
            Civilization.GameLogic.Xml.Serializer.DSubSoldierTypeInfoSer xmlSerializer = API.Serial.GetXmlSerializer<Civilization.GameLogic.Xml.Serializer.DSubSoldierTypeInfoSer>(string.Empty);
            if (xmlSerializer != null)
            {
                base.mSsTypeInfo = xmlSerializer.GetInfoBySubSoldierType(subSoldierType);
            }
        }

        public override GameObject parentObj
        {
            get
            {
                return this.mParentObj;
            }
        }

        /// <summary>
        /// Facing is owned by the animation controller. Before a model is loaded, Right is returned
        /// as the default.
        /// </summary>
        public override GameDefine.Direction direction
        {
            get
            {
                if (this.actorController != null)
                {
                    return this.actorController.direction;
                }
                return GameDefine.Direction.Right;
            }
        }

        /// <summary>
        /// Two wrappers count as the same actor when they hold the same native pointer, whatever
        /// their other fields hold.
        /// </summary>
        public override bool Equals(object obj)
        {
            Actor actor = obj as Actor;
            return ((actor != null) && (actor.m_pActor == this.m_pActor));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The model name is chosen by faction side and InnerCityStyle. The two sides pick opposite
        /// variants: with style 1, the blue side gets the asia model and the red side the euro
        /// model, and with any other style they are swapped. If both names come back empty, only an
        /// error is logged. Any other showDirection loads no soldier at all.
        /// </summary>
        public override void LoadModel(float modelHeight = 0f)
        {
            string euroModel = string.Empty;
            string asiaModel = string.Empty;
            Battle.InsBattleRes.GetSoldierModel(base.mSubSoliderType, ref euroModel, ref asiaModel);
            if (string.IsNullOrEmpty(euroModel) && string.IsNullOrEmpty(asiaModel))
            {
                LogHelper.LogError(new object[] { API.StringHelper.StringBuilder(new object[] { "Loaded model ", base.mSubSoliderType.ToString(), " failure!" }) });
            }
            else if (base.showDirection == Direction.Left_Blue)
            {
                string modelName = (API.Role.InnerCityStyle == 1) ? asiaModel : euroModel;
                this.LoadSoldier(API.StringHelper.StringBuilder(new object[] { modelName, "_Blue" }), modelHeight);
            }
            else if (base.showDirection == Direction.Right_Red)
            {
                string modelName = (API.Role.InnerCityStyle == 1) ? euroModel : asiaModel;
                this.LoadSoldier(API.StringHelper.StringBuilder(new object[] { modelName, "_Red" }), modelHeight);
            }
            // Only actors whose id is a multiple of 4 carry a flag. Id 8 loads one and id 9 does
            // not. The flag arrives later through OnLoadFlagComplete.
            if ((base.ActorId % 4) == 0)
            {
                Civilization.Core.Helpers.Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(new object[] { ResourceDefine.FlagModel, "SmallFlag" }), new AssetCallback(this.OnLoadFlagComplete), null);
            }
        }

        /// <summary>
        /// Takes a shadow sprite from the shared ActorShadow pool. On first use the pool is
        /// created, seeded with an instance of the prefab. If the actor already has a shadow,
        /// nothing is done.
        /// </summary>
        protected void LoadShadow()
        {
            if (this.mShadowObj == null)
            {
                string key = "ActorShadow";
                Civilization.Core.Pools.Pools shadowPools = null;
                this.mShadowPrefabPools = null;
                if (Civilization.Core.Helpers.Helper.Pool.TryGetPools(key, out shadowPools))
                {
                    this.mShadowPrefabPools = shadowPools as PrefabPools;
                }
                else
                {
                    GameObject prefab = Battle.InsBattleRes.GetPrefab(key, ResourceDefine.SoldierModel);
                    if (prefab != null)
                    {
                        this.mShadowPrefabPools = Civilization.Core.Helpers.Helper.Pool.Create(key, UnityEngine.Object.Instantiate<GameObject>(prefab));
                    }
                    else
                    {
                        LogHelper.LogWarning(new object[] { API.StringHelper.StringBuilder(new object[] { "Create ", key, " shadow Pools failure" }) });
                    }
                }
                // The popped shadow is attached and shown only when the parent object exists.
                // Without a parent it is taken from the pool but never activated or given a
                // renderer.
                if (this.mShadowPrefabPools != null)
                {
                    this.mShadowObj = this.mShadowPrefabPools.PopItem();
                    if (this.parentObj != null)
                    {
                        this.mShadowObj.transform.SetParent(this.parentObj.transform, false);
                        this.mShadowObj.gameObject.SetActive(true);
                        this.mShadowRender = this.mShadowObj.GetComponent<SpriteRenderer>();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the shadow to the ActorShadow pool. If that pool no longer exists, mShadowObj is
        /// kept and nothing is returned.
        /// </summary>
        protected void ReleaseShadow()
        {
            if (this.mShadowObj != null)
            {
                string key = "ActorShadow";
                Civilization.Core.Pools.Pools shadowPools = null;
                this.mShadowPrefabPools = null;
                if (Civilization.Core.Helpers.Helper.Pool.TryGetPools(key, out shadowPools))
                {
                    this.mShadowPrefabPools = shadowPools as PrefabPools;
                    this.mShadowPrefabPools.PushItem(this.mShadowObj);
                    this.mShadowObj = null;
                }
            }
        }

        /// <summary>
        /// Takes an instance of soldierName from its prefab pool, creating the pool from the prefab
        /// on first use. It wires the instance to this actor, builds a fresh controller and snaps
        /// the model to the actor's current position and facing. It also re-parents existing
        /// effects onto the new model.
        /// </summary>
        protected void LoadSoldier(string soldierName, float modelHeight = 0f)
        {
            this.mModelName = soldierName;
            // This branch runs when a model is already loaded, that is, when the soldier is being
            // reloaded. Its effects are cleared, and the old controller is sent to the Low sorting
            // layer at half alpha before it is replaced below.
            if (((this.mModel != null) && (this.mSoldierPrefabPools != null)) && (this.mTeam != null))
            {
                if (base.effects != null)
                {
                    for (int i = 0; i < base.effects.Count; i++)
                    {
                        if (base.effects[i] != null)
                        {
                            base.effects[i].ClearEffect();
                        }
                    }
                }
                this.actorController.SetSortingLayerName("Low");
                this.SetAlpha(0.5f);
            }
            Civilization.Core.Pools.Pools pool = null;
            this.mSoldierPrefabPools = null;
            if (Civilization.Core.Helpers.Helper.Pool.TryGetPools(soldierName, out pool))
            {
                this.mSoldierPrefabPools = pool as PrefabPools;
            }
            else
            {
                GameObject original = Battle.InsBattleRes.GetPrefab(soldierName, ResourceDefine.SoldierModel);
                if (original != null)
                {
                    this.mSoldierPrefabPools = Civilization.Core.Helpers.Helper.Pool.Create(soldierName, UnityEngine.Object.Instantiate<GameObject>(original));
                }
                else
                {
                    LogHelper.LogWarning(new object[] { API.StringHelper.StringBuilder(new object[] { "Create ", soldierName, " soldier Pools failure" }) });
                }
            }
            if (this.mSoldierPrefabPools != null)
            {
                // From here, mModel and actorController refer to the new instance. Every later
                // step, and all other methods, work on it.
                this.mModel = this.mSoldierPrefabPools.PopItem();
                this.mModel.gameObject.name = soldierName;
                this.mAniEventMono = this.mModel.GetComponent<ActorAnimatorEventMono>();
                // A pooled model may already carry the event component from an earlier use; it is
                // pointed at this actor either way.
                if (this.mAniEventMono == null)
                {
                    this.mAniEventMono = this.mModel.AddComponent<ActorAnimatorEventMono>();
                }
                // Points the animation event component at this actor. TriggerAniKey and
                // TriggerSoundKey are public, which lets that component call back into the actor
                // that currently owns the model.
                this.mAniEventMono.mActor = this;
                if (this.parentObj != null)
                {
                    this.mModel.transform.SetParent(this.parentObj.transform, false);
                    this.mModel.transform.localScale = Vector3.one;
                }
                this.mAnimator = this.mModel.GetComponent<Animator>();
                this.actorController = new BattleActorController3D(this.mAnimator);
                this.actorController.Init();
                this.actorController.SetSortingLayerName("Normal");
                this.actorController.AutoPlay();
                this.SetAlpha(1f);
                // A delta of 1 makes both Lerp calls in UpdatePos2D land exactly on the target, so
                // the new model appears in place with no glide. Update also skips the dead-effect
                // countdown when the delta is exactly 1.
                this.Update(1f);
                // Gives an initial facing from the current horizontal show position toward the
                // origin, before any native target or velocity is known.
                this.SetDirection(new Vector3(base.mShowPos.x, 0f), Vector3.zero, 1f);
                this.SetShowState();
                this.mModel.SetActive(true);
                this.mModel.transform.localPosition = new Vector3(0f, modelHeight, 0f);
                // ACTOR_CREATED is dispatched only when a listener exists, so no VarStore is built
                // when nobody is subscribed.
                if (base.HasEventListener(Actor.ACTOR_CREATED))
                {
                    Civilization.Core.Var.VarStore item = Civilization.Core.Var.VarStore.CreateVarStore();
                    item.AddObject(this);
                    base.DispatchEvent(new BubbleEvent(Actor.ACTOR_CREATED, item));
                }
                if (base.effects != null)
                {
                    for (int j = 0; j < base.effects.Count; j++)
                    {
                        if (base.effects[j] != null)
                        {
                            base.effects[j].SetParent(this.mModel.transform);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Instantiates the flag once its asset finishes loading. The flag is kept only if it
        /// carries NonoDirData, which its FlagController needs; otherwise the instance is destroyed
        /// and no controller is created. It sits at a 0.0001 z offset under the parent and is
        /// turned like the model through SetDirection.
        /// </summary>
        private void OnLoadFlagComplete(UnityEngine.Object oAsset, string strFileName, Civilization.Core.Var.VarStore varStore)
        {
            if (oAsset != null)
            {
                this.flagObject = Civilization.Core.Helpers.Helper.Asset.Instantiate(oAsset) as GameObject;
                NonoDirData component = this.flagObject.GetComponent<NonoDirData>();
                if (component != null)
                {
                    this.flagController = new FlagController(component);
                    this.flagController.Init();
                    this.flagController.AutoPlay();
                    if (this.parentObj != null)
                    {
                        this.flagObject.transform.SetParent(this.parentObj.transform, false);
                        this.flagObject.transform.localPosition = new Vector3(0f, 0f, 0.0001f);
                    }
                    this.SetDirection(base.mShowPos, Vector3.zero, 1f);
                }
                else
                {
                    Civilization.Core.Helpers.Helper.Asset.Destroy(this.flagObject);
                }
            }
        }

        public override void Stop()
        {
            if (this.actorController != null)
            {
                this.actorController.Stop();
            }
            this.ClearEffect();
        }

        /// <summary>
        /// Dead actors keep their death pose. Living ones play Cheer with their tint reset to
        /// white. Effects are cleared either way.
        /// </summary>
        public override void Win()
        {
            if (base.mCurState != Actor.ActorBaseState.ACTOR_BASE_STATE_DEAD)
            {
                this.actorController.Play("Cheer");
                this.actorController.SetColor(Color.white);
            }
            this.ClearEffect();
        }

        /// <summary>
        /// Living actors die here when their team has no soldiers left, and stand otherwise. An
        /// actor already in the dead state goes through Dead again. Because Dead is guarded by
        /// mbPlayedDeadAni, that second call only clears effects.
        /// </summary>
        public override void Fail(int teamSoldierCount)
        {
            if (base.mCurState != Actor.ActorBaseState.ACTOR_BASE_STATE_DEAD)
            {
                if (teamSoldierCount <= 0)
                {
                    this.Dead();
                }
                else
                {
                    this.actorController.Play("Stand");
                    this.actorController.SetColor(Color.white);
                }
            }
            else
            {
                this.Dead();
            }
            this.ClearEffect();
        }

        /// <summary>
        /// The new speed is stored in BattleSpeed only when a controller exists, so before a model
        /// loads only the flag is updated. UpdateSpeed later adds attack-speed bonuses on top of
        /// the stored value.
        /// </summary>
        public override void SetSpeed(float speed)
        {
            if (this.actorController != null)
            {
                base.BattleSpeed = speed;
                this.actorController.SetSpeed(speed);
            }
            if (this.flagController != null)
            {
                this.flagController.SetSpeed(speed);
            }
        }

        /// <summary>
        /// When the effect is accepted and the list is not empty, the oldest effect is destroyed to
        /// make room, so this path does not grow the list. A rejected effect is destroyed at once.
        /// Nothing happens for a dead actor.
        /// </summary>
        public override void ExecuteBuff(string buffId)
        {
            if ((base.effects != null) && (base.mCurState != Actor.ActorBaseState.ACTOR_BASE_STATE_DEAD))
            {
                Effect item = new Effect();
                if (item.ExecuteBuff(buffId, this.parentObj.transform))
                {
                    if (base.effects.Count > 0)
                    {
                        Effect effect2 = base.effects[0];
                        base.effects.RemoveAt(0);
                        effect2.Destroy();
                    }
                    base.effects.Add(item);
                    item.Load(new Effect.Loaded(this.SetEffectsLayerHandler));
                }
                else
                {
                    item.Destroy();
                }
            }
        }

        /// <summary>
        /// Callback run by Effect.Load once an effect has loaded. It raises every effect above the
        /// actor's layer: Ground actors use High with order 100, and Sky actors use Highest with
        /// order 1000. Any other layer is left unchanged.
        /// </summary>
        protected bool SetEffectsLayerHandler()
        {
            switch (base.mActorLayer)
            {
                case Actor.ActorLayer.Ground:
                    this.SetEffectSortingLayer("High", 100);
                    break;

                case Actor.ActorLayer.Sky:
                    this.SetEffectSortingLayer("Highest", 0x3e8);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Does nothing when BattleEffectSetting is 0 or below, or when the actor is dead. It first
        /// refreshes the lifetime of an existing effect instead of adding another one. A new effect
        /// is attached to the model and turned to the current facing when it supports turning.
        /// </summary>
        public override void AddBuff(string buffId)
        {
            if (API.Setting.BattleEffectSetting > 0)
            {
                if ((base.effects != null) && (base.mCurState != Actor.ActorBaseState.ACTOR_BASE_STATE_DEAD))
                {
                    for (int i = 0; i < base.effects.Count; i++)
                    {
                        // This is a substring test, not an equality test. Any existing effect id
                        // that contains buffId is refreshed, and no new effect is created.
                        if (base.effects[i].effectId.Contains(buffId))
                        {
                            base.effects[i].ResetLifeTime();
                            return;
                        }
                    }
                    Effect item = new Effect();
                    if (item.AddBuff(buffId, this.mModel.transform))
                    {
                        // Caps the list at six effects. With 6 present, the oldest is removed and
                        // the new one added, leaving 6. With 5 present, nothing is removed,
                        // leaving 6.
                        if (base.effects.Count > 5)
                        {
                            Effect effect2 = base.effects[0];
                            base.effects.RemoveAt(0);
                            effect2.Destroy();
                        }
                        base.effects.Add(item);
                        item.Load(new Effect.Loaded(this.SetEffectsLayerHandler));
                        if (item.TurnDir && (this.actorController != null))
                        {
                            item.SetDir(this.actorController.direction);
                        }
                    }
                    else
                    {
                        item.Destroy();
                    }
                }
            }
        }

        /// <summary>
        /// Applies the global ShowBattleEffect setting to every current effect. Effects added later
        /// are not toggled by this call.
        /// </summary>
        public override void SwitchEffect()
        {
            if (base.effects != null)
            {
                for (int i = 0; i < base.effects.Count; i++)
                {
                    if (API.Setting.ShowBattleEffect)
                    {
                        base.effects[i].Show();
                    }
                    else
                    {
                        base.effects[i].Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Matching is exact, on the id built by Effect.GetAddSuffix from the numeric buff id. This
        /// is unlike the substring match used by AddBuff. Dead actors are left untouched.
        /// </summary>
        public override void RemoveBuff(int buffId)
        {
            if ((base.effects != null) && (base.mCurState != Actor.ActorBaseState.ACTOR_BASE_STATE_DEAD))
            {
                Effect item = null;
                if (this.EffectContains(Effect.GetAddSuffix(buffId.ToString()), ref item))
                {
                    base.effects.Remove(item);
                    item.Destroy();
                }
            }
        }

        private bool EffectContains(string buffId, ref Effect effect)
        {
            for (int i = 0; i < base.effects.Count; i++)
            {
                if (base.effects[i].effectId == buffId)
                {
                    effect = base.effects[i];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Turns the model from cPos toward tPos through the controller, and does the same for the
        /// flag. Effects that turn with the actor then copy the controller's resulting direction.
        /// </summary>
        protected void SetDirection(Vector3 cPos, Vector3 tPos, float deltaTime)
        {
            if (this.actorController != null)
            {
                this.actorController.Play(cPos, tPos, deltaTime, string.Empty);
            }
            if (this.flagController != null)
            {
                this.flagController.Play(cPos, tPos);
            }
            if (base.effects != null)
            {
                for (int i = 0; i < base.effects.Count; i++)
                {
                    if ((base.effects[i] != null) && (base.effects[i].TurnDir && (this.actorController != null)))
                    {
                        base.effects[i].SetDir(this.actorController.direction);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the transform a deltaTime fraction of the way toward the native position, mapped
        /// into show space. Facing follows the current target when one is set. Otherwise it follows
        /// the native velocity, and with no target and zero velocity the facing is left alone.
        /// </summary>
        protected virtual void UpdatePos2D(float deltaTime)
        {
            if (NativeToolsEx.GetActorPos(this.m_pActor, ref base.mPosition))
            {
                BattleUtils.TransformShowPos(base.mPosition.position, this.directionCoefficient, ref base.mShowPos);
                BattleUtils.TransformShowScale(base.mPosition.position, ref base.mScale);
                base.mTransfrom.position = Vector3.Lerp(base.mTransfrom.position, base.mShowPos, deltaTime);
                base.mTransfrom.localScale = Vector3.Lerp(base.mTransfrom.localScale, base.mScale, deltaTime);
            }
            // Vector3.zero stands for "no target". UpdateTarget writes it when the native actor
            // has none.
            if (base.mTargetPos != Vector3.zero)
            {
                this.SetDirection(base.mShowPos, base.mTargetPos, deltaTime);
            }
            else if (NativeToolsEx.GetActorVelocity(this.m_pActor, ref base.mVelocity) && (base.mVelocity.position != Vector3.zero))
            {
                this.SetDirection(base.mShowPos, base.mShowPos + base.Velocity, deltaTime);
            }
        }

        /// <summary>
        /// Reads the native state directly and does not update mCurState. Only UpdateState2D does
        /// that.
        /// </summary>
        public Actor.ActorBaseState GetActorBaseState()
        {
            return (Actor.ActorBaseState) NativeToolsEx.GetActorState(this.m_pActor);
        }

        /// <summary>
        /// Copies the native state into mCurState and plays the matching animation. The previous
        /// value is kept only to log entering and leaving the dizzy state. States with no case
        /// here, such as dead, do not change the animation.
        /// </summary>
        protected virtual void UpdateState2D()
        {
            Actor.ActorBaseState mCurState = base.mCurState;
            base.mCurState = (Actor.ActorBaseState) NativeToolsEx.GetActorState(this.m_pActor);
            if ((base.mCurState == Actor.ActorBaseState.ACTOR_BASE_STATE_DIZZY) && (mCurState != Actor.ActorBaseState.ACTOR_BASE_STATE_DIZZY))
            {
                // The server timestamp is divided by 1000 before ConvertSecsToDateTime, and only
                // minutes and seconds are printed.
                LogHelper.Log(new object[] { API.StringHelper.StringBuilder(new object[] { "Time[", API.GameTime.ConvertSecsToDateTime(API.GameTime.GetServerTimestamp / 0x3e8L).ToString("mm:ss] "), "ActorID: ", base.mActorId, " State： ", mCurState.ToString(), "    to ACTOR_BASE_STATE_DIZZY " }) });
            }
            if ((base.mCurState != Actor.ActorBaseState.ACTOR_BASE_STATE_DIZZY) && (mCurState == Actor.ActorBaseState.ACTOR_BASE_STATE_DIZZY))
            {
                LogHelper.Log(new object[] { API.StringHelper.StringBuilder(new object[] { "Time[", API.GameTime.ConvertSecsToDateTime(API.GameTime.GetServerTimestamp / 0x3e8L).ToString("mm:ss] "), "ActorID: ", base.mActorId, " State from ACTOR_BASE_STATE_DIZZY to ", base.mCurState.ToString() }) });
            }
            switch (base.mCurState)
            {
                case Actor.ActorBaseState.ACTOR_BASE_STATE_IDLE:
                    this.ActorStateIdle();
                    break;

                case Actor.ActorBaseState.ACTOR_BASE_STATE_MOVE:
                    this.ActorStateRun();
                    break;

                case Actor.ActorBaseState.ACTOR_BASE_STATE_ATTACK:
                    // The per-frame path passes 0, so ForceAttack is played only when another
                    // caller passes 1.
                    this.ActorStateAttack(0);
                    break;

                case Actor.ActorBaseState.ACTOR_BASE_STATE_MOVE_ATTACK:
                    this.ActorStateMoveAttack(0);
                    break;

                case Actor.ActorBaseState.ACTOR_BASE_STATE_DIZZY:
                    this.ActorStateDizzy();
                    break;
            }
        }

        public override bool Attack(int attackType)
        {
            return base.Attack(attackType);
        }

        public override bool DoAnimation(string animation)
        {
            this.UpdateSpeed();
            if (this.actorController != null)
            {
                this.actorController.Play(animation);
                return true;
            }
            return false;
        }

        public override string GetActorProp()
        {
            return base.GetActorProp();
        }

        /// <summary>
        /// Maps the native target's position into show space, raising it by 1.5 on y when the
        /// target is on the Sky layer. The layer lookup is done only while FightSceneService is
        /// running, and otherwise counts as None. If the target pointer is zero, mTargetPos is
        /// cleared. If the target's position cannot be read, the old value is kept.
        /// </summary>
        public override void UpdateTarget()
        {
            IntPtr actorTarget = NativeToolsEx.GetActorTarget(this.m_pActor);
            if (actorTarget != IntPtr.Zero)
            {
                Actor.ActorLayer none = Actor.ActorLayer.None;
                if (API.SceneService.StateRunning<FightSceneService>())
                {
                    none = API.SceneService.Get<FightSceneService>().GetActorLayer(actorTarget);
                }
                ActorPos arg = GameDefine.ACTOR_POS_ZERO;
                if (NativeToolsEx.GetActorPos(actorTarget, ref arg))
                {
                    BattleUtils.TransformShowPos(arg.position, this.directionCoefficient, ref base.mTargetPos);
                    if (none == Actor.ActorLayer.Sky)
                    {
                        base.mTargetPos += new Vector3(0f, 1.5f, 0f);
                    }
                }
            }
            else
            {
                base.mTargetPos = Vector3.zero;
            }
        }

        /// <summary>
        /// Unlike the other state handlers, idle checks the State property for dead. This keeps a
        /// dead actor from being pulled back into Stand.
        /// </summary>
        protected virtual void ActorStateIdle()
        {
            if (base.State != Actor.ActorBaseState.ACTOR_BASE_STATE_DEAD)
            {
                this.UpdateSpeed();
                if (this.actorController != null)
                {
                    this.actorController.Play("Stand");
                }
            }
        }

        protected virtual void ActorStateDizzy()
        {
            this.UpdateSpeed();
            if (this.actorController != null)
            {
                this.actorController.Play("Stand");
            }
        }

        protected virtual void ActorStateRun()
        {
            this.UpdateSpeed();
            if (this.actorController != null)
            {
                this.actorController.Play("Run");
            }
        }

        protected virtual void ActorStateMoveAttack(int attackState)
        {
            this.UpdateSpeed();
            if (this.actorController != null)
            {
                this.actorController.Play("MoveAttack");
            }
        }

        /// <summary>
        /// Refreshes the target first, so the model faces it and projectiles fired later aim at it.
        /// The native attack type picks melee or remote. Other attack types leave the current
        /// animation playing.
        /// </summary>
        protected virtual void ActorStateAttack(int attackState)
        {
            this.UpdateTarget();
            Actor.AttackType actorAttackType = (Actor.AttackType) NativeToolsEx.GetActorAttackType(this.m_pActor);
            if (attackState == 1)
            {
                if (this.actorController != null)
                {
                    this.actorController.Play("ForceAttack");
                }
            }
            else if (actorAttackType == Actor.AttackType.ATTACK_TYPE_MELEE)
            {
                if (this.actorController != null)
                {
                    this.actorController.Play("Attack");
                }
            }
            else if ((actorAttackType == Actor.AttackType.ATTACK_TYPE_REMOTE) && (this.actorController != null))
            {
                this.actorController.Play("RemoteAttack");
            }
        }

        public override void Show()
        {
            base.mShow = true;
            this.SetShowState();
        }

        public override void Hidden()
        {
            base.mShow = false;
            this.SetShowState();
        }

        /// <summary>
        /// A hidden actor is not removed from view but drawn at half alpha. With no controller yet,
        /// nothing changes, and LoadSoldier applies the state once the model exists.
        /// </summary>
        protected void SetShowState()
        {
            if (this.actorController != null)
            {
                if (base.mShow)
                {
                    this.SetAlpha(1f);
                }
                else
                {
                    this.SetAlpha(0.5f);
                }
            }
        }

        /// <summary>
        /// Applies the same alpha to the model and to every effect. It is skipped entirely while no
        /// controller exists, including for the effects.
        /// </summary>
        protected void SetAlpha(float value)
        {
            if (this.actorController != null)
            {
                this.actorController.SetAlpha(value);
                if (base.effects != null)
                {
                    for (int i = 0; i < base.effects.Count; i++)
                    {
                        if (base.effects[i] != null)
                        {
                            base.effects[i].SetAlpha(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// UpdateState2D runs only after a model has loaded. Position tracking runs as soon as the
        /// transform exists.
        /// </summary>
        public override void Update(float deltaTime)
        {
            if (base.mTransfrom != null)
            {
                this.UpdatePos2D(deltaTime);
                if (this.actorController != null)
                {
                    this.UpdateState2D();
                }
            }
            // Counts down to the dead effect. Setting the timer to float.MaxValue after it fires
            // makes sure it fires only once. For example, with ItemVaule 0.5 and frames of 0.2,
            // the timer reads 0.3, 0.1 and then -0.1, and the effect plays on the third frame. A
            // delta of exactly 1, as in LoadSoldier's snap, is not counted.
            if (deltaTime != 1f)
            {
                base.playDeadEffectSecond -= deltaTime;
                if (base.playDeadEffectSecond < 0f)
                {
                    base.playDeadEffectSecond = float.MaxValue;
                    this.PlayExplosionEffect();
                }
            }
        }

        /// <summary>
        /// While attacking, the native attack-speed percent is turned into a bonus added on top of
        /// BattleSpeed. A value of 50 becomes 0.5, so a battle speed of 1 plays at 1.5. A percent
        /// of 0 leaves the current speed as it is. In every other state, both controllers go back
        /// to plain BattleSpeed.
        /// </summary>
        protected void UpdateSpeed()
        {
            if (base.mCurState == Actor.ActorBaseState.ACTOR_BASE_STATE_ATTACK)
            {
                int actorAttackSpeedPercent = NativeToolsEx.GetActorAttackSpeedPercent(this.m_pActor);
                if (actorAttackSpeedPercent != 0)
                {
                    float speed = ((float) actorAttackSpeedPercent) / 100f;
                    if (this.actorController != null)
                    {
                        this.actorController.SetSpeed(base.BattleSpeed + speed);
                    }
                    if (this.flagController != null)
                    {
                        this.flagController.SetSpeed(base.BattleSpeed + speed);
                    }
                }
            }
            else
            {
                if (this.actorController != null)
                {
                    this.actorController.SetSpeed(base.BattleSpeed);
                }
                if (this.flagController != null)
                {
                    this.flagController.SetSpeed(base.BattleSpeed);
                }
            }
        }

        /// <summary>
        /// Loads the sub-type's configured dead effect asynchronously. Without config or a dead
        /// effect, nothing is shown.
        /// </summary>
        protected void PlayExplosionEffect()
        {
            if ((base.mSsTypeInfo != null) && (base.mSsTypeInfo.DeadEffect != null))
            {
                Civilization.Core.Helpers.Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(new object[] { ResourceDefine.EffectSkillPathNew, base.mSsTypeInfo.DeadEffect.ItemName }), new AssetCallback(this.OnExplosionEffectLoaded), null);
            }
        }

        /// <summary>
        /// The computed show position in zero is not used. The effect is placed at the parent's
        /// local origin, and it is attached and activated only when the parent exists.
        /// </summary>
        private void OnExplosionEffectLoaded(UnityEngine.Object oAsset, string strFileName, Civilization.Core.Var.VarStore varStore)
        {
            if (oAsset != null)
            {
                Vector3 zero = Vector3.zero;
                BattleUtils.TransformShowPos(base.mPosition.position, this.directionCoefficient, ref zero);
                GameObject effectObj = Civilization.Core.Helpers.Helper.Asset.Instantiate(oAsset) as GameObject;
                if (this.parentObj != null)
                {
                    effectObj.transform.SetParent(this.parentObj.transform, false);
                    effectObj.transform.localPosition = Vector3.zero;
                    effectObj.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// The first call plays Death, starts the dead-effect timer, moves the model to the Low
        /// sorting layer, and hides and stops the flag. mbPlayedDeadAni blocks repeats, so later
        /// calls only clear effects until Reviev resets it.
        /// </summary>
        public override void Dead()
        {
            this.ClearEffect();
            if (!base.mbPlayedDeadAni)
            {
                if ((base.mSsTypeInfo != null) && (base.mSsTypeInfo.DeadEffect != null))
                {
                    base.playDeadEffectSecond = base.mSsTypeInfo.DeadEffect.ItemVaule;
                }
                base.mbPlayedDeadAni = true;
                base.mCurState = Actor.ActorBaseState.ACTOR_BASE_STATE_DEAD;
                if (this.actorController != null)
                {
                    this.UpdateSpeed();
                    this.actorController.SetColor(Color.white);
                    this.actorController.Play("Death");
                    this.actorController.SetSortingLayerName("Low");
                }
                if (this.flagObject != null)
                {
                    this.flagObject.SetActive(false);
                }
                if (this.flagController != null)
                {
                    this.flagController.Stop();
                }
            }
        }

        /// <summary>
        /// Undoes Dead's visual changes and resets the guard so Dead can run again. mCurState is
        /// not set here and is next updated from the native actor by UpdateState2D.
        /// </summary>
        public override void Reviev()
        {
            base.mbPlayedDeadAni = false;
            if (this.actorController != null)
            {
                this.UpdateSpeed();
                this.actorController.Play("Stand");
                this.SetAlpha(1f);
            }
            if (this.flagObject != null)
            {
                this.flagObject.SetActive(true);
            }
            if (this.flagController != null)
            {
                this.flagController.Start();
            }
        }

        /// <summary>
        /// Destroys every effect and then empties the list. Callers rely on the list being empty
        /// afterwards, for example LoadSoldier before it re-parents effects.
        /// </summary>
        public virtual void ClearEffect()
        {
            if (base.effects != null)
            {
                Effect effect = null;
                for (int i = 0; i < base.effects.Count; i++)
                {
                    effect = base.effects[i];
                    if (effect != null)
                    {
                        effect.Destroy();
                    }
                }
                base.effects.Clear();
            }
        }

        public void SetEffectSortingLayer(string sortingLayer, int sortingOrder)
        {
            if (base.effects != null)
            {
                Effect effect = null;
                for (int i = 0; i < base.effects.Count; i++)
                {
                    effect = base.effects[i];
                    if (effect != null)
                    {
                        effect.SetSortingLayer(sortingLayer, sortingOrder);
                    }
                }
            }
        }

        /// <summary>
        /// ACTOR_DESTROY is dispatched first, while the model and pointer are still valid for
        /// listeners. The model then goes back to its pool and the parent object, with shadow and
        /// flag under it, is destroyed. Zeroing m_pActor stops further native reads through this
        /// wrapper.
        /// </summary>
        public override void Destroy()
        {
            if (base.HasEventListener(Actor.ACTOR_DESTROY))
            {
                Civilization.Core.Var.VarStore item = Civilization.Core.Var.VarStore.CreateVarStore();
                item.AddObject(this);
                base.DispatchEvent(new BubbleEvent(Actor.ACTOR_DESTROY, item));
            }
            if (this.actorController != null)
            {
                this.actorController.Destroy();
            }
            this.ClearEffect();
            if (this.mSoldierPrefabPools != null)
            {
                this.mSoldierPrefabPools.PushItem(this.mModel);
                this.mSoldierPrefabPools = null;
            }
            if (this.flagController != null)
            {
                this.flagController.Destroy();
            }
            if (this.mParentObj != null)
            {
                UnityEngine.Object.Destroy(this.mParentObj);
            }
            this.m_pActor = IntPtr.Zero;
            base.Destroy();
        }

        /// <summary>
        /// Plays the event's sound on the parent object. Events of any other type, and sounds
        /// without a parent object, are ignored.
        /// </summary>
        private void AnimationSoundHandler(BubbleEventBase bEvent)
        {
            SpriteAnimationSoundEvent soundEvent = bEvent as SpriteAnimationSoundEvent;
            if (soundEvent != null)
            {
                AnimationSound sound = soundEvent.sound;
                if ((sound != null) && (this.parentObj != null))
                {
                    API.Sound.PlayObjectAudio(sound.SoundId, this.parentObj);
                }
            }
        }

        private void AnimationKeyHandler(BubbleEventBase bEvent)
        {
            SpriteAnimationKeyEvent keyEvent = bEvent as SpriteAnimationKeyEvent;
            if (keyEvent != null)
            {
                string param = keyEvent.param;
                this.Shoot(param);
            }
        }

        /// <summary>
        /// keyParam holds ';'-separated parts. The first part is the projectile pool key and each
        /// later part is a spawn offset for one projectile, so a value with three parts fires two
        /// projectiles. A value with fewer than two parts fires nothing.
        /// </summary>
        protected virtual void Shoot(string keyParam)
        {
            if (!string.IsNullOrEmpty(keyParam))
            {
                string[] strArray = API.StringHelper.Split(keyParam, ';', StringSplitOptions.RemoveEmptyEntries);
                if (strArray.Length >= 2)
                {
                    string key = strArray[0];
                    Civilization.Core.Pools.Pools cachedPools = null;
                    PrefabPools pools = null;
                    if (Civilization.Core.Helpers.Helper.Pool.TryGetPools(key, out cachedPools))
                    {
                        pools = cachedPools as PrefabPools;
                    }
                    else
                    {
                        // The prefab pool is created on first use. When the prefab is missing, a
                        // warning is logged and every offset below is skipped.
                        GameObject prefab = Battle.InsBattleRes.GetPrefab(key);
                        if (prefab != null)
                        {
                            pools = Civilization.Core.Helpers.Helper.Pool.Create(key, UnityEngine.Object.Instantiate<GameObject>(prefab));
                        }
                        else
                        {
                            LogHelper.LogWarning(new object[] { API.StringHelper.StringBuilder(new object[] { "Create ", key, "failure" }) });
                        }
                    }
                    for (int i = 1; i < strArray.Length; i++)
                    {
                        Vector3 vector = API.StringHelper.ParseVector3(strArray[i]);
                        if (pools != null)
                        {
                            GameObject meObj = pools.PopItem();
                            if (meObj != null)
                            {
                                // The offset is rotated by the controller's angle around z before
                                // it is added to the show position. At 90 degrees, an offset of
                                // (1,0,0) becomes (0,1,0).
                                float angle = this.actorController.Angle;
                                Vector3 spawnPos = base.mShowPos + (Quaternion.AngleAxis(angle, new Vector3(0f, 0f, 1f)) * vector);
                                // The projectile is detached to the scene root, so it keeps moving
                                // after the actor turns or is destroyed.
                                meObj.transform.SetParent(null, false);
                                meObj.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
                                ShootGravity component = meObj.GetComponent<ShootGravity>();
                                if (component != null)
                                {
                                    // The projectile is given its own pool, the shooter id, the
                                    // start position and the current target before Reset. Only
                                    // projectiles carrying ShootGravity are activated and handed
                                    // to ShootManager.
                                    component.prefabPools = pools;
                                    component.actorId = base.ActorId;
                                    component.initPos = spawnPos;
                                    component.targetPos = base.TargetPos;
                                    component.Reset();
                                    meObj.SetActive(true);
                                    Battle.ShootManager.AddShoot(component);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the first resolved parameter is used. It is parsed as an int with 0 as the fallback
        /// and passed on to AddBuff as text, so "12" ends up as AddBuff("12").
        /// </summary>
        public override void ShowActorEffect(string strParams)
        {
            string[] strArray = BattleUtils.ResolveBattleParam(strParams);
            if ((strArray != null) && (strArray.Length >= 1))
            {
                int effectType = API.StringHelper.IntParse(strArray[0], 0);
                this.ShowActorEffect(effectType);
            }
        }

        public virtual void ShowActorEffect(int effectType)
        {
            this.AddBuff(effectType.ToString());
        }

        public override void ChangeLayer(float time, Actor.ActorLayer layer)
        {
        }

        /// <summary>
        /// Looks up the animation-key row for the current model name and key. From that row it
        /// applies the configured alpha, fires any projectiles and refreshes the speed. Without a
        /// serializer or a matching row, nothing happens.
        /// </summary>
        public void TriggerAniKey(string strSplitVar)
        {
            Civilization.GameLogic.Xml.Serializer.DAnimationKeyTriggerSer xmlSerializer = API.Serial.GetXmlSerializer<Civilization.GameLogic.Xml.Serializer.DAnimationKeyTriggerSer>(string.Empty);
            if (xmlSerializer != null)
            {
                Civilization.GameLogic.Xml.Serializer.DAnimationKeyTriggerInfo byAnimation = xmlSerializer.GetByAnimation(this.mModelName, strSplitVar);
                if (byAnimation != null)
                {
                    this.SetAlpha(byAnimation.Color.a);
                    this.Shoot(byAnimation.ShootValue);
                    this.UpdateSpeed();
                }
            }
        }

        /// <summary>
        /// Plays the sound configured for this model name and key on the parent object. Nothing
        /// plays when there is no row or no parent.
        /// </summary>
        public void TriggerSoundKey(string strSplitVar)
        {
            Civilization.GameLogic.Xml.Serializer.DAnimationSoundSer xmlSerializer = API.Serial.GetXmlSerializer<Civilization.GameLogic.Xml.Serializer.DAnimationSoundSer>(string.Empty);
            if (xmlSerializer != null)
            {
                Civilization.GameLogic.Xml.Serializer.DAnimationSoundInfo data = xmlSerializer.GetData(this.mModelName, strSplitVar);
                if ((data != null) && (this.parentObj != null))
                {
                    API.Sound.PlayObjectAudio(data.SoundId, this.parentObj);
                }
            }
        }
    }
}
