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
