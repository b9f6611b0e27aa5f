namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Leading int of an alliance building request: 0 builds (OnClickBuildHandler sends it), 1
    /// upgrades the building at the X and Y that follow.
    /// </summary>
    public enum BUILD_ACTION
    {
        UPGRADE = 1,
    }
}
