using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Tests.Alliance;
using Civilization.Tests.March;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.War
{
    /// <summary>
    /// A fort's war buttons, for a leader of level 20: its fort and warning effects, bought with
    /// alliance orders, and the conscription of the role's armies into it; the march from it.
    /// </summary>
    [Collection("Game")]
    public class WarFortTests
    {
        /// <summary>
        /// Panel paths under the UI camera; each panel is awaited through its tree dump after the
        /// button that opens it.
        /// </summary>
        private const string FortSel = "UICamera/WarFortSelPanel(Clone)";
        private const string WarnSel = "UICamera/WarWarnSelPanel(Clone)";
        private const string Conscript = "UICamera/ConfirmConscriptPanel(Clone)";
        private const string Forts = "UICamera/ChooseFortPanel(Clone)";
        private const string FortSure = "UICamera/ChooseFortSurePanel(Clone)";
        private readonly RunningGame game;

        public WarFortTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// Sets the role's level with a GM command whose text is "level" followed by the number;
        /// for example, Level(game, 20) sends "level 20". It then waits up to sixty frames for the
        /// client's role to report that level. Being internal and static, it can be called from
        /// other test classes.
        /// </summary>
        internal static void Level(RunningGame game, int level)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddWideStr("level " + level);
            Helper.Net.SendCustom(NetHelper.CLIENT_CUSTOMMSG_GM, args);
            Assert.True(game.FramesUntil(() => API.Role.Level == level, 60));
        }

        [Fact]
        public void TheLeaderSetsTheFortsEffectsAndConscriptsArmiesIntoIt()
        {
            // The army at home is the one that the conscription later moves into the fort.
            ServerViewObj army = MarchTests.ArmyAtHome(game);
            ServerWorld world = game.Server.World;
            ServerAlliance alliance = AllianceHomeTests.FoundWith(game, "Wardens", null);
            try
            {
                // Three orders: one for the fort effect, one for the warning effect and one for
                // the conscription, as the counts below fall 3, 2, 1, 0.
                alliance.Orders = 3;
                Level(game, 20);
                IntVector2 tile = AllianceBuildTests.FortAt(game, 12);
                // Fetched once and read after each click, so the checks rely on the server
                // updating this same object.
                ServerWarEffects effects = world.WarEffectsOf(world.AllianceBuildAt(tile.x, tile.y));

                // An effect above the fort's level, whose button the list greys out, is refused.
                VarStore above = VarStore.CreateVarStore();
                // The second int, 2, is the effect that the log names as refused; the last two
                // ints are the fort's tile.
                above.AddInt(0);
                above.AddInt(2);
                above.AddInt(tile.x);
                above.AddInt(tile.y);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_WAR_FORT_EFFECT, above);
                Assert.True(game.FramesUntil(() => game.Log.Contains("war effect 2 refused at " + tile.x + "," + tile.y), 60), game.Log);
                // A refused effect changes neither the fort's effect nor the alliance's orders.
                Assert.Equal(0, effects.FortEffect);
                Assert.Equal(3, alliance.Orders);

                // This button opens the fort effect list; the select button of its second cell
                // picks effect 1.
                AllianceBuildTests.MenuButton(game, tile, 45);
                Assert.True(game.FramesUntil(() => game.Tree(FortSel).Contains("UI_WarSelPanel06"), 100), game.Tree("UICamera"));
                game.Click(FortSel + "/CondScroll/Cell(Clone)[1]/Detail/BtnSel");
                Assert.True(game.FramesUntil(() => effects.FortEffect == 1, 100));
                Assert.Equal(2, alliance.Orders);
                // The list must close itself once the pick is taken.
                Assert.False(AllianceHomeTests.Open(FortSel));

                AllianceBuildTests.MenuButton(game, tile, 46);
                Assert.True(game.FramesUntil(() => game.Tree(WarnSel).Contains("UI_WarSelPanel06"), 100), game.Tree("UICamera"));
                game.Click(WarnSel + "/CondScroll/Cell(Clone)[1]/Detail/BtnSel");
                Assert.True(game.FramesUntil(() => effects.WarnEffect == 1, 100));
                Assert.Equal(1, alliance.Orders);

                // This button opens the conscription confirm. The conscripted army can take many
                // frames to arrive, hence the long wait for the garrison to hold one army.
                AllianceBuildTests.MenuButton(game, tile, 43);
                Assert.True(game.FramesUntil(() => game.Tree(Conscript).Contains("sure [button]"), 100), game.Tree("UICamera"));
                game.Click(Conscript + "/sure");
                Assert.True(game.FramesUntil(() => world.Garrison(world.AllianceBuildAt(tile.x, tile.y)).Count == 1, 2400), game.Log);
                Assert.Equal(0, alliance.Orders);
                Assert.False(AllianceHomeTests.Open(Conscript));

                // The level and the army are put back before the alliance is dismissed in the
                // finally.
                Level(game, 1);
                Home(game, army);
            }
            finally
            {
                // Runs whether or not the steps above passed.
                AllianceHomeTests.Dismiss(game);
            }
        }

        /// <summary>
        /// A fort whose fort and warning effects were set longer ago than their cooldowns: the
        /// leader picks each effect again from its list.
        /// </summary>
        [Fact]
        public void TheFortsEffectsArePickedAgainOnceTheirCooldownsAreOver()
        {
            ServerWorld world = game.Server.World;
            ServerAlliance alliance = AllianceHomeTests.FoundWith(game, "Keepers", null);
            try
            {
                // Two orders, one for each renewed effect.
                alliance.Orders = 2;
                Level(game, 20);
                IntVector2 tile = AllianceBuildTests.FortAt(game, 12);
                ServerWarEffects effects = world.WarEffectsOf(world.AllianceBuildAt(tile.x, tile.y));
                // Both effects are stamped 7260 before ServerWorld.Now(), which the test takes to
                // be past their cooldowns. Since the effects stay at 1, a renewal shows only as
                // the stamp moving past this value.
                long over = ServerWorld.Now() - 7200 - 60;
                effects.FortEffect = 1;
                effects.FortEffectSet = over;
                effects.WarnEffect = 1;
                effects.WarnEffectSet = over;

                AllianceBuildTests.MenuButton(game, tile, 45);
                Assert.True(game.FramesUntil(() => game.Tree(FortSel).Contains("UI_WarSelPanel06"), 100), game.Tree("UICamera"));
                game.Click(FortSel + "/CondScroll/Cell(Clone)[1]/Detail/BtnSel");
                Assert.True(game.FramesUntil(() => effects.FortEffectSet > over, 100), game.Tree(FortSel));
                Assert.Equal(1, alliance.Orders);
                Assert.False(AllianceHomeTests.Open(FortSel));

                AllianceBuildTests.MenuButton(game, tile, 46);
                Assert.True(game.FramesUntil(() => game.Tree(WarnSel).Contains("UI_WarSelPanel06"), 100), game.Tree("UICamera"));
                game.Click(WarnSel + "/CondScroll/Cell(Clone)[1]/Detail/BtnSel");
                Assert.True(game.FramesUntil(() => effects.WarnEffectSet > over, 100), game.Tree(WarnSel));
                Assert.Equal(0, alliance.Orders);
                Assert.False(AllianceHomeTests.Open(WarnSel));

                Level(game, 1);
            }
            finally
            {
                AllianceHomeTests.Dismiss(game);
            }
        }

        /// <summary>
        /// The army conscripted into a level 2 fort near a rival's city marches from the fort on
        /// the city, from the city's attack button, the fort chosen from the list and confirmed.
        /// </summary>
        [Fact]
        public void AnArmyInTheFortMarchesFromItOnARivalsCity()
        {
            ServerViewObj army = MarchTests.ArmyAtHome(game);
            ServerWorld world = game.Server.World;
            ServerAlliance alliance = AllianceHomeTests.FoundWith(game, "Vanguard", null);
            try
            {
                alliance.Orders = 2;
                Level(game, 20);
                // The fort's level is then set on the server's build directly, without any upgrade
                // through the client.
                IntVector2 tile = AllianceBuildTests.FortAt(game, 6);
                world.AllianceBuildAt(tile.x, tile.y).Level = 2;
                // The conscription is sent as a raw fort message rather than through the menu; the
                // first int is passed as it stands, and the last two are the fort's tile.
                VarStore conscript = VarStore.CreateVarStore();
                conscript.AddInt(4);
                conscript.AddInt(tile.x);
                conscript.AddInt(tile.y);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_FORT, conscript);
                Assert.True(game.FramesUntil(() => world.Garrison(world.AllianceBuildAt(tile.x, tile.y)).Count == 1, 2400), game.Log);
                // The rival's session is disposed when the using block ends, after the march has
                // come home.
                using (OtherPlayer rival = new OtherPlayer(game.Server, MarchTests.RivalAccount, MarchTests.RivalName))
                {
                    ServerWorld.WorldCity city = MarchTests.RivalCity(game, rival);
                    WarMenu.Open(game, city.X, city.Y);
                    // This city war menu button opens the fort list, which is awaited next.
                    WarMenu.Press(game, "RedeployButton41");
                    Assert.True(game.FramesUntil(() => game.Tree(Forts).Contains("Cell(Clone)"), 100), game.Tree("UICamera"));
                    game.Click(Forts + "/UI/FortScroll/Cell(Clone)/BaseFort/Fort/Component/imgFrame");
                    Assert.True(game.FramesUntil(() => game.Tree(FortSure).Contains("BtnSureChuZheng [button]"), 100), game.Tree("UICamera"));
                    game.Click(FortSure + "/UI/SurePanel/BtnSureChuZheng");
                    // The march is found by its army; its start must be the fort tile and its end
                    // the rival city.
                    Assert.True(game.FramesUntil(() => world.Marches.Exists(m => m.Army == army), 100), game.Log);
                    ServerMarch march = world.Marches.Find(m => m.Army == army);
                    Assert.Equal(new[] { tile.x, tile.y }, march.From);
                    Assert.Equal(new[] { city.X, city.Y }, march.To);
                    // Both orders set above are spent by the time the march has left.
                    Assert.Equal(0, alliance.Orders);
                    Assert.False(AllianceHomeTests.Open(Forts) || AllianceHomeTests.Open(FortSure));
                    // The march must be home before the level is reset and the fort's army is
                    // disbanded below.
                    Assert.True(game.FramesUntil(() => MarchTests.AllHome(game), 2400), game.Log);
                }
                Level(game, 1);
                Army.FortGarrisonTests.Disband(game, army);
            }
            finally
            {
                AllianceHomeTests.Dismiss(game);
            }
        }

        /// <summary>
        /// The fort list opened from a rival's city: a fort's name button closes the list and
        /// moves the map to the fort.
        /// </summary>
        [Fact]
        public void AFortsNameInTheFortListClosesTheListAndGoesToTheFort()
        {
            ServerAlliance alliance = AllianceHomeTests.FoundWith(game, "Lookouts", null);
            try
            {
                Level(game, 20);
                IntVector2 tile = AllianceBuildTests.FortAt(game, 6);
                using (OtherPlayer rival = new OtherPlayer(game.Server, MarchTests.RivalAccount, MarchTests.RivalName))
                {
                    ServerWorld.WorldCity city = MarchTests.RivalCity(game, rival);
                    WarMenu.Open(game, city.X, city.Y);
                    WarMenu.Press(game, "RedeployButton41");
                    Assert.True(game.FramesUntil(() => game.Tree(Forts).Contains("Cell(Clone)"), 100), game.Tree("UICamera"));
                    // The name button, rather than the fort frame that the march test clicks to
                    // reach the confirm panel.
                    game.Click(Forts + "/UI/FortScroll/Cell(Clone)/CityBtn");
                    Assert.True(game.FramesUntil(() => !AllianceHomeTests.Open(Forts), 60), game.Tree("UICamera"));
                    // The map's current coordinate must equal the fort's tile exactly.
                    Assert.Equal(tile, WorldMapManager.Instance.CurDataCoord);
                }
                Level(game, 1);
            }
            finally
            {
                AllianceHomeTests.Dismiss(game);
            }
        }

        /// <summary>The army standing out is brought home at once and dissolved.</summary>
        internal static void Home(RunningGame game, ServerViewObj army)
        {
            VarStore args = VarStore.CreateVarStore();
            // Withdraw-now sub message carrying the army's unique id, sent as a map custom
            // message; once every march is home, the army is disbanded with the fort garrison
            // helper.
            args.AddInt(WorldSceneService.CS_SUB_MSG_WITHDRAW_NOW);
            args.AddString(army.GetString("UniqueID"));
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, args);
            Assert.True(game.FramesUntil(() => MarchTests.AllHome(game), 100));
            Army.FortGarrisonTests.Disband(game, army);
        }
    }
}
