using System.Collections.Generic;

/// <summary>
/// The Voronoi cells of the world map, one per site; a region's points index into centers.
/// </summary>
public class VoronoiRegions
{
    public List<graphs.Center> centers = new List<graphs.Center>();
}

namespace graphs
{
    /// <summary>
    /// One Voronoi cell: its site and the map pixels it covers.
    /// </summary>
    public class Center
    {
        public int index;
        public IntVector2 point;
        public List<IntVector2> points = new List<IntVector2>();
    }
}
