/*
 * Shows a floating damage number. Play tweens the widget 25 units up from its current anchored
 * position and shows the amount negated, with a sprite prefix chosen by side. When the tween
 * finishes, it bubbles BATTLE_EVENT_EFFECT_FINISHED carrying itself. Create needs a prefab first,
 * because the tween and text are found on it.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.Fight;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class HurtEffect : EffectBase
    {
        private TweenPosition mTween;

        private NumText mText;
        public HurtEffect()
        {
          
        }

        public override void Create(GameObject prefab)
        {
            base.Create(prefab);
            if (prefab != null)
            {
              mText = API.UITools.GetChild<NumText>("Value", prefab);
              mTween = prefab.GetComponent<TweenPosition>();
              // The tween finishing is what triggers OnPlayFinished.
              mTween.SetOnFinished(OnPlayFinished);
            } 
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Play(VarStore varStore)
        {
            if (mTween != null)
            {
                Active = true;
                mTween.from = Position2D;
                mTween.to = new Vector3(Position2D.x, Position2D.y+25);
                mTween.PlayForward(); 
            }

            if (mText != null)
            {
                // The store is read in order: first the amount string, then the direction int.
                string fCNum = varStore.GetString();
                Direction currdirection = (Direction)varStore.GetInt();
                // Left_Blue selects the "fB_" prefix; any other direction gets "fR_".
                if (currdirection == Direction.Left_Blue)
                {
                  mText.Prefix = "fB_";
                }
                else
                {
                  mText.Prefix = "fR_";
                }
                // The amount is negated, so "120" is shown as -120.
                mText.Num = -API.StringHelper.IntParse(fCNum);
            }
        }

        public override void Clear()
        {
            // Rewinding the tween lets a pooled instance play again from its start.
            if (mTween!=null)
            {
                mTween.ResetToBeginning();
            }
        }

        protected override void OnPlayFinished()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(this);
            DispatchEvent(new BubbleEvent(DispatchEventDefine.BATTLE_EVENT_EFFECT_FINISHED, varStore));
        }

        public override Vector2 Position2D
        {
            get
            {

                if (rectTransform != null)
                {
                    return rectTransform.anchoredPosition;
                }

                return Vector2.zero;
            }
            set
            {

                if (rectTransform != null)
                {
                    rectTransform.anchoredPosition = value;
                }
            }

        }


    }
}
