/*
 * Play methods set direction, delay and callback and enable the component; each frame Update or
 * FixedUpdate calls Step, which moves tweenFactor, writes the blended alpha through the private
 * Value property and disables the component on arrival. Value looks up its target through Cache
 * the first time it is used.
 */
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Fades its object's alpha from "from" to "to" over duration seconds after delay, frame by
    /// frame (in FixedUpdate with useFixedUpdate), then disables itself. The alpha goes to a
    /// UITweenAlphaHandler on the object, else its CanvasGroup, else its graphic. tweenFactor is
    /// how far the fade has gone, 0 to 1; PlayReverse fades back from "to" to "from".
    /// </summary>
    [AddComponentMenu("UI/Tween/UTweenAlpha")]
    public class UTweenAlpha : MonoBehaviour
    {
        public float from = 1f;
        public float to = 1f;
        public float duration = 1f;
        public float delay = 0f;
        public bool useFixedUpdate = false;
        /// <summary>
        /// Kept across plays: each play starts from the current tweenFactor, not from 0 or 1.
        /// </summary>
        public float tweenFactor = 0f;

        private UITweenAlphaHandler mHandler;
        private CanvasGroup mCanvasGroup;
        private Graphic mGraphic;
        /// <summary>
        /// Until set, the first read or write of Value runs Cache.
        /// </summary>
        private bool mCached;
        /// <summary>
        /// Play sets it to 1 or -1; it scales each step and decides which end finishes the tween.
        /// </summary>
        private float mDirection = 1f;
        private float mDelayLeft;
        private System.Action<Civilization.Core.Var.VarStore> mOnFinished;

        /// <summary>
        /// Finds again what the alpha goes to.
        /// </summary>
        public void Cache()
        {
            // Marked cached before the lookups, so a missing target is not searched for again on
            // every write; call Cache after adding a component.
            mCached = true;
            mHandler = GetComponent<UITweenAlphaHandler>();
            if (mHandler != null)
            {
                mHandler.Cache();
                // A handler takes precedence, so the CanvasGroup and Graphic lookups are skipped.
                return;
            }
            mCanvasGroup = GetComponent<CanvasGroup>();
            if (mCanvasGroup == null)
            {
                mGraphic = GetComponent<Graphic>();
            }
        }

        private float Value
        {
            get
            {
                if (!mCached)
                {
                    Cache();
                }
                if (mHandler != null)
                {
                    return mHandler.alpha;
                }
                if (mCanvasGroup != null)
                {
                    return mCanvasGroup.alpha;
                }
                // With no target, reads give 1 and writes do nothing.
                return mGraphic != null ? mGraphic.color.a : 1f;
            }
            set
            {
                if (!mCached)
                {
                    Cache();
                }
                if (mHandler != null)
                {
                    mHandler.alpha = value;
                }
                else if (mCanvasGroup != null)
                {
                    mCanvasGroup.alpha = value;
                }
                else if (mGraphic != null)
                {
                    Color color = mGraphic.color;
                    color.a = value;
                    mGraphic.color = color;
                }
            }
        }

        public void PlayForward()
        {
            Play(1f);
        }

        /// <summary>
        /// Plays forward and calls onFinished once, when the tween reaches its end.
        /// </summary>
        public void PlayForward(System.Action<Civilization.Core.Var.VarStore> onFinished)
        {
            Play(1f, onFinished);
        }

        public void PlayReverse()
        {
            // Passes no callback, so a pending onFinished from an earlier PlayForward is dropped.
            Play(-1f);
        }

        private void Play(float direction, System.Action<Civilization.Core.Var.VarStore> onFinished = null)
        {
            mOnFinished = onFinished;
            mDirection = direction;
            mDelayLeft = delay;
            enabled = true;
            // Applies the start value at once, before any delay runs out.
            Value = Mathf.Lerp(from, to, tweenFactor);
        }

        private void Update()
        {
            if (!useFixedUpdate)
            {
                // Only one of Update and FixedUpdate steps the tween, picked by useFixedUpdate.
                Step(Time.deltaTime);
            }
        }

        private void FixedUpdate()
        {
            if (useFixedUpdate)
            {
                Step(Time.fixedDeltaTime);
            }
        }

        private void Step(float delta)
        {
            if (mDelayLeft > 0f)
            {
                // The frame that uses up the delay only counts it down; the leftover time is not
                // carried into the fade.
                mDelayLeft -= delta;
                return;
            }
            // E.g. duration 2 and delta 0.5 moving forward from 0 give tweenFactor 0.25, so from 0
            // to 1 sets alpha 0.25; a duration of 0 or less jumps straight to the end.
            tweenFactor = duration > 0f ? Mathf.Clamp01(tweenFactor + mDirection * delta / duration) : (mDirection > 0f ? 1f : 0f);
            Value = Mathf.Lerp(from, to, tweenFactor);
            if ((mDirection > 0f && tweenFactor >= 1f) || (mDirection < 0f && tweenFactor <= 0f))
            {
                enabled = false;
                // Cleared before it runs, so the callback fires once and can start a new play with
                // its own callback without that being wiped; it receives null.
                System.Action<Civilization.Core.Var.VarStore> onFinished = mOnFinished;
                mOnFinished = null;
                if (onFinished != null)
                {
                    onFinished(null);
                }
            }
        }
    }
}
