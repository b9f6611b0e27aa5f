using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world map's regions: provinces (regions) holding sub-regions, each sub-region holding the
/// indices of its areas (its points).
/// </summary>
public class RegionClass : ScriptableObject
{
    public int Version = -1;
    public List<RegionType> regions = new List<RegionType>();

    private Dictionary<ushort, int> mAreaParent;
    private Dictionary<int, List<ushort>> mSubRegionAreas;

    /// <summary>
    /// Builds the look-ups from area to sub-region and from sub-region to its areas.
    /// </summary>
    public void BuildRelationshipMap()
    {
        mAreaParent = new Dictionary<ushort, int>();
        mSubRegionAreas = new Dictionary<int, List<ushort>>();
        for (int i = 0; i < regions.Count; i++)
        {
            List<SubRegionType> subs = regions[i].subRegions;
            for (int j = 0; j < subs.Count; j++)
            {
                List<ushort> areaIds = new List<ushort>();
                for (int k = 0; k < subs[j].points.Count; k++)
                {
                    ushort areaId = (ushort)subs[j].points[k];
                    areaIds.Add(areaId);
                    if (!mAreaParent.ContainsKey(areaId))
                    {
                        mAreaParent.Add(areaId, subs[j].id);
                    }
                }
                mSubRegionAreas[subs[j].id] = areaIds;
            }
        }
    }

    /// <summary>
    /// Id of the sub-region that holds the area, -1 when none does.
    /// </summary>
    public int GetAreaParent(ushort areaIndex)
    {
        if (mAreaParent == null)
        {
            BuildRelationshipMap();
        }
        int parent;
        return mAreaParent.TryGetValue(areaIndex, out parent) ? parent : -1;
    }

    /// <summary>
    /// The area indices of a sub-region, null for an unknown sub-region.
    /// </summary>
    public List<ushort> GetSubRegionAreaIDs(int subRegionId)
    {
        if (mSubRegionAreas == null)
        {
            BuildRelationshipMap();
        }
        List<ushort> list;
        return mSubRegionAreas.TryGetValue(subRegionId, out list) ? list : null;
    }
}
