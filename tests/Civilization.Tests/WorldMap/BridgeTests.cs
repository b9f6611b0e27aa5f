/*
 * Checks that the first bridge on the server's world map blocks its area and offers
 * RedeployButton10 in its tile menu while unowned. After the server gives its tile to the test
 * role, the area must unblock, the building must carry the role's unique id, and the menu must
 * offer RedeployButton3 instead. All tests in the "Game" collection share one RunningGame, so the
 * finally block closes the redeploy panel and clears the bridge's owner, letting later tests find
 * the bridge as it started.
 */
using Civilization.GameLogic;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using Civilization.Tests.World;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.WorldMap
{
    /// <summary>
    /// The bridge between the first two regions stands on the map; no march may cross its area
    /// until the role's march takes its tile, which makes it the role's: its area opens and its
    /// menu offers the holder's garrison instead of an attack.
    /// </summary>
    [Collection("Game")]
    public class BridgeTests
    {
        /// <summary>
        /// Scene path of the redeploy panel's button row; the assertions search the dump of this
        /// subtree for quoted button names.
        /// </summary>
        private const string Buttons = "UICamera/RedeployPanel(Clone)/UI/SubGo/btns";
        private readonly RunningGame game;

        public BridgeTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void TheBridgeOpensToTheRoleWhoseMarchTakesIt()
        {
            WorldSceneTests.ToWorld(game);
            ServerRole role = game.Server.World.FindRole(RunningGame.RoleName);
            ServerWorld.WorldBridge bridge = game.Server.World.Bridges[0];
            try
            {
                // Each wait polls its condition for at most the given number of frames and fails
                // if it never holds; the area must be blocked before anyone owns the bridge.
                Assert.True(game.FramesUntil(() => WorldMapManager.Instance.GetAreaBlock((ushort)bridge.Area), 100));
                // The map is moved to the bridge so its building gets loaded; the next wait
                // depends on this, since no build info exists until then.
                WorldMapManager.Instance.OnWorldMapGotoPos(bridge.X, bridge.Y);
                Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)bridge.X, (ushort)bridge.Y) != null, 200));
                Assert.Equal(CityType.CONF_CITY_TYPE_BRIDGE, WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)bridge.X, (ushort)bridge.Y).CityType);
                TileMenuTests.TapTile(bridge.X, bridge.Y);
                // The tree dump passed as the second argument is shown if the button never
                // appears.
                Assert.True(game.FramesUntil(() => game.Tree(Buttons).Contains("\"RedeployButton10\""), 100), game.Tree(Buttons));
                API.UIService.Close<RedeployPanelService>();

                Assert.True(game.Server.World.OccupyTile(role, bridge.X, bridge.Y));
                Assert.True(game.FramesUntil(() => !WorldMapManager.Instance.GetAreaBlock((ushort)bridge.Area), 100));
                Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)bridge.X, (ushort)bridge.Y).PlayerUID == API.Role.UniqueId, 100));
                TileMenuTests.TapTile(bridge.X, bridge.Y);
                Assert.True(game.FramesUntil(() => game.Tree(Buttons).Contains("\"RedeployButton3\""), 100), game.Tree(Buttons));
                Assert.DoesNotContain("\"RedeployButton10\"", game.Tree(Buttons));
                // A second occupation of a tile the role already holds must be refused.
                Assert.False(game.Server.World.OccupyTile(role, bridge.X, bridge.Y));
            }
            finally
            {
                API.UIService.Close<RedeployPanelService>();
                // Resets only the server's owner field; every later test relies on the bridge
                // being free again.
                bridge.Owner = null;
            }
        }
    }
}
