// Stand-in for NGUI's RealTime and NGUIMath helpers (NGUI for Unity): time that ignores the time scale,
// and the index arithmetic the sprite animations use.
using UnityEngine;

public class RealTime
{
    public static float time
    {
        get { return Time.realtimeSinceStartup; }
    }

    public static float deltaTime
    {
        get { return Time.unscaledDeltaTime; }
    }
}

public static class NGUIMath
{
    /// <summary>
    /// Wraps val into 0..max-1, also for negative values.
    /// </summary>
    public static int RepeatIndex(int val, int max)
    {
        if (max < 1) return 0;
        while (val < 0) val += max;
        while (val >= max) val -= max;
        return val;
    }
}
