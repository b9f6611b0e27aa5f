// Stand-in for the game's server: the lord's nobility and honorary rank (see Program.cs).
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

        /// <summary>
        /// The role's rank (PlayerNobility, 1 until it rises).
        /// </summary>
        public static int NobilityOf(ServerRole role)
        {
            return System.Math.Max(1, PropInt(role, "PlayerNobility"));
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
                System.Console.WriteLine("GameServer: nobility " + sub + " not served");
                return;
            }
            NobilityNeed need;
            int held = honour ? System.Math.Max(NobilityOf(role), PropInt(role, "HonourNobility")) : NobilityOf(role);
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
