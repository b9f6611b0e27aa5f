// Stand-in for the game's server: the role's marches on the world map (see Program.cs). A march
// goes out along the path its client found, arrives, does what it was sent for and comes back.
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;

namespace GameServerStandIn
{
    /// <summary>
    /// A march: its army, its path with the time it passes each point, and where it goes.
    /// </summary>
    public class ServerMarch
    {
        public string Uid;
        public ServerRole Owner;
        public ServerViewObj Army;
        public int Type;
        public int Sub;
        public List<int[]> Path = new List<int[]>();
        public List<long> Times = new List<long>();
        public int Soldiers;
        // A transport's resource kind, amount pairs.
        public List<long> Cargo = new List<long>();

        public int[] From { get { return Path[0]; } }

        public int[] To { get { return Path[Path.Count - 1]; } }

        public long End { get { return Times[Times.Count - 1]; } }
    }

    public partial class ServerWorld
    {
        public const int ERROR_ARMY_BUSY = 4101;
        public const int ERROR_MARCH_PATH = 4102;

        // The seconds a march takes for a tile at speed MARCH_SPEED (UIUtilTools' Grid_Len).
        public const int MARCH_GRID_LEN = 304;
        // An army's speed: one tile a second.
        public const float MARCH_SPEED = 304f;
        // march_rec and other_march_rec: the columns of MarchInfo.SetData.
        private const int MARCH_COLS = 24;
        // MarchInfo.Relation, SubMarchState and ARMY_DYNAMIC_STATUS.
        private const int RELATION_SELF = 0;
        private const int RELATION_ALERT_ENEMY = 5;
        public const int MARCH_SUB_OUT = 0;
        public const int MARCH_SUB_RETURN = 2;
        public const int ARMY_IDLE = 0;
        public const int ARMY_MARCHING = 1;
        public const int ARMY_RETURNING = 2;
        // 124's and 225's sub-message: a march's path and times.
        private const int MARCH_QUERY = 1;

        private readonly List<ServerMarch> mMarches = new List<ServerMarch>();
        private readonly HashSet<System.Threading.Timer> mMarchTimers = new HashSet<System.Threading.Timer>();
        private int mNextMarch = 1;

        partial void ServeMarch()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_MARCH] = OnQueryMarch;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_TRANSPORT] = OnTransport;
            ServeBattle();
        }

        /// <summary>
        /// The role's marches (march_rec), the marches of others on its tiles (other_march_rec) and
        /// its armies standing on tiles (army_pos_rec).
        /// </summary>
        partial void MarchEntering(ServerRole role)
        {
            foreach (string name in new[] { RecordNameDefine.RECORDNAME_MARCH, RecordNameDefine.RECORDNAME_OTHER_MARCH })
            {
                if (!role.Tables.ContainsKey(name))
                    role.Tables[name] = new ServerTable { Cols = MARCH_COLS };
            }
            ArmyPosTable(role);
        }

        /// <summary>The marches out now, of every role.</summary>
        public List<ServerMarch> Marches
        {
            get { lock (mLock) { return new List<ServerMarch>(mMarches); } }
        }

        /// <summary>
        /// 101 (3): the army, the march type, the auto-recruit flag, the count of path values and
        /// the path's x, y pairs from the army's home to the target. An army of the role, formed
        /// and at home, marches along it at its speed.
        /// </summary>
        private void OnMarch(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            ServerViewObj army = ArmiesOf(role).Find(args.GetString(1));
            if (army == null || army.GetString("ChiefUID").Length == 0)
            {
                SendError(session, ERROR_ARMY_NOT_FOUND);
                return;
            }
            // A retreat (the war panel's: the return purpose, where the army stands, its home)
            // brings an army standing out home (AllianceWar.cs).
            if (args.GetInt(2) == (int)MarchType.PURPOSE_TYPE_RETURN && Standing(role, army))
            {
                SendHome(role, army, army.GetInt("CurPosX"), army.GetInt("CurPosZ"));
                return;
            }
            if (TradeMarch(session, army, args))
            {
                RecruitMarched(session, args);
                return;
            }
            if (army.GetInt("MoveStatus") != ARMY_IDLE)
            {
                SendError(session, ERROR_ARMY_BUSY);
                return;
            }
            List<int[]> path = new List<int[]>();
            int values = args.GetInt(4);
            for (int i = 0; i + 1 < values; i += 2)
                path.Add(new[] { args.GetInt(5 + i), args.GetInt(6 + i) });
            int[] home = { army.GetInt("ReturnX"), army.GetInt("ReturnZ") };
            if (path.Count == 0 || (path.Count == 1 && path[0][0] == home[0] && path[0][1] == home[1]))
            {
                SendError(session, ERROR_MARCH_PATH);
                return;
            }
            if (path[0][0] != home[0] || path[0][1] != home[1])
                path.Insert(0, home);

            ServerMarch march = new ServerMarch
            {
                Uid = role.Ident + "-march" + mNextMarch++,
                Owner = role,
                Army = army,
                Type = args.GetInt(2),
                Sub = MARCH_SUB_OUT,
                Path = path,
                Soldiers = army.GetInt("TotalCount"),
            };
            Go(march, ARMY_MARCHING);
            RecruitMarched(session, args);
        }

        /// <summary>
        /// A march sent with the auto-recruit flag (the confirmation's second button) is answered
        /// by 301 (15, 1: it went), on which the client closes its confirmation.
        /// </summary>
        private static void RecruitMarched(GameSession session, VarStore args)
        {
            if (args.GetInt(3) != 1)
                return;
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(ARMY_RECRUIT_MARCH);
            answer.AddInt(1);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, answer);
        }

        /// <summary>
        /// Sets the march's times along its path from now, keeps it, shows it in its owner's
        /// march_rec (and, marching on another role's city, in that role's other_march_rec) and
        /// its army moving; it arrives at the end of its path.
        /// </summary>
        private void Go(ServerMarch march, int armyStatus)
        {
            long time = Now();
            march.Times.Clear();
            march.Times.Add(time);
            for (int i = 1; i < march.Path.Count; i++)
            {
                double dx = march.Path[i][0] - march.Path[i - 1][0];
                double dy = march.Path[i][1] - march.Path[i - 1][1];
                time += (long)(Math.Sqrt(dx * dx + dy * dy) * MARCH_GRID_LEN / MARCH_SPEED);
                march.Times.Add(time);
            }
            mMarches.Add(march);
            AddRow(march.Owner, RecordNameDefine.RECORDNAME_MARCH, MarchRow(march, RELATION_SELF));
            WorldCity target = TargetCity(march);
            if (march.Sub == MARCH_SUB_OUT && target != null)
            {
                AddRow(target.Owner, RecordNameDefine.RECORDNAME_OTHER_MARCH, MarchRow(march, RELATION_ALERT_ENEMY));
                SetRoleInt(target.Owner, "AlertFlag", 1);
            }
            SetArmy(march.Owner, march.Army, "MoveStatus", armyStatus);
            At(march.End, () => Arrive(march));
        }

        /// <summary>A city of another role at the march's end, or null.</summary>
        private WorldCity TargetCity(ServerMarch march)
        {
            return WorldCities().Find(c => c.X == march.To[0] && c.Y == march.To[1] && c.Owner != march.Owner);
        }

        /// <summary>
        /// At its end an outgoing march fights the city of another role there (Battle.cs) or the
        /// barbarian camp there (Barbarians.cs), then turns home, or does what it was sent for on the tile (MarchArrival.cs); a transport
        /// hands its cargo over and turns home (MarchTransport.cs); a march home
        /// stands its army at home again.
        /// </summary>
        private void Arrive(ServerMarch march)
        {
            if (!mMarches.Contains(march))
                return;
            WorldCity target = TargetCity(march);
            Leave(march);
            if (march.Sub != MARCH_SUB_OUT)
            {
                SetArmy(march.Owner, march.Army, "CurPosX", march.Army.GetInt("ReturnX"));
                SetArmy(march.Owner, march.Army, "CurPosZ", march.Army.GetInt("ReturnZ"));
                SetArmy(march.Owner, march.Army, "MoveStatus", ARMY_IDLE);
            }
            else if (march.Type == (int)MarchType.PURPOSE_TYPE_ALLIANCETRANSPORT)
            {
                StoreInAllianceBuild(march);
                Return(march);
            }
            else if (target != null)
                Fight(march, target);
            else if (FindBarbarianCamp(march.To[0], march.To[1]) != null)
                FightCamp(march, FindBarbarianCamp(march.To[0], march.To[1]));
            else
                ArriveOnTile(march);
        }

        /// <summary>
        /// 101's orders to a march or to an army standing out: 16 (the march or army, 1, the
        /// target's x, y, the start's x, y) calls it home from where it is now; 6 (the march or
        /// army) brings it home at once.
        /// </summary>
        private bool MarchOrder(GameSession session, VarStore args)
        {
            int order = args.GetInt(0);
            if (order != WorldSceneService.CS_SUB_MSG_GROUP_ARMY_RECRUIT && order != WorldSceneService.CS_SUB_MSG_WITHDRAW_NOW)
                return false;
            string uid = args.GetString(1);
            ServerMarch march = mMarches.Find(m => m.Owner == session.Role && (m.Uid == uid || m.Army.GetString("UniqueID") == uid));
            ServerViewObj army = march != null ? march.Army : ArmiesOf(session.Role).Find(uid);
            if (army == null || (march == null && !Standing(session.Role, army)))
            {
                SendError(session, ERROR_ARMY_NOT_FOUND);
                return true;
            }
            if (order == WorldSceneService.CS_SUB_MSG_WITHDRAW_NOW)
            {
                if (march != null)
                    Leave(march);
                StandDown(session.Role, army);
                SetArmy(session.Role, army, "MoveStatus", ARMY_IDLE);
                return true;
            }
            if (march != null && march.Sub != MARCH_SUB_OUT)
                return true;
            int[] here = march != null ? Position(march) : new[] { army.GetInt("CurPosX"), army.GetInt("CurPosZ") };
            if (march != null)
                Leave(march);
            StandDown(session.Role, army);
            ServerMarch back = new ServerMarch
            {
                Uid = march != null ? march.Uid : session.Role.Ident + "-march" + mNextMarch++,
                Owner = session.Role,
                Army = army,
                Type = march != null ? march.Type : (int)MarchType.PURPOSE_TYPE_RETURN,
                Sub = MARCH_SUB_RETURN,
                Soldiers = army.GetInt("TotalCount"),
            };
            back.Path.Add(here);
            back.Path.Add(new[] { army.GetInt("ReturnX"), army.GetInt("ReturnZ") });
            Go(back, ARMY_RETURNING);
            return true;
        }

        /// <summary>The tile a march has reached now along its path.</summary>
        private static int[] Position(ServerMarch march)
        {
            long now = Now();
            for (int i = 1; i < march.Path.Count; i++)
            {
                if (now >= march.Times[i])
                    continue;
                double part = march.Times[i] == march.Times[i - 1] ? 1 : (double)(now - march.Times[i - 1]) / (march.Times[i] - march.Times[i - 1]);
                return new[] { (int)Math.Round(march.Path[i - 1][0] + part * (march.Path[i][0] - march.Path[i - 1][0])),
                    (int)Math.Round(march.Path[i - 1][1] + part * (march.Path[i][1] - march.Path[i - 1][1])) };
            }
            return march.To;
        }

        /// <summary>The march's army goes back along its path.</summary>
        private void Return(ServerMarch march)
        {
            ServerMarch back = new ServerMarch
            {
                Uid = march.Uid,
                Owner = march.Owner,
                Army = march.Army,
                Type = march.Type,
                Sub = MARCH_SUB_RETURN,
                Soldiers = march.Army.GetInt("TotalCount"),
            };
            back.Path.AddRange(march.Path);
            back.Path.Reverse();
            Go(back, ARMY_RETURNING);
        }

        /// <summary>Takes the march off the map and out of every table that shows it.</summary>
        private void Leave(ServerMarch march)
        {
            mMarches.Remove(march);
            foreach (ServerAccount account in mAccounts.Values)
            {
                foreach (ServerRole role in account.Roles)
                {
                    foreach (string name in new[] { RecordNameDefine.RECORDNAME_MARCH, RecordNameDefine.RECORDNAME_OTHER_MARCH })
                    {
                        ServerTable table;
                        if (!role.Tables.TryGetValue(name, out table))
                            continue;
                        int row = table.Rows.FindIndex(r => r.GetString(0) == march.Uid);
                        if (row < 0)
                            continue;
                        RemoveRow(role, name, row);
                        // The role's alert stands while an enemy march still comes at it.
                        if (name == RecordNameDefine.RECORDNAME_OTHER_MARCH && !table.Rows.Exists(r => r.GetInt(4) == RELATION_ALERT_ENEMY))
                            SetRoleInt(role, "AlertFlag", 0);
                    }
                }
            }
        }

        /// <summary>
        /// A row of MarchInfo: uid, player, name, alliance, relation, type, sub-state, start,
        /// end, times, speed, chief's config, city, soldiers, troop types, march and boat styles,
        /// path id, state on the tile.
        /// </summary>
        private VarStore MarchRow(ServerMarch march, int relation)
        {
            ServerViewObj chief = HeroesOf(march.Owner).FindHero(march.Army.GetString("ChiefUID"));
            VarStore row = VarStore.CreateVarStore();
            row.AddString(march.Uid);
            row.AddString(march.Owner.Ident.ToString());
            row.AddWideStr(march.Owner.Name);
            row.AddWideStr(PropString(march.Owner, "GuildName"));
            row.AddInt(relation);
            row.AddInt(march.Type);
            row.AddInt(march.Sub);
            row.AddInt(march.From[0]);
            row.AddInt(march.From[1]);
            row.AddInt(march.To[0]);
            row.AddInt(march.To[1]);
            row.AddInt64(march.Times[0]);
            row.AddInt64(march.End);
            row.AddInt((int)MARCH_SPEED);
            row.AddString(chief == null ? string.Empty : chief.GetString("Config"));
            row.AddString(march.Army.GetString("CityUID"));
            row.AddInt64(march.Soldiers);
            row.AddString(string.Empty);
            row.AddShort(0);
            row.AddInt(0);
            row.AddShort(0);
            row.AddInt(0);
            row.AddInt(0);
            row.AddInt(0);
            return row;
        }

        /// <summary>
        /// 124 (1): a march's uid and its player; answered by 225 (1, the uid, the count of points,
        /// then each point's x, y and the time the march passes it).
        /// </summary>
        private void OnQueryMarch(GameSession session, VarStore args)
        {
            if (args.GetInt(0) != MARCH_QUERY)
            {
                Console.WriteLine("GameServer: march query " + args.GetInt(0) + " not served");
                return;
            }
            ServerMarch march = mMarches.Find(m => m.Uid == args.GetString(1));
            if (march == null)
                return;
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(MARCH_QUERY);
            answer.AddString(march.Uid);
            answer.AddInt(march.Path.Count);
            for (int i = 0; i < march.Path.Count; i++)
            {
                answer.AddInt(march.Path[i][0]);
                answer.AddInt(march.Path[i][1]);
                answer.AddInt64(march.Times[i]);
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_MARCH, answer);
        }

        /// <summary>
        /// The role's armies at home stand in its main city and come back to it.
        /// </summary>
        private void ArmiesHome(ServerRole role)
        {
            foreach (ServerViewObj army in ArmiesOf(role).Armies)
            {
                if (army.GetInt("MoveStatus") != ARMY_IDLE)
                    continue;
                SetArmy(role, army, "ReturnX", role.MainCityX);
                SetArmy(role, army, "ReturnZ", role.MainCityY);
                SetArmy(role, army, "CurPosX", role.MainCityX);
                SetArmy(role, army, "CurPosZ", role.MainCityY);
            }
        }

        /// <summary>An int property of a role, told to each of its clients.</summary>
        private void SetRoleInt(ServerRole role, string name, int value)
        {
            role.SetProp(name, VAR_TYPE.VAR_TYPE_INT, value);
            foreach (GameSession session in SessionsOf(role))
            {
                VarStore args = VarStore.CreateVarStore();
                args.AddUniqueID(role.Ident);
                args.AddString(name);
                args.AddVar(role.Props[name]);
                session.Send(ClientNet.NetEventCode.on_object_property_change, args);
            }
        }

        /// <summary>An int property of an army, told to each client of its role.</summary>
        private void SetArmy(ServerRole role, ServerViewObj army, string name, int value)
        {
            army.SetProp(name, VAR_TYPE.VAR_TYPE_INT, value);
            foreach (GameSession session in SessionsOf(role))
                ChangeViewProp(session, DataViewNameDefine.VIEWPORT_ARMY, army, name, VAR_TYPE.VAR_TYPE_INT, value);
        }

        /// <summary>Runs the action under the world's lock at the given second.</summary>
        private void At(long second, Action action)
        {
            long delay = Math.Max(0, (second - Now()) * 1000 + 50);
            System.Threading.Timer timer = null;
            timer = new System.Threading.Timer(state =>
            {
                lock (mLock)
                {
                    mMarchTimers.Remove(timer);
                    try
                    {
                        action();
                    }
                    catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException || e is InvalidOperationException)
                    {
                        // A client has gone; it reads the world anew when it comes back.
                    }
                }
                timer.Dispose();
            });
            mMarchTimers.Add(timer);
            timer.Change(delay, System.Threading.Timeout.Infinite);
        }
    }
}
