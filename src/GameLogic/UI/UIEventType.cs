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
        public const int CE_ShowEnd = 98004;
        public const int UI_CLOSE = 99001;
        public const int UI_HIDE = 99001;
        public const int UIEVENT_TYPE_CLOSE = 99001;
        public const int UserClose = 99001;
        public const int BIG_TREASURE_CLOSE = 99001;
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
