/*
 * Checks that the main city's tile menu opens the help panel of the world's era. Help waits until
 * the client's trend data reports the server's era, opens the menu over the city, presses the
 * button keyed RedeployButton34, then waits for the named panel and for its closing. The test
 * checks the peace panel first while the era is zero, advances the era, then expects the war
 * panel.
 */
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.War
{
    /// <summary>
    /// The help of the main city's tile menu follows the world's era: the peace era's help while
    /// the world is at peace, the war eras' help after.
    /// </summary>
    [Collection("Game")]
    public class EraHelpTests
    {
        private readonly RunningGame game;

        public EraHelpTests(RunningGame game)
        {
            this.game = game;
        }

        private void Help(ServerWorld.WorldCity city, string panel)
        {
            int era = game.Server.World.TrendEra;
            // The menu opens only once the client's era matches the server's, so the help panel
            // follows the era under test.
            Assert.True(game.FramesUntil(() => (int)API.DataService.Get<WorldTrendDataService>().CurAgeId == era, 100));
            WarMenu.Open(game, city.X, city.Y);
            WarMenu.Press(game, "RedeployButton34");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains(panel + "(Clone)"), 60), game.Tree("UICamera"));
            game.Click("UICamera/" + panel + "(Clone)/UIFrame/btnClose");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains(panel + "(Clone)"), 60), game.Tree("UICamera"));
        }

        [Fact]
        public void TheMainCitysHelpShowsTheHelpOfTheWorldsEra()
        {
            ServerWorld.WorldCity city = WarMenu.MainCity(game);
            // A world already past era zero skips the peace check and goes straight to the war-era
            // panel.
            if (game.Server.World.TrendEra == 0)
            {
                Help(city, "HelpEra0Panel");
                game.Server.World.AdvanceEra();
            }
            Help(city, "HelpEra1Panel");
        }
    }
}
