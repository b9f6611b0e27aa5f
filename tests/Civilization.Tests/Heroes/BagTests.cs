using System;
using System.Linq;
using System.Text.RegularExpressions;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Heroes
{
    /// <summary>
    /// Job 14: the bag (HeroCardsPanel), showing on its tabs the heroes and items the server holds
    /// in the role's hero and material views, and the handbook; an item used from it (ItemUsePanel,
    /// 558) changing what the server holds.
    /// </summary>
    [Collection("Game")]
    public class BagTests
    {
        internal const string Bag = "UICamera/HeroCardsPanel(Clone)";
        private const string BagButton = "UICamera/MainPanel(Clone)/RightBottomPart/LayoutGroup/BagButton";
        internal const int ItemTab = 4;
        internal const int HandBookTab = 2;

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
        /// In the game, once the client holds the bag's items (the material view is read two
        /// seconds after entry).
        /// </summary>
        internal static ServerHeroes InGame(RunningGame game)
        {
            game.InGame();
            ServerHeroes held = Held(game);
            MaterialInfoService items = API.DataService.Get<MaterialInfoService>();
            Assert.True(game.FramesUntil(() => items.GetMaterialCardsByFilterType(100).Count == held.Items.Count, 200));
            return held;
        }

        /// <summary>
        /// Opens the bag with the HUD's bag button, on its heroes, and chooses the tab's toggle
        /// (the handbook, 2, or the items, 4) for another tab.
        /// </summary>
        internal static void OpenBag(RunningGame game, int tab, string shows)
        {
            Assert.True(game.FramesUntil(() => game.Tree(BagButton).Contains("BagButton"), 300));
            game.Run("click " + BagButton);
            Assert.True(game.FramesUntil(() => game.Tree(Bag + "/BtnToggles").Contains("General [toggle on]"), 100), game.Tree(Bag));
            if (tab != 0)
                Assert.Contains("is on", game.Run("toggle " + Bag + "/BtnToggles/" + (tab == ItemTab ? "Item" : "HandBook")));
            Assert.True(game.FramesUntil(() => game.Tree(Bag).Contains(shows), 100), game.Tree(Bag));
        }

        /// <summary>
        /// Closes the card that shows a hero the fragments made; it takes clicks a second after it
        /// shows.
        /// </summary>
        internal static void CloseNewHeroCard(RunningGame game)
        {
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("GetHeroCradPanel(Clone)"), 60));
            game.Frames(60);
            game.Run("click UICamera/GetHeroCradPanel(Clone)/Bg");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("GetHeroCradPanel(Clone)"), 30));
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
            int at = tree.IndexOf(cell + " [", StringComparison.Ordinal);
            Assert.True(at >= 0, tree);
            int amount = tree.IndexOf("Amount \"", at, StringComparison.Ordinal) + "Amount \"".Length;
            return tree.Substring(amount, tree.IndexOf('"', amount) - amount);
        }

        /// <summary>
        /// From a fresh entry, with the bag never opened, the item service counts what the
        /// material view holds, and an item added in play (the GM tools' additem).
        /// </summary>
        [Fact]
        public void ItemsAreCountedWithoutOpeningTheBag()
        {
            mGame.AtLogin();
            mGame.InGame();
            ServerHeroes held = Held(mGame);
            int amount = held.Amount("Exp1001");
            Assert.True(amount > 0);
            MaterialInfoService items = API.DataService.Get<MaterialInfoService>();
            Assert.True(mGame.FramesUntil(() => items.GetMaterialCardCount("Exp1001") == amount, 200));
            VarStore args = VarStore.CreateVarStore();
            args.AddWideStr("additem Exp1001 2");
            Civilization.Core.Helpers.Helper.Net.SendCustom(Civilization.Core.Helpers.NetHelper.CLIENT_CUSTOMMSG_GM, args);
            Assert.True(mGame.FramesUntil(() => items.GetMaterialCardCount("Exp1001") == amount + 2, 60));
        }

        [Fact]
        public void BagShowsTheItemsAndTenFragmentsUsedMakeTheirHero()
        {
            ServerHeroes held = InGame(mGame);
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
            // The new hero's line from HeroVoice, on the card's artwork layout (which, with no
            // artwork here, gives way to the plain card).
            UnityEngine.Transform line = UnityEngine.GameObject.Find("UICamera/GetHeroCradPanel(Clone)").transform.Find("FF/New/DialogArea/Dialog/content");
            Assert.Equal("HeroVoice_Get_1002", line.GetComponent<UnityEngine.UI.Text>().text);
            Assert.DoesNotContain("FileName=HeroVoice", mGame.Log);
            CloseNewHeroCard(mGame);
            CloseBag(mGame);
            Assert.DoesNotContain("HeroCardsPanel(Clone)", mGame.Tree("UICamera"));

            OpenBag(mGame, ItemTab, "Frag1002");
            Assert.Equal((fragments - 10).ToString(), Amount(mGame.Tree(Bag), "Frag1002"));
            CloseBag(mGame);
            OpenBag(mGame, 0, "Hero1002");
            CloseBag(mGame);
        }

        /// <summary>
        /// The handbook tab lists the heroes the role has not met too, and heroes alone (not the
        /// hero table's other rows, such as the alliance's contribution); a hero's card from it
        /// shows the troop types the hero may take, and a troop type's details open from it.
        /// </summary>
        [Fact]
        public void TheHandbookShowsEveryHeroAndItsTroopTypes()
        {
            InGame(mGame);
            OpenBag(mGame, HandBookTab, "Hero1005");
            MatchCollection cells = Regex.Matches(mGame.Tree(Bag + "/HandBookScroll"), @"\n  (\S+) \[button\]");
            Assert.NotEmpty(cells);
            Assert.All(cells, cell => Assert.StartsWith("Hero", cell.Groups[1].Value));
            mGame.Run("click " + Bag + "/HandBookScroll/Hero1002");
            const string Soldier = GrowthTests.Card + "/FF/RightHeroInfo/Info/Soldier";
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Soldier + "/RightSoldierTypeScroll").Split("Cell(Clone)").Length == 3, 60), mGame.Tree(Soldier));
            mGame.Run("click " + Soldier + "/Left/btnDetailArea");
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera/HeroSoldierInfoPanel(Clone)").Contains("Name \"SoldierUpgrade11\""), 30));
            mGame.Run("click UICamera/HeroSoldierInfoPanel(Clone)/BtnClose");
            GrowthTests.CloseCard(mGame);
        }
    }
}
