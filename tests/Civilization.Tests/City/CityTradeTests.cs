using System;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.City
{
    /// <summary>
    /// What the city's buildings sell and buy: taxation at once for silver, forced collection,
    /// the district unlock, the trade houses and the pub, as the player taps them.
    /// </summary>
    [Collection("Game")]
    public class CityTradeTests : CityTestsBase
    {
        public CityTradeTests(RunningGame game)
            : base(game)
        {
        }

        private const string Taxation = "UICamera/FreeTaxationPanel(Clone)/";
        private const string Yes = "UICamera/MessagePanel(Clone)/hideNode/Bg/Yes";

        [Fact]
        public void TaxationAtOnceForSilverWhileTheFreeOneWaits()
        {
            EnterCity();
            ServerTable taken = Role.Tables[ServerWorld.TAXATION_REC];
            string menu = TapBuilding("Build_12_1");
            game.Run("click " + BuildFunc + FuncPath(menu, 8) + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(Taxation + "FF").Contains("Button"), 30), game.Tree(Taxation.TrimEnd('/')));
            if (game.Tree(Taxation + "FF").Contains("FreeButton"))
            {
                int before = taken.Rows.Count;
                game.Run("click " + Taxation + "FF/Free/FreeButton");
                Assert.True(game.FramesUntil(() => taken.Rows.Count == before + 1, 60));
            }
            Assert.True(game.FramesUntil(() => game.Tree(Taxation + "FF").Contains("CostButton"), 30));
            int count = taken.Rows.Count;
            long silver = ServerWorld.CapitalOf(Role, ServerWorld.CAPITAL_SILVER);
            long next = Role.Props["NextTaxationTime"].GetInt64();

            game.Run("click " + Taxation + "FF/Cost/CostButton");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/MessagePanel(Clone)").Contains("Yes"), 30));
            game.Run("click " + Yes);
            Assert.True(game.FramesUntil(() => taken.Rows.Count == count + 1, 60));
            Assert.Equal(silver - ServerWorld.TAX_NOW_COST, ServerWorld.CapitalOf(Role, ServerWorld.CAPITAL_SILVER));
            Assert.Equal(next, Role.Props["NextTaxationTime"].GetInt64());
            int amount = taken.Rows[count].GetInt(0);
            Assert.True(game.FramesUntil(() => game.Tree(Taxation.TrimEnd('/')).Contains("\"" + amount + "\""), 30), game.Tree(Taxation.TrimEnd('/')));
            game.Run("click " + Taxation + "Close");
        }
    }
}
