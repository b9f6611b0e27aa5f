using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.WorldMap
{
    /// <summary>
    /// The world map's data as the map loads it: which area a tile belongs to, which sub-region and
    /// province hold an area, and the way between areas that marches and trade routes take.
    /// </summary>
    public class WorldMapDataTests
    {
        // A 12 x 4 map: areas 1-4 are land strips 3 tiles wide from left to right, area 5 is sea
        // under them and touches all four.
        private const string Areas =
            "version 7\n" +
            "# index type layer climate cx cy neighbours\n" +
            "area 1 C_0 None 0 1 1 2,5\n" +
            "area 2 A None 0 4 1 1,3,5\n" +
            "area 3 B None 2 7 1 2,4,5\n" +
            "area 4 S None 0 10 1 3,5\n" +
            "area 5 J Ocean 0 6 3 1,2,3,4\n" +
            "rect 1 0 0 3 3\n" +
            "rect 2 3 0 3 3\n" +
            "rect 3 6 0 3 3\n" +
            "rect 4 9 0 3 3\n" +
            "rect 5 0 3 12 1\n";

        private static TileMapData LoadMap()
        {
            TileMapData map = new TileMapData();
            map.SetSize(12, 4);
            TileMapManager.LoadAreasData(new TextAsset(Areas), map);
            PathManager.Init(map);
            return map;
        }

        private static RegionClass Regions()
        {
            RegionClass regions = ScriptableObject.CreateInstance<RegionClass>();
            RegionType province = new RegionType { id = 1001, level = 1 };
            province.subRegions.Add(new SubRegionType { id = 11, points = new List<int> { 1, 2 } });
            province.subRegions.Add(new SubRegionType { id = 12, points = new List<int> { 3, 4 } });
            regions.regions.Add(province);
            return regions;
        }

        private static List<int> Indices(List<Area> path)
        {
            return path.ConvertAll(a => (int)a.index);
        }

        [Fact]
        public void TilesAreLookedUpToTheirAreas()
        {
            TileMapData map = LoadMap();

            Assert.Equal(7, map.AreaDataVersion);
            Assert.Equal(1, map.GetAreaAt(0, 0, true));
            Assert.Equal(2, map.GetAreaAt(5, 2, true));
            Assert.Equal(4, map.GetAreaAt(11, 1, true));
            Assert.Equal(5, map.GetAreaAt(7, 3, true));
            // Outside the map there is no area.
            Assert.Equal(0, map.GetAreaAt(12, 0, true));
            Assert.Equal(0, map.GetAreaAt(-1, 0, true));

            Area area = map.GetAreaByIndex(3);
            Assert.Equal(AreaType.B, area.type);
            Assert.Equal(new IntVector2(7, 1), area.center);
            Assert.Equal((Climate)2, area.climate);
            Assert.True(area.IsNeightbor(4));
            Assert.False(area.IsNeightbor(1));
            Assert.Equal(9, area.GetTilesData().Count);
            Assert.Null(map.GetAreaByIndex(9));

            // The sea is filtered out where a tile's neighbours are compared.
            Assert.Equal(0, map.GetFilterAreaAt(7, 3, AreaType.J));
            Assert.Equal(3, map.GetFilterAreaAt(7, 1, AreaType.J));
        }

        [Fact]
        public void AnAreaIsLookedUpToItsSubRegionAndProvince()
        {
            TileMapData map = LoadMap();
            RegionClass regions = Regions();
            map.MappingArea2ReginClass(regions);

            Assert.Equal(11, regions.GetAreaParent(2));
            Assert.Equal(12, regions.GetAreaParent(4));
            Assert.Equal(-1, regions.GetAreaParent(5));
            Assert.Equal(new List<ushort> { 3, 4 }, regions.GetSubRegionAreaIDs(12));
            Assert.Null(regions.GetSubRegionAreaIDs(99));

            Assert.Equal(11, map.GetAreaByIndex(1).parent);
            Assert.Equal(0, map.GetAreaByIndex(5).parent);
            Assert.Equal(new List<int> { 3, 4 }, Indices(map.GetSubRegionAreas(12)));
        }

        [Fact]
        public void AMarchTakesTheShortestWayOverLinkedLand()
        {
            TileMapData map = LoadMap();

            Assert.Equal(new List<int> { 1, 2, 3, 4 }, Indices(PathManager.CalculatePath(map.GetAreaByIndex(1), map.GetAreaByIndex(4), false)));
            Assert.Equal(new List<int> { 4, 3 }, Indices(PathManager.CalculatePath(new IntVector2(10, 0), new IntVector2(6, 2), false)));
            Assert.Equal(new List<int> { 2 }, Indices(PathManager.CalculatePath(map.GetAreaByIndex(2), map.GetAreaByIndex(2), false)));
        }

        [Fact]
        public void ABlockedAreaStopsAMarchButATradeRouteMayGoBySea()
        {
            TileMapData map = LoadMap();
            map.GetAreaByIndex(5).linkOcean = true;
            map.GetAreaByIndex(3).link = false;

            // Land alone has no way round area 3, and the sea is no way for a march.
            Assert.Empty(PathManager.CalculatePath(map.GetAreaByIndex(1), map.GetAreaByIndex(4), false));
            // A trade route goes by the sea that touches both.
            Assert.Equal(new List<int> { 1, 5, 4 }, Indices(PathManager.CalculatePath(map.GetAreaByIndex(1), map.GetAreaByIndex(4), true)));

            // A forced link opens the blocked area again.
            map.GetAreaByIndex(3).forceLink = true;
            Assert.Equal(new List<int> { 1, 2, 3, 4 }, Indices(PathManager.CalculatePath(map.GetAreaByIndex(1), map.GetAreaByIndex(4), false)));
        }
    }
}
