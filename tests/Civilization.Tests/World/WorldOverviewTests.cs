using Civilization.GameLogic;
using Civilization.GameLogic.Scene.World;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.World
{
    /// <summary>
    /// The world HUD's overview map and its list of the role's own cities.
    /// </summary>
    [Collection("Game")]
    public class WorldOverviewTests
    {
        private const string Hud = "UICamera/MainPanel(Clone)/RightTopPart/worldnode/";
        private readonly RunningGame game;

        public WorldOverviewTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// The minimap's button opens the world overview with its search and zoom; its close
        /// button closes it.
        /// </summary>
        [Fact]
        public void TheMinimapOpensTheWorldOverview()
        {
            WorldSceneTests.ToWorld(game);
            game.Run("click " + Hud + "MinMap/Buttons/btnOpenWorldMap");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("WorldMapPanel(Clone)"), 100), game.Tree("UICamera"));
            string panel = game.Tree("UICamera/WorldMapPanel(Clone)");
            Assert.Contains("InputSearch [input", panel);
            Assert.Contains("ButtonPlus [button]", panel);

            game.Run("click UICamera/WorldMapPanel(Clone)/close");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("WorldMapPanel(Clone)"), 50), game.Tree("UICamera"));
        }

        /// <summary>
        /// The overview's home button puts the main city's overview position in the position
        /// fields, as the overview shows any place.
        /// </summary>
        [Fact]
        public void TheHomeButtonShowsTheMainCitysOverviewPosition()
        {
            WorldSceneTests.ToWorld(game);
            game.Run("click " + Hud + "MinMap/Buttons/btnOpenWorldMap");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("WorldMapPanel(Clone)"), 100), game.Tree("UICamera"));
            IntVector2 home = WorldMapManager.Instance.DataCoordToMiniMap(API.Role.MainCityPos.x, API.Role.MainCityPos.y);

            game.Run("click UICamera/WorldMapPanel(Clone)/HomeButton");
            string panel = game.Tree("UICamera/WorldMapPanel(Clone)");
            Assert.Contains("InputX [input \"" + home.x + "\"]", panel);
            Assert.Contains("InputY [input \"" + home.y + "\"]", panel);

            game.Run("click UICamera/WorldMapPanel(Clone)/close");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("WorldMapPanel(Clone)"), 50), game.Tree("UICamera"));
        }

        /// <summary>
        /// The HUD's own-cities button lists the cities the server holds for the role, by name.
        /// </summary>
        [Fact]
        public void TheOwnCitiesListShowsTheServersCities()
        {
            WorldSceneTests.ToWorld(game);
            game.Run("click " + Hud + "GotoCityButton");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("LocalPostionPanel(Clone)"), 100), game.Tree("UICamera"));
            foreach (ServerWorld.WorldCity city in game.Server.World.WorldCities().FindAll(c => c.Owner.Name == RunningGame.RoleName))
            {
                Assert.True(game.FramesUntil(() => game.Tree("UICamera/LocalPostionPanel(Clone)").Contains("txtCityName \"" + city.Name + "\""), 50), game.Tree("UICamera/LocalPostionPanel(Clone)"));
            }

            game.Run("click UICamera/LocalPostionPanel(Clone)/CloseBtn");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("LocalPostionPanel(Clone)"), 50), game.Tree("UICamera"));
        }

        /// <summary>
        /// The HUD's territory counter opens the territory panel with its land categories; its
        /// close button closes it.
        /// </summary>
        [Fact]
        public void TheTerritoryCounterOpensTheTerritoryPanel()
        {
            WorldSceneTests.ToWorld(game);
            game.Run("click UICamera/MainPanel(Clone)/MidTopPart/Statics/tile/btnClick");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("PlayerResInfoPanel(Clone)"), 100), game.Tree("UICamera"));
            Assert.Contains("buttonPerBuild [toggle", game.Tree("UICamera/PlayerResInfoPanel(Clone)/landPart/buttonNode"));

            game.Run("click UICamera/PlayerResInfoPanel(Clone)/Bg/CloseBtn");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("PlayerResInfoPanel(Clone)"), 50), game.Tree("UICamera"));
        }
    }
}
