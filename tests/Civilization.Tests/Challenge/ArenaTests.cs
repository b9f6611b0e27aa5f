using System.Linq;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Challenge
{
    /// <summary>
    /// Job 24: the arena, tab 19 of the activity hall (the HUD's arena button): sign-up of the
    /// role's armies (131/226, 0), the fight of one against the arena's army (1 and 2) and its
    /// score, the ranking the panel shows (3), and the fight's report and its detail (132/227).
    /// </summary>
    [Collection("Game")]
    public class ArenaTests
    {
        private const string Hud = "UICamera/MainPanel(Clone)";
        private const string Arena = "UICamera/OperationActivityPanel(Clone)/BattleArena/Frame";
        private const string SignUp = "UICamera/BattleArenaSignUpPanel(Clone)";
        private const string Start = "UICamera/BattleArenaStartPanel(Clone)";
        private readonly RunningGame game;

        public ArenaTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// In the game with an army that a hero leads: if the role has none, its first hero is
        /// made the chief of an empty army, as the formation panel asks the server (201, 1).
        /// </summary>
        internal static ServerViewObj FormedArmy(RunningGame game)
        {
            game.InGame();
            ServerRole role = TrainingTests.Role(game);
            ServerArmies armies = game.Server.World.ArmiesOf(role);
            if (armies.Formed == 0)
            {
                ServerViewObj hero = game.Server.World.HeroesOf(role).Heroes.First();
                VarStore add = VarStore.CreateVarStore();
                add.AddInt(1);
                add.AddString(game.Server.World.CityOf(role).Uid);
                add.AddString(armies.Armies[0].GetString("UniqueID"));
                add.AddInt(1);
                add.AddString(hero.GetString("UniqueID"));
                add.AddInt(0);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, add);
                Assert.True(game.FramesUntil(() => armies.Formed > 0 && API.DataService.Get<BattleArenaDataService>().GetAllArmyGenerals().Count > 0, 100));
            }
            return armies.Armies.First(a => a.GetString("ChiefUID").Length > 0);
        }

        internal static void OpenArena(RunningGame game)
        {
            game.Click(Hud + "/RightBottomPart/LayoutGroup/ArenaButton");
            Assert.True(game.FramesUntil(() => game.Tree(Arena).Contains("MiddleFrame"), 100), game.Tree("UICamera/OperationActivityPanel(Clone)"));
        }

        [Fact]
        public void ArmiesSignedUpFightTheArenasArmyForTheirScore()
        {
            ServerViewObj army = FormedArmy(game);
            ServerRole role = TrainingTests.Role(game);
            ServerArena arena = game.Server.World.ArenaOf(role);
            OpenArena(game);
            Assert.True(game.FramesUntil(() => game.Tree(Arena + "/MiddleFrame/btnSignUp").Contains("BattleArenaPanel004"), 60), game.Tree(Arena + "/MiddleFrame"));

            game.Click(Arena + "/MiddleFrame/btnSignUp");
            Assert.True(game.FramesUntil(() => game.Tree(SignUp).Contains("Cell(Clone)"), 60), game.Tree("UICamera"));
            game.Click(SignUp + "/LoopVerticalScrollRect/Cell(Clone)[0]/BaseHero/Hero/Component/imgFrame");
            Assert.Contains("SelectedState", game.Tree(SignUp + "/LoopVerticalScrollRect/Cell(Clone)[0]"));
            game.Click(SignUp + "/BtnSure");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("BattleArenaSignUpPanel(Clone)"), 60), game.Tree(SignUp));
            Assert.Equal(new[] { army.GetString("UniqueID") }, arena.Armies);
            Assert.Equal(2, API.Role.ArenaTodayState);

            // The role's army against the arena's first army, whose hero is of level 1.
            Assert.True(game.FramesUntil(() => game.Tree(Arena + "/MiddleFrame").Contains("btnStartBattle"), 60), game.Tree(Arena));
            game.Click(Arena + "/MiddleFrame/btnStartBattle");
            Assert.True(game.FramesUntil(() => game.Tree(Start + "/AemySelect/EnemyScroll").Contains("ArenaNpc_3"), 60), game.Tree("UICamera"));
            // The grades (BattleArenaStagePanel) rank the roles signed up in the role's grade (131, 3).
            string stage = "UICamera/BattleArenaStagePanel(Clone)/BottomInfo/BottomLeftFrame/Scroll";
            game.Click(Start + "/Info/btnStageDes");
            Assert.True(game.FramesUntil(() => game.Tree(stage).Contains("Text \"" + RunningGame.RoleName + "\""), 60), game.Tree("UICamera"));
            Assert.Contains("txtScore \"" + API.Role.ArenaScorePoint + "\"", game.Tree(stage));
            game.Click("UICamera/BattleArenaStagePanel(Clone)/UIFrame/btnClose");
            game.Click(Start + "/AemySelect/EnemyScroll/Cell(Clone)[0]/BaseHero/Hero/Component/imgFrame");
            game.Click(Start + "/AemySelect/SelfScroll/Cell(Clone)[0]/BaseHero/Hero/Component/imgFrame");
            int score = API.Role.ArenaScorePoint;
            game.Click(Start + "/Info/btnStartBattle");
            Assert.True(game.FramesUntil(() => API.Role.ArenaScorePoint == score + ServerWorld.ARENA_WIN_SCORE, 60), game.Tree(Start));
            Assert.Equal(1, arena.Victories);
            Assert.Equal("ArenaNpc_1", arena.Reports.Last().Enemy);
            Assert.True(game.FramesUntil(() => API.Role.ArenaTodayVictoryCount == 1 && API.Role.ArenaTodayState == 3, 30));
            // The day's armies have all fought: the arena says the day is over.
            Assert.Equal(3, API.Role.ArenaTodayState);
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("BattleArenaStartPanel(Clone)"), 60));
            Assert.True(game.FramesUntil(() => game.Tree(Arena + "/MiddleFrame/btnSignUp").Contains("BattleScene_Over"), 60), game.Tree(Arena));

            // The arena's reports (132/227) list the fight.
            game.Click(Arena + "/BottomBtns/btnReport");
            string report = "UICamera/ArenaBattleReportPanel(Clone)/ReportNode/ReportScroll/0__" + arena.Reports.Last().Uid;
            Assert.True(game.FramesUntil(() => game.Tree(report).Contains("RoleName \"ArenaNpc_1\""), 60), game.Tree("UICamera"));
            Assert.Contains("RoleName \"" + RunningGame.RoleName + "\"", game.Tree(report + "/MeFrame"));
            // Its detail (132, 2) shows the fight's result and the score it gave.
            string overView = "UICamera/ArenaBattleReportOverViewPanel(Clone)";
            string text = overView + "/ReportOverView/ScrollRect/Content/TextParent";
            game.Click(report + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(text).Contains("BattleReportArenaScore"), 60), game.Tree(overView));
            Assert.Contains("BattleReportWin", game.Tree(text));
            Assert.Contains("BattleShare", game.Tree(overView + "/ReportOverView/BtnGroup"));
            game.Click(overView + "/UIFrame/btnClose");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("ArenaBattleReportOverViewPanel(Clone)"), 30), game.Tree("UICamera"));
            game.Click("UICamera/ArenaBattleReportPanel(Clone)/UIFrame/btnClose");
            Assert.DoesNotContain("ArenaBattleReportPanel(Clone)", game.Tree("UICamera"));
            // The arena's grades read the era's highest grade from their table.
            Assert.DoesNotContain("FileName=BattleArenaStage", game.Log);
        }

        /// <summary>
        /// A sign-up with no army chosen is not sent: the panel says to choose one, stays open,
        /// and the server holds no more armies than before.
        /// </summary>
        [Fact]
        public void ASignUpWithNoArmyChosenIsNotSent()
        {
            FormedArmy(game);
            ServerArena arena = game.Server.World.ArenaOf(TrainingTests.Role(game));
            int signed = arena.Armies.Count;
            API.UIService.Open<BattleArenaSignUpPanelService>();
            Assert.True(game.FramesUntil(() => game.Tree(SignUp).Contains("Cell(Clone)"), 60), game.Tree("UICamera"));
            Assert.DoesNotContain("SelectedState", game.Tree(SignUp));
            int at = game.Log.Length;
            game.Click(SignUp + "/BtnSure");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("BattleArenaPanel018"), 30), game.Tree("UICamera"));
            Assert.DoesNotContain("custom message", game.Log.Substring(at));
            Assert.Equal(signed, arena.Armies.Count);
            Assert.Contains("BattleArenaSignUpPanel(Clone)", game.Tree("UICamera"));
            game.Click(SignUp + "/Close");
            Assert.DoesNotContain("BattleArenaSignUpPanel(Clone)", game.Tree("UICamera"));
        }
        /// <summary>
        /// The arena's credit shop button opens the shop's dialogue (CDialog 20001), which opens
        /// ShopArenaPanel; a ware bought (601/501) costs arena points, gives its item and stays
        /// bought. A ware is not sold twice.
        /// </summary>
        [Fact]
        public void TheArenaShopSellsAWareOnceForArenaPoints()
        {
            game.InGame();
            ServerRole role = TrainingTests.Role(game);
            // The role's points of a day at the arena.
            game.Server.World.SetArenaPoints(role, Points(role) + 10);
            int points = Points(role);
            int held = game.Server.World.HeroesOf(role).Amount("Exp1001");
            Assert.True(game.FramesUntil(() => API.Role.ArenaScorePoint == points, 30));
            OpenArena(game);
            game.Click(Arena + "/BottomBtns/btnCreditShop");
            string shop = "UICamera/ShopArenaPanel(Clone)";
            string ware = shop + "/UI/LoopVerticalScrollRect/Cell(Clone)[0]";
            Assert.True(game.FramesUntil(() => game.Tree(ware).Contains("CostNum \"10\""), 60), game.Tree("UICamera"));
            game.Click(ware + "/BuyBtn");
            game.Click(shop + "/ConfirmPurchasePanel/Info/CButton");
            Assert.True(game.FramesUntil(() => game.Tree(ware).Contains("UIMarketPanel001"), 60), game.Tree(shop));
            Assert.Equal(points - 10, Points(role));
            Assert.Equal(held + 1, game.Server.World.HeroesOf(role).Amount("Exp1001"));

            // A second buy of the same ware is refused: nothing more is paid or given.
            VarStore again = VarStore.CreateVarStore();
            again.AddInt(1);
            again.AddInt(2);
            again.AddInt(1);
            game.Refused(ServerWorld.ERROR_SHOP_BOUGHT, () => Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_SHOP, again));
            Assert.Equal(points - 10, Points(role));
            Assert.Equal(held + 1, game.Server.World.HeroesOf(role).Amount("Exp1001"));

            game.Click(shop + "/Close");
            if (game.Tree("UICamera").Contains("CDialogPanel(Clone)"))
                game.Click("UICamera/CDialogPanel(Clone)/Mask");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("ShopArenaPanel(Clone)") && !game.Tree("UICamera").Contains("CDialogPanel(Clone)"), 60), game.Tree("UICamera"));
        }

        /// <summary>
        /// Below the highest grade the era opens, the arena's top frame tells the points still
        /// needed for the next grade.
        /// </summary>
        [Fact]
        public void BelowTheErasHighestGradeTheArenaTellsThePointsToTheNextGrade()
        {
            game.InGame();
            OpenArena(game);
            string next = Arena + "/TopFrame/txtNextStage";
            Assert.True(game.FramesUntil(() => game.Tree(next).Contains("UI_BattleArena_03"), 60), game.Tree(next));
            Assert.DoesNotContain("UI_BattleArenaEraLimit", game.Tree(next));
            game.Click("UICamera/OperationActivityPanel(Clone)/btnClose");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("OperationActivityPanel(Clone)"), 60), game.Tree("UICamera"));
        }

        /// <summary>
        /// The tier screen lists the tier picked: a ranking asked meanwhile for the arena's main
        /// screen (mode 0, the role's own grade) leaves its rows as they are.
        /// </summary>
        [Fact]
        public void TheTierScreenKeepsItsRowsWhenTheMainScreensRankingArrives()
        {
            FormedArmy(game);
            ServerArena arena = game.Server.World.ArenaOf(TrainingTests.Role(game));
            if (arena.Armies.Count == 0)
            {
                API.UIService.Open<BattleArenaSignUpPanelService>();
                Assert.True(game.FramesUntil(() => game.Tree(SignUp).Contains("Cell(Clone)"), 60), game.Tree("UICamera"));
                game.Click(SignUp + "/LoopVerticalScrollRect/Cell(Clone)[0]/BaseHero/Hero/Component/imgFrame");
                game.Click(SignUp + "/BtnSure");
                Assert.True(game.FramesUntil(() => arena.Armies.Count > 0, 60), game.Tree("UICamera"));
            }
            string stage = "UICamera/BattleArenaStagePanel(Clone)/BottomInfo";
            VarStore grade = VarStore.CreateVarStore();
            grade.AddInt(1);
            API.UIService.Open<BattleArenaStagePanelService>(grade);
            Assert.True(game.FramesUntil(() => game.Tree(stage + "/BottomLeftFrame/Scroll").Contains("Text \"" + RunningGame.RoleName + "\""), 60), game.Tree("UICamera"));
            // The tier above the role's own lists no one; the main screen's ranking, asked as
            // it opens, lists the role.
            int at = game.Log.Length;
            game.Click(stage + "/BottomRightFrame/Scroll/Cell(Clone)[1]");
            Assert.True(game.FramesUntil(() => game.Log.IndexOf("BattleRankArenaUserRankCustom", at) >= 0, 60));
            Assert.DoesNotContain("Cell(Clone)", game.Tree(stage + "/BottomLeftFrame/Scroll"));
            at = game.Log.Length;
            API.DataService.Get<BattleArenaDataService>().RequestBattleArenaPanelData();
            Assert.True(game.FramesUntil(() => game.Log.IndexOf("BattleRankArenaUserRankCustom", at) >= 0, 60));
            Assert.DoesNotContain(RunningGame.RoleName, game.Tree(stage + "/BottomLeftFrame/Scroll"));
            game.Click("UICamera/BattleArenaStagePanel(Clone)/UIFrame/btnClose");
            Assert.DoesNotContain("BattleArenaStagePanel(Clone)", game.Tree("UICamera"));
        }

        private static int Points(ServerRole role)
        {
            IVar points;
            return role.Props.TryGetValue("ArenaScorePoint", out points) ? points.GetInt() : 0;
        }
    }
}
