using System;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.City
{
    /// <summary>
    /// The main city as the player reaches it: the HUD's city button, then taps on the city's
    /// buildings and the panels they open, against the city the server holds.
    /// </summary>
    [Collection("Game")]
    public class MainCityTests : CityTestsBase
    {
        public MainCityTests(RunningGame game)
            : base(game)
        {
        }

        private const string Upgrade = "UICamera/UpgradeBuildPanel(Clone)/";
        private const string Details = "UICamera/BuildDetailsPanel(Clone)/";
        private const string Queue = "UICamera/MainCityPanel(Clone)/Item/worldnode/";
        private const string Taxation = "UICamera/FreeTaxationPanel(Clone)/";
        private const int TaxationChunk = 2;
        private const string Recruit = "UICamera/RecruitRedifPanel(Clone)/";
        private const int InfantryChunk = 3;
        private const int InfantryCamp = 2;
        private const int InfantryReserve = 101;
        private const string Sources = "UICamera/SoliderSourcePanel(Clone)/";
        private const int TechChunk = 4;
        private const int FarmChunk = 5;
        private const string SpeedUp = "UICamera/BuildSpeedUpPanel(Clone)/";
        private const string Technology = "UICamera/TechnologyPanel(Clone)/";


        private ServerBuilding Building(int chunk)
        {
            return game.Server.World.CityOf(Role).Find(chunk);
        }

        [Fact]
        public void DetailsThenUpgradeFromTheBuildingMenuThenFinishForFreeFromTheQueue()
        {
            EnterCity();
            ServerBuilding taxation = Building(TaxationChunk);
            int level = taxation.Level;
            long crop = ServerWorld.ResourceOf(Role, 1);
            Assert.Equal(0, taxation.TimerEnd);

            // The building's details first.
            string menu = TapBuilding("Build_12_1");
            game.Run("click " + BuildFunc + FuncPath(menu, 3) + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(Details.TrimEnd('/')).Contains("Describe"), 30));
            Assert.Contains("Describe \"BuildDescribe_12\"", game.Tree(Details.TrimEnd('/')));
            // The details' column heads, from BuildDetailTile: the level and the tax.
            Assert.Contains("\"UIBuildDetail_Level\"\n  CText(Clone) \"UIBuildDetail_12_1\"", game.Tree(Details + "MoreDeatails/Tiles").Replace("\r", ""));
            Assert.DoesNotContain("BuildDetailTileHas Exist", game.Log);
            // The menu's functions open their panels at once: no building has a dialogue or a
            // level reward here.
            foreach (string table in new[] { "CDialogInnerBuildKV", "CDialogInnerBuildLvUpRewardKV", "BuildLevelReward" })
                Assert.DoesNotContain("FileName=" + table + "\n", game.Log.Replace("\r", ""));
            game.Run("click " + Details + "Close");

            menu = TapBuilding("Build_12_1");
            Assert.Contains("Func_2_", menu);
            Assert.DoesNotContain("Func_13_", menu);
            game.Run("click " + BuildFunc + FuncPath(menu, 2) + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(Upgrade + "FF/CanLevel").Contains("CButton"), 30));
            string panel = game.Tree(Upgrade.TrimEnd('/'));
            Assert.Contains("BuildName_12", panel);
            Assert.Contains(ServerWorld.BuildCost(level + 1, 1) + "/", panel);
            game.Run("click " + Upgrade + "FF/CanLevel/CButton");
            // The server queues the plot after it starts the timer.
            Assert.True(game.FramesUntil(() => game.Server.World.CityOf(Role).Queue.Contains(TaxationChunk), 60));
            Assert.True(Building(TaxationChunk).TimerEnd > 0);
            Assert.Equal(crop - ServerWorld.BuildCost(level + 1, 1), ServerWorld.ResourceOf(Role, 1));
            game.Run("click " + Upgrade + "Close");

            // The city panel's build queue shows the upgrade, with the free finish while no more
            // than FreeTime is left.
            string queueItem = null;
            Assert.True(game.FramesUntil(() =>
            {
                foreach (string item in new[] { "Item1", "Item2" })
                {
                    if (game.Tree(Queue + item).Contains("FreeButton"))
                        queueItem = item;
                }
                return queueItem != null;
            }, 30), game.Tree(Queue.TrimEnd('/')));
            game.Run("click " + Queue + queueItem + "/TimeRoot/FreeButton");
            // The server takes the plot off the queue after it stops the timer.
            Assert.True(game.FramesUntil(() => Building(TaxationChunk).TimerEnd == 0 && !game.Server.World.CityOf(Role).Queue.Contains(TaxationChunk), 60));
            Assert.Equal(level + 1, Building(TaxationChunk).Level);
            Assert.DoesNotContain(TaxationChunk, game.Server.World.CityOf(Role).Queue);
            Assert.DoesNotContain("BuildFunctionPanel", game.Tree("UICamera"));
        }

        /// <summary>
        /// The sprite a head item's notice icon over the city asks of its atlas (no art here, so
        /// the name it was given), shown or not.
        /// </summary>
        private static string HeadIcon(string item)
        {
            UnityEngine.Transform icon = UnityEngine.GameObject.Find("UICamera/HeadInfoPanel(Clone)/Root").transform.Find(item + "/Ani_UI_1/T/HeadIconBg/Icon");
            return typeof(UnityEngine.UI.Extends.CImage).GetField("CurSpriteName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(icon.GetComponent<UnityEngine.UI.Extends.CImage>()) as string;
        }

        [Fact]
        public void FreeTaxationFromTheTaxationOffice()
        {
            EnterCity();
            // The heads over the city take their notice icons from InnerCityStateDisplay: the
            // taxation office's and the training NPC's.
            Assert.Equal("UI_InnerCity_State_Tax", HeadIcon("BuildHeadItem_" + TaxationChunk));
            Assert.Equal("UI_InnerCity_State_Train", HeadIcon("CharacterHeadItem_30023"));
            Assert.DoesNotContain("InnerCityStateDisplayHas Exist", game.Log);
            ServerTable taken = Role.Tables[ServerWorld.TAXATION_REC];
            int count = taken.Rows.Count;

            string menu = TapBuilding("Build_12_1");
            game.Run("click " + BuildFunc + FuncPath(menu, 8) + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(Taxation + "FF/Free").Contains("FreeButton"), 30), game.Tree(Taxation.TrimEnd('/')));
            game.Run("click " + Taxation + "FF/Free/FreeButton");
            Assert.True(game.FramesUntil(() => taken.Rows.Count == count + 1, 60));
            int amount = taken.Rows[count].GetInt(0);
            Assert.Equal(ServerWorld.TAX_PER_LEVEL * Building(TaxationChunk).Level, amount);
            Assert.True(game.FramesUntil(() => game.Tree(Taxation.TrimEnd('/')).Contains(amount.ToString()), 30), game.Tree(Taxation.TrimEnd('/')));
            // The next free collection waits: the panel offers the paid one, and the server
            // refuses another free one.
            Assert.True(game.FramesUntil(() => game.Tree(Taxation + "FF").Contains("CostButton"), 30));
            Assert.DoesNotContain("FreeButton", game.Tree(Taxation + "FF"));
            Assert.True(Role.Props["NextTaxationTime"].GetInt64() > ServerWorld.Now());
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(1);
            args.AddInt(1);
            game.Refused(ServerWorld.ERROR_RESOURCE_LACK, () => Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_TAXATION, args));
            Assert.Equal(count + 1, taken.Rows.Count);
            game.Run("click " + Taxation + "Close");
            game.Frames(2);
            Assert.DoesNotContain("FreeTaxationPanel", game.Tree("UICamera"));
        }

        [Fact]
        public void RecruitReservesAtTheInfantryCampThenSeeThemAmongTheSources()
        {
            EnterCity();
            ServerCity city = game.Server.World.CityOf(Role);
            Assert.DoesNotContain(city.Recruits, r => r.Type == InfantryCamp && r.End > 0);
            long crop = ServerWorld.ResourceOf(Role, 1);
            long reserves = city.Reserves[InfantryReserve];

            string menu = TapBuilding("Build_2_1");
            Assert.DoesNotContain("Func_14_", menu);
            game.Run("click " + BuildFunc + FuncPath(menu, 5) + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(Recruit + "FF").Contains("SureButton"), 30), game.Tree(Recruit.TrimEnd('/')));
            // The panel offers a full batch; the player asks for a few.
            int batch = ServerWorld.RECRUIT_BATCH_PER_LEVEL * Building(InfantryChunk).Level;
            Assert.Contains("\"" + batch + "\"", game.Tree(Recruit + "FF/InputField"));
            game.Run("type " + Recruit + "FF/InputField 2");
            game.Run("click " + Recruit + "FF/SureButton");
            Assert.True(game.FramesUntil(() => city.Recruits.Exists(r => r.Type == InfantryCamp && r.End > 0) || city.Reserves[InfantryReserve] > reserves, 60));
            Assert.Equal(crop - 2 * ServerWorld.RECRUIT_COST, ServerWorld.ResourceOf(Role, 1));
            if (game.Tree("UICamera").Contains("RecruitRedifPanel"))
                game.Run("click " + Recruit + "Close");

            // The server ends the recruit on time; the camp's sources show the new reserves.
            Assert.True(game.FramesUntil(() => city.Reserves[InfantryReserve] == reserves + 2, 3000));
            Assert.True(game.FramesUntil(() => (menu = TapBuilding("Build_2_1")).Contains("Func_5_"), 60), menu);
            game.Run("click " + BuildFunc + FuncPath(menu, 17) + "/Bg");
            string infantry = SourcePath(city.Uid) + "/Layout/Infantry";
            Assert.True(game.FramesUntil(() => game.Tree(infantry).Contains("NumTxt \"" + (reserves + 2) + "\""), 60), game.Tree(Sources.TrimEnd('/')));
            game.Run("click " + Sources + "UIFrame/CloseBtn");
            game.Frames(2);
            Assert.DoesNotContain("SoliderSourcePanel", game.Tree("UICamera"));
        }

        private static string SourcePath(string cityUid)
        {
            return Sources + "SourcePart/Scroll/" + cityUid;
        }

        [Fact]
        public void ResearchShowsInTheCityAndTheTechnologyCentre()
        {
            EnterCity();
            Assert.Equal(ServerWorld.FIRST_TECH, Role.Props["ScieTechID"].GetInt());
            long left = Role.Props["STFinishTime"].GetInt64() - ServerWorld.Now();
            Assert.True(left > 0);

            string strip = game.Tree("UICamera/MainCityPanel(Clone)/Technology");
            Assert.Contains("TecName \"ScieTechName_1\"", strip);
            Assert.Matches("TecTime \"[0-9:]+\"", strip);

            string menu = TapBuilding("Build_16_1");
            game.Run("click " + BuildFunc + FuncPath(menu, 12) + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(Technology.TrimEnd('/')).Contains("InvestScrollRect"), 30), game.Tree("UICamera"));
            string panel = game.Tree(Technology + "LeftPart/Invest/InvestScrollRect");
            foreach (string bonus in new[] { "UITechnologyPanel001", "UITechnologyPanel002", "UITechnologyPanel003", "UITechnologyPanel004" })
                Assert.Contains(bonus, panel);
            game.Run("click " + Technology + "Close");
            game.Frames(2);
            Assert.DoesNotContain("TechnologyPanel", game.Tree("UICamera"));
        }

        /// <summary>
        /// Upgrades the building from its menu and answers the confirm; the server's building after.
        /// </summary>
        private ServerBuilding UpgradeFromMenu(string name, int chunk)
        {
            string menu = string.Empty;
            Assert.True(game.FramesUntil(() => (menu = TapBuilding(name)).Contains("Func_2_"), 30), menu);
            game.Run("click " + BuildFunc + FuncPath(menu, 2) + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(Upgrade + "FF/CanLevel").Contains("CButton"), 30));
            game.Run("click " + Upgrade + "FF/CanLevel/CButton");
            Assert.True(game.FramesUntil(() => Building(chunk).TimerEnd > 0, 60));
            game.Run("click " + Upgrade + "Close");
            game.Frames(5);
            return Building(chunk);
        }

        [Fact]
        public void ALongUpgradeShowsInTheSpeedUpPanelAndItsCancelGivesTheCostBack()
        {
            EnterCity();
            // A level 2 centre: its next upgrade runs longer than a free finish covers.
            while (Building(TechChunk).Level < 2)
            {
                UpgradeFromMenu("Build_16_1", TechChunk);
                game.Run("click BuildRoot/Build_16_1");
                Assert.True(game.FramesUntil(() => Building(TechChunk).TimerEnd == 0, 60));
            }
            int level = Building(TechChunk).Level;
            long wood = ServerWorld.ResourceOf(Role, 2);
            long end = UpgradeFromMenu("Build_16_1", TechChunk).TimerEnd;
            Assert.Equal(wood - ServerWorld.BuildCost(level + 1, 2), ServerWorld.ResourceOf(Role, 2));
            Assert.True(end - ServerWorld.Now() > ServerWorld.FREE_SPEED_UP_SECONDS);

            // The speed-up panel shows the upgrade; its free finish is out of reach.
            string menu = string.Empty;
            Assert.True(game.FramesUntil(() => (menu = TapBuilding("Build_16_1")).Contains("Func_1_"), 30), menu);
            Assert.DoesNotContain("Func_2_", menu);
            game.Run("click " + BuildFunc + FuncPath(menu, 1) + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(SpeedUp + "TileInfo").Contains("LeftTime"), 30), game.Tree("UICamera"));
            string panel = game.Tree(SpeedUp + "TileInfo");
            Assert.Contains("Name \"BuildName_16   " + level + " ->" + (level + 1) + "\"", panel);
            Assert.Matches("LeftTime \"[0-9:]+\"", panel);
            Assert.DoesNotContain("BuildSpeedUpHas Exist", game.Log);
            game.Refused(ServerWorld.ERROR_RESOURCE_LACK, () => game.Run("click " + SpeedUp + "TileInfo/CImageGray"));
            Assert.Equal(end, Building(TechChunk).TimerEnd);
            if (game.Tree("UICamera").Contains("BuildSpeedUpPanel"))
                game.Run("click " + SpeedUp + "Close");

            menu = TapBuilding("Build_16_1");
            game.Run("click " + BuildFunc + FuncPath(menu, 13) + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/MessagePanel(Clone)").Contains("Yes"), 30));
            game.Run("click UICamera/MessagePanel(Clone)/hideNode/Bg/Yes");
            Assert.True(game.FramesUntil(() => Building(TechChunk).TimerEnd == 0 && !game.Server.World.CityOf(Role).Queue.Contains(TechChunk), 60));
            Assert.Equal(level, Building(TechChunk).Level);
            Assert.Equal(wood, ServerWorld.ResourceOf(Role, 2));
            Assert.DoesNotContain(TechChunk, game.Server.World.CityOf(Role).Queue);

            // The menu offers the upgrade again.
            Assert.True(game.FramesUntil(() => (menu = TapBuilding("Build_16_1")).Contains("Func_2_"), 30), menu);
            game.Run("click " + BuildFunc.Replace("Root/", "BG"));
        }

        [Fact]
        public void BuildOnAnEmptyPlot()
        {
            EnterCity();
            if (Building(FarmChunk) == null)
            {
                long stone = ServerWorld.ResourceOf(Role, 4);
                game.Run("click BuildRoot/Chunk_" + FarmChunk);
                Assert.True(game.FramesUntil(() => game.Tree(Upgrade + "FF/CanLevel").Contains("CButton"), 30), game.Tree("UICamera"));
                Assert.Contains("BuildName_8", game.Tree(Upgrade.TrimEnd('/')));
                game.Run("click " + Upgrade + "FF/CanLevel/CButton");
                Assert.True(game.FramesUntil(() => Building(FarmChunk) != null, 60));
                Assert.Equal(0, Building(FarmChunk).Level);
                Assert.Equal(stone - ServerWorld.BuildCost(1, 4), ServerWorld.ResourceOf(Role, 4));
                game.Run("click " + Upgrade + "Close");
            }
            // The new building stands on its plot; done or not, a tap on it takes it to level 1.
            Assert.True(game.FramesUntil(() => game.Tree("BuildRoot").Contains("Build_8_"), 60), game.Tree("BuildRoot"));
            if (Building(FarmChunk).Level == 0)
            {
                game.Run("click BuildRoot/Build_8_1");
                // The server raises the level, then stops the timer.
                Assert.True(game.FramesUntil(() => Building(FarmChunk).Level == 1 && Building(FarmChunk).TimerEnd == 0, 60));
            }
            Assert.Equal(0, Building(FarmChunk).TimerEnd);
        }
    }
}
