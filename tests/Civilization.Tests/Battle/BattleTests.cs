using System.Linq;
using System.Text.RegularExpressions;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Tests.March;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Battle
{
    /// <summary>
    /// Jobs 22 and 23: the report of a battle a march fought, opened from the HUD's reports list:
    /// its overview shows the battle, its share goes to the world chat, and its replay plays it
    /// in the fight scene on the battle engine, ending in the result panel.
    /// </summary>
    [Collection("Game")]
    public class BattleTests
    {
        private const string ReportButton = "UICamera/MainPanel(Clone)/RightBottomPart/LayoutGroup/ReportButton";
        private const string Reports = "UICamera/BattleReportPanel(Clone)";
        private const string OverView = "UICamera/BattleReportOverView(Clone)";
        private const string Share = "UICamera/SharePosSubPanel(Clone)";
        private const string FightMain = "UICamera/FightMainPanel(Clone)";

        private readonly RunningGame game;

        public BattleTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// A report of a battle the role's army fought on the rival's city, computed by the
        /// client's battle engine: the last one the server holds, or a new march's (on the rival's
        /// city defended by a formed army, dissolved again after the battle, when asked).
        /// </summary>
        private string FoughtReport(bool defended = false)
        {
            MarchTests.ArmyAtHome(game);
            ServerRole role = MarchTests.Role(game);
            ServerTable table;
            if (role.Tables.TryGetValue(ServerWorld.REPORT_TABLE, out table) && !defended)
            {
                VarStore last = table.Rows.LastOrDefault(r => game.Server.World.ReportDetail(r.GetString(1)).Attack.Length > 0);
                if (last != null)
                    return last.GetString(1);
            }
            int reports = table == null ? 0 : table.Rows.Count;
            using (OtherPlayer rival = new OtherPlayer(game.Server, MarchTests.RivalAccount, MarchTests.RivalName))
            {
                ServerWorld.WorldCity city = MarchTests.RivalCity(game, rival);
                ServerViewObj army = game.Server.World.ArmiesOf(city.Owner).Armies.Find(a => a.GetString("ChiefUID").Length > 0);
                if (defended && army == null)
                    Form(rival, 1, city.Uid, (army = game.Server.World.ArmiesOf(city.Owner).Armies[0]).GetString("UniqueID"), 1, game.Server.World.HeroesOf(city.Owner).Heroes[0].GetString("UniqueID"));
                MarchTests.MarchOn(game, city);
                MarchTests.ReportsHeld(game, reports + 1, 600);
                if (defended)
                {
                    Assert.True(game.FramesUntil(() => army.GetInt("MoveStatus") != ServerWorld.ARMY_FIGHTING, 100));
                    Form(rival, (int)FormationService.CS_SUB_MSG.CS_SUB_MSG_ARMY_REMOVE, city.Uid, army.GetString("UniqueID"));
                    Assert.True(game.FramesUntil(() => army.GetString("ChiefUID").Length == 0, 100));
                }
            }
            Assert.True(game.FramesUntil(() => MarchTests.AllHome(game), 2400));
            return role.Tables[ServerWorld.REPORT_TABLE].Rows[reports].GetString(1);
        }

        /// <summary>The rival's army message (201): 1 forms an army under a hero, 2 dissolves it.</summary>
        private static void Form(OtherPlayer rival, params object[] args)
        {
            VarStore form = VarStore.CreateVarStore();
            foreach (object arg in args)
            {
                if (arg is int)
                    form.AddInt((int)arg);
                else
                    form.AddString((string)arg);
            }
            rival.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, form);
            if ((int)args[0] == 1)
                rival.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT);
        }

        /// <summary>The reports list from the HUD, and the overview of the report.</summary>
        private void OpenOverview(string uid)
        {
            Assert.True(game.FramesUntil(() => game.Tree(ReportButton).StartsWith("ReportButton"), 300));
            game.Run("click " + ReportButton);
            string list = Reports + "/ReportNode/ReportScroll";
            Assert.True(game.FramesUntil(() => game.Tree(list).Contains("__" + uid), 100), game.Tree(list));
            string row = game.Tree(list).Split('\n').First(l => l.Contains("__" + uid)).Trim();
            game.Run("click " + list + "/" + row + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(OverView + "/ScrollRect").Contains("\"BattleReportWin\""), 100), game.Tree(OverView));
        }

        /// <summary>
        /// Job 23: the overview shows the battle's result and both sides from the server's
        /// detail, and its share sends the report to the world chat room.
        /// </summary>
        [Fact]
        public void AReportsOverviewShowsTheBattleAndSharesItToTheWorldChat()
        {
            string uid = FoughtReport();
            OpenOverview(uid);
            string content = game.Tree(OverView + "/ScrollRect/Content");
            Assert.Contains("PowerText \"" + RunningGame.RoleName + "\"", game.Tree(OverView + "/ScrollRect/Content/LeftArmy/Name"));
            Assert.Contains("TextObj \"BattleReportWin\"", content);
            // Its heroes' experience takes no cut for their level (ExpLevelDiff ships with no rows).
            Assert.DoesNotContain("ExpLevelDiffHas Exist", game.Log);
            Assert.Contains("location \"UIBattleReport_Area(", game.Tree(OverView + "/BtnGroup/BtnPosition"));

            GameChat.Ready(game);
            int lines = game.Server.Chat.RoomLines(1).Count;
            game.Click(OverView + "/BtnGroup/BattleShare");
            Assert.True(game.FramesUntil(() => game.Tree(Share).Contains("UI_ShareToChat"), 60), game.Tree("UICamera"));
            game.Run("click " + Share + "/Frame/BtnList/LoopVerticalScrollRect/Cell(Clone)/Button");
            Assert.True(game.FramesUntil(() => game.Server.Chat.RoomLines(1).Count > lines, 100));
            var line = game.Server.Chat.RoomLines(1).Last();
            Assert.Equal(RunningGame.RoleName, line.Key);
            Assert.StartsWith("BattleHead_", line.Value);
            Assert.Contains("\"BattleUID\":\"" + uid + "\"", line.Value);
            Assert.Contains("\"Defend\":\"" + MarchTests.RivalName + "\"", line.Value);

            game.Run("click " + OverView + "/UIFrame/btnClose");
            game.Run("click " + Reports + "/UIFrame/btnClose");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("\n  BattleReportPanel(Clone)"), 60));
        }

        /// <summary>
        /// Jobs 22 and 23: the overview's replay switches to the fight scene, where the battle
        /// engine builds the battle from the report's two sides (a head for each team) and the
        /// fight panel shows them; the opening's end starts the battle, which is fought to its end
        /// in the result panel. The rival's city is defended by a formed army.
        /// </summary>
        [Fact]
        public void AReportsReplayPlaysTheBattleInTheFightSceneToItsResult()
        {
            string uid = FoughtReport(true);
            OpenOverview(uid);
            int mark = game.Log.Length;
            game.Click(OverView + "/BtnGroup/BtnReview");
            Assert.True(game.FramesUntil(() => RunningGame.Scene == SceneManager.SceneType.FightScene && game.Tree(FightMain).Contains("btnFightResult"), 300), game.Tree("UICamera"));
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/FightTeamHeadPanel(Clone)").Contains("\n  10000"), 100), game.Log.Substring(mark));
            string title = game.Tree(FightMain + "/SubView/Title");
            Assert.Contains("PowerText \"" + RunningGame.RoleName + "\"", title);
            Assert.Contains("PowerText \"" + MarchTests.RivalName + "\"", title);
            Assert.Contains("Battle::Create Version = FsBattle", game.Log.Substring(mark));

            // The opening plays its clip to the end, whose event starts the battle; it is fought
            // to its end on the engine, and the result panel opens.
            Assert.True(game.FramesUntil(() => game.Log.Substring(mark).Contains("Fight OnStartAnimFinished"), 100), game.Log.Substring(mark));
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("BattleResultPanel(Clone)"), 1500), game.Tree("UICamera"));
            // The fight panel shows the battle's result image.
            Assert.Contains("\n  Result", game.Tree(FightMain));
            Assert.DoesNotContain("Exception", game.Log.Substring(mark));
            // The battlefield's terrain and the fight scene's fog colour come from their tables.
            Assert.DoesNotContain("FileName=BattleTerrainType", game.Log.Substring(mark));
            Assert.DoesNotContain("FileName=SceneEffectColor", game.Log.Substring(mark));
            // The fight scene's general challenge dialogue table ships with no rows.
            Assert.DoesNotContain("FileName=CDialogGeneralChallengeKV", game.Log.Substring(mark));

            // The result's tap opens the report's overview over the fight, whose replay starts
            // again with no result shown, until its own end.
            game.Click("UICamera/BattleResultPanel(Clone)/imgShadow");
            Assert.True(game.FramesUntil(() => game.Tree(OverView + "/BtnGroup").Contains("BtnReview"), 300), game.Tree("UICamera"));
            game.Click(OverView + "/BtnGroup/BtnReview");
            Assert.True(game.FramesUntil(() => !game.Tree(FightMain).Contains("\n  Result"), 60), game.Tree(FightMain));
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("BattleResultPanel(Clone)"), 1500), game.Tree("UICamera"));
            Assert.Contains("\n  Result", game.Tree(FightMain));
        }
    
        /// <summary>
        /// Job 22: back at login and in the game again, a battle handed to the client's battle
        /// computer is computed once, by the computer of the game entered, not again by the one of
        /// the game left.
        /// </summary>
        [Fact]
        public void ABattleHandedToTheClientAfterLoggingInAgainIsComputedOnce()
        {
            game.InGame();
            game.AtLogin();
            game.InGame();
            int mark = game.Log.Length;
            FoughtReport(true);
            Assert.Single(Regex.Matches(game.Log.Substring(mark), "BattleComputerService::CreateComputer battleManagerId"));
        }

        /// <summary>
        /// Job 22: another role's army marching on the role's main city raises the HUD's attack
        /// alert, the role's client holding it as an enemy coming; its battle is fought there (the
        /// role's client computing it) and the alert falls once the march has arrived.
        /// </summary>
        [Fact]
        public void AnEnemyMarchOnTheRolesCityRaisesTheHudsAttackAlertUntilItArrives()
        {
            MarchTests.ArmyAtHome(game);
            ServerRole role = MarchTests.Role(game);
            ServerWorld.WorldCity home = game.Server.World.WorldCities().Find(c => c.Owner == role && c.Main);
            using (OtherPlayer rival = new OtherPlayer(game.Server, MarchTests.RivalAccount, MarchTests.RivalName))
            {
                ServerWorld.WorldCity from = MarchTests.RivalCity(game, rival);
                ServerRole rivalRole = from.Owner;
                ServerViewObj army = game.Server.World.ArmiesOf(rivalRole).Armies.Find(a => a.GetString("ChiefUID").Length > 0);
                if (army == null)
                {
                    army = game.Server.World.ArmiesOf(rivalRole).Armies[0];
                    VarStore add = VarStore.CreateVarStore();
                    add.AddInt(1);
                    add.AddString(game.Server.World.CityOf(rivalRole).Uid);
                    add.AddString(army.GetString("UniqueID"));
                    add.AddInt(1);
                    add.AddString(game.Server.World.HeroesOf(rivalRole).Heroes[0].GetString("UniqueID"));
                    rival.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, add);
                    rival.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT);
                }
                int reports = rivalRole.Tables.ContainsKey(ServerWorld.REPORT_TABLE) ? rivalRole.Tables[ServerWorld.REPORT_TABLE].Rows.Count : 0;
                Assert.False(API.Role.AlertFlag);

                VarStore march = VarStore.CreateVarStore();
                march.AddInt(3);
                march.AddString(army.GetString("UniqueID"));
                march.AddInt(0);
                march.AddInt(0);
                march.AddInt(4);
                march.AddInt(from.X);
                march.AddInt(from.Y);
                march.AddInt(home.X);
                march.AddInt(home.Y);
                rival.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, march);

                MarchingRecordService marches = API.DataService.Get<MarchingRecordService>();
                Assert.True(game.FramesUntil(() => API.Role.AlertFlag && marches.OtherArmy.Count == 1, 100));
                Assert.Equal(MarchInfo.Relation.REL_TYPE_ALERT_ENEMY, marches.OtherArmy[0].relation);
                Assert.Equal(new UnityEngine.Vector2(home.X, home.Y), marches.OtherArmy[0].endDataPos);
                Assert.True(game.FramesUntil(() => game.Tree("UICamera/BeAttackEffect").Contains("BeAttack(Clone)"), 60), game.Tree("UICamera/BeAttackEffect"));

                // It arrives and fights; the rival holds the report, and the alert falls.
                Assert.True(game.FramesUntil(() => rivalRole.Tables.ContainsKey(ServerWorld.REPORT_TABLE) && rivalRole.Tables[ServerWorld.REPORT_TABLE].Rows.Count == reports + 1, 600));
                Assert.True(game.FramesUntil(() => !API.Role.AlertFlag && marches.OtherArmy.Count == 0, 100));
                Assert.Equal(0, role.Props["AlertFlag"].GetInt());
                ServerReportDetail detail = game.Server.World.ReportDetail(rivalRole.Tables[ServerWorld.REPORT_TABLE].Rows[reports].GetString(1));
                Assert.Contains("\"heroId\":", detail.Result);
                Assert.True(game.FramesUntil(() => game.Server.World.Marches.Count == 0 && game.Server.World.BattlesComputing == 0, 2400));
            }
        }
}
}
