using System.Collections.Generic;

/// <summary>
/// The world map's data: for each tile (data coordinates, y running top-down) the index of the
/// area it belongs to, and the areas by index. Index 0 is no area.
/// </summary>
public class TileMapData
{
    /// <summary>
    /// Number of terrain layers a tile draws (4 bits each in Tile.combinNumbers, a ulong). The
    /// drawing orders of LayerSetting come after them.
    /// </summary>
    public const int MaxTerrainLayer = 16;

    public int mapWidth;
    public int mapHeight;
    public int AreaDataVersion = -1;
    /// <summary>
    /// Areas by index.
    /// </summary>
    public Dictionary<ushort, Area> areas = new Dictionary<ushort, Area>();

    private Dictionary<int, ushort> mTileAreas = new Dictionary<int, ushort>();

    public void SetSize(int width, int height)
    {
        mapWidth = width;
        mapHeight = height;
        mTileAreas.Clear();
    }

    public void SetAreaAt(int x, int y, ushort areaIndex)
    {
        mTileAreas[y * mapWidth + x] = areaIndex;
    }

    /// <summary>
    /// Area index at a data coordinate; 0 where no area lies. With checkBound a coordinate outside
    /// the map gives 0 too.
    /// </summary>
    public ushort GetAreaAt(int x, int y, bool checkBound = false)
    {
        if (checkBound && (x < 0 || y < 0 || x >= mapWidth || y >= mapHeight))
        {
            return 0;
        }
        ushort areaIndex;
        return mTileAreas.TryGetValue(y * mapWidth + x, out areaIndex) ? areaIndex : (ushort)0;
    }

    /// <summary>
    /// Area index at a data coordinate, 0 where the area there is of the filtered type.
    /// </summary>
    public ushort GetFilterAreaAt(int x, int y, AreaType filter)
    {
        ushort areaIndex = GetAreaAt(x, y, true);
        Area area = GetAreaByIndex(areaIndex);
        return area != null && area.type == filter ? (ushort)0 : areaIndex;
    }

    public Area GetAreaByIndex(ushort areaIndex)
    {
        Area area;
        return areas.TryGetValue(areaIndex, out area) ? area : null;
    }

    public void AddArea(Area area)
    {
        area.mapData = this;
        areas[area.index] = area;
    }

    /// <summary>
    /// The areas whose parent is the given sub-region.
    /// </summary>
    public List<Area> GetSubRegionAreas(int regionId)
    {
        List<Area> list = new List<Area>();
        foreach (Area area in areas.Values)
        {
            if (area.parent == regionId)
            {
                list.Add(area);
            }
        }
        return list;
    }

    /// <summary>
    /// Gives each area the sub-region of the region class that holds it as its parent.
    /// </summary>
    public void MappingArea2ReginClass(RegionClass regionClass)
    {
        foreach (Area area in areas.Values)
        {
            int parent = regionClass.GetAreaParent(area.index);
            area.parent = parent > 0 ? (ushort)parent : (ushort)0;
        }
    }
}
