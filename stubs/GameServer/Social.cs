// Stand-in for the game's server: its social messages (see Program.cs): the chat requests (111),
// the mailbox (305), friends, contacts and block lists (313), other players' profiles and reports
// (125), all kept in the roles' own tables and the world's memory.
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using ClientNet;
using SysUtils;

namespace GameServerStandIn
{
    /// <summary>
    /// A report of one role against another (125, sub-command 3).
    /// </summary>
    public class ServerReport
    {
        public ServerRole From;
        public string Against;
        public int Kind;
        public string Text;
        public string Quote;
    }

    public partial class ServerWorld
    {
        // 305/405 sub-commands and results (MailPanelService.SystemMailSubMsg, SystemMailResultCode).
        private const int MAIL_DELETE = 1;
        private const int MAIL_DELETE_ALL = 2;
        private const int MAIL_PICK = 3;
        private const int MAIL_PICK_ALL = 4;
        private const int MAIL_READ = 5;
        private const int MAIL_MASS = 6;
        private const int MAIL_GROUP = 7;
        private const int MAIL_FAILED = 0;
        private const int MAIL_SUCCESS = 1;
        private const int MAIL_UNPICKED = 2;
        private const int MAIL_NOT_FOUND = 4;
        // SYETEM_MAIL_TYPE.MAIL_TYPE_GUILD and MAIL_TYPE_GUILD_GROUP.
        private const int MAIL_TYPE_GUILD = 2;
        private const int MAIL_TYPE_GUILD_GROUP = 5;
        // Columns of system_mail_rec (MailData.SetData).
        private const int MAIL_COL_READ = 7;
        private const int MAIL_COL_PICKED = 8;

        // 313 sub-commands (FriendsDataService.CS_SUB_MSG) and the block-list answers on 413.
        private const int FRIEND_ADD = 2;
        private const int FRIEND_CONFIRM = 3;
        private const int FRIEND_REFUSE = 4;
        private const int FRIEND_DELETE = 5;
        private const int BLACK_ADD = 6;
        private const int BLACK_DELETE = 7;
        private const int CONTACT_ADD = 11;
        private const int CONTACT_DELETE = 12;
        private const int ASK_IN_BLACK = 13;
        private const int IN_BLACK = 0;
        private const int NOT_IN_BLACK = 1;

        // 111 sub-requests and their 208 answers (ChatLogic).
        // The alliance channel (ChatTypeData.CHATROOMTYPE_GUILD).
        private const int CHANNEL_GUILD = 3;
        private const int CHAT_UID_BY_NAME = 1;
        private const int CHAT_WORLD = 2;
        private const int CHAT_WORLD_HEARD = 3;
        private const int CHAT_AREA = 4;
        private const int CHAT_TRANSLATED = 10;
        private const int CHAT_ANSWER_UID = 4;
        private const int CHAT_ANSWER_WORLD_YES = 6;
        private const int CHAT_ANSWER_AREA_YES = 8;
        // The world room's lines a role may send each day (GameConfig WorldChatCost, first part).
        public const int WORLD_CHAT_FREE = 10;

        private const int PLAYER_INFO = 2;
        private const int PLAYER_REPORT = 3;

        private int mNextMailSerial = 1;

        /// <summary>Every report made, oldest first.</summary>
        public readonly List<ServerReport> Reports = new List<ServerReport>();

        partial void ServeSocial()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_CHAT_ROOM] = OnChatRequest;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_SYSTEM_MAIL] = OnMail;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_FRIEND] = OnFriend;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_PLAYER] = OnPlayer;
        }

        /// <summary>
        /// The social tables every role brings into the scene, empty until something fills them.
        /// </summary>
        partial void PrepareSocial(ServerRole role)
        {
            Table(role, RecordNameDefine.RECORDNAME_MAILRECORD, 9);
            Table(role, RecordNameDefine.RECORDNAME_FRIENDS, 4);
            Table(role, RecordNameDefine.RECORDNAME_APPLYFRIENDS, 5);
            Table(role, RecordNameDefine.RECORDNAME_CONTACTS, 4);
            Table(role, RecordNameDefine.RECORDNAME_BLACKLIST, 4);
        }

        private static ServerTable Table(ServerRole role, string name, int cols)
        {
            ServerTable table;
            if (!role.Tables.TryGetValue(name, out table))
            {
                table = new ServerTable { Cols = cols };
                role.Tables.Add(name, table);
            }
            return table;
        }

        /// <summary>How many roles the world holds, on all accounts.</summary>
        public int RoleCount
        {
            get
            {
                lock (mLock)
                {
                    int count = 0;
                    foreach (ServerAccount account in mAccounts.Values)
                        count += account.Roles.Count;
                    return count;
                }
            }
        }

        /// <summary>The role of that name, on any account.</summary>
        public ServerRole FindRole(string name)
        {
            foreach (ServerAccount account in mAccounts.Values)
            {
                foreach (ServerRole role in account.Roles)
                {
                    if (role.Name == name)
                        return role;
                }
            }
            return null;
        }

        private List<GameSession> SessionsOf(ServerRole role)
        {
            return mSessions.FindAll(s => s.Role == role);
        }

        private static string PropString(ServerRole role, string name)
        {
            IVar value;
            if (!role.Props.TryGetValue(name, out value))
                return string.Empty;
            return (value.GetVarType() == VAR_TYPE.VAR_TYPE_WIDESTR ? value.GetWideStr() : value.GetString()) ?? string.Empty;
        }

        /// <summary>
        /// Adds a row to the role's table and tells each of its clients (on_record_add_row).
        /// </summary>
        private void AddRow(ServerRole role, string name, VarStore row)
        {
            ServerTable table = role.Tables[name];
            table.Rows.Add(row);
            foreach (GameSession session in SessionsOf(role))
            {
                VarStore args = VarStore.CreateVarStore();
                args.AddUniqueID(role.Ident);
                args.AddString(name);
                args.AddInt(table.Rows.Count - 1);
                args.AddInt(1);
                args.Append(row);
                session.Send(NetEventCode.on_record_add_row, args);
            }
        }

        private void RemoveRow(ServerRole role, string name, int row)
        {
            role.Tables[name].Rows.RemoveAt(row);
            foreach (GameSession session in SessionsOf(role))
            {
                VarStore args = VarStore.CreateVarStore();
                args.AddUniqueID(role.Ident);
                args.AddString(name);
                args.AddInt(row);
                session.Send(NetEventCode.on_record_remove_row, args);
            }
        }

        private void SetCell(ServerRole role, string name, int row, int col, VAR_TYPE type, object value)
        {
            VarStore old = role.Tables[name].Rows[row];
            VarStore cells = VarStore.CreateVarStore();
            for (int i = 0; i < old.GetCount(); i++)
            {
                if (i == col)
                    cells.AddVar(new VarValue(type, value));
                else
                    cells.AddVar(old.GetVar(i));
            }
            role.Tables[name].Rows[row] = cells;
            foreach (GameSession session in SessionsOf(role))
            {
                VarStore args = VarStore.CreateVarStore();
                args.AddUniqueID(role.Ident);
                args.AddString(name);
                args.AddInt(row);
                args.AddInt(col);
                args.AddVar(new VarValue(type, value));
                session.Send(NetEventCode.on_record_single_grid, args);
            }
        }

        /// <summary>The row whose first column (a uid or serial number) is key, or -1.</summary>
        private static int FindRow(ServerRole role, string name, string key)
        {
            List<VarStore> rows = role.Tables[name].Rows;
            return rows.FindIndex(r => r.GetString(0) == key);
        }

        private static int FindRowByName(ServerRole role, string name, string playerName)
        {
            List<VarStore> rows = role.Tables[name].Rows;
            return rows.FindIndex(r => r.GetWideStr(1) == playerName);
        }

        #region Chat

        /// <summary>
        /// 111: 0 the role's chat login (its profile string kept for its lines) and rooms (the
        /// world's, and its alliance's when it has one), 1 a role's uid by
        /// name, 2 leave to speak in the world room, 3 a world line heard, 4 leave to speak in the
        /// area room, 10 a translation used.
        /// </summary>
        private void OnChatRequest(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            switch (args.GetInt(0))
            {
                case 0:
                    mChat.SetRoleInfo(role, args.GetCount() > 1 ? args.GetString(1) : string.Empty);
                    OnChatRoom(session, args);
                    // A member of an alliance also gets its alliance's room.
                    string guild = PropString(role, "GuildName");
                    if (!string.IsNullOrEmpty(guild))
                    {
                        VarStore room = VarStore.CreateVarStore();
                        room.AddInt(1);
                        room.AddInt(CHANNEL_GUILD);
                        room.AddString(mChat.IssueRoom(CHANNEL_GUILD, guild));
                        SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CHATROOM, room);
                    }
                    break;
                case CHAT_UID_BY_NAME:
                    {
                        string name = args.GetWideStr(1);
                        ServerRole other = FindRole(name);
                        VarStore answer = VarStore.CreateVarStore();
                        answer.AddInt(CHAT_ANSWER_UID);
                        answer.AddWideStr(name);
                        answer.AddString(other != null ? other.Ident.ToString() : string.Empty);
                        answer.AddInt(args.GetInt(2));
                        SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CHATROOM, answer);
                    }
                    break;
                case CHAT_WORLD:
                    {
                        // The day's free lines are counted on WorldChatCount; past them the line
                        // is refused (7).
                        int used = PropInt(role, "WorldChatCount");
                        VarStore answer = VarStore.CreateVarStore();
                        if (used < WORLD_CHAT_FREE)
                        {
                            ChangeProp(session, "WorldChatCount", VAR_TYPE.VAR_TYPE_INT, used + 1);
                            answer.AddInt(CHAT_ANSWER_WORLD_YES);
                        }
                        else
                        {
                            answer.AddInt(CHAT_ANSWER_WORLD_YES + 1);
                        }
                        SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CHATROOM, answer);
                    }
                    break;
                case CHAT_WORLD_HEARD:
                    break;
                case CHAT_AREA:
                    {
                        ChangeProp(session, "ContinetChatCount", VAR_TYPE.VAR_TYPE_INT, PropInt(role, "ContinetChatCount") + 1);
                        VarStore answer = VarStore.CreateVarStore();
                        answer.AddInt(CHAT_ANSWER_AREA_YES);
                        SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CHATROOM, answer);
                    }
                    break;
                case CHAT_TRANSLATED:
                    ChangeProp(session, "TranslationCount", VAR_TYPE.VAR_TYPE_INT, PropInt(role, "TranslationCount") + 1);
                    break;
                default:
                    Console.WriteLine("GameServer: chat request " + args.GetInt(0) + " not served");
                    break;
            }
        }

        #endregion

        #region Mail

        /// <summary>
        /// Puts a mail into the role's box (system_mail_rec), unread, its attachment untaken; the
        /// role's client sees it at once when it is in the game.
        /// </summary>
        public string PostMail(ServerRole role, int type, string sender, string title, string content, string attachment)
        {
            lock (mLock)
            {
                PrepareSocial(role);
                string serial = "mail" + mNextMailSerial++;
                VarStore row = VarStore.CreateVarStore();
                row.AddString(serial);
                row.AddInt(type);
                row.AddWideStr(sender);
                row.AddWideStr(title);
                row.AddWideStr(content);
                row.AddString(attachment ?? string.Empty);
                row.AddInt64(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                row.AddInt(0);
                row.AddInt(0);
                AddRow(role, RecordNameDefine.RECORDNAME_MAILRECORD, row);
                return serial;
            }
        }

        private static bool Unpicked(VarStore mail)
        {
            return !string.IsNullOrEmpty(mail.GetString(5)) && mail.GetInt(MAIL_COL_PICKED) == 0;
        }

        /// <summary>
        /// 305: the sub-command, then its values; 405 answers with the sub-command and a result.
        /// Delete, pick and read name a mail by serial number; a mail whose attachment is still
        /// there is not deleted. Mass and group mail go to every other role of the sender's
        /// alliance or squad.
        /// </summary>
        private void OnMail(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            string rec = RecordNameDefine.RECORDNAME_MAILRECORD;
            List<VarStore> box = role.Tables[rec].Rows;
            int sub = args.GetInt(0);
            int result = MAIL_SUCCESS;
            switch (sub)
            {
                case MAIL_DELETE:
                    {
                        int row = FindRow(role, rec, args.GetString(1));
                        if (row < 0)
                            result = MAIL_NOT_FOUND;
                        else if (Unpicked(box[row]))
                            result = MAIL_UNPICKED;
                        else
                            RemoveRow(role, rec, row);
                    }
                    break;
                case MAIL_DELETE_ALL:
                    for (int row = box.Count - 1; row >= 0; row--)
                    {
                        if (box[row].GetInt(MAIL_COL_READ) == 1 && !Unpicked(box[row]))
                            RemoveRow(role, rec, row);
                    }
                    break;
                case MAIL_PICK:
                    {
                        int row = FindRow(role, rec, args.GetString(1));
                        if (row < 0)
                            result = MAIL_NOT_FOUND;
                        else if (!Unpicked(box[row]))
                            result = MAIL_FAILED;
                        else
                            SetCell(role, rec, row, MAIL_COL_PICKED, VAR_TYPE.VAR_TYPE_INT, 1);
                    }
                    break;
                case MAIL_PICK_ALL:
                    result = MAIL_FAILED;
                    for (int row = 0; row < box.Count; row++)
                    {
                        if (Unpicked(box[row]))
                        {
                            SetCell(role, rec, row, MAIL_COL_PICKED, VAR_TYPE.VAR_TYPE_INT, 1);
                            result = MAIL_SUCCESS;
                        }
                    }
                    break;
                case MAIL_READ:
                    {
                        int row = FindRow(role, rec, args.GetString(1));
                        if (row < 0)
                            result = MAIL_NOT_FOUND;
                        else if (box[row].GetInt(MAIL_COL_READ) == 0)
                            SetCell(role, rec, row, MAIL_COL_READ, VAR_TYPE.VAR_TYPE_INT, 1);
                    }
                    break;
                case MAIL_MASS:
                case MAIL_GROUP:
                    {
                        string prop = sub == MAIL_MASS ? "GuildName" : "GroupName";
                        string content = args.GetWideStr(sub == MAIL_MASS ? 1 : 2);
                        string group = PropString(role, prop);
                        if (string.IsNullOrEmpty(group))
                        {
                            result = MAIL_FAILED;
                            break;
                        }
                        foreach (ServerAccount account in mAccounts.Values)
                        {
                            foreach (ServerRole other in account.Roles)
                            {
                                if (other != role && PropString(other, prop) == group)
                                    PostMail(other, sub == MAIL_MASS ? MAIL_TYPE_GUILD : MAIL_TYPE_GUILD_GROUP, role.Name, group, content, string.Empty);
                            }
                        }
                    }
                    break;
                default:
                    Console.WriteLine("GameServer: mail sub-command " + sub + " not served");
                    return;
            }
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(sub);
            answer.AddInt(result);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_SYSTEM_MAIL, answer);
        }

        #endregion

        #region Friends

        /// <summary>uid, name, portrait, alliance: a row of the friend, contact and block tables.</summary>
        private static VarStore PlayerRow(ServerRole role)
        {
            VarStore row = VarStore.CreateVarStore();
            row.AddString(role.Ident.ToString());
            row.AddWideStr(role.Name);
            row.AddInt(PropInt(role, "PhotoID"));
            row.AddWideStr(PropString(role, "GuildName"));
            return row;
        }

        private void RemoveByName(ServerRole role, string table, string name)
        {
            int row = FindRowByName(role, table, name);
            if (row >= 0)
                RemoveRow(role, table, row);
        }

        /// <summary>
        /// 313: the sub-command, then the other role's name. A request lands in the other's
        /// friend_apply_rec (not when either blocks the other, or they are friends already);
        /// confirming makes both friends; a friendship ends on both sides; blocking also ends it.
        /// 13 asks whether the other role blocks this one (413: 0 yes, 1 no with name and uid).
        /// </summary>
        private void OnFriend(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            int sub = args.GetInt(0);
            string name = args.GetWideStr(1);
            ServerRole other = FindRole(name);
            if (other == null || other == role)
            {
                Console.WriteLine("GameServer: friend sub-command " + sub + " names no other role");
                return;
            }
            PrepareSocial(other);
            string friends = RecordNameDefine.RECORDNAME_FRIENDS;
            string applies = RecordNameDefine.RECORDNAME_APPLYFRIENDS;
            string contacts = RecordNameDefine.RECORDNAME_CONTACTS;
            string blacks = RecordNameDefine.RECORDNAME_BLACKLIST;
            switch (sub)
            {
                case ASK_IN_BLACK:
                    {
                        VarStore answer = VarStore.CreateVarStore();
                        if (FindRowByName(other, blacks, role.Name) >= 0)
                        {
                            answer.AddInt(IN_BLACK);
                        }
                        else
                        {
                            answer.AddInt(NOT_IN_BLACK);
                            answer.AddWideStr(other.Name);
                            answer.AddString(other.Ident.ToString());
                        }
                        SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_FRIEND, answer);
                    }
                    break;
                case FRIEND_ADD:
                    if (FindRowByName(other, blacks, role.Name) < 0 && FindRowByName(role, blacks, name) < 0
                        && FindRowByName(role, friends, name) < 0 && FindRowByName(other, applies, role.Name) < 0)
                    {
                        VarStore row = PlayerRow(role);
                        row.AddWideStr(args.GetCount() > 2 ? args.GetWideStr(2) : string.Empty);
                        AddRow(other, applies, row);
                    }
                    break;
                case FRIEND_CONFIRM:
                    if (FindRowByName(role, applies, name) >= 0)
                    {
                        RemoveByName(role, applies, name);
                        RemoveByName(other, applies, role.Name);
                        if (FindRowByName(role, friends, name) < 0)
                            AddRow(role, friends, PlayerRow(other));
                        if (FindRowByName(other, friends, role.Name) < 0)
                            AddRow(other, friends, PlayerRow(role));
                    }
                    break;
                case FRIEND_REFUSE:
                    RemoveByName(role, applies, name);
                    break;
                case FRIEND_DELETE:
                    RemoveByName(role, friends, name);
                    RemoveByName(other, friends, role.Name);
                    break;
                case BLACK_ADD:
                    RemoveByName(role, friends, name);
                    RemoveByName(other, friends, role.Name);
                    RemoveByName(role, applies, name);
                    if (FindRowByName(role, blacks, name) < 0)
                        AddRow(role, blacks, PlayerRow(other));
                    break;
                case BLACK_DELETE:
                    RemoveByName(role, blacks, name);
                    break;
                case CONTACT_ADD:
                    if (FindRowByName(role, contacts, name) < 0)
                        AddRow(role, contacts, PlayerRow(other));
                    break;
                case CONTACT_DELETE:
                    RemoveByName(role, contacts, name);
                    break;
                default:
                    Console.WriteLine("GameServer: friend sub-command " + sub + " not served");
                    break;
            }
        }

        #endregion

        #region Players

        /// <summary>
        /// 125: 2 asks for a role's profile by name (220: 2, then the profile as
        /// RoleInfoPanelService reads it, and the medals it shows, as OtherLordPanelService reads
        /// them); 3 reports a role (name, kind, text, quoted text), kept in
        /// Reports.
        /// </summary>
        private void OnPlayer(GameSession session, VarStore args)
        {
            int sub = args.GetInt(0);
            if (sub == PLAYER_REPORT)
            {
                string name = args.GetWideStr(1);
                if (FindRole(name) == null)
                    return;
                Reports.Add(new ServerReport { From = session.Role, Against = name, Kind = args.GetInt(2), Text = args.GetWideStr(3), Quote = args.GetWideStr(4) });
                return;
            }
            if (sub != PLAYER_INFO)
            {
                Console.WriteLine("GameServer: player sub-command " + sub + " not served");
                return;
            }
            ServerRole other = FindRole(args.GetWideStr(1));
            if (other == null)
                return;
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(PLAYER_INFO);
            answer.AddWideStr(PropString(other, "GuildName"));
            answer.AddWideStr(other.Name);
            answer.AddInt(NobilityOf(other));
            answer.AddInt(PropInt(other, "Prestige"));
            // lands, sub-cities and extra cities: held and allowed
            for (int i = 0; i < 6; i++)
                answer.AddInt(0);
            answer.AddInt(PropInt(other, "Contribution"));
            answer.AddInt(PropInt(other, "ExploitCur"));
            answer.AddWideStr(PropString(other, "PlayerNotice"));
            answer.AddInt(PropInt(other, "PhotoID"));
            answer.AddInt(PropInt(other, "Level"));
            // armies, soldiers (held and allowed), heroes, main city x and y
            for (int i = 0; i < 7; i++)
                answer.AddInt(0);
            answer.AddInt(PropInt(other, "HonourNobility"));
            answer.AddInt(PropInt(other, "HeadFrameID"));
            answer.AddWideStr(string.Empty);
            answer.AddInt(0);
            List<string> medals = MedalsShown(other);
            answer.AddInt64(medals.Count);
            foreach (string medal in medals)
                answer.AddString(medal);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_SERVER_PLAYER, answer);
        }

        #endregion
    }
}
