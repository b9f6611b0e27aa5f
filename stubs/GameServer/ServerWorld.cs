// Stand-in for the game's server: its in-memory world of accounts and roles (see Program.cs).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Net;
using ClientNet;
using SysUtils;

namespace GameServerStandIn
{
    public class ServerAccount
    {
        public string Name;
        public string Password;
        public int AccountId;
        public string ValidateString;
        public List<ServerRole> Roles = new List<ServerRole>();
    }

    public class ServerTable
    {
        public int Cols;
        public List<VarStore> Rows = new List<VarStore>();
    }

    public class ServerOrder
    {
        public string ProductId;
        public string OrderId;
        public bool Paid;
    }

    public partial class ServerRole
    {
        public int Index;
        public string Name;
        public UniqueID Ident;
        public ServerAccount Account;
        public readonly List<string> PropOrder = new List<string>();
        public readonly Dictionary<string, IVar> Props = new Dictionary<string, IVar>();
        public readonly Dictionary<string, ServerTable> Tables = new Dictionary<string, ServerTable>();
        // Orders made on message 600; each stays unpaid, as no billing service ever confirms one.
        public readonly List<ServerOrder> Orders = new List<ServerOrder>();
        // Days left on the month and quarter cards (0: none bought).
        public int MonthCardDays;
        public int QuarterCardDays;
        // The province of the role's start and its main city's tile (see Born.cs); null until chosen.
        public ServerProvince Province;
        public int MainCityX;
        public int MainCityY;

        public void SetProp(string name, VAR_TYPE type, object value)
        {
            if (!Props.ContainsKey(name))
                PropOrder.Add(name);
            Props[name] = new VarValue(type, value);
        }
    }

    /// <summary>
    /// Accounts are made at their first login, with the password given then; an account holds at
    /// most one role. Everything lives as long as the process.
    /// </summary>
    public partial class ServerWorld
    {
        public const int SERVER_ID = 1;
        public const int HEARTBEAT_SECONDS = 30;

        // Error codes this server answers with (see SendError).
        public const int ERROR_NOT_LOGGED_IN = 1002;
        public const int ERROR_ROLE_NAME_EMPTY = 1003;
        public const int ERROR_ROLE_NAME_USED = 1004;
        public const int ERROR_ROLE_LIMIT = 1005;
        public const int ERROR_ROLE_NOT_FOUND = 1006;

        private const int CUSTOM_HEARTBEAT = 17;
        // The system notice that prompts a text key (TIPSTYPE_SYSFUNCTION_PROMPT_MESSAGE).
        private const int NOTICE_PROMPT = 1;
        // The world channel (ChatTypeData.CHATROOMTYPE_WORLD).
        private const int CHANNEL_WORLD = 1;

        private static readonly UniqueID SceneIdent = new UniqueID(1, 1);

        private readonly object mLock = new object();
        private readonly Dictionary<string, ServerAccount> mAccounts = new Dictionary<string, ServerAccount>();
        private readonly Dictionary<int, Action<GameSession, VarStore>> mCustoms = new Dictionary<int, Action<GameSession, VarStore>>();
        private readonly List<GameSession> mSessions = new List<GameSession>();
        private int mNextAccountId = 1;
        private uint mNextIdent = 100;

        private readonly ChatServer mChat;

        public ServerWorld(ChatServer chat)
        {
            mChat = chat;
            mCustoms[CUSTOM_HEARTBEAT] = (session, args) => { };
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_PUSH] = OnPush;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_PHONE_BIND] = OnPhoneBind;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_PAY] = OnPay;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_CHAT_ROOM] = OnChatRoom;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_CREATE_ROLE] = OnCreateRoleArea;
            // Each area of the world registers its custom messages in a file of its own.
            ServeAccount();
            ServeCity();
            ServeWorldMap();
            ServeSocial();
            ServeShop();
            ServeTasks();
            ServeHeroes();
            ServeProfile();
            ServeArmy();
            ServeAlliance();
            ServeAssist();
            ServeTrend();
            ServeMarch();
            ServeTroops();
            ServeArena();
            ServeChallenge();
            ServeRuins();
            ServeTreasure();
            ServeWelfare();
            ServeGM();
            ServeQQWelfare();
            ServeSkins();
            ServeWarForts();
            ServeGameTime();
        }

        partial void ServeAccount();
        partial void ServeCity();
        partial void ServeWorldMap();
        partial void ServeSocial();
        partial void ServeShop();
        partial void ServeTasks();
        partial void ServeHeroes();
        partial void ServeProfile();
        partial void ServeArmy();
        partial void ServeAlliance();
        partial void ServeAssist();
        partial void ServeTrend();
        partial void ServeMarch();
        partial void ServeTroops();
        partial void ServeArena();
        partial void ServeChallenge();
        // Before the role's object goes to the client, its challenges (Challenge.cs).
        partial void ChallengeEntering(ServerRole role);
        // Once the client has taken the role in, its challenges are open (Challenge.cs).
        partial void ChallengeReady(GameSession session);
        partial void ServeRuins();
        partial void ServeTreasure();
        partial void ServeWelfare();
        // Before the role's object goes to the client, its wheels' buy counts (Welfare.cs).
        partial void WelfareEntering(ServerRole role);
        partial void ServeGM();
        // The role's styles (Skins.cs), and its style table before its object goes to the client.
        partial void ServeSkins();
        partial void SkinsEntering(ServerRole role);
        // The war effects and conscription of forts and the marches from them (WarForts.cs); they
        // share the talent books', marches' and forts' messages, so they come after those.
        partial void ServeWarForts();
        // The server's clock (GameTime.cs).
        partial void ServeGameTime();
        // Before the role's object goes to the client, its trade capacity and trade records (Bourse.cs).
        partial void BourseEntering(ServerRole role);
        // Once the client has taken the role in, the functions the world has on (Treasure.cs).
        partial void TreasureReady(GameSession session);
        partial void PrepareSocial(ServerRole role);
        // Before the role's object goes to the client, the quests and red notes it holds (Tasks.cs).
        partial void TasksEntering(ServerRole role);
        // Before the role's object goes to the client, the records of its profile (Profile.cs).
        partial void ProfileEntering(ServerRole role);
        // Before the role's object and views go to the client, its city offices (Assist.cs).
        partial void AssistEntering(ServerRole role);
        // Before the role's object goes to the client, its bookmarked tiles (WorldMap.cs).
        partial void WorldMapEntering(ServerRole role);
        // Before the role's object goes to the client, its era rewards (Trend.cs).
        partial void TrendEntering(ServerRole role);
        // Before the role's object goes to the client, its marches' tables (March.cs).
        partial void MarchEntering(ServerRole role);
        partial void TroopsEntering(ServerRole role);
        // Before the role's object goes to the client, its shop purchases; once it is in, the modules on (AllianceShop.cs).
        partial void AllianceShopEntering(ServerRole role);
        partial void AllianceShopReady(GameSession session);
        // Before the role's object goes to the client, the alliance activities running (AllianceActivity.cs).
        partial void AllianceActivityEntering(ServerRole role);
        // The QQ game hall's gifts (QQWelfare.cs): their messages, and before the role's object goes to the client, their state.
        partial void ServeQQWelfare();
        partial void QQWelfareEntering(ServerRole role);
        // Once the client has taken the role in, its quests (Tasks.cs).
        partial void TasksReady(GameSession session);
        // Once the client has taken the role in, the relations its map colours areas by (Regions.cs).
        partial void WorldMapReady(GameSession session);
        partial void EnterViews(GameSession session);
        // The role's armies, in the army view (Army.cs).
        partial void ArmyViews(GameSession session);
        partial void RankAddress(ref string address);

        /// <summary>
        /// 1 while more than 100 game sockets are open.
        /// </summary>
        public int Busy
        {
            get { lock (mLock) { return mSessions.Count > 100 ? 1 : 0; } }
        }

        public ServerAccount FindAccount(string name)
        {
            lock (mLock)
            {
                ServerAccount account;
                mAccounts.TryGetValue(name, out account);
                return account;
            }
        }

        public void Connected(GameSession session)
        {
            lock (mLock)
            {
                mSessions.Add(session);
            }
            string rank = string.Empty;
            RankAddress(ref rank);
            VarStore args = VarStore.CreateVarStore();
            args.AddString(rank);
            args.AddString("127.0.0.1");
            args.AddInt(mChat.Port);
            args.AddInt(HEARTBEAT_SECONDS);
            session.Send(NetEventCode.on_server_msg_version, args);
        }

        public void Disconnected(GameSession session)
        {
            lock (mLock)
            {
                mSessions.Remove(session);
            }
        }

        public void Handle(GameSession session, GameSender.Request request, VarStore args)
        {
            lock (mLock)
            {
                switch (request)
                {
                    case GameSender.Request.Login:
                        Login(session, args.GetString(0), args.GetString(1), null);
                        break;
                    case GameSender.Request.LoginByString:
                        Login(session, args.GetString(0), null, args.GetString(1));
                        break;
                    case GameSender.Request.LoginReconnect:
                        if (Login(session, args.GetString(0), args.GetString(1), args.GetString(2)) && !string.IsNullOrEmpty(args.GetString(5)))
                            ChooseRole(session, args.GetString(5));
                        break;
                    case GameSender.Request.CreateRole:
                        CreateRole(session, args.GetWideStr(1), args.GetInt(2));
                        break;
                    case GameSender.Request.ChooseRole:
                        ChooseRole(session, args.GetString(0));
                        break;
                    case GameSender.Request.Custom:
                        Custom(session, args);
                        break;
                    case GameSender.Request.ClientReady:
                        ClientReady(session);
                        TasksReady(session);
                        ChallengeReady(session);
                        TreasureReady(session);
                        WorldMapReady(session);
                        AllianceShopReady(session);
                        break;
                    default:
                        Console.WriteLine("GameServer: request " + request + " not served");
                        break;
                }
            }
        }

        /// <summary>
        /// A refusal at login or role creation is the connection's error, which ends it; once the
        /// session plays a role, it is the system prompt of the text key ErrorCode and the code,
        /// and the player stays in the game.
        /// </summary>
        private static void SendError(GameSession session, int code)
        {
            VarStore args = VarStore.CreateVarStore();
            if (session.Role == null)
            {
                args.AddInt(code);
                session.Send(NetEventCode.on_error_code, args);
                return;
            }
            args.AddInt(NOTICE_PROMPT);
            args.AddString("ErrorCode" + code);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_SYSINFO, args);
        }

        /// <summary>
        /// A password login makes the account if it is new, else the password must match; a login
        /// by string must bring the validate string this server last gave the account, or be the QQ
        /// game hall's string (QQHall.cs), which logs in the account of its OpenID, whatever the
        /// name, and makes it, with no password, if it is new. A good login gets a new validate
        /// string (on_charge_validstring) and the role list.
        /// </summary>
        private bool Login(GameSession session, string name, string password, string validate)
        {
            ServerAccount account;
            string hallId = password == null ? HallLogin(validate) : null;
            bool byHall = hallId != null;
            if (byHall)
                name = hallId;
            if (string.IsNullOrEmpty(name))
            {
                SendError(session, (int)EnumErrorCode.GS_LOGIN_PASSWORD_ERROR);
                return false;
            }
            if (!mAccounts.TryGetValue(name, out account))
            {
                if (validate != null && password == null && !byHall)
                {
                    SendError(session, (int)EnumErrorCode.GS_LOGIN_PASSWORD_ERROR);
                    return false;
                }
                account = new ServerAccount { Name = name, Password = password, AccountId = mNextAccountId++ };
                mAccounts.Add(name, account);
            }
            else
            {
                bool byString = !string.IsNullOrEmpty(validate) && validate == account.ValidateString;
                bool byPassword = password != null && password == account.Password;
                if (!byString && !byPassword && !byHall)
                {
                    SendError(session, (int)EnumErrorCode.GS_LOGIN_PASSWORD_ERROR);
                    return false;
                }
            }

            session.Account = account;
            account.ValidateString = account.Name + ":" + Guid.NewGuid().ToString("N");
            VarStore vstr = VarStore.CreateVarStore();
            vstr.AddString(account.ValidateString);
            session.Send(NetEventCode.on_charge_validstring, vstr);
            SendRoles(session);
            return true;
        }

        private void SendRoles(GameSession session)
        {
            VarStore args = VarStore.CreateVarStore();
            List<ServerRole> roles = session.Account.Roles;
            args.AddInt(roles.Count);
            foreach (ServerRole role in roles)
            {
                args.AddInt(role.Index);
                args.AddWideStr(role.Name);
                args.AddWideStr(string.Empty);
                args.AddInt(0);
                args.AddInt(0);
            }
            args.AddInt(0);
            session.Send(NetEventCode.on_login_succeed, args);
        }

        private void CreateRole(GameSession session, string name, int portrait)
        {
            if (session.Account == null)
            {
                SendError(session, ERROR_NOT_LOGGED_IN);
                return;
            }
            name = name == null ? string.Empty : name.Trim();
            if (name.Length == 0)
            {
                SendError(session, ERROR_ROLE_NAME_EMPTY);
                return;
            }
            if (session.Account.Roles.Count > 0)
            {
                SendError(session, ERROR_ROLE_LIMIT);
                return;
            }
            foreach (ServerAccount other in mAccounts.Values)
            {
                foreach (ServerRole r in other.Roles)
                {
                    if (r.Name == name)
                    {
                        SendError(session, ERROR_ROLE_NAME_USED);
                        return;
                    }
                }
            }

            ServerAccount account = session.Account;
            ServerRole role = new ServerRole { Index = account.Roles.Count, Name = name, Account = account, Ident = new UniqueID(mNextIdent++, 1) };
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            role.SetProp("Name", VAR_TYPE.VAR_TYPE_WIDESTR, name);
            role.SetProp("Uid", VAR_TYPE.VAR_TYPE_STRING, role.Ident.ToString());
            role.SetProp("Account", VAR_TYPE.VAR_TYPE_STRING, account.Name);
            role.SetProp("AccountUID", VAR_TYPE.VAR_TYPE_STRING, account.Name);
            role.SetProp("AccountID", VAR_TYPE.VAR_TYPE_INT, account.AccountId);
            role.SetProp("ServerID", VAR_TYPE.VAR_TYPE_INT, SERVER_ID);
            role.SetProp("Level", VAR_TYPE.VAR_TYPE_INT, 1);
            role.SetProp("PhotoID", VAR_TYPE.VAR_TYPE_INT, portrait);
            role.SetProp("FirstLoginFlag", VAR_TYPE.VAR_TYPE_INT, 1);
            role.SetProp("RoleCreateTime", VAR_TYPE.VAR_TYPE_INT64, now);
            role.SetProp("IsMainCityExist", VAR_TYPE.VAR_TYPE_INT, 0);
            role.Tables[RecordNameDefine.RECORDNAME_CITY] = new ServerTable { Cols = CITY_COLS };
            account.Roles.Add(role);
            SendRoles(session);
            MakeCity(role);
        }

        partial void MakeCity(ServerRole role);

        /// <summary>
        /// Puts the role in the scene: on_entry_scene, the views (hero, army, material), the
        /// player object, then on_record_table and on_view_change to say all has come.
        /// </summary>
        private void ChooseRole(GameSession session, string name)
        {
            ServerRole role = null;
            if (session.Account != null)
            {
                role = session.Account.Roles.Find(r => r.Name == name);
            }
            if (role == null)
            {
                SendError(session, session.Account == null ? ERROR_NOT_LOGGED_IN : ERROR_ROLE_NOT_FOUND);
                return;
            }
            session.Role = role;
            TasksEntering(role);
            ProfileEntering(role);
            AssistEntering(role);
            SkinsEntering(role);
            BourseEntering(role);
            WorldMapEntering(role);
            TrendEntering(role);
            MarchEntering(role);
            TroopsEntering(role);
            ChallengeEntering(role);
            WelfareEntering(role);
            AllianceShopEntering(role);
            AllianceActivityEntering(role);
            QQWelfareEntering(role);
            role.SetProp("RoleLoginTime", VAR_TYPE.VAR_TYPE_INT64, DateTimeOffset.UtcNow.ToUnixTimeSeconds());

            VarStore entry = VarStore.CreateVarStore();
            entry.AddUniqueID(role.Ident);
            entry.AddUniqueID(SceneIdent);
            session.Send(NetEventCode.on_entry_scene, entry);

            int[] views = { DataViewNameDefine.VIEWPORT_HERO, DataViewNameDefine.VIEWPORT_ARMY, DataViewNameDefine.VIEWPORT_MATERIAL };
            foreach (int view in views)
            {
                VarStore create = VarStore.CreateVarStore();
                create.AddInt(view);
                create.AddInt(0);
                create.AddInt(0);
                create.AddInt(0);
                session.Send(NetEventCode.on_create_view, create);
            }
            EnterViews(session);
            ArmyViews(session);

            PrepareSocial(role);
            VarStore obj = VarStore.CreateVarStore();
            obj.AddUniqueID(role.Ident);
            WriteContent(obj, role);
            session.Send(NetEventCode.on_add_object, obj);

            VarStore tables = VarStore.CreateVarStore();
            tables.AddUniqueID(role.Ident);
            session.Send(NetEventCode.on_record_table, tables);

            VarStore viewsDone = VarStore.CreateVarStore();
            viewsDone.AddInt(views.Length);
            session.Send(NetEventCode.on_view_change, viewsDone);
        }

        private static void WriteContent(VarStore args, ServerRole role)
        {
            WriteContent(args, role.PropOrder, role.Props, role.Tables);
        }

        /// <summary>
        /// An object's properties in their order, then its tables with their rows, as on_add_object
        /// and on_view_add carry them.
        /// </summary>
        private static void WriteContent(VarStore args, List<string> propOrder, Dictionary<string, IVar> props, Dictionary<string, ServerTable> tables)
        {
            args.AddInt(propOrder.Count);
            foreach (string name in propOrder)
            {
                args.AddString(name);
                args.AddVar(props[name]);
            }
            args.AddInt(tables.Count);
            foreach (KeyValuePair<string, ServerTable> pair in tables)
            {
                args.AddString(pair.Key);
                args.AddInt(pair.Value.Cols);
                args.AddInt(pair.Value.Rows.Count);
                foreach (VarStore row in pair.Value.Rows)
                {
                    args.Append(row);
                }
            }
        }

        /// <summary>
        /// An int property of the role; 0 when it has none of that name or type.
        /// </summary>
        private static int PropInt(ServerRole role, string name)
        {
            IVar value;
            return role.Props.TryGetValue(name, out value) && value.GetVarType() == VAR_TYPE.VAR_TYPE_INT ? value.GetInt() : 0;
        }

        /// <summary>
        /// Changes a property of the session's role and tells the client
        /// (on_object_property_change: ident, name, value).
        /// </summary>
        private static void ChangeProp(GameSession session, string name, VAR_TYPE type, object value)
        {
            session.Role.SetProp(name, type, value);
            VarStore args = VarStore.CreateVarStore();
            args.AddUniqueID(session.Role.Ident);
            args.AddString(name);
            args.AddVar(session.Role.Props[name]);
            session.Send(NetEventCode.on_object_property_change, args);
        }

        /// <summary>
        /// Appends a row to a table of the session's role and tells the client
        /// (on_record_add_row: ident, table, first row, row count, the row's values).
        /// </summary>
        private static void AddRow(GameSession session, string table, VarStore row)
        {
            ServerTable rows = session.Role.Tables[table];
            VarStore args = VarStore.CreateVarStore();
            args.AddUniqueID(session.Role.Ident);
            args.AddString(table);
            args.AddInt(rows.Rows.Count);
            args.AddInt(1);
            args.Append(row);
            rows.Rows.Add(row);
            session.Send(NetEventCode.on_record_add_row, args);
        }

        /// <summary>
        /// A custom message to the client (on_custom): 0, the message id, its values.
        /// </summary>
        private static void SendCustom(GameSession session, int id, VarStore payload)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(0);
            args.AddInt(id);
            args.Append(payload);
            session.Send(NetEventCode.on_custom, args);
        }

        /// <summary>
        /// A custom message is its id, then its values; one this server does not serve is noted
        /// and left unanswered.
        /// </summary>
        private void Custom(GameSession session, VarStore args)
        {
            int id = args.GetInt(0);
            Action<GameSession, VarStore> handler;
            if (!mCustoms.TryGetValue(id, out handler))
            {
                Console.WriteLine("GameServer: custom message " + id + " not served");
                return;
            }
            if (session.Role == null && id != CUSTOM_HEARTBEAT)
            {
                SendError(session, ERROR_NOT_LOGGED_IN);
                return;
            }
            VarStore payload = VarStore.CreateVarStore();
            payload.Append(args, 1, args.GetCount());
            handler(session, payload);
        }

        /// <summary>
        /// 349: 0, the client's language, three 0s, the push token. The language becomes the
        /// role's language_type.
        /// </summary>
        private void OnPush(GameSession session, VarStore args)
        {
            ChangeProp(session, "language_type", VAR_TYPE.VAR_TYPE_INT, args.GetInt(1));
        }

        /// <summary>
        /// 137: the bind state the client reached with the sign-in service (1 bound), kept as the
        /// role's PhoneBindState.
        /// </summary>
        private void OnPhoneBind(GameSession session, VarStore args)
        {
            ChangeProp(session, "PhoneBindState", VAR_TYPE.VAR_TYPE_INT, args.GetInt(0));
        }

        /// <summary>
        /// 111, request 0 (the role's chat data): the chat server's login string for the role
        /// (208, 0), then the key of the world room (208, 1, channel 1).
        /// </summary>
        private void OnChatRoom(GameSession session, VarStore args)
        {
            if (args.GetInt(0) != 0)
            {
                Console.WriteLine("GameServer: chat request " + args.GetInt(0) + " not served");
                return;
            }
            VarStore login = VarStore.CreateVarStore();
            login.AddInt(0);
            login.AddString(mChat.IssueLogin(session.Role));
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CHATROOM, login);
            VarStore room = VarStore.CreateVarStore();
            room.AddInt(1);
            room.AddInt(CHANNEL_WORLD);
            room.AddString(mChat.IssueRoom(CHANNEL_WORLD));
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CHATROOM, room);
        }

        /// <summary>
        /// 600: the sub-command, then its values; the answer (500) names the sub-command it
        /// answers. 1 (product, order id, ...) keeps the order, unpaid, and answers it so; 14
        /// answers the limited mall's list (none on sale here); 15 the role's month and quarter cards;
        /// 30 deactivates the role (Deactivation.cs).
        /// </summary>
        private void OnPay(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            VarStore answer = VarStore.CreateVarStore();
            switch (args.GetInt(0))
            {
                case 1:
                    ServerOrder order = new ServerOrder { ProductId = args.GetString(1), OrderId = args.GetString(2) };
                    role.Orders.Add(order);
                    answer.AddInt((int)PayShopCallBack.SC_PAY_RESPOND_ORDER);
                    answer.AddString(order.OrderId);
                    answer.AddInt(order.Paid ? 1 : 0);
                    break;
                case 19:
                    // The QQ game hall's session (QQHall.cs), which the client reads no answer to.
                    OnQQHallSession(session, args);
                    return;
                case 14:
                    answer.AddInt((int)PayShopCallBack.REFRESH_ADD_ITEM_MALL);
                    answer.AddInt(0);
                    answer.AddWideStr(string.Empty);
                    break;
                case 15:
                    answer.AddInt((int)PayShopCallBack.SC_QUERY_CARD_LEFT_DAY);
                    answer.AddInt(role.MonthCardDays > 0 ? 1 : 0);
                    answer.AddInt(role.MonthCardDays);
                    answer.AddInt(role.QuarterCardDays > 0 ? 1 : 0);
                    answer.AddInt(role.QuarterCardDays);
                    break;
                case 30:
                    OnDeactivate(session, args);
                    return;
                default:
                    Console.WriteLine("GameServer: pay sub-command " + args.GetInt(0) + " not served");
                    return;
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_PAY, answer);
        }
    }
}
