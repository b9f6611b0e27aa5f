/*
 * Drives a character's Animator by state name and faces its model by angle, and tints or re-queues
 * the material of the first SkinnedMeshRenderer under it. The position-based Play turns two
 * positions into an angle, SetDirection eases the transform's rotation toward that angle, and
 * UpdateAnimation cross-fades only when the name changes. AnimationName is the shared state that
 * gates cross-fades: Stop and Reset clear it so the next Play of any name fades again, while Pause
 * keeps it. The direction property maps the last stored angle onto one of sixteen compass buckets.
 */
using UnityEngine;

using Civilization.Launch.Define;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Tools;

namespace Civilization.GameLogic.Scene.Fight
{
    public abstract class CharacterController3D : EventDispatcher
    {
        /// <summary>
        /// Holds the first SkinnedMeshRenderer found under the animator's object, or null when
        /// there is none or no animator was given.
        /// </summary>
        protected SkinnedMeshRenderer mMeshRenderer;
        protected Animator mAnimator;

        /// <summary>
        /// Holds the last angle passed to SetDirection, which is read back through Angle and
        /// direction.
        /// </summary>
        protected float mAngle = 0;
        protected float DireChangeLastTime ;

        public CharacterController3D(){}

        public CharacterController3D(Animator animator)
        {
            if (animator != null)
            {
                this.mAnimator = animator;
                this.mMeshRenderer = animator.GetComponentInChildren<SkinnedMeshRenderer>();
            }
        }

        public float Angle { get => mAngle; }
        /// <summary>
        /// Recomputed on every read from mAngle, so it follows the angle even when no rotation was
        /// applied.
        /// </summary>
        public GameDefine.Direction direction => GetAnimationRunByPos(mAngle);

        public string AnimationName { get; protected set; }

        protected float Speed
        {
            set
            {
                if (this.mAnimator == null) { return; }
                this.mAnimator.speed = value;
            }
            get
            {
                if (this.mAnimator == null) { return 0; }
                return this.mAnimator.speed;
            }
        }

        /// <summary>
        /// Checks speed only, not enabled, so after Pause this still reports true while speed stays
        /// above zero.
        /// </summary>
        public bool isPlaying => mAnimator != null && mAnimator.speed > 0 ? true : false;

        #region Method

        public virtual void Init()
        {
            if (this.mAnimator == null) { return; }
        }

        /// <summary>
        /// Returns true only for a non-empty name that differs from the current one when an
        /// animator exists. The name is recorded even without an animator, so a later call with the
        /// same name returns false instead of fading.
        /// </summary>
        protected bool UpdateAnimation(string ani) 
        {
            if (!string.IsNullOrEmpty(ani))
            {
                if (ani != AnimationName)
                {
                    AnimationName = ani;
                }
                else
                {
                    return false;
                }

                AnimationName = ani;
                if (mAnimator != null)
                {
                    // The 0.3 is a normalized transition duration, meaning 30% of the state's
                    // length.
                    mAnimator.CrossFade(ani, 0.3f);
                    return true;
                }
                else
                {
                    LogHelper.LogWarning("Please confirm whether to call Init()");
                }
            }

            return false;
        }

        public virtual bool SetDirection(float angle, float deltaTime)
        {
            // The angle is stored before the animator check, so direction updates even when there
            // is nothing to rotate.
            mAngle = angle;

            if (mAnimator != null && mAnimator.gameObject != null)
            {
                // The target is a fixed 55° tilt about X followed by the requested turn about Z,
                // applied inside that tilted frame.
                Quaternion quatFrom = Quaternion.AngleAxis(55, new Vector3(1, 0, 0));
                Quaternion quatTo = Quaternion.AngleAxis(angle, new Vector3(0, 0, 1));
                quatTo = quatFrom * quatTo;

                // deltaTime is used as the lerp fraction, so each call closes that share of the
                // remaining gap. For example, 0.1 closes 10% and never snaps fully, and
                // Quaternion.Lerp clamps values above 1 to an immediate snap.
                mAnimator.gameObject.transform.rotation = Quaternion.Lerp(mAnimator.gameObject.transform.rotation, quatTo, deltaTime);

                return true;
            }

            return false;
        }

        public virtual bool Play(string animationName) 
        {
            return UpdateAnimation(animationName);
        }

        public virtual bool Play(Vector3 cPos, Vector3 tPos, float deltaTime, string animationName = "")
        {
            // Picks the requested name, keeping the current one when none is given, so the
            // UpdateAnimation call made later can cross-fade to a new name.
            var ani = AnimationName;
            if (!string.IsNullOrEmpty(animationName) && AnimationName != animationName)
            {
                ani = animationName;
            }

            var angle = MathTools.GetAngle(cPos, tPos);

            // Moves an angle below -180 back into -180..180, e.g. -270 becomes 90.
            if (angle < -180)
            {
                angle = angle + 360;
            }

            return Play(angle, deltaTime, ani);
        }

        /// <summary>
        /// The facing always changes first, and the result reports only whether a new animation
        /// started.
        /// </summary>
        public bool Play(float angle, float deltaTime, string ani)
        {
            SetDirection(angle, deltaTime);

            return UpdateAnimation(ani);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public virtual void AutoPlay()
        {
            mAnimator.enabled = true;
        }

        public virtual void Start() 
        {
            mAnimator.enabled = true;
        }

        /// <summary>
        /// Pause keeps AnimationName, so playing the same name after re-enabling starts no new
        /// cross-fade.
        /// </summary>
        public virtual void Pause() 
        {
            if (mAnimator != null)
            {
                mAnimator.enabled = false;
            }
            else
            {
                LogHelper.LogWarning("CharacterController3D::Play spriteAnimation is null!");
            }
        }

        public void Stop()
        {
            if (mAnimator != null)
            {
                mAnimator.enabled = false;
            }
            else
            {
                LogHelper.LogWarning("CharacterController3D::Play spriteAnimation is null!");
            }

            // Clearing the name lets the next Play of the same state cross-fade again.
            AnimationName = string.Empty;
        }

        public void Reset()
        {
            AnimationName = string.Empty;
        }

        public void SetSortingLayerName(string layer)
        {
            var meshRenderer = mMeshRenderer;

            // Reading Renderer.material gives this renderer its own material instance, so the
            // render-queue and colour changes do not reach other renderers sharing the asset.
            if (meshRenderer != null && meshRenderer.material != null)
            {
                // Any other layer name leaves the render queue unchanged.
                switch (layer)
                {
                    case "Low":
                        meshRenderer.material.renderQueue = 3000;
                        break;
                    case "Normal":
                        meshRenderer.material.renderQueue = 6000;
                        break;
                    case "High":
                        meshRenderer.material.renderQueue = 9000;
                        break;
                }
            }
        }

        public void SetAlpha(float value)
        {
            if (mMeshRenderer != null && mMeshRenderer.material != null)
            {
                // Keeps the rgb channels and replaces alpha only. For example, 0.5 on (1, 1, 1, 1)
                // gives (1, 1, 1, 0.5).
                var color = mMeshRenderer.material.GetColor("_Color");
                color = new Color(color.r, color.g, color.b, value);

                mMeshRenderer.material.SetColor("_Color", color);
            }
        }

        public void SetColor(Color color)
        {
            if (mMeshRenderer != null && mMeshRenderer.material != null)
            {
                // Replaces alpha along with rgb, so it overwrites any value set earlier by
                // SetAlpha.
                mMeshRenderer.material.SetColor("_Color", color);
            }
        }

        public void SetSpeed(float speed)
        {
            // A speed of 0 freezes playback and makes isPlaying false.
            this.Speed = speed;
        }

        protected Vector3 GetDirection(Vector3 tPos)
        {
            return tPos;
        }

        /// <summary>
        /// Expects an angle in -180..180: an angle of 0 goes to the second branch and still maps to
        /// Right. Values from 191.25 to 360 match no bucket and fall back to
        /// Right.
        /// </summary>
        protected GameDefine.Direction GetAnimationRunByPos(float fAngle)
        {
            if (fAngle > 0)
            {
                // Each bucket's lower edge is inclusive, so 11.25 falls into Right_UP_Right rather
                // than Right.
                if (GetRunAngle(fAngle, 0)) { return GameDefine.Direction.Right; }
                else if (GetRunAngle(fAngle, 22.5f)) { return GameDefine.Direction.Right_UP_Right; }
                else if (GetRunAngle(fAngle, 45)) { return GameDefine.Direction.Up_Right; }
                else if (GetRunAngle(fAngle, 67.5f)) { return GameDefine.Direction.Up_Up_Right; }
                else if (GetRunAngle(fAngle, 90)) { return GameDefine.Direction.Up; }
                else if (GetRunAngle(fAngle, 112.5f)) { return GameDefine.Direction.Up_Up_Left; }
                else if (GetRunAngle(fAngle, 135)) { return GameDefine.Direction.Up_Left; }
                else if (GetRunAngle(fAngle, 157.5f)) { return GameDefine.Direction.Left_Up_Left; }
                else if (GetRunAngle(fAngle, 180)) { return GameDefine.Direction.Left; }
            }
            else
            {
                if (GetRunAngle(fAngle, 0)) { return GameDefine.Direction.Right; }
                else if (GetRunAngle(fAngle, -22.5f)) { return GameDefine.Direction.Right_Down_Right; }
                else if (GetRunAngle(fAngle, -45)) { return GameDefine.Direction.Down_Right; }
                else if (GetRunAngle(fAngle, -67.5f)) { return GameDefine.Direction.Down_Down_Right; }
                else if (GetRunAngle(fAngle, -90)) { return GameDefine.Direction.Down; }
                else if (GetRunAngle(fAngle, -112.5f)) { return GameDefine.Direction.Down_Down_Left; }
                else if (GetRunAngle(fAngle, -135)) { return GameDefine.Direction.Down_Left; }
                else if (GetRunAngle(fAngle, -157.5f)) { return GameDefine.Direction.Left_Down_Left; }
                else if (GetRunAngle(fAngle, -180)) { return GameDefine.Direction.Left; }
            }
            return GameDefine.Direction.Right;
        }

        /// <summary>
        /// Tests a half-open window 22.5° wide centred on angle. For example, center 22.5 covers
        /// 11.25 up to but not including 33.75, so 30 matches and 33.75 does not.
        /// </summary>
        protected bool GetRunAngle(float value, float angle)
        {
            var angleMin = angle - 11.25f;
            var angleMax = angle + 11.25f;

            return value >= angleMin && value < angleMax;
        }

        #endregion
    }
}
