using Civilization.GameLogic.Manager;
using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.City
{
    /// <summary>
    /// The clouds between the world and the city: a switch asked for while they still part after
    /// the city loads takes the first click.
    /// </summary>
    [Collection("Game")]
    public class SceneCloudTests : CityTestsBase
    {
        public SceneCloudTests(RunningGame game)
            : base(game)
        {
        }

        [Fact]
        public void IntoTheCityAndBackToTheWorldWithOneClick()
        {
            EnterCity();
            game.Run("click UICamera/MainPanel(Clone)/RightBottomPart/CityButton");
            Assert.True(game.FramesUntil(() => RunningGame.Scene == SceneManager.SceneType.MainScene, 300));
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera/EnterCityEffect(Clone)").Contains("yun"), 300));
            game.InGame();
        }
    }
}
