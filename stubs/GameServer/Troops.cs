// Stand-in for the game's server: an army's troops, refilled from the city's reserves, the role's
// saved lineups, and the heroes' troop types (see Program.cs).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using ClientNet;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        public const int ERROR_REFILL_COUNT = 5001;
        public const int ERROR_REFILL_RESERVES = 5002;

        // 201's refill sub-messages: the query of what a refill takes, and the refill.
        private const int ARMY_QUERY_REFILL = 3;
        private const int ARMY_REFILL = 4;

        // The role's resources the refill panel is told of (Graphic.GoodsType: crop, wood, metal,
        // stone), and the reserve it reads for each soldier type (infantry, archers, cavalry).
        private static readonly int[] RefillResources = { 1, 2, 3, 4 };
        private static readonly int[,] RefillReserves = { { 6, 101 }, { 8, 103 }, { 11, 102 } };

        // A soldier's crop and wood (Config/Xml/CorpsCost.json, the row of the troop's level type).
        public const int REFILL_COST = 1;

        // 345's sub-messages (FormationPanel, SaveArmyPanel, FormationService) and the role's table
        // of saved lineups: uid, five hero uids (the chief first), name, formation.
        private const int LINEUP_SAVE = 1;
        private const int LINEUP_DELETE = 2;
        private const int LINEUP_LOAD = 3;
        public const string LINEUP_TABLE = RecordNameDefine.CUSTOMFORMATIONREC;
        private const int LINEUP_HEROES = 5;

        private int mNextLineup = 1;

        partial void ServeTroops()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_FORMATION_ARYM] = OnLineup;
        }

        partial void TroopsEntering(ServerRole role)
        {
            if (!role.Tables.ContainsKey(LINEUP_TABLE))
                role.Tables[LINEUP_TABLE] = new ServerTable { Cols = LINEUP_HEROES + 3 };
        }

        /// <summary>
        /// 345: 1, name, army: the army's heroes and formation are kept as a lineup of that name.
        /// 2, lineup: the lineup is deleted. 3, lineup, city, army: the lineup's chief leads the
        /// empty army, in the lineup's formation. The table of lineups follows.
        /// </summary>
        private void OnLineup(GameSession session, VarStore args)
        {
            int sub = args.GetInt(0);
            ServerArmies armies = ArmiesOf(session.Role);
            List<VarStore> lineups = session.Role.Tables[LINEUP_TABLE].Rows;
            switch (sub)
            {
                case LINEUP_SAVE:
                    ServerViewObj army = armies.Find(args.GetString(2));
                    if (army == null || army.GetString("ChiefUID").Length == 0)
                    {
                        SendError(session, ERROR_ARMY_NOT_FOUND);
                        return;
                    }
                    List<string> heroes = HeroesOf(session.Role).Heroes.FindAll(h => h.GetString("ArmyUID") == army.GetString("UniqueID"))
                        .ConvertAll(h => h.GetString("UniqueID"));
                    heroes.Remove(army.GetString("ChiefUID"));
                    heroes.Insert(0, army.GetString("ChiefUID"));
                    VarStore row = VarStore.CreateVarStore();
                    row.AddString(session.Role.Ident + "-lineup" + mNextLineup++);
                    for (int i = 0; i < LINEUP_HEROES; i++)
                        row.AddString(i < heroes.Count ? heroes[i] : string.Empty);
                    row.AddWideStr(args.GetWideStr(1));
                    row.AddShort((short)army.GetInt("Formation"));
                    AddRow(session.Role, LINEUP_TABLE, row);
                    break;
                case LINEUP_DELETE:
                case LINEUP_LOAD:
                    int index = lineups.FindIndex(r => r.GetString(0) == args.GetString(1));
                    if (index < 0)
                    {
                        SendError(session, ERROR_ARMY_NOT_FOUND);
                        return;
                    }
                    if (sub == LINEUP_DELETE)
                    {
                        RemoveRow(session.Role, LINEUP_TABLE, index);
                        return;
                    }
                    VarStore lineup = lineups[index];
                    AddChief(session, armies, args.GetString(2), args.GetString(3), lineup.GetString(1));
                    ServerViewObj loaded = armies.Find(args.GetString(3));
                    if (loaded != null && loaded.GetString("ChiefUID") == lineup.GetString(1))
                        ChangeViewProp(session, DataViewNameDefine.VIEWPORT_ARMY, loaded, "Formation", VAR_TYPE.VAR_TYPE_INT, (int)lineup.GetShort(LINEUP_HEROES + 2));
                    break;
                default:
                    Console.WriteLine("GameServer: lineup sub-message " + sub + " not served");
                    break;
            }
        }


        /// <summary>
        /// The city reserve a hero's soldiers come from: its SoldierType (0 infantry, 1 cavalry,
        /// 2 archers) as the city's resource type.
        /// </summary>
        public static int ReserveOf(ServerViewObj hero)
        {
            return 101 + hero.GetInt("SoldierType");
        }

        /// <summary>
        /// 301 (3): the army's heroes (uid, army, soldiers, slot, the most it leads), then the
        /// role's resources and reserves as (type, amount) pairs, then the population (none).
        /// </summary>
        private void SendRefill(GameSession session, ServerViewObj army)
        {
            ServerCity city = CityOf(session.Role);
            string armyUid = army.GetString("UniqueID");
            List<ServerViewObj> heroes = HeroesOf(session.Role).Heroes.FindAll(h => h.GetString("ArmyUID") == armyUid);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(ARMY_QUERY_REFILL);
            answer.AddInt(heroes.Count);
            foreach (ServerViewObj hero in heroes)
            {
                answer.AddString(hero.GetString("UniqueID"));
                answer.AddString(armyUid);
                answer.AddInt(hero.GetInt("SoldierCount"));
                answer.AddInt(hero.GetString("UniqueID") == army.GetString("ChiefUID") ? 1 : 0);
                answer.AddInt(hero.GetInt("SoldierCountMax"));
            }
            answer.AddInt(RefillResources.Length + RefillReserves.GetLength(0));
            foreach (int res in RefillResources)
            {
                answer.AddInt(res);
                answer.AddInt64(ResourceOf(session.Role, res));
            }
            for (int i = 0; i < RefillReserves.GetLength(0); i++)
            {
                answer.AddInt(RefillReserves[i, 0]);
                answer.AddInt64(city.Reserves[RefillReserves[i, 1]]);
            }
            answer.AddInt(0);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, answer);
        }

        /// <summary>
        /// 201 (3): the army; answered by what a refill of it takes. 201 (4): the army, a count the
        /// panel leaves 0, then (hero, soldiers) pairs: each hero of the army gets the soldiers, up
        /// to the most it leads, from its type's reserves of the army's city, for REFILL_COST crop
        /// and wood a soldier; answered again by what a refill takes now.
        /// </summary>
        private void OnRefill(GameSession session, int sub, VarStore args)
        {
            ServerViewObj army = ArmiesOf(session.Role).Find(args.GetString(1));
            if (army == null)
            {
                SendError(session, ERROR_ARMY_NOT_FOUND);
                return;
            }
            if (sub == ARMY_QUERY_REFILL)
            {
                SendRefill(session, army);
                return;
            }
            ServerCity city = CityOf(session.Role);
            ServerHeroes heroes = HeroesOf(session.Role);
            Dictionary<ServerViewObj, int> adds = new Dictionary<ServerViewObj, int>();
            Dictionary<int, long> taken = new Dictionary<int, long>();
            long soldiers = 0;
            for (int i = 3; i + 1 < args.GetCount(); i += 2)
            {
                ServerViewObj hero = heroes.FindHero(args.GetString(i));
                int count = args.GetInt(i + 1);
                if (hero == null || hero.GetString("ArmyUID") != army.GetString("UniqueID") || adds.ContainsKey(hero)
                    || count <= 0 || hero.GetInt("SoldierCount") + count > hero.GetInt("SoldierCountMax"))
                {
                    SendError(session, ERROR_REFILL_COUNT);
                    return;
                }
                adds[hero] = count;
                long had;
                taken.TryGetValue(ReserveOf(hero), out had);
                taken[ReserveOf(hero)] = had + count;
                soldiers += count;
            }
            if (adds.Count == 0)
            {
                SendError(session, ERROR_REFILL_COUNT);
                return;
            }
            foreach (KeyValuePair<int, long> reserve in taken)
            {
                long held;
                if (!city.Reserves.TryGetValue(reserve.Key, out held) || held < reserve.Value)
                {
                    SendError(session, ERROR_REFILL_RESERVES);
                    return;
                }
            }
            if (ResourceOf(session.Role, 1) < REFILL_COST * soldiers || ResourceOf(session.Role, 2) < REFILL_COST * soldiers)
            {
                SendError(session, ERROR_RESOURCE_LACK);
                return;
            }
            SetResource(session, 1, ResourceOf(session.Role, 1) - REFILL_COST * soldiers);
            SetResource(session, 2, ResourceOf(session.Role, 2) - REFILL_COST * soldiers);
            foreach (KeyValuePair<int, long> reserve in taken)
                city.Reserves[reserve.Key] -= reserve.Value;
            List<VarStore> rows = ResourceRows(city);
            for (int i = 0; i < rows.Count; i++)
                SendCityTable(session, city, RecordNameDefine.RECORDNAME_CITY_RESOURCE_REC, RECOP_SET_ROW, i, rows[i]);
            foreach (KeyValuePair<ServerViewObj, int> add in adds)
                ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, add.Key, "SoldierCount", VAR_TYPE.VAR_TYPE_INT, add.Key.GetInt("SoldierCount") + add.Value);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_ARMY, army, "TotalCount", VAR_TYPE.VAR_TYPE_INT, army.GetInt("TotalCount") + (int)soldiers);
            SendRefill(session, army);
        }

        // 302's troop sub-messages (NewHeroCardInfoPanelSvr.CS_SUB_MSG) and a hero's table of troop
        // types: type, sub-type, level type, level (Config/Xml/SoldierSubTypeLv.json), all open.
        private const int TROOP_QUERY = 6;
        public const string TROOP_TABLE = ItemRecordNameDef.HeroSoldierTypeRec;
        private const int TROOP_OPEN = 2;
        private const int TROOP_LEVEL_UP = 5;
        private const int TROOP_CHANGE = 4;

        private class TroopLevel
        {
            public int LevelType;
            public string Card;
            public int Cards;
        }

        // Each troop level type's next level, and the upgrade cards it takes (the next level's
        // ConsumeItem and ConsumeValue in Config/Xml/SoldierSubTypeLv.json).
        private static readonly Dictionary<int, TroopLevel> TroopLevels = new Dictionary<int, TroopLevel>
        {
            { 1101, new TroopLevel { LevelType = 1102, Card = "Soldier11", Cards = 2 } },
            { 1102, new TroopLevel { LevelType = 1103, Card = "Soldier11", Cards = 2 } },
            { 1201, new TroopLevel { LevelType = 1202, Card = "Soldier12", Cards = 2 } },
            { 1301, new TroopLevel { LevelType = 1302, Card = "Soldier13", Cards = 1 } },
            { 1302, new TroopLevel { LevelType = 1303, Card = "Soldier13", Cards = 1 } },
            { 1303, new TroopLevel { LevelType = 1304, Card = "Soldier13", Cards = 1 } },
            { 1304, new TroopLevel { LevelType = 1305, Card = "Soldier13", Cards = 1 } },
            { 1305, new TroopLevel { LevelType = 1306, Card = "Soldier13", Cards = 1 } },
            { 1306, new TroopLevel { LevelType = 1307, Card = "Soldier13", Cards = 1 } },
        };

        // The formation a new hero knows (Config/ExtendsXml/Formation.xml).
        private const string HERO_FORMATIONS = "1";

        // The other troop type a new hero may lead, of the same soldiers (sub-type 12, level 1).
        private const int SECOND_TROOP = 1201;

        /// <summary>
        /// A new hero's troop types: the one it leads and a second one, at level 1; and its
        /// formations.
        /// </summary>
        private static ServerTable TroopTable(ServerViewObj hero)
        {
            hero.SetProp("FormationID", VAR_TYPE.VAR_TYPE_STRING, HERO_FORMATIONS);
            ServerTable table = new ServerTable { Cols = 4 };
            foreach (int levelType in new[] { hero.GetInt("SoldierLvType"), SECOND_TROOP })
            {
                VarStore row = VarStore.CreateVarStore();
                row.AddInt(hero.GetInt("SoldierType"));
                row.AddInt(levelType / 100);
                row.AddInt(levelType);
                row.AddInt(levelType % 100);
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// 302 (6): the hero; answered by its troop types. 302 (5): a troop type's level up; 302 (4):
        /// the troop type the hero leads. False for a sub-message that is not the troops'.
        /// </summary>
        private bool OnHeroTroops(GameSession session, int sub, VarStore args)
        {
            if (sub == TROOP_LEARN)
                return TroopLearn(session, args.GetString(1));
            if (sub != TROOP_QUERY && sub != TROOP_LEVEL_UP && sub != TROOP_CHANGE)
                return false;
            ServerHeroes heroes = HeroesOf(session.Role);
            ServerViewObj hero = heroes.FindHero(args.GetString(1));
            if (hero == null)
            {
                SendError(session, ERROR_HERO_NOT_FOUND);
                return true;
            }
            if (sub == TROOP_LEVEL_UP && !TroopLevelUp(session, heroes, hero, args.GetInt(2)))
                return true;
            if (sub == TROOP_CHANGE && !TroopChange(session, hero, args.GetInt(2)))
                return true;
            SendTroops(session, hero);
            return true;
        }

        /// <summary>
        /// 402 (6): each troop type of the hero: its level type, its state, its level.
        /// </summary>
        private static void SendTroops(GameSession session, ServerViewObj hero)
        {
            List<VarStore> troops = hero.Tables[TROOP_TABLE].Rows;
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(TROOP_QUERY);
            answer.AddInt(troops.Count);
            foreach (VarStore troop in troops)
            {
                answer.AddInt(troop.GetInt(2));
                answer.AddInt(TROOP_OPEN);
                answer.AddInt(troop.GetInt(3));
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CULTIVATE, answer);
        }

        /// <summary>
        /// 302 (4): the hero, the level type of one of its troop types, which it leads from now on;
        /// answered by 402 (4, the level type), then the troop types. False, with an error, for a
        /// troop type the hero lacks.
        /// </summary>
        private static bool TroopChange(GameSession session, ServerViewObj hero, int levelType)
        {
            VarStore troop = hero.Tables[TROOP_TABLE].Rows.Find(t => t.GetInt(2) == levelType);
            if (troop == null)
            {
                SendError(session, ERROR_ITEM_NOT_USABLE);
                return false;
            }
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "SoldierType", VAR_TYPE.VAR_TYPE_INT, troop.GetInt(0));
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "SoldierLvType", VAR_TYPE.VAR_TYPE_INT, levelType);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(TROOP_CHANGE);
            answer.AddInt(levelType);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CULTIVATE, answer);
            return true;
        }

        /// <summary>
        /// 302 (5): the hero, its troop type's level type, then the card and count the panel names.
        /// The troop type goes up a level (the next level type of its sub-type) for the cards of
        /// that level, and a hero leading it leads the new level; answered by 402 (5), then the
        /// troop types. False, with an error, when the hero lacks the troop type, the type is at its
        /// top level, or the role lacks the cards.
        /// </summary>
        private static bool TroopLevelUp(GameSession session, ServerHeroes heroes, ServerViewObj hero, int levelType)
        {
            List<VarStore> troops = hero.Tables[TROOP_TABLE].Rows;
            int row = troops.FindIndex(t => t.GetInt(2) == levelType);
            TroopLevel next;
            if (row < 0 || !TroopLevels.TryGetValue(levelType, out next))
            {
                SendError(session, ERROR_HERO_LEVEL_MAX);
                return false;
            }
            ServerViewObj cards = heroes.FindItem(next.Card);
            if (cards == null || cards.GetInt("Amount") < next.Cards)
            {
                SendError(session, ERROR_ITEM_LACK);
                return false;
            }
            SpendItem(session, heroes, cards, next.Cards);
            VarStore raised = VarStore.CreateVarStore();
            raised.AddInt(troops[row].GetInt(0));
            raised.AddInt(troops[row].GetInt(1));
            raised.AddInt(next.LevelType);
            raised.AddInt(troops[row].GetInt(3) + 1);
            troops[row] = raised;
            if (hero.GetInt("SoldierLvType") == levelType)
                ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "SoldierLvType", VAR_TYPE.VAR_TYPE_INT, next.LevelType);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(TROOP_LEVEL_UP);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CULTIVATE, answer);
            return true;
        }
    }
}
