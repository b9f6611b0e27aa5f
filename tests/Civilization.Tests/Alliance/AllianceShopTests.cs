/*
 * Tests the nation shop. Wares cost exploit, each ware is bought once, two purchases are allowed a
 * day, and the third ware also needs a week in the alliance. FoundNation makes a new alliance a
 * nation with the same asks the nation tests use, claiming a colour and then founding, so the shop
 * button works. The UI test buys the first ware and follows its stock, the exploit, the buys left
 * and the bought table on both client and server. The ask-level test reads stock through ask 70
 * and checks that each refused purchase leaves the stock and the bought table untouched.
 */
using Civilization.Core.Helpers;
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
    /// A nation's member buys a ware of the nation shop, from the home's shop button, for exploit.
    /// </summary>
    [Collection("Game")]
    public class AllianceShopTests : System.IDisposable
    {
        private const string Shop = "UICamera/CountryShopPanel(Clone)";

        private readonly RunningGame game;

        public AllianceShopTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>An alliance that a failed test left the role in stands in no later test's way.</summary>
        public void Dispose()
        {
            AllianceHomeTests.Leave(game);
        }

        /// <summary>The test's role founds an alliance and makes it a nation on a colour.</summary>
        private ServerAlliance FoundNation(string name, int colour)
        {
            ServerAlliance alliance = AllianceHomeTests.FoundWith(game, name, null);
            // Ask 51 with the colour comes before ask 47, since ask 47 is refused while no colour
            // is claimed.
            foreach (int[] ask in new[] { new[] { 51, colour }, new[] { 47 } })
            {
                VarStore args = VarStore.CreateVarStore();
                foreach (int value in ask)
                    args.AddInt(value);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, args);
            }
            // The shop button needs the client to know it is in a nation, so the test waits for
            // GuildState 2.
            Assert.True(game.FramesUntil(() => API.Role.GuildState == 2, 100));
            return alliance;
        }

        [Fact]
        public void NationMemberBuysAWareForExploit()
        {
            ServerAlliance alliance = FoundNation("Bazaar", 3);
            ServerRole role = game.Server.World.FindRole(API.Role.Name);
            // 450 exploit covers the first ware, which costs 100 (450 falls to 350 below).
            game.Server.World.SetExploit(role, 450);
            AllianceHomeTests.OpenFromHome(game, "BtnCountryShop");
            string cells = Shop + "/UI/LoopVerticalScrollRect/Cell(Clone)";
            // "10/10" on the first cell means 10 of 10 left in stock.
            Assert.True(game.FramesUntil(() => game.Tree(cells + "[0]").Contains("\"10/10\""), 100), game.Tree("UICamera"));
            Assert.Contains("\"450\"", game.Tree(Shop + "/UI/ExploitVal"));
            Assert.Contains("\"2\"", game.Tree(Shop + "/UI/LeftBuyTimesVal"));
            Assert.DoesNotContain("FileName=ShopWaresUnlock", game.Log);
            // Cards of Exp1001 held before buying; the first ware adds 5.
            int cards = game.Server.World.HeroesOf(role).Amount("Exp1001");

            game.Run("click " + cells + "[0]/btnGet");
            Assert.True(game.FramesUntil(() => game.Tree(cells + "[0]").Contains("\"9/10\""), 100), game.Tree(Shop));
            // The server's stock for ware 9600001 falls from 10 to 9.
            Assert.Equal(9, alliance.WaresLeft[9600001]);
            Assert.Equal(cards + 5, game.Server.World.HeroesOf(role).Amount("Exp1001"));
            // Each purchase records one row in the role's nation shop table.
            Assert.Single(role.Tables[ServerWorld.NATION_SHOP_REC].Rows);
            Assert.True(game.FramesUntil(() => game.Tree(Shop + "/UI/ExploitVal").Contains("\"350\""), 100), game.Tree(Shop));
            Assert.True(game.FramesUntil(() => game.Tree(Shop + "/UI/LeftBuyTimesVal").Contains("\"1\""), 100), game.Tree(Shop));
            // Bought today; the third asks for a week in the alliance.
            Assert.Contains("btnGet [button disabled]", game.Tree(cells + "[0]"));
            // The second ware stays buyable, while the third is disabled.
            Assert.DoesNotContain("disabled", game.Tree(cells + "[1]/btnGet"));
            Assert.Contains("btnGet [button disabled]", game.Tree(cells + "[2]"));
            game.Run("click " + Shop + "/Frame/Close");
            Assert.True(game.FramesUntil(() => !AllianceHomeTests.Open(Shop), 60));
            AllianceHomeTests.Dismiss(game);
        }
    
        /// <summary>The stock left of each ware, as the shop's list (80) gives it to the player.</summary>
        private static int[] Stock(OtherPlayer player)
        {
            // Answered with kind 80; the ware count is at index 6 and each ware's stock at 8 + 3i,
            // so three wares are read at indexes 8, 11 and 14.
            VarStore list = AllianceHomeTests.Ask(player, 70);
            Assert.Equal(80, list.GetInt(2));
            int[] left = new int[list.GetInt(6)];
            for (int i = 0; i < left.Length; i++)
                left[i] = list.GetInt(8 + i * 3);
            return left;
        }

        /// <summary>
        /// Sends ask 69 with the ware's award id; any answers are left for the caller to take.
        /// </summary>
        private static void Buy(OtherPlayer player, int award)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(69);
            args.AddInt(award);
            player.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, args);
        }

        [Fact]
        public void OnlyANationShopsAndNoPurchasePastTheExploitTheDailyCountOrTwiceAWare()
        {
            // The home's shop button tells a mere alliance's member that it is a nation's.
            AllianceHomeTests.FoundWith(game, "Stall", null);
            AllianceHomeTests.OpenFromHome(game, "BtnCountryShop");
            // A mere alliance gets the message CountryShopPanel011 instead of the shop.
            Assert.True(game.FramesUntil(() => game.Tree(AllianceHomeTests.Message).Contains("CountryShopPanel011"), 100), game.Tree("UICamera"));
            game.Run("click " + AllianceHomeTests.Message + "/hideNode/Bg/Yes");
            Assert.False(AllianceHomeTests.Open(Shop));
            AllianceHomeTests.Dismiss(game);

            using (OtherPlayer buyer = new OtherPlayer(game.Server, "shop-buyer", "ShopBuyer"))
            {
                Assert.Equal(1, AllianceHomeTests.Ask(buyer, 0, "Mart", "MRT").GetInt(3));
                // Colour 4, then ask 47, make the buyer's alliance Mart a nation.
                Assert.Equal(1, AllianceHomeTests.Ask(buyer, 51, 4).GetInt(3));
                Assert.Equal(1, AllianceHomeTests.Ask(buyer, 47).GetInt(3));
                ServerRole role = game.Server.World.FindRole(buyer.Name);
                ServerTable bought = role.Tables[ServerWorld.NATION_SHOP_REC];
                // 50 exploit is below the first ware's price of 100, so the buy is refused: stock
                // stays 10, 5, 3 and nothing is recorded.
                game.Server.World.SetExploit(role, 50);
                Buy(buyer, 9600001);
                Assert.Equal(new[] { 10, 5, 3 }, Stock(buyer));
                Assert.Empty(bought.Rows);

                game.Server.World.SetExploit(role, 1000);
                Buy(buyer, 9600001);
                // With 1000 exploit the buy succeeds and two answers follow, kinds 83 then 85,
                // taken in that order.
                Assert.Equal(83, buyer.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_GUILD).GetInt(2));
                Assert.Equal(85, buyer.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_GUILD).GetInt(2));
                // Buying the same ware again leaves its stock at 9.
                Buy(buyer, 9600001);
                Assert.Equal(new[] { 9, 5, 3 }, Stock(buyer));
                Buy(buyer, 9600002);
                Assert.Equal(83, buyer.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_GUILD).GetInt(2));
                Assert.Equal(85, buyer.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_GUILD).GetInt(2));
                // Two a day, and the third ware asks for a week in the alliance besides.
                Buy(buyer, 9600003);
                // The third buy of the day is refused, while the second ware's stock of 4 shows
                // the second buy counted.
                Assert.Equal(new[] { 9, 4, 3 }, Stock(buyer));
                Assert.Equal(2, bought.Rows.Count);
                // 600 left: 100 for the first ware and 300 for the second.
                Assert.Equal(1000 - 100 - 300, role.Props["ExploitCur"].GetInt());
                Assert.Equal(12, AllianceHomeTests.Ask(buyer, 12).GetInt(2));
            }
        }
    }
}
