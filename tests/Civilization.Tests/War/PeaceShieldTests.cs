/*
 * Covers the peace shield over cities and their durability, checked on the server's CityWarState
 * and on the client's WorldBuildInfo for the tile. The tests drive the shield through the tile
 * menu and its tip panels, or by direct map requests. They set the server's shield, cooldown and
 * durability fields directly to start from a known state, and put back what they change. One test
 * sends the role's army against another player's city and waits for the lowered durability to show
 * on the menu's slider.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.War
{
    /// <summary>
    /// The peace shield over the role's main city, raised and taken down from the city's tile menu,
    /// and the city's durability, which the server holds and which falls in war unless the city is
    /// shielded.
    /// </summary>
    [Collection("Game")]
    public class PeaceShieldTests
    {
        private const string Tips = "UICamera/AvoidWarTpsPanel(Clone)";
        private readonly RunningGame game;

        public PeaceShieldTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// Reads the client's build info for the city's tile; callers wait for the tile to be
        /// loaded before using it.
        /// </summary>
        private static WorldBuildInfo Build(ServerWorld.WorldCity city)
        {
            return WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)city.X, (ushort)city.Y);
        }

        [Fact]
        public void TheMenuRaisesTheShieldOverTheMainCityAndTakesItDown()
        {
            ServerWorld.WorldCity city = WarMenu.MainCity(game);
            ServerWorld.CityWarState war = game.Server.World.CityWar(city.X, city.Y);
            // The cooldown is cleared so raising the shield is allowed even after an earlier test
            // took one down.
            war.ShieldCooldownEnd = 0;
            WarMenu.Open(game, city.X, city.Y);
            // The tile must not start under a manual shield, so the change below can be told
            // apart.
            Assert.NotEqual(WorldBuildInfo.AvoidWarState.AVOID_WAR_MANUAL, Build(city).AvoidState);

            WarMenu.Press(game, "RedeployButton25");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("AvoidWarTpsPanel(Clone)"), 60), game.Tree("UICamera"));
            Assert.Contains("Title \"CityAvoidTitle\"", game.Tree(Tips));
            game.Click(Tips + "/Root/Layout/Sure");

            Assert.True(game.FramesUntil(() => Build(city).AvoidState == WorldBuildInfo.AvoidWarState.AVOID_WAR_MANUAL, 100));
            Assert.DoesNotContain("AvoidWarTpsPanel(Clone)", game.Tree("UICamera"));
            Assert.True(war.Shielded(ServerWorld.Now()));
            // The map's shield time must equal the server's ShieldEnd.
            Assert.Equal(war.ShieldEnd, Build(city).AvoidWarTime);
            Assert.True(Build(city).CantThroughWhenProtect());

            // Behind the shield the city takes no damage.
            Assert.False(game.Server.World.DamageCity(city.X, city.Y, 100));
            Assert.Equal(ServerWorld.CITY_DURABILITY, war.Durability);

            // The menu opened again offers to take the shield down.
            WarMenu.Open(game, city.X, city.Y);
            WarMenu.Press(game, "RedeployButton26");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("CommonTpsPanel(Clone)"), 60), game.Tree("UICamera"));
            game.Click("UICamera/CommonTpsPanel(Clone)/Root/Sure");
            Assert.True(game.FramesUntil(() => Build(city).AvoidState == WorldBuildInfo.AvoidWarState.AVOID_WAR_NULL, 100), game.Tree("UICamera"));
            Assert.False(war.Shielded(ServerWorld.Now()));
            // Taking the shield down starts a cooldown that ends after the server's current time.
            Assert.True(war.ShieldCooldownEnd > ServerWorld.Now());
        }

        /// <summary>
        /// A city's durability falls in war: an army marches from the city's menu on the city of a
        /// role with no army to defend it, wins, and the menu over the city shows the durability
        /// the server then holds.
        /// </summary>
        [Fact]
        public void AMarchThatWinsLowersTheCitysDurabilityAndTheMenuShowsIt()
        {
            March.MarchTests.ArmyAtHome(game);
            using (OtherPlayer target = new OtherPlayer(game.Server, "war-target", "WarTarget"))
            {
                // The target's city may already exist from an earlier test in the shared game, so
                // its role is created only when the city is not found.
                ServerWorld.WorldCity city = game.Server.World.WorldCities().Find(c => c.Owner.Name == target.Name);
                if (city == null)
                {
                    VarStore born = VarStore.CreateVarStore();
                    born.AddInt(3);
                    target.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_CREATE_ROLE, born);
                    target.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_CREATE_ROLE);
                    city = game.Server.World.WorldCities().Find(c => c.Owner.Name == target.Name);
                }
                // Asks for the area around the city so the client gets its tile; the wait gives up
                // after 200 frames.
                WorldMapManager.Instance.QueryRangInfo(city.X, city.Y, true);
                Assert.True(game.FramesUntil(() => Build(city) != null, 200));
                ServerWorld.CityWarState war = game.Server.World.CityWar(city.X, city.Y);
                // No shield and full durability on the server, so the win must lower the
                // durability from CITY_DURABILITY.
                war.ShieldEnd = 0;
                war.Durability = ServerWorld.CITY_DURABILITY;
                March.MarchTests.MarchOn(game, city);

                // The long waits cover the march out and its return; the second wait also ensures
                // no march is left before the menu is read.
                Assert.True(game.FramesUntil(() => war.Durability < ServerWorld.CITY_DURABILITY, 2400), "durability " + war.Durability);
                Assert.True(game.FramesUntil(() => game.Server.World.Marches.Count == 0, 2400));
                WarMenu.Open(game, city.X, city.Y);
                // The slider shows durability as a fraction of CITY_DURABILITY, printed with the
                // invariant culture; 900 of 1000 would read "0.9".
                string slider = "durability [slider " + ((float)war.Durability / ServerWorld.CITY_DURABILITY).ToString(System.Globalization.CultureInfo.InvariantCulture) + " of 0..1]";
                Assert.True(game.FramesUntil(() => game.Tree(WarMenu.Menu).Contains(slider), 100), game.Tree(WarMenu.Menu));
                API.UIService.Close<RedeployPanelService>();
                // Durability is restored to full on the server for later tests.
                war.Durability = ServerWorld.CITY_DURABILITY;
            }
        }

        /// <summary>
        /// A shield goes up only over an own city that has none and whose cooldown is over.
        /// </summary>
        [Fact]
        public void AShieldIsRefusedInItsCooldownAndOverAnotherTile()
        {
            ServerWorld.WorldCity city = WarMenu.MainCity(game);
            ServerWorld.CityWarState war = game.Server.World.CityWar(city.X, city.Y);
            // Starts with no shield and a cooldown ending 60 past the server's current time, so
            // both requests below must be refused.
            war.Shield = WorldBuildInfo.AvoidWarState.AVOID_WAR_NULL;
            war.ShieldEnd = 0;
            war.ShieldCooldownEnd = ServerWorld.Now() + 60;

            MapRequest(WorldSceneService.CS_SUB_MSG_INIT_AVOID_WAR, city.X, city.Y);
            // A tile three over in both x and y must not take the role's shield either.
            MapRequest(WorldSceneService.CS_SUB_MSG_INIT_AVOID_WAR, city.X + 3, city.Y + 3);
            game.Frames(20);
            Assert.False(war.Shielded(ServerWorld.Now()));
            Assert.False(game.Server.World.CityWar(city.X + 3, city.Y + 3).Shielded(ServerWorld.Now()));

            war.ShieldCooldownEnd = 0;
            MapRequest(WorldSceneService.CS_SUB_MSG_INIT_AVOID_WAR, city.X, city.Y);
            Assert.True(game.FramesUntil(() => war.Shielded(ServerWorld.Now()), 50));
            // A second raise while the shield is up must leave its end unchanged.
            long end = war.ShieldEnd;
            MapRequest(WorldSceneService.CS_SUB_MSG_INIT_AVOID_WAR, city.X, city.Y);
            game.Frames(20);
            Assert.Equal(end, war.ShieldEnd);
            MapRequest(WorldSceneService.CS_SUB_MSG_CANCEL_INIT_AVOID_WAR, city.X, city.Y);
            // The cancel must clear both the server's shield and the map's state.
            Assert.True(game.FramesUntil(() => !war.Shielded(ServerWorld.Now()) && Build(city).AvoidState == WorldBuildInfo.AvoidWarState.AVOID_WAR_NULL, 50));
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
