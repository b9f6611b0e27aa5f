/*
 * Names one of two sides; by default numbering LEFT is 0 and RIGHT is 1.
 */
namespace Delaunay.LR
{
    public enum Side
    {
        LEFT,
        RIGHT
    }
}
