using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Drag and scroll events of the talent preview list, as the list raises them.
    /// </summary>
    public enum GCEvent
    {
        ScrollRectBeginDrag = LoopScrollRect.BEGIN_DRAG_EVENT,
        ScrollRectEndDrag = LoopScrollRect.END_DRAG_EVENT,
        ScrollRectOnDrag = LoopScrollRect.DRAG_EVENT,
        ScrollRectOnScroll = LoopScrollRect.SCROLL_EVENT,
    }
}
