using Civilization.Launch.Event;
using Civilization.GameLogic.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Events of the region unlock and king panels and of the talent list, each the id its sender
    /// raises it with.
    /// </summary>
    public static class BubbleEventID
    {
        public enum EventID
        {
            UI_REQUEST_UNLOCK_ATTACK_AREA = UnLockRegionPanel.CLICK_ATTACK,
            UI_ADD_CLOSE_UNLOCK_REGION_PANEL = DispatchEventDefine.UIEVENT_CLOSE,
            UI_KINGPANEL_CLOSE = DispatchEventDefine.UIEVENT_CLOSE,
        }

        public const int DetailScrollBeginDrag = LoopScrollRect.BEGIN_DRAG_EVENT;
        public const int DetailScrollEndDrag = LoopScrollRect.END_DRAG_EVENT;
        public const int DetailScrollDrag = LoopScrollRect.DRAG_EVENT;
        public const int DetailScrollScroll = LoopScrollRect.SCROLL_EVENT;
    }
}
