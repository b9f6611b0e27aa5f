/*
 * Runs a dodge popup the same way as the crit effect. After Create binds the prefab copy and its
 * TweenScale, Init collapses it to zero scale and Play shows it and tweens it forward. At the
 * tween's end it raises BATTLE_EVENT_EFFECT_FINISHED holding itself, and Clear rewinds the tween
 * so the pooled instance can play again.
 */
using Civilization.Core.Var;
using Civilization.Launch.Event;
using UnityEngine;

namespace Civilization.GameLogic.UI
{
    public class DodgeEffect : EffectBase
    {
        TweenScale mScale = null;

        public DodgeEffect()
        {
        }

        public override void Create(GameObject prefab)
        {
            // Must run before the TweenScale lookup so the base fields are filled.
            base.Create(prefab);
            if (prefab != null)
            {
                mScale = prefab.GetComponent<TweenScale>();
                mScale.SetOnFinished(OnPlayFinished);
            }
        }       

        public override void Init()
        {
            if (Prefab != null)
            {
                // Zero scale hides it until Play starts the tween.
                Prefab.transform.localScale = Vector3.zero;
            }
        }

        public override void Play(VarStore varStore)
        {
            if (mScale != null)
            {
                Active = true;
                mScale.PlayForward();
            }
        }

        public override void Clear()
        {
            if (mScale != null)
            {
                mScale.ResetToBeginning();
            }
        }

        protected override void OnPlayFinished()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(this);
            // The listener uses the stored instance to send this effect back to its pool.
            DispatchEvent(new BubbleEvent(DispatchEventDefine.BATTLE_EVENT_EFFECT_FINISHED, varStore));
        }

        public override Vector2 Position2D
        {
            get
            {
                // Without a bound prefab the position reads as zero and a set is ignored.
                if (Prefab != null)
                {
                    return rectTransform.anchoredPosition;
                }
                return Vector2.zero;
            }
            set
            {
                if (Prefab != null)
                {
                    rectTransform.anchoredPosition = value;
                }
            }
        }
    }
}
