// Stand-in for the game's chat server (see Program.cs): logins by the strings the game server
// hands out on message 208, rooms per channel, room chat passed to everyone in the room.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Civilization.Core.Var;
using ClientNet;
using Fm_ChatNet;

namespace GameServerStandIn
{
    public class ChatServer
    {
        private class ChatRoom
        {
            public long Id;
            public int Channel;
            public readonly List<ChatSession> Members = new List<ChatSession>();
        }

        private class ChatSession
        {
            public NetworkStream Stream;
            public ServerRole Role;
        }

        private readonly object mLock = new object();
        private readonly Dictionary<string, ServerRole> mLogins = new Dictionary<string, ServerRole>();
        private readonly Dictionary<string, ChatRoom> mRoomKeys = new Dictionary<string, ChatRoom>();
        private readonly Dictionary<long, ChatRoom> mRooms = new Dictionary<long, ChatRoom>();
        private readonly Dictionary<int, ChatRoom> mChannels = new Dictionary<int, ChatRoom>();
        private TcpListener mListener;
        private long mNextRoomId = 1;

        public int Port { get; private set; }

        public void Start()
        {
            mListener = new TcpListener(IPAddress.Loopback, 0);
            mListener.Start();
            Port = ((IPEndPoint)mListener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            mListener.Stop();
        }

        public TcpClient Accept()
        {
            return mListener.AcceptTcpClient();
        }

        /// <summary>
        /// A new login string for the role; the one it had before stops working.
        /// </summary>
        public string IssueLogin(ServerRole role)
        {
            string key = "chat:" + Guid.NewGuid().ToString("N");
            lock (mLock)
            {
                foreach (KeyValuePair<string, ServerRole> pair in new List<KeyValuePair<string, ServerRole>>(mLogins))
                {
                    if (pair.Value == role)
                        mLogins.Remove(pair.Key);
                }
                mLogins[key] = role;
            }
            return key;
        }

        /// <summary>
        /// The string that lets a logged-in client into the channel's room (one room a channel).
        /// </summary>
        public string IssueRoom(int channel)
        {
            lock (mLock)
            {
                ChatRoom room;
                if (!mChannels.TryGetValue(channel, out room))
                {
                    room = new ChatRoom { Id = mNextRoomId++, Channel = channel };
                    mChannels.Add(channel, room);
                    mRooms.Add(room.Id, room);
                    mRoomKeys.Add("room:" + room.Id, room);
                }
                return "room:" + room.Id;
            }
        }

        public void Serve(TcpClient client)
        {
            client.NoDelay = true;
            ChatSession session = new ChatSession { Stream = client.GetStream() };
            try
            {
                while (true)
                {
                    int code;
                    VarStore args = NetMessage.Read(session.Stream, out code);
                    if (args == null)
                        break;
                    lock (mLock)
                    {
                        Handle(session, (C2SChatMsgType)code, args);
                    }
                }
            }
            finally
            {
                lock (mLock)
                {
                    foreach (ChatRoom room in mRooms.Values)
                        room.Members.Remove(session);
                }
            }
        }

        private static void Send(ChatSession session, S2CChatMsgType code, VarStore args)
        {
            lock (session)
            {
                NetMessage.Write(session.Stream, (int)code, args);
            }
        }

        private void Handle(ChatSession session, C2SChatMsgType code, VarStore args)
        {
            if (code == C2SChatMsgType.C2S_Login)
            {
                ServerRole role;
                mLogins.TryGetValue(args.GetString(0), out role);
                session.Role = role;
                VarStore answer = VarStore.CreateVarStore();
                answer.AddInt(role != null ? 0 : 1);
                Send(session, S2CChatMsgType.S2C_Login, answer);
                return;
            }
            if (session.Role == null)
                return;
            ChatRoom room;
            switch (code)
            {
                case C2SChatMsgType.C2S_EnterRoom:
                    if (!mRoomKeys.TryGetValue(args.GetString(0), out room))
                        return;
                    if (!room.Members.Contains(session))
                        room.Members.Add(session);
                    VarStore entered = VarStore.CreateVarStore();
                    entered.AddInt(0);
                    entered.AddInt(room.Channel);
                    entered.AddInt64(room.Id);
                    Send(session, S2CChatMsgType.S2C_EnterRoom, entered);
                    break;
                case C2SChatMsgType.C2S_LeaveRoom:
                    if (mRooms.TryGetValue(args.GetInt64(0), out room) && room.Members.Remove(session))
                    {
                        VarStore left = VarStore.CreateVarStore();
                        left.AddInt64(room.Id);
                        Send(session, S2CChatMsgType.S2C_LeaveRoom, left);
                    }
                    break;
                case C2SChatMsgType.C2S_SignalRoomChat:
                    // roomId, content, extra data: to everyone in the room, the sender too.
                    if (!mRooms.TryGetValue(args.GetInt64(0), out room) || !room.Members.Contains(session))
                        return;
                    VarStore chat = VarStore.CreateVarStore();
                    chat.AddInt64(room.Id);
                    chat.AddInt(room.Channel);
                    chat.AddString(session.Role.Name);
                    chat.AddString(session.Role.Ident.ToString());
                    chat.AddString(args.GetString(1));
                    chat.AddString("{\"time\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "}");
                    foreach (ChatSession member in room.Members)
                        Send(member, S2CChatMsgType.S2C_SignalMsgChat, chat);
                    break;
                default:
                    Console.WriteLine("ChatServer: " + code + " not served");
                    break;
            }
        }
    }
}
