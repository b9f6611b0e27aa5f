// Stand-in for the game's server: a new role's start region and main city (custom message 556,
// answered on 1004).
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Net;

namespace GameServerStandIn
{
    /// <summary>
    /// A province a role may start in: its id (region * 1000 + number), its show state on the
    /// create-role map (2 open and settled, 1 open) and the main cities placed in it.
    /// </summary>
    public class ServerProvince
    {
        public int Id;
        public int State;
        public int Capacity;
        public int CenterX;
        public int CenterY;
        public readonly List<ServerRole> Cities = new List<ServerRole>();
    }

    public partial class ServerWorld
    {
        // Sub-messages of 556 and of its answer 1004 (CreatPowerPanelService.CS_CreateRole, SC_CreateRole).
        private const int BORN_REQUEST_REGION_INFO = 0;
        private const int BORN_SET_AREA = 1;
        private const int BORN_SET_RANDOM = 3;
        private const int BORN_ROLE_WITHOUT_AREA = 2;
        // Results of a born request (CreatPowerPanelService.ChooseProvinceResult).
        public const int BORN_SUCCESS = 1;
        public const int BORN_FAILED_PROVINCE = 2;
        public const int BORN_FAILED_CROWDED = 3;
        public const int BORN_FAILED_LOGIN = 4;

        private const int CITY_COLS = 7;

        /// <summary>
        /// The provinces open to new roles: three in each of the four regions, each with room for
        /// 50 main cities.
        /// </summary>
        public readonly List<ServerProvince> Provinces = MakeProvinces();

        private static List<ServerProvince> MakeProvinces()
        {
            List<ServerProvince> provinces = new List<ServerProvince>();
            for (int region = 1; region <= 4; region++)
            {
                for (int n = 1; n <= 3; n++)
                {
                    provinces.Add(new ServerProvince { Id = region * 1000 + n, State = n == 1 ? 2 : 1, Capacity = 50, CenterX = region * 200 + n * 40, CenterY = region * 150 + n * 30 });
                }
            }
            return provinces;
        }

        public ServerProvince FindProvince(int id)
        {
            return Provinces.Find(p => p.Id == id);
        }

        /// <summary>
        /// A role that has not chosen its start region is told so once its client is ready
        /// (1004, 2), which turns the create panel to the province map.
        /// </summary>
        private void ClientReady(GameSession session)
        {
            IVar flag;
            if (session.Role != null && session.Role.Props.TryGetValue("FirstLoginFlag", out flag) && flag.GetInt() == 1)
            {
                VarStore args = VarStore.CreateVarStore();
                args.AddInt(BORN_ROLE_WITHOUT_AREA);
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CREATE_ROLE, args);
            }
        }

        /// <summary>
        /// 556: 0 asks for the provinces' states (1004: 0, count, id and state each); 1 with a
        /// province id, or 3 for any open province, places the role's main city there (1004: 1,
        /// result).
        /// </summary>
        private void OnCreateRoleArea(GameSession session, VarStore args)
        {
            VarStore answer = VarStore.CreateVarStore();
            switch (args.GetInt(0))
            {
                case BORN_REQUEST_REGION_INFO:
                    answer.AddInt(BORN_REQUEST_REGION_INFO);
                    answer.AddInt(Provinces.Count);
                    foreach (ServerProvince province in Provinces)
                    {
                        answer.AddInt(province.Id);
                        answer.AddInt(province.State);
                    }
                    break;
                case BORN_SET_AREA:
                case BORN_SET_RANDOM:
                    ServerProvince chosen = args.GetInt(0) == BORN_SET_AREA ? FindProvince(args.GetInt(1)) : Provinces.Find(p => p.Cities.Count < p.Capacity);
                    answer.AddInt(BORN_SET_AREA);
                    answer.AddInt(PlaceMainCity(session, chosen));
                    break;
                default:
                    System.Console.WriteLine("GameServer: create role sub-message " + args.GetInt(0) + " not served");
                    return;
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CREATE_ROLE, answer);
        }

        // The role's main city has its first tile (Regions.cs: the fog lifts over its province).
        partial void MainCityPlaced(GameSession session);

        private int PlaceMainCity(GameSession session, ServerProvince province)
        {
            ServerRole role = session.Role;
            if (role.Props["FirstLoginFlag"].GetInt() == 0)
                return BORN_FAILED_LOGIN;
            if (province == null)
                return BORN_FAILED_PROVINCE;
            if (province.Cities.Count >= province.Capacity)
                return BORN_FAILED_CROWDED;

            province.Cities.Add(role);
            role.Province = province;
            role.MainCityX = province.CenterX + province.Cities.Count % 8 * 3;
            role.MainCityY = province.CenterY + province.Cities.Count / 8 * 3;
            VarStore city = VarStore.CreateVarStore();
            city.AddString(role.Ident + "_city");
            city.AddWideStr(role.Name);
            city.AddInt(role.MainCityX);
            city.AddInt(role.MainCityY);
            city.AddInt(1);
            city.AddInt(1);
            city.AddInt64(0);
            AddRow(session, RecordNameDefine.RECORDNAME_CITY, city);
            MainCityPlaced(session);
            ChangeProp(session, "MainCityUID", VAR_TYPE.VAR_TYPE_STRING, role.Ident + "_city");
            ChangeProp(session, "BornRegion", VAR_TYPE.VAR_TYPE_INT, province.Id);
            ChangeProp(session, "BornSuperRegion", VAR_TYPE.VAR_TYPE_INT, province.Id / 1000);
            ChangeProp(session, "IsMainCityExist", VAR_TYPE.VAR_TYPE_INT, 1);
            ChangeProp(session, "FirstLoginFlag", VAR_TYPE.VAR_TYPE_INT, 0);
            ArmiesHome(role);
            return BORN_SUCCESS;
        }
    }
}
