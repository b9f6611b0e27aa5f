// Stand-in for the game's server: its alliances (custom message 301, answered on 401), see Program.cs.
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using ClientNet;

namespace GameServerStandIn
{
    public class ServerAllianceLog
    {
        public long Time;
        public int Type;
        public string Content;
        // The log panel's tab (AliLogEventType): the members' comings and goings unless said.
        public Civilization.GameLogic.Service.AliLogEventType Kind = Civilization.GameLogic.Service.AliLogEventType.Member;
    }

    public partial class ServerAlliance
    {
        public string Name;
        public string Short;
        public ServerRole Leader;
        public string Notice = string.Empty;
        // The members in the order they came, the leader first.
        public readonly List<ServerRole> Members = new List<ServerRole>();
        public readonly List<ServerRole> Applicants = new List<ServerRole>();
        public readonly List<ServerAllianceLog> Log = new List<ServerAllianceLog>();
    }

    /// <summary>
    /// Alliances live in the world. A role belongs to one at most: its GuildName, GuildShort,
    /// GuildPosition and GuildRight properties say which and with what rights (the leader holds every
    /// right, a member none). The leader accepts or refuses applicants; a member quits, the leader
    /// dismisses.
    /// </summary>
    public partial class ServerWorld
    {
        // Sub-commands of 301 (AllianceService.CS_SUB_MSG).
        private const int GUILD_CREATE = 0;
        private const int GUILD_LIST = 1;
        private const int GUILD_SEARCH = 2;
        private const int GUILD_APPLY = 3;
        private const int GUILD_CANCEL_APPLY = 4;
        private const int GUILD_ACCEPT = 5;
        private const int GUILD_REFUSE = 6;
        private const int GUILD_INFO = 7;
        private const int GUILD_MEMBERS = 8;
        private const int GUILD_APPLICANTS = 9;
        private const int GUILD_QUIT = 10;
        private const int GUILD_DISMISS = 12;
        private const int GUILD_NOTICE = 13;
        private const int GUILD_LOG = 34;
        private const int GUILD_OTHER_INFO = 43;

        // Sub-commands of 401 (AllianceService.SC_SUB_MSG).
        private const int GUILD_CREATE_RESULT = 0;
        private const int GUILD_SEARCH_RESULT = 1;
        private const int GUILD_APPLY_RESULT = 2;
        private const int GUILD_CANCEL_APPLY_RESULT = 3;
        private const int GUILD_ACCEPT_RESULT = 4;
        private const int GUILD_REFUSE_RESULT = 5;
        private const int GUILD_INFO_RESULT = 6;
        private const int GUILD_MEMBER_LIST = 7;
        private const int GUILD_APPLY_LIST = 8;
        private const int GUILD_NOTICE_RESULT = 9;
        private const int GUILD_QUIT_RESULT = 10;
        private const int GUILD_DISMISS_RESULT = 12;
        private const int GUILD_LOG_RESULT = 46;
        private const int GUILD_OTHER_INFO_RESULT = 55;
        private const int GUILD_RETURN = 77;

        // Log types (AllianceLogPanel.GuildLogType): joined, left.
        private const int GUILD_LOG_JOIN = 1;
        private const int GUILD_LOG_LEAVE = 2;

        // Member identity of the leader (AllianceService.IdentityDefine.IDENTITY_LEADER) and the
        // leader's position (AllianceService.LeaderID).
        private const int IDENTITY_LEADER = 3;
        private const int POSITION_LEADER = 1;
        // Every right of RolePropertyManager.EAllianceRight (13 of them).
        private const int RIGHTS_ALL = (1 << 13) - 1;
        // The right to take in applicants (EAllianceRight.GUILD_AUZ_ADD_MEMBER).
        private const int RIGHT_ADD_MEMBER = 1 << 1;
        // The right to write the notice (EAllianceRight.GUILD_AUZ_CHANGE_MODIFY_NOTICE).
        private const int RIGHT_MODIFY_NOTICE = 1 << 9;
        private const int ALLIANCE_MAX_MEMBERS = 50;

        private readonly Dictionary<string, ServerAlliance> mAlliances = new Dictionary<string, ServerAlliance>();

        partial void ServeAlliance()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD] = OnAlliance;
            ServeAllianceFunds();
            ServeConquerShop();
            ServeAllianceBuild();
            ServeAllianceWar();
        }

        /// <summary>The alliance of that name, or null.</summary>
        public ServerAlliance FindAlliance(string name)
        {
            lock (mLock)
            {
                ServerAlliance alliance;
                mAlliances.TryGetValue(name ?? string.Empty, out alliance);
                return alliance;
            }
        }

        private ServerAlliance AllianceOf(ServerRole role)
        {
            return FindAlliance(PropString(role, "GuildName"));
        }

        private void OnAlliance(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            ServerAlliance own = AllianceOf(role);
            switch (args.GetInt(0))
            {
                case GUILD_CREATE:
                    CreateAlliance(session, args.GetWideStr(1), args.GetWideStr(2));
                    break;
                case GUILD_LIST:
                    SendAllianceList(session, new List<ServerAlliance>(mAlliances.Values));
                    break;
                case GUILD_SEARCH:
                    {
                        string word = args.GetWideStr(1) ?? string.Empty;
                        List<ServerAlliance> found = new List<ServerAlliance>();
                        foreach (ServerAlliance alliance in mAlliances.Values)
                        {
                            if (word.Length > 0 && alliance.Name.Contains(word))
                                found.Add(alliance);
                        }
                        SendAllianceList(session, found);
                    }
                    break;
                case GUILD_APPLY:
                    {
                        ServerAlliance alliance = FindAlliance(args.GetWideStr(1));
                        bool ok = own == null && alliance != null && !alliance.Applicants.Contains(role) && PropInt(role, "Level") >= alliance.ApplyLevel;
                        if (ok)
                            alliance.Applicants.Add(role);
                        SendAllianceAnswer(session, GUILD_APPLY_RESULT, ok ? 1 : 0, args.GetWideStr(1));
                    }
                    break;
                case GUILD_CANCEL_APPLY:
                    {
                        ServerAlliance alliance = FindAlliance(args.GetWideStr(1));
                        bool ok = alliance != null && alliance.Applicants.Remove(role);
                        SendAllianceAnswer(session, GUILD_CANCEL_APPLY_RESULT, ok ? 1 : 0, args.GetWideStr(1));
                    }
                    break;
                case GUILD_ACCEPT:
                case GUILD_REFUSE:
                    AnswerApplicant(session, own, args.GetInt(0) == GUILD_ACCEPT, args.GetWideStr(1));
                    break;
                case GUILD_INFO:
                    if (own == null)
                        SendAllianceAnswer(session, GUILD_RETURN);
                    else
                        SendAllianceInfo(session, own);
                    break;
                case GUILD_MEMBERS:
                    if (own != null)
                        SendMembers(session, own);
                    break;
                case GUILD_APPLICANTS:
                    if (own != null)
                        SendApplicants(session, own);
                    break;
                case GUILD_NOTICE:
                    {
                        bool ok = own != null && (PropInt(role, "GuildRight") & RIGHT_MODIFY_NOTICE) != 0;
                        if (ok)
                            own.Notice = args.GetWideStr(1) ?? string.Empty;
                        SendAllianceAnswer(session, GUILD_NOTICE_RESULT, ok ? 1 : 0, own != null ? own.Notice : string.Empty);
                    }
                    break;
                case GUILD_QUIT:
                    {
                        // The leader cannot walk out of the alliance; it dismisses it.
                        bool ok = own != null && own.Leader != role;
                        if (ok)
                        {
                            own.Members.Remove(role);
                            ReleaseMember(own, role);
                            AddAllianceLog(own, GUILD_LOG_LEAVE, role.Name);
                            LeaveAlliance(role);
                        }
                        SendAllianceAnswer(session, GUILD_QUIT_RESULT, ok ? 1 : 0);
                    }
                    break;
                case GUILD_DISMISS:
                    {
                        bool ok = own != null && own.Leader == role;
                        if (ok)
                        {
                            mAlliances.Remove(own.Name);
                            foreach (ServerAlliance other in mAlliances.Values)
                            {
                                other.Relations.Remove(own);
                                other.Requests.Remove(own);
                            }
                            foreach (ServerRole member in own.Members)
                                LeaveAlliance(member);
                        }
                        SendAllianceAnswer(session, GUILD_DISMISS_RESULT, ok ? 1 : 0);
                    }
                    break;
                case GUILD_LOG:
                    if (own != null)
                    {
                        VarStore answer = VarStore.CreateVarStore();
                        answer.AddInt(GUILD_LOG_RESULT);
                        answer.AddInt(own.Log.Count);
                        foreach (ServerAllianceLog log in own.Log)
                        {
                            answer.AddInt64(log.Time);
                            answer.AddInt(log.Type);
                            answer.AddWideStr(log.Content);
                            answer.AddInt((int)log.Kind);
                        }
                        SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
                    }
                    break;
                case GUILD_OTHER_INFO:
                    {
                        ServerAlliance alliance = FindAlliance(args.GetWideStr(1));
                        if (alliance != null)
                            SendOtherAlliance(session, alliance, RelationSeen(own, alliance, role));
                    }
                    break;
                default:
                    if (!OnAllianceHome(session, own, args) && !OnAllianceNation(session, own, args) && !OnAllianceDiplomacy(session, own, args)
                        && !OnAllianceRedPackets(session, own, args) && !OnAllianceShop(session, own, args)
                        && !OnAllianceCities(session, own, args) && !OnAllianceActivity(session, own, args))
                        Console.WriteLine("GameServer: alliance request " + args.GetInt(0) + " not served");
                    break;
            }
        }

        /// <summary>
        /// 0 (name, short name): a role in no alliance founds one under a name no other alliance
        /// holds, and leads it.
        /// </summary>
        private void CreateAlliance(GameSession session, string name, string shortName)
        {
            name = name == null ? string.Empty : name.Trim();
            shortName = shortName == null ? string.Empty : shortName.Trim();
            bool ok = name.Length > 0 && shortName.Length > 0 && AllianceOf(session.Role) == null && !mAlliances.ContainsKey(name);
            if (ok)
            {
                ServerAlliance alliance = new ServerAlliance { Name = name, Short = shortName, Leader = session.Role };
                mAlliances.Add(name, alliance);
                foreach (ServerAlliance other in mAlliances.Values)
                    other.Applicants.Remove(session.Role);
                JoinAlliance(session.Role, alliance, true);
            }
            SendAllianceAnswer(session, GUILD_CREATE_RESULT, ok ? 1 : 0);
        }

        /// <summary>
        /// 5 / 6 (applicant's name): one who may take in members accepts an applicant (who must be
        /// in no alliance yet) or turns it away; either way it leaves the applicants.
        /// </summary>
        private void AnswerApplicant(GameSession session, ServerAlliance own, bool accept, string name)
        {
            ServerRole applicant = own == null ? null : own.Applicants.Find(r => r.Name == name);
            bool ok = applicant != null && (PropInt(session.Role, "GuildRight") & RIGHT_ADD_MEMBER) != 0
                && (!accept || (AllianceOf(applicant) == null && own.Members.Count < ALLIANCE_MAX_MEMBERS));
            if (ok)
            {
                own.Applicants.Remove(applicant);
                if (accept)
                {
                    foreach (ServerAlliance other in mAlliances.Values)
                        other.Applicants.Remove(applicant);
                    JoinAlliance(applicant, own, false);
                }
            }
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(accept ? GUILD_ACCEPT_RESULT : GUILD_REFUSE_RESULT);
            answer.AddInt(ok ? 1 : 0);
            if (accept)
                answer.AddWideStr(name ?? string.Empty);
            else
                answer.AddString(name ?? string.Empty);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
        }

        private void JoinAlliance(ServerRole role, ServerAlliance alliance, bool leader)
        {
            alliance.Members.Add(role);
            AddAllianceLog(alliance, GUILD_LOG_JOIN, role.Name);
            SetRoleProp(role, "GuildShort", VAR_TYPE.VAR_TYPE_WIDESTR, alliance.Short);
            if (leader)
                PositionsOf(alliance)[0].Holder = role;
            SetRoleProp(role, "GuildState", VAR_TYPE.VAR_TYPE_INT, alliance.State);
            SetRoleProp(role, "JoinGuildDate", VAR_TYPE.VAR_TYPE_INT64, Now());
            UpdatePositionProps(role, alliance);
            SetRoleProp(role, "GuildName", VAR_TYPE.VAR_TYPE_WIDESTR, alliance.Name);
            SendMemberPasses(role, GUILD_ADD_PASS, alliance.Name);
        }

        private void LeaveAlliance(ServerRole role)
        {
            SendMemberPasses(role, GUILD_DEL_PASS, PropString(role, "GuildName"));
            SetRoleProp(role, "GuildName", VAR_TYPE.VAR_TYPE_WIDESTR, string.Empty);
            SetRoleProp(role, "GuildShort", VAR_TYPE.VAR_TYPE_WIDESTR, string.Empty);
            SetRoleProp(role, "GuildPosition", VAR_TYPE.VAR_TYPE_INT, 0);
            SetRoleProp(role, "GuildRight", VAR_TYPE.VAR_TYPE_INT, 0);
            SetRoleProp(role, "GuildPositionStr", VAR_TYPE.VAR_TYPE_WIDESTR, string.Empty);
            SetRoleProp(role, "GroupName", VAR_TYPE.VAR_TYPE_WIDESTR, string.Empty);
            SetRoleProp(role, "GuildState", VAR_TYPE.VAR_TYPE_INT, 0);
        }

        /// <summary>
        /// A property of any role; its clients in the game hear of the change.
        /// </summary>
        private void SetRoleProp(ServerRole role, string name, VAR_TYPE type, object value)
        {
            role.SetProp(name, type, value);
            foreach (GameSession session in SessionsOf(role))
                ChangeProp(session, name, type, value);
        }

        private static void AddAllianceLog(ServerAlliance alliance, int type, string content,
            Civilization.GameLogic.Service.AliLogEventType kind = Civilization.GameLogic.Service.AliLogEventType.Member)
        {
            alliance.Log.Add(new ServerAllianceLog { Time = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), Type = type, Content = content, Kind = kind });
        }

        private static void SendAllianceAnswer(GameSession session, int sub, params object[] values)
        {
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(sub);
            foreach (object value in values)
            {
                if (value is int)
                    answer.AddInt((int)value);
                else
                    answer.AddWideStr((string)value ?? string.Empty);
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
        }

        /// <summary>6: the role's own alliance, as AllianceService.OnAllianceInfo reads it.</summary>
        private static void SendAllianceInfo(GameSession session, ServerAlliance alliance)
        {
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(GUILD_INFO_RESULT);
            answer.AddWideStr(alliance.Name);
            answer.AddWideStr(alliance.Leader.Name);
            answer.AddInt(alliance.Level);
            answer.AddInt(alliance.Members.Count);
            answer.AddInt(ALLIANCE_MAX_MEMBERS);
            answer.AddInt64(alliance.Exp);
            answer.AddInt(0);
            answer.AddWideStr(alliance.Notice);
            answer.AddInt(alliance.Applicants.Count);
            answer.AddInt(0);
            answer.AddInt(alliance.State);
            answer.AddInt(0);
            answer.AddInt(alliance.Colour);
            answer.AddWideStr(alliance.Short);
            answer.AddInt(0);
            answer.AddInt(0);
            answer.AddInt(alliance.ApplyLevel);
            answer.AddInt(alliance.CloseDiplomacy);
            answer.AddInt(alliance.Orders);
            answer.AddInt(0);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
        }

        /// <summary>
        /// 55: another alliance as the other alliance's panel reads it (CreatAlliancePanelService).
        /// </summary>
        private static void SendOtherAlliance(GameSession session, ServerAlliance alliance, int[] relation)
        {
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(GUILD_OTHER_INFO_RESULT);
            answer.AddWideStr(alliance.Name);
            answer.AddInt(1);
            answer.AddWideStr(string.Empty);
            answer.AddInt(0);
            answer.AddInt(alliance.Members.Count);
            answer.AddInt(relation[0]);
            answer.AddInt(relation[1]);
            answer.AddWideStr(alliance.Leader.Name);
            answer.AddWideStr(alliance.Notice);
            answer.AddWideStr(alliance.Short);
            answer.AddInt(alliance.State);
            answer.AddInt(0);
            answer.AddInt(alliance.Colour);
            answer.AddInt(ALLIANCE_MAX_MEMBERS);
            answer.AddString(string.Empty);
            answer.AddInt(alliance.ApplyLevel);
            answer.AddInt(alliance.CloseDiplomacy);
            answer.AddInt(0);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
        }

        /// <summary>1: alliances as the create/join panel lists them (13 values each).</summary>
        private static void SendAllianceList(GameSession session, List<ServerAlliance> alliances)
        {
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(GUILD_SEARCH_RESULT);
            answer.AddInt(alliances.Count);
            foreach (ServerAlliance alliance in alliances)
            {
                answer.AddInt(0);
                answer.AddWideStr(alliance.Name);
                answer.AddWideStr(alliance.Leader.Name);
                answer.AddInt(alliance.Members.Count);
                answer.AddInt(0);
                answer.AddInt(0);
                answer.AddInt(0);
                answer.AddInt(0);
                answer.AddInt(alliance.Applicants.Contains(session.Role) ? 1 : 0);
                answer.AddInt(ALLIANCE_MAX_MEMBERS);
                answer.AddInt(0);
                answer.AddInt(0);
                answer.AddInt(PropInt(alliance.Leader, "Level"));
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
        }

        /// <summary>7: the members, in one page (AllianceMemberService.OnMemberList).</summary>
        private static void SendMembers(GameSession session, ServerAlliance alliance)
        {
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(GUILD_MEMBER_LIST);
            answer.AddInt(0);
            answer.AddInt(0);
            answer.AddInt(alliance.Members.Count);
            foreach (ServerRole member in alliance.Members)
            {
                bool leader = member == alliance.Leader;
                answer.AddWideStr(member.Name);
                for (int i = 0; i < 6; i++)
                    answer.AddInt(0);
                answer.AddInt(member.MainCityX);
                answer.AddInt(member.MainCityY);
                answer.AddInt(leader ? IDENTITY_LEADER : 0);
                answer.AddWideStr(PositionString(PositionOf(alliance, member)));
                answer.AddWideStr(GroupString(alliance, member));
                // A role not yet ennobled stands at the first rank of nobility (1).
                answer.AddInt(Math.Max(1, PropInt(member, "PlayerNobility")));
                answer.AddInt(PropInt(member, "Level"));
                answer.AddInt(0);
                answer.AddInt(0);
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
        }

        /// <summary>8: the applicants (AllianceMemberService.OnApplierList).</summary>
        private static void SendApplicants(GameSession session, ServerAlliance alliance)
        {
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(GUILD_APPLY_LIST);
            answer.AddInt(alliance.Applicants.Count);
            foreach (ServerRole applicant in alliance.Applicants)
            {
                answer.AddWideStr(applicant.Name);
                answer.AddInt(PropInt(applicant, "Level"));
                answer.AddInt(0);
                answer.AddInt(applicant.MainCityX);
                answer.AddInt(applicant.MainCityY);
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
        }
    }
}
