/*
 * Opens the growth panel from the HUD and follows its quest card to the chapter reward panel, and
 * from there to the quest list. It checks a few names in each tree dump, then closes the three
 * panels, the topmost first. Each click is taken to build its panel at once, except for the quest
 * list, whose names are polled for.
 */
using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.Welfare
{
    /// <summary>
    /// The chapter rewards (job 50): the growth panel's quest card shows the chapters' rewards,
    /// and its go button leads to the quest list.
    /// </summary>
    [Collection("Game")]
    public class ChapterRewardTests
    {
        private const string Hud = "UICamera/MainPanel(Clone)";
        private const string Growth = "UICamera/GrowthRewardPanel(Clone)";
        private const string Panel = "UICamera/TaskMainRewardPanel(Clone)";
        private const string Quests = "UICamera/TaskPanel(Clone)";

        private readonly RunningGame mGame;

        public ChapterRewardTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void TheGrowthPanelsQuestCardShowsTheChapterRewardsAndGoesOnToTheQuests()
        {
            mGame.InGame();
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Hud).Contains("GrowthButton"), 300), mGame.Tree("UICamera"));
            mGame.Click(Hud + "/RightMidPart/LayoutGroup/GrowthButton");
            mGame.Click(Growth + "/UI/Task/BtnGo");
            string panel = mGame.Tree(Panel);
            Assert.Contains("Task6", panel);
            Assert.Contains("BtnGo [button]", panel);

            mGame.Click(Panel + "/UI/BtnGo");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Quests).Contains("TaskName"), 60), mGame.Tree("UICamera"));
            Assert.Contains("TaskTile1", mGame.Tree(Quests));

            mGame.Run("click " + Quests + "/Close");
            mGame.Run("click " + Panel + "/Frame/Close");
            mGame.Run("click " + Growth + "/Frame/Close");
            // The newline and two spaces tie the match to the quest panel's own line in the dump,
            // not just to a name that ends the same way.
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("\n  TaskPanel(Clone)") && !mGame.Tree("UICamera").Contains("GrowthRewardPanel(Clone)"), 60), mGame.Tree("UICamera"));
        }
    }
}
