namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Map requests (message 101) under the names the main panel uses, as the world scene numbers
    /// them; the apply entry opens a role info panel as from the map.
    /// </summary>
    public enum ALLIANCE
    {
        ALLIANCE_AID = WorldSceneService.CS_SUB_MSG_WITHDRAW_NOW,
        ALLIANCE_REQUEST = WorldSceneService.CS_SUB_MSG_GROUP_ARMY_RECRUIT,
        ALLIANCE_VERSION_REQ = WorldSceneService.CS_SUB_MSG_BYTE_FILE_VERSION,
        ALLIANCE_APPLY = RoleInfoPanelService.SourceType.FromMap,
    }

    /// <summary>
    /// Map requests of the research panel: the owner names of grids, answered as SC_INFO.SC_NAME.
    /// </summary>
    public enum CS_INFO
    {
        CS_GET_NAME = WorldSceneService.CS_SUB_MSG_WILD_OCCUPATION,
    }
}
