using System.Collections.Generic;

/// <summary>
/// Finds the way between two areas of the world map over the areas' neighbours, shortest by the
/// distance between area centres. A march passes only areas that are linked (link or forceLink)
/// and not open sea (AreaType.J); a trade route may also pass areas with an ocean link
/// (linkOcean). The start and the target are always allowed.
/// </summary>
public static class PathManager
{
    private static TileMapData s_MapData;

    /// <summary>
    /// Logs each way found.
    /// </summary>
    public static bool enablePathDebug;

    public static void Init(TileMapData mapData)
    {
        s_MapData = mapData;
    }

    private static bool CanPass(Area area, bool isTrade)
    {
        if (isTrade && area.linkOcean)
        {
            return true;
        }
        return (area.link || area.forceLink) && area.type != AreaType.J;
    }

    /// <summary>
    /// The areas from the area at source to the area at target (data coordinates).
    /// </summary>
    public static List<Area> CalculatePath(IntVector2 source, IntVector2 target, bool isTrade)
    {
        if (s_MapData == null)
        {
            return new List<Area>();
        }
        Area start = s_MapData.GetAreaByIndex(s_MapData.GetAreaAt(source.x, source.y, true));
        Area end = s_MapData.GetAreaByIndex(s_MapData.GetAreaAt(target.x, target.y, true));
        return CalculatePath(start, end, isTrade);
    }

    /// <summary>
    /// The areas of the way from start to target, both included, in walking order; empty when
    /// either is missing or no way exists.
    /// </summary>
    public static List<Area> CalculatePath(Area start, Area target, bool isTrade)
    {
        List<Area> path = new List<Area>();
        if (start == null || target == null || s_MapData == null)
        {
            return path;
        }
        Dictionary<ushort, float> cost = new Dictionary<ushort, float>();
        Dictionary<ushort, ushort> from = new Dictionary<ushort, ushort>();
        HashSet<ushort> closed = new HashSet<ushort>();
        List<Area> open = new List<Area>();
        cost[start.index] = 0f;
        open.Add(start);
        while (open.Count > 0)
        {
            int best = 0;
            float bestScore = float.MaxValue;
            for (int i = 0; i < open.Count; i++)
            {
                float score = cost[open[i].index] + IntVector2.Distance(open[i].center, target.center);
                if (score < bestScore)
                {
                    bestScore = score;
                    best = i;
                }
            }
            Area current = open[best];
            open.RemoveAt(best);
            if (current.index == target.index)
            {
                ushort index = current.index;
                path.Add(current);
                while (from.ContainsKey(index))
                {
                    index = from[index];
                    path.Insert(0, s_MapData.GetAreaByIndex(index));
                }
                if (enablePathDebug)
                {
                    UnityEngine.Debug.Log("PathManager: " + start.index + " -> " + target.index + " over " + path.Count + " areas");
                }
                return path;
            }
            closed.Add(current.index);
            for (int i = 0; i < current.neightbors.Count; i++)
            {
                Area next = s_MapData.GetAreaByIndex(current.neightbors[i]);
                if (next == null || closed.Contains(next.index) || (next != target && !CanPass(next, isTrade)))
                {
                    continue;
                }
                float nextCost = cost[current.index] + IntVector2.Distance(current.center, next.center);
                float known;
                if (cost.TryGetValue(next.index, out known))
                {
                    if (nextCost >= known)
                    {
                        continue;
                    }
                }
                else
                {
                    open.Add(next);
                }
                cost[next.index] = nextCost;
                from[next.index] = current.index;
            }
        }
        return path;
    }
}
