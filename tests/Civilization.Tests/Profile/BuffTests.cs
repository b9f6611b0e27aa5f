using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Profile
{
    /// <summary>
    /// The buffs on the lord (job 43): the lord panel lists those the server holds for the role
    /// (112/209), and its state button opens them by kind in the buff panel.
    /// </summary>
    [Collection("Game")]
    public class BuffTests
    {
        private const string Lord = "UICamera/LordPanel(Clone)";
        private const string Buffs = "UICamera/PlayerBuffPanel(Clone)";

        private readonly RunningGame mGame;

        public BuffTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void TheLordsBuffsOnTheServerAreListedByKindInTheBuffPanel()
        {
            mGame.InGame();
            Assert.Equal(new[] { "NewbieShield", "NewbieHarvest" }, mGame.Server.World.BuffsOf(API.Role.UniqueId));
            mGame.Run("click UICamera/MainPanel(Clone)/LeftTopPart/Portrait/btnPortrait");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Lord + "/Main/PlayerState").Contains("Buff_NewbieHarvest"), 60));

            mGame.Run("click " + Lord + "/Main/BtnPlayerState");
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("PlayerBuffPanel(Clone)"), 60));
            string panel = mGame.Tree(Buffs);
            Assert.Contains("Title \"playerBuffState\"", panel);
            // Fight buffs in the first list, economy ones in the second.
            Assert.Contains("buffName \"Buff_NewbieShield\"", mGame.Tree(Buffs + "/node1"));
            Assert.Contains("buffName \"Buff_NewbieHarvest\"", mGame.Tree(Buffs + "/node2"));
            Assert.DoesNotContain("Cell(Clone)", mGame.Tree(Buffs + "/node3"));

            mGame.Run("click " + Buffs + "/Bg/CloseBtn");
            mGame.Run("click " + Lord + "/UIFrame/btnClose");
            Assert.False(API.UIService.StateRunning<PlayerBuffPanelService>());
            Assert.False(API.UIService.StateRunning<LordPanelService>());
        }
    }
}
