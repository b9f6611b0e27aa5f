/// <summary>
/// The kind of a world map area as the map data stores it.
/// </summary>
public enum AreaType
{
    A = 0,
    B = 1,
    C_0 = 2,
    C_1 = 3,
    C_2 = 4,
    C_3 = 5,
    C_4 = 6,
    J = 7,
    K = 8,
    L = 9,
    M = 10,
    N = 11,
    S = 12,
}

/// <summary>
/// The kind of a connection site (a pass, a bridge) between two world map areas, as the map data
/// numbers it.
/// </summary>
public enum ConnectElementType
{
}
