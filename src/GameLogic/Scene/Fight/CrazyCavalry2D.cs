/*
 * Cavalry variant that also handles the dizzy state during updates and refreshes its target before
 * each attack. It reads the native state each time.
 */
using System;
using UnityEngine;
using Civilization.Launch.Event;
using static Civilization.GameLogic.Scene.Fight.Actor;

namespace Civilization.GameLogic.Scene.Fight
{
    public class CrazyCavalry2D : Cavalry2D
    {
        public CrazyCavalry2D(Team team, IntPtr pActor, GameObject parent, ShowAttack showAttack)
            : base(team, pActor, parent, showAttack)
        {
            // OnActorCreateHandler is registered here as well as in the Cavalry2D constructor.
            // Each run of the handler removes one registration.
            AddEventListener(ACTOR_CREATED, OnActorCreateHandler);
        }

        protected override void UpdateState2D()
        {
            // Adds DIZZY to the idle and move handling, and other states are left to Attack.
            mCurState = (ActorBaseState)NativeToolsEx.GetActorState(m_pActor);
            switch (mCurState)
            {
                case ActorBaseState.ACTOR_BASE_STATE_IDLE:
                    ActorStateIdle();
                    break;
                case ActorBaseState.ACTOR_BASE_STATE_MOVE:
                    ActorStateRun();
                    break;
                case ActorBaseState.ACTOR_BASE_STATE_DIZZY:
                    ActorStateDizzy();
                    break;
            }
        }


        public override bool Attack(int attackState)
        {
            // The target is refreshed before the state is read, so every attack path uses it. All
            // states except MOVE_ATTACK play the standing attack, and true is always returned.
            UpdateTarget();
            mCurState = (ActorBaseState)NativeToolsEx.GetActorState(m_pActor);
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
    }
}
