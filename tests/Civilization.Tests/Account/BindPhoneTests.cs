using System.Text.RegularExpressions;
using Civilization.GameLogic;
using Civilization.Launch;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Account
{
    /// <summary>
    /// Binding a phone (job 1) on an iPhone build, where the HUD offers it while the role's
    /// PhoneBindState is 0: the sign-in service sends a code to the number typed (its text message
    /// is in the log), a wrong code is refused, and the code sent binds the number, which the
    /// panel reports with 137 for the role to keep and the HUD to follow.
    /// </summary>
    [Collection("Game")]
    public class BindPhoneTests
    {
        private const string Button = "UICamera/MainPanel(Clone)/RightMidPart/LayoutGroup/BindPhoneButton";
        private const string First = "UICamera/BindPhonePanel(Clone)/Root/FirstBind/";

        private readonly RunningGame mGame;

        public BindPhoneTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void TheCodeSentToTheNumberBindsItAndAWrongOneIsRefused()
        {
            bool iPhone = LaunchInfo.bIPhone;
            LaunchInfo.bIPhone = true;
            try
            {
                // The HUD weighs the switch as it comes up.
                mGame.InGame();
                mGame.AtLogin();
                mGame.InGame();
                mGame.Click(Button);
                mGame.Run("type " + First + "CInputPhoneNumField 13800000000");
                string sent = mGame.Run("click " + First + "CGetValidateNumButton");
                string code = Regex.Match(sent, @"Text message to 13800000000: your binding code is (\d{6})").Groups[1].Value;
                Assert.NotEqual("", code);

                mGame.Run("type " + First + "CInputValidateNumField " + ((int.Parse(code) + 1) % 1000000).ToString("D6"));
                mGame.Click(First + "CValidateButton");
                Assert.Contains("BindPhonePanel015", mGame.Tree("UICamera/SystemTipsPanel(Clone)"));
                ServerRole role = mGame.Server.World.FindRole(RunningGame.RoleName);
                Assert.NotEqual(1, role.Props.ContainsKey("PhoneBindState") ? role.Props["PhoneBindState"].GetInt() : 0);

                mGame.Run("type " + First + "CInputValidateNumField " + code);
                mGame.Click(First + "CValidateButton");
                Assert.DoesNotContain("BindPhonePanel(Clone)", mGame.Tree("UICamera"));
                Assert.True(mGame.FramesUntil(() => API.Role.BindPhoneStatus, 60));
                Assert.Equal(1, role.Props["PhoneBindState"].GetInt());
                Assert.DoesNotContain("BindPhoneButton", mGame.Tree("UICamera/MainPanel(Clone)/RightMidPart"));
            }
            finally
            {
                LaunchInfo.bIPhone = iPhone;
            }
        }
    }
}
