using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.War
{
    /// <summary>
    /// The big treasures of the activity hall: its treasure tab counts the treasures on the map,
    /// and a search, paid in alliance orders and copper, lays one near the role's city, which the
    /// map then shows.
    /// </summary>
    [Collection("Game")]
    public class TreasureSearchTests
    {
        private const string Hall = "UICamera/OperationActivityPanel(Clone)";
        private const string Tab = Hall + "/BigTreasurePart";
        private const string Search = "UICamera/BigTreasureSearchPanel(Clone)";
        private readonly RunningGame game;

        public TreasureSearchTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// Looked up again on every read, so it always gives the server's current role of that
        /// name.
        /// </summary>
        private ServerRole Role
        {
            get { return game.Server.World.FindRole(RunningGame.RoleName); }
        }

        /// <summary>
        /// The client's count of the alliance order item; it follows the server only after a sync,
        /// which is why the callers poll it.
        /// </summary>
        private static int Orders()
        {
            return API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(ServerWorld.ALLIANCE_ORDER_ITEM);
        }

        /// <summary>The hall's list cell of the treasure tab.</summary>
        private string TabCell()
        {
            string list = game.Tree(Hall + "/Left/LeftScroll");
            // Splitting the list's tree dump on the cell name leaves the text before the first
            // cell at index 0, so piece i describes cell i - 1. For example, if the treasure key
            // is in piece 2, the path ends in Cell(Clone)[1].
            string[] cells = list.Split("Cell(Clone)");
            for (int i = 1; i < cells.Length; i++)
                if (cells[i].Contains("UI_DailyActivity_16"))
                    return Hall + "/Left/LeftScroll/Cell(Clone)[" + (i - 1) + "]";
            // Null until the hall has built the treasure tab's cell, which the callers poll for.
            return null;
        }

        [Fact]
        public void TheHallsTreasureSearchLaysATreasureNearTheCityForItsCost()
        {
            ServerWorld.WorldCity city = WarMenu.MainCity(game);
            // One order more than the cost, so after the search the client's count must fall to a
            // remainder rather than to zero.
            game.Server.World.SetAllianceOrders(Role, ServerWorld.TREASURE_SEARCH_ORDERS + 1);
            Assert.True(game.FramesUntil(() => Orders() == ServerWorld.TREASURE_SEARCH_ORDERS + 1, 100));
            int orders = Orders();
            long copper = game.Server.World.Copper(Role);
            // The client's copper must match the server's copper before the search; otherwise the
            // check after the search would compare unlike values.
            Assert.Equal(copper, API.DataService.Get<CapitalService>().Copprer);
            int treasures = game.Server.World.Treasures.Count;

            game.Click("UICamera/MainPanel(Clone)/RightMidPart/LayoutGroup/ActivityButton");
            Assert.True(game.FramesUntil(() => TabCell() != null, 60), game.Tree(Hall));
            game.Click(TabCell() + "/BtnActivity");
            Assert.True(game.FramesUntil(() => game.Tree(Tab).Contains("Tips2 \"BigTreasure_Tips"), 60), game.Tree(Tab));

            game.Click(Tab + "/BtnSearch");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("BigTreasureSearchPanel(Clone)"), 60), game.Tree("UICamera"));
            Assert.Contains("sure [button]", game.Tree(Search));
            game.Click(Search + "/sure");

            Assert.True(game.FramesUntil(() => game.Server.World.Treasures.Count == treasures + 1, 100));
            ServerWorld.WorldTreasure treasure = game.Server.World.Treasures[treasures];
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/MessagePanel(Clone)").Contains("BigTreasure_SearchResult01"), 100), game.Tree("UICamera"));
            Assert.Equal(copper - ServerWorld.TREASURE_SEARCH_COPPER, game.Server.World.Copper(Role));
            // The client's order and copper counts change later than the server's, so both are
            // polled together until each shows the cost taken.
            Assert.True(game.FramesUntil(() => Orders() == orders - ServerWorld.TREASURE_SEARCH_ORDERS && API.DataService.Get<CapitalService>().Copprer == copper - ServerWorld.TREASURE_SEARCH_COPPER, 100));
            Assert.True(game.FramesUntil(() =>
            {
                // The build layer of the map is polled here; a null build info is allowed until
                // the treasure shows up in it.
                WorldBuildInfo build = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)treasure.X, (ushort)treasure.Y);
                return build != null && build.CityType == CityType.CONF_CITY_TYPE_BIG_TREASURE;
            }, 100));

            // The search result message and the hall are closed, and the hall's absence is
            // awaited, so no panel covers the map when the tile is tapped.
            game.Click("UICamera/MessagePanel(Clone)/hideNode/Bg/Close");
            game.Click(Hall + "/btnClose");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("OperationActivityPanel(Clone)"), 60), game.Tree("UICamera"));

            // A tap on the treasure's tile opens its panel with the durability the server holds.
            World.TileMenuTests.TapTile(treasure.X, treasure.Y);
            string panel = "UICamera/BigTreasurePanel(Clone)";
            Assert.True(game.FramesUntil(() => game.Tree(panel).Contains("Dur"), 100), game.Tree("UICamera"));
            // Current and total durability are compared as one pair, so a failure shows both
            // values; the total must equal the server's starting durability.
            Assert.Equal(new[] { treasure.Durability, ServerWorld.TREASURE_DURABILITY }, new[] { Helper.worldTileCache.GetTileDetailInfo((ushort)treasure.X, (ushort)treasure.Y, false).nBuildCurValue, Helper.worldTileCache.GetTileDetailInfo((ushort)treasure.X, (ushort)treasure.Y, false).nBuildTotalValue });
            Assert.DoesNotContain("RedeployPanel(Clone)", game.Tree("UICamera"));
            game.Click(panel + "/Area/Close");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("BigTreasurePanel(Clone)"), 60), game.Tree("UICamera"));
        }

        /// <summary>
        /// Orders that just meet a search's cost are enough: the search panel offers its OK, and
        /// the search lays a treasure.
        /// </summary>
        [Fact]
        public void ASearchWithExactlyTheOrdersItCostsIsOffered()
        {
            WarMenu.MainCity(game);
            // Exactly the cost: at this boundary the search must still be offered, and it must
            // take every order, leaving zero.
            game.Server.World.SetAllianceOrders(Role, ServerWorld.TREASURE_SEARCH_ORDERS);
            Assert.True(game.FramesUntil(() => Orders() == ServerWorld.TREASURE_SEARCH_ORDERS, 100));
            int treasures = game.Server.World.Treasures.Count;

            game.Click("UICamera/MainPanel(Clone)/RightMidPart/LayoutGroup/ActivityButton");
            Assert.True(game.FramesUntil(() => TabCell() != null, 60), game.Tree(Hall));
            game.Click(TabCell() + "/BtnActivity");
            Assert.True(game.FramesUntil(() => game.Tree(Tab).Contains("Tips2 \"BigTreasure_Tips"), 60), game.Tree(Tab));
            game.Click(Tab + "/BtnSearch");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("BigTreasureSearchPanel(Clone)"), 60), game.Tree("UICamera"));
            Assert.Contains("sure [button]", game.Tree(Search));
            game.Click(Search + "/sure");

            Assert.True(game.FramesUntil(() => game.Server.World.Treasures.Count == treasures + 1, 100));
            Assert.True(game.FramesUntil(() => Orders() == 0, 100));
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/MessagePanel(Clone)").Contains("BigTreasure_SearchResult01"), 100), game.Tree("UICamera"));
            game.Click("UICamera/MessagePanel(Clone)/hideNode/Bg/Close");
            game.Click(Hall + "/btnClose");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("OperationActivityPanel(Clone)"), 60), game.Tree("UICamera"));
        }

        /// <summary>
        /// A search without the orders it costs lays nothing and takes nothing.
        /// </summary>
        [Fact]
        public void ASearchWithoutItsOrdersIsRefused()
        {
            WarMenu.MainCity(game);
            // One order short of the cost.
            game.Server.World.SetAllianceOrders(Role, ServerWorld.TREASURE_SEARCH_ORDERS - 1);
            Assert.True(game.FramesUntil(() => Orders() == ServerWorld.TREASURE_SEARCH_ORDERS - 1, 100));
            int treasures = game.Server.World.Treasures.Count;
            long copper = game.Server.World.Copper(Role);
            // Sent straight as the custom message, past the panel, so what is checked is the
            // server's own refusal.
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_BIGTREASURE_SEARCH, VarStore.CreateVarStore());
            // A refusal gives nothing to wait for, so a fixed twenty frames let the server act
            // before the counts are compared.
            game.Frames(20);
            Assert.Equal(treasures, game.Server.World.Treasures.Count);
            Assert.Equal(copper, game.Server.World.Copper(Role));
        }
    }
}
