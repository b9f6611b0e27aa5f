using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Shop
{
    /// <summary>
    /// The daily sign-in's rules (job 48) and its own panel, the login activity.
    /// </summary>
    [Collection("Game")]
    public class SignInTests
    {
        private const string Panel = "UICamera/LoginActivityPanel(Clone)";

        private readonly RunningGame mGame;

        public SignInTests(RunningGame game)
        {
            mGame = game;
        }

        private ServerRole Role()
        {
            return mGame.Server.World.FindAccount(RunningGame.Account).Roles[0];
        }

        private int Bag(ServerRole role)
        {
            return ActivityHallTests.Bag(mGame, role);
        }

        /// <summary>
        /// Sends the claim as a LOGIN_REWARD custom message, with the GET sub-request first and the
        /// day second, then runs 10 frames. It does not wait for a reply, so a refused claim leaves
        /// nothing to wait on, and callers check the role afterwards.
        /// </summary>
        private void Claim(int day)
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt((int)LoginActivityPanelService.CS_LOGIN_REWARD.CS_LOGIN_REWARD_GET);
            store.AddInt(day);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_LOGIN_REWARD, store);
            mGame.Frames(10);
        }

        [Fact]
        public void OnlyTheNextDayCanBeClaimedAndOnlyOnceADay()
        {
            mGame.InGame();
            ServerRole role = Role();
            // The list is copied, not referenced, because the test clears role.SignedIn in place
            // and must refill it from this copy later.
            var signedBefore = new System.Collections.Generic.List<int>(role.SignedIn);
            System.DateTime lastBefore = role.LastSignIn;
            try
            {
                // Clearing the list and setting LastSignIn to its default leaves the role with no
                // sign-in at all, so the first day is the only one it can claim.
                role.SignedIn.Clear();
                role.LastSignIn = default(System.DateTime);
                int bag = Bag(role);

                // Neither claim is the next day: SignInDays[1] comes too early, and 999 is not a
                // sign-in day. Both must leave SignedIn empty and the bag as it was.
                Claim(ServerWorld.SignInDays[1]);
                Claim(999);
                Assert.Empty(role.SignedIn);
                Assert.Equal(bag, Bag(role));

                Claim(ServerWorld.SignInDays[0]);
                // The second day is sent on the same day as the first. Only the first claim is
                // granted, so the bag grows by exactly one, SignedIn holds just SignInDays[0] and
                // day [1] reports ACT_AWARD_STATE_CANNOT.
                Claim(ServerWorld.SignInDays[1]);
                Assert.True(mGame.FramesUntil(() => Bag(role) == bag + 1, 60));
                Assert.Equal(new[] { ServerWorld.SignInDays[0] }, role.SignedIn);
                Assert.Equal(GetAwardState.ACT_AWARD_STATE_CANNOT, ServerWorld.SignInState(role, ServerWorld.SignInDays[1]));
            }
            finally
            {
                role.SignedIn.Clear();
                role.SignedIn.AddRange(signedBefore);
                role.LastSignIn = lastBefore;
            }
        }

        [Fact]
        public void TheLoginActivityPanelListsEachDayInTheServersState()
        {
            mGame.InGame();
            ServerRole role = Role();
            // With LastSignIn at its default no sign-in is dated today, so the next day's button
            // may be enabled.
            role.LastSignIn = default(System.DateTime);
            int signed = role.SignedIn.Count;

            API.UIService.Open<LoginActivityPanelService>(null);
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("LoginActivityPanel(Clone)"), 60), mGame.Log);
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel).Contains("Cell(Clone)"), 10));
            string list = Panel + "/LoginPart/LoopVerticalScrollRect/Cell(Clone)";
            // Cells are indexed from 0. If two days are signed, cells [0] and [1] must show a
            // disabled button and cell [2] an enabled one. When every day is signed there is no
            // next cell to check.
            for (int i = 0; i < signed; i++)
                Assert.Contains("btnGetReward [button disabled]", mGame.Tree(list + "[" + i + "]"));
            if (signed < ServerWorld.SignInDays.Length)
                Assert.Contains("btnGetReward [button]", mGame.Tree(list + "[" + signed + "]"));

            mGame.Run("click " + Panel + "/UIFrame/Close");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("LoginActivityPanel(Clone)"), 60), mGame.Tree("UICamera"));
        }
    }
}
