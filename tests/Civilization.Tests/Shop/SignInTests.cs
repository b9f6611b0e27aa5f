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
    /// The daily sign-in (job 48): the login activity's list from the server, a day's claim, the
    /// role's reward and the reward pop-up (job 49).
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

        /// <summary>How many of the sign-in's item the role's bag holds on the server.</summary>
        private int Bag(ServerRole role)
        {
            ServerViewObj item = mGame.Server.World.HeroesOf(role).Items.Find(i => i.GetString("Config") == ServerWorld.SIGN_IN_ITEM);
            return item == null ? 0 : item.GetInt("Amount");
        }

        private void Claim(int day)
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt((int)LoginActivityPanelService.CS_LOGIN_REWARD.CS_LOGIN_REWARD_GET);
            store.AddInt(day);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, store);
            mGame.Frames(10);
        }

        [Fact]
        public void OnlyTheNextDayCanBeClaimedAndOnlyOnceADay()
        {
            mGame.InGame();
            ServerRole role = Role();
            var signedBefore = new System.Collections.Generic.List<int>(role.SignedIn);
            System.DateTime lastBefore = role.LastSignIn;
            try
            {
                role.SignedIn.Clear();
                role.LastSignIn = default(System.DateTime);
                int bag = Bag(role);

                Claim(ServerWorld.SignInDays[1]);
                Claim(999);
                Assert.Empty(role.SignedIn);
                Assert.Equal(bag, Bag(role));

                Claim(ServerWorld.SignInDays[0]);
                Claim(ServerWorld.SignInDays[1]);
                Assert.Equal(new[] { ServerWorld.SignInDays[0] }, role.SignedIn);
                Assert.Equal(bag + 1, Bag(role));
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
        public void ClaimingTodaysSignInRewardsTheRoleAndShowsTheRewardPopUp()
        {
            mGame.InGame();
            ServerRole role = Role();
            // A role that signed in today already gets the next day's claim tomorrow.
            role.LastSignIn = default(System.DateTime);
            int signed = role.SignedIn.Count;
            Assert.True(signed < ServerWorld.SignInDays.Length);
            int day = ServerWorld.SignInDays[signed];
            int bag = Bag(role);

            API.UIService.Open<LoginActivityPanelService>(null);
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("LoginActivityPanel(Clone)"), 60), mGame.Log);
            Assert.Contains("btnGetReward", mGame.Tree(Panel));
            mGame.Run("click " + Panel + "/LoginPart/LoopVerticalScrollRect/Cell(Clone)/btnGetReward");
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("RewardPanel(Clone)"), 60));
            Assert.Contains("NumText \"" + (signed + 1) + "\"", mGame.Tree("UICamera/RewardPanel(Clone)/Content"));
            Assert.Contains("btnGetReward [button disabled]", mGame.Tree(Panel));
            Assert.Contains(day, role.SignedIn);
            Assert.Equal(bag + signed + 1, Bag(role));
            Assert.Equal(GetAwardState.ACT_AWARD_STATE_GOT, ServerWorld.SignInState(role, day));

            mGame.Run("click UICamera/RewardPanel(Clone)/Mask");
            mGame.Run("click " + Panel + "/UIFrame/Close");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("LoginActivityPanel(Clone)") && !mGame.Tree("UICamera").Contains("RewardPanel(Clone)"), 60), mGame.Tree("UICamera"));
        }
    }
}
