using Civilization.Core.Helpers;
using Civilization.Launch;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Shop
{
    /// <summary>
    /// The shop (job 45): the HUD's diamond button, the products of the pay rules, and a buy that
    /// the billing side never completes.
    /// </summary>
    [Collection("Game")]
    public class ShopTests
    {
        private const string Hud = "UICamera/MainPanel(Clone)";
        private const string Panel = "UICamera/ShopPanel(Clone)";

        private readonly RunningGame mGame;

        public ShopTests(RunningGame game)
        {
            mGame = game;
        }

        private ServerRole Role()
        {
            return mGame.Server.World.FindAccount(RunningGame.Account).Roles[0];
        }

        /// <summary>
        /// Joins every prop listed in PropOrder as name=value pairs, in that fixed order, so two
        /// snapshots of the same props give equal strings.
        /// </summary>
        private static string PropsOf(ServerRole role)
        {
            var text = new System.Text.StringBuilder();
            foreach (string name in role.PropOrder)
                text.Append(name).Append('=').Append(role.Props[name].ToString()).Append(';');
            return text.ToString();
        }

        [Fact]
        public void TheDiamondButtonOpensTheShopAndABuyStaysUnpaidAndGivesNothing()
        {
            mGame.InGame();
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Hud).Contains("Damon"), 300), mGame.Tree("UICamera"));
            ServerRole role = Role();
            int orders = role.Orders.Count;

            mGame.Run("click " + Hud + "/RightTopPart/Resources/Damon/Add");
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("\n  ShopPanel(Clone)"), 60), mGame.Log);
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel).Contains("BuyBtn"), 10));
            string shop = mGame.Tree(Panel);
            Assert.Contains("Name \"Shop_Diamond60\"", shop);
            Assert.Contains("Price \"0.99\"", shop);
            // The snapshots are taken once the shop is open and just before the buy, then compared
            // after the message appears.
            string props = PropsOf(role);
            string diamonds = mGame.Tree(Hud + "/RightTopPart/Resources/Damon");

            mGame.Run("click " + Panel + "/LoopVerticalScrollRect/Cell(Clone)/BuyBtn");
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera/MessagePanel(Clone)").Contains("PayPlatformRestrict"), 30), mGame.Tree("UICamera"));
            // Extra frames let any late reply from the server land before its state is checked.
            mGame.Frames(10);
            Assert.Equal(orders, role.Orders.Count);
            Assert.False(ServerWorld.HasPaid(role));
            Assert.Equal(props, PropsOf(role));
            Assert.Equal(diamonds, mGame.Tree(Hud + "/RightTopPart/Resources/Damon"));

            mGame.Run("click UICamera/MessagePanel(Clone)/hideNode/Bg/Close");
            mGame.Run("click " + Panel + "/Close");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("\n  ShopPanel(Clone)") && !mGame.Tree("UICamera").Contains("\n  MessagePanel(Clone)"), 60), mGame.Tree("UICamera"));
        }

        [Fact]
        public void AWindowsStoreBuyReportsItsOrderStartedAndStaysUnpaid()
        {
            mGame.InGame();
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Hud).Contains("Damon"), 300), mGame.Tree("UICamera"));
            ServerRole role = Role();
            int orders = role.Orders.Count;
            string props = PropsOf(role);
            GamePay pay = Helper.Sdk.Gamepay;
            // The current pay backend is kept so that the finally block can restore it along with
            // the launch flags, even when an assertion fails.
            BasePay kept = pay.mPay;
            LaunchInfo.bUWP = true;
            LaunchInfo.bInternet = true;
            pay.mPay = null;
            try
            {
                mGame.Run("click " + Hud + "/RightTopPart/Resources/Damon/Add");
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Panel).Contains("BuyBtn"), 60), mGame.Log);
                // The log's length before the click, so that only lines written by this buy are
                // searched.
                int from = mGame.Log.Length;

                mGame.Run("click " + Panel + "/LoopVerticalScrollRect/Cell(Clone)/BuyBtn");
                Assert.True(mGame.FramesUntil(() => mGame.Log.Substring(from).Contains("Shop_Diamond60 result = "), 30), mGame.Log);
                // The store side reports the order as started with SUCCESS, yet the asserts below
                // show the server records no order and no payment.
                Assert.Contains("Shop_Diamond60 result = SUCCESS", mGame.Log.Substring(from));
                mGame.Frames(10);
                Assert.Equal(orders, role.Orders.Count);
                Assert.False(ServerWorld.HasPaid(role));
                Assert.Equal(props, PropsOf(role));
            }
            finally
            {
                LaunchInfo.bUWP = false;
                LaunchInfo.bInternet = false;
                pay.mPay = kept;
                mGame.Run("click " + Panel + "/Close");
            }
            // Waits outside the try block for the close clicked in finally to take effect.
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("\n  ShopPanel(Clone)"), 60), mGame.Tree("UICamera"));
        }
    }
}
