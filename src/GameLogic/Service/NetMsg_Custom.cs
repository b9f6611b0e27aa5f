namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Sub-messages of the tax and forced collection messages: the tax requests go out on
    /// CLIENT_CUSTOMMSG_TAXATION, the tax base comes back on SERVER_CUSTOMMSG_BUILDING and the
    /// forced collection result on SERVER_CUSTOMMSG_AREA_UNLOCK (the request's sub-type 2 echoed).
    /// </summary>
    public enum NetMsg_Custom
    {
        NET_CUSTOM_GET_COST_TAX = 0,
        NET_CUSTOM_COLLECT_COST_TAX = 1,
        NET_CUSTOM_FORCE_COLLECT_RES = 2,
        NET_CUSTOM_GET_COST_TAX_BASE = SCBuildConstuct.SC_BUILD_TAXION_COUNT,
    }
}
