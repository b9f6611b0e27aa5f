// Stand-in for the game's server: the trade houses of the world map and their bourse (message 140,
// answered on 239): a trade house stands on the map as a building no role holds; an army sent
// there for trade waits at it; the bourse lists the routes from it to the other trade houses, and
// a route taken sends the waiting army to the other house as the role's trade task
// (trade_house_task_rec).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // The trade houses (Config/ExtendsXml/TradeHouseBaseData.xml): trade id, x, y, and the
        // silver its goods are bought for there.
        public static readonly int[,] TradeHousePlaces =
        {
            { 1, 236, 176, 20 },
            { 2, 262, 176, 30 },
        };
        // The goods a route carries, and the silver they sell for at the other house over what
        // they are bought for.
        public const int BOURSE_CAPACITY = 300;
        public const int BOURSE_MARGIN = 10;
        // The exchanges of the trade houses that offer them (Config/ExtendsXml/ExChangeInfo.xml):
        // the house, the exchange, the crop it costs (NeedAwardId's Resource), the item got
        // (ExChangeAId's Item) and the exchanges a day; a role makes EXCHANGE_DAILY a day in all (the client's
        // TradeHouseMaxExchangeCount).
        private static readonly object[,] Exchanges = { { 1, 1, 100L, "Exp1001", 2 } };
        public const int EXCHANGE_DAILY = 3;
        // The shipyard's trade capacity a level (role property TradeShipyardLevelUpCap), and the
        // trade tasks a role may run at once (TradeHouseTaskMaxDispatchCount).
        public const int SHIPYARD_CAP_PER_LEVEL = 300;
        public const int BOURSE_DISPATCH_MAX = 1;
        // The trade tasks a role may complete a day (the client's TradeHouseTaskMaxCount with no
        // month or quarter card).
        public const int BOURSE_DAILY = 3;
        private const int SHIPYARD_TYPE = 55;

        public const string TRADE_TASK_REC = RecordNameDefine.PLAYER_TRADE_HOUSE_DATA_REC;
        // trade_house_task_rec's columns (TradeHouseTaskData), and the other trade records.
        private const int TRADE_TASK_COLS = 19;
        private const int TASK_COL_STATE = 4;
        public const string EXCHANGE_REC = RecordNameDefine.TRADE_HOUSE_EXCHANGE_REC;
        private static readonly string[] TradeRecords = { EXCHANGE_REC, RecordNameDefine.TRADE_HOUSE_PLAYER_EXCHANGE_REC, RecordNameDefine.TRADE_HOUSE_NEW_TASK_UID_REC };
        private static readonly int[] TradeRecordCols = { 2, 3, 3 };

        private const int BOURSE_QUERY = (int)Civilization.GameLogic.Service.SearborneTradeDataService.SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_QUERY_INFO;
        private const int BOURSE_ACCEPT = (int)Civilization.GameLogic.Service.SearborneTradeDataService.SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_ACCECT_TASK;
        private const int BOURSE_REPAY = (int)Civilization.GameLogic.Service.SearborneTradeDataService.SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_BUY_ITEM;
        private const int BOURSE_GIVE_UP = (int)Civilization.GameLogic.Service.SearborneTradeDataService.SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_CANEL_BUY;
        private const int EXCHANGE_QUERY = (int)Civilization.GameLogic.Service.SearborneTradeDataService.SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_QUERY_EXCHANGE_INFO;
        private const int EXCHANGE_DO = (int)Civilization.GameLogic.Service.SearborneTradeDataService.SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_EXCHANGE_ID;
        private const int BOURSE_ANSWER_DELETED = (int)Civilization.GameLogic.Service.SearborneTradeDataService.SeaborneTradeS2C.SC_TRADE_HOUSE_SUB_MSG_DEL_TASK;
        private const int TASK_SRC_TO_DST = (int)Civilization.GameLogic.Service.SearborneTradeDataService.TaskState.TH_TASK_STATE_SRC_TO_DST;
        private const int TASK_NO_MONEY = (int)Civilization.GameLogic.Service.SearborneTradeDataService.TaskState.TH_TASK_STATE_NO_MONEY;
        private const int TASK_BUY_DONE = (int)Civilization.GameLogic.Service.SearborneTradeDataService.TaskState.TH_TASK_STATE_BUY_DONE;
        private const int TASK_CAN_SUBMIT = (int)Civilization.GameLogic.Service.SearborneTradeDataService.TaskState.TH_TASK_STATE_CAN_SUBMIT;


        /// <summary>
        /// The role's trade capacity from its shipyard, its dispatch limit, and its trade records,
        /// empty at first.
        /// </summary>
        partial void BourseEntering(ServerRole role)
        {
            ServerBuilding shipyard = CityOf(role).Buildings.Find(b => b.Type == SHIPYARD_TYPE);
            role.SetProp("TradeShipyardLevelUpCap", VAR_TYPE.VAR_TYPE_INT, shipyard == null ? 0 : shipyard.Level * SHIPYARD_CAP_PER_LEVEL);
            role.SetProp("TradeHouseTaskMaxDispatchCount", VAR_TYPE.VAR_TYPE_INT, BOURSE_DISPATCH_MAX);
            role.SetProp("TradeHouseTaskMaxCompleteCount", VAR_TYPE.VAR_TYPE_INT, BOURSE_DAILY);
            if (!role.Tables.ContainsKey(TRADE_TASK_REC))
                role.Tables[TRADE_TASK_REC] = new ServerTable { Cols = TRADE_TASK_COLS };
            for (int i = 0; i < TradeRecords.Length; i++)
            {
                if (!role.Tables.ContainsKey(TradeRecords[i]))
                    role.Tables[TradeRecords[i]] = new ServerTable { Cols = TradeRecordCols[i] };
            }
            // The houses with exchanges (trade_house_exchange_rec: house, world type), and what is
            // left of each exchange today.
            ServerTable offers = role.Tables[EXCHANGE_REC];
            for (int i = 0; i < Exchanges.GetLength(0); i++)
            {
                if (!offers.Rows.Exists(r => r.GetInt(0) == (int)Exchanges[i, 0]))
                {
                    VarStore offer = VarStore.CreateVarStore();
                    offer.AddInt((int)Exchanges[i, 0]);
                    offer.AddInt(0);
                    offers.Rows.Add(offer);
                }
            }
            if (!mExchangesLeft.ContainsKey(role))
            {
                int[] left = new int[Exchanges.GetLength(0)];
                for (int i = 0; i < left.Length; i++)
                    left[i] = (int)Exchanges[i, 4];
                mExchangesLeft[role] = left;
            }
        }

        /// <summary>The trade houses in a range of the map, as buildings that no role holds.</summary>
        private List<WorldPersonalBuild> TradeHousesIn(int left, int top, int right, int bottom)
        {
            List<WorldPersonalBuild> houses = new List<WorldPersonalBuild>();
            for (int i = 0; i < TradeHousePlaces.GetLength(0); i++)
            {
                int x = TradeHousePlaces[i, 1];
                int y = TradeHousePlaces[i, 2];
                if (x >= left && x <= right && y >= top && y <= bottom)
                    houses.Add(new WorldPersonalBuild { Type = (int)CityType.CONF_CITY_TYPE_TRADE_HOUSE, X = x, Y = y, Level = 1 });
            }
            return houses;
        }

        /// <summary>The row of the trade house at a tile, or -1.</summary>
        private static int TradeHouseAt(int x, int y)
        {
            for (int i = 0; i < TradeHousePlaces.GetLength(0); i++)
            {
                if (TradeHousePlaces[i, 1] == x && TradeHousePlaces[i, 2] == y)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// A march sent to trade that reaches a trade house waits there: from home, for a route
        /// to be taken; on a route, at the other house, which has no goods for it until the role
        /// pays (its task then waits for money); with the goods bought, back at its own house,
        /// where its task can be handed in. The state and the army's status its tile shows.
        /// </summary>
        private bool TradeArrival(ServerMarch march, out ArmyStateOnGrid state, out int status)
        {
            state = ArmyStateOnGrid.GRID_STATUS_TRADE;
            status = 0;
            int next;
            if (TradeHouseAt(march.To[0], march.To[1]) < 0)
                return false;
            switch ((MarchType)march.Type)
            {
                case MarchType.PURPOSE_TYPE_TRADE_HOME_TO_SRC:
                    status = (int)ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_HOME_TO_SRC;
                    return true;
                case MarchType.PURPOSE_TYPE_TRADE_SRC_TO_DST:
                    status = (int)ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_SRC_TO_DST;
                    next = TASK_NO_MONEY;
                    break;
                case MarchType.PURPOSE_TYPE_TRADE_DST_TO_SRC:
                    status = (int)ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_DST_TO_SRC;
                    next = TASK_CAN_SUBMIT;
                    break;
                default:
                    return false;
            }
            int task = TradeTaskOf(march.Owner, march.Army.GetString("UniqueID"));
            if (task < 0)
                return false;
            SetCell(march.Owner, TRADE_TASK_REC, task, TASK_COL_STATE, VAR_TYPE.VAR_TYPE_INT, next);
            return true;
        }

        /// <summary>A trade march of the army from where it stands to a trade house.</summary>
        private void SailTo(ServerRole role, ServerViewObj army, int house, MarchType type, ARMY_DYNAMIC_STATUS status)
        {
            StandDown(role, army);
            ServerMarch march = new ServerMarch
            {
                Uid = role.Ident + "-march" + mNextMarch++,
                Owner = role,
                Army = army,
                Type = (int)type,
                Sub = MARCH_SUB_OUT,
                Soldiers = army.GetInt("TotalCount"),
            };
            march.Path.Add(new[] { army.GetInt("CurPosX"), army.GetInt("CurPosZ") });
            march.Path.Add(new[] { TradeHousePlaces[house, 1], TradeHousePlaces[house, 2] });
            Go(march, (int)status);
        }

        /// <summary>The row of the role's trade task that an army runs, or -1.</summary>
        private static int TradeTaskOf(ServerRole role, string army)
        {
            return role.Tables[TRADE_TASK_REC].Rows.FindIndex(r => r.GetString(3) == army);
        }

        /// <summary>The trade house of a trade id's row, or -1.</summary>
        private static int TradeHouseRow(int tradeId)
        {
            for (int i = 0; i < TradeHousePlaces.GetLength(0); i++)
            {
                if (TradeHousePlaces[i, 0] == tradeId)
                    return i;
            }
            return -1;
        }

        private static string RouteUid(int from, int to)
        {
            return "route-" + from + "-" + to;
        }

        /// <summary>140's bourse requests; false for one it does not serve.</summary>
        private bool Bourse(GameSession session, VarStore args)
        {
            switch (args.GetInt(0))
            {
                case BOURSE_QUERY:
                    QueryBourse(session, args.GetInt(1));
                    return true;
                case BOURSE_ACCEPT:
                    AcceptRoute(session, args.GetInt(1), args.GetString(2), args.GetString(3));
                    return true;
                case BOURSE_REPAY:
                    Repay(session, args.GetString(2), args.GetString(3));
                    return true;
                case BOURSE_GIVE_UP:
                    GiveUpRoute(session, args.GetString(2), args.GetString(3));
                    return true;
                case EXCHANGE_QUERY:
                    SendExchanges(session, EXCHANGE_QUERY, args.GetInt(1));
                    return true;
                case EXCHANGE_DO:
                    Exchange(session, args.GetInt(1), args.GetInt(2));
                    return true;
            }
            return BourseLottery(session, args);
        }

        /// <summary>
        /// 140, 0, a trade id: its routes. Answers 239: 0, the tasks completed today and the most,
        /// the trade id, its price, the routes to the other houses (uid, house, the price bought
        /// at and sold for, the goods carried, tasks left, tasks done, colour), then whether a
        /// task runs from it (its army, start and state).
        /// </summary>
        private void QueryBourse(GameSession session, int tradeId)
        {
            int from = TradeHouseRow(tradeId);
            if (from < 0)
            {
                Console.WriteLine("GameServer: no trade house " + tradeId);
                return;
            }
            ServerTable tasks = session.Role.Tables[TRADE_TASK_REC];
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(BOURSE_QUERY);
            answer.AddInt(PropInt(session.Role, "TradeHouseTaskCompleteCount"));
            answer.AddInt(BOURSE_DAILY);
            answer.AddInt(tradeId);
            answer.AddInt(TradeHousePlaces[from, 3]);
            answer.AddInt(TradeHousePlaces.GetLength(0) - 1);
            for (int i = 0; i < TradeHousePlaces.GetLength(0); i++)
            {
                if (i == from)
                    continue;
                answer.AddString(RouteUid(tradeId, TradeHousePlaces[i, 0]));
                answer.AddInt(TradeHousePlaces[i, 0]);
                answer.AddInt(TradeHousePlaces[from, 3]);
                answer.AddInt(TradeHousePlaces[i, 3] + BOURSE_MARGIN);
                answer.AddInt(BOURSE_CAPACITY);
                answer.AddInt(tasks.Rows.Exists(r => r.GetInt(1) == tradeId && r.GetInt(2) == TradeHousePlaces[i, 0]) ? 0 : 1);
                answer.AddInt(0);
                answer.AddInt(0);
            }
            VarStore task = tasks.Rows.Find(r => r.GetInt(1) == tradeId);
            answer.AddInt(task == null ? 0 : 1);
            if (task != null)
            {
                answer.AddString(task.GetString(3));
                answer.AddInt64(task.GetInt64(5));
                answer.AddInt(task.GetInt(TASK_COL_STATE));
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_TRADE_HOUSE, answer);
        }

        /// <summary>
        /// 140, 1, the trade id, a route's uid, an army: the army waiting at that house takes the
        /// route as the role's trade task, within its dispatch limit. Answers 239: 1, the route,
        /// the army, 1; the client then sends the army on to the other house (TradeMarch).
        /// </summary>
        private void AcceptRoute(GameSession session, int tradeId, string route, string armyUid)
        {
            ServerRole role = session.Role;
            int from = TradeHouseRow(tradeId);
            int to = -1;
            for (int i = 0; i < TradeHousePlaces.GetLength(0); i++)
            {
                if (i != from && RouteUid(tradeId, TradeHousePlaces[i, 0]) == route)
                    to = i;
            }
            ServerViewObj army = ArmiesOf(role).Find(armyUid);
            ServerTable tasks = role.Tables[TRADE_TASK_REC];
            if (from < 0 || to < 0 || army == null || army.GetInt("MoveStatus") != (int)ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_HOME_TO_SRC
                || army.GetInt("CurPosX") != TradeHousePlaces[from, 1] || army.GetInt("CurPosZ") != TradeHousePlaces[from, 2]
                || tasks.Rows.Count >= BOURSE_DISPATCH_MAX || PropInt(role, "TradeHouseTaskCompleteCount") >= BOURSE_DAILY)
            {
                Console.WriteLine("GameServer: route " + route + " refused to " + armyUid);
                return;
            }
            VarStore task = VarStore.CreateVarStore();
            task.AddString(route);
            task.AddInt(tradeId);
            task.AddInt(TradeHousePlaces[to, 0]);
            task.AddString(armyUid);
            task.AddInt(TASK_SRC_TO_DST);
            task.AddInt64(Now());
            task.AddInt64(0);
            task.AddInt(BOURSE_CAPACITY);
            task.AddInt(TradeHousePlaces[from, 3]);
            task.AddInt(TradeHousePlaces[to, 3] + BOURSE_MARGIN);
            task.AddInt(0);
            task.AddInt(0);
            task.AddString(string.Empty);
            task.AddString(string.Empty);
            task.AddInt(1);
            task.AddInt(0);
            task.AddString(string.Empty);
            task.AddInt(0);
            task.AddInt(0);
            AddRow(session, TRADE_TASK_REC, task);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(BOURSE_ACCEPT);
            answer.AddString(route);
            answer.AddString(armyUid);
            answer.AddInt(1);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_TRADE_HOUSE, answer);
        }

        /// <summary>
        /// 101's march of an army whose trade task has just been taken (the type of the way from
        /// its house to the other): it sets off from the house it waits at, along the path given.
        /// False for any other march.
        /// </summary>
        private bool TradeMarch(GameSession session, ServerViewObj army, VarStore args)
        {
            ServerRole role = session.Role;
            int task = TradeTaskOf(role, army.GetString("UniqueID"));
            if (args.GetInt(2) != (int)MarchType.PURPOSE_TYPE_TRADE_SRC_TO_DST || task < 0
                || role.Tables[TRADE_TASK_REC].Rows[task].GetInt(TASK_COL_STATE) != TASK_SRC_TO_DST || !Standing(role, army))
                return false;
            List<int[]> path = new List<int[]>();
            int values = args.GetInt(4);
            for (int i = 0; i + 1 < values; i += 2)
                path.Add(new[] { args.GetInt(5 + i), args.GetInt(6 + i) });
            int[] here = { army.GetInt("CurPosX"), army.GetInt("CurPosZ") };
            if (path.Count == 0 || path[0][0] != here[0] || path[0][1] != here[1])
                path.Insert(0, here);
            StandDown(role, army);
            ServerMarch march = new ServerMarch
            {
                Uid = role.Ident + "-march" + mNextMarch++,
                Owner = role,
                Army = army,
                Type = (int)MarchType.PURPOSE_TYPE_TRADE_SRC_TO_DST,
                Sub = MARCH_SUB_OUT,
                Path = path,
                Soldiers = army.GetInt("TotalCount"),
            };
            Go(march, (int)ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_SRC_TO_DST);
            return true;
        }

        /// <summary>The row of the task of an army waiting for money at the other house, or -1.</summary>
        private static int WaitingTask(ServerRole role, string taskUid, string armyUid)
        {
            int task = TradeTaskOf(role, armyUid);
            if (task < 0 || role.Tables[TRADE_TASK_REC].Rows[task].GetString(0) != taskUid
                || role.Tables[TRADE_TASK_REC].Rows[task].GetInt(TASK_COL_STATE) != TASK_NO_MONEY)
            {
                Console.WriteLine("GameServer: no trade task " + taskUid + " waiting for money");
                return -1;
            }
            return task;
        }

        /// <summary>
        /// 140, 4, the house, the task's uid, its army: the role gives up a task waiting for
        /// money; the task is gone and its army comes home from the house. Answers 239: 6, the
        /// task's house, its uid, 1.
        /// </summary>
        private void GiveUpRoute(GameSession session, string taskUid, string armyUid)
        {
            ServerRole role = session.Role;
            int task = WaitingTask(role, taskUid, armyUid);
            ServerViewObj army = ArmiesOf(role).Find(armyUid);
            if (task < 0 || army == null)
                return;
            int from = role.Tables[TRADE_TASK_REC].Rows[task].GetInt(1);
            RemoveRow(role, TRADE_TASK_REC, task);
            SendHome(role, army, army.GetInt("CurPosX"), army.GetInt("CurPosZ"));
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(BOURSE_ANSWER_DELETED);
            answer.AddInt(from);
            answer.AddString(taskUid);
            answer.AddInt(1);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_TRADE_HOUSE, answer);
        }

        /// <summary>
        /// 140, 3, the house, the task's uid, its army: the role pays the other house's price for
        /// the goods its fleet carries (its trade capacity) in copper; the task has its goods and
        /// its army sails back to its own house.
        /// </summary>
        private void Repay(GameSession session, string taskUid, string armyUid)
        {
            ServerRole role = session.Role;
            int task = WaitingTask(role, taskUid, armyUid);
            if (task < 0)
                return;
            long price = (long)role.Tables[TRADE_TASK_REC].Rows[task].GetInt(9) * PropInt(role, "TradeShipyardLevelUpCap");
            if (!PayCapital(role, (int)CapitalType.CAPITAL_COPPRE, price))
            {
                Console.WriteLine("GameServer: " + role.Name + " lacks the copper for trade task " + taskUid);
                return;
            }
            SetCell(role, TRADE_TASK_REC, task, TASK_COL_STATE, VAR_TYPE.VAR_TYPE_INT, TASK_BUY_DONE);
            SailTo(role, ArmiesOf(role).Find(armyUid), TradeHouseRow(role.Tables[TRADE_TASK_REC].Rows[task].GetInt(1)),
                MarchType.PURPOSE_TYPE_TRADE_DST_TO_SRC, ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_DST_TO_SRC);
        }

        private readonly Dictionary<ServerRole, int[]> mExchangesLeft = new Dictionary<ServerRole, int[]>();

        /// <summary>
        /// 239: the sub-message, the house, its exchanges (row, exchange, left today, next
        /// refresh: the next day).
        /// </summary>
        private void SendExchanges(GameSession session, int sub, int tradeId)
        {
            List<int> rows = new List<int>();
            for (int i = 0; i < Exchanges.GetLength(0); i++)
            {
                if ((int)Exchanges[i, 0] == tradeId)
                    rows.Add(i);
            }
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(sub);
            answer.AddInt(tradeId);
            answer.AddInt(rows.Count);
            foreach (int i in rows)
            {
                answer.AddInt(i);
                answer.AddInt((int)Exchanges[i, 1]);
                answer.AddInt(mExchangesLeft[session.Role][i]);
                answer.AddInt64(Now() - Now() % 86400 + 86400);
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_TRADE_HOUSE, answer);
        }

        /// <summary>
        /// 140, 21, the house, an exchange's row: within the day's exchanges of the role and of
        /// the row, its crop buys its item (TradeHouseExchangeCount counts it). Answers 239: 21
        /// with the house's exchanges.
        /// </summary>
        private void Exchange(GameSession session, int tradeId, int row)
        {
            ServerRole role = session.Role;
            if (row < 0 || row >= Exchanges.GetLength(0) || (int)Exchanges[row, 0] != tradeId || mExchangesLeft[role][row] <= 0
                || PropInt(role, "TradeHouseExchangeCount") >= EXCHANGE_DAILY || !PayGoods(session, 1, (long)Exchanges[row, 2]))
            {
                Console.WriteLine("GameServer: exchange " + row + " at trade house " + tradeId + " refused");
                return;
            }
            mExchangesLeft[role][row]--;
            ChangeProp(session, "TradeHouseExchangeCount", VAR_TYPE.VAR_TYPE_INT, PropInt(role, "TradeHouseExchangeCount") + 1);
            GiveItem(session, (string)Exchanges[row, 3], 1);
            SendExchanges(session, EXCHANGE_DO, tradeId);
        }
    }
}
