using Civilization.GameLogic;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Tests.March;
using Civilization.Tests.Support;
using Civilization.Tests.World;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.War
{
    /// <summary>
    /// The singularity site the world lays in the role's province, beside its city: on the map
    /// around the main city, a tap on it opens its panel, which shows the study state the server
    /// holds for the site, and whose study button opens the army picker for the study.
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
        public void TheProvincesSiteIsTappedOnTheMapAndItsStudyAsksForAnExplorersArmy()
        {
            MarchTests.ArmyAtHome(game);
            ServerProvince province = MarchTests.Role(game).Province;
            ServerWorld.WorldSingularity site = game.Server.World.Singularities.Find(s => s.X == province.CenterX + ServerWorld.SINGULARITY_OFFSET_X && s.Y == province.CenterY + ServerWorld.SINGULARITY_OFFSET_Y);
            Assert.NotNull(site);
            // Into the city and out again: the map's view comes centred on the main city, and
            // the site is among the tiles it shows.
            game.Run("click UICamera/MainPanel(Clone)/RightBottomPart/CityButton");
            Assert.True(game.FramesUntil(() => RunningGame.Scene == SceneManager.SceneType.MainCityScene, 300));
            WarMenu.ToWorld(game);
            Assert.True(game.FramesUntil(() =>
            {
                WorldBuildInfo build = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)site.X, (ushort)site.Y);
                return build != null && build.CityType == CityType.CONF_CITY_TYPE_PERSONAL_SINGULARITY;
            }, 300));

            TileMenuTests.TapTile(site.X, site.Y);
            TileMap map = WorldMapManager.Instance.TileMap;
            Vector3 point = map.GetCamera().WorldToScreenPoint(map.GetWorldPosByData(site.X, site.Y));
            Assert.True(point.x > 0 && point.x < Screen.width && point.y > 0 && point.y < Screen.height, point.ToString());
            Assert.True(game.FramesUntil(() => game.Tree(Panel).Contains("Name \"Singularity_Name_1\""), 100), game.Tree("UICamera"));
            SingularityDataService.SingularityInfo info = null;
            Assert.True(game.FramesUntil(() => (info = API.DataService.Get<SingularityDataService>().GetSingularityInfo(site.X, site.Y)) != null && info.remainSec > 0, 100));
            Assert.Equal(1000f, info.maxStudyValue);
            Assert.Equal(0f, info.curStudyValue);
            Assert.Equal(5, info.maxPeople);
            Assert.InRange(info.remainSec, 1, 24 * 3600);
            Assert.DoesNotContain("RedeployPanel(Clone)", game.Tree("UICamera"));

            // The study goes on in the army picker, which bars an army with no explorer among its
            // heroes and says why.
            game.Click(Panel + "/Area/StudyBtn");
            string cell = MarchTests.Chooser + "/UI/BigArmyList/Cell(Clone)";
            Assert.True(game.FramesUntil(() => game.Tree(cell).Contains("ArmyDynamicStatus_IncongruentPolicy") && !game.Tree("UICamera").Contains("SingularityPanel(Clone)"), 60), game.Tree("UICamera"));
            Assert.Contains("Text (1) \"UI_SingularityStudy\"", game.Tree(MarchTests.Chooser));
            Assert.Contains("Text \"tips_singularity_error_100\"", game.Tree(MarchTests.Chooser + "/UI/Tip"));
            Assert.DoesNotContain("Click [button]", game.Tree(cell));
            Assert.DoesNotContain("FileName=skill_focus", game.Log);
            game.Click(MarchTests.Chooser + "/UI/BtnClose");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("ChooseArmyPanel(Clone)") && game.Tree("UICamera/MainPanel(Clone)").Contains("RightBottomPart"), 60), game.Tree("UICamera"));
        }
    }
}
