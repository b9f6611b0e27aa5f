namespace Civilization.GameLogic.Scene.World
{
    /// <summary>
    /// The side a fort extends to from its tile: 0 up, 1 right, 2 down, 3 left, as
    /// WorldMapManager.GetExtendDir numbers it.
    /// </summary>
    public enum ComponentDirection
    {
    }
}
