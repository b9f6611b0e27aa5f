using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.Player
{
    /// <summary>
    /// The start (job 0): from the host's first scene, GameStartInit runs the launch chain, the data
    /// load and the scene switch into the login scene, which shows the login panel with the server
    /// that the settings name.
    /// </summary>
    [Collection("Game")]
    public class StartTests
    {
        private readonly RunningGame mGame;

        public StartTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void FirstSceneReachesTheLoginPanelWithTheServerFromTheSettings()
        {
            string tree = mGame.BootTree;
            Assert.DoesNotContain("no GameStartInit", mGame.Log);
            Assert.Contains("LoginPanel(Clone)", tree);
            Assert.Contains("ServerInfo \"Local\"", tree);
        }
    }
}
