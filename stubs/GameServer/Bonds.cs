// Stand-in for the game's server: the bonds between heroes (see Program.cs).
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using ClientNet;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // A hero's bonds: a row per bond it has activated, the bond and its level.
        public const string BOND_TABLE = ItemRecordNameDef.HeroBondRec;
        public const int ERROR_BOND_CONDITION = 3006;

        // The levels of each bond (Config/ExtendsXml/HeroBondLevel.xml): the heroes it takes, and
        // the stage each must have reached.
        private static readonly Dictionary<int, Dictionary<string, int>[]> BondLevels = new Dictionary<int, Dictionary<string, int>[]>
        {
            { 1, new[]
                {
                    new Dictionary<string, int> { { "Hero1001", 0 }, { "Hero1002", 0 } },
                    new Dictionary<string, int> { { "Hero1001", 1 }, { "Hero1002", 1 } },
                }
            },
        };

        /// <summary>
        /// The level of a bond the hero has activated (0: none).
        /// </summary>
        public static int BondLevel(ServerViewObj hero, int bond)
        {
            VarStore row = hero.Tables[BOND_TABLE].Rows.Find(r => r.GetInt(0) == bond);
            return row == null ? 0 : row.GetInt(1);
        }

        /// <summary>
        /// 142: 0, the hero, the bond and the level to reach. A bond of the hero's, one level above
        /// the one it has, whose heroes the role all holds at their stages, takes that level in the
        /// hero's bond_rec. Anything else is refused.
        /// </summary>
        private void OnHeroBond(GameSession session, VarStore args)
        {
            ServerHeroes heroes = HeroesOf(session.Role);
            ServerViewObj hero = heroes.FindHero(args.GetString(1));
            int bond = args.GetInt(2);
            int level = args.GetInt(3);
            if (hero == null)
            {
                SendError(session, ERROR_HERO_NOT_FOUND);
                return;
            }
            Dictionary<string, int>[] levels;
            if (!BondLevels.TryGetValue(bond, out levels) || level < 1 || level > levels.Length
                || level != BondLevel(hero, bond) + 1 || !levels[level - 1].ContainsKey(hero.GetString("Config")))
            {
                SendError(session, ERROR_BOND_CONDITION);
                return;
            }
            foreach (KeyValuePair<string, int> needed in levels[level - 1])
            {
                if (!heroes.Heroes.Exists(h => h.GetString("Config") == needed.Key && h.GetInt("Stage") >= needed.Value))
                {
                    SendError(session, ERROR_BOND_CONDITION);
                    return;
                }
            }
            ServerTable table = hero.Tables[BOND_TABLE];
            int at = table.Rows.FindIndex(r => r.GetInt(0) == bond);
            if (at >= 0)
                RemoveHeroRow(session, hero, BOND_TABLE, at);
            VarStore row = VarStore.CreateVarStore();
            row.AddInt(bond);
            row.AddInt(level);
            AddHeroRow(session, hero, BOND_TABLE, row);
        }

        /// <summary>
        /// Puts a row at the end of a hero's table and tells the client (on_viewobj_record_add_row:
        /// view, item, table, row, count, the row).
        /// </summary>
        private static void AddHeroRow(GameSession session, ServerViewObj hero, string table, VarStore row)
        {
            ServerTable rows = hero.Tables[table];
            rows.Rows.Add(row);
            VarStore add = VarStore.CreateVarStore();
            add.AddInt(DataViewNameDefine.VIEWPORT_HERO);
            add.AddInt(hero.Index);
            add.AddString(table);
            add.AddInt(rows.Rows.Count - 1);
            add.AddInt(1);
            add.Append(row);
            session.Send(NetEventCode.on_viewobj_record_add_row, add);
        }
    }
}
