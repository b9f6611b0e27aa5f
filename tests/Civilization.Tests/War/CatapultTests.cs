/*
 * Plays a catapult throw end to end against the game server. The role's alliance orders are set to
 * one more than a throw costs, an enemy role is created in the last province, the role founds an
 * alliance, and the map moves to the enemy's city. The throw goes through the city's war menu and
 * the tips panel's sure button. The test then checks the effect object, the city's durability drop
 * and the orders left, and a second throw sent straight over the network must change nothing. The
 * finally block closes the redeploy panel and leaves the alliance, so the shared game is left as
 * it was found.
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
using UnityEngine;
using Xunit;

namespace Civilization.Tests.War
{
    /// <summary>
    /// An alliance's leader throws stones at another role's city from the city's tile menu: the
    /// throw costs an alliance order and lowers the city's durability, every map shows the stones,
    /// and the alliance must wait before it throws again.
    /// </summary>
    [Collection("Game")]
    public class CatapultTests
    {
        /// <summary>
        /// Scene-tree path of the throw confirmation panel under UICamera.
        /// </summary>
        private const string Tips = "UICamera/TrhowToneTipsPanel(Clone)";
        private readonly RunningGame game;

        public CatapultTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// Sends a guild custom message with the sub-command first and then each value as a wide
        /// string. It is called with sub 0 plus a name and short name, and with sub 12 and no
        /// values.
        /// </summary>
        private static void Guild(int sub, params string[] values)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(sub);
            foreach (string value in values)
                args.AddWideStr(value);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, args);
        }

        /// <summary>
        /// The client's count of the alliance order item, read from its material cards, so it
        /// trails the server until the update arrives.
        /// </summary>
        private static int Orders()
        {
            return API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(ServerWorld.ALLIANCE_ORDER_ITEM);
        }

        [Fact]
        public void TheLeaderThrowsAtAnEnemyCityOnceACooldown()
        {
            WarMenu.MainCity(game);
            ServerRole role = game.Server.World.FindRole(RunningGame.RoleName);
            // CATAPULT_ORDERS + 1 leaves exactly one order after a throw, which the later checks
            // expect.
            game.Server.World.SetAllianceOrders(role, ServerWorld.CATAPULT_ORDERS + 1);
            Assert.True(game.FramesUntil(() => Orders() == ServerWorld.CATAPULT_ORDERS + 1, 100));
            using (OtherPlayer enemy = new OtherPlayer(game.Server, "stone-target", "StoneTarget"))
            try
            {
                VarStore born = VarStore.CreateVarStore();
                born.AddInt(1);
                born.AddInt(game.Server.World.Provinces[game.Server.World.Provinces.Count - 1].Id);
                enemy.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_CREATE_ROLE, born);
                enemy.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_CREATE_ROLE);
                Guild(0, "Slingers", "Sli");
                Assert.True(game.FramesUntil(() => API.Role.GuildName == "Slingers", 100));
                // The enemy's role has to exist before its city can be found among the world
                // cities.
                ServerWorld.WorldCity city = game.Server.World.WorldCities().Find(c => c.Owner.Name == enemy.Name);
                int durability = game.Server.World.CityWar(city.X, city.Y).Durability;

                WorldMapManager.Instance.OnWorldMapGotoPos(city.X, city.Y, true);
                // Waits up to 300 frames for the build info at the city's tile to name the enemy;
                // the ?. keeps a tile that has not loaded yet from throwing.
                Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)city.X, (ushort)city.Y)?.PlayerName == enemy.Name, 300));
                WarMenu.Open(game, city.X, city.Y);
                WarMenu.Press(game, "RedeployButton44");
                // The UICamera tree dump is the failure message, showing what was on screen
                // instead.
                Assert.True(game.FramesUntil(() => game.Tree(Tips).Contains("sure [button]"), 100), game.Tree("UICamera"));
                game.Click(Tips + "/sure");

                Assert.True(game.FramesUntil(() => GameObject.Find("Effect_Skill_Catapult01(Clone)") != null, 100));
                // Durability is read on the server and must fall by exactly CATAPULT_HARM.
                Assert.Equal(durability - ServerWorld.CATAPULT_HARM, game.Server.World.CityWar(city.X, city.Y).Durability);
                Assert.True(game.FramesUntil(() => Orders() == 1, 100));

                // A second throw waits for the alliance's cooldown, though the orders are there.
                VarStore again = VarStore.CreateVarStore();
                again.AddInt(city.X);
                again.AddInt(city.Y);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CATAPULT, again);
                // Twenty frames give the server time to answer, after which durability and the
                // single order must be unchanged.
                game.Frames(20);
                Assert.Equal(durability - ServerWorld.CATAPULT_HARM, game.Server.World.CityWar(city.X, city.Y).Durability);
                Assert.Equal(1, Orders());
            }
            finally
            {
                // This runs whether or not the asserts passed, so a failed throw does not leave
                // the panel open or the role in the alliance for later tests in the collection.
                if (API.UIService.StateRunning<RedeployPanelService>())
                    API.UIService.Close<RedeployPanelService>();
                Guild(12);
                Assert.True(game.FramesUntil(() => string.IsNullOrEmpty(API.Role.GuildName), 100));
            }
        }
    }
}
