/*
 * Tags a point as either a vertex (0) or a site (1).
 */
namespace Delaunay
{
    public enum VertexOrSite
    {
        VERTEX,
        SITE
    }
}
