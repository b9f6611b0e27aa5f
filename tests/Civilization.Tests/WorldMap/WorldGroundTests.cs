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
    /// The world's ground as the map reads it from its page data: land where the map's areas lie,
    /// open sea elsewhere, and the tile menu built on it.
    /// </summary>
    [Collection("Game")]
    public class WorldGroundTests
    {
        private readonly RunningGame game;

        public WorldGroundTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// The main city stands on land of its area, the sea beside the areas is open water, and a
        /// tap on the city offers the own main city's actions (garrison, transfer, transport), not
        /// those of an empty tile.
        /// </summary>
        [Fact]
        public void TheMainCityStandsOnLandAndItsMenuOffersTheOwnCitysActions()
        {
            WorldSceneTests.ToWorld(game);
            ServerWorld.WorldCity city = game.Server.World.WorldCities().Find(c => c.Owner.Name == RunningGame.RoleName && c.Main);
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)city.X, (ushort)city.Y) != null, 200));

            Tile ground = WorldMapManager.Instance.GetTileByDataCoord(city.X, city.Y);
            Assert.NotEqual(LayerSetting.TypeEnum.Ocean, ground.GetTerrainType());
            Assert.NotEqual(0, ground.areaID);
            Tile sea = new Tile { dataX = 20, dataY = 20 };
            Regin.ReadGround(sea);
            Assert.Equal(LayerSetting.TypeEnum.Ocean, sea.GetTerrainType());

            TileMenuTests.TapTile(city.X, city.Y);
            string menu = "UICamera/RedeployPanel(Clone)/UI/SubGo/btns";
            Assert.True(game.FramesUntil(() => game.Tree(menu).Contains("Button(Clone)"), 200), game.Tree("UICamera/RedeployPanel(Clone)"));
            string buttons = game.Tree(menu);
            foreach (int style in new[] { 2, 3, 4 })
                Assert.Contains("\"RedeployButton" + style + "\"", buttons);
            API.UIService.Close<RedeployPanelService>();
        }
    }
}
