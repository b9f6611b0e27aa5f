using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of the city upgrade panel as its service listens for them.
    /// </summary>
    public enum GUIEventID
    {
        Close = DispatchEventDefine.UIEVENT_CLOSE,
    }
}
