/*
 * Selects whether Kruskal's spanning tree is built from minimum or maximum weights.
 */
namespace Delaunay
{
    public enum KruskalType
    {
        MINIMUM,
        MAXIMUM
    }
}
