namespace Civilization.GameLogic.Network.Protos
{
    /// <summary>
    /// Resource kinds of a map tile (Tile.resId; 0 is a tile without one): field, forest, mine and
    /// mountain in the order of the base resources crop, wood, metal and stone.
    /// </summary>
    public enum WorldTileExIdx
    {
        ResourceField = 1,
        ResourceMountain = 4,
    }
}
