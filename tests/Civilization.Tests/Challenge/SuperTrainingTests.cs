/*
 * Exercises super training reached from the training NPC in the city, whose head opens a choice
 * list with super training in the second cell. One test expects the refusal tip and no panel
 * before the emperor era. The other test moves the server's world trend to the super-training era
 * and gives the hero the items and troop it needs through GM and cultivate messages. It then drops
 * the hero on the panel's slot by dispatching the drop event directly and checks the level and
 * item count after one training. The era and the hero's led troop are shared state, so both are
 * restored in finally.
 */
using System.Linq;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Tests.Support;
using GameServerStandIn;
using UnityEngine.UI.Extends;
using Xunit;

namespace Civilization.Tests.Challenge
{
    /// <summary>
    /// Job 11: the training NPC's second choice, super training (STrainGeneralPanel), opens only
    /// from the emperor era on; before it the player is told so and no panel opens. From then on
    /// a hero leading a troop of colour 4 or above trains for one of the era's training items.
    /// </summary>
    [Collection("Game")]
    public class SuperTrainingTests
    {
        /// <summary>
        /// This is the name node of the unlocked head for NPC 30023, and clicking it opens the
        /// choice list.
        /// </summary>
        private const string NpcHead = "UICamera/HeadInfoPanel(Clone)/Root/CharacterHeadItem_30023/UnLock/Name";
        private const string Panel = "UICamera/STrainGeneralPanel(Clone)";
        private readonly RunningGame game;

        public SuperTrainingTests(RunningGame game)
        {
            this.game = game;
        }

        private void OpenSuperTraining()
        {
            TrainingTests.ToCity(game);
            // The head appears only after the city scene has placed its NPCs, hence the long wait.
            Assert.True(game.FramesUntil(() => game.Tree(NpcHead).Contains("Npc_Name_30023"), 300), game.Tree("UICamera/HeadInfoPanel(Clone)"));
            game.Click(NpcHead);
            // The second cell must be the super training choice before it is clicked.
            Assert.Contains("UI_STrainGeneral_01", game.Tree("UICamera/UISelPanel(Clone)/Scroll/Cell(Clone)[1]"));
            game.Click("UICamera/UISelPanel(Clone)/Scroll/Cell(Clone)[1]/Btn");
        }

        [Fact]
        public void SuperTrainingIsRefusedBeforeTheEmperorEra()
        {
            TrainingTests.ToCity(game);
            // The refusal is expected only while the client's era is before the emperor era, so
            // the test fails here if the shared world is already past it.
            Assert.True(API.DataService.Get<WorldTrendDataService>().CurAgeId < WorldTrendHelper.EraIndex.ERA_INDEX_EMPEROR);
            OpenSuperTraining();
            // The player gets the condition tip and no panel or service starts, and the selection
            // list is closed as well.
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("UI_STrainCondTips"), 30), game.Tree("UICamera"));
            Assert.False(API.UIService.StateRunning<STrainGeneralPanelService>());
            Assert.DoesNotContain("STrainGeneralPanel(Clone)", game.Tree("UICamera"));
            Assert.DoesNotContain("UISelPanel(Clone)", game.Tree("UICamera"));
        }

        /// <summary>
        /// Sends a custom message with the values in order, ints as ints and every other value cast
        /// to string.
        /// </summary>
        private static void Send(int msg, params object[] values)
        {
            VarStore args = VarStore.CreateVarStore();
            foreach (object value in values)
            {
                if (value is int)
                    args.AddInt((int)value);
                else
                    args.AddString((string)value);
            }
            Helper.Net.SendCustom(msg, args);
        }

        /// <summary>
        /// GM commands go as a wide string under the client's GM message.
        /// </summary>
        private static void Gm(string command)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddWideStr(command);
            Helper.Net.SendCustom(NetHelper.CLIENT_CUSTOMMSG_GM, args);
        }

        /// <summary>
        /// Sets the server's era, asks for the world trend so the client is told, then waits until
        /// the client's CurAgeId matches.
        /// </summary>
        private void Era(int era)
        {
            game.Server.World.TrendEra = era;
            Send(ClientMsgDefine.CLIENT_CUSTOMMSG_WORLD_TREND, 1);
            Assert.True(game.FramesUntil(() => (int)API.DataService.Get<WorldTrendDataService>().CurAgeId == era, 100));
        }

        /// <summary>
        /// In the emperor era, the hero's second troop type raised to its purple level (302, 5)
        /// and led (302, 4): the hero set on the panel trains (309, 0) for a training item and
        /// goes up a level.
        /// </summary>
        [Fact]
        public void AHeroOfAPurpleTroopSuperTrainsForTheErasItem()
        {
            TrainingTests.ToCity(game);
            ServerRole role = TrainingTests.Role(game);
            ServerHeroes heroes = game.Server.World.HeroesOf(role);
            ServerViewObj hero = heroes.Heroes.First();
            string uid = hero.GetString("UniqueID");
            // The led troop is saved so finally can restore it on this hero shared with other
            // tests.
            int troop = hero.GetInt("SoldierLvType");
            int era = game.Server.World.TrendEra;
            try
            {
                Era(ServerWorld.SUPER_TRAIN_ERA);
                Gm("additem Soldier12 2");
                Gm("additem " + ServerWorld.SUPER_TRAIN_ITEM + " 1");
                // The two cultivate messages follow the summary's order, raising first (5) and
                // then leading (4). The client's general is then awaited until its troop type
                // reads 1202.
                Send(ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, 5, uid, 1201, "Soldier12", 2);
                Send(ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, 4, uid, 1202);
                General general = null;
                // general is assigned inside the lambda, so the object from the last poll is kept
                // for the drop below.
                Assert.True(game.FramesUntil(() => (general = API.DataService.Get<GeneralInfoService>().GetGeneralByUID(uid)).nSoldierLvType == 1202, 60));
                int items = heroes.Amount(ServerWorld.SUPER_TRAIN_ITEM);
                int level = hero.GetInt("Level");
                // The hero must be below the cap, or no level gain could be seen.
                Assert.True(level < ServerWorld.HERO_LEVEL_CAP);

                OpenSuperTraining();
                Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("STrainGeneralPanel(Clone)"), 60), game.Tree("UICamera"));
                // The train button stays disabled until a hero is set on the slot.
                Assert.Contains("BtnSingle [button disabled]", game.Tree(Panel + "/CreatPanel/Cost"));
                // The player drags the hero's card from the list onto the training slot.
                STrainGeneralPanel panel = Helper.GUI.GetPanel<STrainGeneralPanel>();
                string slot = "CreatPanel/General/dragImage/Item";
                VarStore drop = VarStore.CreateVarStore();
                // The drop payload carries the slot's drop handler and then the general, the order
                // the panel's drag logic reads them in.
                drop.AddObject(panel.GetChild<DropHandler>(slot));
                drop.AddObject(general);
                // Dispatching on the slot's drag logic skips the pointer drag and goes straight to
                // the drop handling.
                panel.GetChild<DragHandler>(slot).Logic.DispatchEvent(new BubbleEvent((int)UniqueIDDefine.DP_DROP, drop));
                Assert.True(game.FramesUntil(() => game.Tree(Panel + "/CreatPanel/Cost").Contains("BtnSingle [button]"), 60), game.Tree(Panel + "/CreatPanel"));

                game.Click(Panel + "/CreatPanel/Cost/BtnSingle");
                // One training must raise the server hero's level by one and use one
                // SUPER_TRAIN_ITEM.
                Assert.True(game.FramesUntil(() => hero.GetInt("Level") == level + 1, 60));
                Assert.Equal(items - 1, heroes.Amount(ServerWorld.SUPER_TRAIN_ITEM));
                Assert.True(game.FramesUntil(() => API.DataService.Get<GeneralInfoService>().GetGeneralByUID(uid).nLevel == level + 1, 60));
                game.Click(Panel + "/UI/Close");
                Assert.DoesNotContain("STrainGeneralPanel(Clone)", game.Tree("UICamera"));
            }
            finally
            {
                // The led troop is put back before the era, and this runs even when an assert
                // above failed.
                Send(ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, 4, uid, troop);
                Era(era);
            }
        }
    }
}
