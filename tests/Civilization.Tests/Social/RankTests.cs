/*
 * Drives the running game's rank panel and the rank service itself, to check how the server's
 * roles are ordered and paged. The first test sets two roles' RankNobility on the test server,
 * opens the panel from the HUD, and waits until the list and the player's own place have both
 * arrived before it checks their order. Ask encodes a VarStore request with the text protocol,
 * posts it to the rank address the client holds, and decodes the reply. The second test uses Ask
 * to read a page past the list's end, an unknown role and the player.
 */
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.Social
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, and they share the RunningGame
    /// passed to the constructor, so state one test leaves on the server carries into the next.
    /// </summary>
    [Collection("Game")]
    public class RankTests
    {
        private readonly RunningGame game;

        public RankTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void RankPanelListsTheServersRolesInOrderWithThePlayersOwnPlace()
        {
            game.InGame();
            GameChat.Ready(game);
            // The other player is disposed at once; FindRole below still finds its role on the
            // server, and that role is all the ranking needs.
            using (new OtherPlayer(game.Server, "rank-beta", "RankBeta"))
            {
            }
            // The roles' nobility as the server holds it decides the order.
            game.Server.World.FindRole("RankBeta").SetProp("RankNobility", VAR_TYPE.VAR_TYPE_INT, 90);
            // With 90 against 80, the other role ranks first and the player second, which the
            // panel must show as RankID "2".
            game.Server.World.FindRole(API.Role.Name).SetProp("RankNobility", VAR_TYPE.VAR_TYPE_INT, 80);

            Hud.Click(game, Hud.Rank);
            string list = string.Empty;
            // Polls for up to 1000 frames, and keeps the list from the passing frame so the order
            // check reads the same tree.
            Assert.True(game.FramesUntil(() =>
            {
                list = game.Tree("UICamera/RankPanel(Clone)/UI/Personal/PersonalScrollNobility");
                // The player's own place comes in its own reply.
                return list.Contains("name \"" + API.Role.Name + "\"") && !game.Tree("UICamera/RankPanel(Clone)/UI/Personal/MyInfo").Contains("RankID \"\"");
            }, 1000));
            // Best first: the other role, then the player, who also reads the place on the panel.
            Assert.True(list.IndexOf("name \"RankBeta\"") < list.IndexOf("name \"" + API.Role.Name + "\""));
            Assert.Contains("RankID \"2\"", game.Tree("UICamera/RankPanel(Clone)/UI/Personal/MyInfo"));
            game.Run("click UICamera/RankPanel(Clone)/UI/BtnClose");
            // Closing the panel must also end the panel's UI service state.
            Assert.False(API.UIService.StateRunning<RankPanelService>());
        }
    

        /// <summary>A request to the rank service at the address the game was given, in its text form.</summary>
        private static VarStore Ask(string list, params object[] values)
        {
            VarStore request = VarStore.CreateVarStore();
            // Every request starts with a 0, then the caller's values in order; a value that is
            // not an int is cast to string, so any other type throws.
            request.AddInt(0);
            foreach (object value in values)
            {
                if (value is int)
                    request.AddInt((int)value);
                else
                    request.AddString((string)value);
            }
            string text = string.Empty;
            Assert.True(SysUtils.TextProtocal.EncodeMessage(request, ref text));
            // The address comes by reflection from RankManager's non-public instance field
            // simple_url on API.Rank, so the test posts to the same place the client asks.
            string address = (string)typeof(Civilization.GameLogic.Rank.RankManager).GetField("simple_url", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(API.Rank);
            using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
            {
                // The list name becomes a path segment, and the body is the encoded text followed
                // by CRLF and a null character; both .Result calls block until the reply has been
                // read.
                string reply = client.PostAsync(address + "/" + list + "/", new System.Net.Http.StringContent(text + "\r\n\0")).Result.Content.ReadAsStringAsync().Result;
                VarStore answer = VarStore.CreateVarStore();
                Assert.True(SysUtils.TextProtocal.DeocdeMessage(reply, ref answer));
                return answer;
            }
        }

        [Fact]
        public void PageBeyondTheListsEndBringsOnlyTheRowsThereAndAnUnknownRoleIsNotRanked()
        {
            game.InGame();
            int roles = game.Server.World.RoleCount;
            // Asks for rows from the role count to nine past it, so the range starts after the
            // last role; the asserts read fixed positions of the reply.
            VarStore page = Ask("level_rank_list", 2, "level_rank_list:", roles, roles + 9);
            Assert.Equal(5, page.GetInt(1));
            Assert.Equal(roles, page.GetInt(3));
            Assert.Equal(1, page.GetInt(5));
            Assert.Equal(1, page.GetInt(6));

            // For an id that no role has, the reply holds five values, and the one at position 4
            // is 0.
            VarStore place = Ask("level_rank_list", 3, "level_rank_list:", "no-such-role");
            Assert.Equal(4, place.GetInt(1));
            Assert.Equal(0, place.GetInt(4));
            Assert.Equal(5, place.GetCount());

            VarStore own = Ask("level_rank_list", 4, "level_rank_list:", API.Role.UniqueId);
            Assert.Equal(2, own.GetInt(1));
            Assert.Equal(1, own.GetInt(4));
            // The value at position 5 carries the player's name after a '|'.
            Assert.Contains("|" + API.Role.Name, own.GetString(5));
        }
    }
}
