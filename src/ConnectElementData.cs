using System.Collections.Generic;

/// <summary>
/// The world map's connection sites by tile key (y * mapWidth + x). One set is shared by every map.
/// </summary>
public class ConnectElementData
{
    private static ConnectElementData s_Instance;

    private Dictionary<int, MapConnectElementBase> mElements = new Dictionary<int, MapConnectElementBase>();

    /// <summary>
    /// The shared set; the arguments name a source to read the set from and may be null.
    /// </summary>
    public static ConnectElementData Get(object source, object varStore)
    {
        if (s_Instance == null)
        {
            s_Instance = new ConnectElementData();
        }
        return s_Instance;
    }

    public void AddElement(MapConnectElementBase element)
    {
        mElements[element.index] = element;
    }

    /// <summary>
    /// Null when no site lies at the tile.
    /// </summary>
    public MapConnectElementBase GetElement(int index)
    {
        MapConnectElementBase element;
        return mElements.TryGetValue(index, out element) ? element : null;
    }
}
