/*
 * Starts a city war on the game server between an alliance the role founds and one founded by
 * another player, then reads the HUD's war bar from the MainPanel scene tree. Scores are checked
 * both on screen and inside RuinsBattleDataService, whose private fields are read by reflection.
 * Damage to the enemy city must raise only the own side's score, and ending the war must take the
 * bar away. The finally block makes both players leave their alliances, since the role must start
 * out with none.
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
    /// A city war between the role's alliance and another: the world's HUD shows the war bar with
    /// each side's score, which rises as the enemy's city takes damage, and a tap on the own score
    /// brings the map to the own city.
    /// </summary>
    [Collection("Game")]
    public class CityWarBarTests
    {
        private const string Alliance = "Legion";
        private const string Enemy = "Horde";
        private readonly RunningGame game;

        public CityWarBarTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// Builds guild args from the sub-command followed, when a name is given, by the name and
        /// its first three characters as the short name; a name shorter than three characters makes
        /// Substring throw. A null name sends the sub-command alone, as leaving does.
        /// </summary>
        private static VarStore Guild(int sub, string name)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(sub);
            if (name != null)
            {
                args.AddWideStr(name);
                args.AddWideStr(name.Substring(0, 3));
            }
            return args;
        }

        /// <summary>
        /// The HUD dump from the CityWarGo node onward, or empty when that node is missing.
        /// Everything after that node in the dump counts as part of it.
        /// </summary>
        private string Bar
        {
            get
            {
                string hud = game.Tree("UICamera/MainPanel(Clone)");
                int at = hud.IndexOf("CityWarGo");
                return at < 0 ? string.Empty : hud.Substring(at);
            }
        }

        /// <summary>The two sides and their scores as the client's ruins battle data holds them.</summary>
        private static object[] Scores()
        {
            // Field order is own name, own score, other name, other score. A field that is not
            // found makes GetField return null, and the GetValue call then throws.
            RuinsBattleDataService data = API.DataService.Get<RuinsBattleDataService>();
            System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            System.Type type = typeof(RuinsBattleDataService);
            return new object[] { type.GetField("myName", flags).GetValue(data), type.GetField("myNum", flags).GetValue(data), type.GetField("otherName", flags).GetValue(data), type.GetField("otherNum", flags).GetValue(data) };
        }

        [Fact]
        public void TheHudShowsTheCityWarAndItsScores()
        {
            ServerWorld.WorldCity own = WarMenu.MainCity(game);
            using (OtherPlayer foe = new OtherPlayer(game.Server, "war-foe", "WarFoe"))
            try
            {
                VarStore born = VarStore.CreateVarStore();
                born.AddInt(3);
                foe.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_CREATE_ROLE, born);
                foe.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_CREATE_ROLE);
                foe.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, Guild(0, Enemy));
                // The enemy alliance must exist on the server before the role founds its own.
                Assert.True(game.FramesUntil(() => game.Server.World.FindAlliance(Enemy) != null, 100));
                Assert.True(string.IsNullOrEmpty(API.Role.GuildName), "the role is in " + API.Role.GuildName);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, Guild(0, Alliance));
                Assert.True(game.FramesUntil(() => API.Role.GuildName == Alliance, 100));
                ServerWorld.WorldCity city = game.Server.World.WorldCities().Find(c => c.Owner.Name == foe.Name);
                ServerWorld.CityWarState enemyCity = game.Server.World.CityWar(city.X, city.Y);
                // The city is reset to full CITY_DURABILITY before it is damaged, and the same
                // reset after the war hands it back at full.
                enemyCity.Durability = ServerWorld.CITY_DURABILITY;
                // Text1 is absent from the bar until a war starts.
                Assert.DoesNotContain("Text1", Bar);

                ServerWorld.CityWarMatch match = game.Server.World.StartCityWar(Alliance, own.X, own.Y, Enemy, city.X, city.Y);
                Assert.True(game.FramesUntil(() => Bar.Contains("Text1"), 100), game.Tree("UICamera/MainPanel(Clone)"));
                Assert.Equal(RuinsBattleDataService.CityWar.Fight, API.DataService.Get<RuinsBattleDataService>().mCityWar);
                // Both sides start at 0, own side first.
                Assert.Equal(new object[] { Alliance, 0, Enemy, 0 }, Scores());
                Assert.Contains("Text1 [button] \"AllianceActivityPanel009\"", Bar);

                // Dealing 1500 damage to the enemy's city shows on the client as the own score of
                // 1500 and on the server as side 0's score, while the enemy's score stays at 0.
                Assert.True(game.Server.World.DamageCity(city.X, city.Y, 1500));
                Assert.True(game.FramesUntil(() => (int)Scores()[1] == 1500, 100));
                Assert.Equal(0, Scores()[3]);
                Assert.Equal(1500, game.Server.World.CityWarScore(match, 0));

                game.Server.World.EndCityWar(match);
                // Bar is the failure message, showing whatever remained.
                Assert.True(game.FramesUntil(() => !Bar.Contains("Text1"), 100), Bar);
                enemyCity.Durability = ServerWorld.CITY_DURABILITY;
            }
            finally
            {
                // Both sides leave with sub-command 12. The role sends it only if still in an
                // alliance, and the test then waits until the client shows no guild name.
                foe.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, Guild(12, null));
                if (!string.IsNullOrEmpty(API.Role.GuildName))
                    Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, Guild(12, null));
                Assert.True(game.FramesUntil(() => string.IsNullOrEmpty(API.Role.GuildName), 100));
            }
        }
    }
}
