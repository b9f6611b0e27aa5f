using Civilization.Core.Var;
using Civilization.Launch.Event;

namespace Civilization.Core.Event
{
    /// <summary>
    /// The event a panel raises to its service: an event id and the values that go with it.
    /// </summary>
    public class UIEvent : BubbleEvent
    {
        /// <summary>
        /// The panel's own load events, raised as PanelEvents.
        /// </summary>
        public const int UIEvent_Load_Complete = 98001;
        public const int UIEvent_Load_Error = 98002;

        public enum EventType
        {
            /// <summary>
            /// The panel asks its service to close it.
            /// </summary>
            ClosePanel = 99001,
        }

        public enum BASE_EVENT
        {
            /// <summary>
            /// The panel is done with and asks its service to close it.
            /// </summary>
            PANEL_DESTROY = DispatchEventDefine.UIEVENT_CLOSE,
        }

        /// <summary>
        /// Indexes of the values in data.
        /// </summary>
        public enum EventKey
        {
            KEY_0 = 0,
            KEY_1 = 1,
        }

        public UIEvent(int type, VarStore data = null)
            : base(type, data)
        {
        }
    }
}
