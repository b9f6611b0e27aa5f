using Civilization.Launch.Event;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of panels and their lists as their listeners name them.
    /// </summary>
    public static class UIEventType
    {
        /// <summary>
        /// The panel has been shown (IPanel.OnShow).
        /// </summary>
        public const int CE_ShowEnd = DispatchEventDefine.PANELEVENT_SHOW;
        public const int UI_CLOSE = DispatchEventDefine.UIEVENT_CLOSE;
        public const int UI_HIDE = DispatchEventDefine.UIEVENT_CLOSE;
        public const int UIEVENT_TYPE_CLOSE = DispatchEventDefine.UIEVENT_CLOSE;
        public const int UserClose = DispatchEventDefine.UIEVENT_CLOSE;
        public const int BIG_TREASURE_CLOSE = DispatchEventDefine.UIEVENT_CLOSE;
        /// <summary>
        /// A row of the hero welfare list is clicked (HeroWelfareLoopScrollItem).
        /// </summary>
        public const int ItemClick = HeroWelfareLoopScrollItem.HeroWelfareLoopScrollItemOnClick;
        public const int ScrollBeginDrag = LoopScrollRect.BEGIN_DRAG_EVENT;
        public const int ScrollEndDrag = LoopScrollRect.END_DRAG_EVENT;
        public const int ScrollDrag = LoopScrollRect.DRAG_EVENT;
        public const int ScrollScroll = LoopScrollRect.SCROLL_EVENT;
    }
}
