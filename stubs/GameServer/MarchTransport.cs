// Stand-in for the game's server: transports (307/406, MarchTransPortService). An army carries
// resources to a city along the path its client found, as much as its soldiers can carry, and
// comes back (see March.cs).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // What a soldier of the army carries.
        public const int TRANSPORT_PER_SOLDIER = 10;
        // 307's sub-messages (MarchTransPortService.C2S_MARCHTRANS_SUB) and 406's.
        private const int TRANSPORT_QUERY_LIMIT = 0;
        private const int TRANSPORT_START = 1;

        /// <summary>What the army can carry: the share of the soldiers it leads.</summary>
        public long TransportLimit(ServerViewObj army)
        {
            return (long)army.GetInt("SoldierCountMax") * TRANSPORT_PER_SOLDIER;
        }

        /// <summary>
        /// 307: 0 (the army) asks what it can carry, answered by 406 (0, the army, the amount);
        /// 1 (the army, the count of values and the resource kind, amount pairs, the count of path
        /// values and the path's x, y pairs) sends it with its cargo to the path's end.
        /// </summary>
        private void OnTransport(GameSession session, VarStore args)
        {
            ServerViewObj army = ArmiesOf(session.Role).Find(args.GetString(1));
            if (army == null)
            {
                SendError(session, ERROR_ARMY_NOT_FOUND);
                return;
            }
            if (args.GetInt(0) == TRANSPORT_QUERY_LIMIT)
            {
                VarStore answer = VarStore.CreateVarStore();
                answer.AddInt(TRANSPORT_QUERY_LIMIT);
                answer.AddString(army.GetString("UniqueID"));
                answer.AddInt64(TransportLimit(army));
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_TRANSPORT, answer);
                return;
            }
            if (args.GetInt(0) != TRANSPORT_START)
                return;
            int values = args.GetInt(2);
            long load = 0;
            List<long> cargo = new List<long>();
            for (int i = 0; i + 1 < values; i += 2)
            {
                long kind = args.GetInt64(3 + i);
                long amount = args.GetInt64(4 + i);
                cargo.Add(kind);
                cargo.Add(amount);
                load += amount;
            }
            // A cargo past the army's load is refused.
            if (load > TransportLimit(army))
            {
                Console.WriteLine("GameServer: transport of " + load + " past the load of " + army.GetString("UniqueID") + " refused");
                return;
            }
            // The rest is a march's path, as 101/3 carries it after its head.
            VarStore march = VarStore.CreateVarStore();
            march.AddInt(0);
            march.AddString(army.GetString("UniqueID"));
            march.AddInt((int)MarchType.PURPOSE_TYPE_ALLIANCETRANSPORT);
            march.AddInt(0);
            for (int i = 3 + values; i < args.GetCount(); i++)
                march.AddVar(args.GetVar(i));
            int before = mMarches.Count;
            OnMarch(session, march);
            if (mMarches.Count > before)
                mMarches[mMarches.Count - 1].Cargo = cargo;
        }
    }
}
