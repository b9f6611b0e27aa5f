using Civilization.GameLogic;
using Civilization.GameLogic.Manager;
using Civilization.Tests.Support;
using Civilization.Tests.World;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.WorldMap
{
    /// <summary>
    /// A role whose main city is lost, and which still holds a branch city, chooses a province again on the province map, and its main city stands there.
    /// </summary>
    [Collection("Game")]
    public class RebornTests
    {
        private readonly RunningGame game;

        public RebornTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void ALostMainCityIsSetDownAgainInTheProvinceChosen()
        {
            WorldSceneTests.ToWorld(game);
            ServerRole role = game.Server.World.FindRole(RunningGame.RoleName);
            IntVector2 city = API.Role.MainCityPos;
            int x = city.x;
            while (!game.Server.World.TileFreeForCity(x, city.y + 24, null))
                x += ServerWorld.CITY_SPACING;
            Assert.NotNull(game.Server.World.GiveCity(role, "Outpost", x, city.y + 24));

            // The city is lost for a region to be chosen again (as 123/7 asks): the city list
            // shows the branch city, and the province map opens.
            Assert.True(game.Server.World.LoseMainCity(role, RolePropertyManager.LostCityReasonType.LOST_REASON_SELECT_BORN));
            Assert.True(game.FramesUntil(() => RunningGame.Scene == SceneManager.SceneType.CreatScene, 300), game.Tree("UICamera"));
            Assert.False(API.Role.IsMainCityExist);
            game.ChooseStartRegion();

            Assert.True(game.FramesUntil(() => RunningGame.Scene == SceneManager.SceneType.MainScene && API.Role.IsMainCityExist, 300), game.Tree("UICamera"));
            ServerWorld.WorldCity main = game.Server.World.WorldCities().Find(c => c.Owner == role && c.Main);
            Assert.NotNull(main);
            Assert.Contains(role, role.Province.Cities);
            game.InGame();
        }
    }
}
