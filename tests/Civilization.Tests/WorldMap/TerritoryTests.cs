/*
 * Gives the test role one more branch city and one more land on the server, then checks that the
 * territory panel's counters match what the server holds. It waits for the client's city and grid
 * services to catch up before opening the panel, because the counts are read from the panel's text
 * and would be stale otherwise. The panel is closed afterwards for the next test in the shared
 * game.
 */
using Civilization.GameLogic;
using Civilization.Tests.Support;
using Civilization.Tests.World;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.WorldMap
{
    /// <summary>
    /// The territory panel that the HUD's territory counter opens counts the role's branch cities
    /// and lands as the server holds them.
    /// </summary>
    [Collection("Game")]
    public class TerritoryTests
    {
        private const string Panel = "UICamera/PlayerResInfoPanel(Clone)";
        private readonly RunningGame game;

        public TerritoryTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void TheTerritoryPanelCountsTheRolesBranchCitiesAndLands()
        {
            WorldSceneTests.ToWorld(game);
            ServerRole role = game.Server.World.FindRole(RunningGame.RoleName);
            IntVector2 city = API.Role.MainCityPos;
            int x = city.x;
            // Searches eastward from the main city's column, twelve rows below it, one city
            // spacing at a time, until the server reports a tile free for a city.
            while (!game.Server.World.TileFreeForCity(x, city.y - 12, null))
                x += ServerWorld.CITY_SPACING;
            Assert.NotNull(game.Server.World.GiveCity(role, "Hamlet", x, city.y - 12));
            // The land is taken three rows below the new city.
            Assert.True(game.Server.World.OccupyTile(role, x, city.y - 15));
            // Branches are the role's cities other than its main city; counting after the
            // additions covers whatever the role held before this test.
            int branches = game.Server.World.WorldCities().FindAll(c => c.Owner == role && !c.Main).Count;
            int lands = game.Server.World.WorldLands().FindAll(l => l.Owner == role).Count;
            // The client's city list includes the main city, hence branches + 1.
            Assert.True(game.FramesUntil(() => API.DataService.Get<Civilization.GameLogic.Service.CityInfoService>().CityList.Count == branches + 1, 100));
            Assert.True(game.FramesUntil(() => API.DataService.Get<Civilization.GameLogic.Service.PlayerGridInfoService>().PlayerGridList.Count == lands, 100));

            game.Click("UICamera/MainPanel(Clone)/MidTopPart/Statics/tile/btnClick");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("PlayerResInfoPanel(Clone)"), 100), game.Tree("UICamera"));
            string counts = Panel + "/landPart/buttonNode/";
            // Only the number before the slash is checked on button1, so whatever follows it is
            // left untested.
            Assert.Contains("nums \"" + branches + "/", game.Tree(counts + "button1"));
            Assert.Contains("nums \"" + lands + "\"", game.Tree(counts + "button8"));
            game.Click(Panel + "/Bg/CloseBtn");
        }
    }
}
