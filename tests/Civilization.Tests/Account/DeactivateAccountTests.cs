using Civilization.GameLogic.Manager;
using Civilization.Launch;
using Civilization.Launch.Utils;
using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.Account
{
    /// <summary>
    /// Deactivating the account (job 1) on an iPhone build signed in with Apple: the lord panel's
    /// settings offer it on their account tab; the wizard goes on only with its terms accepted, shows
    /// the role, matches a name and an ID number at the account service, confirms with Apple and
    /// has the server take the role off its account, and ends at login. A role of its own account,
    /// so that the tests' role stays.
    /// </summary>
    [Collection("Game")]
    public class DeactivateAccountTests
    {
        private const string Settings = "UICamera/SystemSettingPanel(Clone)/";
        private const string Panel = "UICamera/DeactivateAccountPanel(Clone)/";
        private const string Create = "UICamera/CreatPowerPanel(Clone)/NameNode";
        private const string Account = "leaver";
        private const string Password = "leaver-pw";

        private readonly RunningGame mGame;

        public DeactivateAccountTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void TheWizardTakesTheRoleOffItsAccountAndTheNextLoginMakesANewOne()
        {
            // The tests' role first, so that the world's cities stay where the other tests find them.
            mGame.InGame();
            mGame.AtLogin();
            mGame.LogIn(Account, Password);
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Create).Contains("SureAccount"), 300));
            mGame.Run("type " + Create + "/Creat/name Leaver");
            mGame.Run("click " + Create + "/Creat/SureAccount");
            mGame.ChooseStartRegion();
            Assert.True(mGame.FramesUntil(() => RunningGame.Scene == SceneManager.SceneType.MainScene
                && !mGame.Tree("UICamera").Contains("LoadingPanel(Clone)") && mGame.Tree("UICamera").Contains("\n  MainPanel(Clone)"), 600));
            mGame.Frames(30);

            bool iPhone = LaunchInfo.bIPhone, appleId = Config.bAppleID;
            LaunchInfo.bIPhone = Config.bAppleID = true;
            try
            {
                mGame.Click("UICamera/MainPanel(Clone)/LeftTopPart/Portrait/btnPortrait");
                mGame.Click("UICamera/LordPanel(Clone)/Main/BtnSetting");
                mGame.Run("toggle " + Settings + "TabGroup/TabAccount");
                mGame.Click(Settings + "AccountSetting/ScrollView/Viewport/Content/Account/btnShow");
                mGame.Click(Panel + "Step1/NextBtn");
                Assert.Contains("DeactivateAccountPanel025", mGame.Tree("UICamera/SystemTipsPanel(Clone)"));
                mGame.Run("toggle " + Panel + "Step1/Privacy/Toggle");
                mGame.Click(Panel + "Step1/NextBtn");
                mGame.Run("toggle " + Panel + "Step2/Privacy/Toggle");
                mGame.Click(Panel + "Step2/NextBtn");
                Assert.Contains("NameVal \"Leaver\"", mGame.Tree(Panel + "Step3"));
                mGame.Click(Panel + "Step3/NextBtn");
                mGame.Run("type " + Panel + "Step4/NameInput Lee Ver");
                mGame.Run("type " + Panel + "Step4/NumInput 110101190001011234");
                mGame.Click(Panel + "Step4/NextBtn");
                mGame.Click(Panel + "Step5/NextBtn");
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel + "Step6").Contains("NextBtn"), 100));
                Assert.Empty(mGame.Server.World.FindAccount(Account).Roles);
                mGame.Click(Panel + "Step6/NextBtn");
                Assert.True(mGame.FramesUntil(() => RunningGame.Scene == SceneManager.SceneType.LoginScene
                    && mGame.Tree("UICamera").Contains("LoginPanel(Clone)"), 300));
            }
            finally
            {
                LaunchInfo.bIPhone = iPhone;
                Config.bAppleID = appleId;
            }

            mGame.LogIn(Account, Password);
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Create).Contains("SureAccount"), 300));
            mGame.AtLogin();
        }
    }
}
