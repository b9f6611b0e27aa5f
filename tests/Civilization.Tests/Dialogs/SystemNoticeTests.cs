using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.Dialogs
{
    /// <summary>
    /// System notices and common dialogs (job 54): the server's notices reach the player through
    /// CommonMessageService, and the common message box calls back what the player picks.
    /// </summary>
    [Collection("Game")]
    public class SystemNoticeTests
    {
        private const string BroadCast = "UICamera/SystemBroadCastPanel(Clone)";

        private readonly RunningGame mGame;

        public SystemNoticeTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void AnOperatorsBroadcastScrollsAcrossTheGame()
        {
            mGame.InGame();
            Assert.Equal(1, mGame.Server.World.Broadcast("Maintenance at noon"));

            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("Text \"Maintenance at noon\""), 60), mGame.Tree("UICamera"));
            Assert.Contains("BG2", mGame.Tree(BroadCast));

            // The operator's row of the broadcast table runs it once for its ten seconds.
            bool gone = mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("Maintenance at noon"), 450);
            Assert.True(gone, mGame.Tree(BroadCast));
        }
    }
}
