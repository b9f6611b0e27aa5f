/*
 * Holds region data split into pages, each page with resource, splat and index buffers. Reads of
 * the index data return zeros instead of throwing when the page or offset is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RegionPageDataItem
{
    [SerializeField]
    public ushort[] resBuffer;
    [SerializeField]
    public List<ulong> splatBuffer;
    [SerializeField]
    public ushort[] indexBuffer;
}

/// <summary>
/// 大区数据存储创建
/// </summary>
[Serializable]
public class RegionPageData : ScriptableObject
{
    public int Version = 0;
    [SerializeField]
    public List<RegionPageDataItem> data;


    public ushort[] GetResBuffer(int index)
    {
        return data[index].resBuffer;
    }

    public List<ulong> GetSplatBuffer(int index)
    {
        return data[index].splatBuffer;
    }

    /// <summary>
    /// Any exception, such as an out-of-range page or a page with no entry, gives a new zero-filled
    /// array of TileMapManager.RegionDataPageSize entries.
    /// </summary>
    public ushort[] GetIndexBuffer(int index)
    {
        try
        {
            return data[index].indexBuffer;
        }
        catch (Exception)
        {
            return new ushort[TileMapManager.RegionDataPageSize];
        }
    }

    /// <summary>
    /// A bad page and a bad offset both give 0, so a caller cannot tell a stored 0 from a miss.
    /// </summary>
    public ushort GetIndex(int index, int offsetIndex)
    {
        try
        {
            return data[index].indexBuffer[offsetIndex];
        }
        catch (Exception)
        {
            return 0;
        }
    }
}
