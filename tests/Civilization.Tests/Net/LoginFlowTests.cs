/*
 * Runs the client's real sockets against an in-process GameServer on loopback ports it reports
 * through GatewayPort and GamePort. xUnit builds a fresh server, GameSock, GameClient and receiver
 * for every test and disposes them afterwards. Callbacks record cloned arguments into mEvents.
 * WaitFor takes those events out in arrival order, while Pump repeatedly calls ProcessMessage on
 * the test thread so that queued events reach the callbacks. The game-socket tests start with
 * ConnectToGame, which waits for the version message and the connected event before logging in.
 */
using System;
using System.Threading;
using ClientNet;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Net;
using Fm_ChatNet;
using GameServerStandIn;
using SysUtils;
using Xunit;

namespace Civilization.Tests.Net
{
    /// <summary>
    /// The client's network layer against the game server stand-in on a free loopback port: the
    /// gateway's text exchange, then the game socket through login, role creation and choice to
    /// the player's add_object, as NetSystem builds the socket and NetGatewayConnect and
    /// NetLoginConnect drive it.
    /// </summary>
    public class LoginFlowTests : IDisposable
    {
        private readonly GameServer mServer;
        private readonly GameSock mSock = new GameSock();
        private readonly GameClient mClient = new GameClient();
        private readonly GameReceiver mReceiver;
        private readonly IGameSender mSender;
        /// <summary>
        /// Events recorded by the callbacks registered in the constructor, in arrival order, until
        /// WaitFor removes them.
        /// </summary>
        private readonly System.Collections.Generic.List<NetEvent> mEvents = new System.Collections.Generic.List<NetEvent>();

        private struct NetEvent
        {
            public int Code;
            public VarStore Args;
        }

        public LoginFlowTests()
        {
            // The name passed here is what the gateway returns as the server's name, as the
            // gateway test asserts.
            mServer = new GameServer("Local", "1.2");
            mServer.Start(0);
            // The socket must initialise before its receiver and sender are taken from it.
            Assert.True(mSock.Init(null));
            mReceiver = (GameReceiver)mSock.GetGameReceiver();
            mReceiver.SetGameClient(mClient);
            mSender = mSock.GetGameSender();
            int[] codes = { NetEventCode.on_server_msg_version, NetEventCode.on_charge_validstring, NetEventCode.on_login_succeed,
                NetEventCode.on_error_code, NetEventCode.on_add_object, NetEventCode.on_object_property_change, NetEventCode.on_custom };
            foreach (int code in codes)
            {
                int c = code;
                // A clone is kept, so the recorded arguments are a store of their own rather than
                // the one handed to the callback.
                mReceiver.RegistCallBack(c, args => mEvents.Add(new NetEvent { Code = c, Args = args.Clone() }));
            }
        }

        public void Dispose()
        {
            // Runs after every test, so no socket or server outlives the test that made it.
            mSock.Disconnect(true);
            mServer.Stop();
        }

        /// <summary>
        /// The first event with this code not yet taken, pumping the socket until it comes.
        /// </summary>
        private VarStore WaitFor(int eventCode)
        {
            Pump(() => mEvents.Exists(e => e.Code == eventCode));
            // Only the first matching event is taken and removed, so a second WaitFor for the same
            // code waits for the next one, as the two on_login_succeed waits in the
            // validate-string test need.
            int index = mEvents.FindIndex(e => e.Code == eventCode);
            VarStore args = mEvents[index].Args;
            mEvents.RemoveAt(index);
            return args;
        }

        private void Pump(Func<bool> done)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!done())
            {
                // The deadline turns a missing event into a test failure instead of a hang.
                Assert.True(DateTime.UtcNow < end, "timed out");
                mSock.ProcessMessage();
                Thread.Sleep(2);
            }
        }

        private VarStore Gateway(string command)
        {
            VarStore answer = null;
            bool failed = false;
            // The callbacks send the command, mark a failure or keep the reply; the wait ends on
            // either a reply or a failure.
            TextSock text = new TextSock(s => s.Send(command), s => failed = true, (TextSock s, ref VarStore args) => answer = args);
            Assert.True(text.Connect("127.0.0.1", mServer.GatewayPort));
            Pump(() => answer != null || failed);
            text.Disconnect();
            Assert.False(failed);
            return answer;
        }

        private VarStore ConnectToGame(string account, string password)
        {
            bool connected = false;
            // Registered before Connect, so the connected event cannot arrive unheard.
            mSock.RegistCallBack(NetEventCode.on_connected, args => connected = true);
            Assert.True(mSock.Connect("127.0.0.1", mServer.GamePort, "Wifi,Cable"));
            // The version message is taken first, then the wait for the connected event.
            VarStore version = WaitFor(NetEventCode.on_server_msg_version);
            Pump(() => connected);
            // The version message's address and port are reused by the chat test as the chat
            // server's.
            Assert.Equal("127.0.0.1", version.GetString(1));
            Assert.True(mReceiver.GetBeatInterval() > 0);
            // True only says the login was sent; the answers arrive later as events.
            Assert.True(mSender.Login(account, password, "device"));
            return version;
        }

        [Fact]
        public void GatewayNamesTheGameServerOrRefusesAnOldVersion()
        {
            // The reply is the command echoed, the server's name, address and game port, then 0.
            VarStore answer = Gateway("svrlist 1.3.0");
            Assert.Equal("svrlist", answer.GetString(0));
            Assert.Equal("Local", answer.GetString(1));
            Assert.Equal("127.0.0.1", answer.GetString(2));
            Assert.Equal(mServer.GamePort, answer.GetInt(3));
            Assert.Equal(0, answer.GetInt(4));

            // A client version below the server's gets version_error instead of the list.
            Assert.Equal("version_error", Gateway("svrlist 1.1").GetString(0));
        }

        [Fact]
        public void StaleValidateStringIsRefused()
        {
            // A password login brings a validate string and a login success.
            ConnectToGame("bob", "right");
            VarStore validate = WaitFor(NetEventCode.on_charge_validstring);
            WaitFor(NetEventCode.on_login_succeed);

            // Logging in with that string succeeds and issues a different string.
            Assert.True(mSender.LoginByString("bob", validate.GetString(0), "device"));
            VarStore renewed = WaitFor(NetEventCode.on_charge_validstring);
            WaitFor(NetEventCode.on_login_succeed);
            Assert.NotEqual(validate.GetString(0), renewed.GetString(0));

            // The first string, now replaced, is refused with an error event whose first value is
            // 51002.
            Assert.True(mSender.LoginByString("bob", validate.GetString(0), "device"));
            Assert.Equal(51002, WaitFor(NetEventCode.on_error_code).GetInt(0));
        }

        [Fact]
        public void ClientDisconnectRaisesNoCloseAndDropsWhatWasQueued()
        {
            ConnectToGame("carol", "pw");
            bool closed = false;
            mSock.RegistCallBack(NetEventCode.on_close, args => closed = true);
            // The pause lets the server's login replies reach the socket before the client
            // disconnects without processing them.
            Thread.Sleep(200);
            mSock.Disconnect(true);
            // After a client-side Disconnect, processing raises no on_close and delivers none of
            // the replies that had already arrived.
            mSock.ProcessMessage();
            Assert.False(closed);
            Assert.False(mEvents.Exists(e => e.Code == NetEventCode.on_login_succeed));
            Assert.False(mSock.Connected());
        }

        [Fact]
        public void ChatLoginFromTheGameServerLetsTheClientIntoItsRoomAndChat()
        {
            VarStore version = ConnectToGame("erin", "pw");
            // The chat address and port come from the version message's second and third values.
            GameNetData.ChatAddr = version.GetString(1);
            GameNetData.ChatPort = version.GetInt(2);
            WaitFor(NetEventCode.on_login_succeed);
            VarStore create = VarStore.CreateVarStore();
            create.AddInt(0);
            create.AddWideStr("Talker");
            create.AddInt(1);
            Assert.True(mSender.CreateRole(ref create));
            // Creating the role brings another login success before the role can be chosen.
            WaitFor(NetEventCode.on_login_succeed);
            Assert.True(mSender.ChooseRole("Talker"));
            WaitFor(NetEventCode.on_add_object);

            VarStore ask = VarStore.CreateVarStore();
            ask.AddInt(0);
            ask.AddUTF8Str("{}");
            Assert.True(mSender.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_CHAT_ROOM, ask));
            // Two on_custom replies follow; their third values are 0 and 1, and the asserts below
            // tell them apart by that.
            VarStore login = WaitFor(NetEventCode.on_custom);
            VarStore room = WaitFor(NetEventCode.on_custom);
            Assert.Equal(ServerMsgDefine.SERVER_CUSTOMMSG_CHATROOM, login.GetInt(1));
            Assert.Equal(0, login.GetInt(2));
            Assert.Equal(1, room.GetInt(2));

            NetChatConnect chat = new NetChatConnect();
            VarStore entered = null;
            VarStore message = null;
            bool loggedIn = false;
            chat.RegisterLoginChat(args => loggedIn = true);
            chat.RegistCallback(S2CChatMsgType.S2C_EnterRoom, args => entered = args);
            chat.RegistCallback(S2CChatMsgType.S2C_SignalMsgChat, args => message = args);
            try
            {
                // A login string the server never issued gets no login callback within 300 ms of
                // updates.
                chat.SetLoginStr("chat:stale");
                DateTime until = DateTime.UtcNow.AddMilliseconds(300);
                while (DateTime.UtcNow < until)
                {
                    chat.UpdateChatSys();
                    Thread.Sleep(2);
                }
                Assert.False(loggedIn);

                // The first reply's fourth value is the login string the server issued for this
                // role.
                chat.SetLoginStr(login.GetString(3));
                PumpChat(chat, () => loggedIn);
                Assert.True(chat.bLoginSuccess);

                VarStore enter = VarStore.CreateVarStore();
                // The room reply's fifth value is sent to enter the room, and its fourth must
                // match what the enter reply carries at index 1.
                enter.AddString(room.GetString(4));
                Assert.True(chat.Send(C2SChatMsgType.C2S_EnterRoom, enter));
                PumpChat(chat, () => entered != null);
                Assert.Equal(room.GetInt(3), entered.GetInt(1));

                VarStore say = VarStore.CreateVarStore();
                // The int64 from the enter reply goes back as the first value of the room message.
                say.AddInt64(entered.GetInt64(2));
                say.AddString("hello");
                say.AddString(string.Empty);
                Assert.True(chat.Send(C2SChatMsgType.C2S_SignalRoomChat, say));
                PumpChat(chat, () => message != null);
                // The message names its sender by the role created above.
                Assert.Equal("Talker", message.GetString(2));
                Assert.Equal("hello", message.GetString(4));
            }
            finally
            {
                // The chat socket is torn down even when an assert fails.
                chat.UnInitNetWork();
            }
        }

        /// <summary>
        /// Same ten-second deadline as Pump, but drives the chat connection's UpdateChatSys instead
        /// of the game socket.
        /// </summary>
        private static void PumpChat(NetChatConnect chat, Func<bool> done)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                chat.UpdateChatSys();
                Thread.Sleep(2);
            }
        }

        [Fact]
        public void ServerDroppingTheLinkRaisesClose()
        {
            ConnectToGame("dave", "pw");
            bool closed = false;
            mSock.RegistCallBack(NetEventCode.on_close, args => closed = true);
            // Unlike a client disconnect, the server dropping the link does raise on_close once
            // messages are processed.
            mServer.Stop();
            Pump(() => closed);
            Assert.False(mSock.Connected());
        }
    }
}
