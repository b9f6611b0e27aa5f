namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Leading int of an alliance building request on 303: 0 builds (OnClickBuildHandler sends
    /// it), and the fort's level-up sub-message upgrades the building at the X and Y that follow.
    /// </summary>
    public enum BUILD_ACTION
    {
        UPGRADE = Civilization.GameLogic.Service.AllianceFortMainPanelService.CS_SUB_MSG.CS_SUB_MSG_FORT_LEVEL_UP,
    }
}
