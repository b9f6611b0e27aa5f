using System.Linq;
using Civilization.Tests.Army;
using Civilization.Tests.Heroes;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Troops
{
    /// <summary>
    /// Job 19: the army panel's power button opens the power guide (ForceIncreasePanel): each
    /// measure of the heroes' power (Config/Xml/HeroScore.json) with its score, and the ways to
    /// raise it, which go to their panels.
    /// </summary>
    [Collection("Game")]
    public class PowerGuideTests
    {
        private const string Guide = "UICamera/ForceIncreasePanel(Clone)";

        private readonly RunningGame mGame;

        public PowerGuideTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void PowerGuideScoresTheHeroesLevelsAndGoesToTheHeroCards()
        {
            mGame.InGame();
            // The level measure: each hero's level times its colour's coefficient (10 each).
            int levels = mGame.Server.World.HeroesOf(ArmyTests.Role(mGame)).Heroes.Sum(h => h.GetInt("Level"));
            ArmyTests.OpenArmyPanel(mGame);
            mGame.Click(ArmyTests.ArmyPanel + "/BtnIncForce");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Guide + "/Scroll").Contains("txtTitle \"UI_ForceInc_Level\""), 60), mGame.Tree(Guide));
            Assert.Contains("txtNum \"" + levels * 10 + "/", mGame.Tree(Guide + "/Scroll/Cell(Clone)[0]"));
            // The guide's query of the learnt talent books by colour is answered, not refused.
            Assert.DoesNotContain("ErrorCode" + ServerWorld.ERROR_HERO_NOT_FOUND, mGame.Tree("UICamera"));

            mGame.Click(Guide + "/Scroll/Cell(Clone)[0]/BtnGo");
            string ways = mGame.Tree(Guide + "/IncreaseWay/Scroll");
            Assert.Contains("Title \"UI_ForceInc_Way1\"", ways);
            Assert.Contains("Title \"UI_ForceInc_Way3\"", ways);
            mGame.Click(Guide + "/IncreaseWay/Scroll/Cell(Clone)[0]/BtnGo");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(BagTests.Bag).Contains("Hero1001"), 60));

            BagTests.CloseBag(mGame);
            mGame.Click(Guide + "/btnClose");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("ForceIncreasePanel(Clone)"), 60));
            RefillTests.CloseAll(mGame);
        }
    }
}
