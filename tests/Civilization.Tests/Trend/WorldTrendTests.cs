/*
 * Tests the world-trend panel and era reward claims against the server's era and the account's
 * first role's WorldTrendRewardRec. Rewards holds one row per era, indexed by era, whose column 2
 * is 1 once that era's reward is claimed and 0 before. ToHud brings the client to the world
 * scene's HUD, WaitForEra waits until the client's trend data reaches the server's era, and Claim
 * sends a claim straight to the server without going through the panel.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Trend
{
    /// <summary>
    /// The world trend: the HUD's trend button shows the eras against the server's era, and the
    /// reward of an era reached is claimed once on the server.
    /// </summary>
    [Collection("Game")]
    public class WorldTrendTests
    {
        private const string Hud = "UICamera/MainPanel(Clone)";
        private const string Panel = "UICamera/WorldTrendPanel(Clone)";

        private readonly RunningGame game;

        public WorldTrendTests(RunningGame game)
        {
            this.game = game;
        }

        private ServerTable Rewards
        {
            // Read afresh on each access, so it always reflects the server's current table.
            get { return game.Server.World.FindAccount(RunningGame.Account).Roles[0].Tables[RecordNameDefine.RECORDNAME_WorldTrendRewardRec]; }
        }

        private const string TrendNode = Hud + "/RightTopPart/RightTopCorner/WorldTrend";

        private void ToHud()
        {
            World.WorldSceneTests.ToWorld(game);
            // The world scene can take up to 300 frames to show the trend button; on failure the
            // whole UICamera tree is reported.
            Assert.True(game.FramesUntil(() => game.Tree(Hud).Contains("BtnWorldTrend"), 300), game.Tree("UICamera"));
        }

        private void WaitForEra(int era)
        {
            Assert.True(game.FramesUntil(() => (int)API.DataService.Get<WorldTrendDataService>().CurAgeId == era, 100));
        }

        [Fact]
        public void TheTrendButtonShowsTheErasAndClaimsTheCurrentErasReward()
        {
            ToHud();
            // The game is shared, so an earlier test may already have claimed this era's reward;
            // advancing the era then gives a row that is still unclaimed.
            if (Rewards.Rows[game.Server.World.TrendEra].GetInt(2) != 0)
                game.Server.World.AdvanceEra();
            int era = game.Server.World.TrendEra;
            WaitForEra(era);

            game.Run("click " + TrendNode + "/BtnWorldTrend");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("WorldTrendPanel(Clone)") && game.Tree(Panel).Contains("Cell(Clone)"), 60), game.Tree("UICamera"));
            // Cells are indexed in era order, so the current era's cell is Cell(Clone)[era].
            string cell = Panel + "/UIFrame/TrendScroll/Cell(Clone)[" + era + "]";
            string now = game.Tree(cell);
            Assert.Contains("ageState \"ui_WorldTrend_now\"", now);
            Assert.Contains("ageName \"WorldTrend_AgeName_" + era + "\"", now);
            Assert.Contains("getbtn", now);
            // The era after the current one must show as future.
            Assert.Contains("ui_WorldTrend_futrue", game.Tree(Panel + "/UIFrame/TrendScroll/Cell(Clone)[" + (era + 1) + "]"));

            game.Run("click " + cell + "/awardNode/getbtn");
            Assert.True(game.FramesUntil(() => !game.Tree(cell).Contains("getbtn"), 60), game.Tree(cell));
            // The claim removes the cell's get button and sets the server row's column 2 to 1.
            Assert.Equal(1, Rewards.Rows[era].GetInt(2));

            game.Run("click " + Panel + "/UIFrame/CloseBtn");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("WorldTrendPanel(Clone)"), 60));
        }

        /// <summary>
        /// A new era reaches the client (the HUD names it) and opens a reward; a claim of an era
        /// not reached yet, or of one already claimed, changes nothing.
        /// </summary>
        [Fact]
        public void ANewEraOpensItsRewardAndOnlyReachedOpenRewardsAreClaimed()
        {
            ToHud();
            int before = Rewards.Rows.Count;
            game.Server.World.AdvanceEra();
            int era = game.Server.World.TrendEra;
            // AdvanceEra adds exactly one reward row, for the new era.
            Assert.Equal(before + 1, Rewards.Rows.Count);
            WaitForEra(era);
            // The HUD's trend node names the new era once it reaches the client.
            Assert.True(game.FramesUntil(() => game.Tree(TrendNode).Contains("WorldTrend_AgeName_" + era), 30), game.Tree(TrendNode));
            Assert.Equal(0, Rewards.Rows[era].GetInt(2));

            // Claiming era + 1 before it is reached must change nothing: afterwards the row count
            // is still era + 1, so no row was made for it.
            Claim(era + 1);
            Claim(era);
            Assert.True(game.FramesUntil(() => Rewards.Rows[era].GetInt(2) == 1, 30));
            Assert.Equal(era + 1, Rewards.Rows.Count);

            // A second claim of the same era leaves the flag at 1 after 10 frames.
            Claim(era);
            game.Frames(10);
            Assert.Equal(1, Rewards.Rows[era].GetInt(2));
        }

        private void Claim(int era)
        {
            VarStore args = VarStore.CreateVarStore();
            // The sub-message comes first and the era second.
            args.AddInt((int)WorldTrendHelper.CS_Award.CS_SUB_MSG_RECEIVE_REWARD);
            args.AddInt(era);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_WORLD_TREND, args);
        }
    }
}
