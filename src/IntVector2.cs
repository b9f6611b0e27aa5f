using System;
using UnityEngine;

/// <summary>
/// A whole-number point of the world map's data coordinates. Equal points are equal keys.
/// </summary>
public struct IntVector2 : IEquatable<IntVector2>
{
    /// <summary>
    /// No point: a position that has not been set yet.
    /// </summary>
    public static readonly IntVector2 NONE = new IntVector2(-1, -1);

    public int x;
    public int y;

    public IntVector2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// From a position whose parts are whole numbers held as floats; a fraction is cut off.
    /// </summary>
    public IntVector2(float x, float y)
    {
        this.x = (int)x;
        this.y = (int)y;
    }

    /// <summary>
    /// Straight-line distance, cut to a whole number.
    /// </summary>
    public static int Distance(IntVector2 a, IntVector2 b)
    {
        long dx = a.x - b.x;
        long dy = a.y - b.y;
        return (int)Math.Sqrt(dx * dx + dy * dy);
    }

    public Vector2 ToFloat()
    {
        return new Vector2(x, y);
    }

    public bool Equals(IntVector2 other)
    {
        return x == other.x && y == other.y;
    }

    public override bool Equals(object obj)
    {
        return obj is IntVector2 && Equals((IntVector2)obj);
    }

    public override int GetHashCode()
    {
        return (x << 16) ^ y;
    }

    public static bool operator ==(IntVector2 a, IntVector2 b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(IntVector2 a, IntVector2 b)
    {
        return !a.Equals(b);
    }

    public override string ToString()
    {
        return string.Concat("(", x, ",", y, ")");
    }
}
