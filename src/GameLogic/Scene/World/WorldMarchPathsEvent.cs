/*
 * Carries a march path tween's endpoints, current point, progress factor and duration to
 * listeners. The short constructor leaves every field at its default, so one instance can be
 * created once and refilled through SetParam before each dispatch.
 */
namespace Civilization.GameLogic.Scene.World
{
    using Civilization.Launch.Event;
    using UnityEngine;

    public class WorldMarchPathsEvent : BubbleEventBase
    {
        public WorldMarchPathsEvent(int eventtype, Vector3 from, Vector3 to, Vector3 value, float factor, float duration) 
            : base(eventtype)
        {
            this.SetParam(from, to, value, factor, duration);
        }

        public WorldMarchPathsEvent(int eventtype) : base(eventtype)
        {
        }

        public Vector3 from;
        public Vector3 to;
        public Vector3 value;
        public float factor;
        public float duration;

        public void SetParam(Vector3 from, Vector3 to, Vector3 value, float factor, float duration)
        {
            this.from = from;
            this.to = to;
            this.value = value;
            this.factor = factor;
            this.duration = duration;
        }
    }
}
