namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Sub messages of the battle report request (message 210). The simple list is 1, as the
    /// battle report red point sends it; the others follow in order, as the arena report's do.
    /// </summary>
    public enum CS_SUB_MSG_REPORT
    {
        CS_REPORT_REQ_QUERY_SIMPLE = 1,
        CS_REPORT_REQ_QUERY_DETAIL,
        CS_REPORT_REQ_ALL_READ,
        CS_REPORT_REQ_COLLECT,
        CS_REPORT_REQ_OVERLAY,
    }
}
