using System.Linq;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Heroes
{
    /// <summary>
    /// Job 15: a hero's portrait in the roster opens its card (NewHeroCardInfoPanel), whose level
    /// button opens the level-up part; experience cards chosen there and sent (302) raise the
    /// hero on the server, which spends the cards.
    /// </summary>
    [Collection("Game")]
    public class GrowthTests
    {
        internal const string Card = "UICamera/NewHeroCardInfoPanel(Clone)";
        private const string LevelUp = Card + "/FF/RightHeroInfo/NewHeroUpPanel/FF/Right/LevelUp";

        private readonly RunningGame mGame;

        public GrowthTests(RunningGame game)
        {
            mGame = game;
        }

        /// <summary>
        /// A hero's experience counted from level 1.
        /// </summary>
        internal static long TotalExp(ServerViewObj hero)
        {
            long total = hero.GetInt64("Exp");
            for (int level = 1; level < hero.GetInt("Level"); level++)
                total += ServerWorld.LevelExp(level);
            return total;
        }

        /// <summary>
        /// Closes the hero's card, then the bag it was opened from.
        /// </summary>
        internal static void CloseCard(RunningGame game)
        {
            // The card shows its close button once its level-up part has loaded; until then it is
            // closed the way that button closes it.
            if (game.Tree(Card + "/FF/btnClose").StartsWith("btnClose"))
                game.Run("click " + Card + "/FF/btnClose");
            else
                API.UIService.Close<NewHeroCardInfoPanelSvr>();
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("NewHeroCardInfoPanel(Clone)"), 60));
            BagTests.CloseBag(game);
            Assert.DoesNotContain("HeroCardsPanel(Clone)", game.Tree("UICamera"));
        }

        [Fact]
        public void ExperienceCardsChosenOnTheHerosCardRaiseItsLevelAndAreSpent()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = held.Heroes.First(h => h.GetString("Config") == "Hero1001");
            Assert.True(hero.GetInt("Level") < ServerWorld.HERO_LEVEL_CAP);
            long exp = TotalExp(hero);
            int cards = held.Amount("Exp1001");

            BagTests.OpenBag(mGame, 0, "Hero1001");
            mGame.Run("click " + BagTests.Bag + "/GeneralScroll/Hero1001");
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("NewHeroCardInfoPanel(Clone)"), 60));
            mGame.Run("click " + Card + "/FF/RightHeroInfo/Info/MainInfo/Level/ExpBtn");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(LevelUp + "/CardSelect/ToggleCard0").Contains("Amount \"" + cards + "\""), 30));

            mGame.Run("click " + LevelUp + "/AmountUp/BtnAdd");
            mGame.Run("click " + LevelUp + "/AmountUp/BtnAdd");
            mGame.Run("click " + LevelUp + "/BtnUp");
            Assert.True(mGame.FramesUntil(() => TotalExp(hero) == exp + 200, 60));
            Assert.Equal(cards - 2, held.Amount("Exp1001"));
            Assert.True(mGame.FramesUntil(() => mGame.Tree(LevelUp + "/CardSelect/ToggleCard0").Contains("Amount \"" + (cards - 2) + "\""), 30));
            string slider = string.Format("[slider {0} of 0..1]", (float)hero.GetInt64("Exp") / hero.GetInt64("MaxExp"));
            Assert.Contains(slider, mGame.Tree(LevelUp + "/LevelUp/LevelSlider"));

            mGame.Run("click " + Card + "/FF/RightHeroInfo/NewHeroUpPanel/FF/Right/btnClose");
            CloseCard(mGame);
        }
    }
}
