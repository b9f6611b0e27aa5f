/*
 * Checks the quit confirmation. A "quit" from the host while in the world is cancelled by the
 * game, which opens the exit panel; its No closes the panel and leaves the main scene running.
 * Before the role is made, the message panel asks instead, and the create scene stays. Each test
 * checks that the host never stopped.
 */
using Civilization.GameLogic;
using Civilization.GameLogic.Manager;
using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.Guide
{
    /// <summary>
    /// The exit confirmation of the Windows build (job 47): closing the window in the world holds
    /// the quit and asks with the exit panel; its No keeps the game in the world. Before the role
    /// is made, the message panel asks.
    /// </summary>
    [Collection("Game")]
    public class QuitConfirmTests
    {
        /// <summary>
        /// The exit panel's path under the UI camera; the No button is clicked at its Area/No
        /// child.
        /// </summary>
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

            // The run's output must report that the game cancelled the quit, and the host must
            // still be running.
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

        [Fact]
        public void ClosingTheWindowBeforeTheRoleIsMadeAsksWithTheMessagePanel()
        {
            const string message = "UICamera/QQMessagePanel(Clone)";
            mGame.AtLogin();
            mGame.LogIn("undecided", "undecided-pw");
            // Logging in with a new account waits up to 300 frames for the create panel's name
            // node before quitting.
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera/CreatPowerPanel(Clone)/NameNode").Contains("SureAccount"), 300));

            Assert.Contains("the game cancelled the quit", mGame.Run("quit"));
            // If the wait fails, the whole UI camera tree is shown as the failure message.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(message).Contains("No [button]"), 30), mGame.Tree("UICamera"));
            Assert.Contains("Yes [button]", mGame.Tree(message));
            mGame.Run("click " + message + "/hideNode/Bg/No");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("QQMessagePanel(Clone)"), 30));
            Assert.False(mGame.Host.Stopped);
            Assert.Equal(SceneManager.SceneType.CreatScene, RunningGame.Scene);
            // Goes back to the login, leaving the create scene.
            mGame.AtLogin();
        }
    }
}
