// Stand-in for the channel SDK's iOS entry point and the store SDK's product record. No channel SDK runs
// here, so a status request gets no reply.
public static class SnailAnySDKDllImport
{
    public static void AnysdkGetBindMobileOrEmailStatus() { }
}

/// <summary>
/// One product as the store lists it; the game reads its id and display price.
/// </summary>
public class IAPProductInfo
{
    public string PId { get; private set; }
    public string Price { get; private set; }

    public IAPProductInfo(string pid, string title, string description, string price, string currency)
    {
        PId = pid;
        Price = price;
    }
}
