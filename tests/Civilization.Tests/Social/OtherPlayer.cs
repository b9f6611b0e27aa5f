using System;
using System.Collections.Generic;
using System.Threading;
using ClientNet;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Fm_ChatNet;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Social
{
    /// <summary>
    /// A second player beside the running game: an account logged in to the same game server through
    /// the client's own network classes, with its role in the scene and on the chat server, so that
    /// the game's player has someone to chat, mail or befriend. Pump() takes in what has come.
    /// </summary>
    public sealed class OtherPlayer : IDisposable
    {
        private readonly GameSock mSock = new GameSock();
        private readonly GameReceiver mReceiver;
        private readonly IGameSender mSender;
        private readonly NetChatConnect mChat = new NetChatConnect();
        private readonly List<KeyValuePair<int, VarStore>> mEvents = new List<KeyValuePair<int, VarStore>>();
        private bool mChatIn;
        // The rooms it is in, by channel.
        private readonly Dictionary<int, long> mRooms = new Dictionary<int, long>();
        // The profile string its lines and letters carry (ChatContentInfo.ExtraData's layout).
        private string mInfo;

        public string Name { get; private set; }

        public string Uid { get; private set; }

        /// <summary>Letters that reached this player on the chat server (S2C_OnLineSecretChat).</summary>
        public readonly List<VarStore> Letters = new List<VarStore>();

        /// <summary>Letters kept for this player while it was away (S2C_OffLineSecretChat).</summary>
        public readonly List<VarStore> KeptLetters = new List<VarStore>();

        /// <summary>Room lines this player heard.</summary>
        public readonly List<VarStore> RoomLines = new List<VarStore>();

        /// <summary>
        /// Logs the account in, making its role the first time; the role stands at the given level.
        /// </summary>
        public OtherPlayer(GameServer server, string account, string roleName, int level = 1)
        {
            Name = roleName;
            Assert.True(mSock.Init(null));
            mReceiver = (GameReceiver)mSock.GetGameReceiver();
            mReceiver.SetGameClient(new GameClient());
            mSender = mSock.GetGameSender();
            int[] codes = { NetEventCode.on_login_succeed, NetEventCode.on_add_object, NetEventCode.on_custom, NetEventCode.on_error_code };
            foreach (int code in codes)
            {
                int c = code;
                mReceiver.RegistCallBack(c, args => mEvents.Add(new KeyValuePair<int, VarStore>(c, args.Clone())));
            }
            mChat.RegisterLoginChat(args => mChatIn = true);
            mChat.RegistCallback(S2CChatMsgType.S2C_OnLineSecretChat, args => Letters.Add(args.Clone()));
            mChat.RegistCallback(S2CChatMsgType.S2C_OffLineSecretChat, args => KeptLetters.Add(args.Clone()));
            mChat.RegistCallback(S2CChatMsgType.S2C_SignalMsgChat, args => RoomLines.Add(args.Clone()));
            mChat.RegistCallback(S2CChatMsgType.S2C_EnterRoom, args => mRooms[args.GetInt(1)] = args.GetInt64(2));

            bool connected = false;
            mSock.RegistCallBack(NetEventCode.on_connected, args => connected = true);
            Assert.True(mSock.Connect("127.0.0.1", server.GamePort, "Wifi,Cable"));
            Until(() => connected);
            Assert.True(mSender.Login(account, "pw", "device"));
            Take(NetEventCode.on_login_succeed);
            if (mReceiver.GetRoleCount() == 0)
            {
                VarStore create = VarStore.CreateVarStore();
                create.AddInt(0);
                create.AddWideStr(roleName);
                create.AddInt(1);
                Assert.True(mSender.CreateRole(ref create));
                Take(NetEventCode.on_login_succeed);
            }
            server.World.FindRole(roleName).SetProp("Level", VAR_TYPE.VAR_TYPE_INT, level);
            Assert.True(mSender.ChooseRole(roleName));
            Uid = Take(NetEventCode.on_add_object).GetUniqueID(0).ToString();
            mInfo = Uid + "," + level + ",1,0,0,,,,1,0,0,Local,0";

            VarStore login = VarStore.CreateVarStore();
            login.AddInt(0);
            login.AddUTF8Str(mInfo);
            Assert.True(mSender.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_CHAT_ROOM, login));
            string loginStr = TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_CHATROOM).GetString(3);
            string roomKey = TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_CHATROOM).GetString(4);
            mChat.SetLoginStr(loginStr);
            Until(() => mChatIn);
            VarStore enter = VarStore.CreateVarStore();
            enter.AddString(roomKey);
            Assert.True(mChat.Send(C2SChatMsgType.C2S_EnterRoom, enter));
            Until(() => mRooms.ContainsKey(1));
        }

        /// <summary>
        /// Enters the room of the channel whose key the game server names next (the alliance's
        /// comes after the world's).
        /// </summary>
        public void EnterRoom(int channel)
        {
            VarStore key = TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_CHATROOM);
            Assert.Equal(1, key.GetInt(2));
            Assert.Equal(channel, key.GetInt(3));
            VarStore enter = VarStore.CreateVarStore();
            enter.AddString(key.GetString(4));
            Assert.True(mChat.Send(C2SChatMsgType.C2S_EnterRoom, enter));
            Until(() => mRooms.ContainsKey(channel));
        }

        /// <summary>A line in the world room.</summary>
        public void Say(string content)
        {
            Say(1, content);
        }

        /// <summary>A line in the room of the channel.</summary>
        public void Say(int channel, string content)
        {
            VarStore line = VarStore.CreateVarStore();
            line.AddInt64(mRooms[channel]);
            line.AddString(content);
            line.AddString(string.Empty);
            Assert.True(mChat.Send(C2SChatMsgType.C2S_SignalRoomChat, line));
        }

        public void Pump()
        {
            mSock.ProcessMessage();
            mChat.UpdateChatSys();
        }

        private void Until(Func<bool> done)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                Pump();
                Thread.Sleep(2);
            }
        }

        private VarStore Take(int code)
        {
            Until(() => mEvents.Exists(e => e.Key == code));
            int index = mEvents.FindIndex(e => e.Key == code);
            VarStore args = mEvents[index].Value;
            mEvents.RemoveAt(index);
            return args;
        }

        /// <summary>The next custom message with this id that came to this player.</summary>
        public VarStore TakeCustom(int id)
        {
            Until(() => mEvents.Exists(e => e.Key == NetEventCode.on_custom && e.Value.GetInt(1) == id));
            int index = mEvents.FindIndex(e => e.Key == NetEventCode.on_custom && e.Value.GetInt(1) == id);
            VarStore args = mEvents[index].Value;
            mEvents.RemoveAt(index);
            return args;
        }

        public void Custom(int id, VarStore payload)
        {
            Assert.True(mSender.Custom(id, payload));
        }

        /// <summary>A letter to another role, as ChatLogic writes one.</summary>
        public void SendLetter(string uid, string name, string content)
        {
            VarStore letter = VarStore.CreateVarStore();
            letter.AddInt(25);
            letter.AddString(string.Empty);
            letter.AddString(uid);
            letter.AddString(name);
            letter.AddString(content);
            letter.AddString(mInfo);
            Assert.True(mChat.Send(C2SChatMsgType.C2S_SecretChat, letter));
        }

        public void Dispose()
        {
            mChat.UnInitNetWork();
            mSock.Disconnect(true);
        }
    }

    /// <summary>
    /// The running game's own chat: logged in and in the world room, as it is a moment after entry.
    /// </summary>
    public static class GameChat
    {
        public static void Ready(Civilization.Tests.Support.RunningGame game)
        {
            Assert.True(game.FramesUntil(() => Civilization.GameLogic.API.Chat.getRoomId(Civilization.GameLogic.Chat.ChatTypeData.CHATROOMTYPE_WORLD) != 0, 300));
        }
    }

    /// <summary>
    /// The main HUD's buttons, as the player taps them once the HUD is up.
    /// </summary>
    public static class Hud
    {
        public const string Chat = "UICamera/MainPanel(Clone)/LeftBottomPart/TalkButton";
        public const string Mail = "UICamera/MainPanel(Clone)/RightBottomPart/LayoutGroup/MailButton";
        public const string Rank = "UICamera/MainPanel(Clone)/RightBottomPart/RankButton";

        public static void Click(Civilization.Tests.Support.RunningGame game, string button)
        {
            Assert.True(game.FramesUntil(() => UnityEngine.GameObject.Find(button) != null, 300));
            game.Run("click " + button);
        }
    }
}
