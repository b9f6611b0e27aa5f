using System.Linq;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Heroes
{
    /// <summary>
    /// Job 17, a troop type's details: the detail area of the hero card's troop type opens
    /// HeroSoldierInfoPanel, which asks the server for the hero's talent trees (304/404, 2) and
    /// shows the troop type and its skill with what the hero's talents add to it.
    /// </summary>
    [Collection("Game")]
    public class SoldierInfoTests
    {
        private const string Info = "UICamera/HeroSoldierInfoPanel(Clone)";

        private readonly RunningGame mGame;

        public SoldierInfoTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void TheTroopTypesDetailShowsIt()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = held.Heroes.First(h => h.GetString("Config") == "Hero1001");
            int subType = hero.Tables[ServerWorld.TROOP_TABLE].Rows[0].GetInt(1);

            BagTests.OpenBag(mGame, 0, "Hero1001");
            mGame.Run("click " + BagTests.Bag + "/GeneralScroll/Hero1001");
            const string Detail = GrowthTests.Card + "/FF/RightHeroInfo/Info/Soldier/Left/btnDetailArea";
            Assert.True(mGame.FramesUntil(() => mGame.Tree(GrowthTests.Card + "/FF/RightHeroInfo/Info/Soldier/RightSoldierTypeScroll").Contains("Cell(Clone)"), 60));
            mGame.Run("click " + Detail);
            // The panel stays blank until the talent trees' answer, then names the troop type.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Info + "/Name").Contains("\"SoldierUpgrade" + subType + "\""), 60), mGame.Tree(Info));
            Assert.Contains("Name \"SoldierUpgrade" + subType + "\"", mGame.Tree(Info + "/SubUI"));
            // With its type skill, named by the troop type.
            Assert.Contains("SkillDesc \"Skill_" + subType + "_Desc\"", mGame.Tree(Info + "/SubUI"));

            mGame.Run("click " + Info + "/BtnClose");
            Assert.False(API.UIService.StateRunning<HeroSoldierInfoPanelService>());
            GrowthTests.CloseCard(mGame);
        }
    }
}
