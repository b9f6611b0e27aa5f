using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Service;
using Civilization.Logic.InnerCity;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Trend
{
    /// <summary>
    /// Daily city affairs: the task NPC's conversation in the main city offers the affair's
    /// options, and a choice is kept on the server and answered by its reward.
    /// </summary>
    [Collection("Game")]
    public class DailyAffairsTests
    {
        private const string Hud = "UICamera/MainPanel(Clone)";
        private const string Panel = "UICamera/DailyTaskPanel(Clone)";

        private readonly RunningGame game;

        public DailyAffairsTests(RunningGame game)
        {
            this.game = game;
        }

        private ServerTable Affairs
        {
            get { return game.Server.World.FindAccount(RunningGame.Account).Roles[0].Tables[RecordNameDefine.RECORDNAME_DAILYAFFAIRSRECORD]; }
        }

        private void ToCity()
        {
            game.InGame();
            if (RunningGame.Scene != SceneManager.SceneType.MainCityScene)
            {
                Assert.True(game.FramesUntil(() => game.Tree(Hud).Contains("CityButton"), 300), game.Tree("UICamera"));
                game.Run("click " + Hud + "/RightBottomPart/CityButton");
            }
            Assert.True(game.FramesUntil(() => RunningGame.Scene == SceneManager.SceneType.MainCityScene && API.SceneService.StateRunning<MainCitySceneService>(), 300), game.Tree("UICamera"));
        }

        [Fact]
        public void TheTaskNpcOffersTheAffairsOptionsAndAChoiceIsKept()
        {
            ToCity();
            // The city hands the first open affair to its task NPC, whose head shows the task.
            string head = "UICamera/HeadInfoPanel(Clone)/Root/CharacterHeadItem_1/Task/TaskIcon";
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/HeadInfoPanel(Clone)").Contains("TaskIcon"), 300), game.Tree("UICamera"));
            TaskObject npc = API.SceneService.Get<MainCitySceneService>().SceneHelper.GetPathingObject("TaskNpc", 1) as TaskObject;
            int row = npc.Row;
            Assert.Equal(Affairs.Rows.FindIndex(r => r.GetInt(1) == 0), row);
            Assert.Equal(string.Empty, Affairs.Rows[row].GetString(2));

            game.Run("click " + head);
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("DailyTaskPanel(Clone)"), 60), game.Tree("UICamera"));
            Assert.Contains("content \"DailyAffairs_StartSoliloquy_1\"", game.Tree(Panel + "/FF/DialogArea"));
            Assert.Contains("Npc_Name_1", game.Tree(Panel + "/FF/PersonArea"));

            // The NPC's line read, the player's options come up.
            game.Run("click " + Panel + "/FF/DialogArea/Dialog/Bg");
            string options = Panel + "/FF/DialogArea/Dialog/ChosenScroll";
            Assert.True(game.FramesUntil(() => game.Tree(options).Contains("AffairsOption_Context_102"), 30), game.Tree(Panel));
            Assert.Contains("AffairsOption_Context_101", game.Tree(options));

            game.Run("click " + options + "/Cell(Clone)[0]/Button");
            Assert.True(game.FramesUntil(() => Affairs.Rows[row].GetString(2) == "101", 30));
            Assert.Equal(0, Affairs.Rows[row].GetInt(1));
            // The choice joins the conversation and the NPC goes on with the option's line.
            Assert.True(game.FramesUntil(() => game.Tree(Panel + "/FF/DialogArea").Contains("AffairsOption_StartSoliloquy_101"), 30), game.Tree(Panel));
            Assert.Contains("AffairsOption_Context_101", game.Tree(Panel + "/FF/ChatScroll"));

            game.Run("click " + Panel + "/FF/UIFrame/Close");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("DailyTaskPanel(Clone)"), 60));
        }

        /// <summary>
        /// Only an option offered now is taken: first the affair's first options, then those the
        /// last choice leads to; an option that leads nowhere ends the affair, and nothing more is
        /// taken.
        /// </summary>
        [Fact]
        public void OnlyTheOptionsOfferedNowAreTakenAndTheLastEndsTheAffair()
        {
            game.InGame();
            int row = Affairs.Rows.FindLastIndex(r => r.GetInt(1) == 0 && r.GetString(2).Length == 0);
            Assert.True(row >= 0, "no open affair left");

            Choose(row, 111);
            Choose(row, 101);
            Assert.True(game.FramesUntil(() => Affairs.Rows[row].GetString(2) == "101", 30));
            Choose(row, 102);
            Choose(row, 112);
            Assert.True(game.FramesUntil(() => Affairs.Rows[row].GetInt(1) == 1, 30));
            Assert.Equal("101,112", Affairs.Rows[row].GetString(2));

            Choose(row, 111);
            game.Frames(10);
            Assert.Equal("101,112", Affairs.Rows[row].GetString(2));
            Assert.True(game.FramesUntil(() => string.Join(",", API.DataService.Get<TaskDataService>().GetDailyAffairsData(row).HistoryDailyAffairs) == "101,112", 60));
        }

        private void Choose(int row, int option)
        {
            API.DataService.Get<TaskDataService>().SelectOption(row, option);
        }
    }
}
