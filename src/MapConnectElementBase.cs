/// <summary>
/// A connection site of the world map (a pass, a bridge) at one tile, joining two areas.
/// </summary>
public class MapConnectElementBase
{
    public ConnectElementType type;
    public int id;
    /// <summary>
    /// Key of the tile: y * mapWidth + x.
    /// </summary>
    public int index;
}
