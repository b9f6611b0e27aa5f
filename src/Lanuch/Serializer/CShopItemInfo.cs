namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// One ware of a shop list: its config row (what is received, what it costs, discount and
    /// purchase note) with the server's row number and bought state.
    /// </summary>
    public class CShopItemInfo
    {
        public int ID { get; private set; }
        public int Weight { get; private set; }
        public MarketItem GetRes { get; private set; }
        public MarketItem CostRes { get; private set; }
        public int Discount { get; private set; }
        public string PurchaseDes { get; private set; }

        /// <summary>
        /// Config index of the ware, sent to the server to buy it.
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Row of the ware in the server's record.
        /// </summary>
        public int Row { get; set; }

        /// <summary>
        /// True once the ware has been bought.
        /// </summary>
        public bool State { get; set; }

        public void SetData(int id, int weight, MarketItem getRes, MarketItem costRes, int discount, string purchaseDes)
        {
            ID = id;
            Weight = weight;
            GetRes = getRes;
            CostRes = costRes;
            Discount = discount;
            PurchaseDes = purchaseDes;
        }

        public void SetIndex(int index)
        {
            Index = index;
        }
    }
}
