/*
 * Checks the growth fund's first reward row in the welfare panel, both before and after the role
 * owns a paid order of the fund's product. The role's claimed funds are cleared first. The order
 * is added straight to the server's role and removed in the finally, so later tests see no
 * purchase. Welfare is closed and then reopened after the order is added, and its rows are read
 * again.
 */
using System;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Welfare
{
    /// <summary>
    /// The growth fund (job 46, FoundationSubPanel): its rewards come from the server locked while
    /// the fund is not bought; once an order of it is paid, a reward of the role's level is
    /// claimed into the bag.
    /// </summary>
    [Collection("Game")]
    public class FundTests
    {
        private const string Hud = "UICamera/MainPanel(Clone)";
        private const string Panel = "UICamera/WelfarePanel(Clone)";
        private const string Rows = Panel + "/Foundation/Scroll/Cell(Clone)";

        private readonly RunningGame mGame;

        public FundTests(RunningGame game)
        {
            mGame = game;
        }

        /// <summary>Opens welfare on its growth fund tab (the menu's UI_Welfare_03).</summary>
        private void OpenFund()
        {
            mGame.Click(Hud + "/RightMidPart/LayoutGroup/WelfareButton");
            string cell = Panel + "/Left/LeftScroll/Cell(Clone)";
            Assert.True(mGame.FramesUntil(() => mGame.Tree(cell + "[0]").Contains("UI_Welfare_03"), 60), mGame.Tree(Panel));
            mGame.Click(cell + "[0]/BtnActivity");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Rows + "[1]").Contains("BtnReward"), 60), mGame.Tree(Panel));
        }

        private void CloseWelfare()
        {
            mGame.Run("click " + Panel + "/UIFrame/Close");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("\n  WelfarePanel(Clone)"), 60), mGame.Tree("UICamera"));
        }

        [Fact]
        public void TheFundsRewardsStayLockedUntilItIsPaidForThenTheRoleLevelsOneIsClaimed()
        {
            mGame.InGame();
            ServerRole role = mGame.Server.World.FindAccount(RunningGame.Account).Roles[0];
            // Looked up by id 501 and then matched to row 0; Array.Find gives null if that id is
            // absent, which would fail the test at first.Item.
            ServerFund first = Array.Find(ServerWorld.Funds, f => f.Id == 501);
            // An order for the fund's product index, not yet paid and not yet on the role.
            ServerOrder order = new ServerOrder { ProductId = WelfarePanelService.FoundationOrderIndex, OrderId = "fund-test" };
            role.FundsClaimed.Clear();
            int bag = mGame.Server.World.HeroesOf(role).Amount(first.Item);
            try
            {
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Hud).Contains("WelfareButton"), 300), mGame.Tree("UICamera"));
                OpenFund();
                Assert.Contains("Text \"" + first.Count + "\"", mGame.Tree(Rows + "[0]/Daimond"));
                Assert.Contains("BtnReward [button disabled]", mGame.Tree(Rows + "[0]"));
                Assert.Equal(GetAwardState.ACT_AWARD_STATE_CANNOT, ServerWorld.FundState(role, first));
                CloseWelfare();

                // The billing answers unpaid: only the test marks the order paid.
                order.Paid = true;
                role.Orders.Add(order);
                OpenFund();
                Assert.Contains("BtnReward [button]", mGame.Tree(Rows + "[0]"));
                // Payment unlocks row 0, but row 1 stays disabled.
                Assert.Contains("BtnReward [button disabled]", mGame.Tree(Rows + "[1]"));
                mGame.Click(Rows + "[0]/BtnReward");
                Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("\n  RewardPanel(Clone)"), 60), mGame.Tree("UICamera"));
                Assert.Contains(first.Id, role.FundsClaimed);
                Assert.Equal(bag + first.Count, mGame.Server.World.HeroesOf(role).Amount(first.Item));
                Assert.Equal(GetAwardState.ACT_AWARD_STATE_GOT, ServerWorld.FundState(role, first));
                // The row's label changes to the claimed text key some frames after the server has
                // recorded the claim.
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Rows + "[0]").Contains("Text \"WelfarePanel002\""), 30), mGame.Tree(Rows + "[0]"));
                mGame.Run("click UICamera/RewardPanel(Clone)/Mask");
                CloseWelfare();
            }
            finally
            {
                // Only the order is removed; the claimed fund id and the items gained in the bag
                // are left as they are.
                role.Orders.Remove(order);
            }
        }
    }
}
