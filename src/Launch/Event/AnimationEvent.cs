/*
 * Bubble event carrying the GameObject that AnimationDispatcher passes for animation start and
 * finish.
 */
using UnityEngine;

namespace Civilization.Launch.Event
{
    public class AnimationEvent : BubbleEventBase
    {
        public GameObject target;
        public AnimationEvent(int type, GameObject gameObject) : base(type)
        {
            target = gameObject;
        }
    }
}
