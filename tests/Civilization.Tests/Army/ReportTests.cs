using System.Linq;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Army
{
    /// <summary>
    /// Job 23: the battle reports (HUD:Main_ClickReport) list the reports the server holds for the
    /// role, and one opens in its overview with the detail the server keeps.
    /// </summary>
    [Collection("Game")]
    public class ReportTests
    {
        /// <summary>
        /// UI tree paths, passed to Tree and to "click" commands. The two panel paths are internal,
        /// so other test classes in the assembly can reach them.
        /// </summary>
        internal const string Reports = "UICamera/BattleReportPanel(Clone)";
        internal const string OverView = "UICamera/BattleReportOverView(Clone)";
        private const string ReportButton = "UICamera/MainPanel(Clone)/RightBottomPart/LayoutGroup/ReportButton";

        /// <summary>
        /// The game shared by every class in the Game collection, so its state carries over from
        /// test to test.
        /// </summary>
        private readonly RunningGame mGame;

        public ReportTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void AReportFromTheServerIsListedAndItsOverviewOpens()
        {
            mGame.InGame();
            ServerRole role = ArmyTests.Role(mGame);
            // Counting the rows first lets the check below prove that exactly one row was added,
            // whatever earlier tests left behind.
            int held = role.Tables[ServerWorld.REPORT_TABLE].Rows.Count;
            // The values come back later: 40 as "soldierCount":40 in the detail, and 240, 180 as
            // UIBattleReport_Area(240,180) in the row and the overview.
            string uid = mGame.Server.World.AddBattleReport(role, "Raiders", 40, 240, 180);
            Assert.Equal(held + 1, role.Tables[ServerWorld.REPORT_TABLE].Rows.Count);

            BattleReportDataService reports = API.DataService.Get<BattleReportDataService>();
            // Waits up to 100 frames for the report to reach the client, so the list is not built
            // before the report exists.
            Assert.True(mGame.FramesUntil(() => reports.GetPersonalReports(AttackType.ALL).Any(u => u.mstrBrrColUid == uid), 100));
            Assert.True(mGame.FramesUntil(() => mGame.Tree(ReportButton).StartsWith("ReportButton"), 300));
            mGame.Run("click " + ReportButton);
            // A row is named by its place and the report's uid.
            string list = Reports + "/ReportNode/ReportScroll";
            Assert.True(mGame.FramesUntil(() => mGame.Tree(list).Contains("__" + uid), 100), mGame.Tree(list));
            // The first tree line holding the uid, with its indent trimmed, is taken as the row's
            // child name in the path.
            string row = mGame.Tree(list).Split('\n').First(l => l.Contains("__" + uid)).Trim();
            string cell = list + "/" + row;
            Assert.Contains("location \"UIBattleReport_Area(240,180)\"", mGame.Tree(cell));
            mGame.Run("click " + cell + "/Bg");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(OverView).StartsWith("BattleReportOverView"), 100));

            // The overview asked the server for the battle's detail and holds what it keeps.
            BattleReportUnit unit = reports.GetBattleReportUnitByUID(uid);
            // The detail arrives some frames after the overview asks for it, so it is polled until
            // it is not null.
            Assert.True(mGame.FramesUntil(() => reports.GetDetailInfo(unit) != null, 60));
            Assert.Contains("\"soldierCount\":40", reports.GetDetailInfo(unit).result_info);
            Assert.Contains("location \"UIBattleReport_Area(240,180)\"", mGame.Tree(OverView + "/BtnGroup/BtnPosition"));

            mGame.Run("click " + OverView + "/UIFrame/btnClose");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("BattleReportOverView(Clone)"), 60));
            mGame.Run("click " + Reports + "/UIFrame/btnClose");
            // The newline and two-space indent match only the panel's own line in the tree.
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("\n  BattleReportPanel(Clone)"), 60));
        }

        [Fact]
        public void AReportListHiddenAndShownAgainStillOpensAReport()
        {
            mGame.InGame();
            string uid = mGame.Server.World.AddBattleReport(ArmyTests.Role(mGame), "Raiders", 40, 240, 180);
            BattleReportDataService reports = API.DataService.Get<BattleReportDataService>();
            Assert.True(mGame.FramesUntil(() => reports.GetPersonalReports(AttackType.ALL).Any(u => u.mstrBrrColUid == uid), 100));
            Assert.True(mGame.FramesUntil(() => mGame.Tree(ReportButton).StartsWith("ReportButton"), 300));
            string list = Reports + "/ReportNode/ReportScroll";
            mGame.Run("click " + ReportButton);
            Assert.True(mGame.FramesUntil(() => mGame.Tree(list).Contains("__" + uid), 100), mGame.Tree(list));

            // The list's service stops, which hides the panel, and the HUD shows the same panel again.
            API.UIService.Stop<BattleReportPanelService>();
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("\n  BattleReportPanel(Clone)"), 60));
            mGame.Run("click " + ReportButton);
            // After the panel is shown again, the row has to be found afresh before it can be
            // clicked.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(list).Contains("__" + uid), 100), mGame.Tree(list));
            string row = mGame.Tree(list).Split('\n').First(l => l.Contains("__" + uid)).Trim();
            mGame.Run("click " + list + "/" + row + "/Bg");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(OverView).StartsWith("BattleReportOverView"), 100));

            mGame.Run("click " + OverView + "/UIFrame/btnClose");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("BattleReportOverView(Clone)"), 60));
            mGame.Run("click " + Reports + "/UIFrame/btnClose");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("\n  BattleReportPanel(Clone)"), 60));
        }
    }
}
