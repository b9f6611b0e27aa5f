/*
 * Exercises the famous city of the S area while the role leads an alliance raised to
 * GUILD_CAPITAL. Kingdom builds the role's alliance, and optionally a rival's, hands the first
 * famous city to a holder on the server and waits until the client's map shows that holder on the
 * tile. The tests then go through the tile menu to the declaration, stratagem and upgrade panels,
 * or send guild and map requests directly. They check the server's FamousCity, its CityWarState
 * and the upgrade end table alongside the client's build info. Cleanup frees the city, closes the
 * tile menu, moves the map back over the role's own city and leaves the alliance; the rival leaves
 * through its own request.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.War
{
    /// <summary>
    /// The famous city of the map's S area: an alliance takes it by a march from its tile menu and
    /// sets its defence stratagem there; a kingdom declares war on it while another alliance holds
    /// it, choosing an attack stratagem in the declaration.
    /// </summary>
    [Collection("Game")]
    public class FamousCityTests
    {
        private const string Alliance = "Athens";
        private const string Holder = "Sparta";
        /// <summary>
        /// UI tree paths of the declaration panel and the stratagem chooser; the tests read and
        /// click children under them.
        /// </summary>
        private const string Declare = "UICamera/DeclaWarPanel(Clone)";
        private const string Stratagems = "UICamera/StratagemPanel(Clone)";
        private readonly RunningGame game;

        public FamousCityTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// Sends a guild request for the role. When a name is given, its first three characters
        /// follow it, so names need at least three characters; "Athens" sends "Athens" and then
        /// "Ath".
        /// </summary>
        private static void Guild(int sub, string name = null)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(sub);
            if (name != null)
            {
                args.AddWideStr(name);
                args.AddWideStr(name.Substring(0, 3));
            }
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, args);
        }

        private ServerWorld World
        {
            get { return game.Server.World; }
        }

        /// <summary>Another player, with its city on the map, leads a kingdom of that name.</summary>
        private void RivalKingdom(OtherPlayer foe, string name)
        {
            // The foe creates its role and its reply is taken before the guild request, so it has
            // a role to lead the alliance.
            VarStore born = VarStore.CreateVarStore();
            born.AddInt(3);
            foe.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_CREATE_ROLE, born);
            foe.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_CREATE_ROLE);
            VarStore create = VarStore.CreateVarStore();
            create.AddInt(0);
            create.AddWideStr(name);
            create.AddWideStr(name.Substring(0, 3));
            // The foe sends the same sub 0 request the role uses. The wait checks the server,
            // because the client only tracks the role's own guild.
            foe.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, create);
            Assert.True(game.FramesUntil(() => World.FindAlliance(name) != null, 100));
            // The alliance is raised straight to GUILD_CAPITAL on the server.
            World.SetAllianceState(World.FindAlliance(name), KeyConst.GUILD_CAPITAL);
        }

        private static void Dismiss(OtherPlayer foe)
        {
            // Sent without waiting for a result.
            VarStore dismiss = VarStore.CreateVarStore();
            dismiss.AddInt(12);
            foe.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, dismiss);
        }

        /// <summary>
        /// The role leads a kingdom; the city is held by the alliance given (another player's
        /// kingdom, its own, or none) and its tile has come to the client.
        /// </summary>
        private ServerWorld.FamousCity Kingdom(OtherPlayer foe, string holder)
        {
            WarMenu.MainCity(game);
            // A null foe means no rival alliance is made, as when the city is held by none or by
            // the role's own alliance.
            if (foe != null)
                RivalKingdom(foe, Holder);
            // The role must start outside any alliance; a leftover alliance fails here with its
            // name in the message.
            Assert.True(string.IsNullOrEmpty(API.Role.GuildName), "the role is in " + API.Role.GuildName);
            Guild(0, Alliance);
            Assert.True(game.FramesUntil(() => World.FindAlliance(Alliance) != null, 100));
            World.SetAllianceState(World.FindAlliance(Alliance), KeyConst.GUILD_CAPITAL);
            // Both the name and the raised state must reach the client before the tile menu is
            // used.
            Assert.True(game.FramesUntil(() => API.Role.GuildName == Alliance && API.Role.GuildState == KeyConst.GUILD_CAPITAL, 100));

            // Always the first famous city on the server. The holder is an alliance name, or an
            // empty string for none.
            ServerWorld.FamousCity city = World.FamousCities[0];
            World.HoldFamousCity(city, holder);
            WorldMapManager.Instance.OnWorldMapGotoPos(city.X, city.Y, true);
            Assert.True(game.FramesUntil(() =>
            {
                WorldBuildInfo build = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)city.X, (ushort)city.Y);
                // The tile must show the S city type and the holder's name; for a city held by
                // none, city.Holder is the empty value passed in.
                return build != null && build.CityType == CityType.CONF_CITY_TYPE_S && build.AllianceName == city.Holder;
            }, 300));
            return city;
        }

        /// <summary>The city left to none, the role out of its alliance and the map back over its own city.</summary>
        internal void Dismiss(ServerWorld.FamousCity city)
        {
            // Freed first, so a city taken or held in one test is open for the next.
            World.HoldFamousCity(city, string.Empty);
            if (API.UIService.StateRunning<RedeployPanelService>())
                API.UIService.Close<RedeployPanelService>();
            ServerWorld.WorldCity own = WarMenu.MainCity(game);
            // The map goes back over the role's city and waits for its tile, so later tests that
            // open a menu there find the tile loaded.
            WorldMapManager.Instance.OnWorldMapGotoPos(own.X, own.Y, true);
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.GetTileByDataCoord(own.X, own.Y) != null, 300));
            // The leave request is sent only when the role is in an alliance, but the wait runs
            // either way and passes at once when the role is not.
            if (!string.IsNullOrEmpty(API.Role.GuildName))
                Guild(12);
            Assert.True(game.FramesUntil(() => string.IsNullOrEmpty(API.Role.GuildName), 100));
        }

        [Fact]
        public void AKingdomDeclaresWarOnAFamousCityWithAnAttackStratagem()
        {
            WarMenu.MainCity(game);
            using (OtherPlayer foe = new OtherPlayer(game.Server, "famous-holder", "FamousHolder"))
            {
                // Held by the foe's Sparta, another kingdom, while the role's Athens declares on
                // it.
                ServerWorld.FamousCity city = Kingdom(foe, Holder);
                try
                {
                    ServerWorld.CityWarState war = World.CityWar(city.X, city.Y);
                    WarMenu.Open(game, city.X, city.Y);
                    WarMenu.Press(game, "RedeployButton35");
                    Assert.True(game.FramesUntil(() => game.Tree(Declare).Contains("BtnDecla [button]"), 100), game.Tree("UICamera"));
                    // Before any choice, the declaration shows the random stratagem.
                    Assert.Contains("Text \"UI_Stratagem_Random\"", game.Tree(Declare + "/StratagemName"));

                    game.Click(Declare + "/BtnStratagem");
                    Assert.True(game.FramesUntil(() => game.Tree(Stratagems).Contains("Stratagem_1"), 60), game.Tree("UICamera"));
                    // Only attack stratagems are listed here: Stratagem_1 appears and Stratagem_3
                    // does not. The defence list in the march test shows the reverse.
                    Assert.DoesNotContain("Stratagem_3", game.Tree(Stratagems));
                    // The first cell's confirm picks Stratagem_1, and the chooser must close on
                    // that choice.
                    game.Click(Stratagems + "/CondScroll/Cell(Clone)[0]/BtnOk");
                    Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("StratagemPanel(Clone)"), 60));
                    Assert.Contains("Text \"Stratagem_1\"", game.Tree(Declare + "/StratagemName"));

                    game.Click(Declare + "/BtnDecla");
                    // The declaration and the stored stratagem come from one click, so both are
                    // waited on together.
                    Assert.True(game.FramesUntil(() => war.Declared(ServerWorld.Now()) && city.Stratagems.Count == 1, 100));
                    Assert.Equal(Alliance, war.DeclaredBy);
                    // The server stores one stratagem on the city: id 1, the declaring alliance,
                    // and the attack flag set.
                    Assert.Equal(new object[] { 1, Alliance, true }, new object[] { city.Stratagems[0].Id, city.Stratagems[0].Alliance, city.Stratagems[0].Attack });
                    Assert.DoesNotContain("DeclaWarPanel(Clone)", game.Tree("UICamera"));
                    Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)city.X, (ushort)city.Y).DeclareType == WorldBuildInfo.DeclareTypeEnum.IsDeclaring, 100));
                }
                finally
                {
                    // The city and the role's alliance are released first, then the foe's
                    // alliance.
                    Dismiss(city);
                    Dismiss(foe);
                }
            }
        }

        /// <summary>
        /// The role's alliance, a kingdom, takes the city held by none with the role's army sent
        /// from its tile menu; the army is brought home.
        /// </summary>
        internal ServerWorld.FamousCity TakenByMarch()
        {
            // The role's army must be at home so the chooser lists it.
            March.MarchTests.ArmyAtHome(game);
            ServerWorld.FamousCity city = Kingdom(null, string.Empty);
            // The era is advanced once from 0, and the march starts only after the client's trend
            // data no longer reports the peace world.
            if (World.TrendEra == 0)
                World.AdvanceEra();
            Assert.True(game.FramesUntil(() => !API.DataService.Get<WorldTrendDataService>().InPeaceWorld(), 100));
            // Durability 1, so one fight takes the city; afterwards the server must have restored
            // CITY_DURABILITY.
            World.CityWar(city.X, city.Y).Durability = 1;
            WarMenu.Open(game, city.X, city.Y);
            WarMenu.Press(game, "RedeployButton10");
            Assert.True(game.FramesUntil(() => game.Tree(March.MarchTests.Chooser + "/UI/BigArmyList").Contains("Cell(Clone)"), 100), game.Tree("UICamera"));
            // The city has no NPC defenders here (city_npc_random ships with no rows).
            Assert.DoesNotContain("city_npc_randomHas Exist", game.Log);
            // Picks the first army in the list, then confirms the march on the sure panel.
            game.Click(March.MarchTests.Chooser + "/UI/BigArmyList/Cell(Clone)/Click");
            Assert.True(game.FramesUntil(() => game.Tree(March.MarchTests.Sure).Contains("BtnSureChuZheng"), 100), game.Tree("UICamera"));
            game.Click(March.MarchTests.Sure + "/UI/SurePanel/BtnSureChuZheng");
            // The march is a tile a second on its way; once the city is taken, the army is
            // brought home at once.
            System.DateTime end = System.DateTime.UtcNow.AddSeconds(90);
            while (city.Holder != Alliance && System.DateTime.UtcNow < end)
                game.Frames(10);
            Assert.Equal(Alliance, city.Holder);
            Assert.Equal(ServerWorld.CITY_DURABILITY, World.CityWar(city.X, city.Y).Durability);
            VarStore home = VarStore.CreateVarStore();
            // The withdraw request carries the uid of the first march as a string; the role's army
            // is the only march here.
            home.AddInt(WorldSceneService.CS_SUB_MSG_WITHDRAW_NOW);
            home.AddString(World.Marches[0].Uid);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, home);
            // Waits both for the new holder on the client's tile and for no marches on the server,
            // so the army is home before the next step.
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)city.X, (ushort)city.Y).AllianceName == Alliance && World.Marches.Count == 0, 300));
            return city;
        }

        [Fact]
        public void AnAllianceTakesAFamousCityByMarchAndSetsItsDefenceStratagem()
        {
            // Assigned before the try, so the finally can free the first famous city even when
            // TakenByMarch fails part way.
            ServerWorld.FamousCity city = World.FamousCities[0];
            try
            {
                city = TakenByMarch();
                WarMenu.Open(game, city.X, city.Y);
                WarMenu.Press(game, "RedeployButton36");
                // The defence list shows Stratagem_3 and not Stratagem_1.
                Assert.True(game.FramesUntil(() => game.Tree(Stratagems).Contains("Stratagem_3"), 60), game.Tree("UICamera"));
                Assert.DoesNotContain("Stratagem_1", game.Tree(Stratagems));
                // The second cell's confirm stores stratagem 4 for the holder with the attack flag
                // off, as checked below; the chooser must then close.
                game.Click(Stratagems + "/CondScroll/Cell(Clone)[1]/BtnOk");
                Assert.True(game.FramesUntil(() => city.Stratagems.Count == 1, 100));
                Assert.Equal(new object[] { 4, Alliance, false }, new object[] { city.Stratagems[0].Id, city.Stratagems[0].Alliance, city.Stratagems[0].Attack });
                Assert.DoesNotContain("StratagemPanel(Clone)", game.Tree("UICamera"));
            }
            finally
            {
                Dismiss(city);
            }
        }

        /// <summary>
        /// A declaration is the kingdoms': none on the alliance's own city, none by an alliance
        /// below a kingdom.
        /// </summary>
        [Fact]
        public void ADeclarationOnAnOwnCityOrBelowAKingdomIsRefused()
        {
            // The role's own alliance holds the city.
            ServerWorld.FamousCity city = Kingdom(null, Alliance);
            try
            {
                ServerWorld.CityWarState war = World.CityWar(city.X, city.Y);
                VarStore args = VarStore.CreateVarStore();
                // One request is built here and sent twice: first on the role's own city, then
                // after the city goes to Thebes and the role's alliance drops one state below
                // GUILD_CAPITAL.
                args.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_PVP_START);
                args.AddInt(city.X);
                args.AddInt(city.Y);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, args);
                game.Frames(20);
                Assert.False(war.Declared(ServerWorld.Now()));

                using (OtherPlayer foe = new OtherPlayer(game.Server, "famous-rival", "FamousRival"))
                {
                    // Thebes is made a kingdom and given the city, so the second refusal comes
                    // only from the role's lowered state.
                    RivalKingdom(foe, "Thebes");
                    World.HoldFamousCity(city, "Thebes");
                    World.SetAllianceState(World.FindAlliance(Alliance), KeyConst.GUILD_CAPITAL - 1);
                    Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, args);
                    game.Frames(20);
                    Assert.False(war.Declared(ServerWorld.Now()));
                    // Called inside the using block, so the foe leaves its alliance before its
                    // session ends.
                    Dismiss(foe);
                }
            }
            finally
            {
                Dismiss(city);
            }
        }

        /// <summary>
        /// The holder's upgrade from the city's tile menu: the panel shows the city's level and
        /// starts the upgrade of the city's tile; a cancel by the tile stops it.
        /// </summary>
        [Fact]
        public void TheHoldersUpgradeOfAFamousCityRunsFromItsTileMenu()
        {
            ServerWorld.FamousCity city = Kingdom(null, Alliance);
            const string panel = "UICamera/FamousCityUpgradePanel(Clone)";
            try
            {
                WarMenu.Open(game, city.X, city.Y);
                WarMenu.Press(game, "RedeployButton29");
                Assert.True(game.FramesUntil(() => game.Tree(panel).Contains("CButton [button]"), 100), game.Tree("UICamera"));
                // The NameLevel text must carry the city-name key.
                Assert.Contains("ui_landinfo_cityname", game.Tree(panel + "/NameLevel"));
                game.Click(panel + "/CanLevel/CButton");
                // Once the upgrade starts, the server records an end time under the city.
                Assert.True(game.FramesUntil(() => World.FamousUpgradeEnds.ContainsKey(city), 100));
                Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("FamousCityUpgradePanel(Clone)"), 60), game.Tree("UICamera"));
                VarStore tile = VarStore.CreateVarStore();
                tile.AddInt(city.X);
                tile.AddInt(city.Y);
                // The cancel carries only the tile's x and y, with no sub-command. The same
                // VarStore is reused for the upgrade request below.
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CANCEL_UPLEVEL, tile);
                Assert.True(game.FramesUntil(() => !World.FamousUpgradeEnds.ContainsKey(city), 100));

                // A city another alliance holds takes no upgrade from the role.
                World.HoldFamousCity(city, Holder);
                // With Sparta named as holder, the direct upgrade request must get
                // ERROR_FAMOUS_NOT_HELD back, and no end time may be recorded.
                game.Refused(ServerWorld.ERROR_FAMOUS_NOT_HELD, () => Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_CCG_UPLEVEL, tile));
                Assert.False(World.FamousUpgradeEnds.ContainsKey(city));
            }
            finally
            {
                Dismiss(city);
            }
        }
    }
}
