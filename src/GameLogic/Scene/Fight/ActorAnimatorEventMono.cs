/*
 * Turns named event callbacks into actor triggers. Each fixed-name method forwards a constant key
 * through TriggerAniKey or TriggerSoundKey. Those two methods drop a null or empty key, and do
 * nothing while mActor is unset; otherwise they pass the key on to mActor's method of the same
 * name.
 */
using UnityEngine;

namespace Civilization.GameLogic.Scene.Fight
{
	public class ActorAnimatorEventMono : MonoBehaviour
	{
		/// <summary>
		/// Must be assigned for any trigger to reach an actor; while it is null, every trigger
		/// method returns without effect.
		/// </summary>
		public ActorBase3D mActor;

		public void NewEvent(){

		}

		public void TriggerT(){
		}

		public void TriggerT(int i, float f, string s){
			Debug.Log(API.StringHelper.StringBuilder(i.ToString(),f.ToString(),s));
		}

		public void TriggerAniKey(string strSplitVar)
		{
			if (string.IsNullOrEmpty(strSplitVar))
				return;
			
			if (null == mActor)
				return;

			mActor.TriggerAniKey(strSplitVar);
		}

		public void TriggerSoundKey(string strSplitVar)
		{
			if (string.IsNullOrEmpty(strSplitVar))
				return;
			
			if (null == mActor)
				return;

			mActor.TriggerSoundKey(strSplitVar);
		}

		public void Attack()
        {
            TriggerAniKey("Attack");
        }

        public void RemoteAttack()
        {
            TriggerAniKey("RemoteAttack");
        }

        public void MoveBack()
        {
            TriggerAniKey("MoveBack");
        }

        public void Move()
        {
            TriggerAniKey("Move");
        }

        public void Dead()
        {
            TriggerAniKey("Dead");
        }

        public void AttackSound()
        {
            TriggerSoundKey("Attack");
        }

        public void RemoteAttackSound()
        {
            TriggerSoundKey("RemoteAttack");
        }

        public void MoveBackSound()
        {
            TriggerSoundKey("MoveBack");
        }

        public void MoveSound()
        {
            TriggerSoundKey("Move");
        }

        public void DeadSound()
        {
            TriggerSoundKey("Dead");
        }
	}
}
