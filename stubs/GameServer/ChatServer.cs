// Stand-in for the game's chat server (see Program.cs): logins by the strings the game server
// hands out on message 208, rooms per channel, room chat passed to everyone in the room, and
// letters from one role to another, handed on at once or kept until the addressee logs in.
using System;
using System.Collections.Generic;
using System.IO;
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
            public string Key;
            public readonly List<ChatSession> Members = new List<ChatSession>();
            // The room's last lines, each as S2C_SignalMsgChat carries it.
            public readonly List<VarStore> Lines = new List<VarStore>();
        }

        // Lines a room keeps for those who come in later.
        private const int ROOM_LINES_KEPT = 50;

        private class ChatSession
        {
            public NetworkStream Stream;
            public ServerRole Role;
        }

        /// <summary>
        /// A private message: the sender's name and profile string, the addressee's uid, the text,
        /// when it was sent (ms) and whether it has reached the addressee.
        /// </summary>
        public class ChatLetter
        {
            public int Channel;
            public string From;
            public string FromInfo;
            public string To;
            public string Content;
            public long Time;
            public bool Delivered;
        }

        private readonly object mLock = new object();
        private readonly Dictionary<string, ServerRole> mLogins = new Dictionary<string, ServerRole>();
        private readonly Dictionary<string, ChatRoom> mRoomKeys = new Dictionary<string, ChatRoom>();
        private readonly Dictionary<long, ChatRoom> mRooms = new Dictionary<long, ChatRoom>();
        private readonly Dictionary<int, ChatRoom> mChannels = new Dictionary<int, ChatRoom>();
        // Rooms of one group on a channel, by "channel:group".
        private readonly Dictionary<string, ChatRoom> mGroupRooms = new Dictionary<string, ChatRoom>();
        private readonly List<ChatSession> mSessions = new List<ChatSession>();
        // The profile string each role's client last gave the game server (ChatContentInfo.ExtraData).
        private readonly Dictionary<ServerRole, string> mRoleInfo = new Dictionary<ServerRole, string>();
        private readonly List<ChatLetter> mLetters = new List<ChatLetter>();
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
        /// The profile string that goes with the role's chat lines and letters.
        /// </summary>
        public void SetRoleInfo(ServerRole role, string info)
        {
            lock (mLock)
            {
                mRoleInfo[role] = info ?? string.Empty;
            }
        }

        private string RoleInfo(ServerRole role)
        {
            string info;
            return mRoleInfo.TryGetValue(role, out info) && !string.IsNullOrEmpty(info) ? info : role.Ident.ToString();
        }

        /// <summary>
        /// What was said in the channel's room, oldest first: sender name, then the line.
        /// </summary>
        public List<KeyValuePair<string, string>> RoomLines(int channel)
        {
            lock (mLock)
            {
                List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>>();
                ChatRoom room;
                if (mChannels.TryGetValue(channel, out room))
                {
                    foreach (VarStore line in room.Lines)
                        lines.Add(new KeyValuePair<string, string>(line.GetString(2), line.GetString(4)));
                }
                return lines;
            }
        }

        /// <summary>
        /// The letters sent to the role with this uid, oldest first.
        /// </summary>
        public List<ChatLetter> LettersTo(string uid)
        {
            lock (mLock)
            {
                return mLetters.FindAll(l => l.To == uid);
            }
        }

        /// <summary>
        /// The string that lets a logged-in client into the channel's room (one room a channel).
        /// </summary>
        public string IssueRoom(int channel)
        {
            return IssueRoom(channel, string.Empty);
        }

        /// <summary>
        /// The string that lets a logged-in client into the room of one group (an alliance) on
        /// the channel; rooms of other groups have strings of their own.
        /// </summary>
        public string IssueRoom(int channel, string group)
        {
            if (!string.IsNullOrEmpty(group))
            {
                lock (mLock)
                {
                    ChatRoom room;
                    string name = channel + ":" + group;
                    if (!mGroupRooms.TryGetValue(name, out room))
                    {
                        room = new ChatRoom { Id = mNextRoomId++, Channel = channel };
                        mGroupRooms.Add(name, room);
                        mRooms.Add(room.Id, room);
                        room.Key = "room:" + Guid.NewGuid().ToString("N");
                        mRoomKeys.Add(room.Key, room);
                    }
                    return room.Key;
                }
            }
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
                    mSessions.Remove(session);
                    foreach (ChatRoom room in mRooms.Values)
                        room.Members.Remove(session);
                }
            }
        }

        /// <summary>
        /// channel, sender name, sender profile, content, {"time":ms}.
        /// </summary>
        private static VarStore LetterArgs(VarStore args, ChatLetter letter)
        {
            args.AddInt(letter.Channel);
            args.AddString(letter.From);
            args.AddString(letter.FromInfo);
            args.AddString(letter.Content);
            args.AddString("{\"time\":" + letter.Time + "}");
            return args;
        }

        /// <summary>
        /// The letters that came while the role was away, in one message: their count, then each.
        /// </summary>
        private void SendKeptLetters(ChatSession session)
        {
            string uid = session.Role.Ident.ToString();
            List<ChatLetter> kept = mLetters.FindAll(l => !l.Delivered && l.To == uid);
            if (kept.Count == 0)
                return;
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(kept.Count);
            foreach (ChatLetter letter in kept)
            {
                LetterArgs(args, letter);
                letter.Delivered = true;
            }
            Send(session, S2CChatMsgType.S2C_OffLineSecretChat, args);
        }

        private static void Send(ChatSession session, S2CChatMsgType code, VarStore args)
        {
            lock (session)
            {
                try
                {
                    NetMessage.Write(session.Stream, (int)code, args);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    // A client that has gone hears nothing more; its own session ends as its socket
                    // closes, not the session whose message was sent on to it.
                }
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
                if (role != null)
                {
                    if (!mSessions.Contains(session))
                        mSessions.Add(session);
                    SendKeptLetters(session);
                }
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
                    if (room.Lines.Count > 0)
                    {
                        // What was said before: the count, then each line's six values.
                        VarStore history = VarStore.CreateVarStore();
                        history.AddInt(room.Lines.Count);
                        foreach (VarStore line in room.Lines)
                            history.Append(line);
                        Send(session, S2CChatMsgType.S2C_MultiMsgChat, history);
                    }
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
                    chat.AddString(RoleInfo(session.Role));
                    chat.AddString(args.GetString(1));
                    chat.AddString("{\"time\":" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "}");
                    room.Lines.Add(chat);
                    if (room.Lines.Count > ROOM_LINES_KEPT)
                        room.Lines.RemoveAt(0);
                    foreach (ChatSession member in room.Members)
                        Send(member, S2CChatMsgType.S2C_SignalMsgChat, chat);
                    break;
                case C2SChatMsgType.C2S_SecretChat:
                    // channel, target server, addressee uid, addressee name, content, profile.
                    ChatLetter letter = new ChatLetter
                    {
                        Channel = args.GetInt(0),
                        From = session.Role.Name,
                        FromInfo = RoleInfo(session.Role),
                        To = args.GetString(2),
                        Content = args.GetString(4),
                        Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    };
                    mLetters.Add(letter);
                    foreach (ChatSession member in mSessions)
                    {
                        if (member.Role != null && member.Role.Ident.ToString() == letter.To)
                        {
                            Send(member, S2CChatMsgType.S2C_OnLineSecretChat, LetterArgs(VarStore.CreateVarStore(), letter));
                            letter.Delivered = true;
                        }
                    }
                    break;
                default:
                    Console.WriteLine("ChatServer: " + code + " not served");
                    break;
            }
        }
    }
}
