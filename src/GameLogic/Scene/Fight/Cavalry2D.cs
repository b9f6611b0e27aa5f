/*
 * Adds a pooled smoke effect to a 2D cavalry actor. The smoke object is taken from battle
 * resources once ACTOR_CREATED fires, then parented under a model and hidden. Running and moving
 * attacks show it and place it by facing direction, while idle and the standing attack hide it.
 * ClearEffect pushes it back to the battle resources.
 */
using System;
using UnityEngine;
using Civilization.Launch.Event;
using Civilization.Lanuch.Utils;
using Civilization.Core.Helpers;
using static Civilization.GameLogic.Scene.Fight.Actor;

namespace Civilization.GameLogic.Scene.Fight
{

    public class Cavalry2D : ActorBase2D
    {
        protected GameObject mSmokeEffect;
        protected Vector3 prevPosition;
        /// <summary>
        /// Local offsets of the smoke under the model, for horizontal, up and down facing.
        /// </summary>
        protected readonly Vector3 Right_Left_Pos = new Vector3(-0.47f, -0.28f, 0f);
        protected readonly Vector3 Up_Pos = new Vector3(-0.016f, -0.539f, 0f);
        protected readonly Vector3 Down_Pos = new Vector3(-0.057f, 0.334f, 0f);

        protected float SHOW_DISTANCE = 0.08f;

        public Cavalry2D(Team team, IntPtr pActor, GameObject parent, ShowAttack showAttack)
            : base(team, pActor, parent, showAttack)
        {
            // The handler removes itself when it runs, so the model is assembled once after
            // ACTOR_CREATED.
            AddEventListener(ACTOR_CREATED, OnActorCreateHandler);
        }

        public override void Destroy()
        {
            base.Destroy();

            RemoveEventListener(ACTOR_CREATED, OnActorCreateHandler);
        }

        protected void OnActorCreateHandler(BubbleEventBase bEvent)
        {
            // yy is passed to AssembleModel, and the listener is dropped so later ACTOR_CREATED
            // events are ignored.
            AssembleModel(yy);
            RemoveEventListener(ACTOR_CREATED, OnActorCreateHandler);
        }

        protected void AssembleModel(GameObject model)
        {
            // Without a model or battle resources nothing is assembled and mSmokeEffect stays
            // null, which the state methods check. The smoke keeps its local offset under the
            // model and starts hidden, and prevPosition records the current world position.
            if (model != null && Battle.InsBattleRes != null)
            {
                mSmokeEffect = Battle.InsBattleRes.PopSmokeItem();
                mSmokeEffect.transform.SetParent(model.transform, false);//不保持世界位置
                mSmokeEffect.transform.localScale = Vector3.one;
                mSmokeEffect.gameObject.SetActive(false);
                prevPosition = mTransfrom.position;
            }
        }

        public override void ClearEffect()
        {
            base.ClearEffect();
            if (Battle.InsBattleRes != null)
            {
                Battle.InsBattleRes.PushSmokeItem(mSmokeEffect);
            }
        }

        protected override bool ActorStateAttack(int attackState)
        {
            if (mSmokeEffect != null && mSmokeEffect.activeSelf)
            {
                mSmokeEffect.SetActive(false);
            }

            return base.ActorStateAttack(attackState);
        }


        protected override void ActorStateRun()
        {
            UpdateEffect();
            base.ActorStateRun();
        }

        protected override void ActorStateIdle()
        {
            if (mSmokeEffect != null && mSmokeEffect.activeSelf)
            {
                mSmokeEffect.SetActive(false);
            }
            base.ActorStateIdle();
        }

        /// <summary>
        /// The smoke is shown and speed refreshed, then ActorStateAttack hides the smoke again
        /// before the attack clip plays.
        /// </summary>
        protected override bool ActorStateMoveAttack(int attackState)
        {
            UpdateEffect();

            UpdateSpeed();

            return ActorStateAttack(attackState);
        }

        /// <summary>
        /// Diagonal directions leave the smoke where it last was. Only left, right, up and down set
        /// a position, and left and right share one offset.
        /// </summary>
        protected void UpdateEffect()
        {
            if (mSmokeEffect != null)
            {
                mSmokeEffect.SetActive(true);
            }

            if (mSmokeEffect != null)
            {
                if (direction == Civilization.Launch.Define.GameDefine.Direction.Right ||
                    direction == Civilization.Launch.Define.GameDefine.Direction.Left)
                {
                    mSmokeEffect.transform.localPosition = Right_Left_Pos;
                }
                else if (direction == Civilization.Launch.Define.GameDefine.Direction.Up)
                {
                    mSmokeEffect.transform.localPosition = Up_Pos;
                }
                else if(direction == Civilization.Launch.Define.GameDefine.Direction.Down)
                {
                    mSmokeEffect.transform.localPosition = Down_Pos;
                }
            }
        }
    }
}
