using System.Linq;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Social
{
    [Collection("Game")]
    public class MailTests
    {
        private readonly RunningGame game;

        public MailTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void MailWrittenToAnotherRoleArrivesAndItsAnswerShowsInThePlayersBox()
        {
            game.InGame();
            using (OtherPlayer beta = new OtherPlayer(game.Server, "mail-beta", "MailBeta", 6))
            {
                // The HUD's mail button opens the box so.
                API.UIService.Open<MailPanelService>(null);
                Assert.True(game.FramesUntil(() => UnityEngine.GameObject.Find("UICamera/MailPanel(Clone)") != null, 30));
                game.Run("click UICamera/MailPanel(Clone)/BtnWriteMail");
                Assert.True(game.FramesUntil(() => UnityEngine.GameObject.Find("UICamera/WriteMailPanel(Clone)") != null, 30));
                game.Run("type UICamera/WriteMailPanel(Clone)/WriteMail/InputRecipients MailBeta");
                game.Run("type UICamera/WriteMailPanel(Clone)/WriteMail/InputContent see you at dawn");
                game.Run("click UICamera/WriteMailPanel(Clone)/WriteMail/BtnSend");
                Assert.True(game.FramesUntil(() => { beta.Pump(); return beta.Letters.Count > 0; }, 200));
                Assert.Equal(API.Role.Name, beta.Letters[0].GetString(1));
                Assert.Equal("see you at dawn", beta.Letters[0].GetString(3));
                ChatServer.ChatLetter kept = game.Server.Chat.LettersTo(beta.Uid).Last();
                Assert.True(kept.Delivered);
                Assert.Equal(API.Role.Name, kept.From);

                game.Run("click UICamera/MailPanel(Clone)/TabGroup/TabButtonPlayer");
                beta.SendLetter(API.Role.UniqueId, API.Role.Name, "dawn it is");
                Assert.True(game.FramesUntil(() => game.Tree("UICamera/MailPanel(Clone)").Contains("\"dawn it is\""), 200));
                game.Run("click UICamera/MailPanel(Clone)/Frame/BtnClose");
                Assert.False(API.UIService.StateRunning<MailPanelService>());
            }
        }
    }
}
