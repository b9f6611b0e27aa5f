using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A block of TileMap.reginDataW x TileMap.reginDataH tiles of a tile map, the unit in which tiles
/// are put on and taken off the screen. Block (x, y) covers tile coordinates x * reginDataW to
/// (x + 1) * reginDataW - 1 and likewise in y; rectangle is its place in UI space.
/// </summary>
public class Regin
{
    public static List<Regin> reginMap = new List<Regin>();

    public TileMap map;
    public int x;
    public int y;
    public Rect rectangle;
    public List<Tile> tiles = new List<Tile>();
    public int visibleTimeStamp = -1;

    private GameObject mRoot;
    private Dictionary<int, Transform> mLayers = new Dictionary<int, Transform>();

    /// <summary>
    /// The block at (rx, ry) of the map, made on first use; null outside the map.
    /// </summary>
    public static Regin Get(int rx, int ry, TileMap map)
    {
        if (rx < 0 || ry < 0 || rx >= map.regionCol || ry >= map.regionRow)
        {
            return null;
        }
        for (int i = 0; i < reginMap.Count; i++)
        {
            Regin r = reginMap[i];
            if (r.map == map && r.x == rx && r.y == ry)
            {
                return r;
            }
        }
        Regin regin = new Regin();
        regin.map = map;
        regin.x = rx;
        regin.y = ry;
        regin.rectangle = new Rect(rx * TileMap.reginWidth, ry * TileMap.reginHeight, TileMap.reginWidth, TileMap.reginHeight);
        reginMap.Add(regin);
        return regin;
    }

    /// <summary>
    /// Frees the tiles of every block and forgets the blocks.
    /// </summary>
    public static void Clear()
    {
        for (int i = 0; i < reginMap.Count; i++)
        {
            reginMap[i].Free();
            if (reginMap[i].mRoot != null)
            {
                Object.Destroy(reginMap[i].mRoot);
            }
        }
        reginMap.Clear();
    }

    /// <summary>
    /// Shows the tiles of the map's blocks again that are on screen, so a tile whose data changed
    /// since it was put up is built anew.
    /// </summary>
    public static void ReCheckVisible(TileMap map)
    {
        for (int i = 0; i < reginMap.Count; i++)
        {
            Regin r = reginMap[i];
            if (r.map == map && r.tiles.Count > 0)
            {
                r.Free();
                r.Show();
            }
        }
    }

    /// <summary>
    /// The container of one drawing layer of the block (terrain layers, then
    /// TileMapData.MaxTerrainLayer + a LayerSetting order), made on first use under the map's panel.
    /// </summary>
    public Transform GetReginLayer(int index)
    {
        Transform layer;
        if (mLayers.TryGetValue(index, out layer) && layer != null)
        {
            return layer;
        }
        if (mRoot == null)
        {
            mRoot = new GameObject("Regin_" + x + "_" + y);
            if (map.panelRoot != null)
            {
                mRoot.transform.SetParent(map.panelRoot.transform, false);
            }
        }
        GameObject go = new GameObject("Layer_" + index);
        go.transform.SetParent(mRoot.transform, false);
        mLayers[index] = go.transform;
        return go.transform;
    }

    /// <summary>
    /// Marks this block and every block reached from it whose rectangle meets the visible
    /// rectangle as visible in this pass, and puts their tiles up.
    /// </summary>
    public void CheckVisible(Rect visibleRect, Rect freeRect)
    {
        Queue<Regin> open = new Queue<Regin>();
        open.Enqueue(this);
        while (open.Count > 0)
        {
            Regin r = open.Dequeue();
            if (r == null || r.visibleTimeStamp == map.visibleTimeStamp || !Overlaps(r.rectangle, visibleRect))
            {
                continue;
            }
            r.visibleTimeStamp = map.visibleTimeStamp;
            map.visibleRegions.Add(r);
            r.Show();
            open.Enqueue(Get(r.x - 1, r.y, map));
            open.Enqueue(Get(r.x + 1, r.y, map));
            open.Enqueue(Get(r.x, r.y - 1, map));
            open.Enqueue(Get(r.x, r.y + 1, map));
        }
    }

    /// <summary>
    /// Takes the block's tiles off when its rectangle meets none of the rectangles still kept.
    /// </summary>
    public void CheckFree(List<Rect> freeRts)
    {
        for (int i = 0; i < freeRts.Count; i++)
        {
            if (Overlaps(rectangle, freeRts[i]))
            {
                return;
            }
        }
        Free();
    }

    private static bool Overlaps(Rect a, Rect b)
    {
        return a.xMin < b.xMax && a.xMax > b.xMin && a.yMin < b.yMax && a.yMax > b.yMin;
    }

    private void Show()
    {
        if (tiles.Count > 0)
        {
            return;
        }
        int height = map.mapData.mapHeight;
        for (int ty = y * TileMap.reginDataH; ty < (y + 1) * TileMap.reginDataH; ty++)
        {
            for (int tx = x * TileMap.reginDataW; tx < (x + 1) * TileMap.reginDataW; tx++)
            {
                // Tile coordinates run bottom-up, data coordinates top-down.
                int dataY = height - ty - 1;
                if (Tile.Get(tx, ty) != null)
                {
                    continue;
                }
                Tile tile = Tile.Allocate(tx, dataY);
                tile.map = map;
                // The tile's centre in the map's UI space (TileMap.GetUIPosByTileCoord).
                tile.tileWorldX = tx * TileMap.tileWidth;
                tile.tileWorldY = ty * TileMap.tileHeight;
                tile.regin = this;
                ReadGround(tile);
                tiles.Add(tile);
                tile.SetVisible();
            }
        }
    }

    /// <summary>
    /// Side of a page of RegionPageData in tiles (TileMapManager.RegionDataPageSize tiles), and of
    /// a page file "MapData/FX_FY" in pages: the file holds the pages of its square row by row.
    /// </summary>
    public const int PageSide = 64;
    public const int FilePages = 16;

    private static Dictionary<string, RegionPageData> sPageFiles = new Dictionary<string, RegionPageData>();

    /// <summary>
    /// The tile's ground from the map's page data: its page's indexBuffer names the entry of the
    /// page's splatBuffer that holds the tile's terrain layers (combinNumbers), and resBuffer its
    /// packed resource. A page or file the data lacks is open sea.
    /// </summary>
    public static void ReadGround(Tile tile)
    {
        tile.combinNumbers = 0;
        tile.res = 0;
        int px = tile.dataX / PageSide, py = tile.dataY / PageSide;
        string path = "MapData/" + (px / FilePages) + "_" + (py / FilePages);
        RegionPageData file;
        if (!sPageFiles.TryGetValue(path, out file))
        {
            file = Civilization.Launch.Utils.DelegateProxy.Instance.OnLoadAsset(path, null) as RegionPageData;
            sPageFiles[path] = file;
        }
        int page = py % FilePages * FilePages + px % FilePages;
        if (file == null || file.data == null || page >= file.data.Count)
        {
            return;
        }
        int offset = tile.dataY % PageSide * PageSide + tile.dataX % PageSide;
        List<ulong> splats = file.GetSplatBuffer(page);
        int index = file.GetIndex(page, offset);
        if (splats != null && index < splats.Count)
        {
            tile.combinNumbers = splats[index];
        }
        ushort[] res = file.GetResBuffer(page);
        if (res != null && offset < res.Length)
        {
            tile.res = res[offset];
        }
    }

    private void Free()
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            Tile.Free(tiles[i]);
        }
        tiles.Clear();
    }
}
