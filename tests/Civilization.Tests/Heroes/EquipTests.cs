using System.Linq;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Heroes
{
    /// <summary>
    /// Job 18: the equipment slot on a hero's card opens the equipment panel (HeroEquipPanel),
    /// whose equip button sends the piece chosen from the bag (346); the server moves it from the
    /// bag onto the hero's equipment_rec, and the card shows it.
    /// </summary>
    [Collection("Game")]
    public class EquipTests
    {
        private const string Equip = "UICamera/HeroEquipPanel(Clone)";
        private const string Slot = GrowthTests.Card + "/FF/RightHeroInfo/Info/KBG/Equip";

        private readonly RunningGame mGame;

        public EquipTests(RunningGame game)
        {
            mGame = game;
        }

        private void OpenCard(string hero)
        {
            BagTests.OpenBag(mGame, 0, hero);
            mGame.Run("click " + BagTests.Bag + "/GeneralScroll/" + hero);
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("NewHeroCardInfoPanel(Clone)"), 60));
        }

        [Fact]
        public void PieceChosenInTheEquipmentPanelIsWornByTheHero()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = held.Heroes.First(h => h.GetString("Config") == "Hero1001");
            ServerTable worn = hero.Tables[ItemRecordNameDef.HeroEquipRec];
            Assert.Empty(worn.Rows);
            string[] pieces = { "Equip1001", "Equip1002" };
            int[] inBag = pieces.Select(held.Amount).ToArray();

            OpenCard("Hero1001");
            Assert.Contains("Name \"UI_Unequiped\"", mGame.Tree(Slot));
            mGame.Run("click " + Slot);
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Equip + "/ToEquip/ItemScroll").Contains("Cell(Clone)"), 30));
            mGame.Run("click " + Equip + "/Detail/btnEquip");
            // The card shows the client's record as it opens; the row reaches it after the server.
            HeroEquipDataService equips = API.DataService.Get<HeroEquipDataService>();
            Assert.True(mGame.FramesUntil(() =>
            {
                equips.QueryHeroEquipRecordData(hero.Index);
                return worn.Rows.Count == 1 && equips.GetEquipRecord(hero.Index).Data.Count == 1;
            }, 60));

            string piece = worn.Rows[0].GetString(2);
            int at = System.Array.IndexOf(pieces, piece);
            Assert.Equal(inBag[at] - 1, held.Amount(piece));
            Assert.DoesNotContain("HeroEquipPanel(Clone)", mGame.Tree("UICamera"));
            GrowthTests.CloseCard(mGame);

            OpenCard("Hero1001");
            Assert.Contains("Name \"" + piece + "\"", mGame.Tree(Slot));
            GrowthTests.CloseCard(mGame);
        }
    }
}
