using System.Linq;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Heroes
{
    /// <summary>
    /// Job 16: the skill on a hero's card opens the skill-up panel (HeroSkillUpPanel), whose
    /// button sends the skill-up (302, 2); the server spends the skill-up cards and raises the
    /// skill, and its answer (402) shows the new level.
    /// </summary>
    [Collection("Game")]
    public class SkillTests
    {
        private const string SkillUp = "UICamera/HeroSkillUpPanel(Clone)";

        private readonly RunningGame mGame;

        public SkillTests(RunningGame game)
        {
            mGame = game;
        }

        internal static int SkillLevel(ServerViewObj hero)
        {
            return int.Parse(hero.GetString("Skill").Split(':')[1]);
        }

        [Fact]
        public void SkillUpOnTheHerosCardSpendsItsCardsAndRaisesTheSkill()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = held.Heroes.First(h => h.GetString("Config") == "Hero1001");
            int level = SkillLevel(hero);
            int cards = held.Amount("Skill1003");
            Assert.True(level < 3 && cards >= level);

            BagTests.OpenBag(mGame, 0, "Hero1001");
            mGame.Run("click " + BagTests.Bag + "/GeneralScroll/Hero1001");
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("NewHeroCardInfoPanel(Clone)"), 60));
            mGame.Run("click " + GrowthTests.Card + "/FF/RightHeroInfo/Info/KBG/skillbg/skillIcon");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(SkillUp + "/desc/Level").Contains("Level \"" + level + "\""), 30));

            mGame.Run("click " + SkillUp + "/Consume/BtnEvo");
            // The level shows once the server's answer (402), sent after the spending, has come.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(SkillUp + "/desc/Level").Contains("Level \"" + (level + 1) + "\""), 60));
            Assert.Equal(level + 1, SkillLevel(hero));
            Assert.Equal(cards - level, held.Amount("Skill1003"));

            mGame.Run("click " + SkillUp + "/btnClose");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("HeroSkillUpPanel(Clone)"), 60));
            GrowthTests.CloseCard(mGame);
        }
    }
}
