using Civilization.GameLogic.Manager;
using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.Hud
{
    /// <summary>
    /// The main HUD over the world scene: its parts come up once the map's first view is drawn,
    /// and its hub buttons open their panels.
    /// </summary>
    [Collection("Game")]
    public class MainHudTests
    {
        private const string Hud = "UICamera/MainPanel(Clone)";

        private readonly RunningGame game;

        public MainHudTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void TheLandButtonOpensTheLandPanelOverTheWorld()
        {
            World.WorldSceneTests.ToWorld(game);
            Assert.True(game.FramesUntil(() => game.Tree(Hud).Contains("TileCount"), 200), game.Tree("UICamera"));
            string hud = game.Tree(Hud);
            Assert.Contains("RightBottomPart", hud);
            Assert.Contains("CityButton", hud);

            game.Run("click " + Hud + "/MidTopPart/Statics/tile/btnClick");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("PlayerResInfoPanel(Clone)"), 60));

            game.Run("click UICamera/PlayerResInfoPanel(Clone)/Bg/CloseBtn");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("PlayerResInfoPanel(Clone)"), 60));
            Assert.Contains("\n  MainPanel(Clone)", game.Tree("UICamera"));
        }
    

        /// <summary>
        /// The HUD's city button leads into the main city, where the HUD shows its city side, and
        /// the same button leads back out to the world map.
        /// </summary>
        [Fact]
        public void TheCityButtonGoesIntoTheMainCityAndBackToTheWorld()
        {
            World.WorldSceneTests.ToWorld(game);
            int mark = game.Log.Length;
            game.Run("click " + Hud + "/RightBottomPart/CityButton");
            Assert.True(game.FramesUntil(() => RunningGame.Scene == SceneManager.SceneType.MainCityScene && game.Tree(Hud + "/LeftTopPart").Contains("maincitynode"), 300), game.Tree("UICamera"));
            // The city is up once its scene has loaded and the cloud cover has drawn back.
            Assert.True(game.FramesUntil(() => game.Log.IndexOf("OnLoadMainCitySceneComplete", mark) >= 0, 300));
            game.Frames(150);

            game.Run("click " + Hud + "/RightBottomPart/CityButton");
            Assert.True(game.FramesUntil(() => RunningGame.Scene == SceneManager.SceneType.MainScene && game.Tree(Hud + "/LeftTopPart").Contains("worldnode"), 300), game.Tree("UICamera"));
            Assert.Contains("WorldScenePanel(Clone)", game.Tree("UICamera"));
        }
    }
}
