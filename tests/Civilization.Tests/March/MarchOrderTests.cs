using Civilization.Core.Helpers;
using Civilization.GameLogic;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using Civilization.Tests.World;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.March
{
    /// <summary>
    /// Job 20's orders to an army out: the HUD's march strip shows a march, its cell opens the
    /// march's detail, whose button calls it home from where it has got to.
    /// </summary>
    [Collection("Game")]
    public class MarchOrderTests
    {
        internal const string Detail = "UICamera/MainPanel(Clone)/RightMidPart/worldnode/March/DetailScrollRect";

        private readonly RunningGame game;

        public MarchOrderTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void AMarchIsCalledHomeFromTheStrip()
        {
            ServerViewObj army = MarchTests.ArmyAtHome(game);
            using (OtherPlayer rival = new OtherPlayer(game.Server, MarchTests.RivalAccount, MarchTests.RivalName))
            {
                ServerWorld.WorldCity city = MarchTests.RivalCity(game, rival);
                MarchTests.MarchOn(game, city);
                MarchingRecordService marches = API.DataService.Get<MarchingRecordService>();
                Assert.True(game.FramesUntil(() => marches.MineArmy.Count == 1 && game.Tree(MarchTests.Strip).Contains("Cell(Clone)"), 100), game.Log);
                ServerMarch outward = game.Server.World.Marches.Find(m => m.Army == army);
                // Under way a second on the server's clock, so that it has left its first tile. The
                // wait runs no frames: they count game time faster than the server's real seconds,
                // and the client would see the short march arrive first.
                while (ServerWorld.Now() <= outward.Times[0])
                    System.Threading.Thread.Sleep(50);

                game.Click(MarchTests.Strip + "/Cell(Clone)/Button");
                Assert.True(game.FramesUntil(() => game.Tree(Detail).Contains("BackButton"), 60), game.Tree("UICamera/MainPanel(Clone)/RightMidPart"));
                game.Click(Detail + "/Cell(Clone)/BackButton");

                // The server turns the march round where it is: it goes home, no battle is fought.
                Assert.True(game.FramesUntil(() => game.Server.World.Marches.Exists(m => m.Army == army && m.Sub == ServerWorld.MARCH_SUB_RETURN), 100), game.Log);
                ServerMarch back = game.Server.World.Marches.Find(m => m.Army == army);
                Assert.Equal(ServerWorld.ARMY_RETURNING, army.GetInt("MoveStatus"));
                Assert.Equal(new[] { army.GetInt("ReturnX"), army.GetInt("ReturnZ") }, back.To);
                Assert.NotEqual(outward.To, back.From);
                Assert.True(back.End < outward.End + (outward.End - outward.Times[0]));
                Assert.True(game.FramesUntil(() => marches.MineArmy.Count == 1 && marches.MineArmy[0].subMarchState == (SubMarchState)ServerWorld.MARCH_SUB_RETURN, 100));
                Assert.True(game.FramesUntil(() => MarchTests.AllHome(game), 2400));
                Assert.Equal(0, game.Server.World.BattlesComputing);
                Assert.True(game.FramesUntil(() => marches.MineArmy.Count == 0, 100));
            }
        }

        /// <summary>
        /// The Battle button of a free tile's menu sends an army there: on arrival the tile
        /// becomes the role's land, in the server's land records and the client's, and the army
        /// comes home.
        /// </summary>
        [Fact]
        public void AnArmySentOnAFreeTileOccupiesItAndComesHome()
        {
            ServerViewObj army = MarchTests.ArmyAtHome(game);
            ServerRole role = MarchTests.Role(game);
            int x = role.MainCityX + 3;
            int y = role.MainCityY + 3;
            while (game.Server.World.WorldLands().Exists(l => l.X == x && l.Y == y))
                x++;
            Assert.Null(game.Server.World.TileOwner(x, y));

            TileMenuTests.TapTile(x, y);
            Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Menu + "/UI/SubGo/btns").Contains("RedeployButton10"), 200), game.Tree(MarchTests.Menu));
            game.Click(MarchTests.Menu + "/UI/SubGo/btns/Button(Clone)");
            Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Chooser + "/UI/BigArmyList").Contains("Cell(Clone)"), 100), game.Tree("UICamera"));
            game.Click(MarchTests.Chooser + "/UI/BigArmyList/Cell(Clone)/Click");
            Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Sure).Contains("BtnSureChuZheng"), 100), game.Tree("UICamera"));
            game.Click(MarchTests.Sure + "/UI/SurePanel/BtnSureChuZheng");

            Assert.True(game.FramesUntil(() => game.Server.World.Marches.Exists(m => m.Army == army), 100), game.Log);
            Assert.Equal(new[] { x, y }, game.Server.World.Marches.Find(m => m.Army == army).To);
            Assert.True(game.FramesUntil(() => game.Server.World.WorldLands().Exists(l => l.Owner == role && l.X == x && l.Y == y), 2400), game.Log);
            Assert.True(game.FramesUntil(() => MarchTests.AllHome(game), 2400));
            Assert.Equal(0, game.Server.World.BattlesComputing);
            ClientNet.IGameRecord lands = Helper.Net.GetCurrentPlayer().GetRecord(ServerWorld.LAND_TABLE);
            Assert.True(game.FramesUntil(() => LandHeld(lands, x, y), 60));
        }

        /// <summary>The tile menu shows the text, the tile tapped again while it does not.</summary>
        private bool Tapped(int x, int y, string path, string text)
        {
            if (game.Tree(path).Contains(text))
                return true;
            if (!game.Tree("UICamera").Contains("RedeployPanel(Clone)"))
                TileMenuTests.TapTile(x, y);
            return false;
        }

        private static bool LandHeld(ClientNet.IGameRecord lands, int x, int y)
        {
            for (int row = 0; row < lands.GetRowCount(); row++)
            {
                if (lands.GetRow(row).GetShort(0) == x && lands.GetRow(row).GetShort(1) == y)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The garrison button of the role's own land sends an army to stand there on guard: the
        /// server holds it on the tile (army_pos_rec) and the strip shows it; its detail's Return
        /// calls it home from the tile.
        /// </summary>
        [Fact]
        public void AnArmyGarrisonedOnOwnLandIsCalledHomeFromTheStrip()
        {
            ServerViewObj army = MarchTests.ArmyAtHome(game);
            ServerRole role = MarchTests.Role(game);
            ServerWorld world = game.Server.World;
            int x = role.MainCityX - 3;
            int y = role.MainCityY + 3;
            while (world.WorldLands().Exists(l => l.X == x && l.Y == y && l.Owner != role))
                x--;
            world.OccupyTile(role, x, y);
            WorldMapManager.Instance.QueryRangInfo(x, y, true);
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)x, (ushort)y)?.Adscription == TileAds.GRID_BELONG_SELF, 200));

            // The map is moved to the tile, as a player scrolls to it.
            WorldMapManager.Instance.OnWorldMapGotoPos(x, y, true, false, 0, 0);
            string btns = MarchTests.Menu + "/UI/SubGo/btns";
            Assert.True(game.FramesUntil(() => Tapped(x, y, btns, "\"RedeployButton3\""), 300), game.Tree("UICamera"));
            int garrison = 0;
            while (!game.Tree(btns + "/Button(Clone)[" + garrison + "]").Contains("\"RedeployButton3\""))
                garrison++;
            game.Click(btns + "/Button(Clone)[" + garrison + "]");
            Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Chooser + "/UI/BigArmyList").Contains("Cell(Clone)"), 100), game.Tree("UICamera"));
            game.Click(MarchTests.Chooser + "/UI/BigArmyList/Cell(Clone)/Click");
            Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Sure).Contains("BtnSureChuZheng"), 100), game.Tree("UICamera"));
            game.Click(MarchTests.Sure + "/UI/SurePanel/BtnSureChuZheng");

            Assert.True(game.FramesUntil(() => world.StandingArmies(role).Contains(army.GetString("UniqueID")), 2400), game.Log);
            Assert.Empty(world.Marches);
            Assert.Equal((int)ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_DEFEND, army.GetInt("MoveStatus"));
            Assert.Equal(new[] { x, y }, new[] { army.GetInt("CurPosX"), army.GetInt("CurPosZ") });
            ArmyPosRecordService standing = API.DataService.Get<ArmyPosRecordService>();
            Assert.True(game.FramesUntil(() => standing.ArmyDatas.Exists(a => a.strArmyUID == army.GetString("UniqueID") && a.nPosX == x && a.nPosY == y), 100));

            Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Strip).Contains("Cell(Clone)"), 100), game.Tree(MarchTests.Strip));
            game.Click(MarchTests.Strip + "/Cell(Clone)/Button");
            Assert.True(game.FramesUntil(() => game.Tree(Detail).Contains("\"MainPanel_Return\""), 60), game.Tree(Detail));
            game.Click(Detail + "/Cell(Clone)/BackButton");

            Assert.True(game.FramesUntil(() => world.Marches.Exists(m => m.Army == army && m.Sub == ServerWorld.MARCH_SUB_RETURN), 100), game.Log);
            Assert.Equal(new[] { x, y }, world.Marches.Find(m => m.Army == army).From);
            Assert.DoesNotContain(army.GetString("UniqueID"), world.StandingArmies(role));
            Assert.True(game.FramesUntil(() => MarchTests.AllHome(game), 2400));
            Assert.True(game.FramesUntil(() => !standing.ArmyDatas.Exists(a => a.strArmyUID == army.GetString("UniqueID")), 100));
            Assert.DoesNotContain("RoleInfoPanel(Clone)", game.Tree("UICamera"));
        }
    }
}
