using System;
using System.Collections.Generic;
using System.Reflection;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Service;
using Civilization.Tests.Army;
using Civilization.Tests.Assist;
using Civilization.Tests.City;
using Civilization.Tests.Heroes;
using Civilization.Tests.March;
using Civilization.Tests.Support;
using Civilization.Tests.Troops;
using Civilization.Tests.World;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.War
{
    /// <summary>
    /// The singularity site the world lays in the role's province, beside its city: on the map
    /// around the main city, a tap on it opens its panel, which shows the study state the server
    /// holds for the site, and whose study button opens the army picker for the study; an army
    /// with an explorer marches to it, studies it and comes home.
    /// </summary>
    [Collection("Game")]
    public class SingularityTests
    {
        private const string Panel = "UICamera/SingularityPanel(Clone)";
        private const string Sure = "UICamera/SingularityArmySurePanel(Clone)/UI/SurePanel";
        private readonly RunningGame game;

        public SingularityTests(RunningGame game)
        {
            this.game = game;
        }

        private ServerWorld.WorldSingularity Site()
        {
            ServerProvince province = MarchTests.Role(game).Province;
            ServerWorld.WorldSingularity site = game.Server.World.Singularities.Find(s => s.X == province.CenterX + ServerWorld.SINGULARITY_OFFSET_X && s.Y == province.CenterY + ServerWorld.SINGULARITY_OFFSET_Y);
            Assert.NotNull(site);
            return site;
        }

        /// <summary>
        /// The role's explorer: when it has none, a Hero1004 (whose policy reaches the explorer's),
        /// recruited at the tavern, takes the career from its card.
        /// </summary>
        private ServerViewObj Explorer(ServerRole role)
        {
            List<ServerViewObj> heroes = game.Server.World.HeroesOf(role).Heroes;
            Predicate<ServerViewObj> explorer = h => h.GetInt("AssistJob") == (int)HeroAssistDef.AssistJobType.AJT_EXPLORER;
            if (!heroes.Exists(explorer))
            {
                BourseTests.FreeHero(game, role, "Hero1004");
                BagTests.OpenBag(game, 0, "Hero1004");
                game.Click(BagTests.Bag + "/GeneralScroll/Hero1004");
                Assert.True(game.FramesUntil(() => game.Tree("UICamera/NewHeroCardInfoPanel(Clone)").Contains("AJJob [button]"), 60));
                game.Click("UICamera/NewHeroCardInfoPanel(Clone)/FF/Controls1/Choice/SubBtns/AJJob");
                if (game.Tree("UICamera").Contains("AssistInfoPanel(Clone)"))
                {
                    game.Click("UICamera/AssistInfoPanel(Clone)/Area/G/Bottom/BtnTurn");
                    game.Click("UICamera/MessagePanel(Clone)/hideNode/Bg/Yes");
                }
                Assert.True(game.FramesUntil(() => game.Tree(CareerTests.Learn + "Top/ProfessionScroll").Contains("AJT_EXPLORER_Desc"), 60), game.Tree("UICamera"));
                game.Click(CareerTests.Learn + "Top/ProfessionScroll/Cell(Clone)[2]/btn");
                game.Click(CareerTests.Learn + "Bottom/LearnBtn");
                Assert.True(game.FramesUntil(() => heroes.Exists(explorer) && API.DataService.Get<GeneralInfoService>().GetGenerals.Exists(g => g.strUID == heroes.Find(explorer).GetString("UniqueID") && g.AssistJob == HeroAssistDef.AssistJobType.AJT_EXPLORER), 60), game.Tree("UICamera"));
                // The card's career shows the explorer's skill.
                game.Click("UICamera/NewHeroCardInfoPanel(Clone)/FF/Controls1/Choice/SubBtns/AJJob");
                Assert.True(game.FramesUntil(() => game.Tree("UICamera/AssistInfoPanel(Clone)/Area/G/Mid/SkillScroll").Contains("AJSkill_Name_101"), 60), game.Tree("UICamera"));
                API.UIService.Close<AssistInfoPanelService>();
                CareerTests.CloseCard(game);
            }
            return heroes.Find(explorer);
        }

        /// <summary>The world's era as the client hears it, on asking as the trend panel does.</summary>
        private void Era(int era)
        {
            game.Server.World.TrendEra = era;
            VarStore query = VarStore.CreateVarStore();
            query.AddInt(1);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_WORLD_TREND, query);
            Assert.True(game.FramesUntil(() => (int)API.DataService.Get<WorldTrendDataService>().CurAgeId == era, 100));
        }

        /// <summary>
        /// Taps the site on the map, from the map around the main city, and waits for its panel
        /// with the server's study state.
        /// </summary>
        private SingularityDataService.SingularityInfo OpenSite(ServerWorld.WorldSingularity site)
        {
            WorldMapManager.Instance.OnWorldMapGotoPos(MarchTests.Role(game).MainCityX, MarchTests.Role(game).MainCityY, true, false, 0, 0);
            game.Frames(5);
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)site.X, (ushort)site.Y)?.CityType == CityType.CONF_CITY_TYPE_PERSONAL_SINGULARITY, 300));
            SingularityDataService service = API.DataService.Get<SingularityDataService>();
            SingularityDataService.SingularityInfo before = service.GetSingularityInfo(site.X, site.Y);
            TileMenuTests.TapTile(site.X, site.Y);
            Assert.True(game.FramesUntil(() => game.Tree(Panel).Contains("Name \"Singularity_Name_1\"") && service.GetSingularityInfo(site.X, site.Y) != before, 100), game.Tree("UICamera"));
            return service.GetSingularityInfo(site.X, site.Y);
        }

        [Fact]
        public void TheProvincesSiteIsTappedOnTheMapAndItsStudyAsksForAnExplorersArmy()
        {
            MarchTests.ArmyAtHome(game);
            ServerWorld.WorldSingularity site = Site();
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

            // The study goes on in the army picker, which marks an army with no explorer among its
            // heroes and says why.
            game.Click(Panel + "/Area/StudyBtn");
            string cell = MarchTests.Chooser + "/UI/BigArmyList/Cell(Clone)";
            Assert.True(game.FramesUntil(() => game.Tree(cell).Contains("ArmyDynamicStatus_IncongruentAssistSkill") && !game.Tree("UICamera").Contains("SingularityPanel(Clone)"), 60), game.Tree("UICamera"));
            Assert.Contains("Text (1) \"UI_SingularityStudy\"", game.Tree(MarchTests.Chooser));
            Assert.Contains("Text \"tips_singularity_error_100\"", game.Tree(MarchTests.Chooser + "/UI/Tip"));
            Assert.DoesNotContain("FileName=skill_focus", game.Log);
            // Its confirmation offers no study.
            game.Click(cell + "/Click");
            Assert.True(game.FramesUntil(() => game.Tree(Sure).Contains("BtnSureStudy [button disabled]"), 100), game.Tree("UICamera"));
            game.Run("click " + Sure + "/BtnSureStudy");
            game.Frames(10);
            Assert.Empty(game.Server.World.Marches);
            game.Click(Sure + "/CloseBtn");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("SingularityArmySurePanel(Clone)"), 60), game.Tree("UICamera"));
            game.Click(MarchTests.Chooser + "/UI/BtnClose");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("ChooseArmyPanel(Clone)") && game.Tree("UICamera/MainPanel(Clone)").Contains("RightBottomPart"), 60), game.Tree("UICamera"));
        }

        /// <summary>
        /// The role's explorer's army, in the Renaissance, when explorers may be taken on: a hero
        /// recruited at the tavern learns the career from its card and, in no army, forms one (a
        /// second army formed before is dissolved to make room); formed tells that it did.
        /// </summary>
        private ServerViewObj ExplorersArmy(out ServerViewObj explorer, out bool formed)
        {
            ServerViewObj home = MarchTests.ArmyAtHome(game);
            ServerRole role = MarchTests.Role(game);
            ServerArmies armies = game.Server.World.ArmiesOf(role);
            Era((int)WorldDef.AgeIDEnum.Renaissance);
            ServerViewObj hero = explorer = Explorer(role);
            ServerViewObj army = armies.Find(hero.GetString("ArmyUID"));
            formed = army == null;
            if (formed)
            {
                ServerViewObj other = armies.Armies.Find(a => a != home && a.GetString("ChiefUID").Length > 0);
                if (armies.Formed >= ServerWorld.ARMY_LIMIT)
                    Dissolve(game.Server.World.HeroesOf(role).FindHero(other.GetString("ChiefUID")));
                ArmyTests.OpenArmyPanel(game);
                game.Click(ArmyTests.ArmyPanel + "/CreatArmy");
                Assert.True(game.FramesUntil(() => game.Tree(ArmyTests.Formation).Contains(hero.GetString("UniqueID")), 100));
                ArmyTests.DragCardToCreateSlot(game, hero.GetString("UniqueID"));
                game.Click(ArmyTests.Formation + "/UI/CreatPanel/GeneralInfo/CreatBtn");
                Assert.True(game.FramesUntil(() => (army = armies.Find(hero.GetString("ArmyUID"))) != null, 100));
                RefillTests.CloseAll(game);
            }
            return army;
        }

        /// <summary>
        /// The site's panel's study button, the army's cell in the picker (offered, with no
        /// condition unmet) and the confirmation's study button send the army to the site.
        /// </summary>
        private void SendToStudy(ServerWorld.WorldSingularity site, ServerViewObj army)
        {
            OpenSite(site);
            game.Click(Panel + "/Area/StudyBtn");
            string list = MarchTests.Chooser + "/UI/BigArmyList";
            string chief = "\"HeroSuit_" + game.Server.World.HeroesOf(MarchTests.Role(game)).FindHero(army.GetString("ChiefUID")).GetInt("CharacterSuitID") + "\"";
            Assert.True(game.FramesUntil(() => game.Tree(list).Contains(chief), 60), game.Tree("UICamera"));
            string[] cells = game.Tree(list).Split("\n  Cell(Clone)");
            string cell = list + "/Cell(Clone)[" + (Array.FindIndex(cells, c => c.Contains(chief)) - 1) + "]";
            Assert.True(game.FramesUntil(() => game.Tree(cell).Contains("Click [button]") && !game.Tree(cell).Contains("Incongruent"), 60), game.Tree(cell));
            game.Click(cell + "/Click");
            Assert.True(game.FramesUntil(() => game.Tree(Sure).Contains("BtnSureStudy [button]"), 100), game.Tree("UICamera"));
            game.Click(Sure + "/BtnSureStudy");
            Assert.True(game.FramesUntil(() => game.Server.World.Marches.Exists(m => m.Army == army && m.Type == (int)MarchType.PURPOSE_TYPE_STUDY_SINGULARTIY), 100), game.Log);
            Assert.True(game.FramesUntil(() => game.Server.World.StandingArmies(MarchTests.Role(game)).Contains(army.GetString("UniqueID")), 2400), game.Log);
        }

        /// <summary>
        /// A hero recruited at the tavern learns the explorer's career and forms an army, which
        /// the site's panel sends to study it. It studies the site (the site's panel counts it,
        /// the study grows at its explorer's policy a minute) until it is called home from the
        /// march strip.
        /// </summary>
        [Fact]
        public void AnExplorersArmyStudiesTheSiteAndIsCalledHome()
        {
            int era = game.Server.World.TrendEra;
            ServerViewObj army = ExplorersArmy(out ServerViewObj explorer, out bool formed);
            ServerWorld.WorldSingularity site = Site();
            SendToStudy(site, army);

            // It studies: it stands on the site's tile, the site counts it and its study grows,
            // as the site's panel shows.
            Assert.Equal((int)ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_SINGULARITY, army.GetInt("MoveStatus"));
            int study = game.Server.World.StudyNow(site);
            Assert.True(game.FramesUntil(() => game.Server.World.StudyNow(site) > study, 300));
            SingularityDataService.SingularityInfo info = OpenSite(site);
            Assert.Equal(1, info.curPeople);
            Assert.True(info.curStudyValue > study, info.curStudyValue.ToString());
            Assert.Equal(explorer.Props["Policy"].GetFloat(), info.totalStudyValuePerMin);
            game.Click(Panel + "/Area/Close");

            // Called home from the march strip: the study it gave stays in the site's.
            Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Strip).Contains("Cell(Clone)"), 100), game.Tree(MarchTests.Strip));
            game.Click(MarchTests.Strip + "/Cell(Clone)/Button");
            Assert.True(game.FramesUntil(() => game.Tree(MarchOrderTests.Detail).Contains("\"MainPanel_Return\""), 60), game.Tree(MarchOrderTests.Detail));
            game.Click(MarchOrderTests.Detail + "/Cell(Clone)/BackButton");
            Assert.True(game.FramesUntil(() => MarchTests.AllHome(game), 2400));
            Assert.Equal(0, site.People);
            Assert.True(site.Study > study);
            if (formed)
                Dissolve(explorer);
            Era(era);
        }

        /// <summary>
        /// An army whose study makes the site's whole comes home by itself, and the site stands
        /// whole with no army studying it.
        /// </summary>
        [Fact]
        public void TheArmiesStudyingASiteComeHomeWhenItsStudyIsWhole()
        {
            int era = game.Server.World.TrendEra;
            ServerViewObj army = ExplorersArmy(out ServerViewObj explorer, out bool formed);
            ServerWorld.WorldSingularity site = Site();
            int held = site.Study;
            int whole = (int)OpenSite(site).maxStudyValue;
            game.Click(Panel + "/Area/Close");
            site.Study = whole - 1;
            SendToStudy(site, army);
            Assert.True(game.FramesUntil(() => MarchTests.AllHome(game), 2400));
            Assert.Equal(whole, site.Study);
            Assert.Equal(0, site.People);
            // The site as it was, for the tests after.
            site.Study = held;
            if (formed)
                Dissolve(explorer);
            Era(era);
        }

        /// <summary>
        /// A site whose drop gives an item and stamina shows the item in its reward scroll and the
        /// stamina in the text below it (the site's row of base_config and the drop's item group
        /// given so for the test, and put back after).
        /// </summary>
        [Fact]
        public void ASitesRewardShowsItsItemBesideItsStamina()
        {
            WorldSceneTests.ToWorld(game);
            ServerWorld.WorldSingularity site = Site();
            Dbase_configSer sites = API.Serial.GetXmlSerializer<Dbase_configSer>();
            DItemGroupSerializer groups = API.Serial.GetXmlSerializer<DItemGroupSerializer>();
            Array siteRows = (Array)typeof(Dbase_configSer).GetField("mArrays", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sites);
            Array groupRows = (Array)typeof(DItemGroupSerializer).GetField("mArrays", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(groups);
            Dbase_configInfo siteRow = sites.GetByType(site.SubType, site.Level);
            DItemGroupInfo groupRow = groups.GetByItemGroupID(2001);
            int siteIndex = Array.IndexOf(siteRows, siteRow);
            int groupIndex = Array.IndexOf(groupRows, groupRow);
            try
            {
                sites.OnLogicExportXml(siteRows.Length, siteIndex, Row("<Property Id=\"1\" Type=\"" + site.SubType + "\" Level=\"" + site.Level + "\" Drop=\"2001\" NickNameID=\"Singularity_Name_1\" />"));
                groups.OnLogicExportXml(groupRows.Length, groupIndex, Row("<Property ID=\"2001\" ItemGroupID=\"2001\" PrimaryItems=\"7:Exp1001:1\" AffilateItems=\"5:Stamina:10\" RandomItem=\"\" />"));
                OpenSite(site);
                Assert.Contains("UI_WorldTreasure_05", game.Tree(Panel + "/Area/RewartPart/PropReward"));
                Assert.True(game.FramesUntil(() => game.Tree(Panel + "/Area/RewartPart/ItemRewardScroll").Contains("ResName \"Exp1001\""), 30), game.Tree(Panel + "/Area/RewartPart"));
                game.Click(Panel + "/Area/Close");
            }
            finally
            {
                siteRows.SetValue(siteRow, siteIndex);
                groupRows.SetValue(groupRow, groupIndex);
            }
        }

        private static Civilization.Lanuch.XML.XMLNode Row(string property)
        {
            return new Civilization.Lanuch.XML.XMLParser().Parse("<Object>" + property + "</Object>").GetNode("Object>0>Property>0");
        }

        /// <summary>The army the chief leads is dissolved from its formation panel.</summary>
        private void Dissolve(ServerViewObj chief)
        {
            RefillTests.OpenArmy(game, chief);
            game.Click(ArmyTests.Formation + "/UI/ShowPanel/BtnDissolve");
            game.Click("UICamera/MessagePanel(Clone)/hideNode/Bg/Yes");
            Assert.True(game.FramesUntil(() => chief.GetString("ArmyUID").Length == 0, 60));
            RefillTests.CloseAll(game);
        }
    }
}
