/*
 * Checks the achievement list opened from the lord panel against the achievement record the server
 * keeps for the account's first role. Row reads that role's record row by achievement id (column
 * 0), whose column 1 is the stage and column 2 the state. Cell walks the list's cloned cells by
 * index for the one showing a text. OpenAchievements and CloseAll bring the panels up and down
 * around each test. Because the game is shared, each test closes every panel it opened.
 */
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
        private const string List = Panel + "/UI/LoopScrollRect";

        private readonly RunningGame mGame;

        public AchievementTests(RunningGame game)
        {
            mGame = game;
        }

        /// <summary>The server's row of an achievement.</summary>
        private VarStore Row(int id = 1)
        {
            ServerRole role = mGame.Server.World.FindAccount(RunningGame.Account).Roles[0];
            // List.Find gives null when no row has the id; the callers' GetInt then throws.
            return role.Tables[ServerWorld.ACHIEVEMENT_RECORD].Rows.Find(r => r.GetInt(0) == id);
        }

        /// <summary>The list's cell that shows the text, or null.</summary>
        private string Cell(string text)
        {
            // The loop condition only checks that the list holds some cell; the loop ends when an
            // indexed path gives an error tree, one index past the last cell.
            for (int i = 0; mGame.Tree(List).Contains("Cell(Clone)"); i++)
            {
                string cell = List + "/Cell(Clone)[" + i + "]";
                string tree = mGame.Tree(cell);
                if (tree.StartsWith("error"))
                    return null;
                if (tree.Contains(text))
                    return cell;
            }
            return null;
        }

        private void OpenAchievements()
        {
            mGame.Run("click UICamera/MainPanel(Clone)/LeftTopPart/Portrait/btnPortrait");
            // Each wait gives up after 30 frames: first for the lord panel's achievement button,
            // then for the list's claim button.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Lord).Contains("BtnAchievement"), 30));
            mGame.Run("click " + Lord + "/Main/BtnAchievement");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel).Contains("btnGetAward"), 30));
        }

        private void CloseAll()
        {
            // Each entry is a panel's close control, ordered reward, achievement, lord, so the
            // upper panels are closed first.
            foreach (string panel in new[] { "RewardPanel(Clone)/Mask", "AchievementPanel(Clone)/UI/btnClose", "LordPanel(Clone)/UIFrame/btnClose" })
            {
                // The text before the first '/' is the panel's name; with a newline and two spaces
                // in front, it matches only that name at the start of an indented tree line, and a
                // panel that is absent is not clicked.
                if (mGame.Tree("UICamera").Contains("\n  " + panel.Substring(0, panel.IndexOf('/'))))
                    mGame.Run("click UICamera/" + panel);
            }
            string tree = mGame.Tree("UICamera");
            Assert.DoesNotContain("AchievementPanel(Clone)", tree);
            Assert.DoesNotContain("\n  LordPanel(Clone)", tree);
        }

        [Fact]
        public void ADoneStageIsClaimedFromTheListAndTheNextStageFollows()
        {
            mGame.InGame();
            Assert.Equal(1, Row().GetInt(1));
            // The test starts from stage 1 of achievement 1 already done on the server.
            Assert.Equal(AchievementState.ACHIEVEMENT_STATE_DONE, (AchievementState)Row().GetInt(2));
            int exp = API.Role.PlayerExp;

            OpenAchievements();
            // Waits for the cell and also for its reward amount of 30, which may be filled in
            // later than the cell.
            Assert.True(mGame.FramesUntil(() => Cell("Achievement1_1") != null && mGame.Tree(Cell("Achievement1_1")).Contains("ResNum \"30\""), 30));

            mGame.Run("click " + Cell("Achievement1_1") + "/btnGetAward");
            // The claim must raise exp by exactly 30 and bring up the cell for stage 2.
            Assert.True(mGame.FramesUntil(() => API.Role.PlayerExp == exp + 30 && Cell("Achievement1_2") != null, 100));
            Assert.Null(Cell("Achievement1_1"));
            Assert.Equal(2, Row().GetInt(1));
            // On the server the row has moved to stage 2, which is in progress.
            Assert.Equal(AchievementState.ACHIEVEMENT_STATE_DOING, (AchievementState)Row().GetInt(2));
            CloseAll();
        }

        [Fact]
        public void AStageNotYetDoneOffersNoClaim()
        {
            mGame.InGame();
            Assert.Equal(AchievementState.ACHIEVEMENT_STATE_DOING, (AchievementState)Row(2).GetInt(2));
            int exp = API.Role.PlayerExp;

            OpenAchievements();
            Assert.True(mGame.FramesUntil(() => Cell("Achievement2_1") != null, 30));
            string cell = Cell("Achievement2_1");
            string item = mGame.Tree(cell);
            // An unfinished stage shows UI_Achievement_05 instead of an enabled btnGetAward
            // button.
            Assert.Contains("Text \"UI_Achievement_05\"", item);
            Assert.DoesNotContain("btnGetAward [button]", item);
            // The click is forced on anyway, and 10 frames later neither exp nor the server's
            // state may have changed.
            mGame.Run("click " + cell + "/btnGetAward");
            mGame.Frames(10);
            Assert.Equal(exp, API.Role.PlayerExp);
            Assert.Equal(AchievementState.ACHIEVEMENT_STATE_DOING, (AchievementState)Row(2).GetInt(2));
            CloseAll();
        }
    }
}
