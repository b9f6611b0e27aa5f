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
    /// hero on the server, which spends the cards; at its level cap the part offers the
    /// breakthrough (302, 15), which its item pays for.
    /// </summary>
    [Collection("Game")]
    public class GrowthTests
    {
        internal const string Card = "UICamera/NewHeroCardInfoPanel(Clone)";
        private const string Right = Card + "/FF/RightHeroInfo/NewHeroUpPanel/FF/Right";
        private const string LevelUp = Right + "/LevelUp";
        private const string Breach = Right + "/LevelBreach";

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
            game.Click(Card + "/FF/btnClose");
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

        /// <summary>
        /// A new role's hero fed experience cards on its card stops at its level cap, where the
        /// level-up part offers the breakthrough item; the breakthrough (302, 15) takes the item and
        /// raises the cap, and the cards raise the hero on past the old cap.
        /// </summary>
        [Fact]
        public void AHeroAtItsCapBreaksThroughWithItsItemAndLevelsOn()
        {
            mGame.EnterGame("breaker", "breaker-pw", "Breaker");
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("\n  MainPanel(Clone)") && !mGame.Tree("UICamera").Contains("LoadingPanel(Clone)"), 600));
            ServerHeroes held = mGame.Server.World.HeroesOf(mGame.Server.World.FindAccount("breaker").Roles.Single());
            ServerViewObj hero = held.Heroes.Single();
            int items = held.Amount("GradeBreakthrough1001");
            Assert.True(mGame.FramesUntil(() => API.DataService.Get<MaterialInfoService>().GetMaterialCardCount("Exp1001") == held.Amount("Exp1001"), 200));

            BagTests.OpenBag(mGame, 0, "Hero1001");
            mGame.Run("click " + BagTests.Bag + "/GeneralScroll/Hero1001");
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("NewHeroCardInfoPanel(Clone)"), 60));
            mGame.Run("click " + Card + "/FF/RightHeroInfo/Info/MainInfo/Level/ExpBtn");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(LevelUp + "/CardSelect/ToggleCard0").Contains("Amount \"" + held.Amount("Exp1001") + "\""), 30));
            // 1000 experience takes it from level 1 to its cap, 5.
            for (int i = 0; i < 10; i++)
                mGame.Run("click " + LevelUp + "/AmountUp/BtnAdd");
            mGame.Run("click " + LevelUp + "/BtnUp");
            Assert.True(mGame.FramesUntil(() => hero.GetInt("Level") == ServerWorld.HERO_LEVEL_CAP, 60));
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Breach).Contains("BtnBreach [button]"), 30), mGame.Tree(Right));
            Assert.Contains("Amount \"1\"", mGame.Tree(Breach));

            mGame.Run("click " + Breach + "/BtnBreach");
            Assert.True(mGame.FramesUntil(() => hero.GetInt("BreachLevel") == 10, 60));
            Assert.Equal(items - 1, held.Amount("GradeBreakthrough1001"));
            // The cards are offered again, and take the hero past its old cap.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(LevelUp).Contains("BtnAdd [button]"), 30), mGame.Tree(Right));
            for (int i = 0; i < 5; i++)
                mGame.Run("click " + LevelUp + "/AmountUp/BtnAdd");
            mGame.Run("click " + LevelUp + "/BtnUp");
            Assert.True(mGame.FramesUntil(() => hero.GetInt("Level") == ServerWorld.HERO_LEVEL_CAP + 1, 60));

            mGame.Run("click " + Right + "/btnClose");
            CloseCard(mGame);
            foreach (string table in new[] { "HeroLevelBreach", "ShowHeroCfg", "HeroPanelEffect" })
                Assert.DoesNotContain("FileName=" + table, mGame.Log);
        }
    }
}
