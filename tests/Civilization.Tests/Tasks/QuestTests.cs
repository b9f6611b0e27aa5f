using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.RedPoint;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Task;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Tasks
{
    /// <summary>
    /// Quests (job 50) and the task badge (job 57): the role's TaskRecord from the server, the quest
    /// list the HUD's task button opens (TaskPanelService with no quest chosen), the finish button,
    /// and the server's reward and next quest.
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

        private void OpenQuests()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(0);
            API.UIService.Open<TaskPanelService>(store);
            mGame.Frames(5);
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
            mGame.Frames(10);
            Assert.Equal(1, Prop(Role(), "Level"));
            Assert.Equal((int)TaskStatusTypes.TASK_STATUS_CANSUBMIT, QuestRow(1001).GetInt(2));
            Assert.True(TaskBadge());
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
        }
    }
}
