// Stand-in for the game's server: relations between alliances, asked for, answered, declared and
// ended (sub-commands of custom message 301, answered on 401), see Alliance.cs.
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;

namespace GameServerStandIn
{
    public partial class ServerAlliance
    {
        // This alliance's relation to each other (AllianceService.RelationType), and the relations
        // it has asked others for and is waiting on.
        public readonly Dictionary<ServerAlliance, int> Relations = new Dictionary<ServerAlliance, int>();
        public readonly Dictionary<ServerAlliance, int> Requests = new Dictionary<ServerAlliance, int>();
    }

    /// <summary>
    /// One holding the right to handle relations asks another alliance for friendship or for its
    /// rule; the other's holder of that right accepts or refuses. War is declared without asking.
    /// Either side ends a relation. An alliance that closed its diplomacy takes no asking.
    /// </summary>
    public partial class ServerWorld
    {
        private const int GUILD_RELATION_ASK = 35;
        private const int GUILD_RELATION_CANCEL_ASK = 36;
        private const int GUILD_RELATION_ACCEPT = 37;
        private const int GUILD_RELATION_REFUSE = 38;
        private const int GUILD_RELATION_END = 39;
        private const int GUILD_RELATION_LIST = 41;
        private const int GUILD_RELATION_ASKS = 42;

        private const int GUILD_RELATION_ASK_RESULT = 47;
        private const int GUILD_RELATION_CANCEL_ASK_RESULT = 48;
        private const int GUILD_RELATION_ACCEPT_RESULT = 49;
        private const int GUILD_RELATION_REFUSE_RESULT = 50;
        private const int GUILD_RELATION_END_RESULT = 51;
        private const int GUILD_RELATION_LIST_RESULT = 53;
        private const int GUILD_RELATION_ASKS_RESULT = 54;

        // The right to handle relations (EAllianceRight.GUILD_AUZ_HANDLE_RELATIONSHIP).
        private const int RIGHT_RELATIONSHIP = 1 << 10;
        private const int GUILD_LOG_RELATION = 19;

        private bool OnAllianceDiplomacy(GameSession session, ServerAlliance own, VarStore args)
        {
            int sub = args.GetInt(0);
            if (sub < GUILD_RELATION_ASK || sub > GUILD_RELATION_ASKS || sub == 40)
                return false;
            bool may = own != null && (PropInt(session.Role, "GuildRight") & RIGHT_RELATIONSHIP) != 0;
            ServerAlliance other = sub <= GUILD_RELATION_END ? FindAlliance(args.GetWideStr(1)) : null;
            if (other == own)
                other = null;
            switch (sub)
            {
                case GUILD_RELATION_ASK:
                    {
                        int type = args.GetInt(2);
                        bool ok = may && other != null && !own.Relations.ContainsKey(other) && !own.Requests.ContainsKey(other);
                        if (ok && type == (int)AllianceService.RelationType.GUILD_RELATION_ENEMY)
                            Relate(own, other, type, type);
                        else if (ok && other.CloseDiplomacy != 1 && !other.Requests.ContainsKey(own)
                            && (type == (int)AllianceService.RelationType.GUILD_RELATION_FRIEND || type == (int)AllianceService.RelationType.GUILD_RELATION_AFFILIATED))
                            own.Requests[other] = type;
                        else
                            ok = false;
                        SendAllianceAnswer(session, GUILD_RELATION_ASK_RESULT, ok ? 1 : 0, type);
                    }
                    return true;
                case GUILD_RELATION_CANCEL_ASK:
                    {
                        bool ok = may && other != null && own.Requests.Remove(other);
                        SendAllianceAnswer(session, GUILD_RELATION_CANCEL_ASK_RESULT, ok ? 1 : 0);
                    }
                    return true;
                case GUILD_RELATION_ACCEPT:
                case GUILD_RELATION_REFUSE:
                    {
                        int type = 0;
                        bool ok = may && other != null && other.Requests.TryGetValue(own, out type);
                        if (ok)
                        {
                            other.Requests.Remove(own);
                            if (sub == GUILD_RELATION_ACCEPT)
                            {
                                // Who asked to rule rules; the one that accepts is ruled.
                                Relate(other, own, type, type == (int)AllianceService.RelationType.GUILD_RELATION_AFFILIATED
                                    ? (int)AllianceService.RelationType.GUILD_RELATION_GET_AFFILIATE : type);
                            }
                        }
                        SendAllianceAnswer(session, sub == GUILD_RELATION_ACCEPT ? GUILD_RELATION_ACCEPT_RESULT : GUILD_RELATION_REFUSE_RESULT, ok ? 1 : 0);
                    }
                    return true;
                case GUILD_RELATION_END:
                    {
                        bool ok = may && other != null && own.Relations.Remove(other);
                        if (ok)
                        {
                            other.Relations.Remove(own);
                            AddAllianceLog(own, GUILD_LOG_RELATION, other.Name + ",0", AliLogEventType.Relation);
                            AddAllianceLog(other, GUILD_LOG_RELATION, own.Name + ",0", AliLogEventType.Relation);
                        }
                        SendAllianceAnswer(session, GUILD_RELATION_END_RESULT, ok ? 1 : 0);
                    }
                    return true;
                case GUILD_RELATION_LIST:
                    if (own != null)
                    {
                        VarStore answer = Answer(GUILD_RELATION_LIST_RESULT);
                        answer.AddInt(own.Relations.Count);
                        foreach (KeyValuePair<ServerAlliance, int> relation in own.Relations)
                        {
                            AddRelationRow(answer, relation.Key, relation.Value);
                            answer.AddString(string.Empty);
                        }
                        SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
                    }
                    return true;
                case GUILD_RELATION_ASKS:
                    if (own != null)
                    {
                        // Those it asked (1), then those asking it (0).
                        List<ServerAlliance> asking = new List<ServerAlliance>(mAlliances.Values).FindAll(a => a.Requests.ContainsKey(own));
                        VarStore answer = Answer(GUILD_RELATION_ASKS_RESULT);
                        answer.AddInt(own.Requests.Count + asking.Count);
                        foreach (KeyValuePair<ServerAlliance, int> request in own.Requests)
                        {
                            AddRelationRow(answer, request.Key, request.Value);
                            answer.AddInt(1);
                            answer.AddString(string.Empty);
                        }
                        foreach (ServerAlliance alliance in asking)
                        {
                            AddRelationRow(answer, alliance, alliance.Requests[own]);
                            answer.AddInt(0);
                            answer.AddString(string.Empty);
                        }
                        SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
                    }
                    return true;
            }
            return false;
        }

        /// <summary>The relation of a to b, and of b to a, set, and logged on both sides.</summary>
        private static void Relate(ServerAlliance a, ServerAlliance b, int typeOfA, int typeOfB)
        {
            a.Relations[b] = typeOfA;
            b.Relations[a] = typeOfB;
            a.Requests.Remove(b);
            b.Requests.Remove(a);
            AddAllianceLog(a, GUILD_LOG_RELATION, b.Name + "," + typeOfA, AliLogEventType.Relation);
            AddAllianceLog(b, GUILD_LOG_RELATION, a.Name + "," + typeOfB, AliLogEventType.Relation);
        }

        /// <summary>Name, level, capital, power, members and relation, as the diplomacy lists read them.</summary>
        private static void AddRelationRow(VarStore answer, ServerAlliance alliance, int type)
        {
            answer.AddWideStr(alliance.Name);
            answer.AddInt(1);
            answer.AddWideStr(string.Empty);
            answer.AddInt(0);
            answer.AddInt(alliance.Members.Count);
            answer.AddInt(type);
        }

        /// <summary>
        /// The relation and the asking between the role's alliance and another, as the other
        /// alliance's panel reads them: for a role in no alliance, whether it applied to join.
        /// </summary>
        private static int[] RelationSeen(ServerAlliance own, ServerAlliance other, ServerRole role)
        {
            if (own == null)
                return new[] { 0, other.Applicants.Contains(role) ? 1 : 0 };
            int relation;
            own.Relations.TryGetValue(other, out relation);
            return new[] { relation, own.Requests.ContainsKey(other) || other.Requests.ContainsKey(own) ? 1 : 0 };
        }
    }
}
