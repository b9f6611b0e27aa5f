using System.Collections.Generic;

/// <summary>
/// One area of the world map: the tiles that carry its index in the map data, its kind, terrain,
/// climate, centre, the sub-region it belongs to (parent) and the areas that touch it.
/// </summary>
public class Area
{
    public ushort index;
    public AreaType type;
    public LayerSetting.TypeEnum layer;
    public Climate climate;
    public IntVector2 center;
    /// <summary>
    /// Id of the sub-region the area belongs to, 0 for none (set by TileMapData.MappingArea2ReginClass).
    /// </summary>
    public ushort parent;
    public List<ushort> neightbors = new List<ushort>();
    public UIAtlas lineAtlas;
    /// <summary>
    /// Marches may pass the area (TileMap.SetAreaBlock cuts it).
    /// </summary>
    public bool link = true;
    public bool linkOcean;
    public bool forceLink;
    /// <summary>
    /// The area's tiles now on screen, by tile key.
    /// </summary>
    public Dictionary<int, IntVector2> visiblePoints = new Dictionary<int, IntVector2>();

    public bool fog;
    public float fogAlpha = 1f;
    public bool visible;
    public bool neightborConnectShown;

    /// <summary>
    /// Data coordinates of every tile of the area.
    /// </summary>
    public List<IntVector2> tiles = new List<IntVector2>();
    public TileMapData mapData;

    public bool IsNeightbor(ushort areaIndex)
    {
        return neightbors.Contains(areaIndex);
    }

    public void SetFog(bool value, float alpha)
    {
        fog = value;
        fogAlpha = alpha;
    }

    public void SetVisible(bool value)
    {
        visible = value;
    }

    /// <summary>
    /// Marks the borders to the neighbouring areas as shown once a tile of the area comes on screen.
    /// </summary>
    public void ShowNeightborConnect()
    {
        neightborConnectShown = true;
    }

    public List<IntVector2> GetTilesData()
    {
        return tiles;
    }

    /// <summary>
    /// The area's tiles that have a side on a tile of another area (or the map's edge).
    /// </summary>
    public List<IntVector2> GetOutEdgePoints()
    {
        List<IntVector2> edge = new List<IntVector2>();
        for (int i = 0; i < tiles.Count; i++)
        {
            IntVector2 p = tiles[i];
            if (mapData == null
                || mapData.GetAreaAt(p.x - 1, p.y, true) != index
                || mapData.GetAreaAt(p.x + 1, p.y, true) != index
                || mapData.GetAreaAt(p.x, p.y - 1, true) != index
                || mapData.GetAreaAt(p.x, p.y + 1, true) != index)
            {
                edge.Add(p);
            }
        }
        return edge;
    }
}
