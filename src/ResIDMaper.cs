/*
 * Maps resource IDs to display entries (prefab, effect, sound, grid and frame settings) stored in
 * a ScriptableObject asset. Get loads one shared instance on first use and calls Init. Init groups
 * mapData by ResID into dic and counts how many entries use each prefab path. The lookup methods
 * then pick one entry from a group by sub-type, together with either sub-region or style, and fall
 * back to less specific matches. The lookups read dic directly, so Init must have run before any
 * of them.
 */
using System;
using System.Collections.Generic;
using Civilization.Launch.Define;
using Civilization.Launch.Utils;
using UnityEngine;

[Serializable]
public class ResIDMaperPair
{
    public uint ResID;
    public ushort subType;
    public int ResourceID;
    public Vector3 Offset;
    public bool ISAnimation;
    public string PrefabPath;
    public string effectPrefabPath;
    public string soundPath;
    public int subRegionID;
    public int styleID;

    public Vector2 GridSize = new Vector2(1, 1);
    public Vector2 ImageSize = new Vector2(400, 400);
    public int FrameRate = 3;
}

public class ResIDMaper : ScriptableObject
{
    public ResIDMaperPair[] mapData;
    public Dictionary<uint, List<ResIDMaperPair>> dic;
    public Dictionary<string, int> mPrefabDic;
    /// <summary>
    /// Stays null when loading fails, and Get then tries to load again on each call.
    /// </summary>
    public static ResIDMaper s_ResIDMapper;


    public static ResIDMaper Get()
    {
        if(s_ResIDMapper == null)
        {
            s_ResIDMapper = DelegateProxy.Instance.OnLoadAsset(TileMapResDefine.ResIDMapper) as ResIDMaper;
            if (s_ResIDMapper != null)
            {
                s_ResIDMapper.Init();
            }
        }
        return s_ResIDMapper;
    }

    public void Init()
    {
        // Runs only once, because later calls see dic already built. Null entries in mapData are
        // skipped, and entries that share a ResID keep their mapData order.
        if (dic == null)
        {
            if (mPrefabDic == null)
            {
                mPrefabDic = new Dictionary<string, int>();
            }

            dic = new Dictionary<uint, List<ResIDMaperPair>>();
            int i = 0, count = this.mapData.Length;
            var p = default(ResIDMaperPair);
            for (i = 0; i < count; i++)
            {
                p = this.mapData[i];
                if (p == null)
                    continue;
                if (!dic.ContainsKey(p.ResID))
                {
                    dic[p.ResID] = new List<ResIDMaperPair>();
                }
                List<ResIDMaperPair> list = dic[p.ResID];
                list.Add(p);

                // Counts the entries that use each prefab path; the first use of a path starts its
                // count at 1.
                if(mPrefabDic.ContainsKey(p.PrefabPath))
                {
                    mPrefabDic[p.PrefabPath]++;
                }
                else
                {
                    mPrefabDic.Add(p.PrefabPath,1);
                }
            }
        }
    }

    /// <summary>
    /// Returns the stored group list itself, so a caller that edits it changes the map.
    /// </summary>
    public List<ResIDMaperPair> GetResourePairs(uint resID)
    {
        if(this.dic.ContainsKey(resID))
        {
            return dic[resID];
        }
        return null;
    }

    

    public bool HasMaperPair(uint resID)
    {
        List<ResIDMaperPair> list = this.GetResourePairs(resID);
        if (list == null)
            return false;

        return true;
    }

    /// <summary>
    /// Priority is the first entry matching both subRegionID and subType, then the first entry
    /// matching either one, then the group's first entry. For entries (region 5, subType 1) and
    /// (region 2, subType 0), a request for region 2 and subType 1 matches no entry on both, so it
    /// returns the first partial match, region 5.
    /// </summary>
    public ResIDMaperPair GetResoucePairWithSubReginID(uint resID, int subRegionID, UInt16 subType = 0)
    {
        List<ResIDMaperPair> list = this.GetResourePairs(resID);
        if(list == null)
        {
            return null;
        }
        ResIDMaperPair p = null;

        List<ResIDMaperPair> rack = new List<ResIDMaperPair>();

        for (int i = 0; i < list.Count; i++)
        {
            ResIDMaperPair _p = list[i];
            if(_p.subRegionID == subRegionID || _p.subType == subType)
            {
                // 次级地区优先
                if (_p.subRegionID == subRegionID && _p.subType == subType)
                {
                    p = _p;
                    break;
                }
                rack.Add(_p);
            }
        }

        if(p == null)
        {
            if(rack.Count > 0)
            {
                p = rack[0];
            }
            else
            {
                if (list.Count > 0)
                {
                    p = list[0];
                }
            }
        }

        rack.Clear();
        rack = null;

        return p;
    }
    /// <summary>
    /// Same priority as the sub-region lookup, with styleID in place of subRegionID.
    /// </summary>
    public ResIDMaperPair GetResoucePairWithStyleID(uint resID, int styleID, UInt16 subType = 0)
    {
        List<ResIDMaperPair> list = this.GetResourePairs(resID);
        if (list == null)
        {
            return null;
        }
        ResIDMaperPair p = null;

        List<ResIDMaperPair> rack = new List<ResIDMaperPair>();

        for (int i = 0; i < list.Count; i++)
        {
            ResIDMaperPair _p = list[i];
            if (_p.styleID == styleID || _p.subType == subType)
            {
                // 风格优先
                if (_p.styleID == styleID && _p.subType == subType)
                {
                    p = _p;
                    break;
                }
                rack.Add(_p);
            }
        }

        if (p == null)
        {
            if (rack.Count > 0)
            {
                p = rack[0];
            }
            else
            {
                if (list.Count > 0)
                {
                    p = list[0];
                }
            }
        }

        rack.Clear();
        rack = null;

        return p;
    }

    /// <summary>
    /// Returns the first entry with a matching subType, or else the group's first entry. Gives null
    /// for an unknown resID or an empty group.
    /// </summary>
    public ResIDMaperPair GetResoucePair(uint resID, UInt16 subType = 0)
    {
        List<ResIDMaperPair> list = this.GetResourePairs(resID);
        if (list == null)
        {
            return null;
        }
        if (list.Count > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                ResIDMaperPair _p = list[i];
                if(_p.subType == subType)
                {
                    return _p;
                }
            }
            return list[0];
        }
        return null;
    }
}
