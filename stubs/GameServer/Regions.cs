// Stand-in for the game's server: the areas of the world map that roles hold, by province
// (region_version_rec; 1300 asks for a province's holders, 202 tells of a change).
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        public const string REGION_VERSION_TABLE = RecordNameDefine.RECORDNAME_REGIONVERSION;
        // The areas whose fog has lifted for the role: the kind (1 a province with its areas, 2
        // one area) and the province or area.
        public const string FOG_TABLE = RecordNameDefine.RECORDNAME_UNLOCKFOG_AREA;
        // 202's sub-messages: an area's holder changed; the relations between alliances.
        private const int SC_UPDATE_REGION = 2;
        private const int SC_INIT_RELATION = 5;

        // The holder of each held area, and each province's version (a count of its changes).
        private readonly Dictionary<int, ServerRole> mAreaOwners = new Dictionary<int, ServerRole>();
        private readonly Dictionary<int, long> mProvinceVersions = new Dictionary<int, long>();

        private void ServeRegions()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_NEW_REGION] = OnProvinceQuery;
        }

        /// <summary>
        /// The province that holds an area, as the map's region class lists them
        /// (src/Resources/TileMap/RegionClass.json): province r * 1000 + n holds area 3 (r - 1) + n.
        /// </summary>
        public static int ProvinceOfArea(int area)
        {
            return ((area - 1) / 3 + 1) * 1000 + (area - 1) % 3 + 1;
        }

        private long ProvinceVersion(int province)
        {
            long version;
            return mProvinceVersions.TryGetValue(province, out version) ? version : 1;
        }

        /// <summary>
        /// The role's copy of the provinces' versions (id, version), which the client compares
        /// with the versions it saw last to ask again for the provinces that changed.
        /// </summary>
        private void RegionsEntering(ServerRole role)
        {
            ServerTable versions = new ServerTable { Cols = 2 };
            lock (mLock)
            {
                foreach (ServerProvince province in Provinces)
                {
                    VarStore row = VarStore.CreateVarStore();
                    row.AddInt(province.Id);
                    row.AddInt64(ProvinceVersion(province.Id));
                    versions.Rows.Add(row);
                }
            }
            role.Tables[REGION_VERSION_TABLE] = versions;
            if (!role.Tables.ContainsKey(FOG_TABLE))
                role.Tables[FOG_TABLE] = new ServerTable { Cols = 2 };
        }

        /// <summary>The fog lifts over the province the role's main city starts in.</summary>
        partial void MainCityPlaced(GameSession session)
        {
            LiftFog(session.Role, FreeAreaType.PROVINCE, session.Role.Province.Id);
        }

        private void LiftFog(ServerRole role, FreeAreaType kind, int id)
        {
            if (!role.Tables.ContainsKey(FOG_TABLE))
                role.Tables[FOG_TABLE] = new ServerTable { Cols = 2 };
            if (role.Tables[FOG_TABLE].Rows.Exists(r => r.GetShort(0) == (short)kind && r.GetInt(1) == id))
                return;
            VarStore row = VarStore.CreateVarStore();
            row.AddShort((short)kind);
            row.AddInt(id);
            AddRow(role, FOG_TABLE, row);
        }

        /// <summary>
        /// Once the client is ready: 202/5, the relations between alliances (none are kept).
        /// </summary>
        partial void WorldMapReady(GameSession session)
        {
            VarStore relations = VarStore.CreateVarStore();
            relations.AddInt(SC_INIT_RELATION);
            relations.AddInt(0);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_REGION, relations);
        }

        /// <summary>
        /// The role takes the area (as taking its town does), and the fog over it lifts for the
        /// role; or with no role the area is left free: the province's version goes up in every role's copy and every client is told
        /// (202/2: area, holder's uid and alliance name, empty for a free area).
        /// </summary>
        public void TakeArea(ServerRole role, int area)
        {
            lock (mLock)
            {
                if (role != null)
                {
                    mAreaOwners[area] = role;
                    LiftFog(role, FreeAreaType.URBAN_AREA, area);
                }
                else
                    mAreaOwners.Remove(area);
                int province = ProvinceOfArea(area);
                mProvinceVersions[province] = ProvinceVersion(province) + 1;
                foreach (ServerAccount account in mAccounts.Values)
                {
                    foreach (ServerRole other in account.Roles)
                    {
                        ServerTable versions;
                        if (!other.Tables.TryGetValue(REGION_VERSION_TABLE, out versions))
                            continue;
                        int row = versions.Rows.FindIndex(r => r.GetInt(0) == province);
                        if (row >= 0)
                            SetCell(other, REGION_VERSION_TABLE, row, 1, VAR_TYPE.VAR_TYPE_INT64, mProvinceVersions[province]);
                    }
                }
                foreach (GameSession session in mSessions)
                {
                    if (session.Role == null)
                        continue;
                    VarStore change = VarStore.CreateVarStore();
                    change.AddInt(SC_UPDATE_REGION);
                    change.AddInt(area);
                    change.AddString(role != null ? role.Ident.ToString() : string.Empty);
                    change.AddWideStr(role != null ? PropString(role, "GuildName") : string.Empty);
                    SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_REGION, change);
                }
            }
        }

        /// <summary>
        /// 1300 (province): the province's holders. 1300: the province, the counts of players,
        /// alliances, areas held by players and by alliances, then the players (index, alliance
        /// index, uid, city style) and the held areas (player index, area).
        /// </summary>
        private void OnProvinceQuery(GameSession session, VarStore args)
        {
            int province = args.GetInt(0);
            List<KeyValuePair<int, ServerRole>> held = new List<KeyValuePair<int, ServerRole>>();
            List<ServerRole> players = new List<ServerRole>();
            lock (mLock)
            {
                foreach (KeyValuePair<int, ServerRole> owner in mAreaOwners)
                {
                    if (ProvinceOfArea(owner.Key) != province)
                        continue;
                    held.Add(owner);
                    if (!players.Contains(owner.Value))
                        players.Add(owner.Value);
                }
            }
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(province);
            answer.AddInt(players.Count);
            answer.AddInt(0);
            answer.AddInt(held.Count);
            answer.AddInt(0);
            for (int i = 0; i < players.Count; i++)
            {
                answer.AddInt(i + 1);
                answer.AddInt(0);
                answer.AddString(players[i].Ident.ToString());
                answer.AddInt(0);
            }
            foreach (KeyValuePair<int, ServerRole> owner in held)
            {
                answer.AddInt(players.IndexOf(owner.Value) + 1);
                answer.AddInt(owner.Key);
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_NEW_REGION, answer);
        }
    }
}
