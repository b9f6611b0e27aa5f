using System.Linq;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Social
{
    [Collection("Game")]
    public class ChatTests
    {
        private readonly RunningGame game;

        public ChatTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// A property the role has never been given counts as 0, so a fresh role's WorldChatCount
        /// reads 0 rather than throwing.
        /// </summary>
        private static int Prop(ServerRole role, string name)
        {
            return role.Props.ContainsKey(name) ? role.Props[name].GetInt() : 0;
        }

        [Fact]
        public void WorldLineTypedInTheChatPanelReachesTheRoomAndComesBack()
        {
            game.InGame();
            GameChat.Ready(game);
            using (OtherPlayer beta = new OtherPlayer(game.Server, "chat-beta", "ChatBeta"))
            {
                ServerRole role = game.Server.World.FindRole(API.Role.Name);
                // The count is read before sending, because earlier tests may already have used
                // some of today's free lines.
                int used = Prop(role, "WorldChatCount");
                Hud.Click(game, Hud.Chat);
                Assert.True(game.FramesUntil(() => UnityEngine.GameObject.Find("UICamera/ChatPanel(Clone)") != null, 30));
                game.Run("type UICamera/ChatPanel(Clone)/Right/Input/CInputField hello room");
                game.Run("click UICamera/ChatPanel(Clone)/Right/Input/SendBtn");
                Assert.True(game.FramesUntil(() =>
                {
                    // Pump runs inside the wait, so beta's RoomLines can grow between checks. The
                    // wait ends only when beta has the line and the client's panel shows it.
                    beta.Pump();
                    return beta.RoomLines.Any(l => l.GetString(4) == "hello room") && game.Tree("UICamera/ChatPanel(Clone)").Contains("\"hello room\"");
                }, 200));

                string tree = game.Tree("UICamera/ChatPanel(Clone)");
                Assert.Contains("\"" + API.Role.Name + "\"", tree);
                // If 2 lines had been used and WORLD_CHAT_FREE were 5, the label would read "3/5",
                // and the server property would be 3.
                Assert.Contains("WorldCount \"" + (used + 1) + "/" + ServerWorld.WORLD_CHAT_FREE + "\"", tree);
                Assert.Equal(used + 1, Prop(role, "WorldChatCount"));
                // The server's log for room 1 must end with this sender and text pair, which shows
                // that the line went through the room and was not only echoed locally.
                Assert.Equal(new System.Collections.Generic.KeyValuePair<string, string>(API.Role.Name, "hello room"), game.Server.Chat.RoomLines(1).Last());
                game.Run("click UICamera/ChatPanel(Clone)/Close");
                Assert.False(API.UIService.StateRunning<ChatPanelService>());
            }
        }
    

        /// <summary>
        /// Builds a one-int request. The tests send Ask(2) as a CHAT_ROOM message, and the server's
        /// CHATROOM reply carries its answer in field 2.
        /// </summary>
        private static VarStore Ask(int request)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(request);
            return args;
        }

        [Fact]
        public void WorldLinesPastTheDaysFreeOnesAreRefusedAndNotCounted()
        {
            game.InGame();
            GameChat.Ready(game);
            using (OtherPlayer beta = new OtherPlayer(game.Server, "talk-beta", "TalkBeta"))
            {
                ServerRole role = game.Server.World.FindRole("TalkBeta");
                // The loop starts at the count already used, so it only spends the lines that are
                // left. With 1 line used and a free limit of 5, four requests are sent, and each
                // is answered 6.
                for (int i = Prop(role, "WorldChatCount"); i < ServerWorld.WORLD_CHAT_FREE; i++)
                {
                    beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_CHAT_ROOM, Ask(2));
                    Assert.Equal(6, beta.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_CHATROOM).GetInt(2));
                }
                // One request past the limit is answered 7 instead of 6, and the count stays at
                // the limit. A refused line is not counted.
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_CHAT_ROOM, Ask(2));
                Assert.Equal(7, beta.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_CHATROOM).GetInt(2));
                Assert.Equal(ServerWorld.WORLD_CHAT_FREE, Prop(role, "WorldChatCount"));
            }
        }

        [Fact]
        public void LetterToAnAbsentRoleIsKeptUntilItsNextChatLogin()
        {
            game.InGame();
            GameChat.Ready(game);
            string uid;
            // Connecting once and disposing the connection registers AwayGamma's uid with the
            // server and then leaves the role offline.
            using (OtherPlayer away = new OtherPlayer(game.Server, "away-gamma", "AwayGamma"))
            {
                uid = away.Uid;
            }
            using (OtherPlayer beta = new OtherPlayer(game.Server, "letter-beta", "LetterBeta"))
            {
                beta.SendLetter(uid, "AwayGamma", "while you were out");
                Assert.True(game.FramesUntil(() => game.Server.Chat.LettersTo(uid).Any(l => l.Content == "while you were out"), 100));
                // The letter is stored but not yet marked Delivered, because its addressee has no
                // chat connection.
                Assert.False(game.Server.Chat.LettersTo(uid).Last().Delivered);
            }
            // Logging in again under the same account and name gets the kept letter. The server
            // then marks it Delivered.
            using (OtherPlayer back = new OtherPlayer(game.Server, "away-gamma", "AwayGamma"))
            {
                Assert.True(game.FramesUntil(() => { back.Pump(); return back.KeptLetters.Count > 0; }, 200));
                VarStore kept = back.KeptLetters[0];
                Assert.Equal(1, kept.GetInt(0));
                Assert.Equal("LetterBeta", kept.GetString(2));
                Assert.Equal("while you were out", kept.GetString(4));
                Assert.True(game.Server.Chat.LettersTo(uid).Last().Delivered);
            }
        }
    

        [Fact]
        public void AllianceRoomIsHeardByItsMembersOnly()
        {
            game.InGame();
            using (OtherPlayer outsider = new OtherPlayer(game.Server, "room-out", "RoomOut"))
            {
                foreach (string name in new[] { "RoomA", "RoomB" })
                {
                    // The empty using block makes each role exist on the server while leaving it
                    // offline, so its GuildName can be set before it logs in again below.
                    using (new OtherPlayer(game.Server, "room-" + name, name))
                    {
                    }
                    game.Server.World.FindRole(name).SetProp("GuildName", VAR_TYPE.VAR_TYPE_WIDESTR, "Otters");
                }
                // Both members log in again after the guild name is set. The outsider has no guild
                // name.
                using (OtherPlayer a = new OtherPlayer(game.Server, "room-RoomA", "RoomA"))
                using (OtherPlayer b = new OtherPlayer(game.Server, "room-RoomB", "RoomB"))
                {
                    // Room 3 is the one both members enter and speak in. The line must come back
                    // tagged 3 in field 1.
                    a.EnterRoom(3);
                    b.EnterRoom(3);
                    a.Say(3, "otters only");
                    Assert.True(game.FramesUntil(() => { b.Pump(); return b.RoomLines.Any(l => l.GetString(4) == "otters only"); }, 200));
                    Assert.Equal(3, b.RoomLines.Last().GetInt(1));
                    // Say without a room number reaches the outsider. This confirms the outsider
                    // is listening, so the later check that room 3's line never reached it means
                    // something.
                    a.Say("everyone");
                    Assert.True(game.FramesUntil(() => { outsider.Pump(); return outsider.RoomLines.Any(l => l.GetString(4) == "everyone"); }, 200));
                    Assert.DoesNotContain(outsider.RoomLines, l => l.GetString(4) == "otters only");
                }
            }
        }
    }
}
