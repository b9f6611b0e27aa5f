// Stand-in for the game's server: battles on a tile where armies of other alliances stand (see
// MarchArrival.cs). An army that reaches such a tile stands there fighting; its role picks its
// opponent from the armies there (108/207), and the larger side wins, as in the server's other
// battles with no battle computer; the loser goes home.
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        private void ServeAllianceWar()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_BATTLE_QUEUE] = OnBattleQueue;
        }

        /// <summary>A standing army: its role and its army_pos_rec row.</summary>
        private class StandingArmy
        {
            public ServerRole Role;
            public VarStore Row;
        }

        /// <summary>The armies standing on the tile of roles that are not the role's, nor of its alliance.</summary>
        private List<StandingArmy> HostileStanding(ServerRole role, int x, int y)
        {
            string alliance = PropString(role, "GuildName");
            List<StandingArmy> found = new List<StandingArmy>();
            foreach (ServerAccount account in mAccounts.Values)
            {
                foreach (ServerRole other in account.Roles)
                {
                    ServerTable table;
                    if (other == role || (alliance.Length > 0 && PropString(other, "GuildName") == alliance)
                        || !other.Tables.TryGetValue(RecordNameDefine.RECORDNAME_ARMY_POS, out table))
                        continue;
                    foreach (VarStore row in table.Rows)
                    {
                        if (row.GetInt(4) == x && row.GetInt(5) == y)
                            found.Add(new StandingArmy { Role = other, Row = row });
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// 108: 0 (army) the opponents on the tile where the role's army stands fighting (207: 0,
        /// their count, each army's uid and its role's name); 1 (army, opponent) the battle with
        /// one of them.
        /// </summary>
        private void OnBattleQueue(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            ServerViewObj army = ArmiesOf(role).Find(args.GetString(1));
            VarStore own = army == null ? null : ArmyPosTable(role).Rows.Find(r => r.GetString(0) == army.GetString("UniqueID"));
            if (own == null || own.GetInt(6) != (int)ArmyStateOnGrid.GRID_STATUS_BATTLE)
                return;
            int x = own.GetInt(4), y = own.GetInt(5);
            List<StandingArmy> opponents = HostileStanding(role, x, y);
            if (args.GetInt(0) == (int)AllianceWarPanelService.CS_SUB_MSG.CS_SUB_MSG_RANDOM_TARGET)
            {
                VarStore answer = VarStore.CreateVarStore();
                answer.AddInt((int)AllianceWarPanelService.SC_SUB_MSG.SC_SUB_MSG_RANDOM_TARGET);
                answer.AddInt(opponents.Count);
                foreach (StandingArmy opponent in opponents)
                {
                    answer.AddString(opponent.Row.GetString(0));
                    answer.AddWideStr(opponent.Role.Name);
                }
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_BATTLE_QUEUE, answer);
                return;
            }
            if (args.GetInt(0) != (int)AllianceWarPanelService.CS_SUB_MSG.CS_SUB_MSG_CHALLENGE)
                return;
            StandingArmy enemy = opponents.Find(o => o.Row.GetString(0) == args.GetString(2));
            ServerViewObj enemyArmy = enemy == null ? null : ArmiesOf(enemy.Role).Find(enemy.Row.GetString(0));
            if (enemyArmy == null)
                return;
            int enemySoldiers = enemyArmy.GetInt("SoldierCountMax");
            AddBattleReport(role, army, enemy.Role.Name, enemySoldiers, x, y);
            if (army.GetInt("SoldierCountMax") > enemySoldiers)
            {
                SendHome(enemy.Role, enemyArmy, x, y);
                // The last opponent beaten, the tile is taken when no one holds it, and the army turns home.
                if (opponents.Count == 1)
                {
                    if (TileOwner(x, y) == null)
                        OccupyTile(role, x, y);
                    SendHome(role, army, x, y);
                }
            }
            else
            {
                SendHome(role, army, x, y);
            }
        }

        /// <summary>The army leaves the tile where it stood for home.</summary>
        private void SendHome(ServerRole role, ServerViewObj army, int x, int y)
        {
            StandDown(role, army);
            ServerMarch back = new ServerMarch
            {
                Uid = role.Ident + "-march" + mNextMarch++,
                Owner = role,
                Army = army,
                Type = (int)MarchType.PURPOSE_TYPE_RETURN,
                Sub = MARCH_SUB_RETURN,
                Soldiers = army.GetInt("TotalCount"),
            };
            back.Path.Add(new[] { x, y });
            back.Path.Add(new[] { army.GetInt("ReturnX"), army.GetInt("ReturnZ") });
            Go(back, ARMY_RETURNING);
        }
    }
}
