using System.Linq;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Tests.Army;
using Civilization.Tests.March;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using Civilization.Tests.War;
using Civilization.Tests.World;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.WorldMap
{
    /// <summary>
    /// The role's cities: a town of its province taken by a march as a branch city, a branch city
    /// made the main city from its tile menu, and the main city moved; a tile another city stands
    /// on takes no city.
    /// </summary>
    [Collection("Game")]
    public class CityMoveTests
    {
        private const string Tips = "UICamera/CommonTpsPanel(Clone)/Root/";
        private const string ReportButton = "UICamera/MainPanel(Clone)/RightBottomPart/LayoutGroup/ReportButton";
        private const string Selector = "UICamera/MainPanel(Clone)/MidTopPart/Statics/ChangeCity/imgCityName";
        private const string CityButton = "UICamera/MainPanel(Clone)/RightBottomPart/CityButton";
        private readonly RunningGame game;

        public CityMoveTests(RunningGame game)
        {
            this.game = game;
        }

        private ServerWorld.WorldCity MainCity()
        {
            return game.Server.World.WorldCities().Find(c => c.Owner.Name == RunningGame.RoleName && c.Main);
        }

        /// <summary>The tile of the province's town of that index (Towns.cs).</summary>
        private static IntVector2 Town(RunningGame game, int index)
        {
            ServerProvince province = MarchTests.Role(game).Province;
            return new IntVector2(province.CenterX + ServerWorld.TOWN_OFFSETS[index][0], province.CenterY + ServerWorld.TOWN_OFFSETS[index][1]);
        }

        /// <summary>The tile menu over the town or city on the tile, with the map moved there as a player scrolls to it.</summary>
        internal static void OpenMenu(RunningGame game, IntVector2 tile)
        {
            if (API.UIService.StateRunning<RedeployPanelService>())
                API.UIService.Close<RedeployPanelService>();
            WorldMapManager.Instance.OnWorldMapGotoPos(tile.x, tile.y);
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)tile.x, (ushort)tile.y) != null, 200));
            // The view moves there over some frames.
            game.Frames(60);
            TileMenuTests.TapTile(tile.x, tile.y);
            Assert.True(game.FramesUntil(() => game.Tree(WarMenu.Menu).Contains("Button(Clone)"), 200), game.Tree(WarMenu.Menu));
        }

        /// <summary>
        /// The role's army sent on the town from its tile menu's Battle button beats its
        /// barbarians and comes home; the town is the role's.
        /// </summary>
        private static ServerWorld.WorldCity TakeTown(RunningGame game, IntVector2 town)
        {
            MarchTests.ArmyAtHome(game);
            OpenMenu(game, town);
            WarMenu.Press(game, "RedeployButton10");
            Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Chooser + "/UI/BigArmyList").Contains("Cell(Clone)"), 100), game.Tree("UICamera"));
            game.Click(MarchTests.Chooser + "/UI/BigArmyList/Cell(Clone)/Click");
            Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Sure).Contains("BtnSureChuZheng"), 100), game.Tree("UICamera"));
            game.Click(MarchTests.Sure + "/UI/SurePanel/BtnSureChuZheng");
            Assert.True(game.FramesUntil(() => API.DataService.Get<CityInfoService>().GetCityByPos(town.x, town.y) != null, 6000), game.Log);
            Assert.True(game.FramesUntil(() => MarchTests.AllHome(game), 6000));
            return game.Server.World.WorldCities().Find(c => c.X == town.x && c.Y == town.y);
        }

        /// <summary>The first of the province's towns that still stands.</summary>
        private static IntVector2 StandingTown(RunningGame game)
        {
            for (int i = 0; ; i++)
                if (game.Server.World.FindTown(Town(game, i).x, Town(game, i).y) != null)
                    return Town(game, i);
        }

        /// <summary>A branch city of the role's that was a town: one it holds, or the first town it takes.</summary>
        internal static ServerWorld.WorldCity BranchCity(RunningGame game)
        {
            WarMenu.ToWorld(game);
            ServerWorld.WorldCity held = game.Server.World.WorldCities().Find(c => c.Owner.Name == RunningGame.RoleName && !c.Main
                && System.Array.Exists(ServerWorld.TOWN_OFFSETS, o => c.X == c.Owner.Province.CenterX + o[0] && c.Y == c.Owner.Province.CenterY + o[1]));
            return held ?? TakeTown(game, StandingTown(game));
        }

        [Fact]
        public void AMarchThatBeatsATownsBarbariansTakesTheTownAsABranchCity()
        {
            WarMenu.ToWorld(game);
            IntVector2 town = StandingTown(game);
            string name = game.Server.World.FindTown(town.x, town.y).Town;

            ServerWorld.WorldCity city = TakeTown(game, town);
            Assert.Equal(name, city.Name);
            Assert.False(city.Main);
            Assert.Null(game.Server.World.FindTown(town.x, town.y));
            Civilization.GameLogic.ServerData.City shown = API.DataService.Get<CityInfoService>().GetCityByPos(town.x, town.y);
            Assert.Equal(city.Uid, shown.strUID);
            Assert.Equal(name, shown.strName);
            Assert.False(shown.nMainCity);
            // The map shows it as the role's, whose tile menu offers a branch city's actions.
            OpenMenu(game, town);
            Assert.True(game.FramesUntil(() => WarMenu.Button("RedeployButton11") != null, 100), game.Tree(WarMenu.Menu));
            API.UIService.Close<RedeployPanelService>();

            // The march's report, from the HUD's reports, says the town was taken, and names it.
            string uid = MarchTests.Role(game).Tables[ServerWorld.REPORT_TABLE].Rows.FindLast(r => r.GetShort(3) == town.x && r.GetShort(4) == town.y).GetString(1);
            game.Click(ReportButton);
            string list = ReportTests.Reports + "/ReportNode/ReportScroll";
            Assert.True(game.FramesUntil(() => game.Tree(list).Contains("__" + uid), 100), game.Tree(list));
            string row = list + "/" + game.Tree(list).Split('\n').First(l => l.Contains("__" + uid)).Trim();
            Assert.Contains("zhanlingcity \"UIBattleReport_zhan\"", game.Tree(row));
            game.Click(row + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(ReportTests.OverView + "/ScrollRect").Contains("\"UIBattleReport_zhanLingChengShi\""), 100), game.Tree(ReportTests.OverView));
            Assert.Equal(name, API.DataService.Get<BattleReportDataService>().GetBattleReportUnitByUID(uid).GetAttackTargetName());
            game.Click(ReportTests.OverView + "/UIFrame/btnClose");
            game.Click(ReportTests.Reports + "/UIFrame/btnClose");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("\n  BattleReportPanel(Clone)"), 60));
        }

        /// <summary>
        /// In the inner city the city selector's next button loads the branch city's scene (its
        /// castle alone, at the city's level, the city button's branch city label, its name in the
        /// selector), and its previous button the main city's again.
        /// </summary>
        [Fact]
        public void TheInnerCitySwitchesToTheBranchCityAndBack()
        {
            ServerWorld.WorldCity branch = BranchCity(game);
            ServerWorld.WorldCity main = MainCity();
            Civilization.Tests.Challenge.TrainingTests.ToCity(game);
            Assert.True(game.FramesUntil(() => game.Tree("BuildRoot").Contains("Build_12_"), 300), game.Tree("BuildRoot"));
            try
            {
                SwitchTo("btnGoRightCity", branch.Name);
                string scene = game.Tree("BuildRoot");
                Assert.Contains("Build_1_" + branch.Level, scene);
                Assert.DoesNotContain("Build_12_", scene);
                Assert.Contains("\"UI_Main_Func_Out_SubCity\"", game.Tree(CityButton));
            }
            finally
            {
                SwitchTo("btnGoLeftCity", main.Name);
            }
            Assert.Contains("Build_12_", game.Tree("BuildRoot"));
            Assert.Contains("\"UI_Main_Func_Out\"", game.Tree(CityButton));
        }

        /// <summary>
        /// The selector's button pressed until the city of that name is shown, each city's scene
        /// built anew before the next press.
        /// </summary>
        private void SwitchTo(string button, string name)
        {
            for (int i = 0; i < 8 && !game.Tree(Selector).Contains("\"" + name + "\""); i++)
            {
                UnityEngine.GameObject scene = UnityEngine.GameObject.Find("BuildRoot");
                game.Click(Selector + "/" + button);
                Assert.True(game.FramesUntil(() => UnityEngine.GameObject.Find("BuildRoot") != scene && game.Tree("BuildRoot").Contains("Build_") && game.Tree(Selector).Contains(button), 300), game.Log);
            }
            Assert.Contains("\"" + name + "\"", game.Tree(Selector));
        }

        /// <summary>
        /// The branch city's tile menu makes it the main city, confirmed in its dialog: the server
        /// and the client hold it as the main city, and the old main city is a branch city, whose
        /// menu makes it the main city again.
        /// </summary>
        [Fact]
        public void ABranchCitysMenuMakesItTheMainCity()
        {
            ServerWorld.WorldCity branch = BranchCity(game);
            ServerWorld.WorldCity main = MainCity();

            MakeMain(branch);
            try
            {
                Assert.Equal(branch.Uid, MainCity().Uid);
                Assert.False(game.Server.World.WorldCities().Find(c => c.Uid == main.Uid).Main);
                Assert.Equal(new IntVector2(branch.X, branch.Y), API.Role.MainCityPos);
            }
            finally
            {
                // The main city the other tests find.
                MakeMain(main);
            }
            Assert.Equal(new IntVector2(main.X, main.Y), API.Role.MainCityPos);
        }

        private void MakeMain(ServerWorld.WorldCity city)
        {
            OpenMenu(game, new IntVector2(city.X, city.Y));
            WarMenu.Press(game, "RedeployButton11");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("CommonTpsPanel(Clone)"), 50), game.Tree("UICamera"));
            game.Click(Tips + "Sure");
            // The city's tile comes in the move's answer, after the main city's uid.
            Assert.True(game.FramesUntil(() => API.Role.MainCityUID == city.Uid && API.Role.MainCityPos == new IntVector2(city.X, city.Y), 100), API.Role.MainCityUID);
        }

        /// <summary>
        /// With the main city lost (as to an occupier), the city list opens by itself and the HUD
        /// offers its change-city button; the list shows the branch city, whose set-main button,
        /// confirmed, makes it the main city again.
        /// </summary>
        [Fact]
        public void WithTheMainCityLostTheCityListMakesTheBranchCityTheMainCity()
        {
            ServerWorld.WorldCity branch = BranchCity(game);
            ServerWorld.WorldCity main = MainCity();
            Assert.True(game.Server.World.LoseMainCity(branch.Owner, RolePropertyManager.LostCityReasonType.LOST_REASON_BE_OCCUPY));
            string list = "UICamera/CityPanle(Clone)/VerticalScrollRect";
            try
            {
                Assert.True(game.FramesUntil(() => game.Tree(list).Contains("\"" + branch.Name + "\""), 300), game.Tree("UICamera"));
                game.Click("UICamera/CityPanle(Clone)/UIFrame/btnClose");
                game.Click("UICamera/MainPanel(Clone)/MidMidPart/ChangeCityButton");
                Assert.True(game.FramesUntil(() => game.Tree(list).Contains("\"" + branch.Name + "\""), 100), game.Tree("UICamera"));

                int row = API.DataService.Get<CityInfoService>().CityList.FindIndex(c => c.strUID == branch.Uid);
                game.Click(list + "/Cell(Clone)[" + row + "]/SetMainCity");
                Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("CommonTpsPanel(Clone)"), 50), game.Tree("UICamera"));
                game.Click(Tips + "Sure");
                Assert.True(game.FramesUntil(() => API.Role.MainCityUID == branch.Uid && API.Role.IsMainCityExist && API.Role.MainCityPos == new IntVector2(branch.X, branch.Y), 100), API.Role.MainCityUID);
                Assert.Equal(branch.Uid, MainCity().Uid);
                Assert.DoesNotContain("CityPanle(Clone)", game.Tree("UICamera"));
            }
            finally
            {
                // The main city goes back to the tile the other tests find it on (the branch city
                // made the main city first, if the test stopped before).
                if (MainCity() == null)
                    Send(CityConvertService.C2S_CONVERTCITY_MSG.CS_SUB_MSG_MAIN_MIGRATION, branch.Uid);
                Send(CityConvertService.C2S_CONVERTCITY_MSG.CS_SUB_MSG_MAIN_MIGRATION_PAY, main.X, main.Y);
                Assert.True(game.FramesUntil(() => API.Role.MainCityPos == new IntVector2(main.X, main.Y), 100));
            }
        }

        /// <summary>The move of the main city to the tile, confirmed in its dialog.</summary>
        private void MoveTo(int x, int y)
        {
            API.DataService.Get<CityConvertService>().ImmediatelyMoveCity(x, y, false);
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("CommonTpsPanel(Clone)"), 50), game.Tree("UICamera"));
            game.Click(Tips + "Sure");
        }

        /// <summary>A city move sent as the city service sends it.</summary>
        private static void Send(CityConvertService.C2S_CONVERTCITY_MSG sub, params object[] values)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt((int)sub);
            foreach (object value in values)
            {
                if (value is int)
                    args.AddInt((int)value);
                else
                    args.AddString((string)value);
            }
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CITY_MIGRATION, args);
        }

        /// <summary>
        /// A town's tile menu offers the move of the main city only in a province the role's
        /// alliance holds passage through: with the famous city between the role's province and
        /// the next taken by the alliance's march, the move, confirmed, takes the main city onto
        /// the next province's town, the town leaves the map, and the move is counted.
        /// </summary>
        [Fact]
        public void WhereTheAllianceHoldsTheFamousCityATownsMenuMovesTheMainCityThere()
        {
            WorldSceneTests.ToWorld(game);
            ServerWorld.WorldCity city = MainCity();
            // The famous city's other province, where no other role's city stands: the client
            // takes an area another role holds a city in for enemy land, which the pass keeps closed.
            ServerWorld.FamousCity famousCity = game.Server.World.FamousCities[0];
            ServerProvince province = game.Server.World.FindProvince(System.Array.Find(famousCity.Neighbours, p => p != city.Owner.Province.Id));
            int[] offset = ServerWorld.TOWN_OFFSETS[ServerWorld.TOWN_OFFSETS.Length - 1];
            IntVector2 town = new IntVector2(province.CenterX + offset[0], province.CenterY + offset[1]);
            Assert.NotNull(game.Server.World.FindTown(town.x, town.y));
            OpenMenu(game, town);
            Assert.Null(WarMenu.Button("RedeployButton17"));
            int moves = API.Role.MigrateCount;

            FamousCityTests famous = new FamousCityTests(game);
            try
            {
                famousCity = famous.TakenByMarch();
                OpenMenu(game, town);
                WarMenu.Press(game, "RedeployButton17");
                Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("CommonTpsPanel(Clone)"), 50), game.Tree("UICamera"));
                game.Click(Tips + "Sure");
                Assert.True(game.FramesUntil(() => API.Role.MainCityPos == town, 100), API.Role.MainCityPos.ToString());
                Assert.Equal(new[] { town.x, town.y }, new[] { MainCity().X, MainCity().Y });
                Assert.Equal(city.Uid, MainCity().Uid);
                Assert.Null(game.Server.World.FindTown(town.x, town.y));
                Assert.True(game.FramesUntil(() => API.Role.MigrateCount == moves + 1, 50));
            }
            finally
            {
                // The main city goes back to the tile the other tests find it on.
                Send(CityConvertService.C2S_CONVERTCITY_MSG.CS_SUB_MSG_MAIN_MIGRATION_PAY, city.X, city.Y);
                Assert.True(game.FramesUntil(() => API.Role.MainCityPos == new IntVector2(city.X, city.Y), 100));
                famous.Dismiss(famousCity);
            }
        }

        /// <summary>
        /// A move onto another role's city, or next to it, leaves the main city where it stands.
        /// </summary>
        [Fact]
        public void NoMoveTakesTheMainCityOntoAnotherCity()
        {
            WorldSceneTests.ToWorld(game);
            using (OtherPlayer other = new OtherPlayer(game.Server, "move-beta", "MoveBeta"))
            {
                VarStore born = VarStore.CreateVarStore();
                born.AddInt(1);
                born.AddInt(game.Server.World.Provinces[0].Id);
                other.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_CREATE_ROLE, born);
                other.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_CREATE_ROLE);
                ServerWorld.WorldCity occupied = game.Server.World.WorldCities().Find(c => c.Owner.Name == "MoveBeta");
                ServerWorld.WorldCity city = MainCity();
                IntVector2 before = API.Role.MainCityPos;

                MoveTo(occupied.X, occupied.Y);
                MoveTo(occupied.X + 1, occupied.Y - 2);
                game.Frames(20);
                Assert.Equal(new[] { city.X, city.Y }, new[] { MainCity().X, MainCity().Y });
                Assert.Equal(before, API.Role.MainCityPos);
            }
        }
    }
}
