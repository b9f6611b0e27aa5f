// Stand-in for the game's server: each role's main city (its districts, plots, buildings, build
// queue, reserves and recruits) and its branch cities, sent as the city virtual object (106/205);
// the main city changed by the building messages (104/204), the free speed-up (138), the reserves
// (105) and taxation (109); the role's resources, taxation and research that the city reads.
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using ClientNet;

namespace GameServerStandIn
{
    public class ServerBuilding
    {
        public int Chunk;
        public int Area;
        public int Type;
        public int Level;
        // Second (counted from 1970 in UTC, as the game's server time is) at which the running build
        // or upgrade ends; 0 when none runs.
        public long TimerEnd;
    }

    public class ServerRecruit
    {
        // The camp's building type (2 infantry, 3 cavalry, 4 archers).
        public int Type;
        public int Count;
        public long Start;
        public long End;
    }

    public partial class ServerCity
    {
        public string Uid;
        public readonly List<ServerBuilding> Buildings = new List<ServerBuilding>();
        // Plots whose building is being built or upgraded, in the order they were started.
        public readonly List<int> Queue = new List<int>();
        // District id -> its state (RegionState: 0 locked, AREA_UNLOCKED unlocked).
        public readonly Dictionary<int, int> Areas = new Dictionary<int, int>();
        // Reserve troops by city resource type (101 infantry, 102 cavalry, 103 archers) -> count.
        public readonly Dictionary<int, long> Reserves = new Dictionary<int, long>();
        // Each camp's recruit: one a camp once it has recruited, its end 0 while none runs.
        public readonly List<ServerRecruit> Recruits = new List<ServerRecruit>();

        public ServerBuilding Find(int chunk)
        {
            return Buildings.Find(b => b.Chunk == chunk);
        }
    }

    public partial class ServerWorld
    {
        // Error codes of the city messages (see ServerWorld.SendError).
        public const int ERROR_CITY_NOT_FOUND = 2001;
        public const int ERROR_CHUNK_NOT_BUILDABLE = 2002;
        public const int ERROR_BUILD_QUEUE_FULL = 2003;
        public const int ERROR_RESOURCE_LACK = 2004;
        public const int ERROR_BUILD_MAX_LEVEL = 2005;
        public const int ERROR_BUILD_NOT_RUNNING = 2006;
        public const int ERROR_BUILD_BUSY = 2007;
        public const int ERROR_AREA_LOCKED = 2008;
        public const int ERROR_TAX_COUNT = 2009;
        public const int ERROR_AREA_CONDITION = 2013;
        public const int AREA_UNLOCKED = 2;
        // The soldiers of the NPC army that guards each locked district (npc_army_conf row 1); an
        // army that leads as many takes the district.
        public const int AREA_GUARD_SOLDIERS = 100;

        public const int BUILD_QUEUE_LIMIT = 2;
        public const int BUILD_MAX_LEVEL = 5;
        // A running build may be finished for free once no more than this is left (game config FreeTime).
        public const int FREE_SPEED_UP_SECONDS = 300;
        // The item the client names for the free speed-up.
        private const int FREE_SPEED_UP_ITEM = -2;

        // The city's plots: chunk id, district, the type built on it, and the level the city starts
        // with there (0: an empty plot).
        private static readonly int[,] CityPlots =
        {
            { 1, 1, 1, 1 },   // castle
            { 2, 1, 12, 1 },  // taxation office
            { 3, 1, 2, 1 },   // infantry reserve camp
            { 4, 1, 16, 1 },  // technology centre
            { 5, 1, 8, 0 },   // farm plot, empty
            { 6, 2, 9, 0 },   // lumber plot in the locked district
            { 7, 1, 3, 1 },   // cavalry reserve camp
            { 8, 1, 13, 1 },  // market
            { 9, 3, 9, 0 },   // lumber plot in the second locked district
            { 10, 1, 6, 1 },  // tavern
            { 55, 1, 55, 2 }, // shipyard, whose second level opens the sea trade
        };

        // The role's resources (crop, wood, metal, stone: rows of its resource_rec) at its making.
        private static readonly long[] StartResources = { 5000, 5000, 2500, 2500 };
        public const string RESOURCE_REC = RecordNameDefine.RECORDNAME_RESOURCE;
        private const int RESOURCE_COLS = 11;

        private readonly Dictionary<ServerRole, ServerCity> mCities = new Dictionary<ServerRole, ServerCity>();
        // The branch cities by uid, and the district and plot of a branch city's castle (the
        // inner city's rows of city type 1, AreaInfoRec and InnerCityChunk).
        private readonly Dictionary<string, ServerCity> mBranchCities = new Dictionary<string, ServerCity>();
        private const int BRANCH_AREA = 4;
        private const int BRANCH_CASTLE_CHUNK = 11;
        private const int CASTLE = 1;
        // The timers that tell the clients when their builds and recruits end.
        private readonly HashSet<System.Threading.Timer> mCityTimers = new HashSet<System.Threading.Timer>();

        // Taxation: collections a day (game config MaxFreeCount), the wait after each (FreeCostTime)
        // and the silver per level of the taxation office.
        public const int TAX_MAX_COUNT = 3;
        public const int TAX_WAIT_SECONDS = 600;
        public const int TAX_PER_LEVEL = 100;
        public const string TAXATION_REC = RecordNameDefine.RECORDNAME_TAXATIONGETRECORD;
        // The role's copper and silver (player_capital_rec: type, text key, amount), and the silver
        // a collection at once costs (game config FreeCostMoney).
        public const string CAPITAL_REC = RecordNameDefine.RECORDNAME_PLAYER_CAPITAL_REC;
        public const int CAPITAL_SILVER = 2;
        public const long START_SILVER = 1000;
        public const long START_COPPER = 5000;
        public const int TAX_NOW_COST = 50;
        private const int TAXATION_TYPE_BUILDING = 12;

        // Reserves: a batch a camp (RecruitingRedif TrainingNum), the camp's limit (its city
        // resource row's maximum) by level, and each soldier's time and crop and wood (CorpsCost).
        public const int RECRUIT_BATCH_PER_LEVEL = 100;
        public const int RESERVE_LIMIT_PER_LEVEL = 1000;
        public const int RECRUIT_SECONDS = 1;
        public const int RECRUIT_COST = 1;
        public const int ERROR_RECRUIT_BUSY = 2010;
        public const int ERROR_RECRUIT_COUNT = 2011;

        // Forced collection (game config ForceCollectFree, ForceCollectAll, ForceCollectRatio as a
        // divisor, ForceCollectCost, ForceCollectImportCost): the city's base yield of each resource
        // (city_base_res_rec), raised by a tenth a level of the resource's building.
        public const int FORCE_FREE = 2;
        public const int FORCE_ALL = 4;
        public const int FORCE_DIVISOR = 4;
        public const int FORCE_NOW_COST = 20;
        public static readonly int[] FORCE_IMPORT_COST = { 30, 50 };
        public const int FORCE_WAIT_SECONDS = 1800;
        public static readonly int[] BaseYield = { 1000, 1000, 500, 500 };
        // The building whose level raises each resource's yield (ResPercentBuild), 0 for none.
        private static readonly int[] YieldBuilding = { 8, 9, 0, 0 };
        public const int ERROR_FORCE_COUNT = 2012;

        public const int FIRST_TECH = 1;
        public const int FIRST_TECH_SECONDS = 3600;

        partial void ServeCity()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_REDIF] = OnRecruit;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_TAXATION] = OnTaxation;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_CITY_SYN] = OnCitySyn;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_BUILDING] = OnBuilding;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_SPEED_UPGRADE] = OnBuilding;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_AREA_UNLOCK] = OnAreaUnlock;
            ServeTrade();
            ServePub();
            ServeSeaTrade();
        }

        /// <summary>
        /// Seconds to reach a level, and its cost in each of crop and wood (metal and stone half of
        /// that): the rule the InnerCityLevelup table states for every building type.
        /// </summary>
        public static int BuildSeconds(int level)
        {
            return 60 * level * level;
        }

        public static int BuildCost(int level, int resType)
        {
            int cost = 100 * (level - 1) + 50;
            return resType <= 2 ? cost : cost / 2;
        }

        /// <summary>
        /// The role's main city, made on first use with the start plots and resources.
        /// </summary>
        public ServerCity CityOf(ServerRole role)
        {
            lock (mLock)
            {
                ServerCity city;
                if (!mCities.TryGetValue(role, out city))
                {
                    city = new ServerCity();
                    for (int i = 0; i < CityPlots.GetLength(0); i++)
                    {
                        city.Areas[CityPlots[i, 1]] = CityPlots[i, 1] == 1 ? AREA_UNLOCKED : 0;
                        if (CityPlots[i, 3] > 0)
                            city.Buildings.Add(new ServerBuilding { Chunk = CityPlots[i, 0], Area = CityPlots[i, 1], Type = CityPlots[i, 2], Level = CityPlots[i, 3] });
                    }
                    for (int type = 101; type <= 103; type++)
                        city.Reserves[type] = 0;
                    mCities.Add(role, city);
                }
                IVar uid;
                city.Uid = role.Props.TryGetValue("MainCityUID", out uid) ? uid.GetString() : role.Ident + "_city";
                return city;
            }
        }

        /// <summary>
        /// The role's city of that uid: its main city, or a branch city of its city record, made on
        /// first use with its one district and its castle at the city's level; null for a city the
        /// role does not hold.
        /// </summary>
        public ServerCity CityOf(ServerRole role, string uid)
        {
            lock (mLock)
            {
                ServerCity city = CityOf(role);
                if (uid == city.Uid)
                    return city;
                int row = FindRow(role, RecordNameDefine.RECORDNAME_CITY, uid);
                if (row < 0 || mBranchCities.TryGetValue(uid, out city))
                    return row < 0 ? null : city;
                city = new ServerCity { Uid = uid };
                city.Areas[BRANCH_AREA] = AREA_UNLOCKED;
                city.Buildings.Add(new ServerBuilding { Chunk = BRANCH_CASTLE_CHUNK, Area = BRANCH_AREA, Type = CASTLE, Level = role.Tables[RecordNameDefine.RECORDNAME_CITY].Rows[row].GetInt(CITY_LEVEL) });
                for (int type = 101; type <= 103; type++)
                    city.Reserves[type] = 0;
                mBranchCities.Add(uid, city);
                return city;
            }
        }

        /// <summary>
        /// The role's resource table, made with the role: one row per resource, its type, amount,
        /// limit, then its rates (none here).
        /// </summary>
        partial void MakeCity(ServerRole role)
        {
            ServerTable table = new ServerTable { Cols = RESOURCE_COLS };
            for (int i = 0; i < StartResources.Length; i++)
            {
                VarStore row = VarStore.CreateVarStore();
                row.AddShort((short)(i + 1));
                row.AddInt64(StartResources[i]);
                row.AddInt64(100000);
                for (int c = 3; c < RESOURCE_COLS; c++)
                    row.AddInt(0);
                table.Rows.Add(row);
            }
            role.Tables[RESOURCE_REC] = table;
            role.Tables[TAXATION_REC] = new ServerTable { Cols = 1 };
            ServerTable capital = new ServerTable { Cols = 3 };
            for (int type = 1; type <= CAPITAL_SILVER; type++)
            {
                VarStore row = VarStore.CreateVarStore();
                row.AddInt(type);
                row.AddString("CapitalName_" + type);
                row.AddInt64(type == CAPITAL_SILVER ? START_SILVER : START_COPPER);
                capital.Rows.Add(row);
            }
            role.Tables[CAPITAL_REC] = capital;
            role.SetProp("ForceCollectCount", VAR_TYPE.VAR_TYPE_INT, 0);
            role.SetProp("NextForceCollectTime", VAR_TYPE.VAR_TYPE_INT64, 0L);
            role.SetProp("MarketExchange", VAR_TYPE.VAR_TYPE_INT, MARKET_RATIO);
            MakePub(role);
            // The research the role starts with (ScieTech row 1) and its speed bonuses.
            role.SetProp("ScieTechID", VAR_TYPE.VAR_TYPE_INT, FIRST_TECH);
            role.SetProp("STFinishTime", VAR_TYPE.VAR_TYPE_INT64, Now() + FIRST_TECH_SECONDS);
            foreach (string bonus in new[] { "STAllSpeedAdd", "STProduceSpeedAdd", "STMilitarySpeedAdd", "STInteriorSpeedAdd" })
                role.SetProp(bonus, VAR_TYPE.VAR_TYPE_INT, 0);
        }

        /// <summary>
        /// The role's amount of a resource (1 crop, 2 wood, 3 metal, 4 stone).
        /// </summary>
        public static long ResourceOf(ServerRole role, int resType)
        {
            ServerTable table;
            if (!role.Tables.TryGetValue(RESOURCE_REC, out table) || resType < 1 || resType > table.Rows.Count)
                return 0;
            return table.Rows[resType - 1].GetInt64(1);
        }

        /// <summary>
        /// The role's amount of a capital (1 copper, 2 silver).
        /// </summary>
        public static long CapitalOf(ServerRole role, int type)
        {
            ServerTable table;
            if (!role.Tables.TryGetValue(CAPITAL_REC, out table))
                return 0;
            VarStore row = table.Rows.Find(r => r.GetInt(0) == type);
            return row == null ? 0 : row.GetInt64(2);
        }

        /// <summary>
        /// Takes an amount of a capital, when the role holds it; false when it does not.
        /// </summary>
        private bool PayCapital(ServerRole role, int type, long amount)
        {
            if (CapitalOf(role, type) < amount)
                return false;
            int row = role.Tables[CAPITAL_REC].Rows.FindIndex(r => r.GetInt(0) == type);
            SetCell(role, CAPITAL_REC, row, 2, VAR_TYPE.VAR_TYPE_INT64, CapitalOf(role, type) - amount);
            return true;
        }

        /// <summary>
        /// Sets a resource's amount and tells the client (on_record_grid: ident, table, one cell).
        /// </summary>
        private static void SetResource(GameSession session, int resType, long value)
        {
            VarStore row = session.Role.Tables[RESOURCE_REC].Rows[resType - 1];
            VarStore values = VarStore.CreateVarStore();
            for (int c = 0; c < row.GetCount(); c++)
            {
                if (c == 1)
                    values.AddInt64(value);
                else
                    values.AddVar(row.GetVar(c));
            }
            session.Role.Tables[RESOURCE_REC].Rows[resType - 1] = values;
            VarStore args = VarStore.CreateVarStore();
            args.AddUniqueID(session.Role.Ident);
            args.AddString(RESOURCE_REC);
            args.AddInt(1);
            args.AddInt(resType - 1);
            args.AddInt(1);
            args.AddInt64(value);
            session.Send(NetEventCode.on_record_grid, args);
        }

        /// <summary>
        /// The server's time: seconds since 1970 in UTC, the unit of every time the client reads.
        /// </summary>
        public static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// 106: 1 (or 2), the uid of a city of the role's (its main city or a branch city). Answers
        /// 205: 1, the uid, the object's kind, its properties and its tables.
        /// </summary>
        private void OnCitySyn(GameSession session, VarStore args)
        {
            ServerCity city = CityOf(session.Role, args.GetString(1));
            if (city == null)
            {
                SendError(session, ERROR_CITY_NOT_FOUND);
                return;
            }
            Settle(session, city, false);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(1);
            answer.AddString(city.Uid);
            answer.AddString("CityNpc");
            answer.AddInt(1);
            answer.AddString(MARKET_REFRESH);
            answer.AddInt(city.MarketRefresh);
            answer.AddInt(10);
            AddTable(answer, RecordNameDefine.RECORDNAME_UNLOCK_AREA, 2, AreaRows(city));
            AddTable(answer, RecordNameDefine.RECORDNAME_BUILD_CONSTRUCT_AND_UPGRADE, 9, BuildingRows(city));
            AddTable(answer, RecordNameDefine.RECORDNAME_BUILD_QUEUE, 1, QueueRows(city));
            AddTable(answer, RecordNameDefine.BUILDING_RECRUIT_RECORD, 5, city.Recruits.ConvertAll(RecruitRow));
            AddTable(answer, RecordNameDefine.RECORDNAME_CITY_RESOURCE_REC, 4, ResourceRows(city));
            AddTable(answer, RecordNameDefine.RECORDNAME_MARKETRECORD, 2, MarketRows(city));
            // The city's routes and armies: none here.
            AddTable(answer, RecordNameDefine.RECORDNAME_UNLOCKLINEREC, 1, new List<VarStore>());
            AddTable(answer, RecordNameDefine.RECORDNAME_CITY_ARMY_REC, 1, new List<VarStore>());
            AddTable(answer, RecordNameDefine.RECORDNAME_TRANSFER_ARMY_REC, 1, new List<VarStore>());
            AddTable(answer, RecordNameDefine.RECORDNAME_CITY_Base_REC, 4, BaseResRows(city));
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CITY_SYN, answer);
        }

        private static void AddTable(VarStore answer, string name, int cols, List<VarStore> rows)
        {
            answer.AddString(name);
            answer.AddInt(cols);
            answer.AddInt(rows.Count);
            foreach (VarStore row in rows)
                answer.Append(row);
        }

        private static List<VarStore> AreaRows(ServerCity city)
        {
            List<VarStore> rows = new List<VarStore>();
            foreach (KeyValuePair<int, int> area in city.Areas)
            {
                VarStore row = VarStore.CreateVarStore();
                row.AddInt(area.Key);
                row.AddInt(area.Value);
                rows.Add(row);
            }
            return rows;
        }

        private static VarStore BuildingRow(ServerBuilding b)
        {
            VarStore row = VarStore.CreateVarStore();
            row.AddInt(b.Chunk);
            row.AddInt(b.Area);
            row.AddInt(b.Type);
            row.AddInt(b.Level);
            row.AddInt64(b.TimerEnd);
            row.AddInt(0);
            row.AddInt(0);
            row.AddInt(0);
            row.AddInt(0);
            return row;
        }

        private static List<VarStore> BuildingRows(ServerCity city)
        {
            return city.Buildings.ConvertAll(BuildingRow);
        }

        private static List<VarStore> QueueRows(ServerCity city)
        {
            return city.Queue.ConvertAll(chunk =>
            {
                VarStore row = VarStore.CreateVarStore();
                row.AddInt(chunk);
                return row;
            });
        }

        /// <summary>
        /// The city's base yield of a resource (1 crop, 2 wood, 3 metal, 4 stone) with its
        /// building's rise.
        /// </summary>
        public static long Yield(ServerCity city, int resType)
        {
            ServerBuilding b = city.Buildings.Find(x => x.Type == YieldBuilding[resType - 1]);
            int level = b == null ? 0 : b.Level;
            return (BaseYield[resType - 1] * (10L + level) + 9) / 10;
        }

        private static List<VarStore> BaseResRows(ServerCity city)
        {
            List<VarStore> rows = new List<VarStore>();
            for (int res = 1; res <= BaseYield.Length; res++)
            {
                VarStore row = VarStore.CreateVarStore();
                row.AddInt(res);
                row.AddInt(BaseYield[res - 1]);
                row.AddInt(BaseYield[res - 1] * 10);
                row.AddInt(BaseYield[res - 1]);
                rows.Add(row);
            }
            return rows;
        }

        private static List<VarStore> ResourceRows(ServerCity city)
        {
            List<VarStore> rows = new List<VarStore>();
            foreach (KeyValuePair<int, long> res in city.Reserves)
            {
                VarStore row = VarStore.CreateVarStore();
                row.AddInt(res.Key);
                row.AddInt64(res.Value);
                row.AddInt64(ReserveLimit(city, res.Key - 99));
                row.AddInt(0);
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// A change of a city table (205, 3): the uid, the table, the operation, then its values.
        /// </summary>
        private static void SendCityTable(GameSession session, ServerCity city, string table, int op, int row, VarStore values)
        {
            VarStore change = VarStore.CreateVarStore();
            change.AddInt(3);
            change.AddString(city.Uid);
            change.AddString(table);
            change.AddInt(op);
            if (row >= 0)
                change.AddInt(row);
            if (values != null)
                change.Append(values);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CITY_SYN, change);
        }

        private const int RECOP_ADD_ROW = 1;
        private const int RECOP_REMOVE_ROW = 2;
        private const int RECOP_SET_ROW = 5;

        private static void SendBuilding(GameSession session, ServerCity city, ServerBuilding b)
        {
            SendCityTable(session, city, RecordNameDefine.RECORDNAME_BUILD_CONSTRUCT_AND_UPGRADE, RECOP_SET_ROW, city.Buildings.IndexOf(b), BuildingRow(b));
        }

        /// <summary>
        /// Takes (sign -1) or gives back (sign 1) the cost of reaching a level.
        /// </summary>
        private static void Pay(GameSession session, int level, int sign)
        {
            for (int res = 1; res <= 4; res++)
                SetResource(session, res, ResourceOf(session.Role, res) + sign * BuildCost(level, res));
        }

        private static void Dequeue(GameSession session, ServerCity city, int chunk)
        {
            if (!city.Queue.Remove(chunk))
                return;
            if (session == null)
                return;
            VarStore row = VarStore.CreateVarStore();
            row.AddInt(chunk);
            SendCityTable(session, city, RecordNameDefine.RECORDNAME_BUILD_QUEUE, RECOP_REMOVE_ROW, -1, row);
        }

        /// <summary>
        /// Finishes the builds whose time is up: the level rises, the timer stops, the plot leaves
        /// the queue.
        /// </summary>
        private static void Settle(GameSession session, ServerCity city, bool tell)
        {
            long now = Now();
            foreach (ServerRecruit r in city.Recruits)
            {
                if (r.End > 0 && r.End <= now)
                {
                    city.Reserves[r.Type + 99] += r.Count;
                    EndRecruit(tell ? session : null, city, r);
                }
            }
            foreach (ServerBuilding b in city.Buildings)
            {
                if (b.TimerEnd > 0 && b.TimerEnd <= now)
                    Finish(tell ? session : null, city, b);
            }
        }

        /// <summary>
        /// At the end of a build or recruit the city is settled and the client told what changed.
        /// </summary>
        private void SettleAt(GameSession session, ServerCity city, long end)
        {
            long delay = Math.Max(0, (end - Now()) * 1000 + 50);
            System.Threading.Timer timer = null;
            timer = new System.Threading.Timer(state =>
            {
                lock (mLock)
                {
                    mCityTimers.Remove(timer);
                    try
                    {
                        Settle(session, city, true);
                    }
                    catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException || e is InvalidOperationException)
                    {
                        // The client has gone; it reads the city anew when it comes back.
                    }
                }
                timer.Dispose();
            });
            mCityTimers.Add(timer);
            timer.Change(delay, System.Threading.Timeout.Infinite);
        }

        private static void Finish(GameSession session, ServerCity city, ServerBuilding b)
        {
            b.Level++;
            b.TimerEnd = 0;
            Dequeue(session, city, b.Chunk);
            if (session != null)
                SendBuilding(session, city, b);
        }

        /// <summary>
        /// 104 and 138: the operation (BuildOperteType), the building type, the plot, then: for 1
        /// (build or upgrade) and 2 (cancel) the city's uid; for 3 (finish at once) the item (-2 the
        /// free speed-up) and the uid.
        /// </summary>
        private void OnBuilding(GameSession session, VarStore args)
        {
            ServerCity city = CityOf(session.Role);
            int op = args.GetInt(0);
            int type = args.GetInt(1);
            int chunk = args.GetInt(2);
            string uid = op == 3 ? args.GetString(4) : args.GetString(3);
            if (uid != city.Uid)
            {
                SendError(session, ERROR_CITY_NOT_FOUND);
                return;
            }
            Settle(session, city, true);
            switch (op)
            {
                case 1:
                    Upgrade(session, city, type, chunk);
                    break;
                case 2:
                    Cancel(session, city, chunk);
                    break;
                case 3:
                    SpeedUp(session, city, chunk, args.GetInt(3));
                    break;
                default:
                    Console.WriteLine("GameServer: building operation " + op + " not served");
                    break;
            }
        }

        private static int PlotIndex(int chunk)
        {
            for (int i = 0; i < CityPlots.GetLength(0); i++)
            {
                if (CityPlots[i, 0] == chunk)
                    return i;
            }
            return -1;
        }

        private void Upgrade(GameSession session, ServerCity city, int type, int chunk)
        {
            int plot = PlotIndex(chunk);
            if (plot < 0 || CityPlots[plot, 2] != type)
            {
                SendError(session, ERROR_CHUNK_NOT_BUILDABLE);
                return;
            }
            int area;
            if (!city.Areas.TryGetValue(CityPlots[plot, 1], out area) || area != AREA_UNLOCKED)
            {
                SendError(session, ERROR_AREA_LOCKED);
                return;
            }
            ServerBuilding b = city.Find(chunk);
            int level = b == null ? 1 : b.Level + 1;
            if (b != null && b.TimerEnd > 0)
            {
                SendError(session, ERROR_BUILD_BUSY);
                return;
            }
            if (level > BUILD_MAX_LEVEL)
            {
                SendError(session, ERROR_BUILD_MAX_LEVEL);
                return;
            }
            if (city.Queue.Count >= BUILD_QUEUE_LIMIT)
            {
                SendError(session, ERROR_BUILD_QUEUE_FULL);
                return;
            }
            for (int res = 1; res <= 4; res++)
            {
                if (ResourceOf(session.Role, res) < BuildCost(level, res))
                {
                    SendError(session, ERROR_RESOURCE_LACK);
                    return;
                }
            }
            Pay(session, level, -1);

            long end = Now() + BuildSeconds(level);
            if (b == null)
            {
                // A new building stands at level 0 until its build ends.
                b = new ServerBuilding { Chunk = chunk, Area = CityPlots[plot, 1], Type = type, Level = 0, TimerEnd = end };
                city.Buildings.Add(b);
                SendCityTable(session, city, RecordNameDefine.RECORDNAME_BUILD_CONSTRUCT_AND_UPGRADE, RECOP_ADD_ROW, city.Buildings.Count - 1, BuildingRow(b));
                VarStore start = VarStore.CreateVarStore();
                start.AddInt(1);
                start.AddInt(chunk);
                start.AddInt(type);
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_BUILDING, start);
            }
            else
            {
                b.TimerEnd = end;
            }
            city.Queue.Add(chunk);
            SettleAt(session, city, end);
            VarStore queueRow = VarStore.CreateVarStore();
            queueRow.AddInt(chunk);
            SendCityTable(session, city, RecordNameDefine.RECORDNAME_BUILD_QUEUE, RECOP_ADD_ROW, city.Queue.Count - 1, queueRow);
            SendBuilding(session, city, b);
        }

        /// <summary>
        /// Stops the running build or upgrade and gives back what it cost.
        /// </summary>
        private void Cancel(GameSession session, ServerCity city, int chunk)
        {
            ServerBuilding b = city.Find(chunk);
            if (b == null || b.TimerEnd <= 0)
            {
                SendError(session, ERROR_BUILD_NOT_RUNNING);
                return;
            }
            Pay(session, b.Level + 1, 1);
            b.TimerEnd = 0;
            Dequeue(session, city, chunk);
            SendBuilding(session, city, b);
        }

        /// <summary>
        /// Finishes a running build at once: free when no more than FREE_SPEED_UP_SECONDS are
        /// left; no other speed-up item is held by a role here.
        /// </summary>
        private void SpeedUp(GameSession session, ServerCity city, int chunk, int item)
        {
            ServerBuilding b = city.Find(chunk);
            if (b == null || b.TimerEnd <= 0)
            {
                SendError(session, ERROR_BUILD_NOT_RUNNING);
                return;
            }
            if (item != FREE_SPEED_UP_ITEM || b.TimerEnd - Now() > FREE_SPEED_UP_SECONDS)
            {
                SendError(session, ERROR_RESOURCE_LACK);
                return;
            }
            Finish(session, city, b);
        }
    
        /// <summary>
        /// 109: 1 (collect), then 1 (free) or 2 (at once, for TAX_NOW_COST silver). A free
        /// collection needs the wait after the last one to be over; at most TAX_MAX_COUNT a day.
        /// Each adds the silver collected as a row of the role's TaxationGetRec; a free one starts
        /// the wait (NextTaxationTime).
        /// </summary>
        private void OnTaxation(GameSession session, VarStore args)
        {
            if (args.GetInt(0) != 1)
            {
                Console.WriteLine("GameServer: taxation request " + args.GetInt(0) + " not served");
                return;
            }
            ServerRole role = session.Role;
            ServerTable taken = role.Tables[TAXATION_REC];
            IVar next;
            long nextTime = role.Props.TryGetValue("NextTaxationTime", out next) ? next.GetInt64() : 0;
            bool free = args.GetInt(1) == 1;
            if (taken.Rows.Count >= TAX_MAX_COUNT)
            {
                SendError(session, ERROR_TAX_COUNT);
                return;
            }
            if (free ? taken.Rows.Count > 0 && Now() < nextTime : !PayCapital(role, CAPITAL_SILVER, TAX_NOW_COST))
            {
                SendError(session, ERROR_RESOURCE_LACK);
                return;
            }
            ServerBuilding office = CityOf(role).Buildings.Find(b => b.Type == TAXATION_TYPE_BUILDING);
            VarStore row = VarStore.CreateVarStore();
            row.AddInt(TAX_PER_LEVEL * (office == null ? 1 : Math.Max(1, office.Level)));
            AddRow(session, TAXATION_REC, row);
            if (free)
                ChangeProp(session, "NextTaxationTime", VAR_TYPE.VAR_TYPE_INT64, Now() + TAX_WAIT_SECONDS);
        }
    
        /// <summary>
        /// 123, 1 with a district (CityMove.cs hands it on): the district, the army sent against its
        /// guard, the city's uid (ChooseArmyLogicInnerCity). A formed army of the role that leads
        /// AREA_GUARD_SOLDIERS takes the locked district: the city's UnlockAreaRec marks it unlocked.
        /// </summary>
        private void UnlockDistrict(GameSession session, VarStore args)
        {
            ServerCity city = CityOf(session.Role);
            int area = args.GetInt(1);
            int state;
            if (args.GetString(3) != city.Uid || !city.Areas.TryGetValue(area, out state) || state != 0)
            {
                SendError(session, ERROR_AREA_LOCKED);
                return;
            }
            ServerViewObj army = ArmiesOf(session.Role).Find(args.GetString(2));
            if (army == null || army.GetString("ChiefUID").Length == 0 || army.GetInt("SoldierCountMax") < AREA_GUARD_SOLDIERS)
            {
                SendError(session, ERROR_AREA_CONDITION);
                return;
            }
            city.Areas[area] = AREA_UNLOCKED;
            int row = new List<int>(city.Areas.Keys).IndexOf(area);
            VarStore values = VarStore.CreateVarStore();
            values.AddInt(area);
            values.AddInt(AREA_UNLOCKED);
            SendCityTable(session, city, RecordNameDefine.RECORDNAME_UNLOCK_AREA, RECOP_SET_ROW, row, values);
        }

        /// <summary>
        /// The silver the next forced collection costs: none for a free one after its wait,
        /// FORCE_NOW_COST for a free one within it, then each import's price; -1 when none is left.
        /// </summary>
        public static int ForceCost(ServerRole role)
        {
            int count = PropInt(role, "ForceCollectCount");
            if (count >= FORCE_ALL)
                return -1;
            if (count < FORCE_FREE)
                return Now() < role.Props["NextForceCollectTime"].GetInt64() ? FORCE_NOW_COST : 0;
            return count - FORCE_FREE < FORCE_IMPORT_COST.Length ? FORCE_IMPORT_COST[count - FORCE_FREE] : 0;
        }

        /// <summary>
        /// 103: 2 (forced collection), the resource type. The role gets a FORCE_DIVISOR-th of the
        /// city's yield of it, for what ForceCost asks; a free one starts the wait. Answers 203:
        /// 0 (done), the resource type, the amount.
        /// </summary>
        private void OnAreaUnlock(GameSession session, VarStore args)
        {
            if (args.GetInt(0) != 2)
            {
                Console.WriteLine("GameServer: area request " + args.GetInt(0) + " not served");
                return;
            }
            ServerRole role = session.Role;
            int res = args.GetInt(1);
            int cost = ForceCost(role);
            if (cost < 0)
            {
                SendError(session, ERROR_FORCE_COUNT);
                return;
            }
            if (res < 1 || res > BaseYield.Length || !PayCapital(role, CAPITAL_SILVER, cost))
            {
                SendError(session, ERROR_RESOURCE_LACK);
                return;
            }
            long gain = (Yield(CityOf(role), res) + FORCE_DIVISOR - 1) / FORCE_DIVISOR;
            SetResource(session, res, ResourceOf(role, res) + gain);
            int count = PropInt(role, "ForceCollectCount");
            if (count < FORCE_FREE)
                ChangeProp(session, "NextForceCollectTime", VAR_TYPE.VAR_TYPE_INT64, Now() + FORCE_WAIT_SECONDS);
            ChangeProp(session, "ForceCollectCount", VAR_TYPE.VAR_TYPE_INT, count + 1);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(0);
            answer.AddInt(res);
            answer.AddInt((int)gain);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_AREA_UNLOCK, answer);
        }

        /// <summary>
        /// The most reserves a camp type (2, 3, 4) may hold: by the level of its camp.
        /// </summary>
        public static long ReserveLimit(ServerCity city, int campType)
        {
            ServerBuilding camp = city.Buildings.Find(b => b.Type == campType);
            return camp == null ? 0 : RESERVE_LIMIT_PER_LEVEL * (long)Math.Max(1, camp.Level);
        }

        private static VarStore RecruitRow(ServerRecruit r)
        {
            VarStore row = VarStore.CreateVarStore();
            row.AddInt(r.Type);
            row.AddInt(r.Count);
            row.AddInt64(r.Start);
            row.AddInt64(r.End);
            row.AddInt64(r.End);
            return row;
        }

        private static void EndRecruit(GameSession session, ServerCity city, ServerRecruit r)
        {
            r.End = 0;
            if (session == null)
                return;
            SendCityTable(session, city, RecordNameDefine.BUILDING_RECRUIT_RECORD, RECOP_SET_ROW, city.Recruits.IndexOf(r), RecruitRow(r));
            List<VarStore> rows = ResourceRows(city);
            for (int i = 0; i < rows.Count; i++)
                SendCityTable(session, city, RecordNameDefine.RECORDNAME_CITY_RESOURCE_REC, RECOP_SET_ROW, i, rows[i]);
        }

        /// <summary>
        /// 105: 1 (recruit), the camp's type, the city's uid, the count; 2 (cancel), the camp's type,
        /// the uid. A camp recruits one batch at a time, within its batch size and its limit, for
        /// RECRUIT_COST crop and wood a soldier; a cancel gives the cost back.
        /// </summary>
        private void OnRecruit(GameSession session, VarStore args)
        {
            ServerCity city = CityOf(session.Role);
            int op = args.GetInt(0);
            if (op == 3)
            {
                // The reserves asked by the army panel: 204 (4, the city, infantry, cavalry, archers).
                VarStore reserves = VarStore.CreateVarStore();
                reserves.AddInt(4);
                reserves.AddString(city.Uid);
                for (int redif = 101; redif <= 103; redif++)
                    reserves.AddInt64(city.Reserves[redif]);
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_BUILDING, reserves);
                return;
            }
            int type = args.GetInt(1);
            if (args.GetString(2) != city.Uid)
            {
                SendError(session, ERROR_CITY_NOT_FOUND);
                return;
            }
            Settle(session, city, true);
            ServerRecruit running = city.Recruits.Find(r => r.Type == type && r.End > 0);
            ServerBuilding camp = city.Buildings.Find(b => b.Type == type);
            if (op == 2)
            {
                if (running == null)
                {
                    SendError(session, ERROR_BUILD_NOT_RUNNING);
                    return;
                }
                SetResource(session, 1, ResourceOf(session.Role, 1) + RECRUIT_COST * running.Count);
                SetResource(session, 2, ResourceOf(session.Role, 2) + RECRUIT_COST * running.Count);
                EndRecruit(session, city, running);
                return;
            }
            if (op != 1 || camp == null || type < 2 || type > 4)
            {
                SendError(session, ERROR_CHUNK_NOT_BUILDABLE);
                return;
            }
            if (running != null)
            {
                SendError(session, ERROR_RECRUIT_BUSY);
                return;
            }
            int count = args.GetInt(3);
            if (count <= 0 || count > RECRUIT_BATCH_PER_LEVEL * Math.Max(1, camp.Level) || city.Reserves[type + 99] + count > ReserveLimit(city, type))
            {
                SendError(session, ERROR_RECRUIT_COUNT);
                return;
            }
            if (ResourceOf(session.Role, 1) < RECRUIT_COST * count || ResourceOf(session.Role, 2) < RECRUIT_COST * count)
            {
                SendError(session, ERROR_RESOURCE_LACK);
                return;
            }
            SetResource(session, 1, ResourceOf(session.Role, 1) - RECRUIT_COST * count);
            SetResource(session, 2, ResourceOf(session.Role, 2) - RECRUIT_COST * count);
            ServerRecruit recruit = city.Recruits.Find(r => r.Type == type);
            bool first = recruit == null;
            if (first)
            {
                recruit = new ServerRecruit { Type = type };
                city.Recruits.Add(recruit);
            }
            recruit.Count = count;
            recruit.Start = Now();
            recruit.End = recruit.Start + RECRUIT_SECONDS * count;
            SettleAt(session, city, recruit.End);
            SendCityTable(session, city, RecordNameDefine.BUILDING_RECRUIT_RECORD, first ? RECOP_ADD_ROW : RECOP_SET_ROW, city.Recruits.IndexOf(recruit), RecruitRow(recruit));
        }
    }
}
