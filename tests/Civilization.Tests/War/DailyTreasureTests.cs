/*
 * Walks the daily world treasure flow through the client UI against the game server. A new
 * treasure day starts for the role, and the activity hall's treasure tab is opened and its free
 * refresh used. One laid treasure is then tapped on the map, attacked with an army and taken. The
 * checks follow the outcome to the server, whose SmallTreasures list and hero item count must
 * change, and certain table names must never appear in the game log. A second test sends the free
 * refresh twice over the network and expects the second one to be refused.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.War
{
    /// <summary>
    /// The activity hall's daily world treasures: the free refresh lays the role's small treasures
    /// beside its city, a tap on one shows it in the world treasure panel, and an army sent from
    /// there takes it and shows its rewards.
    /// </summary>
    [Collection("Game")]
    public class DailyTreasureTests
    {
        /// <summary>
        /// Scene-tree paths of the hall, its treasure tab and the world treasure panel.
        /// </summary>
        private const string Hall = "UICamera/OperationActivityPanel(Clone)";
        private const string Tab = Hall + "/TreasurePart";
        private const string Panel = "UICamera/WorldTreasurePanel(Clone)";
        private readonly RunningGame game;

        public DailyTreasureTests(RunningGame game)
        {
            this.game = game;
        }

        private ServerRole Role
        {
            get { return game.Server.World.FindRole(RunningGame.RoleName); }
        }

        /// <summary>The hall's list cell of the daily treasure tab.</summary>
        private string TabCell()
        {
            // Splitting the left list's dump on Cell(Clone) puts cell i - 1 in part i, with part 0
            // holding what comes before any cell. The first part holding UI_DailyActivity_03 gives
            // that cell's path. Null when none matches lets callers poll until the list fills.
            string[] cells = game.Tree(Hall + "/Left/LeftScroll").Split("Cell(Clone)");
            for (int i = 1; i < cells.Length; i++)
                if (cells[i].Contains("UI_DailyActivity_03"))
                    return Hall + "/Left/LeftScroll/Cell(Clone)[" + (i - 1) + "]";
            return null;
        }

        [Fact]
        public void TheFreeRefreshLaysSmallTreasuresThatATapShowsAndAMarchTakes()
        {
            WarMenu.MainCity(game);
            // The army must be home before it marches to the treasure.
            March.MarchTests.ArmyAtHome(game);
            game.Server.World.NewTreasureDay(Role);
            // After NewTreasureDay, the client must see PlayerResCount back at 0 before the hall
            // is opened.
            Assert.True(game.FramesUntil(() => API.Role.PlayerResCount == 0, 100));
            game.Click("UICamera/MainPanel(Clone)/RightMidPart/LayoutGroup/ActivityButton");
            Assert.True(game.FramesUntil(() => TabCell() != null, 60), game.Tree(Hall));
            game.Click(TabCell() + "/BtnActivity");
            // BtnFree on the tab shows the refresh is still free.
            Assert.True(game.FramesUntil(() => game.Tree(Tab).Contains("BtnFree [button]"), 60), game.Tree(Tab));
            // The tab lists the treasures a refresh lays, from its table.
            Assert.Contains("Cell(Clone)", game.Tree(Tab + "/LoopVerticalScrollRect"));

            game.Click(Tab + "/BtnFree");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/MessagePanel(Clone)").Contains("UI_DailyActivity_14"), 100), game.Tree("UICamera"));
            // The server lays exactly SMALL_TREASURES_LAID treasures for the role, and the tab
            // then swaps BtnFree for BtnCost.
            Assert.Equal(ServerWorld.SMALL_TREASURES_LAID, game.Server.World.SmallTreasures[Role].Count);
            Assert.True(game.FramesUntil(() => game.Tree(Tab).Contains("BtnCost [button]") && !game.Tree(Tab).Contains("BtnFree"), 60), game.Tree(Tab));
            game.Click("UICamera/MessagePanel(Clone)/hideNode/Bg/No");
            game.Click(Hall + "/btnClose");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("OperationActivityPanel(Clone)"), 60), game.Tree("UICamera"));

            // The first laid treasure is the target. The wait polls until the client's tile at
            // that spot is a treasure box; the tile can be null before its area loads.
            ServerWorld.SmallTreasure treasure = game.Server.World.SmallTreasures[Role][0];
            Assert.True(game.FramesUntil(() =>
            {
                TileInfo tile = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)treasure.X, (ushort)treasure.Y);
                return tile != null && tile.bTreasureBox();
            }, 100));
            World.TileMenuTests.TapTile(treasure.X, treasure.Y);
            Assert.True(game.FramesUntil(() => game.Tree(Panel).Contains("Name \"WorldTreasure_20\""), 100), game.Tree("UICamera"));
            // A tap on a treasure must open the treasure panel and not the redeploy panel.
            Assert.DoesNotContain("RedeployPanel(Clone)", game.Tree("UICamera"));
            Assert.Contains("NpcDesc \"WorldTreasureDesc_20\"", game.Tree(Panel));
            // It lists its rewards, the items of its drop group.
            Assert.True(game.FramesUntil(() => game.Tree(Panel + "/Area/RewartPart/ItemRewardScroll").Contains("Cell(Clone)"), 30), game.Tree(Panel));

            // Its attack sends an army, which takes the treasure and shows its rewards.
            int cards = game.Server.World.HeroesOf(Role).Amount(ServerWorld.SMALL_TREASURE_REWARD);
            game.Click(Panel + "/Area/Attack");
            // The army chooser must list armies, and the treasure panel must already be closed.
            Assert.True(game.FramesUntil(() => game.Tree(March.MarchTests.Chooser + "/UI/BigArmyList").Contains("Cell(Clone)") && !game.Tree("UICamera").Contains("WorldTreasurePanel(Clone)"), 100), game.Tree("UICamera"));
            Assert.DoesNotContain("UI_WorldTreasure_16", game.Tree(March.MarchTests.Chooser));
            game.Click(March.MarchTests.Chooser + "/UI/BigArmyList/Cell(Clone)/Click");
            Assert.True(game.FramesUntil(() => game.Tree(March.MarchTests.Sure).Contains("BtnSureChuZheng"), 100), game.Tree("UICamera"));
            // Its warning weighs the army's soldiers against the treasure's 100 defenders
            // (grid_npc_random's NPC army): below 85%, to 105%, to 125%, above.
            int soldiers = Regex.Matches(game.Tree(March.MarchTests.Sure), "SliderTroops.*\n *SliderText \"\\d+/(\\d+)\"").Sum(m => int.Parse(m.Groups[1].Value));
            Assert.Contains("Warn \"UIChooseArmy3" + (soldiers < 85 ? 2 : soldiers < 105 ? 3 : soldiers < 125 ? 4 : 5) + "\"", game.Tree(March.MarchTests.Sure));
            game.Click(March.MarchTests.Sure + "/UI/SurePanel/BtnSureChuZheng");
            // Allows up to 2400 frames for the march to arrive and the reward panel to open.
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("WorldTreasureRewardPanel(Clone)"), 2400), game.Tree("UICamera"));
            // The taken treasure is gone from the server's list, and the role's reward item count
            // has risen by one.
            Assert.DoesNotContain(treasure, game.Server.World.SmallTreasures[Role]);
            Assert.Equal(cards + 1, game.Server.World.HeroesOf(Role).Amount(ServerWorld.SMALL_TREASURE_REWARD));
            game.Click("UICamera/WorldTreasureRewardPanel(Clone)/UI/BtnSure");
            // Every march must be back and the reward panel closed before the test ends.
            Assert.True(game.FramesUntil(() => game.Server.World.Marches.Count == 0 && !game.Tree("UICamera").Contains("WorldTreasureRewardPanel(Clone)"), 2400), game.Tree("UICamera"));
            // None of these table names may appear in the game's log during this flow.
            foreach (string table in new[] { "DailyWorldTreasureHas", "FileName=DropGroupConf", "grid_npc_randomHas", "FileName=ResMaxLevel" })
                Assert.DoesNotContain(table, game.Log);
        }

        /// <summary>The free refresh is once a day: a second one lays nothing.</summary>
        [Fact]
        public void ASecondFreeRefreshIsRefused()
        {
            WarMenu.MainCity(game);
            game.Server.World.NewTreasureDay(Role);
            Assert.True(game.FramesUntil(() => API.Role.PlayerResCount == 0, 100));
            VarStore free = VarStore.CreateVarStore();
            free.AddInt(1);
            // Sub-command 1 is sent as the free refresh, and the client's count goes to 1 once it
            // is used.
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PLAYER_RES, free);
            Assert.True(game.FramesUntil(() => API.Role.PlayerResCount == 1, 100));
            System.Collections.Generic.List<ServerWorld.SmallTreasure> laid = game.Server.World.SmallTreasures[Role];
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PLAYER_RES, free);
            game.Frames(20);
            // Assert.Same shows the role's list is still the very object the first refresh made,
            // and the count stays at 1 after the second request.
            Assert.Same(laid, game.Server.World.SmallTreasures[Role]);
            Assert.Equal(1, API.Role.PlayerResCount);
        }
    }
}
