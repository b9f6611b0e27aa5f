using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Alliance
{
    /// <summary>
    /// The alliance activities (job 38): the HUD's button lists the era's activities, the one the
    /// world runs no longer new once the role has looked at it, with the alliance's figures under
    /// its tasks; another activity shows the sub-panel's layout; a role in no alliance sees no figures.
    /// </summary>
    [Collection("Game")]
    public class AllianceActivityTests : System.IDisposable
    {
        private const string Panel = "UICamera/AllianceActivityPanel(Clone)";
        private const string List = Panel + "/LeftArea/ActivityScroll";
        private const string Type1 = Panel + "/OldPanel/BottomArea/Type1";

        private readonly RunningGame game;

        public AllianceActivityTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>An alliance that a failed test left the role in stands in no later test's way.</summary>
        public void Dispose()
        {
            AllianceHomeTests.Leave(game);
        }

        private void OpenFromHud()
        {
            game.InGame();
            game.Click("UICamera/MainPanel(Clone)/RightMidPart/LayoutGroup/AllianceActivityButton");
            Assert.True(game.FramesUntil(() => game.Tree(List).Contains("Label \"AllianceActivityScrollItem2\""), 100), game.Tree("UICamera"));
            Assert.Contains("Quality \"AllianceActivityTask_1002\"", game.Tree(Type1 + "/RewardScroll"));
        }

        private void Close()
        {
            game.Run("click " + Panel + "/UIFrame/Close");
            Assert.True(game.FramesUntil(() => !AllianceHomeTests.Open(Panel), 60));
        }

        [Fact]
        public void AMemberSeesTheActivitiesAndTheRunningOneIsNoLongerNewOnceLookedAt()
        {
            ServerAlliance alliance = AllianceHomeTests.FoundWith(game, "Pageant", null);
            alliance.State = 2;
            ServerTable running = game.Server.World.FindRole(RunningGame.RoleName).Tables[ServerWorld.DYNAMIC_ACTIVITY_REC];
            OpenFromHud();

            // The first is chosen and looked at; the alliance's figures come under its tasks.
            Assert.True(game.FramesUntil(() => running.Rows[0].GetInt(2) == 0, 60));
            Assert.True(game.FramesUntil(() => game.Tree(Type1 + "/UIScroll").Contains("Num \"AllianceNation101\""), 60), game.Tree(Type1));
            Assert.Contains("txtName \"Pageant\"", game.Tree(Type1 + "/AllianceName"));
            Assert.Contains("Checkmark", game.Tree(List + "/1"));
            // The list's red point goes with the activity's row, which comes in its own message.
            Assert.True(game.FramesUntil(() => !game.Tree(List + "/1").Contains("RedPoint"), 60), game.Tree(List));

            game.Run("click " + List + "/2/Background");
            // The second has the sub-panel's layout, with its own task list.
            Assert.True(game.FramesUntil(() => game.Tree(Panel + "/SubPanel1/BottomArea/Type4/RewardScroll").Contains("\"AllianceActivityTask_1003\""), 30), game.Tree(Panel));
            Assert.Contains("Checkmark", game.Tree(List + "/2"));
            Assert.False(AllianceHomeTests.Open(Panel + "/OldPanel"));
            Close();
            AllianceHomeTests.Dismiss(game);
        }

        [Fact]
        public void ARoleInNoAllianceSeesTheTasksWithoutFigures()
        {
            game.InGame();
            Assert.True(string.IsNullOrEmpty(Civilization.GameLogic.API.Role.GuildName));
            OpenFromHud();
            game.Frames(20);
            Assert.Contains("txtName \"AllianceActivityPanel001\"", game.Tree(Type1 + "/AllianceName"));
            Assert.DoesNotContain("UIScroll", game.Tree(Type1));
            Close();
        }
    }
}
