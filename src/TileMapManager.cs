using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Reads the world map's area data into a TileMapData. The file is text, one record a line:
/// "version N"; "area INDEX TYPE LAYER CLIMATE CENTERX CENTERY NEIGHBOURS" (TYPE an AreaType name,
/// LAYER a LayerSetting.TypeEnum name, NEIGHBOURS area indices joined by commas or "-" for none);
/// "rect INDEX X Y W H" gives the area the tiles of a rectangle (data coordinates). Lines starting
/// with # are comments.
/// </summary>
public static class TileMapManager
{
    /// <summary>
    /// Number of tiles in one page of RegionPageData.
    /// </summary>
    public const int RegionDataPageSize = 4096;

    public static void LoadAreasData(TextAsset textAsset, TileMapData mapData)
    {
        if (textAsset == null || mapData == null)
        {
            return;
        }
        using (StringReader reader = new StringReader(textAsset.text))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }
                string[] f = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                switch (f[0])
                {
                    case "version":
                        mapData.AreaDataVersion = int.Parse(f[1]);
                        break;
                    case "area":
                        Area area = new Area();
                        area.index = ushort.Parse(f[1]);
                        area.type = (AreaType)Enum.Parse(typeof(AreaType), f[2]);
                        area.layer = (LayerSetting.TypeEnum)Enum.Parse(typeof(LayerSetting.TypeEnum), f[3]);
                        area.climate = (Climate)int.Parse(f[4]);
                        area.center = new IntVector2(int.Parse(f[5]), int.Parse(f[6]));
                        if (f.Length > 7 && f[7] != "-")
                        {
                            foreach (string n in f[7].Split(','))
                            {
                                area.neightbors.Add(ushort.Parse(n));
                            }
                        }
                        mapData.AddArea(area);
                        break;
                    case "rect":
                        ushort index = ushort.Parse(f[1]);
                        Area owner = mapData.GetAreaByIndex(index);
                        int x0 = int.Parse(f[2]), y0 = int.Parse(f[3]), w = int.Parse(f[4]), h = int.Parse(f[5]);
                        for (int y = y0; y < y0 + h; y++)
                        {
                            for (int x = x0; x < x0 + w; x++)
                            {
                                mapData.SetAreaAt(x, y, index);
                                if (owner != null)
                                {
                                    owner.tiles.Add(new IntVector2(x, y));
                                }
                            }
                        }
                        break;
                }
            }
        }
    }
}
