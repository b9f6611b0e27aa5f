using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.March
{
    /// <summary>
    /// The attack alert: another role's army marching on the role's main city is shown on the
    /// HUD's march strip as an enemy (red, with its count) and raises the role's alert, until it
    /// has arrived.
    /// </summary>
    [Collection("Game")]
    public class MarchAlertTests
    {
        private readonly RunningGame game;

        public MarchAlertTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void AnEnemyMarchOnTheCityIsShownOnTheStripAndRaisesTheAlert()
        {
            MarchTests.ArmyAtHome(game);
            ServerRole role = MarchTests.Role(game);
            using (OtherPlayer rival = new OtherPlayer(game.Server, MarchTests.RivalAccount, MarchTests.RivalName))
            {
                ServerWorld.WorldCity from = MarchTests.RivalCity(game, rival);
                ServerWorld world = game.Server.World;
                ServerViewObj army = world.ArmiesOf(from.Owner).Armies[0];
                if (army.GetString("ChiefUID").Length == 0)
                {
                    VarStore add = VarStore.CreateVarStore();
                    add.AddInt(1);
                    add.AddString(from.Uid);
                    add.AddString(army.GetString("UniqueID"));
                    add.AddInt(1);
                    add.AddString(world.HeroesOf(from.Owner).Heroes[0].GetString("UniqueID"));
                    rival.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, add);
                    Assert.True(game.FramesUntil(() => army.GetString("ChiefUID").Length > 0, 100));
                }
                VarStore march = VarStore.CreateVarStore();
                march.AddInt(WorldSceneService.CS_SUB_MSG_MARCH);
                march.AddString(army.GetString("UniqueID"));
                march.AddInt(0);
                march.AddInt(1);
                march.AddInt(4);
                march.AddInt(from.X);
                march.AddInt(from.Y);
                march.AddInt(role.MainCityX);
                march.AddInt(role.MainCityY);
                rival.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, march);

                Assert.True(game.FramesUntil(() => world.Marches.Exists(m => m.Army == army), 100), game.Log);
                Assert.True(game.FramesUntil(() => API.Role.AlertFlag, 100));
                // The cell shows the march's army by its chief with the count of enemy marches on the tile.
                Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Strip).Contains("×1\""), 100), game.Tree(MarchTests.Strip));
                Assert.Equal(MarchInfo.Relation.REL_TYPE_ALERT_ENEMY, API.DataService.Get<MarchingRecordService>().OtherArmy[0].relation);
                Assert.Single(world.Marches);

                // It arrives and fights at the city: the alert falls and the strip empties.
                Assert.True(game.FramesUntil(() => !world.Marches.Exists(m => m.Army == army && m.Sub == ServerWorld.MARCH_SUB_OUT), 2400), game.Log);
                Assert.True(game.FramesUntil(() => !API.Role.AlertFlag, 100));
                Assert.True(game.FramesUntil(() => !game.Tree(MarchTests.Strip).Contains("×1"), 100), game.Tree(MarchTests.Strip));
                Assert.True(game.FramesUntil(() => world.Marches.Count == 0 && world.BattlesComputing == 0, 2400));
            }
        }

        /// <summary>
        /// The role's army that fights (its march on the rival's city) is noticed on the HUD's
        /// fight tip; the notice panel lists it, and choosing it moves the map to its return tile
        /// and clears its notice.
        /// </summary>
        [Fact]
        public void AnArmyThatFightsIsNoticedOnTheHudUntilChosenFromTheNoticePanel()
        {
            const string Tip = "UICamera/MainPanel(Clone)/LeftBottomPart/Tipper/ArmyTip";
            const string Notice = "UICamera/FightNoticePanel(Clone)/UI/ArmyList";
            ServerViewObj army = MarchTests.ArmyAtHome(game);
            ServerRole role = MarchTests.Role(game);
            int reports = role.Tables.ContainsKey(ServerWorld.REPORT_TABLE) ? role.Tables[ServerWorld.REPORT_TABLE].Rows.Count : 0;
            using (OtherPlayer rival = new OtherPlayer(game.Server, MarchTests.RivalAccount, MarchTests.RivalName))
            {
                MarchTests.MarchOn(game, MarchTests.RivalCity(game, rival));
                MarchTests.ReportsHeld(game, reports + 1, 600);
            }
            Assert.True(game.FramesUntil(() => game.Tree(Tip).StartsWith("ArmyTip"), 100), game.Tree("UICamera/MainPanel(Clone)/LeftBottomPart"));
            for (int seen = 0; game.Tree(Tip).StartsWith("ArmyTip") && seen < 10; seen++)
            {
                game.Click(Tip);
                Assert.True(game.FramesUntil(() => game.Tree(Notice).Contains("Cell(Clone)"), 60), game.Tree("UICamera"));
                game.Click(Notice + "/Cell(Clone)");
                Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("FightNoticePanel(Clone)"), 60));
            }
            Assert.False(game.Tree(Tip).StartsWith("ArmyTip"));
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.CurDataCoord == new IntVector2(role.MainCityX, role.MainCityY), 100));
            Assert.True(game.FramesUntil(() => MarchTests.AllHome(game), 2400));
        }
    }
}
