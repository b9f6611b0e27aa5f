// Stand-in for the game's server: the main city's market (message 110, answered on 218): the
// black market's goods (the city's MarketRec, refreshed for silver) and the exchange of one
// resource for another at the role's rate; the sea trade's routes to the trade houses (message
// 140, answered on 239).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerCity
    {
        // The black market's slots: the goods (MarketGoods id) and 1 once bought.
        public readonly List<int[]> Market = new List<int[]>();
        // Refreshes of the goods bought so far (city property MarketRefresh).
        public int MarketRefresh;
    }

    public partial class ServerWorld
    {
        // The black market's goods, as MarketGoods lists them: id, weight, the resource got (1
        // crop, 2 wood, 3 metal, 4 stone), how much, the resource paid (or 0 for silver), how much.
        public static readonly int[,] MarketGoods =
        {
            { 1, 10, 2, 500, 1, 600 },
            { 2, 10, 4, 300, 1, 400 },
            { 3, 5, 3, 300, 0, 30 },
            { 4, 5, 1, 500, 0, 40 },
        };
        public const int MARKET_SLOTS = 3;
        // The silver each refresh costs, by the refreshes made (game config FreshMarketCost).
        public static readonly int[] MARKET_FRESH_COST = { 0, 10, 20 };
        public const string MARKET_REFRESH = "MarketRefresh";
        private readonly Random mMarketRandom = new Random();

        // The rate of the resource exchange in percent (role property MarketExchange; game config
        // ResTradeInitRatioValue).
        public const int MARKET_RATIO = 80;
        public const int ERROR_TRADE = 2101;

        private const int TRADE_SUB_FRESH = 1;
        private const int TRADE_SUB_BUY = 2;
        private const int TRADE_SUB_EXCHANGE = 3;
        private const int TRADE_ANSWER_EXCHANGE = 1;

        // The trade houses of the world (TradeHouseBaseData: trade id) and the tasks each offers a
        // day (its Count).
        public static readonly int[,] TradeHouses = { { 1, 5 } };
        // The sea trade tasks a role may complete a day.
        public const int SEA_TRADE_DAILY = 10;
        private const int SEA_TRADE_QUERY_INNER_CITY = 8;

        partial void ServeTrade();
        partial void ServeSeaTrade();

        partial void ServeSeaTrade()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_TRADE_HOUSE] = OnTradeHouse;
        }

        /// <summary>
        /// 140, 8: the sea trade's routes. Answers 239: 8, the tasks done today, the day's most,
        /// 0, the routes, then each route's trade house, tasks left and its most; then no
        /// proclaimed house (0, 0, 0, "").
        /// </summary>
        private void OnTradeHouse(GameSession session, VarStore args)
        {
            if (args.GetInt(0) != SEA_TRADE_QUERY_INNER_CITY)
            {
                if (!Bourse(session, args))
                    Console.WriteLine("GameServer: trade house request " + args.GetInt(0) + " not served");
                return;
            }
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(SEA_TRADE_QUERY_INNER_CITY);
            answer.AddInt(0);
            answer.AddInt(SEA_TRADE_DAILY);
            answer.AddInt(0);
            answer.AddInt(TradeHouses.GetLength(0));
            for (int i = 0; i < TradeHouses.GetLength(0); i++)
            {
                answer.AddInt(TradeHouses[i, 0]);
                answer.AddInt(TradeHouses[i, 1]);
                answer.AddInt(TradeHouses[i, 1]);
            }
            answer.AddInt(0);
            answer.AddInt(0);
            answer.AddInt(0);
            answer.AddWideStr(string.Empty);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_TRADE_HOUSE, answer);
        }

        partial void ServeTrade()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_MARKET] = OnMarket;
        }

        private void OnMarket(GameSession session, VarStore args)
        {
            switch (args.GetInt(0))
            {
                case TRADE_SUB_FRESH:
                    FreshMarket(session, args.GetString(1));
                    break;
                case TRADE_SUB_BUY:
                    BuyGoods(session, args.GetString(1), args.GetInt(2));
                    break;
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

        private static int GoodsRow(int goods)
        {
            for (int i = 0; i < MarketGoods.GetLength(0); i++)
            {
                if (MarketGoods[i, 0] == goods)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Fills the market's slots with goods drawn by their weights, no goods twice.
        /// </summary>
        private void RollMarket(ServerCity city)
        {
            List<int> left = new List<int>();
            for (int i = 0; i < MarketGoods.GetLength(0); i++)
                left.Add(i);
            city.Market.Clear();
            while (city.Market.Count < MARKET_SLOTS && left.Count > 0)
            {
                int total = 0;
                foreach (int i in left)
                    total += MarketGoods[i, 1];
                int pick = mMarketRandom.Next(total);
                foreach (int i in left)
                {
                    pick -= MarketGoods[i, 1];
                    if (pick < 0)
                    {
                        city.Market.Add(new[] { MarketGoods[i, 0], 0 });
                        left.Remove(i);
                        break;
                    }
                }
            }
        }

        private static VarStore MarketRow(int[] slot)
        {
            VarStore row = VarStore.CreateVarStore();
            row.AddInt(slot[0]);
            row.AddInt(slot[1]);
            return row;
        }

        /// <summary>The city's MarketRec, its goods drawn on first use.</summary>
        private List<VarStore> MarketRows(ServerCity city)
        {
            if (city.Market.Count == 0)
                RollMarket(city);
            return city.Market.ConvertAll(MarketRow);
        }

        /// <summary>Takes a resource (1-4) or silver (0) from the role; false when it lacks it.</summary>
        private bool PayGoods(GameSession session, int res, long amount)
        {
            if (res == 0)
                return PayCapital(session.Role, CAPITAL_SILVER, amount);
            if (ResourceOf(session.Role, res) < amount)
                return false;
            SetResource(session, res, ResourceOf(session.Role, res) - amount);
            return true;
        }

        /// <summary>
        /// 110, 2: the city's uid, the slot. Goods not yet bought are paid for and given; the slot
        /// is marked bought. Answers 218: 2, the slot.
        /// </summary>
        private void BuyGoods(GameSession session, string uid, int slot)
        {
            ServerCity city = CityOf(session.Role);
            if (uid != city.Uid || slot < 0 || slot >= city.Market.Count || city.Market[slot][1] == 1)
            {
                SendError(session, ERROR_TRADE);
                return;
            }
            int goods = GoodsRow(city.Market[slot][0]);
            if (!PayGoods(session, MarketGoods[goods, 4], MarketGoods[goods, 5]))
            {
                SendError(session, ERROR_RESOURCE_LACK);
                return;
            }
            int got = MarketGoods[goods, 2];
            SetResource(session, got, ResourceOf(session.Role, got) + MarketGoods[goods, 3]);
            city.Market[slot][1] = 1;
            SendCityTable(session, city, RecordNameDefine.RECORDNAME_MARKETRECORD, RECOP_SET_ROW, slot, MarketRow(city.Market[slot]));
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(TRADE_SUB_BUY);
            answer.AddInt(slot);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_MARKET, answer);
        }

        /// <summary>
        /// 110, 1: the city's uid. New goods for the silver the next refresh costs; the city's
        /// MarketRefresh counts it.
        /// </summary>
        private void FreshMarket(GameSession session, string uid)
        {
            ServerCity city = CityOf(session.Role);
            if (uid != city.Uid || city.MarketRefresh >= MARKET_FRESH_COST.Length)
            {
                SendError(session, ERROR_TRADE);
                return;
            }
            if (!PayCapital(session.Role, CAPITAL_SILVER, MARKET_FRESH_COST[city.MarketRefresh]))
            {
                SendError(session, ERROR_RESOURCE_LACK);
                return;
            }
            RollMarket(city);
            city.MarketRefresh++;
            VarStore change = VarStore.CreateVarStore();
            change.AddInt(4);
            change.AddString(city.Uid);
            change.AddInt(1);
            change.AddString(MARKET_REFRESH);
            change.AddInt(city.MarketRefresh);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CITY_SYN, change);
            for (int i = 0; i < city.Market.Count; i++)
                SendCityTable(session, city, RecordNameDefine.RECORDNAME_MARKETRECORD, RECOP_SET_ROW, i, MarketRow(city.Market[i]));
        }
    }
}
