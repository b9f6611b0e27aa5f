/*
 * Checks the seven-day login panel and its red point against the server's seven-day state for the
 * account's first role. Before any click, the server must report day 1 as claimable and the day
 * after the role's login days as not. The test then waits for the HUD button and its effect, opens
 * the panel, and claims day 1 from it. It finishes by checking exp, the server state and that the
 * button and badge go out.
 */
using Civilization.GameLogic;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.RedPoint;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Tasks
{
    /// <summary>
    /// Seven-day login (job 51) and its badge (job 57): the server's notice (409) lights the HUD's
    /// seven-day button; the panel it opens asks the server for the days (128, 2), shows the first
    /// day's reward and claims it (128, 3) for the role, and the badge goes out.
    /// </summary>
    [Collection("Game")]
    public class SevenDayTests
    {
        private const string Panel = "UICamera/SevenDayTaskPanel(Clone)";
        private const string Day = Panel + "/MainPart/LoopVerticalScrollRect/Cell(Clone)";

        private readonly RunningGame mGame;

        public SevenDayTests(RunningGame game)
        {
            mGame = game;
        }

        private const string Button = "UICamera/MainPanel(Clone)/RightMidPart/LayoutGroup/SenvenLoginButton";

        private static bool SevenDayBadge()
        {
            bool lit = false;
            // lit starts false, and GetRedResult writes the seven-day badge's state into it.
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_SENVENLOGIN, ref lit);
            return lit;
        }

        private ServerRole Role()
        {
            return mGame.Server.World.FindAccount(RunningGame.Account).Roles[0];
        }

        [Fact]
        public void TheFirstDaysRewardIsClaimedFromThePanelOnce()
        {
            mGame.InGame();
            ServerRole role = Role();
            Assert.Equal(GetAwardState.ACT_AWARD_STATE_CAN, ServerWorld.SevenDayState(role, 1));
            // LoginDays.Count + 1 is one day past those the role has logged in, so it cannot be
            // claimed.
            Assert.Equal(GetAwardState.ACT_AWARD_STATE_CANNOT, ServerWorld.SevenDayState(role, role.LoginDays.Count + 1));
            int exp = API.Role.PlayerExp;

            // The button may appear only after the server's data arrives, hence up to 100 frames
            // before the badge is checked.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Button).Contains("SenvenLoginButton [button]"), 100));
            Assert.True(mGame.FramesUntil(() => SevenDayBadge() && mGame.Tree(Button).Contains("Effect"), 60));
            mGame.Run("click " + Button);
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel).Contains("BtnGo"), 30));
            string day = mGame.Tree(Day);
            Assert.Contains("Text \"UI_Activity_02\"", day);
            // The first day's cell must show reward amount 20.
            Assert.Contains("ResNum \"20\"", day);

            mGame.Run("click " + Day + "/BtnGo");
            // The claim raises exp by ServerWorld.SEVEN_DAY_EXP, and the same role object then
            // reports day 1 as got.
            Assert.True(mGame.FramesUntil(() => API.Role.PlayerExp == exp + ServerWorld.SEVEN_DAY_EXP, 100));
            Assert.Equal(GetAwardState.ACT_AWARD_STATE_GOT, ServerWorld.SevenDayState(role, 1));
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("\n  RewardPanel(Clone)"), 60));
            mGame.Run("click UICamera/RewardPanel(Clone)/Mask");
            // Once claimed, the day no longer offers BtnGo; the panel's tree is the failure
            // message.
            Assert.True(mGame.FramesUntil(() => !mGame.Tree(Panel).Contains("BtnGo"), 60), mGame.Tree(Panel));

            mGame.Run("click " + Panel + "/UIFrame/Close");
            Assert.DoesNotContain("SevenDayTaskPanel(Clone)", mGame.Tree("UICamera"));
            // The server's notice (409) that puts the badge out comes after its answer.
            Assert.True(mGame.FramesUntil(() => !SevenDayBadge() && !mGame.Tree(Button).Contains("Effect"), 60), mGame.Tree(Button));
        }
    }
}
