/*
 * Bubble event carrying a sprite animation's CharacterController and CharacterData, set in the
 * constructor and read-only outside the class.
 */
using Civilization.Launch.Utils.Character;
using Civilization.Launch.Utils.Character.Data;

namespace Civilization.Launch.Event
{

    public class SpriteAnimationEvent : BubbleEventBase
    {
        public SpriteAnimationEvent(int eventtype, CharacterController controller, CharacterData character) : base(eventtype)
        {
            this.controller = controller;
            this.character = character;
        }

        public CharacterData character { get; private set; }

        public CharacterController controller { get; private set; }
    }
}
