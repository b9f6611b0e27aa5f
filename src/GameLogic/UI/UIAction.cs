using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// What a click on a panel asks of its service.
    /// </summary>
    public enum UIAction
    {
        /// <summary>
        /// Leave the panel: the close id every panel raises.
        /// </summary>
        Back = DispatchEventDefine.UIEVENT_CLOSE,
    }
}
