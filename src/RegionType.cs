/*
 * Describes one region entry. It writes itself to a compact binary form and finds which sample
 * points fall inside the region by matching its colour against a region texture. It then shares
 * those points out among its sub-regions by matching their colours in CountryMap. CollectPoints
 * has to run before AllocPointsForSubRegion, because the latter walks the indices stored in
 * points, and those indices refer to the caller's sample list, not to coordinates. Pixel arrays of
 * source textures are cached in a static map keyed by texture instance ID, and every instance
 * shares that map.
 */
using Civilization.Launch.Define;
using Civilization.Launch.Utils;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// 地区类型对应的配置文件模版
/// </summary>
[Serializable]
public class RegionType
{
    public int level;
    public int type;
    public int parent;
    public int id;
    public string name;
    public Texture2D texture;
    /// <summary>
    /// The map of the region's sub-regions, each painted in its sub-region's colour.
    /// </summary>
    public Texture2D CountryMap;
    public Color color;
    public bool genState;
    [SerializeField]
    public List<SubRegionType> subRegions;
    [HideInInspector]
    public List<int> points;
    public ushort center;

    
    /// <summary>
    /// Shared pixel cache keyed by texture instance ID; the shown code only adds entries and never
    /// removes them.
    /// </summary>
    static Dictionary<int, Color[]> texMap;

    public RegionType()
    {
        subRegions = new List<SubRegionType>();
        points = new List<int>();
    }


    /// <summary>
    /// Layout: level and type as one byte each, parent and id as ushort, center, a 32-bit point
    /// count, each point as ushort, then a 32-bit sub-region count and each sub-region's own bytes.
    /// Values past these ranges are truncated, so a point index of 70000 is written as 4464.
    /// </summary>
    public void GetBytes(BinaryWriter bw)
    {
        bw.Write((byte)level);
        bw.Write((byte)type);
        bw.Write((ushort)parent);
        bw.Write((ushort)id);
        bw.Write(center);
        bw.Write(points.Count);
        for (var i = 0; i < points.Count; i++)
        {
            bw.Write((ushort)points[i]);
        }
        bw.Write(subRegions.Count);
        for (int i = 0; i < subRegions.Count; i++)
        {
            subRegions[i].GetBytes(bw);
        }
    }


    /// <summary>
    /// Copies the scalar fields and builds a new points list, so the two lists are not shared.
    /// texture, CountryMap, center, genState and subRegions are not copied.
    /// </summary>
    public void Clone(RegionType newRT)
    {
        newRT.level = this.level;
        newRT.type = this.type;
        newRT.parent = this.parent;
        newRT.id = this.id;
        newRT.name = this.name;
        newRT.color = this.color;
        int[] pts = points.ToArray();
        newRT.points = new List<int>();
        for (int i = 0; i < pts.Length; i++)
            newRT.points.Add(pts[i]);

        for (int i = 0; i < subRegions.Count; i++)
        {            
        }

    }

    /// <summary>
    /// Copies the same fields as Clone into a sub-region entry, again with its own new points list.
    /// </summary>
    public void CloneSub(SubRegionType newRT)
    {
        newRT.level = this.level;
        newRT.type = this.type;
        newRT.parent = this.parent;
        newRT.id = this.id;
        newRT.name = this.name;
        newRT.color = this.color;
        int[] pts = points.ToArray();
        newRT.points = new List<int>();
        for (int i = 0; i < pts.Length; i++)
            newRT.points.Add(pts[i]);
    }

    //获取子类别的名称数组
    public string[] GetSubRegionNames()
    {
        string[] names = new string[subRegions.Count];
        for (int i = 0; i < subRegions.Count; i++)
        {
            names[i] = subRegions[i].name;
        }

        return names;
    }

    /// <summary>
    /// Gives null for any index outside the list instead of throwing.
    /// </summary>
    public SubRegionType GetSub(int index)
    {
        if (index > -1 && index < subRegions.Count)
        {
            return subRegions[index];
        }
        return null;
    }

    /// <summary>
    /// Paints every pixel of each Voronoi centre listed in points with one random opaque colour. A
    /// point-filtered RGB24 texture is created only when tex is null, so several regions can be
    /// painted into one texture by passing it back in.
    /// </summary>
    public Texture2D GenTexture2D(int w, int h, VoronoiRegions voronoiRegions, Texture2D tex)
    {
        if (tex == null)
        {
            tex = new Texture2D(w, h, TextureFormat.RGB24, false);
            tex.filterMode = FilterMode.Point;
        }
        Color theColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), 1);
        for (int i = 0; i < points.Count; i++)
        {
            graphs.Center c = voronoiRegions.centers[points[i]];
            for (int j = 0; j < c.points.Count; j++)
            {
                tex.SetPixel(c.points[j].x, c.points[j].y, theColor);
            }
        }
        return tex;
    }


    /// <summary>
    /// GetPixels is read once per texture; later calls return the stored array.
    /// </summary>
    static Color[] GetTexPixels(int id, Texture2D tex)
    {
        if (texMap == null)
        {
            texMap = new Dictionary<int, Color[]>();
        }
        if(texMap.ContainsKey(id))
        {
            return texMap[id];
        }
        else
        {
            Color[] pixels = tex.GetPixels();
            texMap.Add(tex.GetInstanceID(), pixels);
            return pixels;
        }
    }

    /// <summary>
    /// Clears points, then records the index of each sample whose pixel in texture has this
    /// region's colour in RGB. If no texture is set, the shared region texture is loaded; if that
    /// fails too, points stays empty.
    /// </summary>
    public void CollectPoints(List<IntVector2> s_Points)
    {
        points.Clear();

        if (this.texture == null)
        {
            this.texture = DelegateProxy.Instance.OnLoadAsset(TileMapResDefine.RegionClassRegion) as Texture2D;
        }

        if (this.texture != null)
        {
            int id = this.texture.GetInstanceID();
            Color[] pixels = GetTexPixels(id, this.texture);

            int rw = this.texture.width;
            int rh = this.texture.height;
            int _sc = s_Points.Count;
            int offX = 0;
            int offZ = 0;
            for (int i = 0; i < _sc; i++)
            {
                offX = s_Points[i].x;
                offZ = s_Points[i].y;
                // Rows are flipped so sample y 0 reads the top row: on a 512x512 texture, sample
                // (10, 0) reads index 511*512+10 = 261642.
                Color cs = pixels[(rh - offZ - 1) * rw + offX];
                if (FMathf.RGBEqual(this.color, cs))
                {
                    points.Add(i);
                }
            }
        }
    }

    //为次级分部类型分配点
    public void AllocPointsForSubRegion(List<IntVector2> s_Points, VoronoiRegions voronoiRegions, int w, int h, List<SubRegionType> failedlist, Dictionary<int, SubRegionType> repeatCheckMap)
    {
        // Does nothing when there are no sub-regions.
        if (subRegions.Count > 0)
        {
            int i = 0, j = 0;
            SubRegionType rt = null;
            List<IntVector2> currentP = new List<IntVector2>();
            List<int> tmpPts = new List<int>();

            // Relies on texture being set, as CollectPoints does when it loads the default.
            Color[] mapPixels = GetTexPixels(texture.GetInstanceID(), texture);

            int scount = subRegions.Count;  // 地区数量
            int pcount = points.Count;  // 点数量
            int tmp = 0;

            //遍历分部类型
            for (i = 0; i < scount; i++)
            {
                rt = subRegions[i];
                rt.points.Clear();
                currentP.Clear();

                //遍历属于该类型的所有点
                for (j = 0; j < pcount; j++)
                {
                    tmp = points[j];
                    IntVector2 v = s_Points[tmp];
                    // CountryMap is sampled with y flipped by the passed height h, matching the
                    // flip in CollectPoints.
                    Color countrySample = CountryMap.GetPixel(v.x,h - v.y - 1);

                    if (FMathf.RGBEqual(countrySample, rt.color))
                    {                        
                        // repeatCheckMap comes from the caller and spans calls, so the first
                        // sub-region to claim a point keeps it; later matches are only logged.
                        if (!repeatCheckMap.ContainsKey(tmp))
                        {
                            repeatCheckMap.Add(tmp, rt);
                            rt.points.Add(tmp);
                            currentP.Add(v);                            
                        }
                        else
                        {
                            SubRegionType old = repeatCheckMap[tmp];
                            Debug.Log("Color repeat : " + old.id + ":" + rt.id + "-" + old.color + ":" + rt.color);
                        }
                    }
                }

                // A sub-region that claimed no points is added to failedlist and marked genState
                // false. Otherwise GenCity gets its coordinates, the cached region pixels and this
                // region's colour.
                if (currentP.Count > 0)
                {
                    rt.GenCity(currentP, voronoiRegions, mapPixels, color, w, h, failedlist);
                }
                else
                {
                    failedlist.Add(rt);
                    rt.genState = false;
                }
            }
        }
    }
}
