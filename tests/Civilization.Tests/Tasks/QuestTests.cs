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
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_TASK, ref lit);
            return lit;
        }

        private const string TaskButton = "UICamera/MainPanel(Clone)/RightBottomPart/LayoutGroup/TaskButton";

        private void OpenQuests()
        {
            mGame.Run("click " + TaskButton);
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel).Contains("TaskName"), 30));
        }

        private void CloseQuests()
        {
            mGame.Run("click " + Panel + "/Close");
            Assert.DoesNotContain("TaskPanel(Clone)", mGame.Tree("UICamera"));
        }

        [Fact]
        public void FinishingADoneQuestRewardsTheRoleAcceptsTheNextAndPutsTheBadgeOut()
        {
            mGame.InGame();
            Assert.Equal(1, Prop(Role(), "Level"));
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
            Assert.True(mGame.FramesUntil(() => QuestRow(1002) != null && API.Role.PlayerExp == exp + 50, 100));

            Assert.Null(QuestRow(1001));
            Assert.Equal(exp + 50, Prop(Role(), "PlayerExp"));
            Assert.Equal((int)TaskStatusTypes.TASK_STATUS_DOING, QuestRow(1002).GetInt(2));
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("RewardPanel(Clone)"), 60));
            mGame.Run("click UICamera/RewardPanel(Clone)/Mask");
            list = mGame.Tree(Panel);
            Assert.Contains("Task1002_Name", list);
            Assert.DoesNotContain("Task1001_Name", list);
            Assert.DoesNotContain("FinishNormalTaskButton", list);
            Assert.False(TaskBadge());
            CloseQuests();
            Assert.DoesNotContain("RedPoint", mGame.Tree(TaskButton));
        }
    }
}
