/*
 * Bubble event carrying an int index, a string parameter and a GameObject; its fields are public
 * and can change after construction.
 */
using UnityEngine;

namespace Civilization.Launch.Event
{
    public class SpriteAnimationKeyEvent : BubbleEventBase
    {
        public string param;
        public int index;
        public GameObject gameObject;

        public SpriteAnimationKeyEvent(int eventtype, int index, string param, GameObject gameObject) : base(eventtype)
        {
            this.param = param;
            this.index = index;
            this.gameObject = gameObject;
        }
    }
}
