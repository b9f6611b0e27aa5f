using Civilization.GameLogic;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Core.Var;
using Civilization.Tests.March;
using Civilization.Tests.Support;
using Civilization.Tests.War;
using Civilization.Tests.World;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.WorldMap
{
    /// <summary>
    /// The barbarian camp of the role's province stands on the map as a town no role holds, its
    /// tile menu offers the unheld town's actions, and the role's army sent from its Battle button
    /// fights its barbarians there, brings its report home and takes the camp off the map.
    /// </summary>
    [Collection("Game")]
    public class BarbarianCampTests
    {
        private const string Menu = "UICamera/RedeployPanel(Clone)/UI/SubGo/";
        private readonly RunningGame game;

        public BarbarianCampTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void TheProvincesCampStandsOnTheMapUntilAMarchTakesIt()
        {
            MarchTests.ArmyAtHome(game);
            ServerRole role = game.Server.World.FindRole(RunningGame.RoleName);
            ServerProvince province = role.Province;
            int x = province.CenterX + ServerWorld.CAMP_OFFSET_X;
            int y = province.CenterY + ServerWorld.CAMP_OFFSET_Y;
            Assert.NotNull(game.Server.World.FindBarbarianCamp(x, y));
            Assert.False(game.Server.World.TileFreeForCity(x + 1, y, null));

            WorldMapManager.Instance.OnWorldMapGotoPos(x, y);
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)x, (ushort)y) != null, 200));
            WorldBuildInfo camp = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)x, (ushort)y);
            Assert.Equal(string.Empty, camp.PlayerUID);
            TileMenuTests.TapTile(x, y);
            Assert.True(game.FramesUntil(() => game.Tree(Menu + "btns").Contains("\"RedeployButton10\""), 100), game.Tree(Menu));
            Assert.DoesNotContain("\"RedeployButton3\"", game.Tree(Menu + "btns"));
            int reports = role.Tables.ContainsKey(ServerWorld.REPORT_TABLE) ? role.Tables[ServerWorld.REPORT_TABLE].Rows.Count : 0;

            WarMenu.Press(game, "RedeployButton10");
            Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Chooser + "/UI/BigArmyList").Contains("Cell(Clone)"), 100), game.Tree("UICamera"));
            game.Click(MarchTests.Chooser + "/UI/BigArmyList/Cell(Clone)/Click");
            Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Sure).Contains("BtnSureChuZheng"), 100), game.Tree("UICamera"));
            game.Click(MarchTests.Sure + "/UI/SurePanel/BtnSureChuZheng");
            Assert.True(game.FramesUntil(() => game.Server.World.Marches.Exists(m => m.To[0] == x && m.To[1] == y), 100), game.Log);

            // It arrives, its battle is computed by the client's engine, and the camp is taken.
            MarchTests.ReportsHeld(game, reports + 1, 6000);
            VarStore report = role.Tables[ServerWorld.REPORT_TABLE].Rows[reports];
            Assert.Equal(new[] { x, y, ServerWorld.FIGHT_WIN }, new[] { (int)report.GetShort(3), (int)report.GetShort(4), (int)report.GetShort(5) });
            Assert.Contains(ServerWorld.CAMP_ENEMY, report.GetWideStr(11));
            Assert.Contains("\"soldierCount\":" + ServerWorld.CAMP_SOLDIERS_A_LEVEL * System.Math.Max(1, province.Id % 1000), game.Server.World.ReportDetail(report.GetString(1)).Defend);
            // The camp leaves the map after the report is written.
            Assert.True(game.FramesUntil(() => game.Server.World.FindBarbarianCamp(x, y) == null, 60));
            Assert.False(game.Server.World.TakeBarbarianCamp(role, x, y));
            Assert.True(game.FramesUntil(() => MarchTests.AllHome(game), 6000));
        }
    }
}
