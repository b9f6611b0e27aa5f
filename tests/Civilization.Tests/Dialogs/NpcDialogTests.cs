using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Alliance;
using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.Dialogs
{
    /// <summary>
    /// NPC dialogue trees (job 55): the alliance home's shop button opens the merchant's dialogue
    /// (CDialog 20101) under the shop's title; the player's choice leads down the tree, and a line
    /// with nothing after it ends the dialogue.
    /// </summary>
    [Collection("Game")]
    public class NpcDialogTests
    {
        private const string Panel = "UICamera/CDialogPanel(Clone)";

        private readonly RunningGame mGame;

        public NpcDialogTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void TheMerchantsDialogueFollowsThePlayersChoiceToItsEnd()
        {
            AllianceHomeTests.FoundWith(mGame, "Traders", null);
            try
            {
                AllianceHomeTests.OpenFromHome(mGame, "BtnShop");
                Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("CDialogPanel(Clone)"), 60), mGame.Tree("UICamera"));
                string dialog = Panel + "/FF/DialogArea/Dialog";
                Assert.Contains("Content \"Npc_Name_20101\"", mGame.Tree(Panel + "/FF/PersonArea"));
                Assert.Contains("content \"CDialog_Content_20101\"", mGame.Tree(dialog));

                // The second choice's line has one way on, which a tap takes: back to the start.
                mGame.Click(dialog + "/ChosenScroll/Cell(Clone)[1]/Button");
                Assert.Contains("content \"CDialog_Content_20103\"", mGame.Tree(dialog));
                Assert.DoesNotContain("Cell(Clone)", mGame.Tree(dialog + "/ChosenScroll"));
                mGame.Click(Panel + "/Mask");
                Assert.Contains("content \"CDialog_Content_20101\"", mGame.Tree(dialog));

                // The first choice's line leads nowhere: a tap ends the dialogue.
                mGame.Click(dialog + "/ChosenScroll/Cell(Clone)[0]/Button");
                Assert.Contains("content \"CDialog_Content_20102\"", mGame.Tree(dialog));
                mGame.Click(Panel + "/Mask");
                Assert.True(mGame.FramesUntil(() => !API.UIService.StateRunning<CDialogPanelService>(), 30));
                Assert.DoesNotContain("CDialogPanel(Clone)", mGame.Tree("UICamera"));
            }
            finally
            {
                AllianceHomeTests.Dismiss(mGame);
            }
        }
    }
}
