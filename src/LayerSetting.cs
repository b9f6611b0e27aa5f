using UnityEngine;

/// <summary>
/// Terrain layers of the world map and the drawing order of what sits above the terrain in a
/// region.
/// </summary>
public class LayerSetting
{
    /// <summary>
    /// Terrain of a tile or area as the map data stores it. Layer 0 is the open sea, which the code
    /// names Ocean, Sea, DeepSea, DepthSea or Water.
    /// </summary>
    public enum TypeEnum
    {
        Null = -1,
        NULL = Null,
        Ocean = 0,
        Sea = Ocean,
        DeepSea = Ocean,
        DepthSea = Ocean,
        Water = Ocean,
        ShallowSea = 1,
        Lake = 2,
        River = 3,
        None = 4,
    }

    /// <summary>
    /// Drawing order above the terrain layers (TileMapData.MaxTerrainLayer + order).
    /// </summary>
    public const int Order_TileLine = 0;
    public const int Order_ResBackgroud = 1;
    public const int Order_Res = 2;
    public const int Order_Label = 3;

    /// <summary>
    /// The colour that marks river pixels in the splat map.
    /// </summary>
    public static readonly Color E_River_Color = new Color(0f, 0f, 1f, 1f);

    /// <summary>
    /// Land: anything but water, no terrain or unknown.
    /// </summary>
    public static bool IsWalkableLayer(TypeEnum type)
    {
        switch (type)
        {
            case TypeEnum.Null:
            case TypeEnum.Ocean:
            case TypeEnum.ShallowSea:
            case TypeEnum.Lake:
            case TypeEnum.River:
            case TypeEnum.None:
                return false;
        }
        return true;
    }

    /// <summary>
    /// The sorting layer that effects on the map are drawn in.
    /// </summary>
    public static string GetEffectRenderLayerName()
    {
        return "High";
    }
}
