using Civilization.Core.Pools;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine;

namespace Civilization.Lanuch.Utils
{
    /// <summary>
    /// Base of the projectiles and effects that an actor fires: it knows the actor that fired it
    /// and the pool it goes back to, and raises its events (1001 when it has landed) to whoever
    /// listens.
    /// </summary>
    public class EffectInit : MonoBehaviour, IEventDispatcher
    {
        [HideInInspector]
        public int actorId;

        [HideInInspector]
        public PrefabPools prefabPools;

        private readonly EventDispatcher mDispatcher = new EventDispatcher();

        /// <summary>
        /// Drops every listener; subclasses then give the object back.
        /// </summary>
        public virtual void Destroy()
        {
            mDispatcher.RemoveEventListeners();
        }

        public void AddEventListener(int type, OnBubbleEventHandler function)
        {
            mDispatcher.AddEventListener(type, function);
        }

        public bool DispatchEvent(BubbleEventBase eve)
        {
            return mDispatcher.DispatchEvent(eve);
        }

        public bool HasEventListener(int type)
        {
            return mDispatcher.HasEventListener(type);
        }

        public void RemoveEventListener(int type, OnBubbleEventHandler function)
        {
            mDispatcher.RemoveEventListener(type, function);
        }

        public void RemoveEventListeners()
        {
            mDispatcher.RemoveEventListeners();
        }
    }
}
