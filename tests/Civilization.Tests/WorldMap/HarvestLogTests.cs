/*
 * Checks that the territory panel's resource tab shows one entry for each of the four resource
 * rows the server keeps for the test role. The test opens the panel from the HUD counter, switches
 * to the resource tab, waits for the last entry and then looks for all four. It closes the panel
 * at the end so the next test in the shared game starts without it.
 */
using Civilization.GameLogic;
using Civilization.Tests.Support;
using Civilization.Tests.World;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.WorldMap
{
    /// <summary>
    /// The territory panel's harvest log lists the role's resources as the server holds them.
    /// </summary>
    [Collection("Game")]
    public class HarvestLogTests
    {
        private const string Panel = "UICamera/PlayerResInfoPanel(Clone)";
        private readonly RunningGame game;

        public HarvestLogTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void TheHarvestLogListsTheRolesResources()
        {
            WorldSceneTests.ToWorld(game);
            ServerRole role = game.Server.World.FindRole(RunningGame.RoleName);
            // Precondition: the expected entries UIResType1 to UIResType4 assume exactly four
            // resource rows.
            Assert.Equal(4, role.Tables[ServerWorld.RESOURCE_REC].Rows.Count);

            game.Click("UICamera/MainPanel(Clone)/MidTopPart/Statics/tile/btnClick");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("PlayerResInfoPanel(Clone)"), 100), game.Tree("UICamera"));
            game.Click(Panel + "/choosepart/resbtn");
            // Waiting for UIResType4 means the list has reached its last entry before the loop
            // below checks all of them.
            Assert.True(game.FramesUntil(() => game.Tree(Panel + "/resPart/Scroll").Contains("\"UIResType4\""), 60), game.Tree(Panel));
            string log = game.Tree(Panel + "/resPart/Scroll");
            for (int type = 1; type <= 4; type++)
                Assert.Contains("\"UIResType" + type + "\"", log);
            game.Click(Panel + "/Bg/CloseBtn");
        }
    }
}
