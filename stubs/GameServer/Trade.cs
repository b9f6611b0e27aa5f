// Stand-in for the game's server: the main city's market (message 110, answered on 218): the
// exchange of one resource for another at the role's rate.
using System;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // The rate of the resource exchange in percent (role property MarketExchange; game config
        // ResTradeInitRatioValue).
        public const int MARKET_RATIO = 80;
        public const int ERROR_TRADE = 2101;

        private const int TRADE_SUB_FRESH = 1;
        private const int TRADE_SUB_BUY = 2;
        private const int TRADE_SUB_EXCHANGE = 3;
        private const int TRADE_ANSWER_EXCHANGE = 1;

        partial void ServeTrade();

        partial void ServeTrade()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_MARKET] = OnMarket;
        }

        private void OnMarket(GameSession session, VarStore args)
        {
            switch (args.GetInt(0))
            {
                case TRADE_SUB_EXCHANGE:
                    Exchange(session, args.GetInt(1), args.GetInt64(2), args.GetInt(3));
                    break;
                default:
                    Console.WriteLine("GameServer: market request " + args.GetInt(0) + " not served");
                    break;
            }
        }

        /// <summary>The resources of the role's resource_rec row: its limit.</summary>
        private static long ResourceLimit(ServerRole role, int resType)
        {
            return role.Tables[RESOURCE_REC].Rows[resType - 1].GetInt64(2);
        }

        /// <summary>
        /// 110, 3: the resource given, how much, the resource taken. The role gets MARKET_RATIO
        /// percent of the amount (rounded down) in the other resource, within its limit, when it
        /// holds what it gives. Answers 218: 1.
        /// </summary>
        private void Exchange(GameSession session, int from, long amount, int to)
        {
            ServerRole role = session.Role;
            if (from < 1 || from > 4 || to < 1 || to > 4 || from == to || amount <= 0)
            {
                SendError(session, ERROR_TRADE);
                return;
            }
            long gain = amount * PropInt(role, "MarketExchange") / 100;
            if (ResourceOf(role, from) < amount || ResourceOf(role, to) + gain > ResourceLimit(role, to))
            {
                SendError(session, ERROR_RESOURCE_LACK);
                return;
            }
            SetResource(session, from, ResourceOf(role, from) - amount);
            SetResource(session, to, ResourceOf(role, to) + gain);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(TRADE_ANSWER_EXCHANGE);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_MARKET, answer);
        }
    }
}
