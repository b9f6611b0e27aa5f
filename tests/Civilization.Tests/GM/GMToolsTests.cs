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
                int level = role.Props["Level"].GetInt();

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
                mGame.Click(Panel + "Close");
                Assert.DoesNotContain("GMPanel(Clone)", mGame.Tree("UICamera"));
            }
            finally
            {
                LaunchInfo.bGM = gm;
            }
        }
    }
}
