using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.War
{
    /// <summary>
    /// From the castle era on the ruins battle is fought in its daily hours: the HUD's ruins tips
    /// show its countdown, and a tap on them opens the activity hall on the ruins battle's tab.
    /// </summary>
    [Collection("Game")]
    public class RuinsTipsTests
    {
        private const string Tips = "UICamera/MainPanel(Clone)/RightMidPart/RuinsBattleTips";
        private const string Hall = "UICamera/OperationActivityPanel(Clone)";
        private readonly RunningGame game;

        public RuinsTipsTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void TheRuinsTipsOpenTheHallsRuinsTab()
        {
            WarMenu.MainCity(game);
            while (game.Server.World.TrendEra < 2)
                game.Server.World.AdvanceEra();
            int era = game.Server.World.TrendEra;
            Assert.True(game.FramesUntil(() => (int)API.DataService.Get<WorldTrendDataService>().CurAgeId == era, 100));
            Assert.True(game.FramesUntil(() => game.Tree(Tips).Contains("Text \"UI_Ruins_07\""), 100), game.Tree(Tips));
            Assert.Equal(RuinsBattleDataService.BATTLE_MODEL_STATUS.RUINS_BEGIN, API.DataService.Get<RuinsBattleDataService>().mRuinStatus);

            game.Click(Tips + "/Type1/bg");
            Assert.True(game.FramesUntil(() => game.Tree(Hall + "/RuinsBattle").Contains("ScrollRect [scroll]"), 60), game.Tree("UICamera"));
            // No exploit reward: the server keeps no exploits of a role (ExploitRewardConfig ships with no rows).
            Assert.DoesNotContain("FileName=ExploitRewardConfig", game.Log);
            Assert.Contains(game.Tree(Hall + "/Left").Split("Cell(Clone)"), cell => cell.Contains("UI_Ruins_01") && cell.Contains("imgSelected"));
            game.Click(Hall + "/btnClose");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("OperationActivityPanel(Clone)"), 60), game.Tree("UICamera"));
        }
    }
}
