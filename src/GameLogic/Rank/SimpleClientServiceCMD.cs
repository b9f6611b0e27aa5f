namespace Civilization.GameLogic.Rank
{
    /// <summary>
    /// Requests of the rank web service's simple handler; only these names carry them, numbered in
    /// order.
    /// </summary>
    public enum SimpleClientServiceCMD
    {
        SCSVC_SIMPLE_RANK,
        SCSVC_SIMPLE_RANK_SEARCH,
        SCSVC_SIMPLE_GET_GLOBAL_RANK,
        SCSVC_SIMPLE_GET_RANK,
        SCSVC_SIMPLE_GET_SCORE,
        SCSVC_SIMPLE_GET_EXTRA_DATA,
    }
}
