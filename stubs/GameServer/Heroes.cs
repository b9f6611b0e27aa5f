// Stand-in for the game's server: the role's heroes and bag, kept in the hero and material views
// (see Program.cs).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using ClientNet;

namespace GameServerStandIn
{
    /// <summary>
    /// An object of a view: its index in the view and its properties, in the order they came.
    /// </summary>
    public class ServerViewObj
    {
        public int Index;
        public readonly List<string> PropOrder = new List<string>();
        public readonly Dictionary<string, IVar> Props = new Dictionary<string, IVar>();
        public readonly Dictionary<string, ServerTable> Tables = new Dictionary<string, ServerTable>();

        public void SetProp(string name, VAR_TYPE type, object value)
        {
            if (!Props.ContainsKey(name))
                PropOrder.Add(name);
            Props[name] = new VarValue(type, value);
        }

        public int GetInt(string name)
        {
            IVar v;
            return Props.TryGetValue(name, out v) ? v.GetInt() : 0;
        }

        public long GetInt64(string name)
        {
            IVar v;
            return Props.TryGetValue(name, out v) ? v.GetInt64() : 0;
        }

        public string GetString(string name)
        {
            IVar v;
            return Props.TryGetValue(name, out v) ? v.GetString() : string.Empty;
        }
    }

    /// <summary>
    /// A role's heroes (the hero view) and items (the material view, one object per item kind with
    /// its Amount).
    /// </summary>
    public class ServerHeroes
    {
        public readonly List<ServerViewObj> Heroes = new List<ServerViewObj>();
        public readonly List<ServerViewObj> Items = new List<ServerViewObj>();
        public int NextIndex = 1;
        public int NextHero = 1;

        public ServerViewObj FindHero(string uid)
        {
            return Heroes.Find(h => h.GetString("UniqueID") == uid);
        }

        public ServerViewObj FindItem(string config)
        {
            return Items.Find(i => i.GetString("Config") == config);
        }

        public int Amount(string config)
        {
            ServerViewObj item = FindItem(config);
            return item == null ? 0 : item.GetInt("Amount");
        }
    }

    public partial class ServerWorld
    {
        public const int ERROR_HERO_NOT_FOUND = 3001;
        public const int ERROR_ITEM_LACK = 3002;
        public const int ERROR_ITEM_NOT_USABLE = 3003;
        public const int ERROR_HERO_LEVEL_MAX = 3004;
        public const int ERROR_SKILL_NOT_FOUND = 3005;

        // 558's sub-messages (MaterialInfoService.CS_ITEM) and 302's level up by cards.
        private const int ITEM_USE = 1;
        private const int ITEM_DONATE = 3;
        private const int CULTIVATE_LEVEL_UP = 1;
        private const int CULTIVATE_SKILL_UP = 2;
        // 346's sub-messages (HeroEquipDataService.HeroEquipC2S) and the hero's table of what it
        // wears: a row per piece, its slot, its type and the item.
        private const int EQUIP_ADD = 0;
        private const int EQUIP_REMOVE = 1;
        private const string EQUIPMENT_TABLE = ItemRecordNameDef.HeroEquipRec;
        // 232's first value when fragments made a hero (GeneralInfoService).
        private const int FRAGMENT_COMBINED = 0;

        // The troop a new hero leads (Config/Xml/SoldierSubTypeLv.json: sub-type 11, level 1).
        private const int SOLDIER_LV_TYPE = 1101;
        // The level a new hero may reach before it breaks through (its BreachLevel).
        public const int HERO_LEVEL_CAP = 5;
        // The row of Config/Xml/HeroPropPack.json that says what a level adds to a hero's stats,
        // and what it adds to attack, defence, development and policy.
        private const int GROWTH_PACK = 1;
        private static readonly float[] GrowthAdds = { 2, 2, 1, 1 };
        private static readonly string[] GrowthStats = { "Atk", "Def", "Develop", "Policy" };

        private class HeroConfig
        {
            public string Skill;
            public int Color;
            public int Suit;
            public int SoldierType;
            public float Atk;
            public float Def;
            public float Develop;
            public float Policy;
        }

        // The heroes this world knows (Config/Xml/Hero.json holds the same rows for the client).
        private static readonly Dictionary<string, HeroConfig> HeroConfigs = new Dictionary<string, HeroConfig>
        {
            { "Hero1001", new HeroConfig { Skill = "101", Color = 3, Suit = 1001, SoldierType = 1, Atk = 60, Def = 50, Develop = 40, Policy = 30 } },
            { "Hero1002", new HeroConfig { Skill = "102", Color = 2, Suit = 1002, SoldierType = 2, Atk = 45, Def = 55, Develop = 35, Policy = 40 } },
            { "Hero1003", new HeroConfig { Skill = "101", Color = 2, Suit = 1003, SoldierType = 1, Atk = 50, Def = 45, Develop = 40, Policy = 35 } },
            { "Hero1004", new HeroConfig { Skill = "102", Color = 2, Suit = 1004, SoldierType = 2, Atk = 40, Def = 50, Develop = 45, Policy = 50 } },
            { "Hero1005", new HeroConfig { Skill = "101", Color = 3, Suit = 1005, SoldierType = 1, Atk = 35, Def = 40, Develop = 60, Policy = 110 } },
            { "Hero2002", new HeroConfig { Skill = "202", Color = 5, Suit = 2002, SoldierType = 2, Atk = 55, Def = 65, Develop = 40, Policy = 45 } },
        };

        private class Fragment
        {
            public string Hero;
            public int Need;
        }

        // A hero's fragments: the hero they make and how many make one (its ComNeedCount in
        // Config/Xml/Hero.json).
        private static readonly Dictionary<string, Fragment> Fragments = new Dictionary<string, Fragment>
        {
            { "Frag1002", new Fragment { Hero = "Hero1002", Need = 10 } },
        };

        // The skill-up card of each hero colour (HeroManager.GetSkillUpMatByColor) and how many a
        // skill takes from each level to the next (Config/Xml/HeroSkillUpgrade.json, whose rows
        // also give the top level).
        private static readonly Dictionary<int, string> SkillCards = new Dictionary<int, string>
        {
            { 2, "Skill1002" },
            { 3, "Skill1003" },
        };
        private static readonly int[] SkillUpCards = { 1, 2, 3, 3, 3, 3, 3, 3, 3, 3 };

        // Pieces of equipment and their type; a hero wears one piece of a type (the row of
        // Config/ExtendsXml/EquipmentEffect.xml).
        private static readonly Dictionary<string, int> Equipment = new Dictionary<string, int>
        {
            { "Equip1001", 1 },
            { "Equip1002", 1 },
        };

        // Experience cards and the experience each gives (Config/Xml/CardExp.json).
        private static readonly Dictionary<string, int> ExpCards = new Dictionary<string, int>
        {
            { "Exp1001", 100 },
            { "Exp1002", 500 },
        };

        private readonly Dictionary<ServerRole, ServerHeroes> mHeroes = new Dictionary<ServerRole, ServerHeroes>();

        partial void ServeHeroes()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_ITEM_CONTAINER] = OnItemContainer;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE] = OnHeroCultivate;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_EQUIPMENT] = OnHeroEquipment;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_TREE] = OnTalentTree;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_BOND] = OnHeroBond;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_BOOK] = OnTalentBook;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_EVOLUTION] = OnHeroEvolve;
        }

        /// <summary>
        /// Experience a hero needs from a level to the next (Config/Xml/HeroLevel.json).
        /// </summary>
        public static long LevelExp(int level)
        {
            return 100L * level;
        }

        /// <summary>
        /// The role's heroes and items; a role starts with one hero, and experience cards, a
        /// second hero's fragments and breakthrough items in its bag.
        /// </summary>
        public ServerHeroes HeroesOf(ServerRole role)
        {
            lock (mLock)
            {
                ServerHeroes heroes;
                if (!mHeroes.TryGetValue(role, out heroes))
                {
                    heroes = new ServerHeroes();
                    mHeroes.Add(role, heroes);
                    NewHero(role, heroes, "Hero1001");
                    NewItem(heroes, "Exp1001", 40);
                    NewItem(heroes, "Exp1002", 2);
                    NewItem(heroes, "Frag1002", 60);
                    NewItem(heroes, "Skill1002", 6);
                    NewItem(heroes, "Skill1003", 5);
                    NewItem(heroes, "Soldier11", 3);
                    NewItem(heroes, "Equip1001", 2);
                    NewItem(heroes, "Equip1002", 2);
                    NewItem(heroes, "Medal1001", 2);
                    NewItem(heroes, "Medal1002", 1);
                    NewItem(heroes, "Up1001", 2);
                    NewItem(heroes, "Choice1001", 2);
                    NewItem(heroes, "Roll1001", 1);
                    NewItem(heroes, "TalentBook1001", 2);
                    NewItem(heroes, "GradeBreakthrough1001", 3);
                }
                return heroes;
            }
        }

        /// <summary>
        /// Puts the role's heroes and items in the views just made at entry (on_view_add each).
        /// </summary>
        partial void EnterViews(GameSession session)
        {
            ServerHeroes heroes = HeroesOf(session.Role);
            foreach (ServerViewObj hero in heroes.Heroes)
                SendViewAdd(session, DataViewNameDefine.VIEWPORT_HERO, hero);
            foreach (ServerViewObj item in heroes.Items)
                SendViewAdd(session, DataViewNameDefine.VIEWPORT_MATERIAL, item);
        }

        private static ServerViewObj NewHero(ServerRole role, ServerHeroes heroes, string config)
        {
            HeroConfig cfg = HeroConfigs[config];
            ServerViewObj hero = new ServerViewObj { Index = heroes.NextIndex++ };
            hero.SetProp("UniqueID", VAR_TYPE.VAR_TYPE_STRING, role.Ident + "-" + heroes.NextHero++);
            hero.SetProp("Config", VAR_TYPE.VAR_TYPE_STRING, config);
            hero.SetProp("Level", VAR_TYPE.VAR_TYPE_INT, 1);
            hero.SetProp("Exp", VAR_TYPE.VAR_TYPE_INT64, 0L);
            hero.SetProp("MaxExp", VAR_TYPE.VAR_TYPE_INT64, LevelExp(1));
            hero.SetProp("BreachLevel", VAR_TYPE.VAR_TYPE_INT, HERO_LEVEL_CAP);
            hero.SetProp("Color", VAR_TYPE.VAR_TYPE_INT, cfg.Color);
            hero.SetProp("GrowthAddID", VAR_TYPE.VAR_TYPE_INT, GROWTH_PACK);
            hero.SetProp("Stage", VAR_TYPE.VAR_TYPE_INT, 0);
            hero.SetProp("CharacterSuitID", VAR_TYPE.VAR_TYPE_INT, cfg.Suit);
            hero.SetProp("SoldierType", VAR_TYPE.VAR_TYPE_INT, cfg.SoldierType);
            hero.SetProp("SoldierLvType", VAR_TYPE.VAR_TYPE_INT, SOLDIER_LV_TYPE);
            hero.SetProp("Atk", VAR_TYPE.VAR_TYPE_FLOAT, cfg.Atk);
            hero.SetProp("Def", VAR_TYPE.VAR_TYPE_FLOAT, cfg.Def);
            hero.SetProp("Develop", VAR_TYPE.VAR_TYPE_FLOAT, cfg.Develop);
            hero.SetProp("Policy", VAR_TYPE.VAR_TYPE_FLOAT, cfg.Policy);
            hero.SetProp("AtkInit", VAR_TYPE.VAR_TYPE_FLOAT, cfg.Atk);
            hero.SetProp("DefInit", VAR_TYPE.VAR_TYPE_FLOAT, cfg.Def);
            hero.SetProp("DevelopInit", VAR_TYPE.VAR_TYPE_FLOAT, cfg.Develop);
            hero.SetProp("PolicyInit", VAR_TYPE.VAR_TYPE_FLOAT, cfg.Policy);
            hero.SetProp("Skill", VAR_TYPE.VAR_TYPE_STRING, cfg.Skill + ":1");
            hero.SetProp("Stamina", VAR_TYPE.VAR_TYPE_FLOAT, 100f);
            // In no army yet: the client compares every hero's army uid.
            hero.SetProp("ArmyUID", VAR_TYPE.VAR_TYPE_STRING, string.Empty);
            hero.SetProp("MaxStamina", VAR_TYPE.VAR_TYPE_INT, 100);
            hero.Tables[EQUIPMENT_TABLE] = new ServerTable { Cols = 3 };
            hero.Tables[TALENT_TABLE] = new ServerTable { Cols = 4 };
            hero.Tables[BOND_TABLE] = new ServerTable { Cols = 2 };
            hero.Tables[ASSIST_SKILL_REC] = new ServerTable { Cols = 2 };
            hero.SetProp("TalentPoint", VAR_TYPE.VAR_TYPE_INT, HERO_TALENT_POINTS);
            hero.SetProp("AllTalentPoint", VAR_TYPE.VAR_TYPE_INT, HERO_TALENT_POINTS);
            hero.Tables[TROOP_TABLE] = TroopTable(hero);
            heroes.Heroes.Add(hero);
            return hero;
        }

        private static ServerViewObj NewItem(ServerHeroes heroes, string config, int amount)
        {
            ServerViewObj item = new ServerViewObj { Index = heroes.NextIndex++ };
            item.SetProp("UniqueID", VAR_TYPE.VAR_TYPE_STRING, "item-" + item.Index);
            item.SetProp("Config", VAR_TYPE.VAR_TYPE_STRING, config);
            item.SetProp("Amount", VAR_TYPE.VAR_TYPE_INT, amount);
            heroes.Items.Add(item);
            return item;
        }

        /// <summary>
        /// on_view_add: view, item, the item's properties, then its tables.
        /// </summary>
        private static void SendViewAdd(GameSession session, int view, ServerViewObj obj)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(view);
            args.AddInt(obj.Index);
            WriteContent(args, obj.PropOrder, obj.Props, obj.Tables);
            session.Send(NetEventCode.on_view_add, args);
        }

        /// <summary>
        /// Changes a property of a view object and tells the client (on_view_object_property_change:
        /// view, item, name, value).
        /// </summary>
        private static void ChangeViewProp(GameSession session, int view, ServerViewObj obj, string name, VAR_TYPE type, object value)
        {
            obj.SetProp(name, type, value);
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(view);
            args.AddInt(obj.Index);
            args.AddString(name);
            args.AddVar(obj.Props[name]);
            session.Send(NetEventCode.on_view_object_property_change, args);
        }

        /// <summary>
        /// Takes amount of an item from the bag; an item used up leaves the material view
        /// (on_view_remove: view, item).
        /// </summary>
        private static void SpendItem(GameSession session, ServerHeroes heroes, ServerViewObj item, int amount)
        {
            int left = item.GetInt("Amount") - amount;
            if (left > 0)
            {
                ChangeViewProp(session, DataViewNameDefine.VIEWPORT_MATERIAL, item, "Amount", VAR_TYPE.VAR_TYPE_INT, left);
                return;
            }
            heroes.Items.Remove(item);
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(DataViewNameDefine.VIEWPORT_MATERIAL);
            args.AddInt(item.Index);
            session.Send(NetEventCode.on_view_remove, args);
        }

        /// <summary>
        /// 558: sub-message, item, amount (then, to use, a target the fragments here do not need).
        /// Using a hero's fragments takes them in lots of the number its card needs and puts one
        /// hero a lot in the hero view, then answers 232 (0, the hero, how many). Donating gives
        /// medals away (Collections.cs).
        /// </summary>
        private void OnItemContainer(GameSession session, VarStore args)
        {
            int sub = args.GetInt(0);
            string config = args.GetString(1);
            int amount = args.GetInt(2);
            ServerHeroes heroes = HeroesOf(session.Role);
            ServerViewObj item = heroes.FindItem(config);
            if (amount <= 0 || item == null || item.GetInt("Amount") < amount)
            {
                SendError(session, ERROR_ITEM_LACK);
                return;
            }
            switch (sub)
            {
                case ITEM_USE:
                    if (ChoiceChests.ContainsKey(config))
                    {
                        OpenChoiceChest(session, heroes, item, args.GetString(3));
                        return;
                    }
                    if (UseAllianceItem(session, heroes, item, config, amount))
                        break;
                    Fragment fragment;
                    if (!Fragments.TryGetValue(config, out fragment))
                    {
                        SendError(session, ERROR_ITEM_NOT_USABLE);
                        return;
                    }
                    int cards = amount / fragment.Need;
                    if (cards == 0)
                    {
                        SendError(session, ERROR_ITEM_LACK);
                        return;
                    }
                    SpendItem(session, heroes, item, cards * fragment.Need);
                    for (int i = 0; i < cards; i++)
                        SendViewAdd(session, DataViewNameDefine.VIEWPORT_HERO, NewHero(session.Role, heroes, fragment.Hero));
                    VarStore answer = VarStore.CreateVarStore();
                    answer.AddInt(FRAGMENT_COMBINED);
                    answer.AddString(fragment.Hero);
                    answer.AddInt(cards);
                    SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CARD_FRAGMENT, answer);
                    break;
                case ITEM_DONATE:
                    DonateMedal(session, heroes, item, config, amount);
                    break;
                default:
                    Console.WriteLine("GameServer: item sub-message " + sub + " not served");
                    break;
            }
        }

        /// <summary>
        /// 302: the sub-message, then its values. 0 (HeroCardAdvancePanel): an advance, see
        /// HeroGrowth.cs; 15 (NewHeroLevelBreachUI): a breakthrough, see HeroBreach.cs. 1
        /// (LevelUpSubUI): hero, capital type, experience card, amount; the cards are spent and
        /// their experience raises the hero's level, up to its BreachLevel. 2 (HeroSkillUpPanel):
        /// hero, skill, card, amount; the skill-up cards of the hero's colour that its skill's
        /// level takes are spent and the skill goes up a level, answered by 402 (2, the skill, its
        /// level).
        /// </summary>
        private void OnHeroCultivate(GameSession session, VarStore args)
        {
            int sub = args.GetInt(0);
            if (sub == CULTIVATE_TRAIN)
            {
                OnHeroTrain(session, args);
                return;
            }
            if (sub == CULTIVATE_STAGE_UP)
            {
                OnHeroStageUp(session, args);
                return;
            }
            if (sub == CULTIVATE_BREACH)
            {
                OnHeroBreach(session, args);
                return;
            }
            if (sub != CULTIVATE_LEVEL_UP && sub != CULTIVATE_SKILL_UP)
            {
                if (!OnHeroTroops(session, sub, args))
                    Console.WriteLine("GameServer: hero cultivate sub-message " + sub + " not served");
                return;
            }
            ServerHeroes heroes = HeroesOf(session.Role);
            ServerViewObj hero = heroes.FindHero(args.GetString(1));
            if (hero == null)
            {
                SendError(session, ERROR_HERO_NOT_FOUND);
                return;
            }
            if (sub == CULTIVATE_SKILL_UP)
            {
                SkillUp(session, heroes, hero, args.GetInt(2), args.GetString(3), args.GetInt(4));
                return;
            }
            string card = args.GetString(3);
            int amount = args.GetInt(4);
            ServerViewObj item = heroes.FindItem(card);
            if (!ExpCards.ContainsKey(card) || amount <= 0 || item == null || item.GetInt("Amount") < amount)
            {
                SendError(session, ERROR_ITEM_LACK);
                return;
            }
            if (!CanGainExp(hero))
            {
                SendError(session, ERROR_HERO_LEVEL_MAX);
                return;
            }
            SpendItem(session, heroes, item, amount);
            GainExp(session, hero, (long)ExpCards[card] * amount);
        }

        private static void SkillUp(GameSession session, ServerHeroes heroes, ServerViewObj hero, int skill, string card, int amount)
        {
            string[] held = hero.GetString("Skill").Split(':');
            if (held.Length < 2 || held[0] != skill.ToString())
            {
                SendError(session, ERROR_SKILL_NOT_FOUND);
                return;
            }
            int level = int.Parse(held[1]);
            if (level >= SkillUpCards.Length)
            {
                SendError(session, ERROR_HERO_LEVEL_MAX);
                return;
            }
            string cardOfColour;
            ServerViewObj item = heroes.FindItem(card);
            int need = SkillUpCards[level - 1];
            if (!SkillCards.TryGetValue(hero.GetInt("Color"), out cardOfColour) || card != cardOfColour || amount != need
                || item == null || item.GetInt("Amount") < need)
            {
                SendError(session, ERROR_ITEM_LACK);
                return;
            }
            SpendItem(session, heroes, item, need);
            level++;
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "Skill", VAR_TYPE.VAR_TYPE_STRING, held[0] + ":" + level);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(CULTIVATE_SKILL_UP);
            answer.AddInt(skill);
            answer.AddInt(level);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CULTIVATE, answer);
        }

        /// <summary>
        /// 346: the sub-message, the hero, the piece. Adding takes the piece from the bag and puts
        /// it on the hero, in place of (and back to the bag) what it wore of that type; removing
        /// puts a worn piece back in the bag. The hero's equipment_rec follows
        /// (on_viewobj_record_add_row / on_viewobj_record_remove_row).
        /// </summary>
        private void OnHeroEquipment(GameSession session, VarStore args)
        {
            int sub = args.GetInt(0);
            ServerHeroes heroes = HeroesOf(session.Role);
            ServerViewObj hero = heroes.FindHero(args.GetString(1));
            string piece = args.GetString(2);
            int type;
            if (hero == null)
            {
                SendError(session, ERROR_HERO_NOT_FOUND);
                return;
            }
            if (!Equipment.TryGetValue(piece, out type))
            {
                SendError(session, ERROR_ITEM_NOT_USABLE);
                return;
            }
            ServerTable worn = hero.Tables[EQUIPMENT_TABLE];
            int row = worn.Rows.FindIndex(r => r.GetInt(1) == type);
            switch (sub)
            {
                case EQUIP_ADD:
                    ServerViewObj item = heroes.FindItem(piece);
                    if (item == null)
                    {
                        SendError(session, ERROR_ITEM_LACK);
                        return;
                    }
                    SpendItem(session, heroes, item, 1);
                    if (row >= 0)
                        TakeOff(session, heroes, hero, row);
                    VarStore added = VarStore.CreateVarStore();
                    added.AddInt(type);
                    added.AddInt(type);
                    added.AddString(piece);
                    worn.Rows.Add(added);
                    VarStore add = VarStore.CreateVarStore();
                    add.AddInt(DataViewNameDefine.VIEWPORT_HERO);
                    add.AddInt(hero.Index);
                    add.AddString(EQUIPMENT_TABLE);
                    add.AddInt(worn.Rows.Count - 1);
                    add.AddInt(1);
                    add.Append(added);
                    session.Send(NetEventCode.on_viewobj_record_add_row, add);
                    break;
                case EQUIP_REMOVE:
                    if (row < 0 || worn.Rows[row].GetString(2) != piece)
                    {
                        SendError(session, ERROR_ITEM_LACK);
                        return;
                    }
                    TakeOff(session, heroes, hero, row);
                    break;
                default:
                    Console.WriteLine("GameServer: equipment sub-message " + sub + " not served");
                    break;
            }
        }

        private static void TakeOff(GameSession session, ServerHeroes heroes, ServerViewObj hero, int row)
        {
            ServerTable worn = hero.Tables[EQUIPMENT_TABLE];
            string piece = worn.Rows[row].GetString(2);
            worn.Rows.RemoveAt(row);
            VarStore remove = VarStore.CreateVarStore();
            remove.AddInt(DataViewNameDefine.VIEWPORT_HERO);
            remove.AddInt(hero.Index);
            remove.AddString(EQUIPMENT_TABLE);
            remove.AddInt(row);
            session.Send(NetEventCode.on_viewobj_record_remove_row, remove);
            ServerViewObj item = heroes.FindItem(piece);
            if (item != null)
                ChangeViewProp(session, DataViewNameDefine.VIEWPORT_MATERIAL, item, "Amount", VAR_TYPE.VAR_TYPE_INT, item.GetInt("Amount") + 1);
            else
                SendViewAdd(session, DataViewNameDefine.VIEWPORT_MATERIAL, NewItem(heroes, piece, 1));
        }

        private static bool CanGainExp(ServerViewObj hero)
        {
            return hero.GetInt("Level") < hero.GetInt("BreachLevel");
        }

        /// <summary>
        /// Adds experience: each time it reaches the level's MaxExp the hero goes up a level, until
        /// its BreachLevel, where it keeps at most that level's MaxExp. Each level adds the growth
        /// pack to the hero's stats (SetStats).
        /// </summary>
        private static void GainExp(GameSession session, ServerViewObj hero, long exp)
        {
            int level = hero.GetInt("Level");
            int cap = hero.GetInt("BreachLevel");
            long have = hero.GetInt64("Exp") + exp;
            while (level < cap && have >= LevelExp(level))
            {
                have -= LevelExp(level);
                level++;
            }
            if (level >= cap)
                have = Math.Min(have, LevelExp(level));
            int view = DataViewNameDefine.VIEWPORT_HERO;
            ChangeViewProp(session, view, hero, "Exp", VAR_TYPE.VAR_TYPE_INT64, have);
            ChangeViewProp(session, view, hero, "MaxExp", VAR_TYPE.VAR_TYPE_INT64, LevelExp(level));
            SetStats(session, hero, level, hero.GetInt("Stage"));
            ChangeViewProp(session, view, hero, "Level", VAR_TYPE.VAR_TYPE_INT, level);
        }
    }
}
