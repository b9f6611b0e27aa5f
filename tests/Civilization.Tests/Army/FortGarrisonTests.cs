using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Tests.Alliance;
using Civilization.Tests.March;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Army
{
    /// <summary>
    /// A fort's garrison: an army sent from the fort's menu to stand in it, listed in the fort's
    /// panel, whose cell opens the army's formation in the fort; called home from the march strip.
    /// </summary>
    [Collection("Game")]
    public class FortGarrisonTests
    {
        private const string Fort = "UICamera/AllianceFortMain(Clone)";
        private readonly RunningGame game;

        public FortGarrisonTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void AnArmyGarrisonedInTheFortIsListedThereAndOpensItsFormation()
        {
            ServerViewObj army = MarchTests.ArmyAtHome(game);
            ServerRole role = MarchTests.Role(game);
            ServerWorld world = game.Server.World;
            AllianceHomeTests.FoundWith(game, "Garrison", null);
            try
            {
                IntVector2 tile = AllianceBuildTests.FortAt(game, 6);

                // The fort's garrison button, the army's cell in the chooser and the march button.
                AllianceBuildTests.MenuButton(game, tile, 3);
                Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Chooser + "/UI/BigArmyList").Contains("Cell(Clone)"), 100), game.Tree("UICamera"));
                game.Click(MarchTests.Chooser + "/UI/BigArmyList/Cell(Clone)/Click");
                Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Sure).Contains("BtnSureChuZheng"), 100), game.Tree("UICamera"));
                game.Click(MarchTests.Sure + "/UI/SurePanel/BtnSureChuZheng");
                Assert.True(game.FramesUntil(() => world.StandingArmies(role).Contains(army.GetString("UniqueID")), 2400), game.Log);
                Assert.Single(world.Garrison(world.AllianceBuildAt(tile.x, tile.y)));

                // The fort's details list the army; its cell opens the army's formation in the fort.
                AllianceBuildTests.MenuButton(game, tile, 18);
                Assert.True(game.FramesUntil(() => game.Tree(Fort + "/Army").Contains("Cell(Clone)"), 100), game.Tree("UICamera"));
                Assert.Contains("\"AllianceBuildPanel9\"", game.Tree(Fort + "/Army/imgTip"));
                game.Click(Fort + "/Army/LoopVerticalScrollRect/Cell(Clone)/BaseHero/Hero/Component/imgFrame");
                Assert.True(game.FramesUntil(() => AllianceHomeTests.Open("UICamera/FortFormationPanel(Clone)"), 100), game.Tree("UICamera"));
                API.UIService.CloseAllNormalUI();

                // Called home from the march strip's detail.
                Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Strip).Contains("Cell(Clone)"), 100), game.Tree(MarchTests.Strip));
                game.Click(MarchTests.Strip + "/Cell(Clone)/Button");
                Assert.True(game.FramesUntil(() => game.Tree(MarchOrderTests.Detail).Contains("\"MainPanel_Return\""), 60), game.Tree(MarchOrderTests.Detail));
                game.Click(MarchOrderTests.Detail + "/Cell(Clone)/BackButton");
                Assert.True(game.FramesUntil(() => MarchTests.AllHome(game), 2400));
                Assert.Empty(world.Garrison(world.AllianceBuildAt(tile.x, tile.y)));
            }
            finally
            {
                AllianceHomeTests.Dismiss(game);
            }
            Disband(game, army);
        }

        /// <summary>The army formed for the test is dissolved again, its hero free for the next test.</summary>
        internal static void Disband(RunningGame game, ServerViewObj army)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt((int)FormationService.CS_SUB_MSG.CS_SUB_MSG_ARMY_REMOVE);
            args.AddString(game.Server.World.CityOf(MarchTests.Role(game)).Uid);
            args.AddString(army.GetString("UniqueID"));
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, args);
            ServerArmies armies = game.Server.World.ArmiesOf(MarchTests.Role(game));
            Assert.True(game.FramesUntil(() => army.GetString("ChiefUID").Length == 0
                && API.DataService.Get<ArmyInfoService>().GetHasGeneralCount() == armies.Formed, 60));
        }
    }
}
