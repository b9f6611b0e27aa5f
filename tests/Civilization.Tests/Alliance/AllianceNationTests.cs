using Civilization.GameLogic;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Alliance
{
    /// <summary>
    /// The alliance's leader founds a nation from the home's nation button, on a colour that no
    /// other nation holds, and promotes it a rank.
    /// </summary>
    [Collection("Game")]
    public class AllianceNationTests : System.IDisposable
    {
        private const string Nation = "UICamera/AllianceBuildNation(Clone)";

        private readonly RunningGame game;

        public AllianceNationTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>An alliance that a failed test left the role in stands in no later test's way.</summary>
        public void Dispose()
        {
            AllianceHomeTests.Leave(game);
        }

        [Fact]
        public void LeaderFoundsANationOnAFreeColourAndPromotesIt()
        {
            game.InGame();
            using (OtherPlayer rival = new OtherPlayer(game.Server, "nation-rival", "NationRival"))
            {
                // Another nation holds the first colour.
                Assert.Equal(1, AllianceHomeTests.Ask(rival, 0, "Rivalry", "RIV").GetInt(3));
                // Ask 51 with colour 0, then ask 47, each answered with its kind (65, 61) and
                // outcome 1, leave the rival's nation holding colour 0.
                Assert.Equal(new[] { 65, 1 }, Result(AllianceHomeTests.Ask(rival, 51, 0)));
                Assert.Equal(new[] { 61, 1 }, Result(AllianceHomeTests.Ask(rival, 47)));

                ServerAlliance alliance = AllianceHomeTests.FoundWith(game, "Realm", null);
                AllianceHomeTests.OpenFromHome(game, "BtnCountry");
                // Waiting on the conditions key shows the panel has opened and filled before the
                // button is read.
                Assert.True(game.FramesUntil(() => game.Tree(Nation + "/BuildNation/Conditions").Contains("AllianceNation301"), 100), game.Tree("UICamera"));
                Assert.Contains("AllianceNation003", game.Tree(Nation + "/BuildNation/BtnBuild"));
                // A disabled marker in the dump would mean the click below is ignored.
                Assert.DoesNotContain("disabled", game.Tree(Nation + "/BuildNation/BtnBuild"));

                // The palette offers the free colours; the leader picks the second.
                game.Run("click " + Nation + "/BuildNation/BtnBuild");
                Assert.True(game.FramesUntil(() => Open(Nation + "/PalettePanel/ChooseColor/ColorScroll/1"), 100), game.Tree(Nation));
                // The rival holds colour 0, so the palette has no entry for it.
                Assert.False(Open(Nation + "/PalettePanel/ChooseColor/ColorScroll/0"));
                game.Run("click " + Nation + "/PalettePanel/ChooseColor/ColorScroll/1");
                game.Run("click " + Nation + "/PalettePanel/ChooseColor/btnSure");
                // The client's GuildState becomes 2 once the nation exists; the server's alliance
                // is then read directly, with colour 1 and state 2.
                Assert.True(game.FramesUntil(() => API.Role.GuildState == 2, 100), game.Tree(Nation));
                Assert.Equal(1, alliance.Colour);
                Assert.Equal(2, alliance.State);
                Assert.False(Open(Nation + "/PalettePanel"));
                // The button's caption moves from AllianceNation003 to AllianceNation020 once the
                // nation is founded.
                Assert.True(game.FramesUntil(() => game.Tree(Nation + "/BuildNation/BtnBuild").Contains("AllianceNation020"), 100), game.Tree(Nation));
                Assert.Contains("\"AllianceNation101\"", game.Tree(Nation + "/AllianceInfo/txtNowStage"));

                // Promoted a rank.
                game.Run("click " + Nation + "/BuildNation/BtnBuild");
                Assert.True(game.FramesUntil(() => game.Tree(AllianceHomeTests.Message).Contains("AllianceNation250"), 100), game.Tree("UICamera"));
                game.Run("click " + AllianceHomeTests.Message + "/hideNode/Bg/Close");
                // The message shows only after the server has answered, so the server's state is
                // already 3 here, while the client's GuildState may lag and is waited for.
                Assert.Equal(3, alliance.State);
                Assert.True(game.FramesUntil(() => API.Role.GuildState == 3, 100));
                game.Run("click " + Nation + "/UIFrame/btnClose");
                AllianceHomeTests.Dismiss(game);
                // The rival's ask 12 must come back with kind 12 and outcome 1 before its player
                // is disposed.
                Assert.Equal(new[] { 12, 1 }, Result(AllianceHomeTests.Ask(rival, 12)));
            }
        }

        [Fact]
        public void ANationPromotedToTheSixthRankStillShowsItsConditions()
        {
            ServerAlliance alliance = AllianceHomeTests.FoundWith(game, "Summit", null);
            AllianceHomeTests.OpenFromHome(game, "BtnCountry");
            Assert.True(game.FramesUntil(() => game.Tree(Nation + "/BuildNation/Conditions").Contains("AllianceNation301"), 100), game.Tree("UICamera"));
            game.Run("click " + Nation + "/BuildNation/BtnBuild");
            string colours = Nation + "/PalettePanel/ChooseColor/ColorScroll/";
            Assert.True(game.FramesUntil(() => Open(Nation + "/PalettePanel/ChooseColor/btnSure"), 100), game.Tree(Nation));
            // The first of colours 0 to 7 whose palette entry exists; if another nation holds 0,
            // free is 1. When none exists, FindIndex gives -1 and the click finds nothing.
            int free = System.Array.FindIndex(new[] { 0, 1, 2, 3, 4, 5, 6, 7 }, i => Open(colours + i));
            game.Run("click " + colours + free);
            game.Run("click " + Nation + "/PalettePanel/ChooseColor/btnSure");
            Assert.True(game.FramesUntil(() => API.Role.GuildState == 2, 100), game.Tree(Nation));

            // Each rank up to the sixth and last.
            for (int state = 3; state <= 6; state++)
            {
                game.Run("click " + Nation + "/BuildNation/BtnBuild");
                Assert.True(game.FramesUntil(() => game.Tree(AllianceHomeTests.Message).Contains("AllianceNation250"), 100), game.Tree("UICamera"));
                game.Run("click " + AllianceHomeTests.Message + "/hideNode/Bg/Close");
                // Copies the loop's value into the local that the lambda reads while FramesUntil
                // waits.
                int reached = state;
                Assert.True(game.FramesUntil(() => API.Role.GuildState == reached, 100));
            }
            Assert.Equal(6, alliance.State);
            // The last rank is shown with its own caption and its conditions, also when opened again.
            Assert.True(game.FramesUntil(() => game.Tree(Nation + "/AllianceInfo/txtNext").Contains("AllianceNation261"), 100), game.Tree(Nation));
            game.Run("click " + Nation + "/UIFrame/btnClose");
            Assert.True(game.FramesUntil(() => !Open(Nation), 60));
            AllianceHomeTests.OpenFromHome(game, "BtnCountry");
            // Reopened at the last rank, the conditions read AllianceNation300, where a lower rank
            // shows AllianceNation301.
            Assert.True(game.FramesUntil(() => game.Tree(Nation + "/BuildNation/Conditions").Contains("AllianceNation300"), 100), game.Tree(Nation));
            game.Run("click " + Nation + "/UIFrame/btnClose");
            AllianceHomeTests.Dismiss(game);
        }

        [Fact]
        public void OnlyTheLeaderFoundsANationAndNoTwoNationsShareAColour()
        {
            game.InGame();
            using (OtherPlayer leader = new OtherPlayer(game.Server, "nation-lead", "NationLead"))
            using (OtherPlayer member = new OtherPlayer(game.Server, "nation-member", "NationMember"))
            using (OtherPlayer other = new OtherPlayer(game.Server, "nation-other", "NationOther"))
            {
                Assert.Equal(1, AllianceHomeTests.Ask(leader, 0, "Crown", "CRN").GetInt(3));
                Assert.Equal(1, AllianceHomeTests.Ask(member, 3, "Crown").GetInt(3));
                Assert.Equal(1, AllianceHomeTests.Ask(leader, 5, member.Name).GetInt(3));
                Assert.Equal(1, AllianceHomeTests.Ask(other, 0, "Mitre", "MTR").GetInt(3));
                ServerAlliance crown = game.Server.World.FindAlliance("Crown");

                // No colour yet, no nation; a member claims none and founds none.
                Assert.Equal(new[] { 61, 0 }, Result(AllianceHomeTests.Ask(leader, 47)));
                // The member's colour claim is refused; the leader's claim of colour 3 succeeds.
                Assert.Equal(new[] { 65, 0 }, Result(AllianceHomeTests.Ask(member, 51, 3)));
                Assert.Equal(new[] { 65, 1 }, Result(AllianceHomeTests.Ask(leader, 51, 3)));
                Assert.Equal(new[] { 61, 0 }, Result(AllianceHomeTests.Ask(member, 47)));
                // The colour is taken.
                Assert.Equal(new[] { 65, 0 }, Result(AllianceHomeTests.Ask(other, 51, 3)));
                Assert.Equal(new[] { 61, 1 }, Result(AllianceHomeTests.Ask(leader, 47)));
                // The member's server-side GuildState follows the nation to 2.
                Assert.Equal(2, game.Server.World.FindRole(member.Name).Props["GuildState"].GetInt());
                // One rank at a time, and by the leader.
                Assert.Equal(new[] { 63, 0 }, Result(AllianceHomeTests.Ask(leader, 49, 4)));
                Assert.Equal(new[] { 63, 0 }, Result(AllianceHomeTests.Ask(member, 49, 3)));
                Assert.Equal(new[] { 63, 1 }, Result(AllianceHomeTests.Ask(leader, 49, 3)));
                Assert.Equal(3, crown.State);

                Assert.Equal(new[] { 12, 1 }, Result(AllianceHomeTests.Ask(leader, 12)));
                // After the leader's ask 12, the member's GuildState is back to 0.
                Assert.Equal(0, game.Server.World.FindRole(member.Name).Props["GuildState"].GetInt());
                Assert.Equal(new[] { 12, 1 }, Result(AllianceHomeTests.Ask(other, 12)));
            }
        }

        private static bool Open(string path)
        {
            return UnityEngine.GameObject.Find(path) != null;
        }

        /// <summary>
        /// Gives the answer's kind at index 2 and its outcome at index 3 as one array, so a failure
        /// shows both.
        /// </summary>
        private static int[] Result(Civilization.Core.Var.VarStore answer)
        {
            return new[] { answer.GetInt(2), answer.GetInt(3) };
        }
    }
}
