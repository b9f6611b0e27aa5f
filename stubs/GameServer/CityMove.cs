// Stand-in for the game's server: the moves of a role's cities (message 123, answered with 235):
// a city of the role made its main city, and the main city moved to another tile.
using System;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // City record columns: uid, name, x, y, level, main flag.
        private const int CITY_X = 2;
        private const int CITY_Y = 3;
        private const int CITY_LEVEL = 4;
        private const int CITY_MAIN = 5;

        /// <summary>
        /// Two cities stand this far apart at least, so that their 3 x 3 tiles do not meet.
        /// </summary>
        public const int CITY_SPACING = 3;

        private void ServeCityMove()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_CITY_MIGRATION] = OnCityMove;
        }

        /// <summary>
        /// 123: the sub-message, then its values. 1 (city uid) makes that city of the role its main
        /// city, the main city again when it had lost it; 5 (x, y) moves the main city to the tile, counting the move. Each answers 235 with
        /// the main city's tile; a request the role may not make changes nothing and is not answered.
        /// </summary>
        private void OnCityMove(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            ServerTable cities;
            if (!role.Tables.TryGetValue(RecordNameDefine.RECORDNAME_CITY, out cities))
                return;
            int main = cities.Rows.FindIndex(r => r.GetInt(CITY_MAIN) == 1);
            switch (args.GetInt(0))
            {
                case (int)CityConvertService.C2S_CONVERTCITY_MSG.CS_SUB_MSG_MAIN_MIGRATION:
                    // With a district (an int) in place of a city, an army is sent to unlock it (City.cs).
                    if (args.GetVar(1).GetVarType() == VAR_TYPE.VAR_TYPE_INT)
                    {
                        UnlockDistrict(session, args);
                        return;
                    }
                    int chosen = FindRow(role, RecordNameDefine.RECORDNAME_CITY, args.GetString(1));
                    if (chosen < 0 || chosen == main)
                        return;
                    if (main >= 0)
                        SetCell(role, RecordNameDefine.RECORDNAME_CITY, main, CITY_MAIN, VAR_TYPE.VAR_TYPE_INT, 0);
                    else
                    {
                        // With the main city lost (Reborn.cs), the branch city stands as the main city.
                        if (role.Province != null && !role.Province.Cities.Contains(role))
                            role.Province.Cities.Add(role);
                        SetRoleProp(role, "IsMainCityExist", VAR_TYPE.VAR_TYPE_INT, 1);
                    }
                    SetCell(role, RecordNameDefine.RECORDNAME_CITY, chosen, CITY_MAIN, VAR_TYPE.VAR_TYPE_INT, 1);
                    ChangeProp(session, "MainCityUID", VAR_TYPE.VAR_TYPE_STRING, cities.Rows[chosen].GetString(0));
                    main = chosen;
                    break;
                case (int)CityConvertService.C2S_CONVERTCITY_MSG.CS_SUB_MSG_MAIN_MIGRATION_PAY:
                    int x = args.GetInt(1);
                    int y = args.GetInt(2);
                    // A town's tile takes the main city in the town's place (Towns.cs).
                    BarbarianCamp town = FindTown(x, y);
                    if (main < 0 || !TileFreeForCity(x, y, cities.Rows[main].GetString(0), town))
                    {
                        Console.WriteLine("GameServer: no city may move to " + x + "," + y);
                        return;
                    }
                    if (town != null)
                        TownMovedOnto(town);
                    SetCell(role, RecordNameDefine.RECORDNAME_CITY, main, CITY_X, VAR_TYPE.VAR_TYPE_INT, x);
                    SetCell(role, RecordNameDefine.RECORDNAME_CITY, main, CITY_Y, VAR_TYPE.VAR_TYPE_INT, y);
                    IVar count;
                    ChangeProp(session, "MigrateCount", VAR_TYPE.VAR_TYPE_INT, (role.Props.TryGetValue("MigrateCount", out count) ? count.GetInt() : 0) + 1);
                    break;
                default:
                    if (!OnReborn(session, args))
                        Console.WriteLine("GameServer: city move " + args.GetInt(0) + " not served");
                    return;
            }
            role.MainCityX = cities.Rows[main].GetInt(CITY_X);
            role.MainCityY = cities.Rows[main].GetInt(CITY_Y);
            // The armies at home move with the main city (March.cs).
            ArmiesHome(role);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(role.MainCityX);
            answer.AddInt(role.MainCityY);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_MIGRATE, answer);
        }

        /// <summary>
        /// Gives the role a city beside its main one (a row of its city record, main flag 0) on a
        /// free tile, as taking a city on the map does; returns the city's uid, or null when the
        /// tile is taken.
        /// </summary>
        public string GiveCity(ServerRole role, string name, int x, int y)
        {
            lock (mLock)
            {
                if (!TileFreeForCity(x, y, null))
                    return null;
                ServerTable cities = role.Tables[RecordNameDefine.RECORDNAME_CITY];
                // A uid no city of the role's bears, the count of its cities having gone down and up again.
                int n = cities.Rows.Count + 1;
                while (cities.Rows.Exists(r => r.GetString(0) == role.Ident + "_city" + n))
                    n++;
                VarStore city = VarStore.CreateVarStore();
                city.AddString(role.Ident + "_city" + n);
                city.AddWideStr(name);
                city.AddInt(x);
                city.AddInt(y);
                city.AddInt(1);
                city.AddInt(0);
                city.AddInt64(0);
                AddRow(role, RecordNameDefine.RECORDNAME_CITY, city);
                return city.GetString(0);
            }
        }

        /// <summary>
        /// A tile on the map with no city but the moving one (its uid), nor barbarian camp but the
        /// town it moves onto, nor singularity site, within CITY_SPACING - 1 tiles of it.
        /// </summary>
        public bool TileFreeForCity(int x, int y, string movingUid, BarbarianCamp town = null)
        {
            if (x < 1 || y < 1 || x >= MAP_SIZE - 1 || y >= MAP_SIZE - 1)
                return false;
            return !WorldCities().Exists(c => c.Uid != movingUid && Math.Abs(c.X - x) < CITY_SPACING && Math.Abs(c.Y - y) < CITY_SPACING)
                && !BarbarianCamps.Exists(c => c != town && Math.Abs(c.X - x) < CITY_SPACING && Math.Abs(c.Y - y) < CITY_SPACING)
                && !Singularities.Exists(s => Math.Abs(s.X - x) < CITY_SPACING && Math.Abs(s.Y - y) < CITY_SPACING);
        }

        // The map's side in tiles (MapResInitManager's grid).
        public const int MAP_SIZE = 8192;
    }
}
