// Stand-in for the game's server: the world map's messages (see Program.cs). The map holds the
// cities of every role, as their city records (city_rec) list them.
using System;
using System.Collections.Generic;
using System.Linq;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Launch.Tools;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        /// <summary>
        /// A city on the world map: its owner and its row of the owner's city record (uid, name,
        /// x, y, level, main flag, abandon time).
        /// </summary>
        public class WorldCity
        {
            public ServerRole Owner;
            public string Uid;
            public string Name;
            public int X;
            public int Y;
            public int Level;
            public bool Main;
        }

        partial void ServeWorldMap()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_MAP] = OnMap;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_REGION] = OnSavePoint;
            ServeCityMove();
            ServeMapBuild();
            ServeRegions();
            ServeBridges();
            ServeCatapult();
        }

        // The save-point message's operations: a bookmark added, one deleted.
        public const int SAVE_POINT_ADD = 2;
        public const int SAVE_POINT_DELETE = (int)CollectPosService.COLLECT_POSINFO_TYPE.COLLECT_POSINFO_TYPE_DEL;
        // CollectPosRec: x, y, name, remark, whether the player may delete it.
        private const int COLLECT_POS_COLS = 5;

        /// <summary>
        /// The tiles the role has bookmarked (CollectPosRec), none at first.
        /// </summary>
        partial void WorldMapEntering(ServerRole role)
        {
            if (!role.Tables.ContainsKey(RecordNameDefine.RECORDNAME_COLLECTPOS))
                role.Tables[RecordNameDefine.RECORDNAME_COLLECTPOS] = new ServerTable { Cols = COLLECT_POS_COLS };
            MapBuildEntering(role);
            RegionsEntering(role);
        }

        /// <summary>
        /// 102: the operation, then its values. 2 (x, y, remark, name) bookmarks a tile, a tile
        /// bookmarked already keeping its one row; 3 (row, x, y) deletes the bookmark in that row
        /// when it is of that tile.
        /// </summary>
        private void OnSavePoint(GameSession session, VarStore args)
        {
            ServerTable marks = session.Role.Tables[RecordNameDefine.RECORDNAME_COLLECTPOS];
            switch (args.GetInt(0))
            {
                case SAVE_POINT_ADD:
                    int x = args.GetInt(1);
                    int y = args.GetInt(2);
                    if (marks.Rows.Exists(r => r.GetInt(0) == x && r.GetInt(1) == y))
                        return;
                    VarStore row = VarStore.CreateVarStore();
                    row.AddInt(x);
                    row.AddInt(y);
                    row.AddString(args.GetWideStr(4));
                    row.AddWideStr(args.GetWideStr(3));
                    row.AddInt(1);
                    AddRow(session, RecordNameDefine.RECORDNAME_COLLECTPOS, row);
                    break;
                case SAVE_POINT_DELETE:
                    int index = args.GetInt(1);
                    if (index >= 0 && index < marks.Rows.Count && marks.Rows[index].GetInt(0) == args.GetInt(2) && marks.Rows[index].GetInt(1) == args.GetInt(3))
                        RemoveRow(session.Role, RecordNameDefine.RECORDNAME_COLLECTPOS, index);
                    break;
                default:
                    Console.WriteLine("GameServer: save-point operation " + args.GetInt(0) + " not served");
                    break;
            }
        }

        /// <summary>
        /// Every role's cities, read from their city records.
        /// </summary>
        public List<WorldCity> WorldCities()
        {
            List<WorldCity> cities = new List<WorldCity>();
            lock (mLock)
            {
                foreach (ServerAccount account in mAccounts.Values)
                {
                    foreach (ServerRole role in account.Roles)
                    {
                        ServerTable table;
                        if (!role.Tables.TryGetValue(RecordNameDefine.RECORDNAME_CITY, out table))
                            continue;
                        foreach (VarStore row in table.Rows)
                        {
                            cities.Add(new WorldCity { Owner = role, Uid = row.GetString(0), Name = row.GetWideStr(1), X = row.GetInt(2), Y = row.GetInt(3), Level = row.GetInt(4), Main = row.GetInt(5) == 1 });
                        }
                    }
                }
            }
            return cities;
        }

        // The version of the map's data files this world is laid out by (src/Resources/TileMap).
        public const int MAP_DATA_VERSION = 1;

        /// <summary>
        /// 101: the sub-message, then its values. 1 (x, y, w, h, force) asks for the tiles up to w
        /// columns and h rows either side of x, y (the view's 14 by 10 reaches past the 10 tiles the
        /// map's centre drifts before it asks again); 2 (x, y) for one tile's details; 7 for the versions of the map's area, region and page data
        /// (201: 7, then name and version of each).
        /// </summary>
        private void OnMap(GameSession session, VarStore args)
        {
            switch (args.GetInt(0))
            {
                case WorldSceneService.CS_SUB_MSG_QUERY_GRIDS:
                    SendGrids(session, args.GetInt(1), args.GetInt(2), 2 * args.GetInt(3) + 1, 2 * args.GetInt(4) + 1);
                    break;
                case WorldSceneService.CS_SUB_MSG_QUERY_GRID:
                    SendGridInfo(session, args.GetInt(1), args.GetInt(2));
                    break;
                case WorldSceneService.CS_SUB_MSG_MARCH:
                    OnMarch(session, args);
                    break;
                case WorldSceneService.CS_SUB_MSG_WILD_OCCUPATION:
                    SendTileOwners(session, args);
                    break;
                case WorldSceneService.CS_SUB_MSG_BYTE_FILE_VERSION:
                    VarStore versions = VarStore.CreateVarStore();
                    versions.AddInt(WorldSceneService.SC_SUB_MSG_BYTE_FILE_VERSION);
                    foreach (string file in new[] { "TileMapData", "RegionClass", "MapData" })
                    {
                        versions.AddString(file);
                        versions.AddInt(MAP_DATA_VERSION);
                    }
                    SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_MAP, versions);
                    break;
                default:
                    if (!CityWarMap(session, args) && !MarchOrder(session, args))
                        Console.WriteLine("GameServer: map sub-message " + args.GetInt(0) + " not served");
                    break;
            }
        }

        /// <summary>
        /// 1200: the range's corners (packed x, y), an empty second range, the counts of players,
        /// alliances, lands, small treasures, big treasures, buildings, personal and alliance builds and sites,
        /// then the players (alliance index, name, uid), their alliances (name, short name, tie to
        /// the asking role's), the lands in the range (tile, player index), the asking role's
        /// small treasures (tile, treasure box, level), the big treasures
        /// (tile, row, durability %), the cities, barbarian camps, famous cities (whose index is
        /// their holder's among the alliances) and bridges as buildings (tile, player index, type, level,
        /// sort, style, durability %, name, declare end, peace state, peace end, abandon time), the
        /// personal buildings (tile, player index, type, level, durability %), the alliance buildings
        /// (AddAllianceBuilding) and the singularity
        /// sites (tile, kind, level, armies now and at most, study done, study end).
        /// </summary>
        private void SendGrids(GameSession session, int x, int y, int w, int h)
        {
            int left = Math.Max(0, x - w / 2);
            int top = Math.Max(0, y - h / 2);
            int right = x + w / 2;
            int bottom = y + h / 2;
            List<WorldCity> cities = WorldCities().FindAll(c => c.X >= left && c.X <= right && c.Y >= top && c.Y <= bottom);
            List<WorldLand> lands = WorldLands().FindAll(l => l.X >= left && l.X <= right && l.Y >= top && l.Y <= bottom);
            List<WorldPersonalBuild> builds = PersonalBuilds().FindAll(b => b.X >= left && b.X <= right && b.Y >= top && b.Y <= bottom);
            List<ServerAllianceBuild> allianceBuilds = AllianceBuilds().FindAll(b => b.X >= left && b.X <= right && b.Y >= top && b.Y <= bottom);
            List<WorldBridge> bridges = BridgesIn(left, top, right, bottom);
            List<ServerRole> players = new List<ServerRole>();
            List<string> alliances = new List<string>();
            foreach (ServerRole owner in cities.ConvertAll(c => c.Owner).Concat(lands.ConvertAll(l => l.Owner)).Concat(builds.ConvertAll(b => b.Owner))
                .Concat(allianceBuilds.ConvertAll(b => b.Builder)).Concat(bridges.FindAll(b => b.Owner != null).ConvertAll(b => b.Owner)))
            {
                if (!players.Contains(owner))
                    players.Add(owner);
                string alliance = PropString(owner, "GuildName");
                if (alliance.Length > 0 && !alliances.Contains(alliance))
                    alliances.Add(alliance);
            }
            List<FamousCity> famous = FamousCitiesIn(left, top, right, bottom);
            foreach (FamousCity city in famous)
                if (city.Holder.Length > 0 && !alliances.Contains(city.Holder))
                    alliances.Add(city.Holder);
            builds.AddRange(TradeHousesIn(left, top, right, bottom));

            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt((int)MathTools.SpellInt((ushort)left, (ushort)top));
            answer.AddInt((int)MathTools.SpellInt((ushort)right, (ushort)bottom));
            answer.AddInt(0);
            answer.AddInt(0);
            answer.AddInt(players.Count);
            answer.AddInt(alliances.Count);
            answer.AddInt(lands.Count);
            List<SmallTreasure> smallTreasures = SmallTreasuresIn(session.Role, left, top, right, bottom);
            answer.AddInt(smallTreasures.Count);
            List<WorldTreasure> treasures = TreasuresIn(left, top, right, bottom);
            answer.AddInt(treasures.Count);
            List<BarbarianCamp> camps = BarbarianCampsIn(left, top, right, bottom);
            answer.AddInt(cities.Count + camps.Count + famous.Count + bridges.Count);
            answer.AddInt(builds.Count);
            answer.AddInt(allianceBuilds.Count);
            List<WorldSingularity> sites = SingularitiesIn(left, top, right, bottom);
            answer.AddInt(sites.Count);
            foreach (ServerRole player in players)
            {
                answer.AddInt(alliances.IndexOf(PropString(player, "GuildName")) + 1);
                answer.AddWideStr(player.Name);
                answer.AddString(player.Ident.ToString());
            }
            foreach (string alliance in alliances)
            {
                ServerRole member = players.Find(r => PropString(r, "GuildName") == alliance);
                answer.AddWideStr(alliance);
                answer.AddWideStr(member != null ? PropString(member, "GuildShort") : FindAlliance(alliance)?.Short ?? string.Empty);
                answer.AddInt((int)(alliance == PropString(session.Role, "GuildName") ? TileAds.GRID_BELONG_ALLIANCE : TileAds.GRID_BELONG_NEUTRAL_ALLIANCE));
            }
            foreach (WorldLand land in lands)
            {
                answer.AddInt((int)MathTools.SpellInt((ushort)land.X, (ushort)land.Y));
                answer.AddInt(players.IndexOf(land.Owner) + 1);
            }
            foreach (SmallTreasure treasure in smallTreasures)
            {
                answer.AddInt((int)MathTools.SpellInt((ushort)treasure.X, (ushort)treasure.Y));
                answer.AddInt(treasure.ResId);
                answer.AddInt(treasure.Level);
            }
            foreach (WorldTreasure treasure in treasures)
            {
                answer.AddInt((int)MathTools.SpellInt((ushort)treasure.X, (ushort)treasure.Y));
                answer.AddInt(treasure.Id);
                answer.AddInt(treasure.Durability * 100 / TREASURE_DURABILITY);
            }
            foreach (WorldCity city in cities)
            {
                answer.AddInt((int)MathTools.SpellInt((ushort)city.X, (ushort)city.Y));
                answer.AddInt(players.IndexOf(city.Owner) + 1);
                answer.AddInt((int)CityType.CONF_CITY_TYPE_C_0);
                answer.AddInt(city.Level);
                answer.AddInt((int)(city.Main ? WorldBuildInfo.eCitySort.MainCity : WorldBuildInfo.eCitySort.SubCity));
                answer.AddInt(0);
                CityWarState war = CityWar(city.X, city.Y);
                answer.AddInt(DurabilityPercent(city.X, city.Y));
                answer.AddWideStr(city.Name);
                answer.AddInt64(war.DeclareEnd);
                answer.AddInt((int)war.Shield);
                answer.AddInt64(war.ShieldEnd);
                answer.AddInt64(0);
            }
            foreach (BarbarianCamp camp in camps)
                AddCampBuilding(answer, camp);
            foreach (FamousCity city in famous)
                AddFamousCity(answer, city, alliances);
            foreach (WorldBridge bridge in bridges)
                AddBridgeBuilding(answer, bridge, players.IndexOf(bridge.Owner) + 1);
            foreach (WorldPersonalBuild build in builds)
            {
                answer.AddInt((int)MathTools.SpellInt((ushort)build.X, (ushort)build.Y));
                answer.AddInt(players.IndexOf(build.Owner) + 1);
                answer.AddInt(build.Type);
                answer.AddInt(build.Level);
                answer.AddInt(100);
            }
            foreach (ServerAllianceBuild build in allianceBuilds)
                AddAllianceBuilding(answer, build, alliances);
            foreach (WorldSingularity site in sites)
            {
                answer.AddInt((int)MathTools.SpellInt((ushort)site.X, (ushort)site.Y));
                answer.AddInt(site.SubType);
                answer.AddInt(site.Level);
                answer.AddInt(site.People);
                answer.AddInt(SingularityConfigs[site.SubType * 100 + site.Level].TotalPeople);
                answer.AddInt(StudyNow(site));
                answer.AddInt64(site.FinishTime);
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_NEW_MAP_GRIDS, answer);
        }

        /// <summary>
        /// The role whose city covers the tile (a city covers the 3 x 3 tiles around its own), or
        /// null.
        /// </summary>
        public ServerRole TileOwner(int x, int y)
        {
            WorldCity city = WorldCities().Find(c => Math.Abs(c.X - x) <= 1 && Math.Abs(c.Y - y) <= 1);
            return city != null ? city.Owner : null;
        }

        /// <summary>
        /// 101/29 (x, y of each tile) asks who holds the tiles: 201/29, the count (int64), then x,
        /// y, the holder's name and alliance name of each (empty for a free tile).
        /// </summary>
        private void SendTileOwners(GameSession session, VarStore args)
        {
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(WorldSceneService.CS_SUB_MSG_WILD_OCCUPATION);
            answer.AddInt64((args.GetCount() - 1) / 2);
            for (int i = 1; i + 1 < args.GetCount(); i += 2)
            {
                ServerRole owner = TileOwner(args.GetInt(i), args.GetInt(i + 1));
                answer.AddInt(args.GetInt(i));
                answer.AddInt(args.GetInt(i + 1));
                answer.AddWideStr(owner != null ? owner.Name : string.Empty);
                answer.AddWideStr(owner != null ? PropString(owner, "GuildName") : string.Empty);
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_MAP, answer);
        }

        /// <summary>
        /// 201/3: one tile's details: owner's name, alliance name, durability now and at most, peace
        /// end and its cooldown, output, player bonus, alliance level, defenders' level, count,
        /// leaving count and time, marshal end and cooldown, added defence (float), the time of the
        /// data, the actions the tile permits (a bit a tile state), the packed tile, treasure
        /// people now and at most, the owner's head. A tile without a city has no owner; a big
        /// treasure's durability is its own; a famous city's holder stands as its alliance; an alliance
        /// building's owner is its builder.
        /// </summary>
        private void SendGridInfo(GameSession session, int x, int y)
        {
            WorldCity city = WorldCities().Find(c => c.X == x && c.Y == y);
            ServerAllianceBuild build = AllianceBuildAt(x, y);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(WorldSceneService.SC_SUB_MSG_GRID_INFO);
            FamousCity famous = FamousCityAt(x, y);
            answer.AddWideStr(city != null ? city.Owner.Name : build != null ? build.Builder.Name : string.Empty);
            answer.AddWideStr(city != null ? PropString(city.Owner, "GuildName") : famous != null ? famous.Holder : build != null ? build.Alliance.Name : string.Empty);
            CityWarState war = CityWar(x, y);
            WorldTreasure treasure = Treasures.Find(t => t.X == x && t.Y == y);
            answer.AddInt(city != null || famous != null ? war.Durability : treasure != null ? treasure.Durability : build != null ? ALLIANCE_BUILD_VALUE : 0);
            answer.AddInt(city != null || famous != null ? CITY_DURABILITY : treasure != null ? TREASURE_DURABILITY : build != null ? ALLIANCE_BUILD_VALUE : 0);
            answer.AddInt64(city != null ? war.ShieldEnd : 0);
            answer.AddInt64(city != null ? war.ShieldCooldownEnd : 0);
            answer.AddInt(0);
            answer.AddInt(0);
            answer.AddInt(0);
            answer.AddInt(0);
            answer.AddInt(0);
            answer.AddInt(0);
            answer.AddInt64(0);
            answer.AddInt64(0);
            answer.AddInt64(0);
            answer.AddFloat(0);
            answer.AddInt64(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            answer.AddInt(0);
            answer.AddInt((int)MathTools.SpellInt((ushort)x, (ushort)y));
            answer.AddInt(0);
            answer.AddInt(0);
            answer.AddWideStr(string.Empty);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_MAP, answer);
        }
    }
}
