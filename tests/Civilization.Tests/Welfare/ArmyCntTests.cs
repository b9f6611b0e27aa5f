using Civilization.GameLogic.Model;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Welfare
{
    /// <summary>
    /// The growth rewards (job 46) and the army-count rewards (job 48): the HUD's growth button,
    /// its army-count card, the rewards' list from the server and a reached reward's claim.
    /// </summary>
    [Collection("Game")]
    public class ArmyCntTests
    {
        private const string Hud = "UICamera/MainPanel(Clone)";
        private const string Growth = "UICamera/GrowthRewardPanel(Clone)";
        private const string Panel = "UICamera/ArmyCntActivityPanel(Clone)";
        private const string Reward = "UICamera/RewardPanel(Clone)";

        private readonly RunningGame mGame;

        public ArmyCntTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void TheGrowthPanelsArmyCardListsTheRewardsAndClaimsTheOneTheArmiesReached()
        {
            mGame.InGame();
            ServerRole role = mGame.Server.World.FindAccount(RunningGame.Account).Roles[0];
            ServerViewObj army = mGame.Server.World.ArmiesOf(role).Armies[0];
            int soldiers = army.GetInt("TotalCount");
            ServerCapacityReward first = ServerWorld.CapacityRewards[0];
            role.CapacityClaimed.Clear();
            // The armies hold the first reward's soldiers, not the second's.
            army.SetProp("TotalCount", Civilization.Core.Var.VAR_TYPE.VAR_TYPE_INT, first.Capacity - mGame.Server.World.SoldiersOf(role) + soldiers);
            // Bag amount before the claim; after the claim it must have grown by exactly the
            // reward's count.
            int bag = mGame.Server.World.HeroesOf(role).Amount(first.Item);
            try
            {
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Hud).Contains("GrowthButton"), 300), mGame.Tree("UICamera"));
                mGame.Click(Hud + "/RightMidPart/LayoutGroup/GrowthButton");
                Assert.Contains("SuitName \"HeroSuit_1002\"", mGame.Tree(Growth + "/UI/ArmyCnt"));
                mGame.Click(Growth + "/UI/ArmyCnt/BtnGo");
                string cell = Panel + "/ArmyPart/LoopVerticalScrollRect/Cell(Clone)";
                Assert.True(mGame.FramesUntil(() => mGame.Tree(cell + "[0]").Contains("btnGetReward [button]"), 60), mGame.Tree("UICamera"));
                string list = mGame.Tree(Panel + "/ArmyPart");
                Assert.Contains("ResName \"" + first.Item + "\"", list);
                // The second cell has no claim button, because the armies' soldiers stop short of
                // its capacity.
                Assert.DoesNotContain("btnGetReward", mGame.Tree(cell + "[1]"));

                mGame.Click(cell + "[0]/btnGetReward");
                // The reward pop-up itself: the growth panel's name ends the same way.
                Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("\n  RewardPanel(Clone)"), 60), mGame.Tree("UICamera"));
                Assert.True(mGame.FramesUntil(() => mGame.Tree(cell + "[0]").Contains("btnGetReward [button disabled]"), 60), mGame.Tree(cell + "[0]"));
                Assert.Contains(first.Id, role.CapacityClaimed);
                Assert.Equal(bag + first.Count, mGame.Server.World.HeroesOf(role).Amount(first.Item));
                Assert.Equal(GetAwardState.ACT_AWARD_STATE_GOT, mGame.Server.World.CapacityState(role, first));

                // The reward pop-up, the army panel and the growth panel are closed through click
                // commands, the topmost first.
                mGame.Run("click " + Reward + "/Mask");
                mGame.Run("click " + Panel + "/UIFrame/Close");
                mGame.Run("click " + Growth + "/Frame/Close");
                Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("ArmyCntActivityPanel(Clone)") && !mGame.Tree("UICamera").Contains("GrowthRewardPanel(Clone)"), 60), mGame.Tree("UICamera"));
            }
            finally
            {
                army.SetProp("TotalCount", Civilization.Core.Var.VAR_TYPE.VAR_TYPE_INT, soldiers);
            }
        }
    }
}
