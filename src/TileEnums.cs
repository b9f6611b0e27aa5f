/// <summary>
/// Tile background colors, corner directions and shapes, and region kinds. Count is 4, which
/// includes None among the colors.
/// </summary>
public enum TileBgColor
{
    None = 0,
    Red = 1,
    Blue = 2,
    Yellow = 3,
    Count = 4,
}

public enum TileCornerDir
{
    Top_Left = 0,
    Top_Right = 1,
    Bot_Left = 2,
    Bot_Right = 3,
}

public enum TileCornerShape
{
    Round = 0,
    Right = 1,
    NONE = 2,
    Outer = 3,
}

public enum TypeOfRegion
{
    None = 0,
    Normal = 1,
    Unknown = 2,
    Island = 3,
    Ocean = 4,
    Lake = 5,
}
