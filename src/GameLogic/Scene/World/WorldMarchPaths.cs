/*
 * Tweens a Vector3 in a straight line from a start point to an end point using the UITweener base,
 * and reports progress through its own event dispatcher instead of moving a transform. Begin sets
 * up the tween on a GameObject and hooks OnFinished. The base then drives OnUpdate on each step,
 * which recomputes value and dispatches an update event. The finish callback dispatches a finished
 * event. Both events are single reused instances that are refilled before each dispatch, so
 * listeners should copy the fields they need rather than keep the event object.
 */
namespace Civilization.GameLogic.Scene.World
{
    using Civilization.Launch.Delegate;
    using Civilization.Launch.Event;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class WorldMarchPaths : UITweener, IEventDispatcher
    {
        /// <summary>
        /// The same object serves every step; its fields are overwritten before each dispatch.
        /// </summary>
        private WorldMarchPathsEvent updateEvent = new WorldMarchPathsEvent(DispatchEventDefine.WorldMarchPathsEvent_Update);

        private WorldMarchPathsEvent finishedEvent = new WorldMarchPathsEvent(DispatchEventDefine.WorldMarchPathsEvent_Finished);

        /// <summary>
        /// Every listener call on this component is forwarded to this dispatcher, and Destroy tears
        /// it down.
        /// </summary>
        private EventDispatcher eventDispatcher = new EventDispatcher();

        private Vector3 from { get; set; }

        private Vector3 to { get; set; }

        private Vector3 value { get; set; }

        public void AddEventListener(int type, OnBubbleEventHandler function)
        {
            this.eventDispatcher.AddEventListener(type, function);
        }

        /// <summary>
        /// A duration of zero or less skips the animation: the tween is sampled at its end state at
        /// once and then disabled, so it does not keep updating.
        /// </summary>
        public static WorldMarchPaths Begin(GameObject go, float duration, Vector3 from, Vector3 to)
        {
            WorldMarchPaths paths = UITweener.Begin<WorldMarchPaths>(go, duration, 0f);
            paths.from = from;
            paths.to = to;
            // Registering OnFinished here is what makes the finished event fire when the tween
            // completes.
            paths.SetOnFinished(new EventDelegate.Callback(paths.OnFinished));
            if (duration <= 0f)
            {
                paths.Sample(1f, true);
                paths.enabled = false;
            }
            return paths;
        }

        public bool DispatchEvent(BubbleEventBase eve)
        {
            return this.eventDispatcher.DispatchEvent(eve);
        }

        public void Destroy()
        {
            if (this.eventDispatcher != null)
            {
                this.eventDispatcher.Destroy();
            }
        }

        public bool HasEventListener(int type)
        {
            return this.eventDispatcher.HasEventListener(type);
        }

        public void RemoveEventListener(int type, OnBubbleEventHandler function)
        {
            this.eventDispatcher.RemoveEventListener(type, function);
        }

        public void RemoveEventListeners()
        {
            this.eventDispatcher.RemoveEventListeners();
        }

        public override void Play(bool forward)
        {
            base.Play(forward);
        }

        private void OnFinished()
        {
            // Sends the last interpolated value together with both endpoints, tweenFactor and the
            // duration.
            this.finishedEvent.SetParam(this.from, this.to, this.value, this.tweenFactor, base.duration);
            this.DispatchEvent(this.finishedEvent);
        }

        [ContextMenu("Set 'From' to current value")]
        public override void SetStartToCurrentValue()
        {
            this.from = this.value;
        }

        [ContextMenu("Set 'To' to current value")]
        public override void SetEndToCurrentValue()
        {
            this.to = this.value;
        }

        [ContextMenu("Assume value of 'From'")]
        private void SetCurrentValueToStart()
        {
            this.value = this.from;
        }

        [ContextMenu("Assume value of 'To'")]
        private void SetCurrentValueToEnd()
        {
            this.value = this.to;
        }

        /// <summary>
        /// value is a linear interpolation: with from (0,0,0), to (4,0,8) and factor 0.25 it
        /// becomes (1,0,2). The event carries tweenFactor, not the factor argument used to compute
        /// value.
        /// </summary>
        protected override void OnUpdate(float factor, bool isFinished)
        {
            this.value = this.from * (1f - factor) + this.to * factor;
            this.updateEvent.SetParam(this.from, this.to, this.value, this.tweenFactor, base.duration);
            this.DispatchEvent(this.updateEvent);
        }
    }
}
