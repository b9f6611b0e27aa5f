using Civilization.GameLogic;
using Civilization.GameLogic.SystemSetting;
using Civilization.Tests.Support;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.Login.Panels
{
    /// <summary>
    /// Settings (job 53) as the login panel's settings button opens them: the game tab shows the
    /// stored settings, a change is kept in PlayerPrefs and shown again on the next opening, and
    /// repair asks before it clears anything; screen recording is offered only where the device
    /// records.
    /// </summary>
    [Collection("Game")]
    public class SystemSettingTests
    {
        private const string Settings = "UICamera/SystemSettingPanel(Clone)/";
        private const string Sound = Settings + "GameSetting/ScrollView/Viewport/Content/Sound/TroggleSound";

        private readonly RunningGame mGame;

        public SystemSettingTests(RunningGame game)
        {
            mGame = game;
            mGame.AtLogin();
            if (mGame.Tree("UICamera").Contains("BillboardPanel(Clone)"))
                mGame.Click("UICamera/BillboardPanel(Clone)/btnClose");
        }

        private void OpenSettings()
        {
            mGame.Click("UICamera/LoginPanel(Clone)/UI/Btns/btnSetting");
            Assert.Contains("SystemSettingPanel(Clone)", mGame.Tree("UICamera"));
        }

        private void CloseSettings()
        {
            mGame.Click(Settings + "UIFrame/btnClose");
            Assert.DoesNotContain("SystemSettingPanel(Clone)", mGame.Tree("UICamera"));
        }

        [Fact]
        public void ScreenRecordingIsNotOfferedWhereTheDeviceCannotRecord()
        {
            OpenSettings();
            Assert.Contains("Sound", mGame.Tree(Settings + "GameSetting/ScrollView/Viewport/Content"));
            Assert.DoesNotContain("VideoRecord", mGame.Tree(Settings + "GameSetting/ScrollView/Viewport/Content"));
            CloseSettings();
        }

        [Fact]
        public void ASoundSwitchedOffIsKeptAndShownOnTheNextOpening()
        {
            OpenSettings();
            bool before = API.Setting.SoundState;
            Assert.Contains("TroggleSound [toggle " + (before ? "on" : "off") + "]", mGame.Tree(Sound));

            Assert.Contains("is " + (before ? "off" : "on"), mGame.Run("toggle " + Sound));
            Assert.Equal(!before, API.Setting.SoundState);
            Assert.Equal(before ? 0 : 1, PlayerPrefs.GetInt(SystemSettingManager.KEYWORD_SOUND_STATE));
            CloseSettings();

            OpenSettings();
            Assert.Contains("TroggleSound [toggle " + (before ? "off" : "on") + "]", mGame.Tree(Sound));
            mGame.Run("toggle " + Sound);
            Assert.Equal(before, API.Setting.SoundState);
            CloseSettings();
        }

        /// <summary>
        /// Repair at login asks first; cancelling closes the question and leaves the settings
        /// open, with nothing cleared.
        /// </summary>
        [Fact]
        public void RepairAsksFirstAndCancelDoesNothing()
        {
            OpenSettings();
            mGame.Click(Settings + "btnRepair");
            Assert.Contains("content \"UI_SystemSetting_20\"", mGame.Tree("UICamera/MessagePanel(Clone)"));

            mGame.Click("UICamera/MessagePanel(Clone)/hideNode/Bg/No");
            string tree = mGame.Tree("UICamera");
            Assert.DoesNotContain("\n  MessagePanel(Clone)", tree);
            Assert.Contains("SystemSettingPanel(Clone)", tree);
            CloseSettings();
        }
    }
}
