/*
 * Forms a new army through the UI and checks that the in-process server holds it and the army
 * panel shows it. The class also gives the other army tests shared helpers: the panel paths, the
 * test account's single role, opening the army panel from the HUD, and dragging a hero's card onto
 * the create slot. The test takes a hero with no army and reads the panel's formed/limit text. It
 * drags the card and confirms, then waits for the server's army and hero to point at each other
 * and for the client's count to rise by one. Last, it reopens the panel to see the new army
 * listed.
 */
using System.Linq;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.Core.Helpers;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Army
{
    /// <summary>
    /// Job 19: the army panel (HUD:Main_Army) shows the armies the server holds in the army
    /// view; a new army formed in the formation panel with a hero is held by the server.
    /// </summary>
    [Collection("Game")]
    public class ArmyTests
    {
        internal const string ArmyPanel = "UICamera/ArmyPanel(Clone)";
        internal const string Formation = "UICamera/FormationPanel(Clone)";
        private const string ArmyButton = "UICamera/MainPanel(Clone)/RightBottomPart/LayoutGroup/ArmyButton";
        private const string CreateSlot = Formation + "/UI/CreatPanel/General/dragImage/Item";

        private readonly RunningGame mGame;

        public ArmyTests(RunningGame game)
        {
            mGame = game;
        }

        internal static ServerRole Role(RunningGame game)
        {
            // The test account must hold exactly one role, because Single throws otherwise and
            // fails the test early.
            return game.Server.World.FindAccount(RunningGame.Account).Roles.Single();
        }

        internal static void OpenArmyPanel(RunningGame game)
        {
            // The wait allows up to 300 frames for the HUD button to appear, since the main panel
            // may still be loading after entering the game.
            Assert.True(game.FramesUntil(() => game.Tree(ArmyButton).StartsWith("ArmyButton"), 300));
            // The log length before the click lets a timeout report only what was logged since.
            int mark = game.Log.Length;
            game.Run("click " + ArmyButton);
            Assert.True(game.FramesUntil(() => game.Tree(ArmyPanel).Contains("CreatArmy [button]"), 100), game.Log.Substring(mark));
        }

        /// <summary>
        /// Drags the hero's card in the formation panel's card row (Content/slot/hero uid) onto
        /// the create panel's slot.
        /// </summary>
        internal static void DragCardToCreateSlot(RunningGame game, string heroUid)
        {
            // In the card row's tree, slot nodes sit two spaces deep with hero cards beneath them.
            // The loop remembers the last slot line it saw and stops at the hero's card, so slot
            // ends as that card's parent.
            const string Row = Formation + "/UI/GeneralScrollView/ViewPort/Content";
            string slot = null;
            foreach (string line in game.Tree(Row).Split('\n'))
            {
                // Exactly two spaces of indent marks a direct child of Content.
                if (line.StartsWith("  ") && !line.StartsWith("    "))
                    slot = line.Trim();
                // The trailing space stops a uid from matching a longer uid that begins with it.
                if (line.Trim().StartsWith(heroUid + " "))
                    break;
            }
            // The drag command's reply contains the word dragged when the drop succeeded.
            Assert.Contains("dragged", game.Run("drag " + Row + "/" + slot + "/" + heroUid + " " + CreateSlot));
            // A few frames let the drop fill the create panel before the caller reads it.
            game.Frames(5);
        }

        [Fact]
        public void ArmyFormedWithAHeroIsHeldByTheServerAndShownInTheArmyPanel()
        {
            mGame.InGame();
            ServerRole role = Role(mGame);
            ServerArmies armies = mGame.Server.World.ArmiesOf(role);
            // An empty ArmyUID marks a hero with no army, which can head the new one.
            ServerViewObj hero = mGame.Server.World.HeroesOf(role).Heroes.First(h => h.GetString("ArmyUID").Length == 0);
            int formed = armies.Formed;
            // The test needs room for one more army under ARMY_LIMIT.
            Assert.True(formed < ServerWorld.ARMY_LIMIT);
            Assert.True(mGame.FramesUntil(() => API.DataService.Get<ArmyInfoService>().GetHasGeneralCount() == formed, 60));

            OpenArmyPanel(mGame);
            // The panel shows formed/limit, for example 2/5 with two of five armies formed.
            Assert.Contains("NumText \"" + formed + "/" + ServerWorld.ARMY_LIMIT + "\"", mGame.Tree(ArmyPanel + "/TopInfo/Army"));
            mGame.Run("click " + ArmyPanel + "/CreatArmy");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Formation).Contains(hero.GetString("UniqueID")), 100));

            // The player drags the hero's card from the card row onto the new army's slot and confirms.
            DragCardToCreateSlot(mGame, hero.GetString("UniqueID"));
            // The name text holding a HeroSuit_ key shows the drop filled the slot.
            Assert.Contains("HeroSuit_", mGame.Tree(Formation + "/UI/CreatPanel/GeneralInfo/textGeneralName"));
            mGame.Click(Formation + "/UI/CreatPanel/GeneralInfo/CreatBtn");

            // The army is looked up by its hero, and the wait also requires the hero's own ArmyUID
            // to be set.
            Assert.True(mGame.FramesUntil(() => armies.OfHero(hero.GetString("UniqueID")) != null && hero.GetString("ArmyUID").Length > 0, 100));
            ServerViewObj army = armies.OfHero(hero.GetString("UniqueID"));
            Assert.Equal(army.GetString("UniqueID"), hero.GetString("ArmyUID"));
            Assert.Equal(formed + 1, armies.Formed);
            ArmyInfoService held = API.DataService.Get<ArmyInfoService>();
            Assert.True(mGame.FramesUntil(() => held.GetHasGeneralCount() == formed + 1, 60));

            mGame.Run("click " + Formation + "/UI/Close");
            Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("\n  FormationPanel(Clone)"), 60));
            mGame.Run("click " + ArmyPanel + "/Close");
            // Reopening rebuilds the panel from client data, so the new count and a cell show only
            // if the client received the army.
            OpenArmyPanel(mGame);
            string shown = mGame.Tree(ArmyPanel);
            // The panel is closed before the asserts, so a failure leaves no panel open for the
            // next test.
            mGame.Run("click " + ArmyPanel + "/Close");
            Assert.Contains("NumText \"" + (formed + 1) + "/" + ServerWorld.ARMY_LIMIT + "\"", shown);
            Assert.Contains("Cell(Clone)", shown);
        }
    }
}
