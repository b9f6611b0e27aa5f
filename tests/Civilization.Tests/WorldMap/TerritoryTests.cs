/*
 * Checks that the HUD territory panel's counts match what the server holds for the role. Each test
 * first changes server state (a new branch city and land, or a land row rewritten to the stone
 * resource), then waits until the client's city and grid services reflect the new totals. Only
 * then does it open the panel from the HUD counter and read the numbers shown on the filter
 * buttons. The expected counts are read back from the server after the changes, so cities and
 * lands left by earlier tests in the shared collection are counted too.
 */
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.ServerData;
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
            // Steps across in city-spacing strides until a tile twelve rows off the main city's
            // row can take a city.
            while (!game.Server.World.TileFreeForCity(x, city.y - 12, null))
                x += ServerWorld.CITY_SPACING;
            Assert.NotNull(game.Server.World.GiveCity(role, "Hamlet", x, city.y - 12));
            // The land lies three rows beyond the new branch city, and the test fails at once if
            // it cannot be occupied.
            Assert.True(game.Server.World.OccupyTile(role, x, city.y - 15));
            int branches = game.Server.World.WorldCities().FindAll(c => c.Owner == role && !c.Main).Count;
            int lands = game.Server.World.WorldLands().FindAll(l => l.Owner == role).Count;
            // The client's city list holds the main city as well as the branches, hence the extra
            // one.
            Assert.True(game.FramesUntil(() => API.DataService.Get<Civilization.GameLogic.Service.CityInfoService>().CityList.Count == branches + 1, 100));
            Assert.True(game.FramesUntil(() => API.DataService.Get<Civilization.GameLogic.Service.PlayerGridInfoService>().PlayerGridList.Count == lands, 100));

            game.Click("UICamera/MainPanel(Clone)/MidTopPart/Statics/tile/btnClick");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("PlayerResInfoPanel(Clone)"), 100), game.Tree("UICamera"));
            string counts = Panel + "/landPart/buttonNode/";
            // Button one shows the branch count followed by a slash, so only the part before the
            // slash is checked.
            Assert.Contains("nums \"" + branches + "/", game.Tree(counts + "button1"));
            Assert.Contains("nums \"" + lands + "\"", game.Tree(counts + "button8"));
            game.Click(Panel + "/Bg/CloseBtn");
        }

        /// <summary>
        /// A stone land (the server's row of a new land given the stone resource, which the
        /// client reads on logging in again) is counted on button six, the stone filter, and
        /// the iron lands on button seven.
        /// </summary>
        [Fact]
        public void TheStoneAndIronButtonsCountTheirOwnLands()
        {
            WorldSceneTests.ToWorld(game);
            ServerRole role = game.Server.World.FindRole(RunningGame.RoleName);
            IntVector2 city = API.Role.MainCityPos;
            int x = city.x;
            // The occupy call itself decides whether the tile is free; each refusal moves one
            // column on.
            while (!game.Server.World.OccupyTile(role, x, city.y - 18))
                x++;
            // These are the server's own rows, so replacing an entry changes what the client will
            // be sent.
            List<VarStore> rows = role.Tables[ServerWorld.LAND_TABLE].Rows;
            VarStore stone = VarStore.CreateVarStore();
            // Copies fields 0 to 4, writes the stone resource as field 5, then copies field 6
            // onward, so only field 5 of the newest land changes.
            stone.Append(rows[rows.Count - 1], 0, 5);
            stone.AddShort((short)ResType.RESOURCE_TYPE_STONE);
            stone.Append(rows[rows.Count - 1], 6, rows[rows.Count - 1].GetCount());
            rows[rows.Count - 1] = stone;
            // The rewritten row reaches the client only on a fresh login, so the role is kicked
            // and the test logs in again.
            Assert.True(game.Server.World.Kick(RunningGame.RoleName, 2));
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("MessagePanel(Clone)"), 60), game.Tree("UICamera"));
            game.Click("UICamera/MessagePanel(Clone)/hideNode/Bg/Close");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("LoginPanel(Clone)"), 300), game.Tree("UICamera"));
            WorldSceneTests.ToWorld(game);
            // Counted after logging in again, from the same rows, so the stone land just written
            // is included.
            int stones = rows.FindAll(r => r.GetShort(5) == (short)ResType.RESOURCE_TYPE_STONE).Count;
            int irons = rows.FindAll(r => r.GetShort(5) == (short)ResType.RESOURCE_TYPE_METAL).Count;
            Assert.True(game.FramesUntil(() => API.DataService.Get<Civilization.GameLogic.Service.PlayerGridInfoService>().PlayerGridList.Count == rows.Count, 100));

            game.Click("UICamera/MainPanel(Clone)/MidTopPart/Statics/tile/btnClick");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("PlayerResInfoPanel(Clone)"), 100), game.Tree("UICamera"));
            string counts = Panel + "/landPart/buttonNode/";
            Assert.Contains("nums \"" + stones + "\"", game.Tree(counts + "button6"));
            Assert.Contains("nums \"" + irons + "\"", game.Tree(counts + "button7"));
            game.Click(Panel + "/Bg/CloseBtn");
        }
    }
}
