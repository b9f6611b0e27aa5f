using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Challenge;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.March
{
    /// <summary>
    /// The army chooser's route when its target is the city's own tile, as a challenge of the
    /// main city is: in the city the world's tile map is gone, and the way is found on the map's
    /// data, so the army is not shown blocked and goes to the challenge.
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
        public void AChallengeFromTheCitysOwnTileFindsItsRouteAndGoes()
        {
            MarchTests.ArmyAtHome(game);
            TrainingTests.ToCity(game);
            ChallengeDataService challenges = API.DataService.Get<ChallengeDataService>();
            Assert.True(game.FramesUntil(() => game.Tree(Heads).Contains("CharacterHeadItem_30030"), 300), game.Tree(Heads));
            game.Click(Heads + "/CharacterHeadItem_30030/UnLock/Name");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("NewGeneralChallengePanel(Clone)"), 60), game.Tree("UICamera"));
            int round = challenges.GetChallengeData(ServerWorld.CHALLENGE_GENERAL).mCurIndex;

            game.Click(Challenge + "/UI/ChallengeArea/Buttons/Attack");
            Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Chooser + "/UI/BigArmyList").Contains("Cell(Clone)"), 60), game.Tree("UICamera"));
            Assert.DoesNotContain("ChooseArmyPanel_PathBlock", game.Tree(MarchTests.Chooser));
            game.Click(MarchTests.Chooser + "/UI/BigArmyList/Cell(Clone)/Click");
            Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Sure).Contains("BtnSureChuZheng"), 60), game.Tree("UICamera"));
            game.Click(MarchTests.Sure + "/UI/SurePanel/BtnSureChuZheng");

            Assert.True(game.FramesUntil(() => challenges.GetChallengeData(ServerWorld.CHALLENGE_GENERAL).mCurIndex == round + 1, 120), game.Log);
            Assert.DoesNotContain("ChooseArmySurePanel(Clone)", game.Tree("UICamera"));
            game.Click(Challenge + "/UI/btnClose");
            Assert.DoesNotContain("NewGeneralChallengePanel(Clone)", game.Tree("UICamera"));
        }
    }
}
