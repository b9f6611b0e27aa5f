// Stand-in for the game's server: the lands roles hold on the world map (their player_grid_rec)
// and the personal buildings they put on them (PersonalBuildingRec; message 332).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Launch.Tools;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        public const string LAND_TABLE = RecordNameDefine.RECORDNAME_PLAYER_GRID;
        public const string PERSONAL_BUILD_TABLE = RecordNameDefine.PERSONAL_BUILD;
        // player_grid_rec: x, y, city type, attackable, owned since, resource type, output, added
        // output, added percent, abandon time, level, (unread), cooldown end.
        private const int LAND_COLS = 13;
        // PersonalBuildingRec: type, tile (packed x, y), resource type, name, level, state, style,
        // abandon time, occupy begin and end, build finish, upgrade time, armies now and at most,
        // road point.
        private const int PERSONAL_COLS = 15;
        private const int PERSONAL_TILE = 1;
        private const int PERSONAL_LEVEL = 4;

        /// <summary>A tile a role holds.</summary>
        public class WorldLand
        {
            public ServerRole Owner;
            public int X;
            public int Y;
        }

        /// <summary>A personal building: its owner, type, tile, level and name.</summary>
        public class WorldPersonalBuild
        {
            public ServerRole Owner;
            public int Type;
            public int X;
            public int Y;
            public int Level;
            public string Name;
        }

        private void ServeMapBuild()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_PERSONAL_BUILDING] = OnPersonalBuild;
        }

        private static void MapBuildEntering(ServerRole role)
        {
            if (!role.Tables.ContainsKey(LAND_TABLE))
                role.Tables[LAND_TABLE] = new ServerTable { Cols = LAND_COLS };
            if (!role.Tables.ContainsKey(PERSONAL_BUILD_TABLE))
                role.Tables[PERSONAL_BUILD_TABLE] = new ServerTable { Cols = PERSONAL_COLS };
        }

        /// <summary>Every role's lands, read from their land records.</summary>
        public List<WorldLand> WorldLands()
        {
            List<WorldLand> lands = new List<WorldLand>();
            foreach (ServerRole role in AllRoles(LAND_TABLE))
            {
                foreach (VarStore row in role.Tables[LAND_TABLE].Rows)
                    lands.Add(new WorldLand { Owner = role, X = row.GetShort(0), Y = row.GetShort(1) });
            }
            return lands;
        }

        /// <summary>Every role's personal buildings, read from their building records.</summary>
        public List<WorldPersonalBuild> PersonalBuilds()
        {
            List<WorldPersonalBuild> builds = new List<WorldPersonalBuild>();
            foreach (ServerRole role in AllRoles(PERSONAL_BUILD_TABLE))
            {
                foreach (VarStore row in role.Tables[PERSONAL_BUILD_TABLE].Rows)
                {
                    ushort x, y;
                    MathTools.SplitShort((uint)row.GetInt64(PERSONAL_TILE), out x, out y);
                    builds.Add(new WorldPersonalBuild { Owner = role, Type = row.GetInt(0), X = x, Y = y, Level = row.GetInt(PERSONAL_LEVEL), Name = row.GetWideStr(3) });
                }
            }
            return builds;
        }

        private List<ServerRole> AllRoles(string table)
        {
            List<ServerRole> roles = new List<ServerRole>();
            lock (mLock)
            {
                foreach (ServerAccount account in mAccounts.Values)
                    roles.AddRange(account.Roles.FindAll(r => r.Tables.ContainsKey(table)));
            }
            return roles;
        }

        /// <summary>
        /// The role takes the tile as its land, as an army that occupies it does, or the bridge on
        /// it (Bridges.cs), or digs the big treasure there (TreasureDig.cs); a tile a city covers
        /// or another land is refused (false).
        /// </summary>
        public bool OccupyTile(ServerRole role, int x, int y)
        {
            lock (mLock)
            {
                MapBuildEntering(role);
                if (Bridges.Exists(b => b.X == x && b.Y == y))
                    return TakeBridge(role, x, y);
                if (Treasures.Exists(t => t.X == x && t.Y == y))
                    return DigTreasure(role, x, y);
                if (TileOwner(x, y) != null || WorldLands().Exists(l => l.X == x && l.Y == y))
                    return false;
                VarStore land = VarStore.CreateVarStore();
                land.AddShort((short)x);
                land.AddShort((short)y);
                land.AddShort(0);
                land.AddShort(1);
                land.AddInt64(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                land.AddShort(0);
                land.AddInt(0);
                land.AddInt(0);
                land.AddInt(0);
                land.AddInt64(0);
                land.AddShort(1);
                land.AddShort(0);
                land.AddInt64(0);
                AddRow(role, LAND_TABLE, land);
                return true;
            }
        }

        /// <summary>
        /// 332/5 (x, y, w, h): the other roles' buildings up to w columns and h rows either side of x, y.
        /// 315/5: their count, then each one's tile, type, name, alliance name and short name,
        /// owner's uid and name, level, fire effect, style, state, build finish and upgrade times,
        /// armies, abandon time, occupy begin and end, sub-type.
        /// </summary>
        private void SendOtherBuilds(GameSession session, int x, int y, int w, int h)
        {
            List<WorldPersonalBuild> builds = PersonalBuilds().FindAll(b => b.Owner != session.Role && Math.Abs(b.X - x) <= w && Math.Abs(b.Y - y) <= h);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(PersonalBuildDataService.SC_QUERY_OTHER_BUILD_INFO);
            answer.AddInt(builds.Count);
            foreach (WorldPersonalBuild build in builds)
            {
                answer.AddInt((int)MathTools.SpellInt((ushort)build.X, (ushort)build.Y));
                answer.AddInt(build.Type);
                answer.AddWideStr(build.Name);
                answer.AddWideStr(PropString(build.Owner, "GuildName"));
                answer.AddWideStr(string.Empty);
                answer.AddString(build.Owner.Ident.ToString());
                answer.AddWideStr(build.Owner.Name);
                answer.AddInt(build.Level);
                answer.AddInt(0);
                answer.AddInt(0);
                answer.AddInt(0);
                answer.AddInt64(0);
                answer.AddInt64(0);
                answer.AddInt(0);
                answer.AddInt64(0);
                answer.AddInt64(0);
                answer.AddInt64(0);
                answer.AddInt(0);
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_PERSONAL_BUILDING, answer);
        }

        /// <summary>
        /// 332: the operation, then its values. 0 (x, y, name, type) puts a building of the type
        /// on a land of the role that has none; 1 (x, y) raises the role's building there a
        /// level; 3 (x, y) takes it down. A request on a tile the role does not hold, or with no
        /// building of its own there, changes nothing. Each change sends the tiles around it again
        /// (1200).
        /// </summary>
        private void OnPersonalBuild(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            MapBuildEntering(role);
            if (args.GetInt(0) == PersonalBuildDataService.CS_QUERY_OTHER_BUILD_INFO)
            {
                SendOtherBuilds(session, args.GetInt(1), args.GetInt(2), args.GetInt(3), args.GetInt(4));
                return;
            }
            int x = args.GetInt(1);
            int y = args.GetInt(2);
            List<VarStore> rows = role.Tables[PERSONAL_BUILD_TABLE].Rows;
            long tile = MathTools.SpellInt((ushort)x, (ushort)y);
            int row = rows.FindIndex(r => r.GetInt64(PERSONAL_TILE) == tile);
            switch (args.GetInt(0))
            {
                case PersonalBuildDataService.CS_PSBUILDING_BUILD:
                    if (!WorldLands().Exists(l => l.Owner == role && l.X == x && l.Y == y) || PersonalBuilds().Exists(b => b.X == x && b.Y == y))
                    {
                        Console.WriteLine("GameServer: no building for " + role.Name + " at " + x + "," + y);
                        return;
                    }
                    VarStore build = VarStore.CreateVarStore();
                    build.AddInt(args.GetInt(4));
                    build.AddInt64(tile);
                    build.AddInt(0);
                    build.AddWideStr(args.GetWideStr(3));
                    build.AddInt(1);
                    build.AddInt(0);
                    build.AddInt(0);
                    for (int i = 0; i < 5; i++)
                        build.AddInt64(0);
                    build.AddInt(0);
                    build.AddInt(0);
                    build.AddShort(0);
                    AddRow(role, PERSONAL_BUILD_TABLE, build);
                    break;
                case PersonalBuildDataService.CS_PSBUILDING_LEVEL_UP:
                    if (row < 0)
                        return;
                    SetCell(role, PERSONAL_BUILD_TABLE, row, PERSONAL_LEVEL, VAR_TYPE.VAR_TYPE_INT, rows[row].GetInt(PERSONAL_LEVEL) + 1);
                    break;
                case PersonalBuildDataService.CS_PSBUILDING_DISTORY:
                    if (row < 0)
                        return;
                    RemoveRow(role, PERSONAL_BUILD_TABLE, row);
                    break;
                default:
                    Console.WriteLine("GameServer: personal building operation " + args.GetInt(0) + " not served");
                    return;
            }
            SendGrids(session, x, y, 8, 8);
        }
    }
}
