using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Army;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Troops
{
    /// <summary>
    /// Job 19: an army's lineup saved by name in the formation panel is kept by the server, and
    /// loaded from the saved lineups (SaveArmyPanel) into an empty army it forms it again.
    /// </summary>
    [Collection("Game")]
    public class LineupTests
    {
        private const string SavedLineups = "UICamera/SaveArmyPanel(Clone)";

        private readonly RunningGame mGame;

        public LineupTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void SavedLineupIsKeptAndLoadedIntoAnEmptyArmy()
        {
            mGame.InGame();
            ServerRole role = ArmyTests.Role(mGame);
            ServerArmies armies = mGame.Server.World.ArmiesOf(role);
            ServerViewObj army = RefillTests.FormedArmy(mGame);
            ServerViewObj chief = mGame.Server.World.HeroesOf(role).FindHero(army.GetString("ChiefUID"));
            var lineups = role.Tables[ServerWorld.LINEUP_TABLE].Rows;
            int saved = lineups.Count;

            RefillTests.OpenArmy(mGame, chief);
            mGame.Click(ArmyTests.Formation + "/UI/ShowPanel/FormationInfo/btnFormationChange");
            mGame.Run("type " + ArmyTests.Formation + "/UI/SaveFormation/InputName Vanguard");
            mGame.Click(ArmyTests.Formation + "/UI/SaveFormation/BtnSure");
            Assert.True(mGame.FramesUntil(() => lineups.Count == saved + 1, 60));
            Assert.Equal(chief.GetString("UniqueID"), lineups[saved].GetString(1));
            Assert.Equal("Vanguard", lineups[saved].GetWideStr(6));

            // The army dissolved, a new one is formed from the saved lineup.
            mGame.Click(ArmyTests.Formation + "/UI/ShowPanel/BtnDissolve");
            mGame.Click("UICamera/MessagePanel(Clone)/hideNode/Bg/Yes");
            Assert.True(mGame.FramesUntil(() => chief.GetString("ArmyUID").Length == 0, 60));
            // The army panel forms the new army from the armies and heroes as the client holds them.
            Assert.True(mGame.FramesUntil(() => API.DataService.Get<GeneralInfoService>().GetGeneralByArmyUID(army.GetString("UniqueID")).Count == 0, 60));
            RefillTests.CloseAll(mGame);
            ArmyTests.OpenArmyPanel(mGame);
            mGame.Click(ArmyTests.ArmyPanel + "/CreatArmy");
            mGame.Click(ArmyTests.Formation + "/UI/CreatPanel/btnReadFormation");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(SavedLineups).Contains("HeroSuit_" + chief.GetInt("CharacterSuitID")), 60));
            mGame.Click(SavedLineups + "/LoopVerticalScrollRect/Cell(Clone)[" + saved + "]/BaseHero/Hero/Component/imgFrame");
            // The server gives the army its chief before it puts the hero in the army.
            Assert.True(mGame.FramesUntil(() => armies.OfHero(chief.GetString("UniqueID")) != null && chief.GetString("ArmyUID").Length > 0, 60));
            Assert.Equal(armies.OfHero(chief.GetString("UniqueID")).GetString("UniqueID"), chief.GetString("ArmyUID"));
            RefillTests.CloseAll(mGame);
        }
    }
}
