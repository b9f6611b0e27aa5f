using System.Linq;
using Civilization.GameLogic;
using Civilization.GameLogic.Scene.World;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using Civilization.Tests.World;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.WorldMap
{
    /// <summary>
    /// Finding places on the world map and telling others of them: the own cities' list that the
    /// map goes to, and a tile shared to the world chat.
    /// </summary>
    [Collection("Game")]
    public class FindAndShareTests
    {
        private const string Hud = "UICamera/MainPanel(Clone)/RightTopPart/worldnode/";
        private readonly RunningGame game;

        public FindAndShareTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>The HUD's own cities list goes to the city tapped and closes.</summary>
        [Fact]
        public void TheOwnCitiesListGoesToTheCity()
        {
            WorldSceneTests.ToWorld(game);
            WorldMapManager.Instance.OnWorldMapGotoPos(100, 100);
            game.Click(Hud + "GotoCityButton");
            string cell = "UICamera/LocalPostionPanel(Clone)/CityList/Scroll/Cell(Clone)[0]";
            string name = game.Server.World.WorldCities().Find(c => c.Owner.Name == RunningGame.RoleName && c.Main).Name;
            Assert.Contains("\"" + name + "\"", game.Tree(cell));

            game.Click(cell + "/Button");
            Assert.Equal(API.Role.MainCityPos, WorldMapManager.Instance.CurDataCoord);
            Assert.DoesNotContain("LocalPostionPanel(Clone)", game.Tree("UICamera"));
        }

        /// <summary>
        /// The tile menu's share button sends the tile's position to the world chat (one of the
        /// role's free world lines of the day).
        /// </summary>
        [Fact]
        public void AMainCitySharedToTheWorldChatNamesItsTile()
        {
            WorldSceneTests.ToWorld(game);
            GameChat.Ready(game);
            ServerWorld.WorldCity city = game.Server.World.WorldCities().Find(c => c.Owner.Name == RunningGame.RoleName && c.Main);
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)city.X, (ushort)city.Y) != null, 200));
            int lines = game.Server.Chat.RoomLines(1).Count();
            // A new day: the role's free world lines are all to come.
            game.Server.World.FindRole(RunningGame.RoleName).SetProp("WorldChatCount", Civilization.Core.Var.VAR_TYPE.VAR_TYPE_INT, 0);

            TileMenuTests.TapTile(city.X, city.Y);
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/RedeployPanel(Clone)").Contains("BtnShare"), 100));
            game.Click("UICamera/RedeployPanel(Clone)/UI/SubGo/BtnShare");
            // The world channel's share comes after the alliance's, which a member of one has first.
            int world = string.IsNullOrEmpty(API.Role.GuildName) ? 0 : 1;
            game.Click("UICamera/SharePosSubPanel(Clone)/Frame/BtnList/LoopVerticalScrollRect/Cell(Clone)[" + world + "]/Button");

            Assert.True(game.FramesUntil(() => game.Server.Chat.RoomLines(1).Count() > lines, 100));
            string line = game.Server.Chat.RoomLines(1).Last().Value;
            Assert.Contains("SharePosition_", line);
            Assert.Contains(city.X + "," + city.Y, line);
        }
    }
}
