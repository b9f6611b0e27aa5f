using Civilization.Launch.Event;

namespace Civilization.GameLogic.Event
{
    /// <summary>
    /// Panel events that their services listen to by number.
    /// </summary>
    public static class EUIEventType
    {
        public const int CLOSE = DispatchEventDefine.UIEVENT_CLOSE;
    }
}
