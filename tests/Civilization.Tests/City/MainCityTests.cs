using System;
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
    public class MainCityTests
    {
        private const string BuildFunc = "UICamera/BuildFunctionPanel(Clone)/Root/";
        private const string Upgrade = "UICamera/UpgradeBuildPanel(Clone)/";
        private const int TaxationChunk = 2;

        private readonly RunningGame game;

        public MainCityTests(RunningGame game)
        {
            this.game = game;
        }

        private ServerRole Role
        {
            get { return game.Server.World.FindAccount(RunningGame.Account).Roles[0]; }
        }

        private ServerBuilding Building(int chunk)
        {
            return game.Server.World.CityOf(Role).Find(chunk);
        }

        /// <summary>
        /// Into the game, then the HUD's city button, until the city's buildings stand.
        /// </summary>
        private void EnterCity()
        {
            game.InGame();
            if (RunningGame.Scene != SceneManager.SceneType.MainCityScene)
            {
                Assert.True(game.FramesUntil(() => game.Tree("UICamera/MainPanel(Clone)/RightBottomPart").Contains("CityButton"), 200));
                game.Run("click UICamera/MainPanel(Clone)/RightBottomPart/CityButton");
            }
            Assert.True(game.FramesUntil(() => game.Tree("BuildRoot").Contains("Build_12_"), 300), game.Tree(""));
        }

        /// <summary>A tap on the building of a plot; its menu, once laid out.</summary>
        private string TapBuilding(string name)
        {
            game.Run("click BuildRoot/" + name);
            game.Frames(3);
            return game.Tree(BuildFunc.TrimEnd('/'));
        }

        [Fact]
        public void UpgradeFromTheBuildingMenuThenFinishForFree()
        {
            EnterCity();
            ServerBuilding taxation = Building(TaxationChunk);
            int level = taxation.Level;
            long crop = ServerWorld.ResourceOf(Role, 1);
            Assert.Equal(0, taxation.TimerEnd);

            string menu = TapBuilding("Build_12_1");
            Assert.Contains("Func_2_", menu);
            Assert.DoesNotContain("Func_13_", menu);
            game.Run("click " + BuildFunc + FuncPath(menu, 2) + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(Upgrade + "FF/CanLevel").Contains("CButton"), 30));
            string panel = game.Tree(Upgrade.TrimEnd('/'));
            Assert.Contains("BuildName_12", panel);
            Assert.Contains(ServerWorld.BuildCost(level + 1, 1) + "/", panel);
            game.Run("click " + Upgrade + "FF/CanLevel/CButton");
            Assert.True(game.FramesUntil(() => Building(TaxationChunk).TimerEnd > 0, 60));
            Assert.Contains(TaxationChunk, game.Server.World.CityOf(Role).Queue);
            Assert.Equal(crop - ServerWorld.BuildCost(level + 1, 1), ServerWorld.ResourceOf(Role, 1));
            game.Run("click " + Upgrade + "Close");

            // A running upgrade with no more than FreeTime left: the tap finishes it for free.
            game.Frames(5);
            game.Run("click BuildRoot/Build_12_1");
            Assert.True(game.FramesUntil(() => Building(TaxationChunk).TimerEnd == 0, 60));
            Assert.Equal(level + 1, Building(TaxationChunk).Level);
            Assert.DoesNotContain(TaxationChunk, game.Server.World.CityOf(Role).Queue);
            Assert.DoesNotContain("BuildFunctionPanel", game.Tree("UICamera"));
        }

        /// <summary>The menu entry of a function, as Func_id_index.</summary>
        private static string FuncPath(string menu, int funcId)
        {
            int at = menu.IndexOf("Func_" + funcId + "_", StringComparison.Ordinal);
            int end = menu.IndexOfAny(new[] { '\n', '\r', ' ' }, at);
            return menu.Substring(at, end - at);
        }
    }
}
