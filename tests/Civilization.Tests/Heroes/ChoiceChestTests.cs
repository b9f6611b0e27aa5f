using System;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Heroes
{
    /// <summary>
    /// Job 14, a choice chest: used from the bag it opens the choice (ItemChoicePanel) of what the
    /// chest holds, a hero the role already has offered as its advance card; the one picked is
    /// what the server gives (558 with the choice), spending the chest. A choice the chest does
    /// not hold is refused.
    /// </summary>
    [Collection("Game")]
    public class ChoiceChestTests
    {
        private const string Choice = "UICamera/ItemChoicePanel(Clone)";
        private const int ItemTab = 4;

        private readonly RunningGame mGame;

        public ChoiceChestTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void TheCardPickedFromAChoiceChestIsGivenAndTheChestSpent()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            int chests = held.Amount("Choice1001");
            int cards = held.Amount("Up1001");
            Assert.True(chests >= 1);

            BagTests.OpenBag(mGame, ItemTab, "Choice1001");
            mGame.Run("click " + BagTests.Bag + "/ItemScroll/Choice1001");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Choice + "/ToEquip/ItemScroll").Contains("name \"Up1001Up1001\""), 30));
            // The role holds Hero1001: the chest offers its advance card in its place.
            string list = mGame.Tree(Choice + "/ToEquip/ItemScroll");
            string[] cells = list.Split(new[] { "Cell(Clone)" }, StringSplitOptions.None);
            int pick = Array.FindIndex(cells, c => c.Contains("name \"Up1001Up1001\"")) - 1;
            mGame.Run("click " + Choice + "/ToEquip/ItemScroll/Cell(Clone)[" + pick + "]/HeroItem(Clone)(Clone)");
            Assert.Contains("name \"Up1001Up1001\"", mGame.Tree(Choice + "/Detail"));
            mGame.Run("click " + Choice + "/Detail/Choice/BtnOK");

            Assert.True(mGame.FramesUntil(() => held.Amount("Up1001") == cards + 1, 60));
            Assert.Equal(chests - 1, held.Amount("Choice1001"));
            Assert.False(API.UIService.StateRunning<ItemChoicePanelService>());
            Assert.True(mGame.FramesUntil(() => API.DataService.Get<MaterialInfoService>().GetMaterialCardCount("Up1001") == cards + 1, 30));

            // Nothing the chest does not hold comes out of it.
            mGame.Refused(ServerWorld.ERROR_ITEM_NOT_USABLE, () => API.DataService.Get<MaterialInfoService>().SendUseItem("Choice1001", 1, "Exp1002"));
            mGame.Refused(ServerWorld.ERROR_ITEM_NOT_USABLE, () => API.DataService.Get<MaterialInfoService>().SendUseItem("Choice1001", 1, "Hero1001"));
            Assert.Equal(chests - 1, held.Amount("Choice1001"));
            Assert.Equal(cards + 1, held.Amount("Up1001"));
            BagTests.CloseBag(mGame);
        }
    }
}
