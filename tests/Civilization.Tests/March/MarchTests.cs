using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using Civilization.Tests.World;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.March
{
    /// <summary>
    /// Job 20: an army marches from the world tile's menu on another role's city (Battle, the
    /// army chooser, the march's confirmation), is shown on the HUD's march strip while it goes,
    /// fights there and comes home; the server holds the march and the battle's report.
    /// </summary>
    [Collection("Game")]
    public class MarchTests
    {
        internal const string Menu = "UICamera/RedeployPanel(Clone)";
        internal const string Chooser = "UICamera/ChooseArmyPanel(Clone)";
        internal const string Sure = "UICamera/ChooseArmySurePanel(Clone)";
        internal const string Strip = "UICamera/MainPanel(Clone)/LeftMidPart/ArmyList";
        internal const string RivalAccount = "march-rival";
        internal const string RivalName = "Rival";

        private readonly RunningGame game;

        public MarchTests(RunningGame game)
        {
            this.game = game;
        }

        internal static ServerRole Role(RunningGame game)
        {
            return game.Server.World.FindAccount(RunningGame.Account).Roles[0];
        }

        /// <summary>The hero joins the army in the slot (1 leads it), as the formation panel asks (201, 1).</summary>
        internal static void AddHero(string cityUid, ServerViewObj army, int slot, ServerViewObj hero)
        {
            VarStore add = VarStore.CreateVarStore();
            add.AddInt((int)FormationService.CS_SUB_MSG.CS_SUB_MSG_ARMY_ADD);
            add.AddString(cityUid);
            add.AddString(army.GetString("UniqueID"));
            add.AddInt(slot);
            add.AddString(hero.GetString("UniqueID"));
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, add);
        }

        /// <summary>
        /// On the world map, with an army formed with a hero (as the formation panel forms it),
        /// idle at home.
        /// </summary>
        internal static ServerViewObj ArmyAtHome(RunningGame game)
        {
            WorldSceneTests.ToWorld(game);
            // Panels an earlier test left open over the map are backed out of, as a player does.
            for (int i = 0; i < 10 && LeftOpen(game); i++)
            {
                API.UIService.Back();
                game.Frames(2);
            }
            ArmiesHome(game);
            ServerRole role = Role(game);
            ServerArmies armies = game.Server.World.ArmiesOf(role);
            ServerViewObj army = armies.Armies.Find(a => a.GetString("ChiefUID").Length > 0);
            if (army == null)
            {
                army = armies.Armies.Find(a => a.GetString("ChiefUID").Length == 0);
                ServerViewObj hero = game.Server.World.HeroesOf(role).Heroes.Find(h => h.GetString("ArmyUID").Length == 0);
                AddHero(game.Server.World.CityOf(role).Uid, army, 1, hero);
            }
            ArmyInfoService held = API.DataService.Get<ArmyInfoService>();
            Assert.True(game.FramesUntil(() => new List<ArmyInfo>(held.ArmyList.Values).Exists(a => a.strUID == army.GetString("UniqueID") && a.generalUID.Length > 0 && a.nReturnX == role.MainCityX
                && a.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL
                && API.DataService.Get<GeneralInfoService>().GetGeneralByUID(a.generalUID)?.strArmyID == a.strUID), 200));
            return army;
        }

        /// <summary>
        /// Another role, with its main city in the fixture's province; the player's map shows it
        /// once scrolled to.
        /// </summary>
        internal static ServerWorld.WorldCity RivalCity(RunningGame game, OtherPlayer rival)
        {
            ServerWorld.WorldCity city = game.Server.World.WorldCities().Find(c => c.Owner.Name == RivalName);
            if (city == null)
            {
                VarStore born = VarStore.CreateVarStore();
                born.AddInt(3);
                rival.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_CREATE_ROLE, born);
                rival.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_CREATE_ROLE);
                city = game.Server.World.WorldCities().Find(c => c.Owner.Name == RivalName);
            }
            WorldMapManager.Instance.QueryRangInfo(city.X, city.Y, true);
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)city.X, (ushort)city.Y) != null, 200));
            return city;
        }

        /// <summary>
        /// The tile menu on the city, its Battle button, the army's cell in the chooser and the
        /// confirmation's march button.
        /// </summary>
        internal static void MarchOn(RunningGame game, ServerWorld.WorldCity city)
        {
            TileMenuTests.TapTile(city.X, city.Y);
            Assert.True(game.FramesUntil(() => game.Tree(Menu + "/UI/SubGo/btns").Contains("Button(Clone) [button]"), 200), game.Tree(Menu));
            game.Click(Menu + "/UI/SubGo/btns/Button(Clone)");
            Assert.True(game.FramesUntil(() => game.Tree(Chooser + "/UI/BigArmyList").Contains("Cell(Clone)"), 100), game.Tree("UICamera"));
            game.Click(Chooser + "/UI/BigArmyList/Cell(Clone)/Click");
            Assert.True(game.FramesUntil(() => game.Tree(Sure).Contains("BtnSureChuZheng"), 100), game.Tree("UICamera"));
            game.Click(Sure + "/UI/SurePanel/BtnSureChuZheng");
        }

        [Fact]
        public void AnArmyMarchesOnAnotherRolesCityFightsAndComesHome()
        {
            ServerViewObj army = ArmyAtHome(game);
            ServerRole role = Role(game);
            int reports = role.Tables.ContainsKey(ServerWorld.REPORT_TABLE) ? role.Tables[ServerWorld.REPORT_TABLE].Rows.Count : 0;
            using (OtherPlayer rival = new OtherPlayer(game.Server, RivalAccount, RivalName))
            {
                ServerWorld.WorldCity city = RivalCity(game, rival);
                MarchOn(game, city);

                MarchingRecordService marches = API.DataService.Get<MarchingRecordService>();
                Assert.True(game.FramesUntil(() => marches.MineArmy.Count == 1, 100), game.Log);
                ServerMarch march = game.Server.World.Marches.Find(m => m.Army == army);
                Assert.NotNull(march);
                Assert.Equal(new[] { city.X, city.Y }, march.To);
                Assert.Equal(new[] { role.MainCityX, role.MainCityY }, march.From);
                MarchInfo shown = marches.MineArmy[0];
                Assert.Equal(march.Uid, shown.uniqueId);
                Assert.Equal(march.End, shown.endTime);
                Assert.Equal(ServerWorld.ARMY_MARCHING, army.GetInt("MoveStatus"));
                Assert.True(game.FramesUntil(() => game.Tree(Strip).Contains("Cell(Clone)"), 100));
                Assert.DoesNotContain("ChooseArmyPanel(Clone)", game.Tree("UICamera"));

                // It arrives, fights, and its report reaches the client, whose HUD slides in the
                // report's preview; its read button opens the report's overview. Then it comes home.
                ReportsHeld(game, reports + 1, 600);
                string tip = "UICamera/MainPanel(Clone)/RightBottomPart/ReportTip";
                Assert.True(game.FramesUntil(() => game.Tree(tip).Contains("pos \"UIBattleReport_Area"), 30), game.Tree("UICamera/MainPanel(Clone)/RightBottomPart"));
                game.Click(tip + "/readReport");
                string overview = "UICamera/BattleReportOverView(Clone)";
                Assert.True(game.FramesUntil(() => game.Tree(overview + "/ScrollRect").Contains("\"BattleReportWin\""), 100), game.Tree("UICamera"));
                game.Click(overview + "/UIFrame/btnClose");
                Assert.True(game.FramesUntil(() => game.Server.World.Marches.Count == 0 && marches.MineArmy.Count == 0, 2400));
                Assert.Equal(ServerWorld.ARMY_IDLE, army.GetInt("MoveStatus"));
                ArmyInfo home = API.DataService.Get<ArmyInfoService>().ArmyList.Values.Find(a => a.strUID == army.GetString("UniqueID"));
                Assert.True(game.FramesUntil(() => home.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL, 60));
                Assert.True(game.FramesUntil(() => !game.Tree(Strip).Contains("Cell(Clone)"), 100));
                VarStore report = role.Tables[ServerWorld.REPORT_TABLE].Rows[reports];
                Assert.Equal(new[] { city.X, city.Y }, new[] { (int)report.GetShort(3), (int)report.GetShort(4) });
                Assert.Contains(RivalName, report.GetWideStr(11));

                // The battle was computed by the client's battle engine, which the server handed
                // both sides: the report's detail holds them and the engine's result.
                ServerReportDetail detail = game.Server.World.ReportDetail(report.GetString(1));
                Assert.Contains("\"soldierCount\":" + army.GetInt("SoldierCountMax"), detail.Attack);
                Assert.StartsWith("{\"team\":[", detail.Defend);
                Assert.Contains("\"heroId\":", detail.Result);
                Assert.Equal(ServerWorld.FIGHT_WIN, (int)report.GetShort(5));
                Assert.Equal(0, game.Server.World.BattlesComputing);
                Assert.DoesNotContain("DllNotFoundException", game.Log);
            }
        }

        /// <summary>
        /// An army already out is refused a second march: its row in the army chooser shows it
        /// marching and takes no tap, so no confirmation opens, and the server holds its one march.
        /// </summary>
        [Fact]
        public void AnArmyOnTheMarchIsRefusedASecondMarch()
        {
            ServerViewObj army = ArmyAtHome(game);
            using (OtherPlayer rival = new OtherPlayer(game.Server, RivalAccount, RivalName))
            {
                ServerWorld.WorldCity city = RivalCity(game, rival);
                MarchOn(game, city);
                Assert.True(game.FramesUntil(() => API.DataService.Get<MarchingRecordService>().MineArmy.Count == 1, 100));
                ArmyInfo shown = API.DataService.Get<ArmyInfoService>().ArmyList.Values.Find(a => a.strUID == army.GetString("UniqueID"));
                Assert.True(game.FramesUntil(() => shown.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_MARCH, 60));

                TileMenuTests.TapTile(city.X, city.Y);
                Assert.True(game.FramesUntil(() => game.Tree(Menu + "/UI/SubGo/btns").Contains("Button(Clone) [button]"), 200), game.Tree(Menu));
                game.Click(Menu + "/UI/SubGo/btns/Button(Clone)");
                Assert.True(game.FramesUntil(() => game.Tree(Chooser + "/UI/BigArmyList").Contains("Cell(Clone)"), 100), game.Tree("UICamera"));
                Assert.Contains("Text \"ArmyDynamicStatus1\"", game.Tree(Chooser + "/UI/BigArmyList/Cell(Clone)/BaseHero/state"));
                Assert.Contains("nothing takes a click", game.Run("click " + Chooser + "/UI/BigArmyList/Cell(Clone)/Click"));
                Assert.DoesNotContain("ChooseArmySurePanel(Clone)", game.Tree("UICamera"));
                Assert.Single(game.Server.World.Marches);
                game.Run("click " + Chooser + "/UI/BtnClose");
                Assert.True(game.FramesUntil(() => AllHome(game), 2400));
            }
        }

        // The panels of a march and of a trade house, which open over the map.
        private static readonly string[] MarchPanels = { "RedeployPanel", "ChooseArmyPanel", "ChooseArmySurePanel", "CDialogPanel", "BoursePanel", "BourseRepayPanel", "EquipLotteryPanel", "TradeExchangePanel" };

        private static bool LeftOpen(RunningGame game)
        {
            string ui = game.Tree("UICamera");
            return System.Array.Exists(MarchPanels, p => ui.Contains("\n  " + p + "(Clone)"));
        }

        /// <summary>
        /// Every army of the role home: one that an earlier test left out (on its way, on a tile,
        /// at a trade house) is called home from the HUD's march strip, its cell's detail and the
        /// detail's Return, and awaited with those on their way home.
        /// </summary>
        internal static void ArmiesHome(RunningGame game)
        {
            if (AllHome(game))
                return;
            WorldSceneTests.ToWorld(game);
            game.FramesUntil(() => game.Server.World.BattlesComputing == 0, 600);
            int cells = game.Tree(Strip).Split("\n  Cell(Clone)").Length - 1;
            for (int i = 0; i < cells; i++)
            {
                game.Click(Strip + "/Cell(Clone)[" + i + "]/Button");
                if (game.FramesUntil(() => game.Tree(MarchOrderTests.Detail).Contains("\"MainPanel_Return\""), 30))
                    game.Click(MarchOrderTests.Detail + "/Cell(Clone)/BackButton");
            }
            Assert.True(game.FramesUntil(() => AllHome(game), 6000), game.Tree(Strip));
        }

        /// <summary>No march out, no battle fought, every army of the role at home.</summary>
        internal static bool AllHome(RunningGame game)
        {
            return game.Server.World.Marches.Count == 0 && game.Server.World.BattlesComputing == 0
                && game.Server.World.ArmiesOf(Role(game)).Armies.TrueForAll(a => a.GetInt("MoveStatus") == ServerWorld.ARMY_IDLE);
        }

        /// <summary>The server holds the count of reports, and the client's list has them too.</summary>
        internal static void ReportsHeld(RunningGame game, int count, int frames)
        {
            ServerRole role = Role(game);
            Assert.True(game.FramesUntil(() => role.Tables.ContainsKey(ServerWorld.REPORT_TABLE) && role.Tables[ServerWorld.REPORT_TABLE].Rows.Count == count, frames));
            Assert.True(game.FramesUntil(() => Helper.Net.GetCurrentPlayer().GetRecord(ServerWorld.REPORT_TABLE).GetRowCount() == count, 60));
        }
    }
}
