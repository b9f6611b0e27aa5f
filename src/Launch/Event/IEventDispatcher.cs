/*
 * Listener registry keyed by integer event type; it dispatches BubbleEventBase events and returns
 * a bool from each dispatch.
 */
using Civilization.Launch.Delegate;

namespace Civilization.Launch.Event
{
    public interface IEventDispatcher
    {
        void AddEventListener(int type, OnBubbleEventHandler function);

        bool DispatchEvent(BubbleEventBase eve);

        bool HasEventListener(int type);

        void RemoveEventListener(int type, OnBubbleEventHandler function);

        void RemoveEventListeners();
    }
}
