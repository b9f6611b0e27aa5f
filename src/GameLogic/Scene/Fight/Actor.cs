using System;
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.Pools;
using Civilization.Launch.Define;
using Civilization.Launch.Event;
using Civilization.Launch.Scene.Fight;
using Civilization.Launch.Utils.Character;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Scene.Fight
{
    /// <summary>
    /// One soldier of a battle, shown for an actor of the native battle simulation (m_pActor). The
    /// simulation decides position, state and targets; the subclasses load the model and play
    /// what the simulation reports. The base keeps the shared state and gives the defaults: no
    /// projectile attack, and nothing to show, play or buff.
    /// </summary>
    public class Actor : EventDispatcher
    {
        /// <summary>
        /// The actor's model is loaded; the data holds the actor.
        /// </summary>
        public const int ACTOR_CREATED = DispatchEventDefine.BATTLE_EVENT_CREATE_ACTOR;

        /// <summary>
        /// The actor is about to be released; the data holds the actor.
        /// </summary>
        public const int ACTOR_DESTROY = 94011;

        /// <summary>
        /// Where the actor is: on the ground, in the air, or in the balloon shop.
        /// </summary>
        public enum ActorLayer
        {
            None = 0,
            Ground = 1,
            Sky = 2,
            Shop = 3,
        }

        /// <summary>
        /// The state the simulation reports for an actor.
        /// </summary>
        public enum ActorBaseState
        {
            ACTOR_BASE_STATE_IDLE = 0,
            ACTOR_BASE_STATE_MOVE = 1,
            ACTOR_BASE_STATE_ATTACK = 2,
            ACTOR_BASE_STATE_MOVE_ATTACK = 3,
            ACTOR_BASE_STATE_DIZZY = 4,
            ACTOR_BASE_STATE_DEAD = 5,
        }

        /// <summary>
        /// Soldier kinds, numbered as GameDefine.SoldierType.
        /// </summary>
        public enum Soldier_Type
        {
            SOLDIER_TYPE_FOOTMAN = GameDefine.SoldierType.SOLDIER_TYPE_FOOTMAN,
            SOLDIER_TYPE_RIDER = GameDefine.SoldierType.SOLDIER_TYPE_RIDER,
            SOLDIER_TYPE_ARCHER = GameDefine.SoldierType.SOLDIER_TYPE_ARCHER,
            SOLDIER_TYPE_LANCER = GameDefine.SoldierType.SOLDIER_TYPE_LANCER,
            SOLDIER_TYPE_LENG = GameDefine.SoldierType.SOLDIER_TYPE_LENG,
        }

        /// <summary>
        /// How the simulation makes an actor attack: in close combat or from a distance.
        /// </summary>
        public enum AttackType
        {
            ATTACK_TYPE_MELEE = 0,
            ATTACK_TYPE_RANGED = 1,
            ATTACK_TYPE_REMOTE = ATTACK_TYPE_RANGED,
        }

        public IntPtr m_pActor = IntPtr.Zero;
        protected Team mTeam;
        protected int mActorId;
        protected int mTeamId;
        protected Soldier_Type mSoldierType;
        protected int mSubSoliderType;
        protected DSubSoldierTypeInfo mSsTypeInfo;
        protected ActorBaseState mCurState = ActorBaseState.ACTOR_BASE_STATE_IDLE;
        protected ActorLayer mActorLayer = ActorLayer.Ground;
        protected ActorLayer mPrevActorLayer = ActorLayer.Ground;

        /// <summary>
        /// Logical position and velocity as the simulation writes them.
        /// </summary>
        protected ActorPos mPosition;
        protected ActorPos mVelocity;

        /// <summary>
        /// Position and scale on screen, and the screen point the actor aims at.
        /// </summary>
        protected Vector3 mShowPos = Vector3.zero;
        protected Vector3 mScale = Vector3.one;
        protected Vector3 mTargetPos = Vector3.zero;

        /// <summary>
        /// 1 on the left side, -1 on the mirrored right side.
        /// </summary>
        protected int directionCoefficient = 1;
        public Direction showDirection;

        protected GameObject theObj;
        /// <summary>
        /// The actor's root object on the battlefield.
        /// </summary>
        public virtual GameObject parentObj
        {
            get
            {
                return theObj;
            }
        }
        protected Transform mTransfrom;
        protected GameObject modelObj;
        protected GameObject flagObject;
        protected FlagController flagController;
        protected PrefabPools mSoldierPrefabPools;
        protected PrefabPools mShadowPrefabPools;
        protected bool mShow = true;

        protected List<Effect> effects;
        /// <summary>
        /// Actors that shot at this one while it was dying.
        /// </summary>
        public List<int> attackMeActorId;

        protected bool mbPlayedDeadAni;
        /// <summary>
        /// Seconds left until the death effect plays; float.MaxValue while there is none.
        /// </summary>
        protected float playDeadEffectSecond = float.MaxValue;

        protected float BattleSpeed { get; set; }

        public Actor(Team team, IntPtr pActor, GameObject parent, ShowAttack showAttack)
        {
            mTeam = team;
            m_pActor = pActor;
        }

        public int ActorId
        {
            get { return mActorId; }
        }

        public int TeamId
        {
            get { return mTeamId; }
        }

        public ActorBaseState State
        {
            get { return mCurState; }
        }

        public ActorLayer ActLayer
        {
            get { return mActorLayer; }
        }

        public Soldier_Type SoldierType
        {
            get { return mSoldierType; }
        }

        public Vector3 ShowPosition
        {
            get { return mShowPos; }
        }

        public Vector3 TargetPos
        {
            get { return mTargetPos; }
        }

        /// <summary>
        /// The simulation's velocity turned to screen axes: x mirrored with the side, logical z up.
        /// </summary>
        public Vector3 Velocity
        {
            get { return new Vector3(mVelocity.position.x * directionCoefficient, mVelocity.position.z, 0f); }
        }

        public Vector2 TransformPostion
        {
            get { return mTransfrom != null ? (Vector2)mTransfrom.position : Vector2.zero; }
        }

        /// <summary>
        /// The model object the subclasses move and dress.
        /// </summary>
        protected GameObject yy
        {
            get { return modelObj; }
        }

        public virtual GameDefine.Direction direction
        {
            get { return GameDefine.Direction.Right; }
        }

        public virtual void LoadModel(float modelHeight = 0f)
        {
        }

        public virtual void Update(float deltaTime)
        {
        }

        public virtual void UpdateTarget()
        {
        }

        /// <summary>
        /// True when the attack sends a projectile, so that the target's death waits for it.
        /// </summary>
        public virtual bool Attack(int attackType)
        {
            return false;
        }

        public virtual bool DoAnimation(string animation)
        {
            return false;
        }

        /// <summary>
        /// The simulation's property text of this actor.
        /// </summary>
        public virtual string GetActorProp()
        {
            return NativeToolsEx.GetActorProp(m_pActor);
        }

        public virtual void AddBuff(string buffId)
        {
        }

        public virtual void ExecuteBuff(string buffId)
        {
        }

        public virtual void RemoveBuff(int buffId)
        {
        }

        public virtual void SwitchEffect()
        {
        }

        public virtual void ShowActorEffect(string strParams)
        {
        }

        public virtual void ClearEffect()
        {
        }

        public virtual void ChangeLayer(float time, ActorLayer layer)
        {
            mPrevActorLayer = mActorLayer;
            mActorLayer = layer;
        }

        public virtual void SetSpeed(float speed)
        {
            BattleSpeed = speed;
        }

        public virtual void Show()
        {
            mShow = true;
        }

        public virtual void Hidden()
        {
            mShow = false;
        }

        public virtual void Stop()
        {
        }

        public virtual void Win()
        {
        }

        public virtual void Fail(int teamSoldierCount)
        {
        }

        public virtual void Dead()
        {
            mCurState = ActorBaseState.ACTOR_BASE_STATE_DEAD;
        }

        public virtual void Reviev()
        {
            mbPlayedDeadAni = false;
        }
    }
}
