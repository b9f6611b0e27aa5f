using System.Collections.Generic;
using System.Globalization;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.Core.Helpers;
using Civilization.GameLogic;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.World
{
    /// <summary>
    /// The world tile's action menu: a tap on a tile opens it, with the tile's details the server
    /// holds.
    /// </summary>
    [Collection("Game")]
    public class TileMenuTests
    {
        private readonly RunningGame game;

        public TileMenuTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// Taps a map tile as a player does: the Player's tap at the tile's point on the screen,
        /// through the world camera, which the tile map reads from the mouse, once the view stands
        /// still.
        /// </summary>
        public static void TapTile(int x, int y)
        {
            TileMap map = WorldMapManager.Instance.TileMap;
            Vector3 point = -Vector3.one, last;
            RunningGame.Current.FramesUntil(() =>
            {
                last = point;
                point = map.GetCamera().WorldToScreenPoint(map.GetWorldPosByData(x, y));
                return point == last;
            }, 100);
            RunningGame.Current.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", point.x, point.y));
        }

        /// <summary>
        /// A tap on the role's main city opens the tile menu over it, which asks the server for the
        /// tile's details and shows the durability the server holds for the city, and its tips.
        /// </summary>
        [Fact]
        public void ATapOnTheOwnMainCityOpensItsMenuWithTheServersDetail()
        {
            WorldSceneTests.ToWorld(game);
            ServerWorld.WorldCity city = game.Server.World.WorldCities().Find(c => c.Owner.Name == RunningGame.RoleName && c.Main);
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)city.X, (ushort)city.Y) != null, 200));

            TapTile(city.X, city.Y);
            Assert.True(game.FramesUntil(() => game.Tree(Menu).Contains("[slider 1 of 0..1]"), 200), game.Tree(Menu));
            TileDetailInfo detail = Helper.worldTileCache.GetTileDetailInfo((ushort)city.X, (ushort)city.Y, false);
            Assert.Equal(city.Owner.Name, detail.strOwnerName);
            Assert.Equal(new IntVector2(city.X, city.Y), WorldMapManager.Instance.CurClickCoord);
            // The tips list the land's battle-loss line (PreLose, by terrain) in their rows' styles (RedeployTips).
            Assert.True(game.FramesUntil(() => game.Tree(Menu + "/UI/SubGo/Tips").Contains("text \"PreLose5\""), 30), game.Tree(Menu + "/UI/SubGo/Tips"));
            Assert.DoesNotContain("RedeployTipsHas Exist", game.Log);

            API.UIService.Close<RedeployPanelService>();
            Assert.DoesNotContain("RedeployPanel(Clone)", game.Tree("UICamera"));
        }

        /// <summary>
        /// The menu's bookmark button on the main city (a click over the city's tile that does not
        /// tap the tile again), a remark typed and confirmed: the server holds the bookmark and the
        /// HUD's bookmark list lists it.
        /// </summary>
        [Fact]
        public void ABookmarkSavedFromTheMenuIsHeldByTheServerAndListed()
        {
            WorldSceneTests.ToWorld(game);
            ServerWorld.WorldCity city = game.Server.World.WorldCities().Find(c => c.Owner.Name == RunningGame.RoleName && c.Main);
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)city.X, (ushort)city.Y) != null, 200));
            List<VarStore> marks = city.Owner.Tables[RecordNameDefine.RECORDNAME_COLLECTPOS].Rows;
            Assert.False(API.DataService.Get<CollectPosService>().Contains(city.X, city.Y));
            int before = marks.Count;

            TapTile(city.X, city.Y);
            Assert.True(game.FramesUntil(() => game.Tree(Menu).Contains("BtnCollect"), 100), game.Tree("UICamera"));
            // The menu stands over its tile from its first frames; the click on its button there
            // does not tap the tile again.
            game.Frames(2);
            game.Run("click " + Menu + "/UI/SubGo/BtnCollect");
            game.Frames(1);
            Assert.False(API.UIService.StateRunning<RedeployPanelService>());
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("CollectPosSubPanel(Clone)"), 100), game.Tree("UICamera"));
            game.Run("type UICamera/CollectPosSubPanel(Clone)/Notice/InputField home");
            game.Run("click UICamera/CollectPosSubPanel(Clone)/BtnEnsure");

            Assert.True(game.FramesUntil(() => API.DataService.Get<CollectPosService>().Contains(city.X, city.Y), 100));
            Assert.Equal(before + 1, marks.Count);
            VarStore mark = marks[marks.Count - 1];
            Assert.Equal(new[] { city.X, city.Y }, new[] { mark.GetInt(0), mark.GetInt(1) });
            Assert.Equal("home", mark.GetWideStr(3));
            Assert.DoesNotContain("CollectPosSubPanel(Clone)", game.Tree("UICamera"));

            game.Run("click UICamera/MainPanel(Clone)/RightTopPart/worldnode/CollectButton");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/CollectPosPanel(Clone)").Contains("\"home\""), 100), game.Tree("UICamera"));
            game.Run("click UICamera/CollectPosPanel(Clone)/UIFrame/btnClose");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("CollectPosPanel(Clone)"), 50));
        }

        /// <summary>
        /// The save-point rules: a tile bookmarked twice keeps one bookmark; a delete naming the
        /// row of another tile deletes nothing; a delete of the row and its tile deletes it, on the
        /// server and in the client's list.
        /// </summary>
        [Fact]
        public void ASavePointIsKeptOnceAndDeletedOnlyByItsRowAndTile()
        {
            WorldSceneTests.ToWorld(game);
            ServerRole role = game.Server.World.FindAccount(RunningGame.Account).Roles[0];
            List<VarStore> marks = role.Tables[RecordNameDefine.RECORDNAME_COLLECTPOS].Rows;
            CollectPosService service = API.DataService.Get<CollectPosService>();
            int x = 7, y = 9;
            Assert.False(service.Contains(x, y));
            int before = marks.Count;

            SavePoint(ServerWorld.SAVE_POINT_ADD, x, y, "a", "b");
            SavePoint(ServerWorld.SAVE_POINT_ADD, x, y, "a", "b");
            Assert.True(game.FramesUntil(() => service.Contains(x, y), 50));
            game.Frames(10);
            Assert.Equal(before + 1, marks.Count);
            Assert.Equal(before + 1, service.Datas.Count);

            int row = service.GetIndex(x, y);
            SavePoint(ServerWorld.SAVE_POINT_DELETE, row, x + 1, y);
            game.Frames(10);
            Assert.True(service.Contains(x, y));
            Assert.Equal(before + 1, marks.Count);

            SavePoint(ServerWorld.SAVE_POINT_DELETE, row, x, y);
            Assert.True(game.FramesUntil(() => !service.Contains(x, y), 50));
            Assert.Equal(before, marks.Count);
        }

        private static void SavePoint(int op, params object[] values)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(op);
            foreach (object value in values)
            {
                if (value is int)
                    args.AddInt((int)value);
                else
                    args.AddWideStr((string)value);
            }
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_REGION, args);
        }

        private const string Menu = "UICamera/RedeployPanel(Clone)";
    }
}
