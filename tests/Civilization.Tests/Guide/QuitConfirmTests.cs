using Civilization.GameLogic;
using Civilization.GameLogic.Manager;
using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.Guide
{
    /// <summary>
    /// The exit confirmation of the Windows build (job 47): closing the window in the world holds
    /// the quit and asks with the exit panel; its No keeps the game in the world.
    /// </summary>
    [Collection("Game")]
    public class QuitConfirmTests
    {
        private const string Panel = "UICamera/QQExitPanel(Clone)";

        private readonly RunningGame mGame;

        public QuitConfirmTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void ClosingTheWindowInTheWorldAsksAndNoKeepsTheGame()
        {
            mGame.InGame();
            Assert.DoesNotContain("QQExitPanel(Clone)", mGame.Tree("UICamera"));

            string said = mGame.Run("quit");
            Assert.Contains("the game cancelled the quit", said);
            Assert.False(mGame.Host.Stopped);
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel).Contains("Yes"), 30));
            Assert.Contains("No [button]", mGame.Tree(Panel));

            mGame.Run("click " + Panel + "/Area/No");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("QQExitPanel(Clone)"), 30));
            Assert.False(mGame.Host.Stopped);
            Assert.Equal(SceneManager.SceneType.MainScene, RunningGame.Scene);
        }
    }
}
