// Stand-in for the game's server: an alliance's posts, rights, groups and settings (sub-commands of
// custom message 301, answered on 401), see Alliance.cs.
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    /// <summary>
    /// A post of an alliance: one of the posts of the PositionConf table (type 0) or one the leader
    /// named (type 1). It holds a set of rights (bit PriorityID - 1, as GuildRight) and at most one
    /// member. Its holder leads a group of members named after the post.
    /// </summary>
    public class ServerPosition
    {
        public int Id;
        public string Name = string.Empty;
        public int Type;
        public int Rights;
        public ServerRole Holder;
    }

    public partial class ServerAlliance
    {
        // The posts, the leader's first.
        public readonly List<ServerPosition> Positions = new List<ServerPosition>();
        // The group each member is in (the post whose holder leads it); a member in none is in the
        // default group.
        public readonly Dictionary<ServerRole, ServerPosition> Groups = new Dictionary<ServerRole, ServerPosition>();
        // The lowest level an applicant must have (0: none), and whether other alliances may not
        // ask for relations (1).
        public int ApplyLevel;
        public int CloseDiplomacy;
        public int NextPositionId = 100;
    }

    public partial class ServerWorld
    {
        private const int GUILD_ASSIGN_POS = 15;
        private const int GUILD_MODIFY_PRIV = 16;
        private const int GUILD_CREATE_POS = 17;
        private const int GUILD_MOVE_TO_GROUP = 18;
        private const int GUILD_REPLACE_POS = 19;
        private const int GUILD_MOVE_OUT_GROUP = 20;
        private const int GUILD_CLEAR_GROUP = 21;
        private const int GUILD_LEAVE_POS = 23;
        private const int GUILD_EXPEL_POS = 24;
        private const int GUILD_DELETE_POS = 25;
        private const int GUILD_POS_INFO = 26;
        private const int GUILD_POS_RIGHT = 27;
        private const int GUILD_GROUP_NUM = 28;
        private const int GUILD_GROUP_MEMBERS = 29;
        private const int GUILD_POS_ASSIGN_INFO = 30;
        private const int GUILD_SETTING = 66;

        private const int GUILD_ASSIGN_POS_RESULT = 14;
        private const int GUILD_CREATE_POS_RESULT = 15;
        private const int GUILD_DELETE_POS_RESULT = 16;
        private const int GUILD_LEAVE_POS_RESULT = 18;
        private const int GUILD_EXPEL_POS_RESULT = 19;
        private const int GUILD_MODIFY_PRIV_RESULT = 21;
        private const int GUILD_REPLACE_POS_RESULT = 23;
        private const int GUILD_MOVE_TO_GROUP_RESULT = 28;
        private const int GUILD_MOVE_OUT_GROUP_RESULT = 30;
        private const int GUILD_POS_INFO_RESULT = 35;
        private const int GUILD_POS_RIGHT_RESULT = 36;
        private const int GUILD_GROUP_NUM_RESULT = 37;
        private const int GUILD_GROUP_MEMBERS_RESULT = 38;
        private const int GUILD_POS_ASSIGN_INFO_RESULT = 40;
        private const int GUILD_CLEAR_GROUP_RESULT = 45;

        // The right to change posts and their rights (EAllianceRight.GUILD_AUZ_TABLE_MODIFY) and
        // to lead a group (GUILD_AUZ_GROUP_MANAGER).
        private const int RIGHT_TABLE_MODIFY = 1 << 0;
        private const int RIGHT_GROUP_MANAGER = 1 << 6;
        private const int RIGHT_COUNT = 13;
        private const int MAX_CUSTOM_POSITIONS = 5;

        // Log types of the posts and groups (AllianceLogPanel.GuildLogType), on the events' tab.
        private const int GUILD_LOG_ASSIGN_POS = 5;
        private const int GUILD_LOG_DELETE_POS = 11;
        private const int GUILD_LOG_MODIFY_PRIV = 12;
        private const int GUILD_LOG_ADD_POS = 13;
        private const int GUILD_LOG_MOVE_TO_GROUP = 14;

        private static void AddHomeLog(ServerAlliance alliance, int type, params string[] values)
        {
            AddAllianceLog(alliance, type, string.Join(",", values), Civilization.GameLogic.Service.AliLogEventType.AlliaEvent);
        }

        /// <summary>
        /// The alliance's posts; a new alliance has those of the PositionConf table: the leader's
        /// (every right), the deputy's and the officer's.
        /// </summary>
        private static List<ServerPosition> PositionsOf(ServerAlliance alliance)
        {
            if (alliance.Positions.Count == 0)
            {
                alliance.Positions.Add(new ServerPosition { Id = POSITION_LEADER, Rights = RIGHTS_ALL });
                alliance.Positions.Add(new ServerPosition { Id = 2, Rights = RIGHT_TABLE_MODIFY | RIGHT_ADD_MEMBER | (1 << 2) | RIGHT_GROUP_MANAGER | RIGHT_MODIFY_NOTICE });
                alliance.Positions.Add(new ServerPosition { Id = 3, Rights = RIGHT_ADD_MEMBER | RIGHT_GROUP_MANAGER });
            }
            return alliance.Positions;
        }

        private static ServerPosition PositionOf(ServerAlliance alliance, ServerRole role)
        {
            return PositionsOf(alliance).Find(p => p.Holder == role);
        }

        /// <summary>A post as the client reads it: "id;name;type", or empty for none.</summary>
        private static string PositionString(ServerPosition position)
        {
            return position == null ? string.Empty : position.Id + ";" + position.Name + ";" + position.Type;
        }

        /// <summary>The group a member is in: its own post's if it holds one, else the one it was put in.</summary>
        private static ServerPosition GroupOf(ServerAlliance alliance, ServerRole role)
        {
            ServerPosition own = PositionOf(alliance, role);
            if (own != null && own.Id != POSITION_LEADER)
                return own;
            ServerPosition group;
            alliance.Groups.TryGetValue(role, out group);
            return group;
        }

        private static string GroupString(ServerAlliance alliance, ServerRole role)
        {
            return PositionString(GroupOf(alliance, role));
        }

        /// <summary>The role's post, its rights and its group, as its properties tell the client.</summary>
        private void UpdatePositionProps(ServerRole role, ServerAlliance alliance)
        {
            ServerPosition position = PositionOf(alliance, role);
            SetRoleProp(role, "GuildPosition", VAR_TYPE.VAR_TYPE_INT, position != null ? position.Id : 0);
            SetRoleProp(role, "GuildRight", VAR_TYPE.VAR_TYPE_INT, position != null ? position.Rights : 0);
            SetRoleProp(role, "GuildPositionStr", VAR_TYPE.VAR_TYPE_WIDESTR, PositionString(position));
            SetRoleProp(role, "GroupName", VAR_TYPE.VAR_TYPE_WIDESTR, GroupString(alliance, role));
        }

        /// <summary>A member leaving the alliance gives up its post and its group.</summary>
        private void ReleaseMember(ServerAlliance alliance, ServerRole role)
        {
            ServerPosition position = PositionOf(alliance, role);
            if (position != null)
                Vacate(alliance, position);
            alliance.Groups.Remove(role);
        }

        /// <summary>The post loses its holder, and its group's members go back to the default group.</summary>
        private void Vacate(ServerAlliance alliance, ServerPosition position)
        {
            ServerRole holder = position.Holder;
            position.Holder = null;
            foreach (ServerRole member in new List<ServerRole>(alliance.Groups.Keys))
            {
                if (alliance.Groups[member] == position)
                {
                    alliance.Groups.Remove(member);
                    UpdatePositionProps(member, alliance);
                }
            }
            if (holder != null && alliance.Members.Contains(holder))
                UpdatePositionProps(holder, alliance);
        }

        private bool MayChangePositions(ServerAlliance alliance, ServerRole role)
        {
            return alliance.Leader == role || (PropInt(role, "GuildRight") & RIGHT_TABLE_MODIFY) != 0;
        }

        /// <summary>The sub-commands of 301 that run the alliance's home; false for any other.</summary>
        private bool OnAllianceHome(GameSession session, ServerAlliance own, VarStore args)
        {
            ServerRole role = session.Role;
            int sub = args.GetInt(0);
            if (own == null)
                return sub >= GUILD_ASSIGN_POS && sub <= GUILD_POS_ASSIGN_INFO || sub == GUILD_SETTING;
            List<ServerPosition> positions = PositionsOf(own);
            switch (sub)
            {
                case GUILD_POS_INFO:
                    {
                        VarStore answer = Answer(GUILD_POS_INFO_RESULT);
                        answer.AddInt(positions.Count);
                        foreach (ServerPosition position in positions)
                        {
                            answer.AddInt(position.Id);
                            answer.AddWideStr(position.Name);
                            answer.AddInt(position.Type);
                            answer.AddWideStr(position.Holder != null ? position.Holder.Name : string.Empty);
                        }
                        SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
                    }
                    return true;
                case GUILD_POS_RIGHT:
                    {
                        ServerPosition position = positions.Find(p => p.Id == args.GetInt(1));
                        List<int> rights = new List<int>();
                        for (int i = 0; position != null && i < RIGHT_COUNT; i++)
                        {
                            if ((position.Rights & (1 << i)) != 0)
                                rights.Add(i + 1);
                        }
                        VarStore answer = Answer(GUILD_POS_RIGHT_RESULT);
                        answer.AddInt(args.GetInt(1));
                        answer.AddInt64(rights.Count);
                        foreach (int right in rights)
                            answer.AddString(right.ToString());
                        SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
                    }
                    return true;
                case GUILD_MODIFY_PRIV:
                    {
                        // The rights named are flipped; the leader's post keeps every right.
                        ServerPosition position = positions.Find(p => p.Id == args.GetInt(1));
                        bool ok = position != null && position.Id != POSITION_LEADER && MayChangePositions(own, role);
                        if (ok)
                        {
                            int before = position.Rights;
                            int count = args.GetInt(2);
                            for (int i = 0; i < count; i++)
                            {
                                int right = args.GetInt(3 + i);
                                if (right >= 1 && right <= RIGHT_COUNT)
                                    position.Rights ^= 1 << (right - 1);
                            }
                            if (position.Holder != null)
                                UpdatePositionProps(position.Holder, own);
                            AddHomeLog(own, GUILD_LOG_MODIFY_PRIV, role.Name, PositionString(position),
                                (position.Rights & ~before).ToString(), (before & ~position.Rights).ToString());
                        }
                        SendAllianceAnswer(session, GUILD_MODIFY_PRIV_RESULT, ok ? 1 : 0);
                    }
                    return true;
                case GUILD_CREATE_POS:
                    {
                        string name = (args.GetWideStr(1) ?? string.Empty).Trim();
                        bool ok = name.Length > 0 && !name.Contains(";") && MayChangePositions(own, role)
                            && positions.FindAll(p => p.Type == 1).Count < MAX_CUSTOM_POSITIONS && !positions.Exists(p => p.Name == name);
                        ServerPosition position = null;
                        if (ok)
                        {
                            position = new ServerPosition { Id = own.NextPositionId++, Name = name, Type = 1 };
                            positions.Add(position);
                            AddHomeLog(own, GUILD_LOG_ADD_POS, role.Name, PositionString(position));
                        }
                        if (ok)
                            SendAllianceAnswer(session, GUILD_CREATE_POS_RESULT, 1, position.Id, position.Name);
                        else
                            SendAllianceAnswer(session, GUILD_CREATE_POS_RESULT, 0);
                    }
                    return true;
                case GUILD_DELETE_POS:
                    {
                        ServerPosition position = positions.Find(p => p.Id == args.GetInt(1) && p.Type == 1);
                        bool ok = position != null && MayChangePositions(own, role);
                        if (ok)
                        {
                            Vacate(own, position);
                            positions.Remove(position);
                            AddHomeLog(own, GUILD_LOG_DELETE_POS, role.Name, PositionString(position));
                        }
                        if (ok)
                            SendAllianceAnswer(session, GUILD_DELETE_POS_RESULT, 1, position.Id);
                        else
                            SendAllianceAnswer(session, GUILD_DELETE_POS_RESULT, 0);
                    }
                    return true;
                case GUILD_POS_ASSIGN_INFO:
                    {
                        List<ServerPosition> posts = positions.FindAll(p => p.Id != POSITION_LEADER);
                        VarStore answer = Answer(GUILD_POS_ASSIGN_INFO_RESULT);
                        answer.AddInt(posts.Count);
                        foreach (ServerPosition position in posts)
                        {
                            answer.AddInt(position.Id);
                            answer.AddInt(position.Type);
                            answer.AddWideStr(position.Name);
                            answer.AddWideStr(position.Holder != null ? position.Holder.Name : string.Empty);
                        }
                        SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
                    }
                    return true;
                case GUILD_ASSIGN_POS:
                case GUILD_REPLACE_POS:
                    {
                        // Assign: (member, post), the post vacant. Replace: (holder, member, post).
                        bool replace = sub == GUILD_REPLACE_POS;
                        string name = args.GetWideStr(replace ? 2 : 1);
                        ServerRole member = own.Members.Find(r => r.Name == name);
                        ServerPosition position = positions.Find(p => p.Id == args.GetInt(replace ? 3 : 2));
                        bool ok = member != null && member != own.Leader && position != null && position.Id != POSITION_LEADER
                            && MayChangePositions(own, role)
                            && (replace ? position.Holder != null && position.Holder.Name == args.GetWideStr(1) : position.Holder == null);
                        if (ok)
                        {
                            ServerPosition old = PositionOf(own, member);
                            if (old != null)
                                Vacate(own, old);
                            if (position.Holder != null)
                                Vacate(own, position);
                            own.Groups.Remove(member);
                            position.Holder = member;
                            UpdatePositionProps(member, own);
                            AddHomeLog(own, GUILD_LOG_ASSIGN_POS, role.Name, member.Name, PositionString(position));
                        }
                        SendAllianceAnswer(session, replace ? GUILD_REPLACE_POS_RESULT : GUILD_ASSIGN_POS_RESULT, ok ? 1 : 0);
                    }
                    return true;
                case GUILD_EXPEL_POS:
                case GUILD_LEAVE_POS:
                    {
                        ServerRole member = sub == GUILD_LEAVE_POS ? role : own.Members.Find(r => r.Name == args.GetWideStr(1));
                        ServerPosition position = member == null ? null : PositionOf(own, member);
                        bool ok = position != null && position.Id != POSITION_LEADER && (sub == GUILD_LEAVE_POS || MayChangePositions(own, role));
                        if (ok)
                            Vacate(own, position);
                        SendAllianceAnswer(session, sub == GUILD_LEAVE_POS ? GUILD_LEAVE_POS_RESULT : GUILD_EXPEL_POS_RESULT, ok ? 1 : 0);
                    }
                    return true;
                case GUILD_GROUP_NUM:
                    {
                        List<ServerPosition> groups = positions.FindAll(p => p.Id != POSITION_LEADER && p.Holder != null);
                        VarStore answer = Answer(GUILD_GROUP_NUM_RESULT);
                        answer.AddInt(groups.Count + 1);
                        answer.AddWideStr(string.Empty);
                        answer.AddWideStr(string.Empty);
                        answer.AddInt(own.Members.FindAll(m => GroupOf(own, m) == null).Count);
                        foreach (ServerPosition group in groups)
                        {
                            answer.AddWideStr(PositionString(group));
                            answer.AddWideStr(group.Holder.Name);
                            answer.AddInt(own.Members.FindAll(m => GroupOf(own, m) == group).Count);
                        }
                        SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
                    }
                    return true;
                case GUILD_GROUP_MEMBERS:
                    {
                        string name = args.GetWideStr(1) ?? string.Empty;
                        List<ServerRole> members = own.Members.FindAll(m => GroupString(own, m) == name);
                        VarStore answer = Answer(GUILD_GROUP_MEMBERS_RESULT);
                        answer.AddInt(1);
                        answer.AddInt(0);
                        answer.AddInt(members.Count);
                        foreach (ServerRole member in members)
                        {
                            ServerPosition position = PositionOf(own, member);
                            answer.AddWideStr(member.Name);
                            for (int i = 0; i < 6; i++)
                                answer.AddInt(0);
                            answer.AddInt(member.MainCityX);
                            answer.AddInt(member.MainCityY);
                            answer.AddInt(member == own.Leader ? IDENTITY_LEADER : 0);
                            answer.AddInt(position != null && position == GroupOf(own, member) ? 1 : 0);
                            answer.AddInt(PropInt(member, "Level"));
                            answer.AddInt(System.Math.Max(1, PropInt(member, "PlayerNobility")));
                            answer.AddWideStr(PositionString(position));
                            answer.AddInt(0);
                            answer.AddInt(0);
                        }
                        SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
                    }
                    return true;
                case GUILD_MOVE_TO_GROUP:
                case GUILD_MOVE_OUT_GROUP:
                    {
                        // The holder of a post with the right to lead a group takes a member in
                        // no post into its group, or puts one of its group back in the default.
                        ServerPosition group = PositionOf(own, role);
                        ServerRole member = own.Members.Find(r => r.Name == args.GetWideStr(1));
                        bool into = sub == GUILD_MOVE_TO_GROUP;
                        bool ok = group != null && group.Id != POSITION_LEADER && (group.Rights & RIGHT_GROUP_MANAGER) != 0
                            && member != null && PositionOf(own, member) == null
                            && (into ? GroupOf(own, member) != group : GroupOf(own, member) == group);
                        if (ok)
                        {
                            if (into)
                            {
                                own.Groups[member] = group;
                                AddHomeLog(own, GUILD_LOG_MOVE_TO_GROUP, role.Name, member.Name, PositionString(group));
                            }
                            else
                                own.Groups.Remove(member);
                            UpdatePositionProps(member, own);
                        }
                        SendAllianceAnswer(session, into ? GUILD_MOVE_TO_GROUP_RESULT : GUILD_MOVE_OUT_GROUP_RESULT, ok ? 1 : 0);
                    }
                    return true;
                case GUILD_CLEAR_GROUP:
                    {
                        ServerPosition group = PositionOf(own, role);
                        bool ok = group != null && PositionString(group) == args.GetWideStr(1);
                        if (ok)
                        {
                            foreach (ServerRole member in new List<ServerRole>(own.Groups.Keys))
                            {
                                if (own.Groups[member] == group)
                                {
                                    own.Groups.Remove(member);
                                    UpdatePositionProps(member, own);
                                }
                            }
                        }
                        SendAllianceAnswer(session, GUILD_CLEAR_GROUP_RESULT, ok ? 1 : 0);
                    }
                    return true;
                case GUILD_SETTING:
                    // The leader sets the applicants' lowest level and the diplomacy switch.
                    if (own.Leader == role)
                    {
                        own.ApplyLevel = System.Math.Max(0, args.GetInt(1));
                        own.CloseDiplomacy = args.GetInt(2) == 1 ? 1 : 0;
                    }
                    return true;
            }
            return false;
        }

        private static VarStore Answer(int sub)
        {
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(sub);
            return answer;
        }
    }
}
