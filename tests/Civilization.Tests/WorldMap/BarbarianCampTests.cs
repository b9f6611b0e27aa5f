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
    /// The barbarian camp of the role's province stands on the map as a town no role holds, its
    /// tile menu offers the unheld town's actions, and a march of the role's that reaches it takes
    /// it off the map.
    /// </summary>
    [Collection("Game")]
    public class BarbarianCampTests
    {
        private const string Menu = "UICamera/RedeployPanel(Clone)/UI/SubGo/";
        private readonly RunningGame game;

        public BarbarianCampTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void TheProvincesCampStandsOnTheMapUntilAMarchTakesIt()
        {
            WorldSceneTests.ToWorld(game);
            ServerRole role = game.Server.World.FindRole(RunningGame.RoleName);
            ServerProvince province = role.Province;
            int x = province.CenterX + ServerWorld.CAMP_OFFSET_X;
            int y = province.CenterY + ServerWorld.CAMP_OFFSET_Y;
            Assert.NotNull(game.Server.World.FindBarbarianCamp(x, y));
            Assert.False(game.Server.World.TileFreeForCity(x + 1, y, null));

            WorldMapManager.Instance.OnWorldMapGotoPos(x, y);
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)x, (ushort)y) != null, 200));
            WorldBuildInfo camp = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)x, (ushort)y);
            Assert.Equal(string.Empty, camp.PlayerUID);
            TileMenuTests.TapTile(x, y);
            Assert.True(game.FramesUntil(() => game.Tree(Menu + "btns").Contains("\"RedeployButton10\""), 100), game.Tree(Menu));
            Assert.DoesNotContain("\"RedeployButton3\"", game.Tree(Menu + "btns"));
            API.UIService.Close<RedeployPanelService>();

            Assert.True(game.Server.World.TakeBarbarianCamp(role, x, y));
            Assert.Null(game.Server.World.FindBarbarianCamp(x, y));
            Assert.False(game.Server.World.TakeBarbarianCamp(role, x, y));
        }
    }
}
