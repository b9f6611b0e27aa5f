using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.Launch;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Account
{
    /// <summary>
    /// Binding a phone (job 1) on an iPhone build, where the HUD offers it while the role's
    /// PhoneBindState is 0: the bind panel opens on its first-bind view, a number is needed before
    /// a code is asked for, and the channel SDK, which completes nothing here, sends no code. A bind
    /// that completes is reported with 137, which the role keeps and the HUD follows.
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
        public void TheBindPanelAsksForANumberAndTheSdkSendsNoCode()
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
                string panel = mGame.Tree("UICamera/BindPhonePanel(Clone)");
                Assert.Contains("FirstBind", panel);
                Assert.DoesNotContain("NextBind", panel);
                // The reward for binding, from the game config's BindPhoneRewardID.
                Assert.Contains("Exp1001", mGame.Tree("UICamera/BindPhonePanel(Clone)/Root/AwardScroll"));
                mGame.Click(First + "CGetValidateNumButton");
                Assert.Contains("BindPhonePanel012", mGame.Tree("UICamera/SystemTipsPanel(Clone)"));
                mGame.Run("type " + First + "CInputPhoneNumField 13800000000");
                mGame.Click(First + "CGetValidateNumButton");
                Assert.Contains("BindPhonePanel014", mGame.Tree("UICamera/SystemTipsPanel(Clone)"));
                mGame.Run("type " + First + "CInputValidateNumField 1234");
                mGame.Click(First + "CValidateButton");
                Assert.Contains("BindPhonePanel015", mGame.Tree("UICamera/SystemTipsPanel(Clone)"));
                Assert.Contains("BindPhonePanel(Clone)", mGame.Tree("UICamera"));
                mGame.Click("UICamera/BindPhonePanel(Clone)/Root/CloseBtn");
                Assert.DoesNotContain("BindPhonePanel(Clone)", mGame.Tree("UICamera"));
                ServerRole role = mGame.Server.World.FindRole(RunningGame.RoleName);
                Assert.NotEqual(1, role.Props.ContainsKey("PhoneBindState") ? role.Props["PhoneBindState"].GetInt() : 0);

                // A bound number is reported with 137 as the validate step sends it: the role
                // holds it and the HUD no longer offers the binding.
                VarStore bound = VarStore.CreateVarStore();
                bound.AddInt(1);
                Helper.Net.SendCustom(137, bound);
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
