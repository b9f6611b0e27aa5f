/*
 * Names the turn direction of a point sequence, with NONE for neither direction.
 */
namespace Delaunay.Geo
{
    public enum Winding
    {
        NONE,
        CLOCKWISE,
        COUNTERCLOCKWISE
    }
}
