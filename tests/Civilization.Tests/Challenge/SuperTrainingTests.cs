using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.Challenge
{
    /// <summary>
    /// Job 11: the training NPC's second choice, super training (STrainGeneralPanel), opens only
    /// from the emperor era on; before it the player is told so and no panel opens.
    /// </summary>
    [Collection("Game")]
    public class SuperTrainingTests
    {
        private const string NpcHead = "UICamera/HeadInfoPanel(Clone)/Root/CharacterHeadItem_30023/UnLock/Name";
        private readonly RunningGame game;

        public SuperTrainingTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void SuperTrainingIsRefusedBeforeTheEmperorEra()
        {
            TrainingTests.ToCity(game);
            Assert.True(API.DataService.Get<WorldTrendDataService>().CurAgeId < WorldTrendHelper.EraIndex.ERA_INDEX_EMPEROR);
            Assert.True(game.FramesUntil(() => game.Tree(NpcHead).Contains("Npc_Name_30023"), 300), game.Tree("UICamera/HeadInfoPanel(Clone)"));
            game.Click(NpcHead);
            Assert.Contains("UI_STrainGeneral_01", game.Tree("UICamera/UISelPanel(Clone)/Scroll/Cell(Clone)[1]"));
            game.Click("UICamera/UISelPanel(Clone)/Scroll/Cell(Clone)[1]/Btn");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("UI_STrainCondTips"), 30), game.Tree("UICamera"));
            Assert.False(API.UIService.StateRunning<STrainGeneralPanelService>());
            Assert.DoesNotContain("STrainGeneralPanel(Clone)", game.Tree("UICamera"));
            Assert.DoesNotContain("UISelPanel(Clone)", game.Tree("UICamera"));
        }
    }
}
