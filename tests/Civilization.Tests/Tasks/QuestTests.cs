/*
 * Tests the quest panel and the task red point against the task record the server keeps for the
 * account's first role. QuestRow finds a quest row by id (column 0), whose column 1 is the quest
 * type and column 2 its status; Prop reads a role property as 0 when it is missing; TaskBadge asks
 * the red-point service. Each test opens the panel from the HUD, acts on it, and then checks both
 * the server's record and what the panel and badge show. Each test closes what it opened, because
 * the game is shared.
 */
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.RedPoint;
using Civilization.GameLogic.Task;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Tasks
{
    /// <summary>
    /// Quests (job 50) and the task badge (job 57): the role's TaskRecord from the server, the quest
    /// list the HUD's task button opens, its finish button, the server's reward and next quest, and
    /// the badge on the task button.
    /// </summary>
    [Collection("Game")]
    public class QuestTests
    {
        private const string Panel = "UICamera/TaskPanel(Clone)";

        private readonly RunningGame mGame;

        public QuestTests(RunningGame game)
        {
            mGame = game;
        }

        private ServerRole Role()
        {
            return mGame.Server.World.FindAccount(RunningGame.Account).Roles[0];
        }

        private static int Prop(ServerRole role, string name)
        {
            // A missing property reads as 0 instead of throwing from the dictionary's indexer.
            return role.Props.ContainsKey(name) ? role.Props[name].GetInt() : 0;
        }

        /// <summary>The server's row of a quest, or null.</summary>
        private VarStore QuestRow(int id)
        {
            return Role().Tables[ServerWorld.TASK_RECORD].Rows.Find(r => r.GetInt(0) == id);
        }

        private static bool TaskBadge()
        {
            bool lit = false;
            // lit starts false, and GetRedResult writes the task badge's state into it.
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_TASK, ref lit);
            return lit;
        }

        private const string TaskButton = "UICamera/MainPanel(Clone)/RightBottomPart/LayoutGroup/TaskButton";

        private void OpenQuests()
        {
            mGame.Run("click " + TaskButton);
            // The panel counts as open once the chosen quest's TaskName shows.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel).Contains("TaskName"), 30));
        }

        private void CloseQuests()
        {
            mGame.Run("click " + Panel + "/Close");
            // The newline and two-space prefix match the panel only as a line of the UICamera
            // tree.
            Assert.DoesNotContain("\n  TaskPanel(Clone)", mGame.Tree("UICamera"));
        }

        /// <summary>
        /// A quest's reward icon opens the reward's details with its description, and they stay
        /// open until closed.
        /// </summary>
        [Fact]
        public void AQuestsRewardIconShowsTheRewardsDetails()
        {
            mGame.InGame();
            OpenQuests();
            mGame.Click(Panel + "/Task/TaskAward/LoopHorizontalScrollRect/Cell(Clone)/PropItem/item/imgBg");
            mGame.Frames(10);
            // The first reward of the chosen quest is player exp, whose description key the
            // details must show.
            Assert.Contains("txtDesc \"PlayerExp_Desc\"", mGame.Tree("UICamera/ItemDetailPanel(Clone)"));
            mGame.Run("click UICamera/ItemDetailPanel(Clone)/UI/Close");
            Assert.DoesNotContain("ItemDetailPanel(Clone)", mGame.Tree("UICamera"));
            CloseQuests();
        }

        [Fact]
        public void FinishingADoneQuestRewardsTheRoleAcceptsTheNextAndPutsTheBadgeOut()
        {
            mGame.InGame();
            Assert.Equal(1, Prop(Role(), "Level"));
            // Quest 1001 starts ready to submit, so both the red-point service and the HUD button
            // must show the badge.
            Assert.Equal((int)TaskStatusTypes.TASK_STATUS_CANSUBMIT, QuestRow(1001).GetInt(2));
            Assert.True(mGame.FramesUntil(TaskBadge, 60));
            Assert.True(mGame.FramesUntil(() => mGame.Tree(TaskButton).Contains("RedPoint"), 60));
            int exp = Prop(Role(), "PlayerExp");

            OpenQuests();
            string list = mGame.Tree(Panel);
            Assert.Contains("TaskTile1", list);
            Assert.Contains("Task1001_Name", list);
            Assert.Contains("FinishNormalTaskButton [button]", list);

            mGame.Run("click " + Panel + "/Task/FinishNormalTaskButton");
            // Finishing 1001 must give 50 exp and add quest 1002 on the server; the wait holds for
            // up to 100 frames until both are seen.
            Assert.True(mGame.FramesUntil(() => QuestRow(1002) != null && API.Role.PlayerExp == exp + 50, 100));

            Assert.Null(QuestRow(1001));
            Assert.Equal(exp + 50, Prop(Role(), "PlayerExp"));
            // 1001 has left the record, and 1002 is in progress.
            Assert.Equal((int)TaskStatusTypes.TASK_STATUS_DOING, QuestRow(1002).GetInt(2));
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("\n  RewardPanel(Clone)"), 60));
            // The reward panel is dismissed through its mask before the list is read again.
            mGame.Run("click UICamera/RewardPanel(Clone)/Mask");
            list = mGame.Tree(Panel);
            Assert.Contains("Task1002_Name", list);
            Assert.DoesNotContain("Task1001_Name", list);
            Assert.DoesNotContain("FinishNormalTaskButton", list);
            Assert.False(TaskBadge());
            CloseQuests();
            // With no quest left to hand in, both the service and the button's node must lose the
            // badge.
            Assert.DoesNotContain("RedPoint", mGame.Tree(TaskButton));
        }
        [Fact]
        public void TheListShowsMainThenBranchUnderTheirTitlesAndAQuestChosenShowsItsOwnHandInOrGoTo()
        {
            mGame.InGame();
            // The main quest is whichever row has the main type, since its id can differ from test
            // to test in the shared game.
            VarStore main = Role().Tables[ServerWorld.TASK_RECORD].Rows.Find(r => r.GetInt(1) == (int)TaskTypes.TASK_TYPE_MAIN);
            Assert.Equal((int)TaskStatusTypes.TASK_STATUS_DOING, QuestRow(1101).GetInt(2));

            OpenQuests();
            string list = mGame.Tree(Panel + "/LoopVerticalScrollRect");
            int mainTitle = list.IndexOf("TaskTile1");
            int mainQuest = list.IndexOf("Task" + main.GetInt(0) + "_Name");
            int branchTitle = list.IndexOf("TaskTile2");
            int branchQuest = list.IndexOf("Task1101_Name");
            // First occurrences must run main title, main quest, branch title, branch quest; the
            // tree is passed as the failure message.
            Assert.True(0 <= mainTitle && mainTitle < mainQuest && mainQuest < branchTitle && branchTitle < branchQuest, list);

            // Cell 3 is clicked as the branch quest 1101, in the order asserted above; still in
            // progress, it offers a go-to button and no finish button.
            mGame.Run("click " + Panel + "/LoopVerticalScrollRect/Cell(Clone)[3]/TaskPart/CImage");
            string chosen = mGame.Tree(Panel + "/Task");
            Assert.Contains("TaskDes \"Task1101_Des\"", chosen);
            Assert.DoesNotContain("FinishNormalTaskButton", chosen);
            Assert.Contains("GotoButton [button]", chosen);
            mGame.Run("click " + Panel + "/Task/GotoButton");
            // The go-to button of quest 1101 opens the lord panel, which is closed again before
            // the next step.
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("\n  LordPanel(Clone)"), 30));
            mGame.Run("click UICamera/LordPanel(Clone)/UIFrame/btnClose");
            Assert.DoesNotContain("\n  LordPanel(Clone)", mGame.Tree("UICamera"));

            mGame.Run("click " + Panel + "/LoopVerticalScrollRect/Cell(Clone)[1]/TaskPart/CImage");
            chosen = mGame.Tree(Panel + "/Task");
            Assert.Contains("TaskDes \"Task" + main.GetInt(0) + "_Des\"", chosen);
            // The main quest shows its finish button exactly when its status on the server is
            // ready to submit.
            Assert.Equal(main.GetInt(2) == (int)TaskStatusTypes.TASK_STATUS_CANSUBMIT, chosen.Contains("FinishNormalTaskButton [button]"));
            CloseQuests();
        }
    }
}
