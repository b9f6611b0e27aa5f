using System;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Tests.March;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using Civilization.Tests.World;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Alliance
{
    /// <summary>
    /// Alliance buildings on the world map: put up from the tile menu's build button through the
    /// building list, its detail panel and the name it is given, and seen on the map.
    /// </summary>
    [Collection("Game")]
    public class AllianceBuildTests : System.IDisposable
    {
        private const string Menu = "UICamera/RedeployPanel(Clone)/UI/SubGo/btns";
        private const string List = "UICamera/AllianceBuildPanel(Clone)";
        private const string Detail = "UICamera/AllianceBuildUPanel(Clone)";
        private const string Fort = "UICamera/AllianceFortMain(Clone)";
        private const string Cities = "UICamera/AllianceCityPanel(Clone)";
        private const string Transport = "UICamera/AllianceTransportPanel(Clone)";
        private const string Log = "UICamera/AllianceBuildLogPanel(Clone)";
        private const string Entrance = "UICamera/AllianceFortEntrancePanel(Clone)";
        private readonly RunningGame game;

        public AllianceBuildTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>An alliance that a failed test left the role in stands in no later test's way.</summary>
        public void Dispose()
        {
            AllianceHomeTests.Leave(game);
        }

        /// <summary>A free tile of the main city's area whose 3 x 3 block nothing takes, dy rows from it.</summary>
        internal static IntVector2 FreeBlock(RunningGame game, int dy)
        {
            IntVector2 city = API.Role.MainCityPos;
            int x = city.x;
            while (!Free(game, x, city.y + dy))
                x += 3;
            return new IntVector2(x, city.y + dy);
        }

        private static bool Free(RunningGame game, int x, int y)
        {
            ServerWorld world = game.Server.World;
            for (int i = x - 1; i <= x + 1; i++)
                for (int j = y - 1; j <= y + 1; j++)
                    if (world.TileOwner(i, j) != null || world.WorldLands().Exists(l => l.X == i && l.Y == j) || world.PersonalBuilds().Exists(b => b.X == i && b.Y == j)
                        || world.AllianceBuilds().Exists(b => Math.Abs(b.X - i) <= 1 && Math.Abs(b.Y - j) <= 1))
                        return false;
            return true;
        }

        /// <summary>
        /// The role's alliance puts up a fort on a free block dy rows from the main city, with the
        /// map moved there as the role looks at the place; the map shows it once built.
        /// </summary>
        internal static IntVector2 FortAt(RunningGame game, int dy)
        {
            IntVector2 tile = FreeBlock(game, dy);
            WorldMapManager.Instance.OnWorldMapGotoPos(tile.x, tile.y);
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)tile.x, (ushort)tile.y) != null, 200));
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_FORT, Build(121, tile.x, tile.y));
            Assert.True(game.FramesUntil(() => game.Server.World.AllianceBuildAt(tile.x, tile.y) != null, 100));
            WorldMapManager.Instance.QueryRangInfo(tile.x, tile.y, true);
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)tile.x, (ushort)tile.y)?.Level == 1, 200));
            return tile;
        }

        /// <summary>Taps the tile and clicks the menu's button of the style, once it shows.</summary>
        internal static void MenuButton(RunningGame game, IntVector2 tile, int style)
        {
            WorldMapManager.Instance.OnWorldMapGotoPos(tile.x, tile.y);
            game.Frames(10);
            TapMenuButton(game, tile, style);
        }

        /// <summary>Taps the tile where the map stands and clicks the menu's button of the style, once it shows.</summary>
        private static void TapMenuButton(RunningGame game, IntVector2 tile, int style)
        {
            TileMenuTests.TapTile(tile.x, tile.y);
            string text = "\"RedeployButton" + style + "\"";
            Assert.True(game.FramesUntil(() => game.Tree(Menu).Contains(text), 100), game.Tree(Menu));
            string[] buttons = game.Tree(Menu).Split("Button(Clone)");
            game.Click(Menu + "/Button(Clone)[" + (Array.FindIndex(buttons, b => b.Contains(text)) - 1) + "]");
        }

        [Fact]
        public void TheLeaderPutsUpAFortFromTheTileMenuAndTheMapShowsIt()
        {
            WorldSceneTests.ToWorld(game);
            // Forts go up in an area of the role or its alliance, which the map reads from the cities
            // standing in it: the rival, whose city may stand in the role's start area, joins too.
            using OtherPlayer rival = new OtherPlayer(game.Server, MarchTests.RivalAccount, MarchTests.RivalName);
            ServerAlliance alliance = AllianceHomeTests.FoundWith(game, "Masons", rival);
            IntVector2 tile = FreeBlock(game, -6);
            // The view's request, 6 rows off the tile, covers the block its build button reads.
            WorldMapManager.Instance.OnWorldMapGotoPos(tile.x, tile.y + 6);
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)(tile.x + 1), (ushort)(tile.y - 1)) != null, 100));

            // The tile menu's build button, the list's fort, its build button and the name offered.
            MenuButton(game, tile, 1);
            Assert.True(game.FramesUntil(() => game.Tree(List + "/UI/ShowList/ScrollRect").Contains("Cell(Clone)"), 60), game.Tree("UICamera"));
            game.Click(List + "/UI/ShowList/ScrollRect/Cell(Clone)[0]/BG");
            Assert.True(game.FramesUntil(() => AllianceHomeTests.Open(Detail), 60), game.Tree("UICamera"));
            // Its conditions: a fort of the few this alliance level allows, and the right to build.
            string conditions = game.Tree(Detail + "/CanLevel");
            Assert.Contains("Text \"PersonBuilding03\"", conditions);
            Assert.Contains("Text \"AllianceBuildPanel7\"", conditions);
            Assert.Contains("BuildBtn [button]", conditions);
            Assert.DoesNotContain("FileName=LevelConfig", game.Log);
            game.Click(Detail + "/CanLevel/BuildBtn");
            game.Click(Detail + "/Sure/Sure");
            Assert.True(game.FramesUntil(() => game.Server.World.AllianceBuildAt(tile.x, tile.y) != null, 100), game.Tree("UICamera"));
            ServerAllianceBuild build = game.Server.World.AllianceBuildAt(tile.x, tile.y);
            Assert.Equal(121, build.Type);
            Assert.Same(alliance, build.Alliance);
            Assert.False(AllianceHomeTests.Open(List) || AllianceHomeTests.Open(Detail));

            // The map shows the fort as the alliance's, built: a tap opens its own menu, whose details
            // hold its log, the building of it.
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)tile.x, (ushort)tile.y) != null, 100));
            Assert.Equal("Masons", WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)tile.x, (ushort)tile.y).AllianceName);
            TapMenuButton(game, tile, 18);
            Assert.True(game.FramesUntil(() => AllianceHomeTests.Open(Fort), 60), game.Tree("UICamera"));
            game.Click(Fort + "/BtnLog");
            Assert.True(game.FramesUntil(() => game.Tree(Log).Contains("AllianceFortInfoPanel6"), 100), game.Tree("UICamera"));
            game.Click(Log + "/UIFrame/btnClose");
            game.Click(Fort + "/UIFrame/btnClose");
            Assert.False(AllianceHomeTests.Open(Fort) || AllianceHomeTests.Open(Log));

            // The fort's own view, titled with its name, and back to the HUD.
            MenuButton(game, tile, 7);
            Assert.True(game.FramesUntil(() => game.Tree(Entrance + "/Frame").Contains("AllianceBuild121\""), 60), game.Tree("UICamera"));
            game.Click(Entrance + "/UI/btnClose");
            Assert.True(game.FramesUntil(() => !AllianceHomeTests.Open(Entrance) && AllianceHomeTests.Open("UICamera/MainPanel(Clone)"), 60), game.Tree("UICamera"));

            // The alliance's cities, from its home, list the fort.
            Social.Hud.Click(game, AllianceHomeTests.Button);
            Assert.True(game.FramesUntil(() => AllianceHomeTests.Open(AllianceHomeTests.Home) && API.UIService.Get<AlliancePanelService>().CityList.Count == 1, 100), game.Tree("UICamera"));
            AllianceHomeTests.OpenFromHome(game, "BtnDomain");
            Assert.True(game.FramesUntil(() => game.Tree(Cities + "/CityList/Scroll").Contains("AllianceBuild121"), 100), game.Tree("UICamera"));
            game.Click(Cities + "/UIFrame/btnClose");
            game.Click(AllianceHomeTests.Home + "/UIFrame/btnClose");
            Assert.False(AllianceHomeTests.Open(Cities) || AllianceHomeTests.Open(AllianceHomeTests.Home));

            // Taken down from its menu.
            MenuButton(game, tile, 21);
            Assert.True(game.FramesUntil(() => AllianceHomeTests.Open(AllianceHomeTests.Message + "/hideNode/Bg/Yes"), 60), game.Tree("UICamera"));
            game.Click(AllianceHomeTests.Message + "/hideNode/Bg/Yes");
            Assert.True(game.FramesUntil(() => game.Server.World.AllianceBuildAt(tile.x, tile.y) == null, 100));
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)tile.x, (ushort)tile.y) == null, 100));
            AllianceHomeTests.Dismiss(game);
        }

        internal static VarStore Build(int type, int x, int y)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(0);
            args.AddWideStr("Outpost");
            args.AddInt(type);
            args.AddInt(x);
            args.AddInt(y);
            return args;
        }

        /// <summary>
        /// A member without the right to build or take down puts up or takes down nothing; nor
        /// does the leader on a block a city takes, with a type out of the alliance band, or
        /// beyond the three forts of an alliance of level 1.
        /// </summary>
        [Fact]
        public void NoBuildingGoesUpWithoutTheRightOrOnATakenBlock()
        {
            WorldSceneTests.ToWorld(game);
            using (OtherPlayer member = new OtherPlayer(game.Server, "build-member", "BuildMember"))
            {
                AllianceHomeTests.FoundWith(game, "Quarry", member);
                ServerWorld world = game.Server.World;
                IntVector2 tile = FreeBlock(game, -9);
                WorldMapManager.Instance.OnWorldMapGotoPos(tile.x, tile.y);
                Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)tile.x, (ushort)tile.y) != null, 200));
                member.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_FORT, Build(121, tile.x, tile.y));
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_FORT, Build(121, API.Role.MainCityPos.x + 1, API.Role.MainCityPos.y));
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_FORT, Build(150, tile.x, tile.y));
                game.Frames(20);
                Assert.Empty(world.AllianceBuilds());

                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_FORT, Build(121, tile.x, tile.y));
                Assert.True(game.FramesUntil(() => world.AllianceBuildAt(tile.x, tile.y) != null, 100));
                VarStore down = VarStore.CreateVarStore();
                down.AddInt(1);
                down.AddInt(tile.x);
                down.AddInt(tile.y);
                member.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_FORT, down);
                game.Frames(20);
                Assert.NotNull(world.AllianceBuildAt(tile.x, tile.y));

                // Two more forts go up, a fourth does not.
                for (int i = 0; i < 3; i++)
                {
                    IntVector2 next = FreeBlock(game, -9);
                    Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_FORT, Build(121, next.x, next.y));
                    // Each fort stands before the next free block is looked for.
                    if (i < 2)
                        Assert.True(game.FramesUntil(() => world.AllianceBuildAt(next.x, next.y) != null, 100));
                    else
                        game.Frames(20);
                }
                Assert.Equal(3, world.AllianceBuilds().Count);
                AllianceHomeTests.Dismiss(game);
                Assert.Empty(world.AllianceBuilds());
            }
        }

        /// <summary>
        /// The fort's transport button sends an army with what the role chose to carry: the fort
        /// holds it and its log tells of it, and it pays for the fort's next level, which nothing
        /// held could not.
        /// </summary>
        [Fact]
        public void AMemberCarriesCropIntoTheFortThatPaysForItsNextLevel()
        {
            ServerViewObj army = MarchTests.ArmyAtHome(game);
            ServerWorld world = game.Server.World;
            AllianceHomeTests.FoundWith(game, "Carters", null);
            IntVector2 tile = FortAt(game, 9);
            // Nothing held yet to pay for a level: the fort's details list the cost unmet and hold
            // the upgrade back.
            MenuButton(game, tile, 18);
            Assert.True(game.FramesUntil(() => AllianceHomeTests.Open(Fort + "/BtnUpgrade"), 100), game.Tree("UICamera"));
            // The details list only what the fort panel has heard the fort holds (216/2), an answer of its own.
            System.Collections.ICollection heard = (System.Collections.ICollection)typeof(AllianceFortMainPanelService)
                .GetField("mResDic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(API.UIService.Get<AllianceFortMainPanelService>());
            Assert.True(game.FramesUntil(() => heard.Count > 0, 100));
            game.Click(Fort + "/BtnUpgrade");
            Assert.True(game.FramesUntil(() => AllianceHomeTests.Open(Detail + "/CanLevel/UpgradeBtn"), 100), game.Tree("UICamera"));
            Assert.Contains("Text \"100/<color=#FF0000>0</color>UIResNotEnough\"", game.Tree(Detail + "/CanLevel/LoopScrollRect"));
            Assert.Contains("UpgradeBtn [button disabled]", game.Tree(Detail + "/CanLevel"));
            game.Click(Detail + "/CanLevel/UpgradeBtn");
            game.Frames(20);
            Assert.Equal(1, world.AllianceBuildAt(tile.x, tile.y).Level);
            game.Click(Detail + "/BackGround/Close");
            game.Click(Fort + "/UIFrame/btnClose");

            MenuButton(game, tile, 4);
            Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Chooser + "/UI/BigArmyList").Contains("Cell(Clone)"), 100), game.Tree("UICamera"));
            game.Click(MarchTests.Chooser + "/UI/BigArmyList/Cell(Clone)/Click");
            Assert.True(game.FramesUntil(() => AllianceHomeTests.Open(Transport + "/BtnSure"), 100), game.Tree("UICamera"));
            // A row takes what is typed once the army's load and the fort's room have come, each in its own answer.
            Assert.True(game.FramesUntil(() => game.Tree(Transport + "/Res/1/SliderTroops").Contains("0.." + world.TransportLimit(army) + "]"), 100), game.Tree(Transport));
            game.Run("type " + Transport + "/Res/1/InputField 100");
            game.Click(Transport + "/BtnSure");
            Assert.True(game.FramesUntil(() => world.Marches.Exists(m => m.Army == army), 100), game.Log);
            Assert.Equal(new System.Collections.Generic.List<long> { 1, 100 }, world.Marches.Find(m => m.Army == army).Cargo);
            // Nine tiles there and back at a tile a second, however fast the frames run.
            Assert.True(game.FramesUntil(() => MarchTests.AllHome(game), 6000));
            ServerAllianceBuild fort = world.AllianceBuildAt(tile.x, tile.y);
            Assert.Equal(100, fort.Held[1]);

            MenuButton(game, tile, 18);
            Assert.True(game.FramesUntil(() => AllianceHomeTests.Open(Fort + "/BtnLog"), 100), game.Tree("UICamera"));
            game.Click(Fort + "/BtnLog");
            Assert.True(game.FramesUntil(() => game.Tree(Log).Contains("AllianceFortInfoPanel2"), 100), game.Tree("UICamera"));
            game.Click(Log + "/UIFrame/btnClose");

            // The crop pays for the fort's next level, from its details' upgrade button.
            game.Click(Fort + "/BtnUpgrade");
            Assert.True(game.FramesUntil(() => AllianceHomeTests.Open(Detail + "/CanLevel/UpgradeBtn"), 100), game.Tree("UICamera"));
            Assert.Contains("Text \"100/100\"", game.Tree(Detail + "/CanLevel/LoopScrollRect"));
            game.Click(Detail + "/CanLevel/UpgradeBtn");
            Assert.True(game.FramesUntil(() => fort.Level == 2, 100));
            Assert.Equal(0, fort.Held[1]);
            game.Click(Fort + "/UIFrame/btnClose");
            AllianceHomeTests.Dismiss(game);
            Army.FortGarrisonTests.Disband(game, army);
        }
    }
}
