using Civilization.GameLogic.UI;

namespace Civilization.GameLogic.Define
{
    /// <summary>
    /// Events of the hero card drag logic as the training panel listens for them.
    /// </summary>
    public enum UniqueIDDefine
    {
        /// <summary>
        /// The card is dropped on a target of the panel.
        /// </summary>
        DP_DROP = GeneralCardDragLogic.DROP_GENERAL,
        /// <summary>
        /// The card is dropped back onto the card list.
        /// </summary>
        SCROLL_DROP = GeneralCardDragLogic.DROP_SCROLLL,
    }
}
