using UnityEngine;

/// <summary>
/// Math helpers of the world map's data tools.
/// </summary>
public static class FMathf
{
    /// <summary>
    /// Whether two colours are the same pixel colour: red, green and blue compared at 8-bit
    /// precision, alpha ignored.
    /// </summary>
    public static bool RGBEqual(Color a, Color b)
    {
        return Mathf.RoundToInt(a.r * 255f) == Mathf.RoundToInt(b.r * 255f)
            && Mathf.RoundToInt(a.g * 255f) == Mathf.RoundToInt(b.g * 255f)
            && Mathf.RoundToInt(a.b * 255f) == Mathf.RoundToInt(b.b * 255f);
    }
}
