/*
 * Scene NPC controller for MultidireData: clips are looked up by the raw facing and the current
 * name, and a change of facing reloads the clip. Init randomizes start frames after the base
 * setup. Play(cPos, tPos) turns a target into a facing according to supportDirection, and
 * Play(Direction) applies it subject to DireRate.
 */
using UnityEngine;
using Civilization.Launch.Utils.Character.Data;
using Civilization.Launch.Helpers;
using Civilization.Launch.Tools;
using Civilization.Launch.Define;
using Civilization.Launch.Event;

namespace Civilization.Launch.Utils.Character
{
    public class MultiDirNpcController : SceneNpcController
    {
        /// <summary>
        /// Null when the data is not a MultidireData.
        /// </summary>
        protected MultidireData multidire;

        public MultiDirNpcController(CharacterData data) : base(data)
        {
            multidire = data as MultidireData;
        }

        public override void Init()
        {
            base.Init();
            // Runs after base.Init, so start frames are re-randomized on every Init.
            if (multidire != null)
            {
                multidire.RandomIndex();
            }
        }

        public override bool Play(string animationName)
        {
            if (AnimationName != animationName)
            {
                AnimationName = animationName;
                // Uses the facing inherited from SceneNpcController without mirroring, so Left
                // looks up the Left clips.
                if (UpdateAnimation(multidire.GetAnimation(animationName, direction), multidire.GetSound(animationName)))
                {
                    return Play();
                }
                else
                {
                    LogHelper.LogWarning("UpdateAnimation failed. ", multidire.name, " direction = ", direction, " animationName = ", animationName);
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
            // example, with DireRate 0.1 and a last turn at 2.00, a request at 2.05 is ignored.
            if (Time.realtimeSinceStartup - DireChangeLastTime >= characterData.DireRate && direction != dire)
            {
                if (characterData.Mirror)
                {
                    // Mirror only turns the transform: Left sets QUATERNION_180 and Right sets
                    // QUATERNION_0; other facings leave it as it is.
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

                // Returns true when the clip for the new facing loads.
                if (!UpdateAnimation(multidire.GetAnimation(AnimationName, direction), multidire.GetSound(AnimationName)))
                {
                    LogHelper.LogWarning("UpdateAnimation failed. ", multidire.name, " direction = ", direction, " animationName = ", AnimationName);
                }
                else
                {
                    return true;
                }
            }
            return false;
        }
    }
}
