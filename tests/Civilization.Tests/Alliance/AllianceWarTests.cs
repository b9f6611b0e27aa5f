/*
 * Sets up a battle on a tile between the local role and a rival player, then checks what the war
 * panel does with it. AtWar does the setup, runs a test's check with the role's army, the guard
 * and the rival, and in finally withdraws whatever still stands, waits for all armies to be home,
 * closes the panel and dissolves armies formed only for this run, so the shared game returns to
 * the state other tests expect. March builds the map message that moves an army between two tiles;
 * the rival's guard marches there to defend, and the role's army marches onto the same tile to
 * fight.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.Tests.March;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Alliance
{
    /// <summary>
    /// War on a tile (job 37): an army that marches onto a tile where another role's army stands
    /// on guard stands there fighting; chosen in the march strip, it opens the war panel, whose
    /// change button lists the opponents there (108/207), and the one picked is fought: the larger
    /// side wins, the loser goes home, and the role holds the report. Its retreat brings it home.
    /// </summary>
    [Collection("Game")]
    public class AllianceWarTests
    {
        private const string Panel = "UICamera/AllianceWarPanel(Clone)";

        private readonly RunningGame game;

        public AllianceWarTests(RunningGame game)
        {
            this.game = game;
        }

        private static VarStore March(string army, MarchType type, int fromX, int fromY, int x, int y)
        {
            // Sub-command 3 of the map message: army uid, march type, the fixed 0 and 4, then
            // start and target coordinates.
            VarStore march = VarStore.CreateVarStore();
            march.AddInt(3);
            march.AddString(army);
            march.AddInt((int)type);
            march.AddInt(0);
            march.AddInt(4);
            march.AddInt(fromX);
            march.AddInt(fromY);
            march.AddInt(x);
            march.AddInt(y);
            return march;
        }

        /// <summary>
        /// The rival's army stands on guard on a tile, the role's army marches onto it and stands
        /// fighting there, and the strip opens the war panel with the opponents listed; then the
        /// check, and the guard goes home again.
        /// </summary>
        private void AtWar(System.Action<ServerViewObj, ServerViewObj, OtherPlayer> check)
        {
            game.InGame();
            ServerRole role = MarchTests.Role(game);
            ServerWorld world = game.Server.World;
            // Noted before ArmyAtHome runs, so finally dissolves the role's army only when it had
            // no formed army beforehand.
            bool formed = world.ArmiesOf(role).Armies.Exists(a => a.GetString("ChiefUID").Length > 0);
            ServerViewObj army = MarchTests.ArmyAtHome(game);
            using (OtherPlayer rival = new OtherPlayer(game.Server, MarchTests.RivalAccount, MarchTests.RivalName))
            {
                ServerWorld.WorldCity from = MarchTests.RivalCity(game, rival);
                ServerRole rivalRole = from.Owner;
                // The guard is a rival army with a chief; with none, the first army is given the
                // rival's first hero through army-management sub-command 1, and that reply is
                // taken before moving on.
                ServerViewObj guard = world.ArmiesOf(rivalRole).Armies.Find(a => a.GetString("ChiefUID").Length > 0);
                // Records that this run formed the guard, so finally dissolves it again.
                bool guardFormed = guard == null;
                if (guard == null)
                {
                    guard = world.ArmiesOf(rivalRole).Armies[0];
                    VarStore add = VarStore.CreateVarStore();
                    add.AddInt(1);
                    add.AddString(world.CityOf(rivalRole).Uid);
                    add.AddString(guard.GetString("UniqueID"));
                    add.AddInt(1);
                    add.AddString(world.HeroesOf(rivalRole).Heroes[0].GetString("UniqueID"));
                    rival.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, add);
                    rival.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT);
                }
                string guardUid = guard.GetString("UniqueID");
                // The battle tile lies 4 across and 4 back from the role's main city, e.g. a city
                // at (120, 80) gives (124, 76).
                int x = role.MainCityX + 4, y = role.MainCityY - 4;
                try
                {
                    // The guard must already stand on the tile before the attack is sent, or the
                    // role's army would find no one there; 2400 frames cover the march.
                    rival.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, March(guardUid, MarchType.PURPOSE_TYPE_Defend, from.X, from.Y, x, y));
                    Assert.True(game.FramesUntil(() => world.StandingArmies(rivalRole).Contains(guardUid), 2400));
                    Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, March(army.GetString("UniqueID"), MarchType.PURPOSE_TYPE_FIGHT, role.MainCityX, role.MainCityY, x, y));
                    ArmyPosRecordService standing = API.DataService.Get<ArmyPosRecordService>();
                    // The client's army position record showing the battle state means the fight
                    // has begun on the tile; the game log is the failure message.
                    Assert.True(game.FramesUntil(() => standing.ArmyDatas.Exists(a => a.strArmyUID == army.GetString("UniqueID") && a.State == ArmyStateOnGrid.GRID_STATUS_BATTLE), 2400), game.Log);

                    // The march strip's cell opens the war panel, and its change button fills
                    // ArmyList with the opponents, the rival's name among them.
                    game.Click(MarchTests.Strip + "/Cell(Clone)/Button");
                    Assert.True(game.FramesUntil(() => AllianceHomeTests.Open(Panel), 60), game.Tree("UICamera"));
                    game.Click(Panel + "/UI/Btns/BtnChangeArmy");
                    Assert.True(game.FramesUntil(() => game.Tree(Panel + "/UI/ArmyList").Contains("\"" + MarchTests.RivalName + "\""), 60), game.Tree(Panel));
                    check(army, guard, rival);
                }
                finally
                {
                    // Each army is withdrawn by its own owner and only while it still stands,
                    // since the check may already have sent it home or had it beaten.
                    foreach (string uid in new[] { guardUid, army.GetString("UniqueID") })
                    {
                        VarStore home = VarStore.CreateVarStore();
                        home.AddInt(WorldSceneService.CS_SUB_MSG_WITHDRAW_NOW);
                        home.AddString(uid);
                        if (uid == guardUid && world.StandingArmies(rivalRole).Contains(uid))
                            rival.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, home);
                        else if (uid != guardUid && world.StandingArmies(role).Contains(uid))
                            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, home);
                    }
                    // Dissolving below waits until every army is home and the guard no longer
                    // stands.
                    Assert.True(game.FramesUntil(() => MarchTests.AllHome(game) && !world.StandingArmies(rivalRole).Contains(guardUid), 2400), game.Log);
                    // A check may leave the panel open or closed, so it is closed only if still
                    // there.
                    if (AllianceHomeTests.Open(Panel))
                        game.Run("click " + Panel + "/UI/CloseBtn");
                    // An army formed for the war is dissolved again, its hero free for the other tests;
                    // the rival's city is left with no defender that other tests' battles don't expect.
                    if (guardFormed)
                    {
                        VarStore remove = VarStore.CreateVarStore();
                        remove.AddInt((int)FormationService.CS_SUB_MSG.CS_SUB_MSG_ARMY_REMOVE);
                        remove.AddString(world.CityOf(rivalRole).Uid);
                        remove.AddString(guardUid);
                        rival.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, remove);
                        Assert.True(game.FramesUntil(() => guard.GetString("ChiefUID").Length == 0, 100));
                    }
                    if (!formed)
                    {
                        VarStore dissolve = VarStore.CreateVarStore();
                        dissolve.AddInt((int)FormationService.CS_SUB_MSG.CS_SUB_MSG_ARMY_REMOVE);
                        dissolve.AddString(world.CityOf(role).Uid);
                        dissolve.AddString(army.GetString("UniqueID"));
                        Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, dissolve);
                        Assert.True(game.FramesUntil(() => army.GetString("ChiefUID").Length == 0, 100));
                    }
                }
            }
        }

        [Fact]
        public void AnArmyFightingOnATilePicksItsOpponentFromTheWarPanel()
        {
            AtWar((army, guard, rival) =>
            {
                ServerRole role = MarchTests.Role(game);
                ServerWorld world = game.Server.World;
                // The report count before the click is the baseline; the battle adds exactly one
                // report.
                int reports = role.Tables[ServerWorld.REPORT_TABLE].Rows.Count;
                // The side with more SoldierCountMax wins; with equal counts won is false, and the
                // guard is then expected to keep standing.
                bool won = army.GetInt("SoldierCountMax") > guard.GetInt("SoldierCountMax");
                // Clicking the opponent's row sends the challenge and closes the panel at once,
                // before any frame passes.
                game.Click(Panel + "/UI/ArmyList/Cell(Clone)");
                Assert.False(AllianceHomeTests.Open(Panel));
                Assert.True(game.FramesUntil(() => role.Tables[ServerWorld.REPORT_TABLE].Rows.Count == reports + 1, 100));
                Assert.Equal(won, !world.StandingArmies(world.FindRole(MarchTests.RivalName)).Contains(guard.GetString("UniqueID")));
                // Beaten, or with its last opponent beaten, the role's army turns home.
                Assert.DoesNotContain(army.GetString("UniqueID"), world.StandingArmies(role));
                Assert.True(game.FramesUntil(() => MarchTests.AllHome(game), 2400), game.Log);
            });
        }

        [Fact]
        public void WithItsOpponentGoneNoBattleIsFoughtAndTheArmyRetreats()
        {
            AtWar((army, guard, rival) =>
            {
                ServerRole role = MarchTests.Role(game);
                ServerWorld world = game.Server.World;
                int reports = role.Tables[ServerWorld.REPORT_TABLE].Rows.Count;
                // The rival withdraws its guard first, so the opponent listed in the panel is
                // gone.
                VarStore home = VarStore.CreateVarStore();
                home.AddInt(WorldSceneService.CS_SUB_MSG_WITHDRAW_NOW);
                home.AddString(guard.GetString("UniqueID"));
                rival.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, home);
                Assert.True(game.FramesUntil(() => !world.StandingArmies(world.FindRole(MarchTests.RivalName)).Contains(guard.GetString("UniqueID")), 100));

                // A challenge of the army no longer there is refused.
                VarStore challenge = VarStore.CreateVarStore();
                // The challenge is sent directly on the battle queue with the army and the
                // departed guard; after ten frames no report has been added and the army still
                // stands.
                challenge.AddInt((int)AllianceWarPanelService.CS_SUB_MSG.CS_SUB_MSG_CHALLENGE);
                challenge.AddString(army.GetString("UniqueID"));
                challenge.AddString(guard.GetString("UniqueID"));
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_BATTLE_QUEUE, challenge);
                game.Frames(10);
                Assert.Equal(reports, role.Tables[ServerWorld.REPORT_TABLE].Rows.Count);
                Assert.Contains(army.GetString("UniqueID"), world.StandingArmies(role));

                // The army retreats from the panel and goes home.
                game.Click(Panel + "/UI/Btns/BtnRetreat");
                Assert.False(AllianceHomeTests.Open(Panel));
                Assert.True(game.FramesUntil(() => world.Marches.Exists(m => m.Army == army && m.Sub == ServerWorld.MARCH_SUB_RETURN), 100), game.Log);
                Assert.DoesNotContain(army.GetString("UniqueID"), world.StandingArmies(role));
            });
        }
    }
}
