using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events that the fort, collection, skin and soldier panels raise to their services.
    /// </summary>
    public enum InnerUIEvent
    {
        AFTER_SHOW = ChooseFortPanel.AFTER_SHOW_PANEL,
        CLOSE = DispatchEventDefine.UIEVENT_CLOSE,
    }
}
