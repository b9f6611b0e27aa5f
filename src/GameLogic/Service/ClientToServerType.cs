namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Request types of the daily affairs message; the reply to Query carries type 1 too.
    /// </summary>
    public enum ClientToServerType
    {
        Query = 1,
    }
}
