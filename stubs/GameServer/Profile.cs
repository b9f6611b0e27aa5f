// Stand-in for the game's server: the lord's own profile (its portrait and frame) and the main
// city's upgrade and name (see Program.cs).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using ClientNet;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // 557/1006's one sub-command: set the role's portrait.
        private const int SET_PHOTO = 1;
        // The system portraits a role may take (RoleHeadInfo rows of type 0).
        private static readonly int[] SystemPortraits = { 1, 2, 3, 4 };
        // 316's sub-command that puts a frame on the portrait.
        private const int FRAME_USE = 2;
        // The frames of Config/ExtendsXml/HeadFrame.xml and whether each is free to all
        // (ObtainType 0); the others only once the role's head_frame_rec holds them.
        private static readonly Dictionary<int, bool> HeadFrames = new Dictionary<int, bool> { { 1, true }, { 2, false } };

        // The main city's upgrades (Config/ExtendsXml/UpgradeCity.xml): from each level, the castle
        // level it needs, its seconds and its cost in crop and wood; the last level goes no further.
        private class CityUpgrade
        {
            public int CastleLevel;
            public int Seconds;
            public long Crop;
            public long Wood;
        }
        private static readonly Dictionary<int, CityUpgrade> CityUpgrades = new Dictionary<int, CityUpgrade>
        {
            { 1, new CityUpgrade { CastleLevel = 1, Seconds = 600, Crop = 1000, Wood = 1000 } },
            { 2, new CityUpgrade { CastleLevel = 3, Seconds = 1200, Crop = 2000, Wood = 2000 } },
        };
        private const int CASTLE_TYPE = 1;

        // 122's sub-commands: whether a city may be named, and its naming.
        private const int CITY_NAME_CAN_CHANGE = 0;
        private const int CITY_NAME_CHANGE = 1;

        // The level of each role's main city and the end of its upgrade (-1: none running).
        public class CityGrowth
        {
            public int Level = 1;
            public long UpgradeEnd = -1;
        }
        private readonly Dictionary<ServerRole, CityGrowth> mCityGrowth = new Dictionary<ServerRole, CityGrowth>();

        partial void ServeProfile()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_SET_PHOTO] = OnSetPhoto;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_HEAD_FRAME] = OnHeadFrame;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_CCG_ASK_INFO] = OnCityUpgradeInfo;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_CCG_UPLEVEL] = OnCityUpgrade;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_CANCEL_UPLEVEL] = OnCityUpgradeCancel;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_SUBCITY_NAME_CHANGE] = OnCityName;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_NOBILITY] = OnNobility;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_BUFFER] = OnQueryBuff;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_MEDAL] = OnMedal;
        }

        /// <summary>
        /// The frames the role holds (head_frame_rec: the frame's id), none at first, and its medals.
        /// </summary>
        partial void ProfileEntering(ServerRole role)
        {
            if (!role.Tables.ContainsKey(RecordNameDefine.RECORDNAME_HEADFRAME))
                role.Tables[RecordNameDefine.RECORDNAME_HEADFRAME] = new ServerTable { Cols = 1 };
            CollectionsEntering(role);
        }

        /// <summary>
        /// 316: 2, a frame's id: a frame free to all or one the role holds becomes its
        /// HeadFrameID; others change nothing.
        /// </summary>
        private void OnHeadFrame(GameSession session, VarStore args)
        {
            if (args.GetInt(0) != FRAME_USE)
            {
                Console.WriteLine("GameServer: head frame " + args.GetInt(0) + " not served");
                return;
            }
            int frame = args.GetInt(1);
            bool free;
            if (!HeadFrames.TryGetValue(frame, out free))
                return;
            bool held = session.Role.Tables[RecordNameDefine.RECORDNAME_HEADFRAME].Rows.Exists(r => r.GetInt(0) == frame);
            if (free || held)
                ChangeProp(session, "HeadFrameID", VAR_TYPE.VAR_TYPE_INT, frame);
        }

        /// <summary>
        /// 557: 1, the portrait's id. A system portrait becomes the role's PhotoID; the answer
        /// (1006: 1, result) says 1 when it did, 0 when the id is none of them.
        /// </summary>
        private void OnSetPhoto(GameSession session, VarStore args)
        {
            if (args.GetInt(0) != SET_PHOTO)
            {
                Console.WriteLine("GameServer: set photo " + args.GetInt(0) + " not served");
                return;
            }
            int head = args.GetInt(1);
            bool known = Array.IndexOf(SystemPortraits, head) >= 0;
            if (known)
                ChangeProp(session, "PhotoID", VAR_TYPE.VAR_TYPE_INT, head);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(SET_PHOTO);
            answer.AddInt(known ? 1 : 0);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_SET_PHOTO, answer);
        }

        /// <summary>
        /// The growth of the role's main city, an upgrade whose time is up counted in.
        /// </summary>
        public CityGrowth GrowthOf(ServerRole role)
        {
            CityGrowth growth;
            if (!mCityGrowth.TryGetValue(role, out growth))
            {
                growth = new CityGrowth();
                mCityGrowth[role] = growth;
            }
            if (growth.UpgradeEnd >= 0 && growth.UpgradeEnd <= Now())
            {
                growth.Level++;
                growth.UpgradeEnd = -1;
            }
            return growth;
        }

        private bool IsMainCity(GameSession session, string uid)
        {
            ServerCity city = CityOf(session.Role);
            return city != null && city.Uid == uid;
        }

        /// <summary>
        /// 703: the city's uid. Answers 1010: the uid, the city's level, its castle's level and the
        /// end of its upgrade (-1: none).
        /// </summary>
        private void OnCityUpgradeInfo(GameSession session, VarStore args)
        {
            string uid = args.GetString(0);
            if (!IsMainCity(session, uid))
            {
                SendError(session, ERROR_CITY_NOT_FOUND);
                return;
            }
            CityGrowth growth = GrowthOf(session.Role);
            ServerBuilding castle = CityOf(session.Role).Buildings.Find(b => b.Type == CASTLE_TYPE);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddString(uid);
            answer.AddInt(growth.Level);
            answer.AddInt(castle == null ? 0 : castle.Level);
            answer.AddInt64(growth.UpgradeEnd);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CCG_CITYINFO, answer);
        }

        /// <summary>
        /// 701: the city's uid. With no upgrade running, a level below the last, the castle at the
        /// level it needs and the crop and wood it costs, these are spent and the upgrade runs;
        /// answered by 1011: the uid, the upgrade's end.
        /// </summary>
        private void OnCityUpgrade(GameSession session, VarStore args)
        {
            string uid = args.GetString(0);
            if (!IsMainCity(session, uid))
            {
                SendError(session, ERROR_CITY_NOT_FOUND);
                return;
            }
            CityGrowth growth = GrowthOf(session.Role);
            CityUpgrade next;
            if (growth.UpgradeEnd >= 0 || !CityUpgrades.TryGetValue(growth.Level, out next))
            {
                SendError(session, ERROR_BUILD_BUSY);
                return;
            }
            ServerBuilding castle = CityOf(session.Role).Buildings.Find(b => b.Type == CASTLE_TYPE);
            long crop = ResourceOf(session.Role, 1);
            long wood = ResourceOf(session.Role, 2);
            if (castle == null || castle.Level < next.CastleLevel || crop < next.Crop || wood < next.Wood)
            {
                SendError(session, ERROR_RESOURCE_LACK);
                return;
            }
            SetResource(session, 1, crop - next.Crop);
            SetResource(session, 2, wood - next.Wood);
            growth.UpgradeEnd = Now() + next.Seconds;
            VarStore answer = VarStore.CreateVarStore();
            answer.AddString(uid);
            answer.AddInt64(growth.UpgradeEnd);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CCG_UPLEVEL_REC, answer);
        }

        /// <summary>
        /// 702: the city's uid. A running upgrade stops and its cost comes back; answered by 1012:
        /// the uid.
        /// </summary>
        private void OnCityUpgradeCancel(GameSession session, VarStore args)
        {
            string uid = args.GetString(0);
            if (!IsMainCity(session, uid))
            {
                SendError(session, ERROR_CITY_NOT_FOUND);
                return;
            }
            CityGrowth growth = GrowthOf(session.Role);
            if (growth.UpgradeEnd < 0)
            {
                SendError(session, ERROR_BUILD_NOT_RUNNING);
                return;
            }
            CityUpgrade running = CityUpgrades[growth.Level];
            SetResource(session, 1, ResourceOf(session.Role, 1) + running.Crop);
            SetResource(session, 2, ResourceOf(session.Role, 2) + running.Wood);
            growth.UpgradeEnd = -1;
            VarStore answer = VarStore.CreateVarStore();
            answer.AddString(uid);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CCG_CANCEL_UPLEVEL, answer);
        }

        /// <summary>
        /// 122: 0, a city's uid: answered 217 (0, then 0 when the city is the role's, which opens
        /// the rename panel, or 1).
        /// </summary>
        private void CityMayBeNamed(GameSession session, string uid)
        {
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(CITY_NAME_CAN_CHANGE);
            answer.AddInt(FindRow(session.Role, RecordNameDefine.RECORDNAME_CITY, uid) >= 0 ? 0 : 1);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_SUBCITY_NAME_CHANGE, answer);
        }

        /// <summary>
        /// 122: 1, a city's uid, its new name. A city of the role's city_rec takes a name no other
        /// city of the world bears (column 1 of its row, told to the client as one cell).
        /// </summary>
        private void OnCityName(GameSession session, VarStore args)
        {
            if (args.GetInt(0) == CITY_NAME_CAN_CHANGE)
            {
                CityMayBeNamed(session, args.GetString(1));
                return;
            }
            if (args.GetInt(0) != CITY_NAME_CHANGE)
            {
                Console.WriteLine("GameServer: city name " + args.GetInt(0) + " not served");
                return;
            }
            string uid = args.GetString(1);
            string name = (args.GetWideStr(2) ?? string.Empty).Trim();
            ServerTable cities = session.Role.Tables[RecordNameDefine.RECORDNAME_CITY];
            int row = cities.Rows.FindIndex(r => r.GetString(0) == uid);
            if (row < 0 || name.Length == 0)
                return;
            foreach (ServerAccount account in mAccounts.Values)
            {
                foreach (ServerRole other in account.Roles)
                {
                    ServerTable table;
                    if (other.Tables.TryGetValue(RecordNameDefine.RECORDNAME_CITY, out table) && table.Rows.Exists(r => r.GetWideStr(1) == name))
                    {
                        SendError(session, ERROR_ROLE_NAME_USED);
                        return;
                    }
                }
            }
            VarStore old = cities.Rows[row];
            VarStore renamed = VarStore.CreateVarStore();
            for (int c = 0; c < old.GetCount(); c++)
            {
                if (c == 1)
                    renamed.AddWideStr(name);
                else
                    renamed.AddVar(old.GetVar(c));
            }
            cities.Rows[row] = renamed;
            VarStore cell = VarStore.CreateVarStore();
            cell.AddUniqueID(session.Role.Ident);
            cell.AddString(RecordNameDefine.RECORDNAME_CITY);
            cell.AddInt(1);
            cell.AddInt(row);
            cell.AddInt(1);
            cell.AddWideStr(name);
            session.Send(NetEventCode.on_record_grid, cell);
        }
    }
}
