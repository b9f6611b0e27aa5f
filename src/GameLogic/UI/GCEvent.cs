using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Pointer events a loop list raises to its panel; the pointer data is the event's object 0.
    /// </summary>
    public enum GCEvent
    {
        ScrollRectBeginDrag = LoopScrollRect.BEGIN_DRAG_EVENT,
        ScrollRectEndDrag = LoopScrollRect.END_DRAG_EVENT,
        ScrollRectOnDrag = LoopScrollRect.DRAG_EVENT,
        ScrollRectOnScroll = LoopScrollRect.SCROLL_EVENT,
    }
}
