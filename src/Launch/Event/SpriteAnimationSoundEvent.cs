/*
 * Bubble event carrying one AnimationSound value in a public field set by the constructor.
 */
using UnityEngine;
using Civilization.Launch.Utils.Character.Data;

namespace Civilization.Launch.Event
{
    public class SpriteAnimationSoundEvent : BubbleEventBase
    {
        public AnimationSound sound;

        public SpriteAnimationSoundEvent(int eventtype, AnimationSound sound) : base(eventtype)
        {
            this.sound = sound;
        }
    }
}
