/*
 * A Unity component that sends animation start and finish notifications as bubble events and lets
 * other code listen for them. DispatchAnimatorStart and DispatchAnimatorComplete wrap this
 * component's own GameObject in an AnimationEvent with the start or finished type code. They send
 * it through a private EventDispatcher, and every IEventDispatcher method here forwards to that
 * dispatcher.
 */
using UnityEngine;
using Civilization.Launch.Delegate;

namespace Civilization.Launch.Event
{
    public class AnimationDispatcher : MonoBehaviour
        , IEventDispatcher
    {
        protected EventDispatcher m_EventDispatcher = new EventDispatcher();

        public void DispatchAnimatorComplete()
        {
            DispatchEvent(new Civilization.Launch.Event.AnimationEvent(Civilization.Launch.Event.DispatchEventDefine.ANIMATION_EVENT_FINISHED, gameObject));
        }

        public void DispatchAnimatorStart()
        {
            DispatchEvent(new Civilization.Launch.Event.AnimationEvent(Civilization.Launch.Event.DispatchEventDefine.ANIMATION_EVENT_START, gameObject));
        }

        /// <summary>
        /// Clears every listener list so registered handlers are not kept after Unity destroys the
        /// component.
        /// </summary>
        void OnDestroy()
        {
            m_EventDispatcher.Destroy();
        }
    
        public void AddEventListener(int type, OnBubbleEventHandler function)
        {
            m_EventDispatcher.AddEventListener(type, function);
        }
        public bool DispatchEvent(BubbleEventBase eve)
        {
            return m_EventDispatcher.DispatchEvent(eve);
        }
        public bool HasEventListener(int type)
        {
            return m_EventDispatcher.HasEventListener(type);
        }
        public void RemoveEventListener(int type, OnBubbleEventHandler function)
        {
            m_EventDispatcher.RemoveEventListener(type, function);
        }
        public void RemoveEventListeners()
        {
            m_EventDispatcher.RemoveEventListeners();
        }
    }
}
