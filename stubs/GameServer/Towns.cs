// Stand-in for the game's server: the towns on the world map, five a province west of the row of
// its barbarian camp, each held by barbarians as a camp is (Barbarians.cs) and shown to the
// clients as a town that no role holds. A march that beats a town's barbarians takes the town as a
// city of the role's (a branch city of its city record), and the role's main city moved onto a
// town's tile stands there in the town's place (CityMove.cs).
using System.Collections.Generic;
using Civilization.GameLogic.Scene.World;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // Where a province's towns stand from its centre: west of its cities' rows and above them,
        // inside the province's area (TileMap/TileMapData.txt), CITY_SPACING apart and more.
        public static readonly int[][] TOWN_OFFSETS = { new[] { -8, -7 }, new[] { -4, -7 }, new[] { -8, 1 }, new[] { -4, 1 }, new[] { 0, -7 } };
        // A town's type on the map: a city (C_1), which the tile menu offers to take or to move the
        // main city to.
        public const CityType TOWN_TYPE = CityType.CONF_CITY_TYPE_C_1;

        /// <summary>The province's towns, each held by barbarians of level 1, named after the province.</summary>
        private static List<BarbarianCamp> Towns(ServerProvince province)
        {
            List<BarbarianCamp> towns = new List<BarbarianCamp>();
            for (int i = 0; i < TOWN_OFFSETS.Length; i++)
                towns.Add(new BarbarianCamp { Id = province.Id * 10 + i + 1, X = province.CenterX + TOWN_OFFSETS[i][0], Y = province.CenterY + TOWN_OFFSETS[i][1], Level = 1, Town = "Town" + province.Id + "_" + (i + 1) });
            return towns;
        }

        /// <summary>The town on the tile, or null.</summary>
        public BarbarianCamp FindTown(int x, int y)
        {
            BarbarianCamp camp = FindBarbarianCamp(x, y);
            return camp != null && camp.Town != null ? camp : null;
        }

        /// <summary>The town taken by the role's march becomes a branch city of the role's, on its tile and by its name; false when its tile takes no city.</summary>
        private bool TownTaken(ServerRole role, BarbarianCamp town)
        {
            if (GiveCity(role, town.Town, town.X, town.Y) == null)
                return false;
            System.Console.WriteLine("GameServer: " + role.Name + " holds the town " + town.Town);
            return true;
        }

        /// <summary>The main city has moved onto the town's tile: the town leaves the map, and the clients are sent its tile.</summary>
        private void TownMovedOnto(BarbarianCamp town)
        {
            lock (mLock)
                BarbarianCamps.Remove(town);
            foreach (GameSession session in mSessions)
                if (session.Role != null)
                    SendGrids(session, town.X, town.Y, 1, 1);
        }
    }
}
