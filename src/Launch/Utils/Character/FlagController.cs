/*
 * Drives a character whose NonoDirData holds one flat clip list, so a change of facing only
 * changes the transform rotation and restarts the same clip. Play(cPos, tPos) reduces the target
 * to two or four facings and passes it to Play(Direction), which limits turns using DireRate.
 * Every Play overload reads AnimationName and direction.
 */
using UnityEngine;
using Civilization.Launch.Utils.Character.Data;
using Civilization.Launch.Helpers;
using Civilization.Launch.Define;
using Civilization.Launch.Tools;
using Civilization.Launch.Event;

namespace Civilization.Launch.Utils.Character
{
    public class FlagController : CharacterController
    {
        /// <summary>
        /// AutoPlay plays the clip named "Idle" through this constant.
        /// </summary>
        public const string CHARACTER_STAND = "Idle";

        /// <summary>
        /// Null when the data is some other type; only AutoPlay checks for this.
        /// </summary>
        protected NonoDirData multidireCharacter;

        /// <summary>
        /// Starts at NULL, so the first real facing request passes the change check.
        /// </summary>
        public GameDefine.Direction direction = GameDefine.Direction.NULL;

        public FlagController(CharacterData data) : base(data)
        {
            multidireCharacter = data as NonoDirData;
        }

        public override void Init()
        {
            base.Init();
        }

        public override void AutoPlay()
        {
            if (multidireCharacter != null && multidireCharacter.autoPlay)
            {
                Play(CHARACTER_STAND);
            }
        }

        public void Play(Vector3 cPos, Vector3 tPos, string animationName)
        {
            // The clip reloads only when the name changes; the turn toward the target runs either
            // way.
            if (AnimationName != animationName)
            {
                // Stored before loading, so a failed load is not retried for the same name.
                AnimationName = animationName;
                if (!UpdateAnimation(multidireCharacter.GetAnimation(animationName), multidireCharacter.GetSound(animationName)))
                {
                    LogHelper.LogWarning("UpdateAnimation failed. ", multidireCharacter.name, " direction = ", direction, " animationName = ", AnimationName);
                }
            }
            Play(cPos, tPos);
        }


        public override bool Play(string animationName)
        {
            // A call with the current name returns false and changes nothing.
            if (animationName != AnimationName)
            {
                AnimationName = animationName;
                if (UpdateAnimation(multidireCharacter.GetAnimation(animationName), multidireCharacter.GetSound(animationName)))
                {
                    // Returns the result of the no-argument Play once the clip has loaded.
                    return Play();
                }
                else
                {
                    LogHelper.LogWarning("UpdateAnimation failed. ", multidireCharacter.name, " direction = ", direction, " animationName = ", AnimationName);
                }
            }
            return false;
        }

        public override bool Play(Vector3 cPos, Vector3 tPos)
        {
            // supportDirection 1 or 2 gives left/right and 3 or 4 gives four facings; any other
            // value, including 5 and 8, is logged and returns false. The target is first passed
            // through GetDirection.
            if (characterData.supportDirection == CharacterData.DIRECTION_1)
            {
                // is left right
                var dir = MathTools.Get2Direction(cPos, GetDirection(tPos));
                return Play(dir);
            }
            else if (characterData.supportDirection == CharacterData.DIRECTION_2)
            {
                // 2 direction
                var dir = MathTools.Get2Direction(cPos, GetDirection(tPos));
                return Play(dir);
            }
            else if (characterData.supportDirection == CharacterData.DIRECTION_3)
            {
                // 4 direction
                // is 4 direction
                var dir = MathTools.Get4Direction(cPos, GetDirection(tPos));
                return Play(dir);
            }
            else if (characterData.supportDirection == CharacterData.DIRECTION_4)
            {
                // 四个方向
                var dir = MathTools.Get4Direction(cPos, GetDirection(tPos));
                return Play(dir);
            }
            else
            {
                LogHelper.LogWarning("Character SetDirection failed , MaxDirection = ", characterData.supportDirection);
            }

            return false;
        }

        public bool Play(GameDefine.Direction dire)
        {
            // Needs a new facing and DireRate seconds of real time since the last turn; for
            // example, with DireRate 0.1 and a turn at 3.00, requests before 3.10 are ignored.
            if (Time.realtimeSinceStartup - DireChangeLastTime >= characterData.DireRate && direction != dire)
            {
                if (characterData.Mirror)
                {
                    // With Mirror on, Left sets QUATERNION_0 and Right sets QUATERNION_180; other
                    // facings keep the current rotation.
                    if (dire == GameDefine.Direction.Left)
                    {
                        characterData.transform.rotation = GameDefine.QUATERNION_0;
                    }
                    else if (dire == GameDefine.Direction.Right)
                    {
                        characterData.transform.rotation = GameDefine.QUATERNION_180;
                    }
                }

                // Saved before loading, so the turn counts even if the load fails.
                DireChangeLastTime = Time.realtimeSinceStartup;
                direction = dire;


                // GetAnimation ignores the facing, so this reloads and restarts the current clip.
                if (UpdateAnimation(multidireCharacter.GetAnimation(AnimationName), multidireCharacter.GetSound(AnimationName)))
                {
                    return Play();
                }
                else
                {
                    LogHelper.LogWarning("UpdateAnimation failed. ", multidireCharacter.name, " direction = ", direction, " animationName = ", AnimationName);
                }
            }
            return false;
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
