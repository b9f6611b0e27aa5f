/// <summary>
/// What a MapCity on the world map stands for.
/// </summary>
public enum MapBuildType
{
    None = 0,
    MapCity = 1,
    IslandCity = 2,
    BigTreasure = 3,
}
