namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// A ware of the payment shop.
    /// </summary>
    public class ShopItem
    {
        /// <summary>
        /// Pay types of the payment config that the shop tells apart.
        /// </summary>
        public enum ItemType
        {
            /// <summary>
            /// 投资卡, bought on the welfare panel's third tab.
            /// </summary>
            TYPE_INVESTCARD = 3,
            /// <summary>
            /// Upgrade of the investment card, bought on the welfare panel's second tab; pay
            /// types above it are not shown in the shop.
            /// </summary>
            TYPE_InvestCardUpGrade = 4,
        }
    }
}
