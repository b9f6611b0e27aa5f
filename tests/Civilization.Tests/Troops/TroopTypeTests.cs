/*
 * Checks the troop section of a hero's card, and the upgrade, change and formation panels it
 * opens, against the hero object the server holds. Each test enters through BagTests.InGame, picks
 * Hero1001, and reads its troop table (column 1 sub type, column 2 level type), SoldierLvType or
 * FormationID before opening the card. It then waits on those same server objects, which change as
 * the server answers. Lead chooses a card row and confirms it through the change panel. Cell
 * counts come from splitting a tree on "Cell(Clone)" and taking one less than the number of parts.
 */
using System.Linq;
using Civilization.GameLogic.Define;
using Civilization.Tests.Heroes;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Troops
{
    /// <summary>
    /// Job 17: a hero's card asks the server for the hero's troop types (302/402, 6) and lists
    /// them, the one the hero leads chosen, with its sub-type's name and level; its upgrade button
    /// opens HeroSoldierUpgradePanel, which raises the troop type a level for upgrade cards
    /// (302/402, 5), and its change button, for another troop type, the one the hero leads
    /// (HeroSoldierChangePanel, 302/402, 4). Its formation button lists the hero's formations
    /// (NewHeroFormationInfoPanel).
    /// </summary>
    [Collection("Game")]
    public class TroopTypeTests
    {
        private const string Soldier = GrowthTests.Card + "/FF/RightHeroInfo/Info/Soldier";
        private const string Upgrade = "UICamera/HeroSoldierUpgradePanel(Clone)";

        private readonly RunningGame mGame;

        public TroopTypeTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void HerosCardListsTheTroopTypesTheServerHolds()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = held.Heroes.First(h => h.GetString("Config") == "Hero1001");
            var troops = hero.Tables[ServerWorld.TROOP_TABLE].Rows;
            // The first troop row's sub type must appear in a SoldierTypeName on the card.
            int subType = troops[0].GetInt(1);

            BagTests.OpenBag(mGame, 0, "Hero1001");
            mGame.Run("click " + BagTests.Bag + "/GeneralScroll/Hero1001");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Soldier + "/RightSoldierTypeScroll").Contains("Cell(Clone)"), 60), mGame.Tree(Soldier));
            string shown = mGame.Tree(Soldier);
            GrowthTests.CloseCard(mGame);

            // One cell must show for each troop row the server holds.
            Assert.Equal(troops.Count, shown.Split("Cell(Clone)").Length - 1);
            Assert.Contains("SoldierTypeName \"SoldierUpgrade" + subType, shown);
        }

        [Fact]
        public void TroopTypeLevelsUpForItsCardsAndNotForCardsTheRoleLacks()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = held.Heroes.First(h => h.GetString("Config") == "Hero1001");
            var troops = hero.Tables[ServerWorld.TROOP_TABLE].Rows;
            int levelType = troops[0].GetInt(2);
            int cards = held.Amount("Soldier11");
            // At the start, the hero leads the level type of its first troop row.
            Assert.Equal(hero.GetInt("SoldierLvType"), levelType);

            BagTests.OpenBag(mGame, 0, "Hero1001");
            mGame.Run("click " + BagTests.Bag + "/GeneralScroll/Hero1001");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Soldier + "/RightSoldierTypeScroll").Contains("Cell(Clone)")
                && mGame.Tree(Soldier + "/Left").Contains("btnSoldierFun [button]"), 60), mGame.Tree(Soldier));
            // Marks the log so that a failure reports only what was logged after this point.
            int mark = mGame.Log.Length;
            mGame.Click(Soldier + "/Left/btnSoldierFun");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Upgrade).Contains("btnUnLock [button]"), 60), mGame.Log.Substring(mark));
            mGame.Click(Upgrade + "/btnUnLock");

            // The server raises the troop type, then the level type the hero leads.
            Assert.True(mGame.FramesUntil(() => troops[0].GetInt(2) == levelType + 1 && hero.GetInt("SoldierLvType") == levelType + 1, 60));
            Assert.Equal(levelType + 1, hero.GetInt("SoldierLvType"));
            // The upgrade cost two Soldier11 cards.
            Assert.Equal(cards - 2, held.Amount("Soldier11"));

            // The next level takes two cards more than the role holds: the panel offers no
            // upgrade, and the server refuses one asked for all the same.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Upgrade).Contains("btnUnLock [button disabled]"), 60), mGame.Tree(Upgrade));
            // Builds the upgrade request by hand, with the hero's id, its current level type, the
            // card name and 2, so that the server itself is shown refusing it.
            Civilization.Core.Var.VarStore ask = Civilization.Core.Var.VarStore.CreateVarStore();
            ask.AddInt(5);
            ask.AddString(hero.GetString("UniqueID"));
            ask.AddInt(levelType + 1);
            ask.AddString("Soldier11");
            ask.AddInt(2);
            // The server must answer with ERROR_ITEM_LACK, and the troop level and card count must
            // stay as they were.
            mGame.Refused(ServerWorld.ERROR_ITEM_LACK, () => Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, ask));
            Assert.Equal(levelType + 1, troops[0].GetInt(2));
            Assert.Equal(cards - 2, held.Amount("Soldier11"));

            mGame.Click(Upgrade + "/BtnClose");
            GrowthTests.CloseCard(mGame);
        }

        [Fact]
        public void HerosCardShowsTheFormationsTheServerGaveIt()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = held.Heroes.First(h => h.GetString("Config") == "Hero1001");
            // FormationID holds the hero's formations separated by commas.
            string[] formations = hero.GetString("FormationID").Split(',');

            BagTests.OpenBag(mGame, 0, "Hero1001");
            mGame.Run("click " + BagTests.Bag + "/GeneralScroll/Hero1001");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(GrowthTests.Card + "/FF/Controls1/Choice/SubBtns").Contains("Formation [button]"), 60));
            mGame.Click(GrowthTests.Card + "/FF/Controls1/Choice/SubBtns/Formation");
            const string Formations = "UICamera/NewHeroFormationInfoPanel(Clone)";
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Formations).Contains("Title \"Formation_" + formations[0] + "\""), 60), mGame.Tree(Formations));
            // The formation panel shows one cell for each formation, and titles the first one.
            Assert.Equal(formations.Length, mGame.Tree(Formations + "/TabGroup/RightSoldierTypeScroll").Split("Cell(Clone)").Length - 1);

            mGame.Click(Formations + "/BtnClose");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("NewHeroFormationInfoPanel(Clone)"), 60));
            GrowthTests.CloseCard(mGame);
        }

        /// <summary>
        /// Chooses the troop type of the card's row, and has the hero lead it through the change
        /// panel; returns once the server holds it.
        /// </summary>
        private void Lead(ServerViewObj hero, int row, int levelType)
        {
            mGame.Click(Soldier + "/RightSoldierTypeScroll/Cell(Clone)[" + row + "]/Soldier");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Soldier + "/Left").Contains("btnChange [button]"), 30), mGame.Tree(Soldier));
            mGame.Click(Soldier + "/Left/btnChange");
            const string Change = "UICamera/HeroSoldierChangePanel(Clone)";
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Change).Contains("btnUnLock [button]"), 60), mGame.Tree(Change));
            mGame.Click(Change + "/btnUnLock");
            // The method returns only after the server's SoldierLvType matches and the change
            // panel has closed.
            Assert.True(mGame.FramesUntil(() => hero.GetInt("SoldierLvType") == levelType, 60));
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("HeroSoldierChangePanel(Clone)"), 60));
        }

        [Fact]
        public void HeroLeadsAnotherOfItsTroopTypesChosenOnItsCard()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = held.Heroes.First(h => h.GetString("Config") == "Hero1001");
            var troops = hero.Tables[ServerWorld.TROOP_TABLE].Rows;
            int led = hero.GetInt("SoldierLvType");
            // The row the hero leads now, and the first row with any other level type.
            int ledRow = troops.FindIndex(t => t.GetInt(2) == led);
            int otherRow = troops.FindIndex(t => t.GetInt(2) != led);
            int other = troops[otherRow].GetInt(2);

            BagTests.OpenBag(mGame, 0, "Hero1001");
            mGame.Run("click " + BagTests.Bag + "/GeneralScroll/Hero1001");
            // Waits until every troop row has its cell, so that the row indexes Lead clicks exist.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Soldier + "/RightSoldierTypeScroll").Split("Cell(Clone)").Length - 1 == troops.Count, 60), mGame.Tree(Soldier));
            Lead(hero, otherRow, other);
            // The name carries the level type divided by 100 as an integer, so level type 102
            // gives SoldierUpgrade1.
            Assert.Contains("SoldierTypeName \"SoldierUpgrade" + other / 100, mGame.Tree(Soldier + "/Left"));

            // And back to the troop type it led.
            Lead(hero, ledRow, led);
            GrowthTests.CloseCard(mGame);
        }
    }
}
