/*
 * Builds navigation data at runtime from map areas. AddSite bakes a small square mesh at an area's
 * center, with map x and y placed on world x and z at height 0, and adds two-way links to
 * neighbours that are already present. RemoveSite undoes both, using the dictionaries to find what
 * to remove. ConnectPoint2Point is separate: it bakes a square at one point plus a link to a
 * second point, and returns the data handle that DeConnectPoint2Point later needs to remove both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class NavMeshManager
{
    /// <summary>
    /// Multiplier for the link key: larger index * 65000 + smaller index. The key is the same
    /// whichever area of the pair computes it. Example: areas 5 and 12 give 12*65000+5 = 780005.
    /// </summary>
    static int MaxAreaCount = 65000;

    private Dictionary<int, NavMeshLinkInstance> navMeshLinkMap = new Dictionary<int, NavMeshLinkInstance>();

    /// <summary>
    /// Presence of an area index here means AddSite has baked it, and neighbour links are made or
    /// removed only for indices found here.
    /// </summary>
    private Dictionary<ushort, NavMeshDataInstance> navMeshDataMap = new Dictionary<ushort, NavMeshDataInstance>();

    /// <summary>
    /// Holds only links made by ConnectPoint2Point, keyed by the mesh data returned to the caller.
    /// </summary>
    private Dictionary<NavMeshDataInstance, NavMeshLinkInstance> pointLinkMap = new Dictionary<NavMeshDataInstance, NavMeshLinkInstance>();

    /// <summary>
    /// One set of build settings, looked up by ID 0, is used for every bake.
    /// </summary>
    private static NavMeshBuildSettings defaultBuildSettings = NavMesh.GetSettingsByID(0);
    /// <summary>
    /// A scratch list reused by AddSite and cleared before each bake.
    /// </summary>
    private static List<NavMeshBuildSource> sources = new List<NavMeshBuildSource>();
        
    public NavMeshManager()
    {
    }

    public void AddSite(Area area)
    {
        if (area == null)
        {

            return;
        }

        // An area already baked is skipped, so calling AddSite twice creates no duplicate data or
        // links.
        if (this.navMeshDataMap.ContainsKey(area.index))
        {
            return;
        }

        TileMap tileMap = TileMap.list[0];

        Vector3 pos = new Vector3(area.center.x, 0, area.center.y);

        NavMeshBuildSource source = new NavMeshBuildSource();
        source.shape = NavMeshBuildSourceShape.Mesh;
        // A half-size of 2 gives a 4 by 4 square around the area center.
        source.sourceObject = BuildPointMesh(pos, 2.0f);
        source.area = 0;
        source.transform = Matrix4x4.identity;
        sources.Clear();
        sources.Add(source);
        
        // Only neighbours added earlier get a link now; a neighbour added later makes the link
        // from its own side, and the shared key stops a second link.
        if (area.neightbors != null)
        {        
            for (int i = 0; i < area.neightbors.Count; i++)
            {
                ushort neighborIndex = area.neightbors[i];
                if (this.navMeshDataMap.ContainsKey(neighborIndex))
                {
                    Area neighbor = tileMap.mapData.GetAreaByIndex(neighborIndex);

                    int minIndex = 0;
                    if (area.index > neighborIndex)
                    {
                        // area.neightbors[i] is the same value as neighborIndex, so both branches
                        // give larger * 65000 + smaller.
                        minIndex = area.index * NavMeshManager.MaxAreaCount + area.neightbors[i];
                    }
                    else
                    {
                        minIndex = neighborIndex * NavMeshManager.MaxAreaCount + area.index;
                    }

                    if (!this.navMeshLinkMap.ContainsKey(minIndex))
                    {
                        NavMeshLinkInstance instance = NavMesh.AddLink(new NavMeshLinkData()
                        {
                            startPosition = pos,
                            endPosition = new Vector3(neighbor.center.x, 0, neighbor.center.y),
                            bidirectional = true,
                            width = 2.0f
                        });
                        
                        this.navMeshLinkMap.Add(minIndex,instance);
                    }
                }
            }
        }

        // These bounds are local to the build position pos, so the 20-unit cube is centered on the
        // area and contains the 4 by 4 square.
        Bounds bounds = new Bounds(new Vector3(0, 0 , 0), new Vector3(20, 20, 20));
        NavMeshData data = NavMeshBuilder.BuildNavMeshData(NavMeshManager.defaultBuildSettings,sources,bounds,pos, Quaternion.identity);

        NavMeshDataInstance instanceData = NavMesh.AddNavMeshData(data);

        // Recorded only after baking, so the area itself never appears as a neighbour in the check
        // above.
        this.navMeshDataMap.Add(area.index, instanceData);        

    }

    public void RemoveSite(Area area)
    {
        if (area == null)
        {

            return;
        }

        if (!this.navMeshDataMap.ContainsKey(area.index))
        {
            return;
        }

        if (this.navMeshDataMap.ContainsKey(area.index))
        {
            // Removes links only to neighbours still present; links to neighbours removed earlier
            // were dropped when those neighbours were removed.
            if (area.neightbors != null)
            {
                for (int i = 0; i < area.neightbors.Count; i++)
                {
                    ushort neighborIndex = area.neightbors[i];
                    if (this.navMeshDataMap.ContainsKey(neighborIndex))
                    {
                        int minIndex = 0;
                        if (area.index > neighborIndex)
                        {
                            minIndex = area.index * NavMeshManager.MaxAreaCount + area.neightbors[i];
                        }
                        else
                        {
                            minIndex = neighborIndex * NavMeshManager.MaxAreaCount + area.index;
                        }


                        if (this.navMeshLinkMap.ContainsKey(minIndex))
                        {
                            NavMeshLinkInstance instance = this.navMeshLinkMap[minIndex];
                            NavMesh.RemoveLink(instance);
                            this.navMeshLinkMap.Remove(minIndex);

                        }

                    }
                }
            }
                                       
            NavMeshDataInstance meshInstance = this.navMeshDataMap[area.index];
            NavMesh.RemoveNavMeshData(meshInstance);            
            this.navMeshDataMap.Remove(area.index);
        }
    }

    /// <summary>
    /// The link made here is stored against the returned mesh data, so DeConnectPoint2Point removes
    /// both the mesh data and the link.
    /// </summary>
    public NavMeshDataInstance ConnectPoint2Point(IntVector2 start, IntVector2 end)
    {
        TileMap tileMap = TileMap.list[0];
            
        Vector3 startV = new Vector3(start.x, 0, start.y);
        NavMeshBuildSource source = new NavMeshBuildSource();
        source.shape = NavMeshBuildSourceShape.Mesh;
        // Only the start point gets a 3 by 3 walkable square; the end point is just where the link
        // ends.
        source.sourceObject = BuildPointMesh(startV, 1.5f);
        source.area = 0;
        source.transform = Matrix4x4.identity;
        // A local list, so this method leaves the shared scratch list used by AddSite untouched.
        List<NavMeshBuildSource> sources = new List<NavMeshBuildSource>();               
        sources.Add(source);                
        
        NavMeshLinkInstance instance = NavMesh.AddLink(new NavMeshLinkData()
        {
            startPosition = startV,
            endPosition = new Vector3(end.x, 0, end.y),
            bidirectional = true,
            width = 2.0f
        });               

        // Large bounds centered on the world origin with build position zero, so any start point
        // within 500000 units on x and z fits inside them.
        Bounds bounds = new Bounds(new Vector3(0, 0 , 0), new Vector3(1000000, 1000, 1000000));
        NavMeshData data = NavMeshBuilder.BuildNavMeshData(NavMeshManager.defaultBuildSettings,sources,bounds, Vector3.zero, Quaternion.identity);
        NavMeshDataInstance instanceData = NavMesh.AddNavMeshData(data);
        this.pointLinkMap[instanceData] = instance;

        return instanceData;
    }

    public void DeConnectPoint2Point(NavMeshDataInstance navMeshDataIns)
    {
        NavMeshLinkInstance link;
        // The link is removed only if this handle came from ConnectPoint2Point; the mesh data is
        // removed in either case.
        if (this.pointLinkMap.TryGetValue(navMeshDataIns, out link))
        {
            NavMesh.RemoveLink(link);
            this.pointLinkMap.Remove(navMeshDataIns);
        }
        NavMesh.RemoveNavMeshData(navMeshDataIns);            
    }

    /// <summary>
    /// Builds a flat square on the XZ plane at height 0, with corners at point ± size, as two
    /// triangles sharing the diagonal between vertices 0 and 3.
    /// </summary>
    private Mesh BuildPointMesh(Vector3 point, float size)
    {        
        Vector3 station00 = new Vector3(point.x - size, 0, point.z + size);
        Vector3 station01 = new Vector3(point.x + size, 0, point.z + size);
        Vector3 station02 = new Vector3(point.x - size, 0, point.z - size);
        Vector3 station03 = new Vector3(point.x + size, 0, point.z - size);

        return new Mesh()
        {
            vertices = new Vector3[]
            {
                station00,
                station01,
                station02,
                station03
            },
            triangles = new int[]
            {
                0,
                3,
                2,
                0,
                1,
                3
            }
        };
    }
        
    

}
