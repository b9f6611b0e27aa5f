// Stand-in for the game's server: the alliances' buildings and forts on the world map (message
// 303, answered on 403), what stands in them (message 119, answered on 216) and the list of
// them as the alliance's cities (301/40).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Service;
using Civilization.Launch.Tools;

namespace GameServerStandIn
{
    /// <summary>A building of an alliance: its type (a city type of the alliance band), tile, name and level.</summary>
    public class ServerAllianceBuild
    {
        public ServerAlliance Alliance;
        public ServerRole Builder;
        public int Type;
        public int X;
        public int Y;
        public string Name;
        public int Level;
        // The fort's log (AllianceFortMain): the type (Fort_Log_TYPE), the time and the '|'-joined arguments.
        public readonly List<Tuple<int, long, string>> Log = new List<Tuple<int, long, string>>();
        // What the members have carried into it, by resource kind (ResType).
        public readonly Dictionary<int, long> Held = new Dictionary<int, long>();
    }

    public partial class ServerAlliance
    {
        public readonly List<ServerAllianceBuild> Builds = new List<ServerAllianceBuild>();
        // The alliance's level and the experience its members have brought it.
        public int Level = 1;
        public long Exp;
    }

    public partial class ServerWorld
    {
        // The right to put up alliance buildings (EAllianceRight.GUILD_AUZ_BUILD_GUILD_BUILD).
        private const int RIGHT_BUILD = 1 << 3;
        // The right to take them down (EAllianceRight.GUILD_AUZ_DESTORY_GUILD_BUILD).
        private const int RIGHT_DESTROY = 1 << 5;
        // The right to manage them, raising their level (EAllianceRight.GUILD_AUZ_MANAGE_GUILD_BUILD).
        private const int RIGHT_MANAGE = 1 << 4;
        // The top level of a building, and what a level costs out of its holdings (crop), as the
        // GuidBuildLevelConf table has them.
        private const int ALLIANCE_BUILD_TOP_LEVEL = 2;
        private const int ALLIANCE_BUILD_UPGRADE_KIND = 1;
        private const long ALLIANCE_BUILD_UPGRADE_COST = 100;
        // The alliance buildings' band of city types (CityType.CONF_CITY_TYPE_MIN to _ALLIANCE_MAX).
        private const int ALLIANCE_BUILD_FIRST = 101;
        private const int ALLIANCE_BUILD_LAST = 147;
        // The durability a new building is put up with, sent as its build value.
        private const int ALLIANCE_BUILD_VALUE = 100;
        // The armies a building takes in at most (the table's MaxBuildArmy of the fort).
        private const int ALLIANCE_BUILD_ARMIES = 5;
        // What a building holds at most of each kind, and the kinds it holds: crop, wood, metal,
        // stone, then the reserve infantry, cavalry and archers (ResType).
        private const long ALLIANCE_BUILD_STORE = 100000;
        private static readonly int[] ALLIANCE_BUILD_KINDS = { 1, 2, 3, 4, 101, 102, 103 };
        // The alliance's levels, as the LevelConfig table has them: the experience each starts
        // from, and the forts an alliance of that level puts up at most.
        private static readonly long[] ALLIANCE_LEVEL_EXP = { 0, 1000 };
        private static readonly int[] ALLIANCE_LEVEL_FORTS = { 3, 5 };

        private void ServeAllianceBuild()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_FORT] = OnFort;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_UNION] = OnFortUnion;
        }

        /// <summary>Every alliance's buildings.</summary>
        public List<ServerAllianceBuild> AllianceBuilds()
        {
            List<ServerAllianceBuild> builds = new List<ServerAllianceBuild>();
            lock (mLock)
            {
                foreach (ServerAlliance alliance in mAlliances.Values)
                    builds.AddRange(alliance.Builds);
            }
            return builds;
        }

        /// <summary>The alliance building whose tile is x, y, or null.</summary>
        public ServerAllianceBuild AllianceBuildAt(int x, int y)
        {
            return AllianceBuilds().Find(b => b.X == x && b.Y == y);
        }

        private void OnFort(GameSession session, VarStore args)
        {
            ServerAlliance own = AllianceOf(session.Role);
            switch (args.GetInt(0))
            {
                case (int)AllianceFortMainPanelService.CS_SUB_MSG.CS_SUB_MSG_BUILD_FORT:
                    BuildForAlliance(session, own, args.GetWideStr(1), args.GetInt(2), args.GetInt(3), args.GetInt(4));
                    break;
                case (int)AllianceFortMainPanelService.CS_SUB_MSG.CS_SUB_MSG_DISTORY_FORT:
                    DestroyForAlliance(session, own, args.GetInt(1), args.GetInt(2));
                    break;
                case (int)AllianceFortMainPanelService.CS_SUB_MSG.CS_SUB_MSG_FORT_LEVEL_UP:
                    UpgradeForAlliance(session, own, args.GetInt(1), args.GetInt(2));
                    break;
                case (int)AllianceFortMainPanelService.CS_SUB_MSG.CS_SUB_MSG_FORT_LEVEL_INFO:
                    {
                        ServerAllianceBuild build = OwnBuild(own, args.GetInt(1), args.GetInt(2));
                        if (build != null)
                            SendLevelInfo(session, build);
                    }
                    break;
                default:
                    Console.WriteLine("GameServer: fort request " + args.GetInt(0) + " not served");
                    break;
            }
        }

        /// <summary>
        /// 303/0 (name, type, x, y): a member with the right to build puts up a building of the
        /// alliance band on a tile whose 3 x 3 block no city, land, personal or alliance building
        /// takes, while the alliance has fewer than its level allows. The builder hears of it on
        /// 403/0 (name, x, y, build value, type), then of its block in the map's grids (1200),
        /// where the building stands at level 1; the other members in the grids they ask for. A
        /// refused one is left unanswered.
        /// </summary>
        private void BuildForAlliance(GameSession session, ServerAlliance own, string name, int type, int x, int y)
        {
            lock (mLock)
            {
                bool ok = own != null && (PropInt(session.Role, "GuildRight") & RIGHT_BUILD) != 0
                    && type >= ALLIANCE_BUILD_FIRST && type <= ALLIANCE_BUILD_LAST && !string.IsNullOrEmpty(name) && BlockFree(x, y)
                    && own.Builds.Count < ALLIANCE_LEVEL_FORTS[own.Level - 1];
                if (!ok)
                {
                    Console.WriteLine("GameServer: alliance building refused at " + x + "," + y);
                    return;
                }
                ServerAllianceBuild build = new ServerAllianceBuild { Alliance = own, Builder = session.Role, Type = type, X = x, Y = y, Name = name, Level = 1 };
                build.Log.Add(Tuple.Create((int)Fort_Log_TYPE.FORT_LOG_TYPE_BUILD, Now(), session.Role.Name));
                own.Builds.Add(build);
                VarStore notice = VarStore.CreateVarStore();
                notice.AddInt((int)AllianceFortMainPanelService.SC_SUB_MSG.SC_SUB_MSG_BUILD_FORT);
                notice.AddWideStr(name);
                notice.AddInt(x);
                notice.AddInt(y);
                notice.AddInt(ALLIANCE_BUILD_VALUE);
                notice.AddInt(type);
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_FORT, notice);
                SendGrids(session, x, y, 3, 3);
            }
        }

        /// <summary>
        /// Experience brought to the alliance, which goes up a level each time it reaches the
        /// next level's.
        /// </summary>
        private static void AddAllianceExp(ServerAlliance alliance, long exp)
        {
            alliance.Exp += exp;
            while (alliance.Level < ALLIANCE_LEVEL_EXP.Length && alliance.Exp >= ALLIANCE_LEVEL_EXP[alliance.Level])
                alliance.Level++;
        }

        /// <summary>
        /// 303/1 (x, y): a member with the right to take buildings down takes down one of its
        /// alliance's; every member in the game hears of it on 403/4 (x, y). The armies that stood
        /// in it stay on the tile.
        /// </summary>
        private void DestroyForAlliance(GameSession session, ServerAlliance own, int x, int y)
        {
            lock (mLock)
            {
                ServerAllianceBuild build = OwnBuild(own, x, y);
                if (build == null || (PropInt(session.Role, "GuildRight") & RIGHT_DESTROY) == 0)
                {
                    Console.WriteLine("GameServer: taking down the alliance building at " + x + "," + y + " refused");
                    return;
                }
                own.Builds.Remove(build);
                VarStore notice = VarStore.CreateVarStore();
                notice.AddInt((int)AllianceFortMainPanelService.SC_SUB_MSG.SC_SUB_MSG_DESTORY_FORT);
                notice.AddInt(x);
                notice.AddInt(y);
                foreach (ServerRole member in own.Members)
                {
                    foreach (GameSession other in SessionsOf(member))
                        SendCustom(other, ServerMsgDefine.SERVER_CUSTOMMSG_FORT, notice);
                }
            }
        }

        /// <summary>
        /// 301/40: the alliance's cities, its buildings on the map; 401/52, their count, then each
        /// one's id (its place in the list), name, type, x, y and level.
        /// </summary>
        private bool OnAllianceCities(GameSession session, ServerAlliance own, VarStore args)
        {
            if (args.GetInt(0) != (int)AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_GUILD_CITY_INFO)
                return false;
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt((int)AllianceService.SC_SUB_MSG.SC_GUILD_REQUEST_GUILD_CITY_INFO);
            List<ServerAllianceBuild> builds = own == null ? new List<ServerAllianceBuild>() : new List<ServerAllianceBuild>(own.Builds);
            answer.AddInt(builds.Count);
            for (int i = 0; i < builds.Count; i++)
            {
                answer.AddInt(i + 1);
                answer.AddWideStr(builds[i].Name);
                answer.AddInt(builds[i].Type);
                answer.AddInt(builds[i].X);
                answer.AddInt(builds[i].Y);
                answer.AddInt(builds[i].Level);
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
            return true;
        }

        /// <summary>403/6: the building's upgrade end (none: upgrades finish at once), level and type.</summary>
        private static void SendLevelInfo(GameSession session, ServerAllianceBuild build)
        {
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt((int)AllianceFortMainPanelService.SC_SUB_MSG.SC_SUB_MSG_FORT_LEVEL_INFO);
            answer.AddInt64(0);
            answer.AddInt(build.Level);
            answer.AddInt(build.Type);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_FORT, answer);
        }

        /// <summary>
        /// 303/5 (x, y): a member with the right to manage buildings raises one of its alliance's
        /// a level, below the top one, paying what the level costs (the GuidBuildLevelConf table's
        /// ConsTab) out of what the building holds; answered by its level (403/6).
        /// </summary>
        private void UpgradeForAlliance(GameSession session, ServerAlliance own, int x, int y)
        {
            lock (mLock)
            {
                ServerAllianceBuild build = OwnBuild(own, x, y);
                long held = 0;
                if (build != null)
                    build.Held.TryGetValue(ALLIANCE_BUILD_UPGRADE_KIND, out held);
                if (build == null || (PropInt(session.Role, "GuildRight") & RIGHT_MANAGE) == 0 || build.Level >= ALLIANCE_BUILD_TOP_LEVEL
                    || held < ALLIANCE_BUILD_UPGRADE_COST)
                {
                    Console.WriteLine("GameServer: upgrade of the alliance building at " + x + "," + y + " refused");
                    return;
                }
                build.Held[ALLIANCE_BUILD_UPGRADE_KIND] = held - ALLIANCE_BUILD_UPGRADE_COST;
                build.Level++;
                SendLevelInfo(session, build);
            }
        }

        /// <summary>The building of the role's own alliance on x, y, or null.</summary>
        private ServerAllianceBuild OwnBuild(ServerAlliance own, int x, int y)
        {
            ServerAllianceBuild build = AllianceBuildAt(x, y);
            return build != null && build.Alliance == own ? build : null;
        }

        /// <summary>
        /// 119 (sub-command, x, y) on a building of the role's alliance: 4 the armies garrisoned in
        /// it (216/1), 5 what it holds and at most of each kind (216/2), 7 its log (216/6).
        /// </summary>
        private void OnFortUnion(GameSession session, VarStore args)
        {
            ServerAllianceBuild build = OwnBuild(AllianceOf(session.Role), args.GetInt(1), args.GetInt(2));
            if (build == null)
            {
                Console.WriteLine("GameServer: union request " + args.GetInt(0) + " on no building of the role's alliance");
                return;
            }
            VarStore answer = VarStore.CreateVarStore();
            switch (args.GetInt(0))
            {
                case (int)AllianceFortMainPanelService.CS_SUB_MSG_UNION.CS_SUB_MSG_QUERY_ARMIES:
                    answer.AddInt((int)AllianceFortMainPanelService.SC_SUB_MSG_UNION.SC_SUB_MSG_QUERY_ARMIES);
                    AddGarrison(answer, build);
                    break;
                case (int)AllianceFortMainPanelService.CS_SUB_MSG_UNION.CS_SUB_MSG_QUERY_RES:
                    answer.AddInt((int)AllianceFortMainPanelService.SC_SUB_MSG_UNION.SC_SUB_MSG_QUERY_RES);
                    answer.AddInt(ALLIANCE_BUILD_KINDS.Length);
                    foreach (int kind in ALLIANCE_BUILD_KINDS)
                    {
                        long held;
                        build.Held.TryGetValue(kind, out held);
                        answer.AddInt(kind);
                        answer.AddInt64(held);
                        answer.AddInt64(ALLIANCE_BUILD_STORE);
                    }
                    break;
                case (int)AllianceFortMainPanelService.CS_SUB_MSG_UNION.CS_SUB_MSG_QUERY_LOG_REC:
                    answer.AddInt((int)AllianceFortMainPanelService.SC_SUB_MSG_UNION.SC_SUB_MSG_QUERY_LOG_REC);
                    answer.AddInt(build.Log.Count);
                    foreach (Tuple<int, long, string> log in build.Log)
                    {
                        answer.AddInt(log.Item1);
                        answer.AddInt64(log.Item2);
                        answer.AddWideStr(log.Item3);
                    }
                    break;
                default:
                    Console.WriteLine("GameServer: union request " + args.GetInt(0) + " not served");
                    return;
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_UNION, answer);
        }

        /// <summary>
        /// A transport of a member that ends on a building of its alliance leaves its cargo there,
        /// as much as the building has room for, and the building's log tells of it.
        /// </summary>
        private void StoreInAllianceBuild(ServerMarch march)
        {
            ServerAllianceBuild build = OwnBuild(AllianceOf(march.Owner), march.To[0], march.To[1]);
            if (build == null)
                return;
            for (int i = 0; i + 1 < march.Cargo.Count; i += 2)
            {
                int kind = (int)march.Cargo[i];
                long held;
                build.Held.TryGetValue(kind, out held);
                build.Held[kind] = Math.Min(ALLIANCE_BUILD_STORE, held + march.Cargo[i + 1]);
            }
            List<string> carried = new List<string> { march.Owner.Name };
            foreach (int kind in ALLIANCE_BUILD_KINDS)
            {
                int at = march.Cargo.IndexOf(kind);
                carried.Add(at >= 0 && at % 2 == 0 ? march.Cargo[at + 1].ToString() : "0");
            }
            build.Log.Add(Tuple.Create((int)Fort_Log_TYPE.FORT_LOG_TYPE_CARRIAGE, Now(), string.Join("|", carried)));
        }

        /// <summary>The armies garrisoned on the building's tile, as the members' army_pos_rec holds them.</summary>
        public List<Tuple<ServerRole, ServerViewObj>> Garrison(ServerAllianceBuild build)
        {
            List<Tuple<ServerRole, ServerViewObj>> armies = new List<Tuple<ServerRole, ServerViewObj>>();
            lock (mLock)
            {
                foreach (ServerRole member in build.Alliance.Members)
                {
                    foreach (VarStore row in ArmyPosTable(member).Rows)
                    {
                        ServerViewObj army = ArmiesOf(member).Find(row.GetString(0));
                        if (army != null && row.GetInt(4) == build.X && row.GetInt(5) == build.Y && row.GetInt(6) == (int)ArmyStateOnGrid.GRID_STATUS_DEFEND)
                            armies.Add(Tuple.Create(member, army));
                    }
                }
            }
            return armies;
        }

        /// <summary>
        /// 216/1: the building's name, the armies it takes at most, their count, the builder's
        /// name, then each army's role name, uid, hero's config, level, star, stage, troop type,
        /// soldiers now and at most, suit, city uid, group, state, move state and two times.
        /// </summary>
        private void AddGarrison(VarStore answer, ServerAllianceBuild build)
        {
            List<Tuple<ServerRole, ServerViewObj>> armies = Garrison(build);
            answer.AddWideStr(build.Name);
            answer.AddInt(ALLIANCE_BUILD_ARMIES);
            answer.AddInt(armies.Count);
            answer.AddWideStr(build.Builder.Name);
            foreach (Tuple<ServerRole, ServerViewObj> garrison in armies)
            {
                ServerViewObj army = garrison.Item2;
                ServerViewObj hero = HeroesOf(garrison.Item1).FindHero(army.GetString("ChiefUID"));
                answer.AddWideStr(garrison.Item1.Name);
                answer.AddString(army.GetString("UniqueID"));
                answer.AddString(hero == null ? string.Empty : hero.GetString("Config"));
                answer.AddInt(hero == null ? 0 : hero.GetInt("Level"));
                answer.AddInt(0);
                answer.AddInt(hero == null ? 0 : hero.GetInt("Stage"));
                answer.AddInt(hero == null ? 0 : hero.GetInt("SoldierType"));
                answer.AddInt(army.GetInt("TotalCount"));
                answer.AddInt(army.GetInt("SoldierCountMax"));
                answer.AddInt(hero == null ? 0 : hero.GetInt("CharacterSuitID"));
                answer.AddString(army.GetString("CityUID"));
                answer.AddWideStr(PropString(garrison.Item1, "GroupName"));
                answer.AddInt(0);
                answer.AddInt(army.GetInt("MoveStatus"));
                answer.AddInt64(0);
                answer.AddInt64(0);
            }
        }

        /// <summary>The 3 x 3 tiles around x, y hold no city, land, personal or alliance building.</summary>
        private bool BlockFree(int x, int y)
        {
            List<WorldLand> lands = WorldLands();
            List<WorldPersonalBuild> personal = PersonalBuilds();
            List<ServerAllianceBuild> builds = AllianceBuilds();
            for (int i = x - 1; i <= x + 1; i++)
            {
                for (int j = y - 1; j <= y + 1; j++)
                {
                    if (TileOwner(i, j) != null || lands.Exists(l => l.X == i && l.Y == j) || personal.Exists(b => b.X == i && b.Y == j)
                        || builds.Exists(b => Math.Abs(b.X - i) <= 1 && Math.Abs(b.Y - j) <= 1))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The alliance buildings in a range of 1200: each one's tile, its alliance's index among
        /// the message's alliances, type, level, durability %, name, build end and armies building.
        /// </summary>
        private static void AddAllianceBuilding(VarStore answer, ServerAllianceBuild build, List<string> alliances)
        {
            answer.AddInt((int)MathTools.SpellInt((ushort)build.X, (ushort)build.Y));
            answer.AddInt(alliances.IndexOf(build.Alliance.Name) + 1);
            answer.AddInt(build.Type);
            answer.AddInt(build.Level);
            answer.AddInt(100);
            answer.AddWideStr(build.Name);
            answer.AddInt64(0);
            answer.AddInt(0);
        }
    }
}
