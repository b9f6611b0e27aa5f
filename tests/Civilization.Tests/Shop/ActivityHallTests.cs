using Civilization.GameLogic.Model;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Shop
{
    /// <summary>
    /// The activity hall (job 48) and the reward pop-up (job 49): the HUD's activity button, the
    /// hall's list from the server, its sign-in tab and a day's claim.
    /// </summary>
    [Collection("Game")]
    public class ActivityHallTests
    {
        private const string Hud = "UICamera/MainPanel(Clone)";
        private const string Panel = "UICamera/OperationActivityPanel(Clone)";
        private const string Reward = "UICamera/RewardPanel(Clone)";

        private readonly RunningGame mGame;

        public ActivityHallTests(RunningGame game)
        {
            mGame = game;
        }

        /// <summary>How many of the sign-in's item the role's bag holds on the server.</summary>
        public static int Bag(RunningGame game, ServerRole role)
        {
            ServerViewObj item = game.Server.World.HeroesOf(role).Items.Find(i => i.GetString("Config") == ServerWorld.SIGN_IN_ITEM);
            return item == null ? 0 : item.GetInt("Amount");
        }

        /// <summary>
        /// The hall's first tab, the vitality tasks: a box for each of the era's VitalityReward
        /// rows, the first box's reward shown, and its claim not yet open (the role has no
        /// vitality).
        /// </summary>
        [Fact]
        public void TheVitalityTabShowsTheErasBoxesAndTheFirstBoxsReward()
        {
            mGame.InGame();
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Hud).Contains("ActivityButton"), 300), mGame.Tree("UICamera"));
            mGame.Run("click " + Hud + "/RightMidPart/LayoutGroup/ActivityButton");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel).Contains("UI_DailyActivity_05"), 60), mGame.Tree("UICamera"));
            mGame.Run("click " + Panel + "/Left/LeftScroll/Cell(Clone)[0]/BtnActivity");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel + "/VitalityPart/AwardScroll").Contains("ResNum \"500\""), 30), mGame.Tree(Panel));
            string part = mGame.Tree(Panel + "/VitalityPart").Replace("\r", "");
            for (int box = 0; box < 3; box++)
                Assert.Contains("\n    " + box + " [button]", part);
            Assert.DoesNotContain("\n    3 [button]", part);
            Assert.Contains("BtnGet [button disabled]", part);
            Assert.DoesNotContain("VitalityRewardHas Exist", mGame.Log);
            // The tab's task list is empty: the server keeps no vitality tasks (VitalityTask ships with no rows).
            Assert.DoesNotContain("VitalityTaskHas Exist", mGame.Log);

            mGame.Run("click " + Panel + "/btnClose");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("OperationActivityPanel(Clone)"), 60), mGame.Tree("UICamera"));
        }

        [Fact]
        public void TheHallsSignInTabClaimsTodaysDayIntoTheBagAndShowsTheRewardPopUp()
        {
            mGame.InGame();
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Hud).Contains("ActivityButton"), 300), mGame.Tree("UICamera"));
            ServerRole role = mGame.Server.World.FindAccount(RunningGame.Account).Roles[0];
            // The day of the last claim is put back, as if that claim had been made yesterday.
            role.LastSignIn = default(System.DateTime);
            int signed = role.SignedIn.Count;
            Assert.True(signed < ServerWorld.SignInDays.Length);
            int day = ServerWorld.SignInDays[signed];
            int bag = Bag(mGame, role);

            mGame.Run("click " + Hud + "/RightMidPart/LayoutGroup/ActivityButton");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel).Contains("UI_LoginActivity_01"), 60), mGame.Tree("UICamera"));
            mGame.Run("click " + Panel + "/Left/LeftScroll/Cell(Clone)[1]/BtnActivity");
            string cell = Panel + "/LoginActivityPart/LoopVerticalScrollRect/Cell(Clone)[" + signed + "]";
            Assert.True(mGame.FramesUntil(() => mGame.Tree(cell).Contains("btnGetReward [button]"), 30), mGame.Tree(Panel));

            mGame.Run("click " + cell + "/btnGetReward");
            // The pop-up's own count, not a reward panel an earlier test may have left up.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Reward + "/Content").Contains("NumText \"" + (signed + 1) + "\""), 60), mGame.Tree("UICamera"));
            Assert.True(mGame.FramesUntil(() => mGame.Tree(cell).Contains("btnGetReward [button disabled]"), 60), mGame.Tree(cell));
            Assert.Contains(day, role.SignedIn);
            Assert.Equal(bag + signed + 1, Bag(mGame, role));
            Assert.Equal(GetAwardState.ACT_AWARD_STATE_GOT, ServerWorld.SignInState(role, day));
            // The sign-in's table is named by the role's language (language: no reward variant).
            Assert.DoesNotContain("FileName=language", mGame.Log);

            mGame.Run("click " + Reward + "/Mask");
            mGame.Run("click " + Panel + "/btnClose");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("OperationActivityPanel(Clone)") && !mGame.Tree("UICamera").Contains("\n  RewardPanel(Clone)"), 60), mGame.Tree("UICamera"));
        }
    }
}
