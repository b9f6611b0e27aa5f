using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Clicks of the alliance assignment and acquiring way panels as their services listen for them.
    /// </summary>
    public enum UIClickEventType
    {
        ClosePanel = DispatchEventDefine.UIEVENT_CLOSE,
    }
}
