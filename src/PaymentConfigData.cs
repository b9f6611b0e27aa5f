/// <summary>
/// One payment option of the shop, read from a Pay_rule row of the shop configuration
/// (ShopDataManager.LoadShopPayRule). IsBuy and LeftDay are set from the server's card state.
/// </summary>
public class PaymentConfigData
{
    public string ID;
    public int PayType;
    public string Name;
    public string ProductID;
    public string ShowPrice;
    public string MoneyCost;
    public string SnailCoin;
    public string GiftReward;
    public string FirstReward;
    public int IsDebug;
    public string Icon;
    public string Background;
    public string Tips;
    public string GiftTips;
    public bool Recommond;
    public string SpecialTips;
    public int TotalGift;
    public string SteamID;
    public string SteamPrice;
    public string SteamIcon;
    public string UWPID;
    /// <summary>
    /// Position of the row in the Pay_rule list.
    /// </summary>
    public int index;

    public bool IsBuy;
    public int LeftDay;

    /// <summary>
    /// The Steam price as a number; 0 when the row has none or it is not a number.
    /// </summary>
    public float GetSteamPrice()
    {
        float price;
        if (string.IsNullOrEmpty(SteamPrice) || !float.TryParse(SteamPrice, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out price))
        {
            return 0f;
        }
        return price;
    }

    /// <summary>
    /// The Steam price as shown on a buy button, with two decimals.
    /// </summary>
    public string GetSteamShowPrice()
    {
        return GetSteamPrice().ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
    }
}
