// Stand-in for the game's server: the lord's nobility and honorary rank, and the buffs on the
// lord and its cities (see Program.cs).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // 308's sub-messages (NobilityPanelService.CS_SUB_MSG), answered by 407 with the same.
        private const int NOBILITY_PROMOTE = 0;
        private const int NOBILITY_HONOUR_PROMOTE = 1;
        // The lowest honorary rank (NobilityPanel's honour target is never below it).
        private const int HONOUR_FIRST = 4;

        // What each rank asks (Config/Xml/NobilityConf.json): the lord's total exploit, its
        // attack-city score and its cities.
        private class NobilityNeed
        {
            public long Exploit;
            public int AtkCity;
            public int Cities;
        }
        private static readonly Dictionary<int, NobilityNeed> NobilityNeeds = new Dictionary<int, NobilityNeed>
        {
            { 1, new NobilityNeed() },
            { 2, new NobilityNeed() },
            { 3, new NobilityNeed { Cities = 1 } },
            { 4, new NobilityNeed { Exploit = 1000, AtkCity = 10, Cities = 1 } },
            { 5, new NobilityNeed { Exploit = 3000, AtkCity = 30, Cities = 2 } },
            { 6, new NobilityNeed { Exploit = 6000, AtkCity = 60, Cities = 3 } },
            { 7, new NobilityNeed { Exploit = 10000, AtkCity = 100, Cities = 4 } },
            { 8, new NobilityNeed { Exploit = 20000, AtkCity = 200, Cities = 5 } },
            { 9, new NobilityNeed { Exploit = 40000, AtkCity = 400, Cities = 6 } },
            { 10, new NobilityNeed { Exploit = 80000, AtkCity = 800, Cities = 8 } },
        };

        // 112's and its answer's kind of request (CT_VALUE.CTV_BUFF), and the query types
        // (QUERYTYPE): all, buffs alone, effects alone.
        private const int BUFF_QUERY = 1;
        private const int QUERY_ALL = 0;
        private const int QUERY_BUFF = 1;
        private const int QUERY_EFFECT = 2;

        // The buffs of Config/Xml/Buffer.json and the effect each puts on its holder.
        private static readonly Dictionary<string, int> BuffEffects = new Dictionary<string, int>
        {
            { "NewbieShield", 1 },
            { "NewbieHarvest", 2 },
            { "MedalBuff1001", 3 },
            { "MedalBuff1002", 4 },
        };

        // The buffs on each object (a role or a city, by its uid); a new role's lord and main city
        // hold the newcomer's shield and harvest.
        private readonly Dictionary<string, List<string>> mBuffs = new Dictionary<string, List<string>>();

        /// <summary>
        /// The buffs on an object; a role's and its main city's start with the newcomer's.
        /// </summary>
        public List<string> BuffsOf(string uid)
        {
            List<string> buffs;
            if (!mBuffs.TryGetValue(uid, out buffs))
            {
                buffs = new List<string>();
                if (IsRoleOrMainCity(uid))
                {
                    buffs.Add("NewbieShield");
                    buffs.Add("NewbieHarvest");
                }
                mBuffs[uid] = buffs;
            }
            return buffs;
        }

        private bool IsRoleOrMainCity(string uid)
        {
            foreach (ServerAccount account in mAccounts.Values)
            {
                foreach (ServerRole role in account.Roles)
                {
                    ServerCity city = CityOf(role);
                    if (role.Ident.ToString() == uid || (city != null && city.Uid == uid))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 112: 1, the object's uid, its kind, the query type. Answered by 209: 1, the uid, its kind, the query type, then the buffs (an int64 count and their
        /// ids), the effects (a count and their ids) or both (a count of effect and buff pairs).
        /// </summary>
        private void OnQueryBuff(GameSession session, VarStore args)
        {
            if (args.GetInt(0) != BUFF_QUERY)
            {
                Console.WriteLine("GameServer: buff query " + args.GetInt(0) + " not served");
                return;
            }
            string uid = args.GetString(1);
            int query = args.GetInt(3);
            List<string> buffs = BuffsOf(uid);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(BUFF_QUERY);
            answer.AddString(uid);
            answer.AddInt(args.GetInt(2));
            answer.AddInt(query);
            if (query == QUERY_BUFF)
                answer.AddInt64(buffs.Count);
            else
                answer.AddInt(buffs.Count);
            foreach (string buff in buffs)
            {
                if (query != QUERY_BUFF)
                    answer.AddInt(BuffEffects[buff]);
                if (query != QUERY_EFFECT)
                    answer.AddString(buff);
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_BUFFER, answer);
        }

        /// <summary>
        /// The role's rank (PlayerNobility, 1 until it rises).
        /// </summary>
        public static int NobilityOf(ServerRole role)
        {
            return Math.Max(1, PropInt(role, "PlayerNobility"));
        }

        private static long ExploitOf(ServerRole role)
        {
            IVar value;
            return role.Props.TryGetValue("ExploitTotal", out value) ? value.GetInt64() : 0;
        }

        /// <summary>
        /// 308: the sub-message and the rank sought. A rank above the role's own whose exploit,
        /// attack-city score and city count the role has (an honorary rank: its exploit and score
        /// alone) becomes its PlayerNobility (HonourNobility); 407 answers the sub-message, 1 and
        /// the rank, or 0 when it is refused.
        /// </summary>
        private void OnNobility(GameSession session, VarStore args)
        {
            int sub = args.GetInt(0);
            int rank = args.GetInt(1);
            ServerRole role = session.Role;
            bool honour = sub == NOBILITY_HONOUR_PROMOTE;
            if (sub != NOBILITY_PROMOTE && !honour)
            {
                Console.WriteLine("GameServer: nobility " + sub + " not served");
                return;
            }
            NobilityNeed need;
            int held = honour ? Math.Max(NobilityOf(role), PropInt(role, "HonourNobility")) : NobilityOf(role);
            ServerTable cities;
            int cityCount = role.Tables.TryGetValue(RecordNameDefine.RECORDNAME_CITY, out cities) ? cities.Rows.Count : 0;
            bool granted = NobilityNeeds.TryGetValue(rank, out need) && rank > held
                && (!honour || rank >= HONOUR_FIRST)
                && ExploitOf(role) >= need.Exploit && PropInt(role, "HistoryAtkCityValue") >= need.AtkCity
                && (honour || cityCount >= need.Cities);
            if (granted)
                ChangeProp(session, honour ? "HonourNobility" : "PlayerNobility", VAR_TYPE.VAR_TYPE_INT, rank);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(sub);
            answer.AddInt(granted ? 1 : 0);
            answer.AddInt(granted ? rank : held);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_NOBILITY, answer);
        }
    }
}
