/*
 * Drives the conquer shop end to end against the in-process game server. One test clicks from the
 * HUD through the monthly task panel into the shop and buys a ware. The other test sends buy
 * requests directly from a second connected player. Both read the server role's exploit, its
 * CONQUER_SHOP_REC rows and its day's buy count. They check that a purchase spends exploit and is
 * recorded once, and that it is refused when exploit is short or the ware was already bought
 * today. The first test changes the shared role's monthly login count, so it restores that count
 * in a finally block.
 */
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Alliance
{
    /// <summary>
    /// The conquer shop, from the monthly tasks' shop tab: a ware bought for exploit, once a day.
    /// </summary>
    [Collection("Game")]
    public class ConquerShopTests
    {
        /// <summary>
        /// These are scene-tree paths of the two panel clones under the UI camera, and the test
        /// builds child paths by appending to them.
        /// </summary>
        private const string Tasks = "UICamera/OtherTaskPanel(Clone)";
        private const string Shop = "UICamera/ConquerShopPanel(Clone)";

        /// <summary>
        /// xUnit injects the running game shared by the Game collection, so these tests see the
        /// same server world and client as the others in it.
        /// </summary>
        private readonly RunningGame game;

        public ConquerShopTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void AWareIsBoughtForExploitOnceADay()
        {
            game.InGame();
            ServerRole role = game.Server.World.FindRole(API.Role.Name);
            // The original count is kept so the finally block can put it back for later tests in
            // the shared game.
            int logins = API.Role.MonthlyLoginCount;
            // The login count is set to 8 before any panel opens and is restored whatever happens
            // below.
            game.Server.World.SetMonthlyLogins(role, 8);
            try
            {
                // 120 exploit covers the ware's cost of 50 and leaves the 70 asserted after the
                // purchase.
                game.Server.World.SetExploit(role, 120);
                // This waits up to 100 frames for the client's role data to catch up with the
                // server-side change before any panel reads it.
                Assert.True(game.FramesUntil(() => API.Role.ExploitCur == 120, 100));
                Social.Hud.Click(game, "UICamera/MainPanel(Clone)/RightMidPart/LayoutGroup/OtherTaskButton");
                // The failure message is a dump of the UI tree, so a timeout shows what was open
                // instead.
                Assert.True(game.FramesUntil(() => game.Tree(Tasks).Contains("OtherTaskPanel003"), 100), game.Tree("UICamera"));
                // The third cell of the task type list opens the shop, which the next wait checks.
                game.Run("click " + Tasks + "/MainPart/TaskTypeScrollRect/Cell(Clone)[2]/TypeBtn");
                Assert.True(game.FramesUntil(() => AllianceHomeTests.Open(Shop), 100), game.Tree("UICamera"));
                string cells = Shop + "/UI/LoopVerticalScrollRect1/Cell(Clone)";
                // The first cell reads 5/5 before buying and must read 4/5 after one purchase.
                // Waiting here also waits for the shop's list to fill.
                Assert.True(game.FramesUntil(() => game.Tree(cells + "[0]").Contains("\"5/5\""), 100), game.Tree(Shop));
                // Three buys are left for the day before the purchase, and the count must drop to
                // 2 after it.
                Assert.Contains("\"3\"", game.Tree(Shop + "/UI/LeftBuyTimesVal"));
                // This is the Exp1001 amount before buying, and one purchase of this ware must add
                // 3 to it.
                int cards = game.Server.World.HeroesOf(role).Amount("Exp1001");

                // The ware's buy button, then the confirmation's.
                game.Run("click " + cells + "[0]/btnGet");
                // The confirmation shows a cost of 50, which takes exploit from 120 to 70.
                Assert.True(game.FramesUntil(() => game.Tree(Shop + "/UI/ConfirmPurchasePanel/Info/Cost/CostNum").Contains("\"50\""), 100), game.Tree(Shop));
                game.Run("click " + Shop + "/UI/ConfirmPurchasePanel/Info/CButton");
                Assert.True(game.FramesUntil(() => game.Tree(cells + "[0]").Contains("\"4/5\""), 100), game.Tree(Shop));
                Assert.Equal(cards + 3, game.Server.World.HeroesOf(role).Amount("Exp1001"));
                Assert.Equal(70, API.Role.ExploitCur);
                // The day's count comes after the bought row the ware's cell reads.
                Assert.True(game.FramesUntil(() => game.Tree(Shop + "/UI/LeftBuyTimesVal").Contains("\"2\""), 100), game.Tree(Shop));
                // Bought today: its button is off until tomorrow.
                Assert.Contains("btnGet [button disabled]", game.Tree(cells + "[0]"));
                // The server keeps one row per ware bought today, so exactly one row shows the
                // confirmation went through once.
                Assert.Single(role.Tables[ServerWorld.CONQUER_SHOP_REC].Rows);

                // Panels are closed shop first, then tasks, so the next test in the shared game
                // starts from the main HUD.
                game.Run("click " + Shop + "/Frame/Close");
                Assert.True(game.FramesUntil(() => !AllianceHomeTests.Open(Shop), 60));
                game.Run("click " + Tasks + "/MainPart/Close");
                Assert.True(game.FramesUntil(() => !AllianceHomeTests.Open(Tasks), 60), game.Tree("UICamera"));
            }
            finally
            {
                // Runs even if an assert failed, so the shared role never keeps the test's login
                // count.
                game.Server.World.SetMonthlyLogins(role, logins);
            }
        }
    
        /// <summary>
        /// Sends the conquer-shop buy message for a ware index as the given player without waiting
        /// for any reply.
        /// </summary>
        private static void Buy(Social.OtherPlayer player, int ware)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(ware);
            player.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_CSSHOP_BUY, args);
        }

        /// <summary>Waits for the server to have served what the player sent before: an answered request.</summary>
        private static void Served(Social.OtherPlayer player)
        {
            // Sends a map request and blocks until its answer arrives. It relies on the server
            // handling messages in the order sent, so earlier requests, including refused ones,
            // are done by then.
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(7);
            player.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, args);
            player.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_MAP);
        }

        [Fact]
        public void NoWarePastTheExploitHeldNorTwiceADay()
        {
            game.InGame();
            // A second player connects under its own account so its role can be driven by raw
            // messages, and the using block disposes the connection at the end.
            using (Social.OtherPlayer buyer = new Social.OtherPlayer(game.Server, "conquer-buyer", "ConquerBuyer"))
            {
                ServerRole role = game.Server.World.FindRole(buyer.Name);
                ServerTable bought = role.Tables[ServerWorld.CONQUER_SHOP_REC];
                // 40 exploit is below the ware's cost of 50, so the first buy must leave no row.
                game.Server.World.SetExploit(role, 40);
                Buy(buyer, 1);
                Served(buyer);
                // This is checked only after Served, because a refused buy gives the test no reply
                // of its own to wait on.
                Assert.Empty(bought.Rows);
                game.Server.World.SetExploit(role, 100);
                Buy(buyer, 1);
                // The success reply's value at index 2 must equal the ware bought, 1.
                Assert.Equal(1, buyer.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_CSSHOP_BUY_SUCCEED).GetInt(2));
                // A repeat buy of ware 1 on the same day and a buy of ware 9 must both leave the
                // table at the single row for ware 1.
                Buy(buyer, 1);
                Buy(buyer, 9);
                Served(buyer);
                Assert.Single(bought.Rows);
                Assert.Equal(1, bought.Rows[0].GetInt(1));
                // 100 minus 50 leaves 50 exploit, and the day's buy count is 1 despite three
                // further attempts.
                Assert.Equal(50, role.Props["ExploitCur"].GetInt());
                Assert.Equal(1, role.Props["CS_CurBuyCount"].GetInt());
            }
        }
    }
}
