/*
 * Drives the on-screen animation of a catapult actor. Its state, position, velocity, target and
 * attack type are read from a native actor through NativeToolsEx using m_pActor. UpdateState2D
 * handles idle and move, and Attack sends the attack states to methods that pick a clip by the
 * native attack type. Shoot parses a key string, takes projectile objects from a named prefab
 * pool, places one at each listed offset around the show position, rotated by the facing
 * direction, and passes each to the battle ShootManager. A finished attack clip, or a projectile
 * dispatching ACTOR_CREATED, returns the actor to idle.
 */
using System;
using UnityEngine;
using Civilization.Lanuch.Utils;
using Civilization.Core.Pools;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Scene.Fight;
using Civilization.Launch.Event;
using API = Civilization.GameLogic.API;
using static Civilization.GameLogic.Scene.Fight.Actor;

public class Catapult2D : ActorBase2D
{

    public Catapult2D(Civilization.GameLogic.Scene.Fight.Team team, IntPtr pActor, GameObject parent, ShowAttack showAttack) : base(team, pActor, parent, showAttack )
    {
    }

    protected override void UpdateState2D()
    {
        // State is re-read from the native actor on every call. States other than idle and move
        // cause no change here, because attack states are handled through Attack.
        mCurState = (ActorBaseState)Civilization.GameLogic.Scene.Fight.NativeToolsEx.GetActorState(m_pActor);
        switch (mCurState)
        {
            case ActorBaseState.ACTOR_BASE_STATE_IDLE:
                ActorStateIdle();
                break;
            case ActorBaseState.ACTOR_BASE_STATE_MOVE:
                ActorStateRun();
                break;
        }
    }

    /// <summary>
    /// Every state except MOVE_ATTACK plays the standing attack, including MOVE and unknown states.
    /// The animation result is ignored, so true is always returned.
    /// </summary>
    public override bool Attack(int attackState)
    {
        mCurState = (ActorBaseState)Civilization.GameLogic.Scene.Fight.NativeToolsEx.GetActorState(m_pActor);
        switch (mCurState)
        {
            case ActorBaseState.ACTOR_BASE_STATE_ATTACK:
                ActorStateAttack(attackState);
                break;
            case ActorBaseState.ACTOR_BASE_STATE_MOVE_ATTACK:
                ActorStateMoveAttack(attackState);
                break;
            case ActorBaseState.ACTOR_BASE_STATE_MOVE:
                ActorStateAttack(attackState);
                break;
            default:
                ActorStateAttack(attackState);
                break;

        }

        return true;
    }

    protected override bool ActorStateAttack(int attackState)
    {
        // Melee plays Attack and remote plays RemoteAttack. Any other attack type, or a Play call
        // that returns false, yields false.
        Civilization.GameLogic.Scene.Fight.Actor.AttackType actorAttackType = (Civilization.GameLogic.Scene.Fight.Actor.AttackType)Civilization.GameLogic.Scene.Fight.NativeToolsEx.GetActorAttackType(m_pActor);
        if (actorAttackType == Civilization.GameLogic.Scene.Fight.Actor.AttackType.ATTACK_TYPE_MELEE)
        {
            if (actorController.Play("Attack"))
            {
                return true;
            }
        }
        else if (actorAttackType == Civilization.GameLogic.Scene.Fight.Actor.AttackType.ATTACK_TYPE_REMOTE)
	    {
            if (actorController.Play("RemoteAttack"))
            {
                return true;
            }
        }
        return false;
    }

    protected override bool ActorStateMoveAttack(int attackState)
    {
        UpdateSpeed();
        UpdateTarget();
        if (actorController.Play("MoveAttack"))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A finished Death clip leaves the actor half transparent. A finished Attack or RemoteAttack
    /// returns to idle, and any other clip only refreshes speed.
    /// </summary>
    protected override void AnimationFinishedHandler(BubbleEventBase bEvent)
    {
        SpriteAnimationEvent aniFinishedEvent = bEvent as SpriteAnimationEvent;
        if (aniFinishedEvent != null)
        {
            if (aniFinishedEvent.controller.AnimationName == "Death")
            {
                actorController.SetAlpha(.5f);
            }
            else if (aniFinishedEvent.controller.AnimationName == "RemoteAttack" ||
                aniFinishedEvent.controller.AnimationName == "Attack")
            {
               ActorStateIdle();
            }
            else
            {
                UpdateSpeed();
            }
        }
    }

    protected override void UpdatePos2D(float deltaTime)
    {
        // Lerp with deltaTime as its factor closes that fraction of the gap on each call. For
        // example, deltaTime 0.02 moves position and scale 2% of the way toward the values derived
        // from the native position.
        if (Civilization.GameLogic.Scene.Fight.NativeToolsEx.GetActorPos(m_pActor, ref mPosition))
        {
            Civilization.GameLogic.Scene.Fight.BattleUtils.TransformShowPos(mPosition.position, directionCoefficient, ref mShowPos);
            Civilization.GameLogic.Scene.Fight.BattleUtils.TransformShowScale(mPosition.position, ref mScale);
            mTransfrom.position = Vector3.Lerp(mTransfrom.position, mShowPos, deltaTime);
            mTransfrom.localScale = Vector3.Lerp(mTransfrom.localScale, mScale, deltaTime);
        }

        // Facing follows velocity only while the actor moves with no target. While standing still
        // or holding a target, it keeps its current direction.
        if (Civilization.GameLogic.Scene.Fight.NativeToolsEx.GetActorVelocity(m_pActor, ref mVelocity) &&
            mVelocity.position != Vector3.zero &&
            Civilization.GameLogic.Scene.Fight.NativeToolsEx.GetActorTarget(m_pActor) == IntPtr.Zero)
        {
            SetDirection(mShowPos, mShowPos + Velocity);
        }
    }

    /// <summary>
    /// keyParam is split on ';' with empty entries dropped. The first entry names the projectile
    /// pool or prefab, and each later entry is parsed as a Vector3 offset for one projectile, so
    /// "a;b;c" fires two. Fewer than two entries fire nothing.
    /// </summary>
    protected override void Shoot(string keyParam)
    {
        if (string.IsNullOrEmpty(keyParam))
        {
            return;
        }

        string[] keys = API.StringHelper.Split(keyParam, ';', StringSplitOptions.RemoveEmptyEntries);
        if (keys.Length >= 2)
        {
            UpdateTarget();
            string stone = keys[0];
            Pools pools = null;
            PrefabPools prefabPools = null;
            // An existing pool is reused, but if it is not a PrefabPools the cast gives null and
            // nothing is fired. Otherwise the prefab is fetched from battle resources,
            // instantiated once, and a pool is created from that instance under the same name.
            if (Helper.Pool.TryGetPools(stone, out pools))
            {
                prefabPools = pools as PrefabPools;
            }
            else
            {
                GameObject go = Civilization.GameLogic.Scene.Fight.Battle.InsBattleRes.GetPrefab(stone);
                prefabPools = Helper.Pool.Create(stone, GameObject.Instantiate(go));
            }

            for (int i = 1; i < keys.Length; i++)
            {
                Vector3 bePos = API.StringHelper.ParseVector3(keys[i]);
                
                if (prefabPools != null)
                {
                    GameObject effectSlot = prefabPools.PopItem();

                    if (effectSlot != null)
                    {
                        float angle = 0;
                        // Facing direction gives the launch angle in degrees about Z. A direction
                        // not listed keeps 0.
                        switch (direction)
                        {
                            case Civilization.Launch.Define.GameDefine.Direction.Down:
                                angle = 270;
                                break;
                            case Civilization.Launch.Define.GameDefine.Direction.Down_Right:
                                angle = 315;
                                break;
                            case Civilization.Launch.Define.GameDefine.Direction.Right:
                                angle = 17;
                                break;
                            case Civilization.Launch.Define.GameDefine.Direction.Up:
                                angle = 90;
                                break;
                            case Civilization.Launch.Define.GameDefine.Direction.Up_Right:
                                angle = 45;
                                break;
                            case Civilization.Launch.Define.GameDefine.Direction.Down_Left:
                                angle = 225;
                                break;
                            case Civilization.Launch.Define.GameDefine.Direction.Up_Left:
                                angle = 135;
                                break;
                            case Civilization.Launch.Define.GameDefine.Direction.Left:
                                angle = 163;
                                break;
                        }

                        // The offset is rotated by the launch angle before being added to the show
                        // position, so angle 90 turns (1,0,0) into (0,1,0). The projectile is
                        // detached from its parent and given the same rotation.
                        Vector3 m_offset = Quaternion.AngleAxis(angle, new Vector3(0f, 0f, 1f)) * bePos;
                        Vector3 initPosition = mShowPos + m_offset;
                        effectSlot.transform.SetParent(null, false);
                        effectSlot.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
                        // ShootStone is looked up first, and when found its explosion prefab is
                        // resolved by name. Otherwise a ShootGravity is used, and an object with
                        // neither is popped but never fired.
                        ShootGravity shootStone = effectSlot.GetComponent<ShootStone>();
                        if (shootStone == null)
                        {
                            shootStone = effectSlot.GetComponent<ShootGravity>();
                        }
                        else
                        {
                           ShootStone stoneShooter = shootStone as ShootStone;
                           if (stoneShooter != null)
                           {
                               stoneShooter.explosionObj = Civilization.GameLogic.Scene.Fight.Battle.InsBattleRes.GetPrefab(stoneShooter.explosion);
                           }
                        }
                        if (shootStone != null)
                        {
                            // The projectile gets its pool, the shooter id, and its start and
                            // target positions. It is then reset before it is activated and
                            // registered.
                            shootStone.AddEventListener(ACTOR_CREATED, OnEffectFinished);
                            shootStone.prefabPools = prefabPools;
                            shootStone.actorId = ActorId;
                            shootStone.initPos = initPosition;
                            shootStone.targetPos = TargetPos;
                            shootStone.Reset();
                            effectSlot.SetActive(true);
                            Civilization.GameLogic.Scene.Fight.Battle.ShootManager.AddShoot(shootStone);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles an EffectInitEvent from a projectile and ignores other events. It unsubscribes from
    /// that effect so each projectile triggers it once, then sets the catapult to idle.
    /// </summary>
    private void OnEffectFinished(BubbleEventBase bEvent)
    { 
        EffectInitEvent initEvent = bEvent as EffectInitEvent;
        if (initEvent != null)
        {
            EffectInit effect = initEvent.effect;
            if (effect != null)
            {
                effect.RemoveEventListener(ACTOR_CREATED, OnEffectFinished);
                ActorStateIdle();
            }
        }
    }
}
