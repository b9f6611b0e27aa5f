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
    /// The tile menu over tiles that are not the role's own: another role's city and a resource
    /// tile of the map's data.
    /// </summary>
    [Collection("Game")]
    public class OtherTilesMenuTests
    {
        private const string Menu = "UICamera/RedeployPanel(Clone)/UI/SubGo/";
        private readonly RunningGame game;

        public OtherTilesMenuTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// Another role's city offers the attack and none of the own city's actions, with its
        /// owner's name from the server; a field names its block and offers attack and search.
        /// </summary>
        [Fact]
        public void AnotherRolesCityAndAFieldOfferTheirOwnActions()
        {
            WorldSceneTests.ToWorld(game);
            using (OtherPlayer other = new OtherPlayer(game.Server, "menu-beta", "MenuBeta"))
            {
                VarStore born = VarStore.CreateVarStore();
                born.AddInt(1);
                born.AddInt(game.Server.World.Provinces[0].Id);
                other.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_CREATE_ROLE, born);
                other.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_CREATE_ROLE);
                ServerWorld.WorldCity city = game.Server.World.WorldCities().Find(c => c.Owner.Name == "MenuBeta");
                WorldMapManager.Instance.OnWorldMapGotoPos(city.X, city.Y);
                Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)city.X, (ushort)city.Y) != null, 200));

                TileMenuTests.TapTile(city.X, city.Y);
                Assert.True(game.FramesUntil(() => game.Tree(Menu + "btns").Contains("\"RedeployButton10\""), 100), game.Tree(Menu));
                Assert.DoesNotContain("\"RedeployButton3\"", game.Tree(Menu + "btns"));
                // The tile may hold an earlier answer of a city gone from it until the tap's query is answered.
                Assert.True(game.FramesUntil(() => Helper.worldTileCache.GetTileDetailInfo((ushort)city.X, (ushort)city.Y, false)?.strOwnerName == "MenuBeta", 100));

                // The first field of area 1's rows of resources (src/Resources/MapData) that no
                // earlier test's city or land holds.
                int fx = 232;
                while (game.Server.World.TileOwner(fx, 190) != null || game.Server.World.WorldLands().Exists(l => l.X == fx && l.Y == 190))
                    fx++;
                // The city's menu closed and the map moved to the field, as a player scrolls to it.
                API.UIService.Close<RedeployPanelService>();
                WorldMapManager.Instance.OnWorldMapGotoPos(fx, 190);
                game.Frames(10);
                TileMenuTests.TapTile(fx, 190);
                Assert.True(game.FramesUntil(() => game.Tree(Menu + "Title").Contains("\"ResField UIUnLockRegion007\""), 200), game.Tree(Menu));
                string buttons = game.Tree(Menu + "btns");
                Assert.Contains("\"RedeployButton10\"", buttons);
                Assert.Contains("\"RedeployButton59\"", buttons);
                API.UIService.Close<RedeployPanelService>();
            }
        }
    }
}
