namespace Civilization.GameLogic.Rank
{
    /// <summary>
    /// Handlers of the rank web service's requests; only these names carry them, numbered in order.
    /// </summary>
    public enum SimpleClientHandleCMD
    {
        SCHC_SERVICE_SIMPLE,
    }
}
