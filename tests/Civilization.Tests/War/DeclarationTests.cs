/*
 * Drives the forced declaration on a member's city against the game's server. Each test first
 * builds an alliance the role leads, with another player as a member, sets the role's alliance
 * orders on the server and moves the map onto the member's city. The declaration is then made
 * through the tile menu and the declaration panel, or by sending the map request directly. Each
 * outcome is checked in three places: the server's CityWarState for the city, the order count in
 * the client's bag, and the WorldBuildInfo the map holds for the tile. A finally block always
 * takes the role out of its alliance, so the next test in the shared game starts without one.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.War
{
    /// <summary>
    /// The forced declaration on a city of the role's alliance, from the city's tile menu through
    /// the declaration panel: it costs alliance orders from the declarer's bag, the server keeps it
    /// and the map shows the city declaring.
    /// </summary>
    [Collection("Game")]
    public class DeclarationTests
    {
        private const string Panel = "UICamera/CityDeclarePanel(Clone)";
        private const string Alliance = "Vanguard";
        /// <summary>
        /// The game shared by the "Game" collection, so tests in that collection run one after
        /// another on one world and see each other's leftovers.
        /// </summary>
        private readonly RunningGame game;

        public DeclarationTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// Sends a guild request for the role: the sub-command, then the value if one is given. Sub
        /// 0 also carries the value's first three characters, so it needs a value of at least three
        /// characters; "Vanguard" sends "Vanguard" and then "Van".
        /// </summary>
        private static void Guild(int sub, string value = null)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(sub);
            if (value != null)
                args.AddWideStr(value);
            if (sub == 0)
                args.AddWideStr(value.Substring(0, 3));
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, args);
        }

        /// <summary>
        /// The role leads an alliance that another player, whose main city stands on the map,
        /// has joined; the role's bag holds the orders given. Returns the member's city.
        /// </summary>
        private ServerWorld.WorldCity AllianceWithMember(OtherPlayer member, int orders)
        {
            // The member creates its role first and its reply is taken, so its main city is among
            // the server's world cities when it is looked up below.
            VarStore born = VarStore.CreateVarStore();
            born.AddInt(3);
            member.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_CREATE_ROLE, born);
            member.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_CREATE_ROLE);
            // The role must start outside any alliance; an alliance left over from an earlier test
            // fails here with its name in the message.
            Assert.True(string.IsNullOrEmpty(API.Role.GuildName), "the role is in " + API.Role.GuildName);
            Guild(0, Alliance);
            Assert.True(game.FramesUntil(() => API.Role.GuildName == Alliance, 100));
            VarStore apply = VarStore.CreateVarStore();
            apply.AddInt(3);
            apply.AddWideStr(Alliance);
            // The member's request names the alliance. The test waits for the member among the
            // server's applicants before sending the role's sub 5 request, after which the member
            // must show among the members.
            member.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, apply);
            ServerAlliance alliance = game.Server.World.FindAlliance(Alliance);
            Assert.True(game.FramesUntil(() => alliance.Applicants.Exists(r => r.Name == member.Name), 100));
            Guild(5, member.Name);
            Assert.True(game.FramesUntil(() => alliance.Members.Exists(r => r.Name == member.Name), 100));

            ServerRole role = game.Server.World.FindRole(RunningGame.RoleName);
            // The orders are set on the server directly, and the wait lasts until the client's bag
            // shows the same count, so later checks compare against the synced value.
            game.Server.World.SetAllianceOrders(role, orders);
            Assert.True(game.FramesUntil(() => Orders() == orders, 100));
            ServerWorld.WorldCity city = game.Server.World.WorldCities().Find(c => c.Owner.Name == member.Name);
            // The wait lasts until the tile's build info names the alliance, because the tile menu
            // and the map checks below read that info.
            WorldMapManager.Instance.OnWorldMapGotoPos(city.X, city.Y, true);
            Assert.True(game.FramesUntil(() =>
            {
                WorldBuildInfo build = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)city.X, (ushort)city.Y);
                return build != null && build.AllianceName == Alliance;
            }, 300));
            return city;
        }

        private int Orders()
        {
            // Reads the alliance order item from the client's material data, not from the server,
            // so it lags server changes until they sync; callers therefore wait on it with
            // FramesUntil.
            return API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(ServerWorld.ALLIANCE_ORDER_ITEM);
        }

        private void Dismiss()
        {
            // A tile menu left open is closed first, so the next test does not find it up.
            if (API.UIService.StateRunning<RedeployPanelService>())
                API.UIService.Close<RedeployPanelService>();
            // Returns early when the role is in no alliance, which lets this run after a test that
            // failed before the role joined one.
            if (string.IsNullOrEmpty(API.Role.GuildName))
                return;
            Guild(12);
            Assert.True(game.FramesUntil(() => string.IsNullOrEmpty(API.Role.GuildName), 100));
        }

        [Fact]
        public void TheMenuDeclaresOnAnAllianceCityForItsOrders()
        {
            WarMenu.MainCity(game);
            using (OtherPlayer member = new OtherPlayer(game.Server, "war-member", "WarMember"))
            try
            {
                // DECLARE_ORDER_COST + 1 leaves exactly one order once the declaration has been
                // paid.
                ServerWorld.WorldCity city = AllianceWithMember(member, ServerWorld.DECLARE_ORDER_COST + 1);
                ServerWorld.CityWarState war = game.Server.World.CityWar(city.X, city.Y);
                // Taken after the setup has synced, so the deduction is checked against the bag as
                // the client sees it.
                int orders = Orders();

                WarMenu.Open(game, city.X, city.Y);
                WarMenu.Press(game, "RedeployButton48");
                Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("CityDeclarePanel(Clone)"), 60), game.Tree("UICamera"));
                // The confirm is enabled here; for the cancel below the same button is checked as
                // disabled.
                Assert.Contains("sure [button]", game.Tree(Panel));
                game.Click(Panel + "/sure");

                Assert.True(game.FramesUntil(() => war.Declared(ServerWorld.Now()) && war.DeclaredBy == Alliance, 100));
                Assert.True(game.FramesUntil(() => Orders() == orders - ServerWorld.DECLARE_ORDER_COST, 100));
                Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("CityDeclarePanel(Clone)"), 60), game.Tree("UICamera"));
                // The map must show the tile as declaring, and its rest time must equal the
                // server's DeclareEnd.
                Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)city.X, (ushort)city.Y).DeclareType == WorldBuildInfo.DeclareTypeEnum.IsDeclaring, 100));
                Assert.Equal(war.DeclareEnd, WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)city.X, (ushort)city.Y).lDeclareRestTime);

                // The menu opened again offers the cancel, which the orders left do not pay for:
                // the panel's confirm stays off and the server keeps the declaration.
                WarMenu.Open(game, city.X, city.Y);
                WarMenu.Press(game, "RedeployButton49");
                Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("CityDeclarePanel(Clone)"), 60), game.Tree("UICamera"));
                Assert.Contains("Title \"UIRedeploy71\"", game.Tree(Panel));
                Assert.Contains("sure [button disabled]", game.Tree(Panel));
                game.Click(Panel + "/cancel");
                // The cancel is also sent as a direct request, so the server itself is checked to
                // keep the declaration, not only the disabled button. The twenty frames give it
                // time to answer.
                MapRequest(WorldSceneService.CS_SUB_MSG_FORCEFULLY_DECLARE_CANCEL, city.X, city.Y);
                game.Frames(20);
                Assert.True(war.Declared(ServerWorld.Now()));
                Assert.Equal(orders - ServerWorld.DECLARE_ORDER_COST, Orders());

                // DeclareEnd is set to 0 on the server so the declaration made here does not carry
                // into other tests.
                war.DeclareEnd = 0;
            }
            finally
            {
                // Runs even when an assertion fails, and runs before the member's session is
                // disposed at the end of the using block.
                Dismiss();
            }
        }

        /// <summary>
        /// A declaration takes its cost: one without the orders is refused, and a city outside
        /// the role's alliance cannot be declared on.
        /// </summary>
        [Fact]
        public void ADeclarationWithoutItsOrdersOrOnACityOutsideTheAllianceIsRefused()
        {
            ServerWorld.WorldCity own = WarMenu.MainCity(game);
            using (OtherPlayer member = new OtherPlayer(game.Server, "war-rival", "WarRival"))
            try
            {
                // Zero orders, so the first declaration lacks its cost.
                ServerWorld.WorldCity city = AllianceWithMember(member, 0);
                ServerWorld.CityWarState war = game.Server.World.CityWar(city.X, city.Y);
                Assert.True(Orders() < ServerWorld.DECLARE_ORDER_COST);

                // The request goes straight to the server with no panel, so only the server's
                // checks can refuse it. The twenty frames give it time to answer before the
                // negative check.
                MapRequest(WorldSceneService.CS_SUB_MSG_FORCEFULLY_DECLARE, city.X, city.Y);
                game.Frames(20);
                Assert.False(war.Declared(ServerWorld.Now()));

                // The member leaves: its city is no longer the alliance's.
                VarStore quit = VarStore.CreateVarStore();
                // The member's sub 10 request; the wait below confirms the member has left the
                // server's member list.
                quit.AddInt(10);
                member.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, quit);
                Assert.True(game.FramesUntil(() => !game.Server.World.FindAlliance(Alliance).Members.Exists(r => r.Name == member.Name), 100));
                // Exactly the cost is given now, so this second refusal cannot come from the
                // orders and must come from the city no longer being the alliance's.
                game.Server.World.SetAllianceOrders(game.Server.World.FindRole(RunningGame.RoleName), ServerWorld.DECLARE_ORDER_COST);
                Assert.True(game.FramesUntil(() => Orders() == ServerWorld.DECLARE_ORDER_COST, 100));
                MapRequest(WorldSceneService.CS_SUB_MSG_FORCEFULLY_DECLARE, city.X, city.Y);
                game.Frames(20);
                Assert.False(war.Declared(ServerWorld.Now()));

                // The role's own city, with the orders at hand, is declared on.
                int orders = Orders();
                ServerWorld.CityWarState ownWar = game.Server.World.CityWar(own.X, own.Y);
                // The same request on the role's own city succeeds and takes exactly the cost:
                // orders goes from DECLARE_ORDER_COST to 0.
                MapRequest(WorldSceneService.CS_SUB_MSG_FORCEFULLY_DECLARE, own.X, own.Y);
                Assert.True(game.FramesUntil(() => ownWar.Declared(ServerWorld.Now()), 50));
                Assert.True(game.FramesUntil(() => Orders() == orders - ServerWorld.DECLARE_ORDER_COST, 50));
                ownWar.DeclareEnd = 0;
            }
            finally
            {
                Dismiss();
            }
        }

        /// <summary>
        /// Sends a map request: the sub-command, then the tile's x and y, in that order.
        /// </summary>
        private static void MapRequest(int sub, int x, int y)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(sub);
            args.AddInt(x);
            args.AddInt(y);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, args);
        }
    }
}
