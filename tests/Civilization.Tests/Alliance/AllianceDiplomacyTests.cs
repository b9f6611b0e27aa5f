using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Alliance
{
    /// <summary>
    /// Relations between alliances: another alliance asks for friendship, the leader accepts it
    /// in the diplomacy panel, ends it from that alliance's panel, and declares war on it.
    /// </summary>
    [Collection("Game")]
    public class AllianceDiplomacyTests : System.IDisposable
    {
        /// <summary>
        /// Panels are found by their clone names under UICamera; the same strings also build the
        /// click paths below.
        /// </summary>
        private const string Diplomacy = "UICamera/AllianceDiplomacyPanel(Clone)";
        private const string Other = "UICamera/OtherAlliancePanel(Clone)";

        private readonly RunningGame game;

        public AllianceDiplomacyTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>An alliance that a failed test left the role in stands in no later test's way.</summary>
        public void Dispose()
        {
            // xUnit calls Dispose after each test, including one whose assertion threw, so the
            // role is out of any alliance before the next test starts.
            AllianceHomeTests.Leave(game);
        }

        private static bool Open(string path)
        {
            // GameObject.Find sees only active objects, so a panel that is hidden counts as closed
            // here, not only one that is destroyed.
            return UnityEngine.GameObject.Find(path) != null;
        }

        private static int[] Result(VarStore answer)
        {
            // The pair of ints at positions 2 and 3 of an answer, compared whole by the tests: for
            // example {47, 1} where the server took a request and {47, 0} where it refused one.
            return new[] { answer.GetInt(2), answer.GetInt(3) };
        }

        [Fact]
        public void LeaderAcceptsFriendshipEndsItAndDeclaresWar()
        {
            game.InGame();
            using (OtherPlayer envoy = new OtherPlayer(game.Server, "diplomacy-envoy", "DiplomacyEnvoy"))
            {
                // The envoy founds Accord first, so Accord can be found by name on the server and
                // can ask Concord below.
                Assert.Equal(1, AllianceHomeTests.Ask(envoy, 0, "Accord", "ACC").GetInt(3));
                ServerAlliance accord = game.Server.World.FindAlliance("Accord");
                // Concord is founded for the game's own role, so the role is the leader who sees
                // and answers Accord's asking.
                ServerAlliance concord = AllianceHomeTests.FoundWith(game, "Concord", null);
                // Request 35 with the value 1, naming Concord, is the asking that later shows on
                // the applications tab; {47, 1} shows the server took it.
                Assert.Equal(new[] { 47, 1 }, Result(AllianceHomeTests.Ask(envoy, 35, "Concord", 1)));

                // The asking shows on the applications' tab, and the leader agrees.
                AllianceHomeTests.OpenFromHome(game, "BtnDiplomacy");
                // Each wait allows a fixed number of frames and, on timeout, reports the dump of
                // the named tree.
                Assert.True(game.FramesUntil(() => Open(Diplomacy), 100), game.Tree("UICamera"));
                game.Run("click " + Diplomacy + "/TabGroup/TabButtonApply");
                // The list fills after the tab change, so the click waits until Accord appears in
                // it.
                Assert.True(game.FramesUntil(() => game.Tree(Diplomacy + "/Apply/Scroll").Contains("\"Accord\""), 100), game.Tree(Diplomacy));
                // The path picks a cell by its clone name, which reaches the one applicant this
                // test made, Accord.
                game.Run("click " + Diplomacy + "/Apply/Scroll/Cell(Clone)/BeenApplied/BtnAgree");
                // Agreeing is checked on the server: Concord gains Accord, and Accord holds the
                // value 1 for Concord.
                Assert.True(game.FramesUntil(() => concord.Relations.ContainsKey(accord), 100), game.Tree(Diplomacy));
                Assert.Equal(1, accord.Relations[concord]);
                game.Run("click " + Diplomacy + "/TabGroup/TabButtonDiplomacy");
                // Once agreed, Accord is listed on the diplomacy tab, where its name is clicked
                // next.
                Assert.True(game.FramesUntil(() => game.Tree(Diplomacy + "/Diplomacy/Scroll").Contains("\"Accord\""), 100), game.Tree(Diplomacy));

                // Its name opens its panel, which ends the friendship.
                game.Run("click " + Diplomacy + "/Diplomacy/Scroll/Cell(Clone)/Name");
                Assert.True(game.FramesUntil(() => Open(Other + "/Left/InRelation/BtnCancel"), 100), game.Tree("UICamera"));
                game.Run("click " + Other + "/Left/InRelation/BtnCancel");
                // Ended on the role's side first, then on the other's.
                Assert.True(game.FramesUntil(() => !concord.Relations.ContainsKey(accord) && !accord.Relations.ContainsKey(concord), 100));
                // The open diplomacy panel must follow the server: Accord has to leave its list as
                // well.
                Assert.True(game.FramesUntil(() => !game.Tree(Diplomacy + "/Diplomacy/Scroll").Contains("\"Accord\""), 100), game.Tree(Diplomacy));
                game.Run("click " + Other + "/UIFrame/btnClose");
                Assert.True(game.FramesUntil(() => !Open(Other), 60));

                // War is declared without asking.
                VarStore view = VarStore.CreateVarStore();
                // The role's own client sends request 43 with Accord's name, which opens Accord's
                // panel again, since it was closed above.
                view.AddInt(43);
                view.AddWideStr("Accord");
                Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, view);
                Assert.True(game.FramesUntil(() => Open(Other + "/Left/InRelation/BtnSetting"), 100), game.Tree("UICamera"));
                game.Run("click " + Other + "/Left/InRelation/BtnSetting");
                Assert.True(game.FramesUntil(() => Open(Other + "/NonRelation/ToEnemy"), 60), game.Tree(Other));
                game.Run("click " + Other + "/NonRelation/ToEnemy");
                Assert.True(game.FramesUntil(() => Open(Other + "/ConfirmBoard/BtnConfirm"), 60), game.Tree(Other));
                game.Run("click " + Other + "/ConfirmBoard/BtnConfirm");
                // War is recorded on both alliances, with the value 2 where friendship held 1.
                Assert.True(game.FramesUntil(() => concord.Relations.ContainsKey(accord) && accord.Relations.ContainsKey(concord), 100));
                Assert.Equal(2, concord.Relations[accord]);
                Assert.Equal(2, accord.Relations[concord]);
                // The other alliance's panel may already be gone after confirming, so it is closed
                // only if still found.
                if (Open(Other))
                    game.Run("click " + Other + "/UIFrame/btnClose");
                game.Run("click " + Diplomacy + "/UIFrame/btnClose");
                Assert.True(game.FramesUntil(() => !Open(Diplomacy), 60));

                // The war's battles open from the home's battle button.
                AllianceHomeTests.OpenFromHome(game, "BtnAssociation");
                Assert.True(game.FramesUntil(() => Open("UICamera/AllianceBattlePanel(Clone)"), 100), game.Tree("UICamera"));
                game.Run("click UICamera/AllianceBattlePanel(Clone)/UIFrame/btnClose");
                // Dismissing Concord also clears Accord's side of the war, as the next assertion
                // checks.
                AllianceHomeTests.Dismiss(game);
                Assert.Empty(accord.Relations);
                // Request 12 from the envoy gives the same {12, 1} answer that both founders get
                // at the end of the second test.
                Assert.Equal(new[] { 12, 1 }, Result(AllianceHomeTests.Ask(envoy, 12)));
            }
        }
    
        [Fact]
        public void OnlyAHolderOfTheRightHandlesRelationsAndAClosedAllianceTakesNoAsking()
        {
            game.InGame();
            using (OtherPlayer leader = new OtherPlayer(game.Server, "relation-lead", "RelationLead"))
            using (OtherPlayer member = new OtherPlayer(game.Server, "relation-member", "RelationMember"))
            using (OtherPlayer closed = new OtherPlayer(game.Server, "relation-closed", "RelationClosed"))
            {
                // League gets its leader, then a member: the member asks with 3 to join and the
                // leader answers with 5 naming the member; Hermit is founded apart.
                Assert.Equal(1, AllianceHomeTests.Ask(leader, 0, "League", "LEA").GetInt(3));
                Assert.Equal(1, AllianceHomeTests.Ask(member, 3, "League").GetInt(3));
                Assert.Equal(1, AllianceHomeTests.Ask(leader, 5, member.Name).GetInt(3));
                Assert.Equal(1, AllianceHomeTests.Ask(closed, 0, "Hermit", "HRM").GetInt(3));
                // Request 66 with 0 and 1 from Hermit's founder sets Hermit's CloseDiplomacy to 1;
                // the server applies it over frames, so the test waits for it.
                VarStore setting = VarStore.CreateVarStore();
                setting.AddInt(66);
                setting.AddInt(0);
                setting.AddInt(1);
                closed.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, setting);
                ServerAlliance hermit = game.Server.World.FindAlliance("Hermit");
                ServerAlliance league = game.Server.World.FindAlliance("League");
                Assert.True(game.FramesUntil(() => hermit.CloseDiplomacy == 1, 100));

                // Refused: the member's request, the leader's friendship with closed Hermit, and
                // the leader's request naming League itself.
                Assert.Equal(new[] { 47, 0 }, Result(AllianceHomeTests.Ask(member, 35, "Hermit", 2)));
                Assert.Equal(new[] { 47, 0 }, Result(AllianceHomeTests.Ask(leader, 35, "Hermit", 1)));
                Assert.Equal(new[] { 47, 0 }, Result(AllianceHomeTests.Ask(leader, 35, "League", 2)));
                // Request 37 from Hermit's founder naming League is refused as well, and League is
                // left with no pending requests.
                Assert.Equal(new[] { 49, 0 }, Result(AllianceHomeTests.Ask(closed, 37, "League")));
                Assert.Empty(league.Requests);
                // War needs no asking, even of a closed alliance; it is declared once.
                Assert.Equal(new[] { 47, 1 }, Result(AllianceHomeTests.Ask(leader, 35, "Hermit", 2)));
                Assert.Equal(new[] { 47, 0 }, Result(AllianceHomeTests.Ask(leader, 35, "Hermit", 2)));
                // Request 39 is refused for the member, but Hermit's founder has it accepted
                // against League, after which League holds no relation at all, so the war declared
                // above is gone.
                Assert.Equal(new[] { 51, 0 }, Result(AllianceHomeTests.Ask(member, 39, "Hermit")));
                Assert.Equal(new[] { 51, 1 }, Result(AllianceHomeTests.Ask(closed, 39, "League")));
                Assert.Empty(league.Relations);

                // Both founders send request 12 before their players are disposed, the same
                // closing step as in the first test.
                Assert.Equal(new[] { 12, 1 }, Result(AllianceHomeTests.Ask(leader, 12)));
                Assert.Equal(new[] { 12, 1 }, Result(AllianceHomeTests.Ask(closed, 12)));
            }
        }
    }
}
