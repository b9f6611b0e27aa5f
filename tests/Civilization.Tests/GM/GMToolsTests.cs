using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.Launch;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.GM
{
    /// <summary>
    /// The GM tools (job 56) of a build with LaunchInfo's GM switch on: the HUD's GM button opens
    /// the GM panel with the menu the settings point at; a command of the menu, or one typed, goes
    /// to the server (message 1), which applies it to the role and answers in the panel.
    /// </summary>
    [Collection("Game")]
    public class GMToolsTests
    {
        private const string Panel = "UICamera/GMPanel(Clone)/";

        private readonly RunningGame mGame;

        public GMToolsTests(RunningGame game)
        {
            mGame = game;
        }

        private int Held(ServerRole role)
        {
            ServerViewObj item = mGame.Server.World.HeroesOf(role).Items.Find(i => i.GetString("Config") == "Exp1001");
            return item == null ? 0 : item.GetInt("Amount");
        }

        [Fact]
        public void AMenuCommandIsAppliedByTheServerAndAnsweredInThePanel()
        {
            bool gm = LaunchInfo.bGM;
            LaunchInfo.bGM = true;
            int level = 0;
            bool back = false;
            try
            {
                // The HUD weighs the switch as it comes up.
                mGame.InGame();
                mGame.AtLogin();
                mGame.InGame();
                mGame.Click("UICamera/MainPanel(Clone)/RightMidPart/GMButton");
                Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("GMPanel(Clone)"), 60));
                ServerRole role = mGame.Server.World.FindRole(RunningGame.RoleName);
                int held = Held(role);
                level = role.Props["Level"].GetInt();

                // The menu's second group; its starter pack runs its two commands in order.
                mGame.Click(Panel + "Left/LeftScrollRect/Cell(Clone)[1]/CButton");
                Assert.Contains("GmName \"Starter pack\"", mGame.Tree(Panel + "Right"));
                mGame.Click(Panel + "Right/RightScrollRect/Cell(Clone)[1]/Execute");
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel + "Middle").Contains("Exp1001 +1 in the bag"), 60));
                Assert.Equal(5, role.Props["Level"].GetInt());
                Assert.Equal(held + 1, Held(role));
                Assert.True(mGame.FramesUntil(() => API.Role.Level == 5, 30));

                // A typed command, and one the server does not know, which changes nothing.
                mGame.Run("type " + Panel + "Bottom/InputField level 12");
                mGame.Click(Panel + "Bottom/Execute");
                mGame.Run("type " + Panel + "Bottom/InputField level twelve");
                mGame.Click(Panel + "Bottom/Execute");
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel + "Middle").Contains("unknown command: level twelve"), 60));
                Assert.Equal(12, role.Props["Level"].GetInt());
                Assert.Equal(12, API.Role.Level);
                Assert.Contains("Text \"Level is now 12\"", mGame.Tree(Panel + "Middle"));

                // The role goes back to its level for the other tests.
                mGame.Run("type " + Panel + "Bottom/InputField level " + level);
                mGame.Click(Panel + "Bottom/Execute");
                Assert.True(mGame.FramesUntil(() => API.Role.Level == level, 60));
                back = true;
                mGame.Click(Panel + "Close");
                Assert.DoesNotContain("GMPanel(Clone)", mGame.Tree("UICamera"));
            }
            finally
            {
                LaunchInfo.bGM = gm;
                // A failure midway still puts the role back at its level, which the tests after read.
                if (level > 0 && !back)
                {
                    VarStore command = VarStore.CreateVarStore();
                    command.AddWideStr("level " + level);
                    Helper.Net.SendCustom(NetHelper.CLIENT_CUSTOMMSG_GM, command);
                    mGame.FramesUntil(() => API.Role.Level == level, 60);
                }
            }
        }
            /// <summary>
        /// The log tools: "/showlogcontent" written as a mail's text switches the log on and puts up
        /// the log button, which opens the log panel on the log's newest lines; its filter keeps
        /// the lines that hold its text, and "/hidelogcontent" switches it off again.
        /// </summary>
        [Fact]
        public void TheLogButtonShowsTheLoggedLinesThroughItsFilter()
        {
            const string Write = "UICamera/WriteMailPanel(Clone)/WriteMail/";
            const string Log = "UICamera/LogPanel(Clone)/UI/";
            mGame.InGame();
            mGame.Click("UICamera/MainPanel(Clone)/RightBottomPart/LayoutGroup/MailButton");
            mGame.Click("UICamera/MailPanel(Clone)/BtnWriteMail");
            mGame.Run("type " + Write + "InputContent /showlogcontent");
            mGame.Click(Write + "BtnSend");
            Assert.True(Civilization.Launch.Helpers.LogHelper.bShowLog);
            Assert.Contains("EnableLog", mGame.Tree("UICamera/SystemTipsPanel(Clone)"));
            Civilization.Launch.Helpers.LogHelper.Log("GM log line one");
            Civilization.Launch.Helpers.LogHelper.Log("GM log line two");

            mGame.Click("UICamera/LogTipPanel(Clone)/LogButton");
            string content = mGame.Tree(Log + "ScrollView/Viewport/Content");
            Assert.Contains("GM log line two", content);
            mGame.Run("type " + Log + "Filter line one");
            content = mGame.Tree(Log + "ScrollView/Viewport/Content");
            Assert.Contains("GM log line one", content);
            Assert.DoesNotContain("GM log line two", content);
            mGame.Click(Log + "Close");
            Assert.DoesNotContain("LogPanel(Clone)", mGame.Tree("UICamera"));

            mGame.Run("type " + Write + "InputContent /hidelogcontent");
            mGame.Click(Write + "BtnSend");
            Assert.False(Civilization.Launch.Helpers.LogHelper.bShowLog);
            Assert.DoesNotContain("LogButton", mGame.Tree("UICamera"));
            mGame.Click("UICamera/WriteMailPanel(Clone)/Frame/BtnClose");
            mGame.Click("UICamera/MailPanel(Clone)/Frame/BtnClose");
        }
    }
}
