/*
 * Lets any type expose its position as a Unity Vector2 through one read-only property.
 */
using UnityEngine;

namespace Delaunay
{
    public interface ICoord
    {
        Vector2 Coord { get; }
    }
}
