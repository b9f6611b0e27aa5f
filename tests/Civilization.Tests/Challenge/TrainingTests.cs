using System.Linq;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Tests.Support;
using GameServerStandIn;
using Civilization.Launch.Event;
using UnityEngine.UI.Extends;
using Xunit;

namespace Civilization.Tests.Challenge
{
    /// <summary>
    /// Job 11: the training ground's NPC in the main city offers training; a hero set on the
    /// training panel and trained once (302, sub-message 7) spends the camp's resources and gains
    /// its experience on the server, and the panel shows the hero's new experience.
    /// </summary>
    [Collection("Game")]
    public class TrainingTests
    {
        private const string Hud = "UICamera/MainPanel(Clone)";
        private const string Panel = "UICamera/TrainGeneralPanel(Clone)";
        private const string NpcHead = "UICamera/HeadInfoPanel(Clone)/Root/CharacterHeadItem_30023/UnLock/Name";
        private readonly RunningGame game;

        public TrainingTests(RunningGame game)
        {
            this.game = game;
        }

        internal static ServerRole Role(RunningGame game)
        {
            return game.Server.World.FindAccount(RunningGame.Account).Roles.Single();
        }

        internal static void ToCity(RunningGame game)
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
        public void AHeroTrainedAtTheTrainingGroundGainsExperienceForTheCampsResources()
        {
            ToCity(game);
            ServerRole role = Role(game);
            ServerViewObj hero = game.Server.World.HeroesOf(role).Heroes.First();
            long exp = hero.GetInt64("Exp");
            int level = hero.GetInt("Level");
            long crop = ServerWorld.ResourceOf(role, 1);
            int count = API.Role.HeroLvTrainCount;

            Assert.True(game.FramesUntil(() => game.Tree(NpcHead).Contains("Npc_Name_30023"), 300), game.Tree("UICamera/HeadInfoPanel(Clone)"));
            game.Click(NpcHead);
            Assert.Contains("UI_TrainGeneral_01", game.Tree("UICamera/UISelPanel(Clone)"));
            // The NPC has no dialogue in place of its choice (CDialogInnerNPCKV ships with no rows).
            Assert.DoesNotContain("FileName=CDialogInnerNPCKV", game.Log);
            game.Click("UICamera/UISelPanel(Clone)/Scroll/Cell(Clone)[0]/Btn");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("\n  TrainGeneralPanel(Clone)"), 60), game.Tree("UICamera"));
            Assert.Contains("UI_TrainGeneral_08", game.Tree(Panel + "/CreatPanel/Cost/CountTip"));

            // The player drags the hero's card from the list onto the training slot.
            TrainGeneralPanel panel = Helper.GUI.GetPanel<TrainGeneralPanel>();
            string slot = "CreatPanel/General/dragImage/Item";
            General general = API.DataService.Get<GeneralInfoService>().GetGeneralByUID(hero.GetString("UniqueID"));
            VarStore drop = VarStore.CreateVarStore();
            drop.AddObject(panel.GetChild<DropHandler>(slot));
            drop.AddObject(general);
            panel.GetChild<DragHandler>(slot).Logic.DispatchEvent(new BubbleEvent((int)UniqueIDDefine.DP_DROP, drop));
            // The camp's cost and the experience it gives show before the training.
            Assert.True(game.FramesUntil(() => game.Tree(Panel + "/CreatPanel/Cost/ExpReward").Contains("\"60\""), 60), game.Tree(Panel + "/CreatPanel/Cost"));

            game.Click(Panel + "/CreatPanel/Cost/BtnSingle");
            // The server counts the training, then gives the hero its experience (its level last).
            Assert.True(game.FramesUntil(() => API.Role.HeroLvTrainCount == count + 1 && (hero.GetInt("Level") - level) * 100L + hero.GetInt64("Exp") - exp == 60, 60));
            Assert.Equal(crop - 500, ServerWorld.ResourceOf(role, 1));
            long gained = (hero.GetInt("Level") - level) * 100L + hero.GetInt64("Exp") - exp;
            Assert.Equal(60, gained);
            Assert.True(game.FramesUntil(() => game.Tree(Panel + "/CreatPanel/General/Exp").Contains("SliderLevel [slider " + ((float)hero.GetInt64("Exp") / hero.GetInt64("MaxExp")) + " "), 60), game.Tree(Panel + "/CreatPanel/General"));

            game.Click(Panel + "/UI/Close");
            Assert.DoesNotContain("\n  TrainGeneralPanel(Clone)", game.Tree("UICamera"));
        }
    }
}
