using UnityEngine;

/// <summary>
/// Layout of the fortresses of the world map, loaded from TileMapResDefine.FortressConfig.
/// </summary>
public class FortressConfig : ScriptableObject
{
    public CityConfig.DataItem[] items;
}
