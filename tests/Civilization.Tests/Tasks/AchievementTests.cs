using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Tasks
{
    /// <summary>
    /// Achievements (job 51): the list the profile's achievement button opens, from the role's
    /// AchievementRec, and a done stage's reward claimed (312).
    /// </summary>
    [Collection("Game")]
    public class AchievementTests
    {
        private const string Lord = "UICamera/LordPanel(Clone)";
        private const string Panel = "UICamera/AchievementPanel(Clone)";
        private const string Item = Panel + "/UI/LoopScrollRect/Cell(Clone)";

        private readonly RunningGame mGame;

        public AchievementTests(RunningGame game)
        {
            mGame = game;
        }

        /// <summary>The server's row of achievement 1.</summary>
        private VarStore Row()
        {
            ServerRole role = mGame.Server.World.FindAccount(RunningGame.Account).Roles[0];
            return role.Tables[ServerWorld.ACHIEVEMENT_RECORD].Rows.Find(r => r.GetInt(0) == 1);
        }

        [Fact]
        public void ADoneStageIsClaimedFromTheListAndTheNextStageFollows()
        {
            mGame.InGame();
            Assert.Equal(1, Row().GetInt(1));
            Assert.Equal(AchievementState.ACHIEVEMENT_STATE_DONE, (AchievementState)Row().GetInt(2));
            int exp = API.Role.PlayerExp;

            API.UIService.Open<LordPanelService>(null);
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Lord).Contains("BtnAchievement"), 30));
            mGame.Run("click " + Lord + "/Main/BtnAchievement");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel).Contains("btnGetAward"), 30));
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Item).Contains("ResNum \"30\""), 30));
            Assert.Contains("txtCondition \"Achievement1_1\"", mGame.Tree(Item));

            mGame.Run("click " + Item + "/btnGetAward");
            Assert.True(mGame.FramesUntil(() => API.Role.PlayerExp == exp + 30 && mGame.Tree(Item).Contains("Achievement1_2"), 100));
            Assert.Equal(2, Row().GetInt(1));
            Assert.Equal(AchievementState.ACHIEVEMENT_STATE_DOING, (AchievementState)Row().GetInt(2));

            foreach (string panel in new[] { "RewardPanel(Clone)/Mask", "AchievementPanel(Clone)/UI/btnClose", "LordPanel(Clone)/UIFrame/btnClose" })
            {
                if (mGame.Tree("UICamera").Contains(panel.Substring(0, panel.IndexOf('/'))))
                    mGame.Run("click UICamera/" + panel);
            }
            string tree = mGame.Tree("UICamera");
            Assert.DoesNotContain("AchievementPanel(Clone)", tree);
            Assert.DoesNotContain("LordPanel(Clone)", tree);
        }
    }
}
