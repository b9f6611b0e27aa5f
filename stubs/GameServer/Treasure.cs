// Stand-in for the game's server: the world's big treasures (see Program.cs): a search from the
// activity hall's treasure tab lays one on the map near the searcher's city, for alliance orders
// and copper from the searcher's bag and capital; the tab asks how many of each kind lie on the map.
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.GameFuncSwitch;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Tools;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        /// <summary>A big treasure on the map: its row of BigTreasureData, its kind, tile and durability.</summary>
        public class WorldTreasure
        {
            public int Id;
            public int Type;
            public int X;
            public int Y;
            public int Durability = TREASURE_DURABILITY;
        }

        // A big treasure's durability when whole.
        public const int TREASURE_DURABILITY = 5000;

        // The kinds of big treasure (Config/ExtendsXml/BigTreasureType.xml) and the row of
        // BigTreasureData that lays each.
        public static readonly int[] TreasureTypes = { 1, 2, 3 };
        // A search's cost (game config BigTreasureSearchAlOderNum, BigTreasureSearchCopperNum).
        public const int TREASURE_SEARCH_ORDERS = 1;
        public const int TREASURE_SEARCH_COPPER = 1000;
        // The copper a role starts with.
        public const long START_COPPER = 5000;
        // player_capital_rec: kind, name, amount.
        private const int CAPITAL_COLS = 3;

        public readonly List<WorldTreasure> Treasures = new List<WorldTreasure>();
        private int mTreasureSearches;

        partial void ServeTreasure()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_BIGT_COUNT] = OnTreasureCount;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_BIGTREASURE_SEARCH] = OnTreasureSearch;
        }

        /// <summary>The role's capital: its copper, the first time.</summary>
        partial void TreasureEntering(ServerRole role)
        {
            if (role.Tables.ContainsKey(RecordNameDefine.RECORDNAME_PLAYER_CAPITAL_REC))
                return;
            ServerTable capital = new ServerTable { Cols = CAPITAL_COLS };
            VarStore copper = VarStore.CreateVarStore();
            copper.AddInt((int)CapitalType.CAPITAL_COPPRE);
            copper.AddString("Copper");
            copper.AddInt64(START_COPPER);
            capital.Rows.Add(copper);
            role.Tables[RecordNameDefine.RECORDNAME_PLAYER_CAPITAL_REC] = capital;
        }

        /// <summary>The functions this world has on: the activity hall's big treasures.</summary>
        partial void TreasureReady(GameSession session)
        {
            VarStore switches = VarStore.CreateVarStore();
            switches.AddString((int)SWITCH_FUNCTION.SWITCH_FUNCTION_BIG_TREASUREWELFARE + ":1");
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_SWITCH_STATE, switches);
        }

        public long Copper(ServerRole role)
        {
            VarStore row = role.Tables[RecordNameDefine.RECORDNAME_PLAYER_CAPITAL_REC].Rows.Find(r => r.GetInt(0) == (int)CapitalType.CAPITAL_COPPRE);
            return row != null ? row.GetInt64(2) : 0;
        }

        /// <summary>322: 415 [kind, how many lie on the map] for each kind.</summary>
        private void OnTreasureCount(GameSession session, VarStore args)
        {
            foreach (int type in TreasureTypes)
            {
                VarStore answer = VarStore.CreateVarStore();
                answer.AddInt(type);
                answer.AddInt(Treasures.FindAll(t => t.Type == type).Count);
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_BIGT_COUNT, answer);
            }
        }

        /// <summary>
        /// 330: a search, when the role holds the orders and the copper it costs; they are taken,
        /// and a treasure of the next kind is laid on a free tile near the role's main city. The
        /// role is told where (313 [x, y, kind]), the map's tiles there and the kind's count.
        /// </summary>
        private void OnTreasureSearch(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            WorldCity main = WorldCities().Find(c => c.Owner == role && c.Main);
            if (main == null || AllianceOrders(role) < TREASURE_SEARCH_ORDERS || Copper(role) < TREASURE_SEARCH_COPPER)
                return;
            ServerHeroes heroes = HeroesOf(role);
            SpendItem(session, heroes, heroes.Items.Find(i => i.GetString("Config") == ALLIANCE_ORDER_ITEM), TREASURE_SEARCH_ORDERS);
            int row = role.Tables[RecordNameDefine.RECORDNAME_PLAYER_CAPITAL_REC].Rows.FindIndex(r => r.GetInt(0) == (int)CapitalType.CAPITAL_COPPRE);
            SetCell(role, RecordNameDefine.RECORDNAME_PLAYER_CAPITAL_REC, row, 2, VAR_TYPE.VAR_TYPE_INT64, Copper(role) - TREASURE_SEARCH_COPPER);

            int type = TreasureTypes[mTreasureSearches++ % TreasureTypes.Length];
            WorldTreasure treasure = new WorldTreasure { Id = type, Type = type };
            for (int ring = 1; ; ring++)
            {
                treasure.X = main.X + 4 * ring;
                treasure.Y = main.Y - 4 * ring;
                if (!Treasures.Exists(t => t.X == treasure.X && t.Y == treasure.Y) && WorldCities().Find(c => Math.Abs(c.X - treasure.X) <= 2 && Math.Abs(c.Y - treasure.Y) <= 2) == null)
                    break;
            }
            Treasures.Add(treasure);

            VarStore found = VarStore.CreateVarStore();
            found.AddInt(treasure.X);
            found.AddInt(treasure.Y);
            found.AddInt(treasure.Type);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_BIGTREASURE_SEARCH, found);
            SendGrids(session, treasure.X, treasure.Y, 1, 1);
            OnTreasureCount(session, args);
        }

        /// <summary>The treasures in a range of tiles, as the map's grids carry them.</summary>
        private List<WorldTreasure> TreasuresIn(int left, int top, int right, int bottom)
        {
            return Treasures.FindAll(t => t.X >= left && t.X <= right && t.Y >= top && t.Y <= bottom);
        }
    }
}
