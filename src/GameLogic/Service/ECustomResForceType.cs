namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Area unlock requests of the resource facility panel: collecting a facility by force, as
    /// UnLockRegionPanelService numbers it.
    /// </summary>
    public enum ECustomResForceType
    {
        CS_RESFORCE_GET = UnLockRegionPanelService.CS_UNLOCK_SUB_MSG.CS_SUB_MSG_FORCE_COLLECT,
    }
}
