using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.War
{
    /// <summary>
    /// A big treasure is dug by the marches that reach it: the first takes half its durability and
    /// leaves it on the map; the second digs it out, shows its diggers the reward and takes it off
    /// the map.
    /// </summary>
    [Collection("Game")]
    public class TreasureDigTests
    {
        /// <summary>
        /// Path of the reward pop-up under the UI camera; its text and its OK button are read below
        /// this path.
        /// </summary>
        private const string Reward = "UICamera/WorldTreasureRewardPanel(Clone)";
        private readonly RunningGame game;

        public TreasureDigTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void TheMarchThatTakesATreasuresLastDurabilityDigsItOut()
        {
            WarMenu.MainCity(game);
            ServerRole role = game.Server.World.FindRole(RunningGame.RoleName);
            // Exactly the search cost, so the search message sent below is accepted.
            game.Server.World.SetAllianceOrders(role, ServerWorld.TREASURE_SEARCH_ORDERS);
            int treasures = game.Server.World.Treasures.Count;
            game.Frames(10);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_BIGTREASURE_SEARCH, VarStore.CreateVarStore());
            Assert.True(game.FramesUntil(() => game.Server.World.Treasures.Count == treasures + 1, 100));
            // The list grows at its end, so the old count indexes the new treasure.
            ServerWorld.WorldTreasure treasure = game.Server.World.Treasures[treasures];
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)treasure.X, (ushort)treasure.Y)?.CityType == CityType.CONF_CITY_TYPE_BIG_TREASURE, 100));

            Assert.True(game.Server.World.OccupyTile(role, treasure.X, treasure.Y));
            Assert.Equal(ServerWorld.TREASURE_DURABILITY - ServerWorld.TREASURE_DIG, treasure.Durability);
            Assert.Contains(treasure, game.Server.World.Treasures);
            game.Frames(20);
            Assert.Equal(CityType.CONF_CITY_TYPE_BIG_TREASURE, WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)treasure.X, (ushort)treasure.Y).CityType);

            Assert.True(game.Server.World.OccupyTile(role, treasure.X, treasure.Y));
            Assert.DoesNotContain(treasure, game.Server.World.Treasures);
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("WorldTreasureRewardPanel(Clone)"), 100), game.Tree("UICamera"));
            Assert.Contains("Text \"UI_BigTreasure_01\"", game.Tree(Reward));
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)treasure.X, (ushort)treasure.Y).CityType == CityType.CONF_CITY_TYPE_BLOCK, 60));
            // Once the treasure has left the server's list, DigTreasure at its tile returns false.
            Assert.False(game.Server.World.DigTreasure(role, treasure.X, treasure.Y));
            game.Click(Reward + "/UI/BtnSure");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("WorldTreasureRewardPanel(Clone)"), 60), game.Tree("UICamera"));
        }
    }
}
