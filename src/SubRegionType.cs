using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A sub-region of a region (RegionType): its identity, colour on the country map and the Voronoi
/// cells (points) it owns.
/// </summary>
[Serializable]
public class SubRegionType
{
    public int level;
    public int type;
    public int parent;
    public int id;
    public string name;
    public Color color;
    public bool genState;
    public List<int> points = new List<int>();

    /// <summary>
    /// Same layout as RegionType.GetBytes without sub-regions: level and type bytes, parent and id
    /// as ushort, point count as int, each point as ushort.
    /// </summary>
    public void GetBytes(BinaryWriter bw)
    {
        bw.Write((byte)level);
        bw.Write((byte)type);
        bw.Write((ushort)parent);
        bw.Write((ushort)id);
        bw.Write(points.Count);
        for (int i = 0; i < points.Count; i++)
        {
            bw.Write((ushort)points[i]);
        }
    }

    /// <summary>
    /// Checks the sub-region's cells against the region's map: the sub-region is generated when at
    /// least one of its cells lies on a pixel of the region's colour; otherwise it goes to the
    /// failed list.
    /// </summary>
    public void GenCity(List<IntVector2> cells, VoronoiRegions voronoiRegions, Color[] mapPixels, Color regionColor, int w, int h, List<SubRegionType> failedlist)
    {
        genState = false;
        for (int i = 0; i < cells.Count; i++)
        {
            int pixel = (h - cells[i].y - 1) * w + cells[i].x;
            if (pixel >= 0 && pixel < mapPixels.Length && FMathf.RGBEqual(regionColor, mapPixels[pixel]))
            {
                genState = true;
                break;
            }
        }
        if (!genState)
        {
            failedlist.Add(this);
        }
    }
}
