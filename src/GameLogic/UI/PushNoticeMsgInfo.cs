namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Operations of the push notice message: sending the device's push token.
    /// </summary>
    public enum PushNoticeMsgInfo
    {
        OPT_GET_TOKEN = 0,
    }
}
