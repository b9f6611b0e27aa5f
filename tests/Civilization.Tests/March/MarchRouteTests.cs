using Civilization.Tests.Challenge;
using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.March
{
    /// <summary>
    /// The army chooser's route when its target is the city's own tile, as a challenge of the
    /// main city is: in the city the world's tile map is gone, and the way is found on the map's
    /// data, so the chooser does not show the way blocked.
    /// </summary>
    [Collection("Game")]
    public class MarchRouteTests
    {
        private const string Heads = "UICamera/HeadInfoPanel(Clone)/Root";
        private const string Challenge = "UICamera/NewGeneralChallengePanel(Clone)";

        private readonly RunningGame game;

        public MarchRouteTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void AChallengeFromTheCitysOwnTileFindsItsRoute()
        {
            MarchTests.ArmyAtHome(game);
            TrainingTests.ToCity(game);
            Assert.True(game.FramesUntil(() => game.Tree(Heads).Contains("CharacterHeadItem_30030"), 300), game.Tree(Heads));
            game.Click(Heads + "/CharacterHeadItem_30030/UnLock/Name");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("NewGeneralChallengePanel(Clone)"), 60), game.Tree("UICamera"));

            game.Click(Challenge + "/UI/ChallengeArea/Buttons/Attack");
            Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Chooser + "/UI/BigArmyList").Contains("Cell(Clone)"), 60), game.Tree("UICamera"));
            Assert.DoesNotContain("ChooseArmyPanel_PathBlock", game.Tree(MarchTests.Chooser));
            game.Click(MarchTests.Chooser + "/UI/BtnClose");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("ChooseArmyPanel(Clone)"), 60));
            game.Click(Challenge + "/UI/btnClose");
            Assert.DoesNotContain("NewGeneralChallengePanel(Clone)", game.Tree("UICamera"));
        }
    }
}
