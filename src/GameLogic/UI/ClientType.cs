namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The client kind a push token is registered for.
    /// </summary>
    public enum ClientType
    {
        CLIENT_UWP = 1,
    }
}
