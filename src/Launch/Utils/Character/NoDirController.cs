/*
 * Plays named clips from a NonoDirData that has no facings. There is no turning, only clip changes
 * by name, and AutoPlay starts "Idle" when the data has autoPlay set.
 */
using Civilization.Launch.Define;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Tools;
using Civilization.Launch.Utils.Character.Data;
using UnityEngine;

namespace Civilization.Launch.Utils.Character
{
    public class NoDirController : CharacterController
    {
        public const string CHARACTER_IDLE = "Idle";

        /// <summary>
        /// Null when the data is not a NonoDirData; AutoPlay checks for this.
        /// </summary>
        NonoDirData mCharacterData;


        public NoDirController(CharacterData data) : base(data)
        {
            mCharacterData = data as NonoDirData;
        }

        public override void Init()
        {
            base.Init();
        }

        public override void AutoPlay()
        {
            if (mCharacterData != null && mCharacterData.autoPlay)
            {
                Play(CHARACTER_IDLE);
            }
        }

        public override bool Play(string animationName)
        {
            // A call with the current name returns false without reloading; the name is stored
            // before loading, so a failure is not retried.
            if (animationName != AnimationName)
            {
                AnimationName = animationName;
                if (UpdateAnimation(mCharacterData.GetAnimation(animationName), mCharacterData.GetSound(animationName)))
                {
                    // Returns the result of the no-argument Play; the sound passed is always null
                    // because NonoDirData has none.
                    return Play();
                }
                else
                {
                    LogHelper.LogWarning("UpdateAnimation failed. ", mCharacterData.name, " animationName = ", AnimationName);
                }
            }
            return false;
        }
    }
}
