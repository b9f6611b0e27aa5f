/*
 * Drives a sprite character whose clips are stored per facing in a MultidireData, turning a target
 * position into a facing and a facing into the clip to show. Play(cPos, tPos) ignores small turns,
 * reduces the target to 2, 4 or 8 facings according to supportDirection, and passes the result to
 * Play(Direction), which limits how often the character can turn using DireRate. Every clip lookup
 * goes through JudgeAniDir, which may rotate the transform and swap a left-side facing for its
 * right-side twin when Mirror is set. AnimationName and direction are the shared state, and
 * changing either one reloads the clip through UpdateAnimation.
 */
using Civilization.Launch.Define;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Tools;
using Civilization.Launch.Utils.Character.Data;
using UnityEngine;

namespace Civilization.Launch.Utils.Character
{
    public class ActorController : CharacterController
    {
        /// <summary>
        /// Static, so every ActorController shares one instance; NormalMat creates it on first use.
        /// </summary>
        static Material mNormalMat;

        /// <summary>
        /// The grey counterpart of mNormalMat, also static and created lazily by GreyMaterial.
        /// </summary>
        static Material mGreyMat;

        /// <summary>
        /// Clip names; each must equal a CharacterAnimation.Name in the data, because lookups
        /// compare strings exactly.
        /// </summary>
        public const string CHARACTER_STAND = "Stand";

        public const string CHARACTER_RUN = "Run";

        public const string CHARACTER_ATTACK = "Attack";

        public const string CHARACTER_DEATH = "Death";

        public const string CHARACTER_REMOTE_ATTACK = "RemoteAttack";

        public const string CHARACTER_MOVE_BACK = "MoveBack";

        public const string CHARACTER_MOVE_ATTACK = "MoveAttack";

        public const string CHARACTER_CHEER = "Cheer";

        public const string CHARACTER_LAND = "Land";

        public const string CHARACTER_FLY = "Fly";


        /// <summary>
        /// Null when the data component is not a MultidireData; every Play overload checks this.
        /// </summary>
        protected MultidireData multidireCharacter;

        /// <summary>
        /// The current facing, starting at Right; Play(Direction) acts only when asked for a
        /// different value.
        /// </summary>
        public GameDefine.Direction direction = GameDefine.Direction.Right;

        protected GameDefine.Direction mlastDir = GameDefine.Direction.NULL;

        /// <summary>
        /// The last accepted angle; -1000 lies far from degree values, so the first turn after Init
        /// gets past the 10-degree filter in Play(cPos, tPos).
        /// </summary>
        protected float mPrevAngle = -1000;

        public ActorController(CharacterData data) : base(data)
        {
            // The cast gives null for any other CharacterData type; SixteenDirData still succeeds
            // because it derives from MultidireData.
            multidireCharacter = data as MultidireData;
        }

        static Material NormalMat
        {
            get
            {
                // Built once with the Sprites/Default shader and then kept in the static field.
                if(mNormalMat == null)
                {
                    mNormalMat = new Material(DelegateProxy.Instance.LoadShader("Sprites/Default"));
                }
                return mNormalMat;
            }
        }

        static Material GreyMaterial
        {
            get
            {
                if (mGreyMat == null)
                {
                    mGreyMat = new Material(DelegateProxy.Instance.LoadShader("Sprites/Grey"));
                    // SetGray runs only once, at creation; later callers get the material already
                    // greyed.
                    mGreyMat.SetGray(true);
                }

                return mGreyMat;
            }
        }

        public override void Init()
        {
            // Reset before base.Init so that a reused controller does not filter turns against an
            // angle left over from earlier use.
            mPrevAngle = -1000;
            base.Init();
        }

        public override void AutoPlay()
        {
            // Only a MultidireData with autoPlay set starts the stand clip; any other data leaves
            // the character as it is until a Play call.
            if (multidireCharacter != null && multidireCharacter.autoPlay)
            {
                Play(CHARACTER_STAND);
            }
        }

        public void Play(Vector3 cPos, Vector3 tPos, string animationName)
        {
            // The clip reloads only when the name changes; repeating the current name only turns
            // the character toward the target.
            if (AnimationName != animationName)
            {
                // Stored before the lookup, so a failed or skipped load is not retried for the
                // same name.
                AnimationName = animationName;
                if (multidireCharacter != null)
                {
                    // The clip is chosen for the current facing; the turn that follows may reload
                    // it for the new facing.
                    if (!UpdateAnimation(multidireCharacter.GetAnimation(animationName, JudgeAniDir()), multidireCharacter.GetSound(animationName)))
                    {
                        LogHelper.LogWarning("UpdateAnimation failed. ", multidireCharacter.name, " direction = ", direction, " animationName = ", AnimationName);
                    }
                }
            }

            // Runs whether or not the name changed, so callers can set a clip and face a target in
            // one call.
            Play(cPos, tPos);
        }


        public override bool Play(string animationName)
        {
            // A call with the current name returns false and changes nothing.
            if (animationName != AnimationName)
            {
                AnimationName = animationName;
                // JudgeAniDir runs even without MultidireData, so with Mirror set the transform
                // rotation is still updated.
                var dire = JudgeAniDir();
                if (multidireCharacter != null)
                {
                    if (UpdateAnimation(multidireCharacter.GetAnimation(animationName, dire), multidireCharacter.GetSound(animationName)))
                    {
                        // The no-argument Play starts the newly loaded clip; this is the only path
                        // that returns true.
                        Play();
                        return true;
                    }
                    else
                    {
                        LogHelper.LogWarning("UpdateAnimation failed. ", multidireCharacter.name, " direction = ", direction, " animationName = ", AnimationName);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gives degrees measured from Right through Up: Up is 90, Left 180, Down 270, and the
        /// diagonals fall in between; NULL and any other value give 0.
        /// </summary>
        float GetAngleByDir(GameDefine.Direction dir)
        {
            switch(dir)
            {
                case GameDefine.Direction.Up:
                    return 90;
                case GameDefine.Direction.Right:
                    return 0;
                case GameDefine.Direction.Left:
                    return 180;
                case GameDefine.Direction.Down:
                    return 270;
                case GameDefine.Direction.Up_Left:
                    return 135;
                case GameDefine.Direction.Up_Right:
                    return 45;
                case GameDefine.Direction.Down_Left:
                    return 225;
                case GameDefine.Direction.Down_Right:
                    return 315;
            }
            return 0;
        }

        public override bool Play(Vector3 cPos, Vector3 tPos)
        {
            var angle = MathTools.GetAngle(cPos, tPos);
            // Turns smaller than 10 degrees are ignored, e.g. 42 after 35 keeps the old facing.
            // Only a passing angle whose facing is applied is stored, so a slow drift is measured
            // from the last accepted angle.
            if (Mathf.Abs(angle - mPrevAngle) < 10)
            {
                return false;
            }

            var dir = GameDefine.Direction.NULL;

            // supportDirection sets the resolution: 1 or 2 give left/right, 3 or 4 give four
            // facings, and 5 or 8 give eight. Any other value, such as 16, is logged and leaves
            // dir as NULL. The target is first passed through GetDirection.
            if (characterData.supportDirection == CharacterData.DIRECTION_1)
            {
                // is left right
                dir = MathTools.Get2Direction(cPos, GetDirection(tPos));
            }
            else if (characterData.supportDirection == CharacterData.DIRECTION_2)
            {
                dir = MathTools.Get2Direction(cPos, GetDirection(tPos));
            }
            else if (characterData.supportDirection == CharacterData.DIRECTION_3)
            {
                dir = MathTools.Get4Direction(cPos, GetDirection(tPos));
            }
            else if (characterData.supportDirection == CharacterData.DIRECTION_4)
            {
                // 四个方向
                dir = MathTools.Get4Direction(cPos, GetDirection(tPos));
            }
            else if (characterData.supportDirection == CharacterData.DIRECTION_5)
            {
                dir = MathTools.Get8Direction(cPos, GetDirection(tPos));
            }
            else if (characterData.supportDirection == CharacterData.DIRECTION_8)
            {
                dir = MathTools.Get8Direction(cPos, GetDirection(tPos));
            }
            else
            {
                // dir stays NULL on this path, so the angle is stored below and false is returned.
                LogHelper.LogWarning("Character SetDirection failed , MaxDirection = ", characterData.supportDirection);
            }

            if (dir != GameDefine.Direction.NULL)
            {
                // Play(dir) may refuse the turn because DireRate has not yet elapsed.
                var played = Play(dir);
                // The angle is kept only when the character now faces dir, so a turn blocked by
                // DireRate is tried again on the next call. Example: a turn at 40 after 0 is
                // blocked; the next call at 42 is compared with 0, not with 40.
                if (direction == dir)
                {
                    mPrevAngle = angle;
                }
                return played;
            }

            // With no usable direction the angle is still recorded, so later calls within 10
            // degrees of it are filtered out.
            mPrevAngle = angle;
            return false;
        }


        public void Play(GameDefine.Direction dire, string animationName)
        {
            // The name must change; a call with the same name does not turn toward dire either.
            if (animationName != AnimationName)
            {
                AnimationName = animationName;

                // The clip is chosen for the facing before the turn; if the turn is accepted,
                // Play(dire) reloads it for dire.
                var dir = JudgeAniDir();


                if (multidireCharacter != null)
                {
                    if (UpdateAnimation(multidireCharacter.GetAnimation(animationName, dir), multidireCharacter.GetSound(animationName)))
                    {
                        // The turn happens only after the new clip has loaded; if the load fails,
                        // the facing stays as it was.
                        Play(dire);
                    }
                    else
                    {
                        LogHelper.LogWarning("UpdateAnimation failed. ", multidireCharacter.name, " direction = ", dire, " animationName = ", AnimationName);
                    }
                }
            }
        }

        public void SetGrey(bool grey)
        {
            // Does nothing when sprite is null; both materials are shared, so changing their
            // properties affects every actor that uses them.
            if (sprite != null)
            {
                if (grey)
                {
                    sprite.material = GreyMaterial;
                }
                else
                {
                    sprite.material = NormalMat;
                }
            }
        }

        public bool Play(GameDefine.Direction dire)
        {
            // Uses real time, so turns stay rate-limited even when the time scale is 0. Example
            // with DireRate 0.1: a turn at 5.00 blocks requests until 5.10, and a request for the
            // current facing never passes.
            if (Time.realtimeSinceStartup - DireChangeLastTime >= characterData.DireRate && direction != dire)
            {
                // The time and facing are saved before the data check, so the turn counts even
                // when no clip can be loaded.
                DireChangeLastTime = Time.realtimeSinceStartup;
                direction = dire;


                // May rotate the transform as a side effect when Mirror is set.
                var dir =JudgeAniDir();

                if (multidireCharacter == null)
                {
                    return false;
                }

                // Returns true only when the clip for the new facing has loaded.
                if (!UpdateAnimation(multidireCharacter.GetAnimation(AnimationName, dir), multidireCharacter.GetSound(AnimationName)))
                {
                    LogHelper.LogWarning("UpdateAnimation failed. ", multidireCharacter.name, " direction = ", direction, " animationName = ", AnimationName);
                }
                else
                {
                    return true;
                }
            }

            return false;
        } 

        private GameDefine.Direction JudgeAniDir()
        {
            // Without Mirror the facing is returned unchanged and the rotation is left alone.
            GameDefine.Direction fullDirection = direction;

            // Mirror lets left-side facings reuse the right-side clips: the transform turns to
            // QUATERNION_180 and the right-side twin is looked up. Example: Down_Left sets
            // QUATERNION_180 and returns Down_Right.
            if (characterData.Mirror)
            {
                switch (direction)
                {
                    case GameDefine.Direction.Left:
                        characterData.transform.rotation = GameDefine.QUATERNION_180;
                        fullDirection = GameDefine.Direction.Right;
                        break;
                    case GameDefine.Direction.Right:
                        // Right-side facings restore QUATERNION_0 so that an earlier flip does not
                        // remain.
                        characterData.transform.rotation = GameDefine.QUATERNION_0;
                        break;
                    case GameDefine.Direction.Down_Left:
                        characterData.transform.rotation = GameDefine.QUATERNION_180;
                        fullDirection = GameDefine.Direction.Down_Right;
                        break;
                    case GameDefine.Direction.Down_Right:
                        characterData.transform.rotation = GameDefine.QUATERNION_0;
                        break;
                    case GameDefine.Direction.Up_Left:
                        characterData.transform.rotation = GameDefine.QUATERNION_180;
                        fullDirection = GameDefine.Direction.Up_Right;
                        break;
                    case GameDefine.Direction.Up_Right:
                        characterData.transform.rotation = GameDefine.QUATERNION_0;
                        break;
                }
            }
            // Up, Down and NULL pass through unchanged and keep whatever rotation was last set.
            return fullDirection;
        }

        public void SetSpeed(float speed)
        {
            // Does nothing when there is no spriteAnimation.
            if (spriteAnimation != null)
            {
                spriteAnimation.speed = speed;
            }
        }
    }
}
