using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of the nobility and hero formation panels as their services listen for them.
    /// </summary>
    public enum EnumUIEventID
    {
        Close = DispatchEventDefine.UIEVENT_CLOSE,
    }
}
