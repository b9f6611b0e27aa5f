// Stand-in for the game's server: a role whose main city is lost sets it down again (message
// 123: 7 gives the main city up to choose a province, 3 places it in the province chosen, 8 sets
// it down on a free tile of the role's province).
using System;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Service;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        private const int REBORN_CHOOSE_PROVINCE = (int)CityConvertService.C2S_CONVERTCITY_MSG.CS_SUB_MSG_MAIN_SETTINGS1;
        private const int REBORN_SELECT_BORN = (int)CityConvertService.C2S_CONVERTCITY_MSG.CS_SUB_MSG_SELECT_BORN_REGION;
        private const int REBORN_WANDER = (int)CityConvertService.C2S_CONVERTCITY_MSG.CS_SUB_MSG_WANDER_MAIN;

        /// <summary>
        /// The role loses its main city for the reason: its row leaves the city record and its
        /// province, and the role's properties say it has none. False when it has none.
        /// </summary>
        public bool LoseMainCity(ServerRole role, RolePropertyManager.LostCityReasonType reason)
        {
            lock (mLock)
            {
                int main = role.Tables[RecordNameDefine.RECORDNAME_CITY].Rows.FindIndex(r => r.GetInt(CITY_MAIN) == 1);
                if (main < 0)
                    return false;
                RemoveRow(role, RecordNameDefine.RECORDNAME_CITY, main);
                if (role.Province != null)
                    role.Province.Cities.Remove(role);
                SetRoleProp(role, "MainCityUID", VAR_TYPE.VAR_TYPE_STRING, string.Empty);
                SetRoleProp(role, "IsMainCityExist", VAR_TYPE.VAR_TYPE_INT, 0);
                SetRoleProp(role, "LostCityReason", VAR_TYPE.VAR_TYPE_INT, (int)reason);
                return true;
            }
        }

        /// <summary>
        /// 123's sub-messages of a lost main city. 7 gives the main city up (if it stands) to
        /// choose a province: the reason becomes select-born, which turns the client to the
        /// province map. 3 (province) places the city there, answered as a first placement is
        /// (1004: 1, result). 8 sets it down on a free tile of the role's province (235: the
        /// tile). False for another sub-message.
        /// </summary>
        private bool OnReborn(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            bool hasMain = role.Tables[RecordNameDefine.RECORDNAME_CITY].Rows.Exists(r => r.GetInt(CITY_MAIN) == 1);
            switch (args.GetInt(0))
            {
                case REBORN_SELECT_BORN:
                    if (!LoseMainCity(role, RolePropertyManager.LostCityReasonType.LOST_REASON_SELECT_BORN))
                        SetRoleProp(role, "LostCityReason", VAR_TYPE.VAR_TYPE_INT, (int)RolePropertyManager.LostCityReasonType.LOST_REASON_SELECT_BORN);
                    return true;
                case REBORN_CHOOSE_PROVINCE:
                    ServerProvince province = FindProvince(args.GetInt(1));
                    int result = hasMain ? BORN_FAILED_LOGIN : province == null ? BORN_FAILED_PROVINCE : province.Cities.Count >= province.Capacity ? BORN_FAILED_CROWDED : BORN_SUCCESS;
                    if (result == BORN_SUCCESS)
                        SetMainCityDown(session, province);
                    VarStore answer = VarStore.CreateVarStore();
                    answer.AddInt(BORN_SET_AREA);
                    answer.AddInt(result);
                    SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CREATE_ROLE, answer);
                    return true;
                case REBORN_WANDER:
                    ServerProvince home = role.Province ?? Provinces.Find(p => p.Cities.Count < p.Capacity);
                    if (hasMain || home == null)
                    {
                        Console.WriteLine("GameServer: " + role.Name + " has its main city or nowhere to wander");
                        return true;
                    }
                    SetMainCityDown(session, home);
                    VarStore tile = VarStore.CreateVarStore();
                    tile.AddInt(role.MainCityX);
                    tile.AddInt(role.MainCityY);
                    SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_MIGRATE, tile);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The role's main city goes down on the first free tile of the province's rows of cities.
        /// </summary>
        private void SetMainCityDown(GameSession session, ServerProvince province)
        {
            ServerRole role = session.Role;
            lock (mLock)
            {
                int n = 0;
                while (!TileFreeForCity(province.CenterX + n % 8 * CITY_SPACING, province.CenterY + n / 8 * CITY_SPACING, null))
                    n++;
                province.Cities.Add(role);
                role.Province = province;
                role.MainCityX = province.CenterX + n % 8 * CITY_SPACING;
                role.MainCityY = province.CenterY + n / 8 * CITY_SPACING;
                VarStore city = VarStore.CreateVarStore();
                city.AddString(role.Ident + "_city");
                city.AddWideStr(role.Name);
                city.AddInt(role.MainCityX);
                city.AddInt(role.MainCityY);
                city.AddInt(1);
                city.AddInt(1);
                city.AddInt64(0);
                AddRow(role, RecordNameDefine.RECORDNAME_CITY, city);
            }
            MainCityPlaced(session);
            ArmiesHome(role);
            SetRoleProp(role, "MainCityUID", VAR_TYPE.VAR_TYPE_STRING, role.Ident + "_city");
            SetRoleProp(role, "LostCityReason", VAR_TYPE.VAR_TYPE_INT, (int)RolePropertyManager.LostCityReasonType.None);
            SetRoleProp(role, "IsMainCityExist", VAR_TYPE.VAR_TYPE_INT, 1);
        }
    }
}
