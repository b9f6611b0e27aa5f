namespace Civilization.GameLogic.Scene.World
{
    /// <summary>
    /// Level part of a combined map resource id (MapTools.GetCombinResID): the building's center
    /// piece is level 1.
    /// </summary>
    public enum MapResType
    {
        BUILD_CENTER = 1,
    }
}
