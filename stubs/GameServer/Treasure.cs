// Stand-in for the game's server: the world's big treasures and singularity sites (see
// Program.cs): a search from the activity hall's treasure tab lays a treasure on the map near the
// searcher's city, for alliance orders and copper from the searcher's bag and capital (City.cs);
// the tab asks how many of each kind lie on the map. A singularity site's study state is asked by
// its panel and by the army panel that sends armies to study it; the world lays one site in each
// province, beside its cities. An army with an explorer marched to a site studies it: its
// explorers' policy a minute adds to the site's study, until the study is whole or its day is
// over, when the armies studying it turn home, or until the army is called home.
using System;
using System.Collections.Generic;
using System.Linq;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.GameFuncSwitch;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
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

        public readonly List<WorldTreasure> Treasures = new List<WorldTreasure>();
        private int mTreasureSearches;

        /// <summary>
        /// A singularity site on the map: its kind and level (a row of base_config), the armies
        /// studying it and the study done so far, and when the study ends.
        /// </summary>
        public class WorldSingularity
        {
            public int X;
            public int Y;
            public int SubType;
            public int Level;
            public int People;
            public int Study;
            public long FinishTime;
            public readonly List<SiteStudy> Studies = new List<SiteStudy>();
        }

        /// <summary>An army studying a site: its role, the study it adds a minute, and since when.</summary>
        public class SiteStudy
        {
            public ServerRole Role;
            public ServerViewObj Army;
            public float PerMinute;
            public long Since;
        }

        /// <summary>A row of base_config, as the server holds it for a site's kind and level.</summary>
        private class SingularityConfig
        {
            public string NickName;
            public int Policy;
            public int[] Skills;
            public int SkillLevel;
            public int TotalValue;
            public int TotalPeople;
            public int Stamina;
        }

        // Config/ExtendsXml/base_config.xml by kind and level.
        private static readonly Dictionary<int, SingularityConfig> SingularityConfigs = new Dictionary<int, SingularityConfig>
        {
            { 1 * 100 + 1, new SingularityConfig { NickName = "Singularity_Name_1", Policy = 10, Skills = new[] { 101 }, SkillLevel = 1, TotalValue = 1000, TotalPeople = 5, Stamina = 10 } },
        };

        public readonly List<WorldSingularity> Singularities = new List<WorldSingularity>();

        // Where a province's singularity site lies from the province's centre: west of the rows of
        // its cities and below their first row, inside the province's area, in view of its first
        // cities' tiles.
        public const int SINGULARITY_OFFSET_X = -5;
        public const int SINGULARITY_OFFSET_Y = 8;

        partial void ServeTreasure()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_BIGT_COUNT] = OnTreasureCount;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_BIGTREASURE_SEARCH] = OnTreasureSearch;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_SINGULARITY] = OnSingularity;
            ServeDailyTreasures();
            // The world lays a singularity site of the first kind in each province, as it lays
            // its barbarian camps.
            foreach (ServerProvince province in Provinces)
                LaySingularity(province.CenterX + SINGULARITY_OFFSET_X, province.CenterY + SINGULARITY_OFFSET_Y, 1, 1);
        }

        /// <summary>
        /// The world lays a singularity site of that kind and level on a tile; its study, once
        /// begun, takes the day. The clients in the world are sent its tile.
        /// </summary>
        public WorldSingularity LaySingularity(int x, int y, int subType, int level)
        {
            lock (mLock)
            {
                WorldSingularity site = new WorldSingularity { X = x, Y = y, SubType = subType, Level = level, FinishTime = Now() + 24 * 3600 };
                Singularities.Add(site);
                foreach (GameSession session in mSessions)
                    if (session.Role != null)
                        SendGrids(session, x, y, 1, 1);
                return site;
            }
        }

        /// <summary>
        /// 141 [sub, x, y]: 0 asks for the site's state, answered 240 [0, x, y, name, kind, level,
        /// policy, skills (count, then id and level each), armies now and at most, study done and
        /// whole, study a minute, seconds left, percent done]; 1 asks what an army's study adds,
        /// answered 240 [1, x, y, the study an army adds, study done, whole, the stamina it costs,
        /// the stamina the role's armies hold].
        /// </summary>
        private void OnSingularity(GameSession session, VarStore args)
        {
            int sub = args.GetInt(0);
            WorldSingularity site = Singularities.Find(t => t.X == args.GetInt(1) && t.Y == args.GetInt(2));
            SingularityConfig config;
            if (site == null || !SingularityConfigs.TryGetValue(site.SubType * 100 + site.Level, out config))
                return;
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(sub);
            answer.AddInt(site.X);
            answer.AddInt(site.Y);
            long left = Math.Max(0, site.FinishTime - Now());
            int study = StudyNow(site);
            if (sub == (int)SingularityDataService.SingularityC2S.CS_SINGULARITY_SUB_MSG_QUERY_INFO)
            {
                answer.AddWideStr(config.NickName);
                answer.AddInt(site.SubType);
                answer.AddInt(site.Level);
                answer.AddFloat(config.Policy);
                answer.AddInt(config.Skills.Length);
                foreach (int skill in config.Skills)
                {
                    answer.AddInt(skill);
                    answer.AddInt(config.SkillLevel);
                }
                answer.AddInt(site.People);
                answer.AddInt(config.TotalPeople);
                answer.AddFloat(study);
                answer.AddFloat(config.TotalValue);
                answer.AddFloat(site.Studies.Sum(s => s.PerMinute));
                answer.AddInt64(left);
                answer.AddInt(study * 100 / config.TotalValue);
            }
            else if (sub == (int)SingularityDataService.SingularityC2S.CS_SINGULARITY_SUB_MSG_SINGULARTY_ARMY_STUDY)
            {
                answer.AddInt(config.TotalValue / config.TotalPeople);
                answer.AddInt64(study);
                answer.AddInt64(config.TotalValue);
                answer.AddInt(config.Stamina);
                answer.AddInt(0);
            }
            else
                return;
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_SINGULARITY, answer);
        }

        /// <summary>The site's study done by now: what the armies gone gave, and what those studying give a minute since they came.</summary>
        public int StudyNow(WorldSingularity site)
        {
            lock (mLock)
            {
                SingularityConfig config = SingularityConfigs[site.SubType * 100 + site.Level];
                float study = site.Study;
                foreach (SiteStudy s in site.Studies)
                    study += s.PerMinute * (Math.Min(Now(), site.FinishTime) - s.Since) / 60f;
                return Math.Min(config.TotalValue, (int)study);
            }
        }

        /// <summary>
        /// A study march (21) reaches its site: the army studies it, when the site's study is not
        /// whole, its day not over, its places not all taken and the army's explorers reach its
        /// policy and skills; each such explorer adds its policy a minute. False when it may not.
        /// </summary>
        private bool StudyArrival(ServerMarch march)
        {
            WorldSingularity site = Singularities.Find(t => t.X == march.To[0] && t.Y == march.To[1]);
            if (site == null)
                return false;
            SingularityConfig config = SingularityConfigs[site.SubType * 100 + site.Level];
            float perMinute = 0;
            foreach (ServerViewObj hero in HeroesOf(march.Owner).Heroes.FindAll(h => h.GetString("ArmyUID") == march.Army.GetString("UniqueID")))
            {
                float policy = hero.Props["Policy"].GetFloat();
                if (hero.GetInt("AssistJob") == (int)HeroAssistDef.AssistJobType.AJT_EXPLORER && policy >= config.Policy
                    && config.Skills.All(id => hero.Tables[ASSIST_SKILL_REC].Rows.Exists(r => r.GetInt(0) == id && r.GetInt(1) >= config.SkillLevel)))
                    perMinute += policy;
            }
            if (perMinute <= 0 || Now() >= site.FinishTime || StudyNow(site) >= config.TotalValue || site.Studies.Count >= config.TotalPeople)
                return false;
            site.Studies.Add(new SiteStudy { Role = march.Owner, Army = march.Army, PerMinute = perMinute, Since = Now() });
            site.People = site.Studies.Count;
            StudyEndsAt(site);
            return true;
        }

        /// <summary>
        /// The army studying a site leaves it (called home, or the study over): what it gave stays
        /// in the site's study.
        /// </summary>
        private void StudyLeft(ServerViewObj army)
        {
            foreach (WorldSingularity site in Singularities)
            {
                SiteStudy study = site.Studies.Find(s => s.Army == army);
                if (study == null)
                    continue;
                site.Study = StudyNow(site);
                site.Studies.Remove(study);
                foreach (SiteStudy other in site.Studies)
                    other.Since = Math.Min(Now(), site.FinishTime);
                site.People = site.Studies.Count;
                StudyEndsAt(site);
            }
        }

        /// <summary>
        /// At the time the site's study is whole at the armies' pace, or at the end of its day, the
        /// armies studying it turn home.
        /// </summary>
        private void StudyEndsAt(WorldSingularity site)
        {
            SingularityConfig config = SingularityConfigs[site.SubType * 100 + site.Level];
            float perMinute = site.Studies.Sum(s => s.PerMinute);
            if (perMinute <= 0)
                return;
            long end = Math.Min(site.FinishTime, Now() + (long)Math.Ceiling((config.TotalValue - StudyNow(site)) * 60f / perMinute));
            At(end, () =>
            {
                if (Now() < site.FinishTime && StudyNow(site) < config.TotalValue)
                    return;
                foreach (SiteStudy study in site.Studies.ToList())
                    SendHome(study.Role, study.Army, site.X, site.Y);
            });
        }

        /// <summary>The singularity sites in a range of tiles, as the map's grids carry them.</summary>
        private List<WorldSingularity> SingularitiesIn(int left, int top, int right, int bottom)
        {
            return Singularities.FindAll(t => t.X >= left && t.X <= right && t.Y >= top && t.Y <= bottom);
        }

        /// <summary>The functions this world has on: the activity hall's big and daily treasures, the wars on famous cities.</summary>
        partial void TreasureReady(GameSession session)
        {
            VarStore switches = VarStore.CreateVarStore();
            switches.AddString((int)SWITCH_FUNCTION.SWITCH_FUNCTION_BIG_TREASUREWELFARE + ":1," + (int)SWITCH_FUNCTION.SWITCH_FUNCTION_TREASUREWELFARE + ":1,"
                + (int)SWITCH_FUNCTION.SWITCH_FUNCTION_GUILD_SCITY_WAR + ":1");
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_SWITCH_STATE, switches);
        }

        public long Copper(ServerRole role)
        {
            return CapitalOf(role, (int)CapitalType.CAPITAL_COPPRE);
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
            if (main == null || AllianceOrders(role) < TREASURE_SEARCH_ORDERS || !PayCapital(role, (int)CapitalType.CAPITAL_COPPRE, TREASURE_SEARCH_COPPER))
                return;
            ServerHeroes heroes = HeroesOf(role);
            SpendItem(session, heroes, heroes.Items.Find(i => i.GetString("Config") == ALLIANCE_ORDER_ITEM), TREASURE_SEARCH_ORDERS);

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
