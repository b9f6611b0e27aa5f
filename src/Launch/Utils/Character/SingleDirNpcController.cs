/*
 * Scene NPC controller for SingleDireData: clips are found by the current facing and name, a
 * change of facing reloads the clip, and no sound is ever passed because SingleDireData has none.
 * Init randomizes start frames after the base setup. Play(cPos, tPos) turns a target into a facing
 * according to supportDirection, and Play(Direction) applies it subject to DireRate.
 */
using UnityEngine;
using Civilization.Launch.Utils.Character.Data;
using Civilization.Launch.Helpers;
using Civilization.Launch.Tools;
using Civilization.Launch.Define;
using Civilization.Launch.Event;

namespace Civilization.Launch.Utils.Character
{
    public class SingleDirNpcController : SceneNpcController
    {
        /// <summary>
        /// Null when the data is not a SingleDireData.
        /// </summary>
        protected SingleDireData singleDireData;

        public SingleDirNpcController(CharacterData data) : base(data)
        {
            singleDireData = data as SingleDireData;
        }

        public override void Init()
        {
            base.Init();

            // Runs after base.Init, so start frames are re-randomized on every Init.
            if (singleDireData != null)
            {
                singleDireData.RandomIndex();
            }
        }

        public override bool Play(string animationName)
        {
            if (AnimationName != animationName)
            {
                AnimationName = animationName;

                // Uses the raw facing without mirroring; a call with the current name skips this
                // and returns false.
                if (UpdateAnimation(singleDireData.GetAnimation(animationName, direction), singleDireData.GetSound(animationName)))
                {
                    // Starts the newly loaded clip and returns that result.
                    return Play();
                }
                else
                {
                    LogHelper.LogWarning("UpdateAnimation failed. ", singleDireData.name, " direction = ", direction, " animationName = ", AnimationName);
                }
            }
            return false;
        }


        public override bool Play(Vector3 cPos, Vector3 tPos)
        {
            // 1 or 2 give left/right and 4 or 5 give four facings, both from the raw target; 3
            // gives four facings after GetDirection; 8 gives eight. Other values are logged and
            // return false.
            if (characterData.supportDirection == CharacterData.DIRECTION_1)
            {
                var dir = MathTools.Get2Direction(cPos, tPos);
                return Play(dir);
            }
            else if (characterData.supportDirection == CharacterData.DIRECTION_2)
            {
                var dir = MathTools.Get2Direction(cPos, tPos);
                return Play(dir);
            }
            else if (characterData.supportDirection == CharacterData.DIRECTION_3)
            {
                var dir = MathTools.Get4Direction(cPos, GetDirection(tPos));
                return Play(dir);
            }
            else if (characterData.supportDirection == CharacterData.DIRECTION_4)
            {
                var dir = MathTools.Get4Direction(cPos, tPos);
                return Play(dir);
            }
            else if (characterData.supportDirection == CharacterData.DIRECTION_5)
            {
                var dir = MathTools.Get4Direction(cPos, tPos);
                return Play(dir);
            }
            else if (characterData.supportDirection == CharacterData.DIRECTION_8)
            {
                var dir = MathTools.Get8Direction(cPos, tPos);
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
            // example, with DireRate 0.1 and a last turn at 1.00, a request at 1.04 is ignored.
            if (Time.realtimeSinceStartup - DireChangeLastTime >= characterData.DireRate && direction != dire)
            {
                // Mirror only turns the transform: Left sets QUATERNION_180 and Right sets
                // QUATERNION_0; other facings keep the current rotation.
                if (characterData.Mirror)
                {
                    if (dire == GameDefine.Direction.Left)
                    {
                        characterData.transform.rotation = GameDefine.QUATERNION_180;
                    }
                    else if (dire == GameDefine.Direction.Right)
                    {
                        characterData.transform.rotation = GameDefine.QUATERNION_0;
                    }
                }

                // Saved before loading, so a failed load still counts as a turn.
                DireChangeLastTime = Time.realtimeSinceStartup;
                direction = dire;

                if (!UpdateAnimation(singleDireData.GetAnimation(AnimationName, direction), singleDireData.GetSound(AnimationName)))
                {
                    // multidireCharacter holds the same data object that singleDireData was cast
                    // from, so the logged name is that character's.
                    LogHelper.LogWarning("UpdateAnimation failed. ", multidireCharacter.name, " direction = ", direction, " animationName = ", AnimationName);
                }
                else
                {
                    // Returns true when the clip for the new facing loads.
                    return true;
                }
            }
            return false;
        }
    }
}
