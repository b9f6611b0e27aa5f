using System.Linq;
using Civilization.GameLogic;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Challenge
{
    /// <summary>
    /// Job 21: the general challenge's idle battle. The challenge panel fills the role's box with
    /// the idle periods passed (143/244, 0); its gift button opens GuaRewardPreviewPanel, which
    /// shows the box, and collects it into the bag (143/244, 1).
    /// </summary>
    [Collection("Game")]
    public class IdleRewardTests
    {
        private const string Heads = "UICamera/HeadInfoPanel(Clone)/Root";
        private const string Panel = "UICamera/NewGeneralChallengePanel(Clone)";
        private const string Preview = "UICamera/GuaRewardPreviewPanel(Clone)";
        private readonly RunningGame game;

        public IdleRewardTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void TheIdleBattlesBoxIsShownAndCollectedIntoTheBag()
        {
            game.InGame();
            TrainingTests.ToCity(game);
            ServerRole role = TrainingTests.Role(game);
            ServerTable challenges = role.Tables[ServerWorld.CHALLENGE_REC];
            // A card a period for the round the general challenge stands at and each won before.
            int round = challenges.Rows.Single(r => r.GetInt(0) == ServerWorld.CHALLENGE_GENERAL).GetInt(1);
            ServerTable box = role.Tables[ServerWorld.IDLE_ITEM_REC];
            int cards = 2 * round + (box.Rows.Count == 0 ? 0 : box.Rows[0].GetInt(1));
            int seconds = 2 * ServerWorld.IDLE_SECONDS + API.Role.BattleField_TotalOnlineTime;
            // The role has been idle for two periods since its box was last filled.
            game.Server.World.IdleSince[role] = ServerWorld.Now() - 2 * ServerWorld.IDLE_SECONDS;

            Assert.True(game.FramesUntil(() => game.Tree(Heads).Contains("CharacterHeadItem_30030"), 300), game.Tree(Heads));
            game.Click(Heads + "/CharacterHeadItem_30030/UnLock/Name");
            // The server sends the idle time, then fills the box's row.
            Assert.True(game.FramesUntil(() => box.Rows.Count == 1 && box.Rows[0].GetInt(1) == cards && API.Role.BattleField_TotalOnlineTime == seconds, 60), game.Tree("UICamera"));
            Assert.Equal(cards, box.Rows[0].GetInt(1));

            game.Click(Panel + "/UI/Gift/BtnFightReward");
            string cell = Preview + "/ReviewScroll/Cell(Clone)/Hero/Component";
            Assert.True(game.FramesUntil(() => game.Tree(cell).Contains("Amount \"" + cards + "\""), 60), game.Tree(Preview));
            Assert.Contains("name \"" + ServerWorld.IDLE_ITEM + "\"", game.Tree(cell));
            int held = game.Server.World.HeroesOf(role).Amount(ServerWorld.IDLE_ITEM);
            game.Click(Preview + "/BtnSure");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("FullRewardPanel(Clone)"), 60), game.Tree("UICamera"));
            Assert.Equal(held + cards, game.Server.World.HeroesOf(role).Amount(ServerWorld.IDLE_ITEM));
            Assert.Empty(box.Rows);
            Assert.True(game.FramesUntil(() => API.Role.BattleField_TotalOnlineTime == 0 && !game.Tree(Preview + "/ReviewScroll").Contains("Cell(Clone)"), 60), game.Tree(Preview));

            game.Click("UICamera/FullRewardPanel(Clone)/BtnSure");
            if (game.Tree("UICamera").Contains("GuaRewardPreviewPanel(Clone)"))
                game.Click(Preview + "/btnClose");
            game.Click(Panel + "/UI/btnClose");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("FullRewardPanel(Clone)") && !game.Tree("UICamera").Contains("GuaRewardPreviewPanel(Clone)") && !game.Tree("UICamera").Contains("NewGeneralChallengePanel(Clone)"), 60), game.Tree("UICamera"));
        }
    }
}
