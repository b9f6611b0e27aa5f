/*
 * Cavalry2D variant whose moving attack keeps the smoke shown and plays MoveBack instead of
 * falling through to the standing attack. Its position eases toward the native position, and it
 * turns to face its velocity only when it has no target.
 */
using System;
using UnityEngine;

namespace Civilization.GameLogic.Scene.Fight
{
    public class BowCavlary2D : Cavalry2D
    {
        public BowCavlary2D(Team team, IntPtr pActor, GameObject parent, ShowAttack showAttack)
            : base(team, pActor, parent, showAttack)
        {

        }

        /// <summary>
        /// Smoke is placed, and speed and target refreshed, before MoveBack plays. Returns false
        /// only when Play fails.
        /// </summary>
        protected override bool ActorStateMoveAttack(int attackState)
        {
            UpdateEffect();

            UpdateSpeed();
            UpdateTarget();

            if (actorController.Play("MoveBack"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Defers to Cavalry2D, which hides the smoke before attacking.
        /// </summary>
        protected override bool ActorStateAttack(int attackState)
        {
            return base.ActorStateAttack(attackState);
        }

        protected override void UpdatePos2D(float deltaTime)
        {

            if (NativeToolsEx.GetActorPos(m_pActor, ref mPosition))
            {
                BattleUtils.TransformShowPos(mPosition.position, directionCoefficient, ref mShowPos);
                BattleUtils.TransformShowScale(mPosition.position, ref mScale);
                mTransfrom.position = Vector3.Lerp(mTransfrom.position, mShowPos, deltaTime);
                mTransfrom.localScale = Vector3.Lerp(mTransfrom.localScale, mScale, deltaTime);
            }

            if (NativeToolsEx.GetActorVelocity(m_pActor, ref mVelocity) &&
                mVelocity.position != Vector3.zero &&
                NativeToolsEx.GetActorTarget(m_pActor) == IntPtr.Zero)
            {
                SetDirection(mShowPos, mShowPos + Velocity);
            }
        }
    }
}
