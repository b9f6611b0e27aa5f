using Civilization.GameLogic;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using Civilization.Tests.World;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.WorldMap
{
    /// <summary>
    /// The areas roles hold: an area the role takes is the role's on its map, open to its marches,
    /// with its province's version moved on and its fog lifted; left free, it is no one's again. The fog is lifted
    /// from the start over the main city's province.
    /// </summary>
    [Collection("Game")]
    public class RegionTests
    {
        private readonly RunningGame game;

        public RegionTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void AnAreaTheRoleTakesIsItsOwnOnTheMap()
        {
            WorldSceneTests.ToWorld(game);
            ServerRole role = game.Server.World.FindRole(RunningGame.RoleName);
            WorldRegionService regions = API.DataService.Get<WorldRegionService>();
            // Area 12, far from the provinces the roles start in.
            const int area = 12;
            Assert.Equal(RegionAds.None, regions.GetRegionAds(area));
            FogWarService fog = API.DataService.Get<FogWarService>();
            Assert.True(game.FramesUntil(() => fog.bMapClearRegion(WorldMapManager.Instance.GetArea(API.Role.MainCityPos.x, API.Role.MainCityPos.y).index), 100));
            Assert.False(fog.bMapClearRegion(area));
            long version = role.Tables[ServerWorld.REGION_VERSION_TABLE].Rows.Find(r => r.GetInt(0) == ServerWorld.ProvinceOfArea(area)).GetInt64(1);

            game.Server.World.TakeArea(role, area);
            Assert.True(game.FramesUntil(() => regions.GetRegionAds(area) == RegionAds.Mine, 100));
            Assert.True(game.FramesUntil(() => fog.bMapClearRegion(area), 100));
            Assert.Equal(version + 1, role.Tables[ServerWorld.REGION_VERSION_TABLE].Rows.Find(r => r.GetInt(0) == ServerWorld.ProvinceOfArea(area)).GetInt64(1));

            Assert.False(WorldMapManager.Instance.GetAreaBlock(area));

            // Left free, the province's passing rule (RegionThrough: no era opens it, and no famous
            // city or alliance base is in it) cuts it for marches.
            game.Server.World.TakeArea(null, area);
            Assert.True(game.FramesUntil(() => regions.GetRegionAds(area) == RegionAds.None, 100));
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.GetAreaBlock(area), 100));
        }
    }
}
