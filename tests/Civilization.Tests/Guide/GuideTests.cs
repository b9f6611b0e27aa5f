using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Guide
{
    /// <summary>
    /// The guide (job 55): a guide the server gives the role starts at once over the HUD, the
    /// server keeps the step shown, and the guide's own skip ends it on both sides.
    /// </summary>
    [Collection("Game")]
    public class GuideTests
    {
        private const string Panel = "UICamera/GuidePanel(Clone)";

        private readonly RunningGame mGame;

        public GuideTests(RunningGame game)
        {
            mGame = game;
        }

        private ServerRole Role()
        {
            return mGame.Server.World.FindAccount(RunningGame.Account).Roles[0];
        }

        private int Prop(string name)
        {
            ServerRole role = Role();
            return role.Props.ContainsKey(name) ? role.Props[name].GetInt() : 0;
        }

        [Fact]
        public void AGivenGuideShowsOverTheHudAndItsSkipEndsItOnTheServer()
        {
            mGame.InGame();
            Assert.Equal(0, Prop("GuideID"));
            Assert.DoesNotContain("GuidePanel(Clone)", mGame.Tree("UICamera"));

            mGame.Server.World.GiveGuide(Role(), 2);
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("GuidePanel(Clone)"), 60));
            Assert.True(mGame.FramesUntil(() => Prop("GuideStep") == 1, 60));
            Assert.Equal(2, Prop("GuideID"));
            Assert.True(API.DataService.Get<GuideDataService>().HasGuide());

            mGame.Run("click " + Panel + "/Over/OverGuideBtn");
            Assert.Contains("Yes", mGame.Tree(Panel + "/Message"));
            mGame.Run("click " + Panel + "/Message/hideNode/Bg/Yes");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("GuidePanel(Clone)"), 60));
            Assert.True(mGame.FramesUntil(() => Prop("GuideID") == 0, 60));
            Assert.Equal(0, Prop("GuideStep"));
            Assert.False(API.DataService.Get<GuideDataService>().HasGuide());
        }
    }
}
