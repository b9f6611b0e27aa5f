using System.Collections.Generic;
using System.Reflection;
using Civilization.Tests.Support;
using GameServerStandIn;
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

        /// <summary>
        /// The game's own role alone in the game: another player's session that an earlier test
        /// closed stays on the server until its thread reads the end.
        /// </summary>
        private bool AloneOnline()
        {
            var sessions = (List<GameSession>)typeof(ServerWorld).GetField("mSessions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mGame.Server.World);
            return sessions.FindAll(s => s != null && s.Role != null).Count == 1;
        }

        [Fact]
        public void AnOperatorsBroadcastScrollsAcrossTheGame()
        {
            mGame.InGame();
            Assert.True(mGame.FramesUntil(AloneOnline, 60));
            Assert.Equal(1, mGame.Server.World.Broadcast("Maintenance at noon"));

            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("Text \"Maintenance at noon\""), 60), mGame.Tree("UICamera"));
            Assert.Contains("BG2", mGame.Tree(BroadCast));

            // The operator's row of the broadcast table runs it once for its ten seconds.
            mGame.Frames(270);
            Assert.Contains("Maintenance at noon", mGame.Tree(BroadCast));
            bool gone = mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("Maintenance at noon"), 120);
            Assert.True(gone, mGame.Tree(BroadCast));
        }

        /// <summary>
        /// A role the operators take out of the game is told why in a message box, and its OK
        /// brings the player back to the login panel.
        /// </summary>
        [Fact]
        public void ARoleTakenOutOfTheGameIsToldAndSentBackToLogin()
        {
            mGame.InGame();
            Assert.True(mGame.FramesUntil(AloneOnline, 60));
            Assert.True(mGame.Server.World.Kick(RunningGame.RoleName, 2));
            Assert.False(mGame.Server.World.Kick(RunningGame.RoleName, 2));

            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("content \"ErrorCode55012\""), 60), mGame.Tree("UICamera"));
            Assert.Contains("clicked", mGame.Run("click UICamera/MessagePanel(Clone)/hideNode/Bg/Close"));
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("LoginPanel(Clone)"), 300), mGame.Tree("UICamera"));
            Assert.DoesNotContain("\n  MessagePanel(Clone)", mGame.Tree("UICamera"));
        }
    }
}
