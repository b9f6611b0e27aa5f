using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.Tests.Heroes;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Welfare
{
    /// <summary>
    /// The lucky wheel (job 48): a wheel card used from the bag opens its wheel; a spin takes the
    /// card and gives the slot the wheel stops on, shown in the wheel's reward pop-up (job 49);
    /// with no card a spin costs silver while buys are left, and one not paid for is refused.
    /// </summary>
    [Collection("Game")]
    public class WheelTests
    {
        private const string Wheel = "UICamera/CommonDrawRollsPanel(Clone)";
        private static readonly ServerWheel Kind = ServerWorld.Wheels[0];

        private readonly RunningGame mGame;

        public WheelTests(RunningGame game)
        {
            mGame = game;
        }

        private ServerRole Role()
        {
            return mGame.Server.World.FindAccount(RunningGame.Account).Roles[0];
        }

        /// <summary>How many of each of the wheel's items the bag holds.</summary>
        private static Dictionary<string, int> Prizes(ServerHeroes held)
        {
            Dictionary<string, int> prizes = new Dictionary<string, int>();
            foreach (string item in Kind.SlotItems)
                prizes[item] = held.Amount(item);
            return prizes;
        }

        /// <summary>The item and number the bag gained since before, or null.</summary>
        private static KeyValuePair<string, int>? Gained(ServerHeroes held, Dictionary<string, int> before)
        {
            foreach (KeyValuePair<string, int> prize in before)
            {
                if (held.Amount(prize.Key) != prize.Value)
                    return new KeyValuePair<string, int>(prize.Key, held.Amount(prize.Key) - prize.Value);
            }
            return null;
        }

        private void Spin()
        {
            int at = mGame.Log.Length;
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(0);
            store.AddString(Kind.Card);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_LOTTERY, store);
            // The server answers every spin, a refused one too, before the test changes the role
            // itself; with no wheel open the client notes the answer as one it has no handler for.
            Assert.True(mGame.FramesUntil(() => mGame.Log.IndexOf("messageId = 0 not found", at, System.StringComparison.Ordinal) >= 0, 60));
        }

        [Fact]
        public void AWheelCardUsedFromTheBagOpensItsWheelAndASpinTakesTheCardForTheSlotsItems()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            int cards = held.Amount(Kind.Card);
            Assert.True(cards > 0);
            Dictionary<string, int> before = Prizes(held);
            BagTests.OpenBag(mGame, 4, Kind.Card);
            mGame.Click(BagTests.Bag + "/ItemScroll/" + Kind.Card);
            mGame.Click("UICamera/ItemUsePanel(Clone)/OnlyOne/BtnLeft");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Wheel).Contains("BtnGo [button]"), 60), mGame.Tree("UICamera"));
            Assert.Contains("ResName \"" + Kind.SlotItems[7] + "\"", mGame.Tree(Wheel + "/UI/Circle/Item8"));
            Assert.Contains("ResNum \"" + Kind.SlotNums[7] + "\"", mGame.Tree(Wheel + "/UI/Circle/Item8"));

            mGame.Click(Wheel + "/UI/BtnGo");
            string prize = Wheel + "/RewardPanel/RewardArea/RewardScroll";
            Assert.True(mGame.FramesUntil(() => mGame.Tree(prize).Contains("Cell(Clone)"), 300), mGame.Tree(Wheel));
            Assert.Equal(cards - 1, held.Amount(Kind.Card));
            KeyValuePair<string, int>? gained = Gained(held, before);
            Assert.NotNull(gained);
            string shown = mGame.Tree(prize);
            Assert.Contains("ResName \"" + gained.Value.Key + "\"", shown);
            Assert.Contains("ResNum \"" + gained.Value.Value + "\"", shown);

            mGame.Run("click " + Wheel + "/RewardPanel/BtnSure");
            if (mGame.Tree("UICamera").Contains("\n  RewardPanel(Clone)"))
                mGame.Run("click UICamera/RewardPanel(Clone)/Mask");
            mGame.Run("click " + Wheel + "/UI/Bg/BtnClose");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("CommonDrawRollsPanel(Clone)"), 60), mGame.Tree("UICamera"));
            BagTests.CloseBag(mGame);
        }

        [Fact]
        public void WithNoCardASpinIsBoughtWithSilverWhileBuysAreLeftAndOneNotPaidForIsRefused()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerRole role = Role();
            ServerViewObj card = held.FindItem(Kind.Card);
            if (card != null)
                held.Items.Remove(card);
            long silver = ServerWorld.CapitalOf(role, ServerWorld.CAPITAL_SILVER);
            long startSilver = silver;
            int bought = ServerWorld.WheelBought(role, Kind.Card);
            try
            {
                Assert.True(silver >= Kind.Price && bought < Kind.BuyTimes);
                Dictionary<string, int> before = Prizes(held);
                Spin();
                Assert.True(mGame.FramesUntil(() => Gained(held, before) != null, 30));
                Assert.Equal(silver - Kind.Price, ServerWorld.CapitalOf(role, ServerWorld.CAPITAL_SILVER));
                Assert.Equal(bought + 1, ServerWorld.WheelBought(role, Kind.Card));

                // Silver short of the price: the spin is refused and nothing changes.
                silver -= Kind.Price;
                SetSilver(role, Kind.Price - 1);
                before = Prizes(held);
                Spin();
                Assert.Null(Gained(held, before));
                Assert.Equal(Kind.Price - 1, ServerWorld.CapitalOf(role, ServerWorld.CAPITAL_SILVER));
                Assert.Equal(bought + 1, ServerWorld.WheelBought(role, Kind.Card));

                // The buys used up: refused however much silver the role holds.
                SetSilver(role, silver);
                SetBought(role, Kind.BuyTimes);
                Spin();
                Assert.Null(Gained(held, before));
                Assert.Equal(silver, ServerWorld.CapitalOf(role, ServerWorld.CAPITAL_SILVER));
            }
            finally
            {
                // The role's silver and buys as they were, for the tests after.
                SetSilver(role, startSilver);
                if (role.Tables[ServerWorld.WHEEL_BUY_REC].Rows.Exists(r => r.GetString(0) == Kind.Card))
                    SetBought(role, bought);
                if (card != null)
                    held.Items.Add(card);
            }
        }

        internal static void SetSilver(ServerRole role, long amount)
        {
            List<VarStore> rows = role.Tables[ServerWorld.CAPITAL_REC].Rows;
            int row = rows.FindIndex(r => r.GetInt(0) == ServerWorld.CAPITAL_SILVER);
            VarStore values = VarStore.CreateVarStore();
            values.AddInt(rows[row].GetInt(0));
            values.AddString(rows[row].GetString(1));
            values.AddInt64(amount);
            rows[row] = values;
        }

        private static void SetBought(ServerRole role, int times)
        {
            List<VarStore> rows = role.Tables[ServerWorld.WHEEL_BUY_REC].Rows;
            int row = rows.FindIndex(r => r.GetString(0) == Kind.Card);
            VarStore values = VarStore.CreateVarStore();
            values.AddString(Kind.Card);
            values.AddInt(times);
            rows[row] = values;
        }
    }
}
