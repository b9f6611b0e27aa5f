/// <summary>
/// Stand-in for the native iOS launch plugin's wrapper. No iOS device is here, so the device
/// gives no advertising media id.
/// </summary>
public class LaunchiOS
{
    public static string iOSGetMediaID()
    {
        return string.Empty;
    }
}
