using Civilization.GameLogic;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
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
                game.Frames(40);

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
                Assert.True(game.FramesUntil(() => MarchTests.AllHome(game), 900));
                Assert.Equal(0, game.Server.World.BattlesComputing);
                Assert.True(game.FramesUntil(() => marches.MineArmy.Count == 0, 100));
            }
        }
    }
}
