/*
 * Tests the welfare panel that the HUD's welfare button opens, and the first top-up gift. The
 * first test opens the panel on a role that has paid for nothing. It then checks the hero tab and
 * that the gift has not been claimed. The second test sends the gift claim directly three times:
 * with no order, with an unpaid order, and with a paid order. Only the last claim may set
 * FirstChargeClaimed. The order it adds and the flag it changes are put back in finally, because
 * the role is shared by the collection's other tests.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Shop
{
    /// <summary>
    /// Welfare (job 46): the HUD's welfare button, the panel that waits for the server's gift
    /// data, and the first top-up gift that only a paid order unlocks.
    /// </summary>
    [Collection("Game")]
    public class WelfareTests
    {
        private const string Hud = "UICamera/MainPanel(Clone)";
        private const string Panel = "UICamera/WelfarePanel(Clone)";

        private readonly RunningGame mGame;

        public WelfareTests(RunningGame game)
        {
            mGame = game;
        }

        private ServerRole Role()
        {
            return mGame.Server.World.FindAccount(RunningGame.Account).Roles[0];
        }

        /// <summary>
        /// Sends the FIRSTCHARGE_GET_AWARD sub-request with FIRST_CHARGE_REWARD. It goes over the
        /// same LOGIN_REWARD message id as the sign-in claims, then runs 10 frames without waiting
        /// for a reply.
        /// </summary>
        private void ClaimFirstCharge()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt((int)CS_CUSTOM_FUN.CS_CUSTOM_FIRSTCHARGE_GET_AWARD);
            store.AddInt(ServerWorld.FIRST_CHARGE_REWARD);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_LOGIN_REWARD, store);
            mGame.Frames(10);
        }

        [Fact]
        public void TheWelfareButtonShowsThePanelOnceTheServersGiftDataCome()
        {
            mGame.InGame();
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Hud).Contains("WelfareButton"), 300), mGame.Tree("UICamera"));
            Assert.False(ServerWorld.HasPaid(Role()));

            mGame.Run("click " + Hud + "/RightMidPart/LayoutGroup/WelfareButton");
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("\n  WelfarePanel(Clone)"), 60), mGame.Log);
            string panel = mGame.Tree(Panel);
            Assert.Contains("HeroWelfare001", panel);
            // The hero tab lists no tasks: the server keeps none (HeroWelfare ships with no rows).
            Assert.DoesNotContain("FileName=HeroWelfare", mGame.Log);
            Assert.False(Role().FirstChargeClaimed);

            mGame.Run("click " + Panel + "/UIFrame/Close");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("\n  WelfarePanel(Clone)"), 60));
        }

        [Fact]
        public void TheFirstTopUpGiftStaysLockedUntilAnOrderIsPaidAndIsClaimedOnce()
        {
            mGame.InGame();
            ServerRole role = Role();
            bool claimed = role.FirstChargeClaimed;
            // The flag is cleared so that a claim left by an earlier test cannot make the locked
            // cases look granted.
            role.FirstChargeClaimed = false;
            ServerOrder order = new ServerOrder { ProductId = "FirstCharge", OrderId = "welfare-test" };
            try
            {
                // First stage: the role has no FirstCharge order, so the claim must be refused. A
                // refusal can only be checked as "still false after 10 frames".
                ClaimFirstCharge();
                Assert.False(role.FirstChargeClaimed);

                // Second stage: an order exists but Paid is still false, and that is not enough to
                // unlock the gift.
                role.Orders.Add(order);
                ClaimFirstCharge();
                Assert.False(role.FirstChargeClaimed);

                // The same order object is marked paid in place. That is why finally can remove it
                // again by reference.
                order.Paid = true;
                ClaimFirstCharge();
                // Only the granted case waits, up to 60 frames, since the award is applied through
                // the server.
                Assert.True(mGame.FramesUntil(() => role.FirstChargeClaimed, 60));
            }
            finally
            {
                role.Orders.Remove(order);
                role.FirstChargeClaimed = claimed;
            }
        }
    }
}
