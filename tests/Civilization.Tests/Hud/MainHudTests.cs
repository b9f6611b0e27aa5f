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
            Assert.Contains("MainPanel(Clone)", game.Tree("UICamera"));
        }
    }
}
