using System;
using System.Linq;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Heroes
{
    /// <summary>
    /// Job 14: the bag (HeroCardsPanel) as the HUD opens it, showing the items the server holds in
    /// the role's material view, and an item used from it (ItemUsePanel, 558) changing what the
    /// server holds.
    /// </summary>
    [Collection("Game")]
    public class BagTests
    {
        internal const string Bag = "UICamera/HeroCardsPanel(Clone)";
        private const int ItemTab = 4;

        private readonly RunningGame mGame;

        public BagTests(RunningGame game)
        {
            mGame = game;
        }

        internal static ServerHeroes Held(RunningGame game)
        {
            ServerRole role = game.Server.World.FindAccount(RunningGame.Account).Roles.Single();
            return game.Server.World.HeroesOf(role);
        }

        /// <summary>
        /// Opens the bag on a tab the way the HUD's bag button does (MainPanelService.ClickBag: the
        /// city flag, then the tab).
        /// </summary>
        internal static void OpenBag(RunningGame game, int tab, string shows)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(0);
            args.AddInt(tab);
            API.UIService.Open<HeroCardsPanelService>(args);
            Assert.True(game.FramesUntil(() => game.Tree(Bag).Contains(shows), 100), game.Tree(Bag));
        }

        internal static void CloseBag(RunningGame game)
        {
            game.Run("click " + Bag + "/UIFrame/btnClose");
            game.Frames(2);
        }

        /// <summary>
        /// The text of the first "Amount" under the named cell of the tree.
        /// </summary>
        internal static string Amount(string tree, string cell)
        {
            int at = tree.IndexOf(cell + " [button]", StringComparison.Ordinal);
            Assert.True(at >= 0, tree);
            int amount = tree.IndexOf("Amount \"", at, StringComparison.Ordinal) + "Amount \"".Length;
            return tree.Substring(amount, tree.IndexOf('"', amount) - amount);
        }

        [Fact]
        public void BagShowsTheItemsAndTenFragmentsUsedMakeTheirHero()
        {
            mGame.InGame();
            ServerHeroes held = Held(mGame);
            int fragments = held.Amount("Frag1002");
            int heroes = held.Heroes.Count;
            Assert.True(fragments >= 10);

            OpenBag(mGame, ItemTab, "Frag1002");
            string tree = mGame.Tree(Bag);
            Assert.Equal(fragments.ToString(), Amount(tree, "Frag1002"));
            Assert.Equal(held.Amount("Exp1001").ToString(), Amount(tree, "Exp1001"));

            mGame.Run("click " + Bag + "/ItemScroll/Frag1002");
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("ItemUsePanel(Clone)"), 30));
            mGame.Run("click UICamera/ItemUsePanel(Clone)/UseTen/BtnMiddle");
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("GetHeroCradPanel(Clone)"), 60));

            Assert.Equal(fragments - 10, held.Amount("Frag1002"));
            Assert.Equal(heroes + 1, held.Heroes.Count);
            Assert.Equal("Hero1002", held.Heroes.Last().GetString("Config"));
            // The card takes clicks a second after it shows.
            mGame.Frames(60);
            mGame.Run("click UICamera/GetHeroCradPanel(Clone)/Bg");
            CloseBag(mGame);
            Assert.DoesNotContain("GetHeroCradPanel(Clone)", mGame.Tree("UICamera"));
            Assert.DoesNotContain("HeroCardsPanel(Clone)", mGame.Tree("UICamera"));

            OpenBag(mGame, ItemTab, "Frag1002");
            Assert.Equal((fragments - 10).ToString(), Amount(mGame.Tree(Bag), "Frag1002"));
            CloseBag(mGame);
            OpenBag(mGame, 0, "Hero1002");
            CloseBag(mGame);
        }
    }
}
