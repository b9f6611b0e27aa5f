using Civilization.GameLogic;
using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.Login.Panels
{
    /// <summary>
    /// The loading cover a scene switch puts up (job 1's LoadingPanel): it shows the share of the
    /// load done, keeps its last share when told of an empty load, and a new load starts again
    /// from nothing.
    /// </summary>
    [Collection("Game")]
    public class LoadingPanelTests
    {
        private const string Loading = "UICamera/LoadingPanel(Clone)";

        private readonly RunningGame mGame;

        public LoadingPanelTests(RunningGame game)
        {
            mGame = game;
            mGame.AtLogin();
        }

        [Fact]
        public void TheCoverShowsTheShareLoadedAndStartsAgainFromNothing()
        {
            API.CommonUI.StartLoading();
            mGame.Frames(3);
            API.CommonUI.LoadProgress(3, 4);
            mGame.Frames(1);
            Assert.Contains("content \"75%\"", mGame.Tree(Loading));
            API.CommonUI.LoadProgress(1, 0);
            mGame.Frames(1);
            Assert.Contains("content \"75%\"", mGame.Tree(Loading));

            API.CommonUI.StopLoading();
            mGame.Frames(3);
            Assert.DoesNotContain("LoadingPanel(Clone)", mGame.Tree("UICamera"));

            API.CommonUI.StartLoading();
            mGame.Frames(3);
            Assert.Contains("content \"0%\"", mGame.Tree(Loading));
            API.CommonUI.StopLoading();
            mGame.Frames(3);
            Assert.DoesNotContain("LoadingPanel(Clone)", mGame.Tree("UICamera"));
        }
    }
}
