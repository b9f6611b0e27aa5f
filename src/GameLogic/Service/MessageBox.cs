using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// The panel events a service listens for: the panel shown, and the panel asking to close.
    /// </summary>
    public enum MessageBox
    {
        eSuccess = DispatchEventDefine.PANELEVENT_SHOW,
        eClose = DispatchEventDefine.UIEVENT_CLOSE,
    }
}
