using Civilization.GameLogic;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.War
{
    /// <summary>
    /// A singularity site the world lays on the map: a tap on it opens its panel, which shows the
    /// study state the server holds for the site, and whose study button opens the army picker.
    /// </summary>
    [Collection("Game")]
    public class SingularityTests
    {
        private const string Panel = "UICamera/SingularityPanel(Clone)";
        private readonly RunningGame game;

        public SingularityTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void ATapOnASingularitySiteShowsItsStudyFromTheServer()
        {
            ServerWorld.WorldCity city = WarMenu.MainCity(game);
            ServerWorld.WorldSingularity site = game.Server.World.Singularities.Find(s => s.X == city.X - 8 && s.Y == city.Y + 8)
                ?? game.Server.World.LaySingularity(city.X - 8, city.Y + 8, 1, 1);
            site.Study = 250;
            WorldMapManager.Instance.OnWorldMapGotoPos(site.X, site.Y, true);
            Assert.True(game.FramesUntil(() =>
            {
                WorldBuildInfo build = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)site.X, (ushort)site.Y);
                return build != null && build.CityType == CityType.CONF_CITY_TYPE_PERSONAL_SINGULARITY;
            }, 300));

            World.TileMenuTests.TapTile(site.X, site.Y);
            Assert.True(game.FramesUntil(() => game.Tree(Panel).Contains("Name \"Singularity_Name_1\""), 100), game.Tree("UICamera"));
            SingularityDataService.SingularityInfo info = null;
            Assert.True(game.FramesUntil(() => (info = API.DataService.Get<SingularityDataService>().GetSingularityInfo(site.X, site.Y)) != null && info.curStudyValue == 250, 100));
            Assert.Equal(1000f, info.maxStudyValue);
            Assert.Equal(25, info.studyPercent);
            Assert.Equal(5, info.maxPeople);
            Assert.DoesNotContain("RedeployPanel(Clone)", game.Tree("UICamera"));

            // The study goes on in the army picker, whose march is the world's.
            game.Click(Panel + "/Area/StudyBtn");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("ChooseArmyPanel(Clone)") && !game.Tree("UICamera").Contains("SingularityPanel(Clone)"), 60), game.Tree("UICamera"));
            game.Click("UICamera/ChooseArmyPanel(Clone)/UI/BtnClose");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("ChooseArmyPanel(Clone)") && game.Tree("UICamera/MainPanel(Clone)").Contains("RightBottomPart"), 60), game.Tree("UICamera"));
        }
    }
}
