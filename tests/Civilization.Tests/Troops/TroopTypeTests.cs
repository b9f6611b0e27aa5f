using System.Linq;
using Civilization.Tests.Heroes;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Troops
{
    /// <summary>
    /// Job 17: a hero's card asks the server for the hero's troop types (302/402, 6) and lists
    /// them, the one the hero leads chosen, with its sub-type's name and level.
    /// </summary>
    [Collection("Game")]
    public class TroopTypeTests
    {
        private const string Soldier = GrowthTests.Card + "/FF/RightHeroInfo/Info/Soldier";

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
            int subType = troops[0].GetInt(1);

            BagTests.OpenBag(mGame, 0, "Hero1001");
            mGame.Run("click " + BagTests.Bag + "/GeneralScroll/Hero1001");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Soldier + "/RightSoldierTypeScroll").Contains("Cell(Clone)"), 60), mGame.Tree(Soldier));
            string shown = mGame.Tree(Soldier);
            GrowthTests.CloseCard(mGame);

            Assert.Equal(troops.Count, shown.Split("Cell(Clone)").Length - 1);
            Assert.Contains("SoldierTypeName \"SoldierUpgrade" + subType, shown);
        }
    }
}
