using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.Hud
{
    /// <summary>
    /// The HUD's top-left portrait (job 43's way in): it carries the role's name and level and
    /// opens the lord panel.
    /// </summary>
    [Collection("Game")]
    public class HudPortraitTests
    {
        private const string Portrait = "UICamera/MainPanel(Clone)/LeftTopPart/Portrait";
        private const string Lord = "UICamera/LordPanel(Clone)";

        private readonly RunningGame game;

        public HudPortraitTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void ThePortraitShowsTheRoleAndOpensTheLordPanel()
        {
            game.InGame();
            string name = game.Server.World.FindAccount(RunningGame.Account).Roles[0].Name;
            Assert.True(game.FramesUntil(() => game.Tree(Portrait).Contains("txtName \"" + name + "\""), 100), game.Tree(Portrait));
            Assert.Contains("txtLevel \"" + API.Role.Level + "\"", game.Tree(Portrait));
            Assert.False(API.UIService.StateRunning<LordPanelService>());

            game.Run("click " + Portrait + "/btnPortrait");
            Assert.True(game.FramesUntil(() => game.Tree(Lord).Contains("Value \"" + name + "\""), 60), game.Tree("UICamera"));

            // The portraits of the HUD and the lord panel read PhotoItemRule.
            Assert.DoesNotContain("FileName=PhotoItemRule", game.Log);
            game.Run("click " + Lord + "/UIFrame/btnClose");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("\n  LordPanel(Clone)"), 60));
            Assert.False(API.UIService.StateRunning<LordPanelService>());
        }

        /// <summary>
        /// The lord panel's settings: their repair tab lists the repairs of AutoRepair, here the
        /// one that clears the regions' data kept on the device.
        /// </summary>
        [Fact]
        public void TheSettingsRepairTabListsTheRepairs()
        {
            const string Settings = "UICamera/SystemSettingPanel(Clone)/";
            game.InGame();
            game.Click(Portrait + "/btnPortrait");
            Assert.True(game.FramesUntil(() => game.Tree(Lord).Contains("BtnSetting"), 60), game.Tree("UICamera"));
            game.Click(Lord + "/Main/BtnSetting");
            game.Run("toggle " + Settings + "TabGroup/TabRepair");
            string repairs = game.Tree(Settings + "GameRepair/CondScroll");
            Assert.Contains("\"UI_AutoRepair_Name_0\"", repairs);
            Assert.Contains("\"UI_AutoRepair_Content_0\"", repairs);
            Assert.DoesNotContain("FileName=AutoRepair", game.Log);
            game.Run("click " + Settings + "UIFrame/btnClose");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("SystemSettingPanel(Clone)"), 60));
        }
    }
}
