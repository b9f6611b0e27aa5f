using Civilization.GameLogic;
using Civilization.GameLogic.Scene.World;
using Civilization.Tests.Support;
using Civilization.Tests.World;
using Xunit;

namespace Civilization.Tests.WorldMap
{
    /// <summary>
    /// The HUD's search opens the tile search, whose resource types list the resources of the
    /// map's search table; a resource and level chosen, the search goes to a tile of the map's
    /// data that holds that resource.
    /// </summary>
    [Collection("Game")]
    public class TileSearchTests
    {
        private const string Panel = "UICamera/ResearchPanel(Clone)";
        private readonly RunningGame game;

        public TileSearchTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void ASearchGoesToATileOfTheChosenResource()
        {
            WorldSceneTests.ToWorld(game);
            game.Click("UICamera/MainPanel(Clone)/RightTopPart/worldnode/MinMap/Buttons/btnSearch");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("ResearchPanel(Clone)"), 100), game.Tree("UICamera"));
            string types = Panel + "/UI/Selecte/CToggle/";
            Assert.Contains("Normal [toggle on]", game.Tree(types));
            string list = Panel + "/UI/Selecte/Scroll/";
            Assert.True(game.FramesUntil(() => game.Tree(list).Contains("\"Res_1\""), 20), game.Tree(Panel));
            Assert.Contains("\"Res_4\"", game.Tree(list));

            // Another type lists its own resources: none in the map's search table.
            game.Run("toggle " + types + "SpecialRes");
            Assert.Contains("Normal [toggle off]", game.Tree(types));
            Assert.DoesNotContain("\"Res_1\"", game.Tree(list));
            game.Run("toggle " + types + "Normal");
            Assert.True(game.FramesUntil(() => game.Tree(list).Contains("\"Res_1\""), 20), game.Tree(Panel));

            game.Click(list + "Cell(Clone)[0]/BtnType");
            game.Click(Panel + "/UI/Selecte/OnceButton");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("ResearchPanel(Clone)"), 50), game.Tree(Panel));
            IntVector2 found = WorldMapManager.Instance.CurDataCoord;
            Tile tile = WorldMapManager.Instance.GetTileByDataCoord(found.x, found.y);
            Assert.Equal(1, tile.resId);
        }
    }
}
