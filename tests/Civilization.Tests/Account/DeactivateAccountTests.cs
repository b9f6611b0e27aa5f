using Civilization.Launch;
using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.Account
{
    /// <summary>
    /// Deactivating the account (job 1) on an iPhone build: the lord panel's settings offer it on
    /// their account tab; the wizard goes on only with its terms accepted, shows the role on its
    /// third step, and asks for a name and an ID number before the channel SDK, which completes
    /// nothing here, is asked to match them.
    /// </summary>
    [Collection("Game")]
    public class DeactivateAccountTests
    {
        private const string Settings = "UICamera/SystemSettingPanel(Clone)/";
        private const string Panel = "UICamera/DeactivateAccountPanel(Clone)/";

        private readonly RunningGame mGame;

        public DeactivateAccountTests(RunningGame game)
        {
            mGame = game;
        }

        private string Tips()
        {
            return mGame.Tree("UICamera/SystemTipsPanel(Clone)");
        }

        [Fact]
        public void TheWizardNeedsItsTermsAcceptedAndANameBeforeTheSdkIsAsked()
        {
            bool iPhone = LaunchInfo.bIPhone;
            LaunchInfo.bIPhone = true;
            try
            {
                mGame.InGame();
                mGame.Click("UICamera/MainPanel(Clone)/LeftTopPart/Portrait/btnPortrait");
                mGame.Click("UICamera/LordPanel(Clone)/Main/BtnSetting");
                mGame.Run("toggle " + Settings + "TabGroup/TabAccount");
                string account = mGame.Tree(Settings + "AccountSetting");
                Assert.DoesNotContain("GameSetting", mGame.Tree(Settings.TrimEnd('/')));
                Assert.Contains("RoleName \"DeactivateAccountPanel003\"", account);
                mGame.Click(Settings + "AccountSetting/ScrollView/Viewport/Content/Account/btnShow");
                Assert.Contains("Content \"DeactivateAccountPanel006\"", mGame.Tree(Panel + "Step1"));

                mGame.Click(Panel + "Step1/NextBtn");
                Assert.Contains("DeactivateAccountPanel025", Tips());
                mGame.Run("toggle " + Panel + "Step1/Privacy/Toggle");
                mGame.Click(Panel + "Step1/NextBtn");
                mGame.Click(Panel + "Step2/NextBtn");
                Assert.Contains("DeactivateAccountPanel026", Tips());
                mGame.Run("toggle " + Panel + "Step2/Privacy/Toggle");
                mGame.Click(Panel + "Step2/NextBtn");
                string step3 = mGame.Tree(Panel + "Step3");
                Assert.Contains("NameVal \"" + RunningGame.RoleName + "\"", step3);
                Assert.Contains("ServerVal \"Local\"", step3);
                mGame.Click(Panel + "Step3/NextBtn");
                mGame.Click(Panel + "Step4/NextBtn");
                Assert.Contains("DeactivateAccountPanel028", Tips());
                mGame.Run("type " + Panel + "Step4/NameInput Founder");
                mGame.Run("type " + Panel + "Step4/NumInput 110101190001011234");
                mGame.Click(Panel + "Step4/NextBtn");
                Assert.Contains("Step4", mGame.Tree(Panel.TrimEnd('/')));
                mGame.Click(Panel + "btnClose");
                Assert.DoesNotContain("DeactivateAccountPanel(Clone)", mGame.Tree("UICamera"));
                mGame.Click(Settings + "UIFrame/btnClose");
            }
            finally
            {
                LaunchInfo.bIPhone = iPhone;
            }
        }
    }
}
