using Civilization.GameLogic;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.World
{
    /// <summary>
    /// The world scene the game enters after login: the map comes up around the role's main city
    /// and shows what the server answers for the tiles there.
    /// </summary>
    [Collection("Game")]
    public class WorldSceneTests
    {
        private readonly RunningGame game;

        public WorldSceneTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// In the game, and on the world map: from the main city the HUD's city button leads back
        /// out to the world.
        /// </summary>
        public static void ToWorld(RunningGame game)
        {
            game.InGame();
            if (RunningGame.Scene == SceneManager.SceneType.MainCityScene)
            {
                game.FramesUntil(() => game.Tree("UICamera/MainPanel(Clone)").Contains("CityButton"), 200);
                game.Run("click UICamera/MainPanel(Clone)/RightBottomPart/CityButton");
            }
            Assert.True(game.FramesUntil(() => RunningGame.Scene == SceneManager.SceneType.MainScene && game.Tree("UICamera").Contains("\n  MainPanel(Clone)"), 300), game.Tree("UICamera"));
        }

        [Fact]
        public void TheMapAroundTheMainCityShowsTheServersCity()
        {
            ToWorld(game);
            ServerWorld.WorldCity city = game.Server.World.WorldCities().Find(c => c.Owner.Name == RunningGame.RoleName && c.Main);
            Assert.NotNull(city);
            Assert.True(new IntVector2(city.X, city.Y) == API.Role.MainCityPos, API.Role.Name + " at " + API.Role.MainCityPos + "; " + string.Join(", ", game.Server.World.WorldCities().ConvertAll(c => c.Owner.Name + "@" + c.X + "," + c.Y)));

            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)city.X, (ushort)city.Y) != null, 200));
            WorldBuildInfo build = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)city.X, (ushort)city.Y);
            Assert.Equal(city.Name, build.Name);
            Assert.Equal(RunningGame.RoleName, build.PlayerName);
            Assert.Equal(WorldBuildInfo.eCitySort.MainCity, build.CitySort);
            Assert.Contains("WorldScenePanel(Clone)", game.Tree("UICamera"));
            Assert.DoesNotContain("FileName=EraRegion", game.Log);
            // The regions' passing rules and styles load from their tables.
            Assert.DoesNotContain("FileName=RegionThrough", game.Log);
            Assert.DoesNotContain("RegionStyleHas Exist", game.Log);
        }
    

        /// <summary>
        /// A world scene left for login while it still loads builds no map and opens no HUD over
        /// the login panel once its load has come.
        /// </summary>
        [Fact]
        public void LeftWhileLoadingTheWorldOpensNoHudOverTheLogin()
        {
            game.AtLogin();
            game.EnterGame();
            Assert.DoesNotContain("\n  MainPanel(Clone)", game.Tree("UICamera"));
            game.AtLogin();

            game.Frames(150);
            string tree = game.Tree("UICamera");
            Assert.Contains("LoginPanel(Clone)", tree);
            Assert.DoesNotContain("\n  MainPanel(Clone)", tree);
        }
    }
}
