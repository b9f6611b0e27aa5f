using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using Civilization.Tests.World;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.WorldMap
{
    /// <summary>
    /// The main city moved to another tile: the move's dialog confirmed, the server's city record
    /// and the client's main city follow it; a tile another city stands on takes no city.
    /// </summary>
    [Collection("Game")]
    public class CityMoveTests
    {
        private const string Tips = "UICamera/CommonTpsPanel(Clone)/Root/";
        private readonly RunningGame game;

        public CityMoveTests(RunningGame game)
        {
            this.game = game;
        }

        private ServerWorld.WorldCity MainCity()
        {
            return game.Server.World.WorldCities().Find(c => c.Owner.Name == RunningGame.RoleName && c.Main);
        }

        /// <summary>The move of the main city to the tile, confirmed in its dialog.</summary>
        private void MoveTo(int x, int y)
        {
            API.DataService.Get<CityConvertService>().ImmediatelyMoveCity(x, y, false);
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("CommonTpsPanel(Clone)"), 50), game.Tree("UICamera"));
            game.Click(Tips + "Sure");
        }

        [Fact]
        public void AConfirmedMoveTakesTheMainCityToTheTile()
        {
            WorldSceneTests.ToWorld(game);
            ServerWorld.WorldCity city = MainCity();
            int x = city.X, y = city.Y + 9;
            while (!game.Server.World.TileFreeForCity(x, y, city.Uid))
                x += ServerWorld.CITY_SPACING;
            int moves = API.Role.MigrateCount;

            MoveTo(x, y);
            Assert.True(game.FramesUntil(() => API.Role.MainCityPos == new IntVector2(x, y), 100), API.Role.MainCityPos.ToString());
            Assert.Equal(new[] { x, y }, new[] { MainCity().X, MainCity().Y });
            Assert.Equal(city.Uid, MainCity().Uid);
            Assert.Equal(new IntVector2(x, y), new IntVector2(API.DataService.Get<CityInfoService>().MainCity.nPosX, API.DataService.Get<CityInfoService>().MainCity.nPosY));
            Assert.True(game.FramesUntil(() => API.Role.MigrateCount == moves + 1, 50));
            Send(CityConvertService.C2S_CONVERTCITY_MSG.CS_SUB_MSG_MAIN_MIGRATION_PAY, city.X, city.Y);
            Assert.True(game.FramesUntil(() => API.Role.MainCityPos == new IntVector2(city.X, city.Y), 100));
        }

        /// <summary>
        /// The city list, opened as the HUD opens it, lists the role's two cities; the other
        /// city's set-main button, confirmed, makes it the main city on the server and in the
        /// client, and the old main city a branch city.
        /// </summary>
        [Fact]
        public void TheCityListMakesAnotherCityTheMainCity()
        {
            WorldSceneTests.ToWorld(game);
            ServerWorld.WorldCity main = MainCity();
            int x = main.X, y = main.Y - 6;
            while (!game.Server.World.TileFreeForCity(x, y, null))
                x += ServerWorld.CITY_SPACING;
            string uid = game.Server.World.GiveCity(main.Owner, "Outpost", x, y);
            Assert.True(game.FramesUntil(() => API.DataService.Get<CityInfoService>().CityList.Exists(c => c.strUID == uid), 100));

            API.UIService.Open<CityPanleService>();
            string list = "UICamera/CityPanle(Clone)/VerticalScrollRect";
            Assert.True(game.FramesUntil(() => game.Tree(list).Contains("\"Outpost\""), 100), game.Tree("UICamera/CityPanle(Clone)"));
            int row = API.DataService.Get<CityInfoService>().CityList.FindIndex(c => c.strUID == uid);
            game.Click(list + "/Cell(Clone)[" + row + "]/SetMainCity");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("CommonTpsPanel(Clone)"), 50), game.Tree("UICamera"));
            game.Click(Tips + "Sure");

            Assert.True(game.FramesUntil(() => API.Role.MainCityUID == uid, 100), API.Role.MainCityUID);
            Assert.Equal(uid, MainCity().Uid);
            Assert.False(game.Server.World.WorldCities().Find(c => c.Uid == main.Uid).Main);
            Assert.Equal(new IntVector2(x, y), API.Role.MainCityPos);
            API.UIService.Close<CityPanleService>();
            Send(CityConvertService.C2S_CONVERTCITY_MSG.CS_SUB_MSG_MAIN_MIGRATION, main.Uid);
            Assert.True(game.FramesUntil(() => API.Role.MainCityUID == main.Uid, 100));
        }

        /// <summary>A city move sent as the city service sends it.</summary>
        private static void Send(CityConvertService.C2S_CONVERTCITY_MSG sub, params object[] values)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt((int)sub);
            foreach (object value in values)
            {
                if (value is int)
                    args.AddInt((int)value);
                else
                    args.AddString((string)value);
            }
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CITY_MIGRATION, args);
        }

        /// <summary>
        /// A move onto another role's city, or next to it, leaves the main city where it stands.
        /// </summary>
        [Fact]
        public void NoMoveTakesTheMainCityOntoAnotherCity()
        {
            WorldSceneTests.ToWorld(game);
            using (OtherPlayer other = new OtherPlayer(game.Server, "move-beta", "MoveBeta"))
            {
                VarStore born = VarStore.CreateVarStore();
                born.AddInt(1);
                born.AddInt(game.Server.World.Provinces[0].Id);
                other.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_CREATE_ROLE, born);
                other.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_CREATE_ROLE);
                ServerWorld.WorldCity occupied = game.Server.World.WorldCities().Find(c => c.Owner.Name == "MoveBeta");
                ServerWorld.WorldCity city = MainCity();
                IntVector2 before = API.Role.MainCityPos;

                MoveTo(occupied.X, occupied.Y);
                MoveTo(occupied.X + 1, occupied.Y - 2);
                game.Frames(20);
                Assert.Equal(new[] { city.X, city.Y }, new[] { MainCity().X, MainCity().Y });
                Assert.Equal(before, API.Role.MainCityPos);
            }
        }
    }
}
