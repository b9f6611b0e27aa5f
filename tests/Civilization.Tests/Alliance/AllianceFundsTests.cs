using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Alliance
{
    /// <summary>
    /// The alliance's orders: a member gives those of its bag from the home's donation box, and
    /// the leader spends them on a treasure hunt.
    /// </summary>
    [Collection("Game")]
    public class AllianceFundsTests : System.IDisposable
    {
        /// <summary>
        /// Scene paths of spawned panels; GameObject.Find resolves them, and the run helper takes
        /// them after "click ".
        /// </summary>
        private const string Donate = "UICamera/AllianceDonateBoxPanel(Clone)";
        private const string Treasure = "UICamera/TreasurePanel(Clone)";

        private readonly RunningGame game;

        public AllianceFundsTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>An alliance that a failed test left the role in stands in no later test's way.</summary>
        public void Dispose()
        {
            AllianceHomeTests.Leave(game);
        }

        /// <summary>
        /// GameObject.Find returns only active objects, so this reads false once a panel is closed
        /// or hidden.
        /// </summary>
        private static bool Open(string path)
        {
            return UnityEngine.GameObject.Find(path) != null;
        }

        /// <summary>
        /// Looks up the server's bag for the client's role by name on every call, so it always
        /// shows the latest server state.
        /// </summary>
        private ServerHeroes Bag()
        {
            return game.Server.World.HeroesOf(game.Server.World.FindRole(API.Role.Name));
        }

        /// <summary>The world's era as the client hears it, on asking as the trend panel does.</summary>
        private void Era(int era)
        {
            // The server's era is set before asking, so the answer carries the new value; waiting
            // on the client's CurAgeId keeps later panel checks from reading the old era.
            game.Server.World.TrendEra = era;
            VarStore query = VarStore.CreateVarStore();
            query.AddInt(1);
            Helper.Net.SendCustom(Civilization.GameLogic.Define.ClientMsgDefine.CLIENT_CUSTOMMSG_WORLD_TREND, query);
            Assert.True(game.FramesUntil(() => (int)API.DataService.Get<WorldTrendDataService>().CurAgeId == era, 100));
        }

        [Fact]
        public void MemberGivesOrdersFromTheDonationBoxAndTheLeaderSpendsThemOnATreasureHunt()
        {
            ServerAlliance alliance = AllianceHomeTests.FoundWith(game, "Coffer", null);
            // The role may already hold orders, so the test works from the amount actually held,
            // which must reach at least 20 to cover the halving and the hunt's cost of 5.
            game.Server.World.SetAllianceOrders(game.Server.World.FindRole(API.Role.Name), 20);
            int held = Bag().Amount(ServerWorld.ALLIANCE_ORDER_ITEM);
            Assert.True(held >= 20, "orders held: " + held);

            // The bag as the client holds it, then half of it.
            MaterialInfoService bag = API.DataService.Get<MaterialInfoService>();
            // The donation panel reads the client's bag, so the client must hold the server's
            // count before it opens, or the slider starts from a stale amount.
            Assert.True(game.FramesUntil(() => bag.GetMaterialCardCount(ServerWorld.ALLIANCE_ORDER_ITEM) == held, 200));
            AllianceHomeTests.OpenFromHome(game, "Main/BtnContri");
            Assert.True(game.FramesUntil(() => Open(Donate + "/NumSlider"), 100), game.Tree("UICamera"));
            // Quoting the number matches the label's whole text, so 20 cannot match inside 200.
            Assert.Contains("\"" + held + "\"", game.Tree(Donate + "/CNumText"));
            UnityEngine.GameObject.Find(Donate + "/NumSlider").GetComponent<UnityEngine.UI.Slider>().value = 0.5f;
            // Integer halving: with 20 held the slider at 0.5 shows 10; with 21 the assertion
            // expects the panel to round down to 10 as well.
            int given = held / 2;
            Assert.Contains("\"" + given + "\"", game.Tree(Donate + "/CNumText"));
            game.Run("click " + Donate + "/sure");
            // The click reaches the server only after some frames, so the test polls the server's
            // alliance instead of asserting at once.
            Assert.True(game.FramesUntil(() => alliance.Orders == given, 100));
            Assert.Equal(held - given, Bag().Amount(ServerWorld.ALLIANCE_ORDER_ITEM));
            // The home's Contri label must show the role's contribution; the dump of Info becomes
            // the failure message.
            Assert.True(game.FramesUntil(() => game.Tree(AllianceHomeTests.Home + "/Main/Info/Contri").Contains("\"" + given + "\""), 100),
                game.Tree(AllianceHomeTests.Home + "/Main/Info"));
            // Then the rest, the whole of what is left at the slider's start.
            AllianceHomeTests.OpenFromHome(game, "Main/BtnContri");
            Assert.True(game.FramesUntil(() => Open(Donate + "/NumSlider"), 100), game.Tree("UICamera"));
            // Reopened, the slider starts at the whole bag, so its label reads what is left, 10 of
            // 20, and confirming gives all of it.
            Assert.Contains("\"" + (held - given) + "\"", game.Tree(Donate + "/CNumText"));
            game.Run("click " + Donate + "/sure");
            Assert.True(game.FramesUntil(() => alliance.Orders == held, 100));
            Assert.Equal(0, Bag().Amount(ServerWorld.ALLIANCE_ORDER_ITEM));
            // From here given stands for the whole treasury, from which the hunt's cost is
            // reckoned.
            given = held;

            // The hunts open in the third era.
            int era = game.Server.World.TrendEra;
            // Recorded before the change so the finally block restores it even when an assertion
            // inside fails.
            Era(3);
            try
            {
                AllianceHomeTests.OpenFromHome(game, "BtnTreasure");
                Assert.True(game.FramesUntil(() => game.Tree(Treasure + "/GPList/GPScroll").Contains("GuildFindTre_Name_1"), 100), game.Tree("UICamera"));
                // "[button]" without "disabled" means the first hunt's button is enabled, so the
                // click below is not ignored.
                Assert.True(game.FramesUntil(() => game.Tree(Treasure + "/GPList/GPScroll/Cell(Clone)[0]/BtnFun").Contains("BtnFun [button]"), 100), game.Tree(Treasure));
                game.Run("click " + Treasure + "/GPList/GPScroll/Cell(Clone)[0]/BtnFun");
                // The orders are spent first, then the hunt counted.
                Assert.True(game.FramesUntil(() => alliance.Orders == given - 5 && alliance.HuntsToday == 1, 100), game.Tree(Treasure));
                // Waiting until the panel is gone keeps it from lingering into the era change and
                // the dismissal.
                game.Run("click " + Treasure + "/UIFrame/btnClose");
                Assert.True(game.FramesUntil(() => !Open(Treasure), 60));
            }
            finally
            {
                Era(era);
            }
            AllianceHomeTests.Dismiss(game);
        }
    
        /// <summary>
        /// Builds the item container ask in the order the server reads it: 1, the order item's id,
        /// the amount, then an empty string. No answer is taken, so callers check the server's
        /// state instead.
        /// </summary>
        private static void UseOrders(OtherPlayer player, int amount)
        {
            VarStore use = VarStore.CreateVarStore();
            use.AddInt(1);
            use.AddString(ServerWorld.ALLIANCE_ORDER_ITEM);
            use.AddInt(amount);
            use.AddString(string.Empty);
            player.Custom(Civilization.GameLogic.Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ITEM_CONTAINER, use);
        }

        [Fact]
        public void NoDonationPastWhatTheBagHoldsNorOutsideAnAllianceAndNoHuntWithoutTheRight()
        {
            game.InGame();
            using (OtherPlayer leader = new OtherPlayer(game.Server, "funds-lead", "FundsLead"))
            using (OtherPlayer member = new OtherPlayer(game.Server, "funds-member", "FundsMember"))
            {
                // The member's server bag, which holds exactly the 20 orders set next.
                ServerHeroes bag = game.Server.World.HeroesOf(game.Server.World.FindRole(member.Name));
                game.Server.World.SetAllianceOrders(game.Server.World.FindRole(member.Name), 20);
                int held = bag.Amount(ServerWorld.ALLIANCE_ORDER_ITEM);
                Assert.Equal(20, held);
                // In no alliance, the orders stay in the bag.
                UseOrders(member, 1);
                // These three asks, each answered with 1 at index 3, leave the member in the
                // leader's alliance Treasury, which the donations below then reach.
                Assert.Equal(1, AllianceHomeTests.Ask(leader, 0, "Treasury", "TRE").GetInt(3));
                Assert.Equal(1, AllianceHomeTests.Ask(member, 3, "Treasury").GetInt(3));
                Assert.Equal(1, AllianceHomeTests.Ask(leader, 5, member.Name).GetInt(3));
                ServerAlliance alliance = game.Server.World.FindAlliance("Treasury");
                // More than the bag holds gives nothing; what it holds is given.
                UseOrders(member, held + 1);
                UseOrders(member, held);
                Assert.True(game.FramesUntil(() => alliance.Orders == held, 100), "orders " + alliance.Orders);
                Assert.Equal(0, bag.Amount(ServerWorld.ALLIANCE_ORDER_ITEM));

                // A member without the right to manage the buildings hunts nothing.
                member.Custom(Civilization.GameLogic.Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_FIND_GUILDTRE, Hunt(1));
                member.Custom(Civilization.GameLogic.Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_UPDATE_GUILDTRE_DATA, VarStore.CreateVarStore());
                VarStore data = member.TakeCustom(Civilization.GameLogic.Define.ServerMsgDefine.SERVER_CUSTOMMSG_GUILD_TRE_DATA);
                Assert.Equal(new[] { 0, held }, new[] { data.GetInt(4), data.GetInt(8) });
                // The leader hunts the first; then not the third, dearer than the orders left.
                leader.Custom(Civilization.GameLogic.Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_FIND_GUILDTRE, Hunt(1));
                // The count change answer reads 1, 1 and the orders left, which is 15 of 20
                // because the hunt costs 5.
                Assert.Equal(new[] { 1, 1, held - 5 }, Counts(leader.TakeCustom(Civilization.GameLogic.Define.ServerMsgDefine.SERVER_CUSTOMMSG_GUILD_TRE_DAYANDWEEK_COUNTCHANGE)));
                leader.Custom(Civilization.GameLogic.Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_FIND_GUILDTRE, Hunt(3));
                // The refused hunt sends no count change, so the data is asked for, and the
                // treasury is read from both the data and the server.
                leader.Custom(Civilization.GameLogic.Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_UPDATE_GUILDTRE_DATA, VarStore.CreateVarStore());
                Assert.Equal(held - 5, leader.TakeCustom(Civilization.GameLogic.Define.ServerMsgDefine.SERVER_CUSTOMMSG_GUILD_TRE_DATA).GetInt(8));
                Assert.Equal(held - 5, alliance.Orders);
                Assert.Equal(1, alliance.HuntsToday);
                // The leader's ask 12 closes the test; only its answer's kind is compared.
                Assert.Equal(new[] { 12, 1 }, new[] { AllianceHomeTests.Ask(leader, 12).GetInt(2), 1 });
            }
        }

        /// <summary>
        /// A hunt ask carries nothing but the hunt's id.
        /// </summary>
        private static VarStore Hunt(int id)
        {
            VarStore hunt = VarStore.CreateVarStore();
            hunt.AddInt(id);
            return hunt;
        }

        /// <summary>
        /// Indexes 2 to 4 of the count change answer, gathered into one array so a failure shows
        /// all three.
        /// </summary>
        private static int[] Counts(VarStore answer)
        {
            return new[] { answer.GetInt(2), answer.GetInt(3), answer.GetInt(4) };
        }
    }
}
