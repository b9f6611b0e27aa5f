using System;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using Civilization.Tests.World;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.WorldMap
{
    /// <summary>
    /// Personal buildings on the role's lands: built from the tile menu's new-building button
    /// through the building list and its build button, raised a level and taken down from the
    /// building's own menu, and seen by other roles; none on a tile the role does not hold.
    /// </summary>
    [Collection("Game")]
    public class PersonalBuildTests
    {
        private const string Menu = "UICamera/RedeployPanel(Clone)/UI/SubGo/btns";
        private readonly RunningGame game;

        public PersonalBuildTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>In the world, out of the peace era (whose lands take no buildings).</summary>
        private ServerRole ToWorldAtWar()
        {
            WorldSceneTests.ToWorld(game);
            WorldTrendDataService trend = API.DataService.Get<WorldTrendDataService>();
            if (trend.InPeaceWorld())
                game.Server.World.AdvanceEra();
            Assert.True(game.FramesUntil(() => !trend.InPeaceWorld(), 100));
            return game.Server.World.FindRole(RunningGame.RoleName);
        }

        /// <summary>A free tile of the main city's area, three rows under it and its neighbours.</summary>
        private IntVector2 FreeLand(int dy)
        {
            IntVector2 city = API.Role.MainCityPos;
            int x = city.x;
            while (game.Server.World.TileOwner(x, city.y + dy) != null || game.Server.World.WorldLands().Exists(l => l.X == x && l.Y == city.y + dy))
                x += 3;
            return new IntVector2(x, city.y + dy);
        }

        /// <summary>Taps the tile once its menu can show the building, and clicks the button of the style.</summary>
        private void MenuButton(IntVector2 tile, int style)
        {
            TileMenuTests.TapTile(tile.x, tile.y);
            string text = "\"RedeployButton" + style + "\"";
            Assert.True(game.FramesUntil(() => game.Tree(Menu).Contains(text), 100), game.Tree(Menu));
            string[] buttons = game.Tree(Menu).Split("Button(Clone)");
            int index = Array.FindIndex(buttons, b => b.Contains(text)) - 1;
            game.Click(Menu + "/Button(Clone)[" + index + "]");
        }

        private ServerWorld.WorldPersonalBuild BuildAt(IntVector2 tile)
        {
            return game.Server.World.PersonalBuilds().Find(b => b.X == tile.x && b.Y == tile.y);
        }

        [Fact]
        public void ABuildingIsBuiltRaisedAndTakenDownOnTheRolesLand()
        {
            ServerRole role = ToWorldAtWar();
            IntVector2 land = FreeLand(5);
            Assert.True(game.Server.World.OccupyTile(role, land.x, land.y));
            WorldMapManager.Instance.OnWorldMapGotoPos(land.x, land.y);
            Assert.True(game.FramesUntil(() => Helper.worldTileCache != null && WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)land.x, (ushort)land.y) != null
                && WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)land.x, (ushort)land.y).Adscription == TileAds.GRID_BELONG_SELF, 100));

            // The new-building button, the list's first building and its build button.
            MenuButton(land, 50);
            string list = "UICamera/PersonalBuildPanel(Clone)/UI/ShowList/ScrollRect";
            Assert.True(game.FramesUntil(() => game.Tree(list).Contains("Cell(Clone)"), 50), game.Tree("UICamera/PersonalBuildPanel(Clone)"));
            game.Click(list + "/Cell(Clone)[0]/BG");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("PersonalBuildUPanel(Clone)"), 50), game.Tree("UICamera"));
            // Its conditions count the role's buildings of the kind against BuildCount's cap.
            Assert.Contains("PersonBuilding03", game.Tree("UICamera/PersonalBuildUPanel(Clone)"));
            Assert.DoesNotContain("FileName=BuildCount", game.Log);
            game.Click("UICamera/PersonalBuildUPanel(Clone)/CanLevel/BuildBtn");
            Assert.True(game.FramesUntil(() => BuildAt(land) != null, 100));
            Assert.Equal(150, BuildAt(land).Type);
            Assert.True(game.FramesUntil(() => API.DataService.Get<PersonalBuildDataService>().GetPersonalData(land.x, land.y) != null, 100));
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)land.x, (ushort)land.y) != null, 100));
            Assert.Equal(WorldBuildInfo.eCitySort.PersonalBuild, WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)land.x, (ushort)land.y).CitySort);
            // Another role looking at the range sees the building and its owner.
            using (OtherPlayer other = new OtherPlayer(game.Server, "build-beta", "BuildBeta"))
            {
                VarStore query = VarStore.CreateVarStore();
                query.AddInt(PersonalBuildDataService.CS_QUERY_OTHER_BUILD_INFO);
                query.AddInt(land.x);
                query.AddInt(land.y);
                query.AddInt(10);
                query.AddInt(10);
                other.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_PERSONAL_BUILDING, query);
                VarStore seen = other.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_PERSONAL_BUILDING);
                Assert.Equal(PersonalBuildDataService.SC_QUERY_OTHER_BUILD_INFO, seen.GetInt(2));
                Assert.Equal(1, seen.GetInt(3));
                Assert.Equal(150, seen.GetInt(5));
                Assert.Equal(RunningGame.RoleName, seen.GetWideStr(10));
            }

            // The building's own menu: its details' upgrade button, then its take-down button.
            MenuButton(land, 54);
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("PersonalBuildUPanel(Clone)"), 50), game.Tree("UICamera"));
            game.Click("UICamera/PersonalBuildUPanel(Clone)/CanLevel/UpgradeBtn");
            Assert.True(game.FramesUntil(() => BuildAt(land).Level == 2, 100));
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)land.x, (ushort)land.y).Level == 2, 100));

            MenuButton(land, 53);
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/MessagePanel(Clone)").Contains("Yes"), 50), game.Tree("UICamera"));
            game.Click("UICamera/MessagePanel(Clone)/hideNode/Bg/Yes");
            Assert.True(game.FramesUntil(() => BuildAt(land) == null, 100));
            Assert.True(game.FramesUntil(() => API.DataService.Get<PersonalBuildDataService>().GetPersonalData(land.x, land.y) == null, 100));
        }

        /// <summary>
        /// A building asked for on a tile the role does not hold, or a second one on a land that
        /// has one, is refused.
        /// </summary>
        [Fact]
        public void NoBuildingGoesOnATileTheRoleDoesNotHold()
        {
            ServerRole role = ToWorldAtWar();
            IntVector2 free = FreeLand(7);
            Build(free, 150);
            IntVector2 land = FreeLand(9);
            Assert.True(game.Server.World.OccupyTile(role, land.x, land.y));
            Build(land, 150);
            Assert.True(game.FramesUntil(() => BuildAt(land) != null, 100));
            Build(land, 151);
            game.Frames(20);
            Assert.Null(BuildAt(free));
            Assert.Equal(150, BuildAt(land).Type);
            Assert.Single(game.Server.World.PersonalBuilds().FindAll(b => b.X == land.x && b.Y == land.y));
            Send(PersonalBuildDataService.CS_PSBUILDING_DISTORY, land);
            Assert.True(game.FramesUntil(() => BuildAt(land) == null, 100));
        }

        private static void Build(IntVector2 tile, int type)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(PersonalBuildDataService.CS_PSBUILDING_BUILD);
            args.AddInt(tile.x);
            args.AddInt(tile.y);
            args.AddWideStr("PersonalBuild" + type);
            args.AddInt(type);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PERSONAL_BUILDING, args);
        }

        private static void Send(int op, IntVector2 tile)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(op);
            args.AddInt(tile.x);
            args.AddInt(tile.y);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PERSONAL_BUILDING, args);
        }
    }
}
