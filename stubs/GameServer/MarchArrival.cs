// Stand-in for the game's server: what a march does where no city stands (see March.cs). It takes
// a free tile as its role's land and turns home, or stands on the tile, gathering, garrisoning or
// studying a singularity site, shown in its role's army_pos_rec until it is called home.
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // army_pos_rec: ArmyPosBase's columns and the stay's end (ArmyPos).
        private const int ARMY_POS_COLS = 13;

        /// <summary>
        /// A march's arrival on a tile with no city of another role: a gathering march stands
        /// there gathering, a garrison stands on guard, a study march studies the singularity site
        /// there (Treasure.cs), a trade march waits at its trade house (Bourse.cs); any other march
        /// stands fighting the armies of others there, or, with none,
        /// fights for a famous city there (FamousCities.cs), takes its role's small treasure there
        /// (DailyTreasures.cs), or else the tile as its role's land when no one holds it, and turns home.
        /// </summary>
        private void ArriveOnTile(ServerMarch march)
        {
            ArmyStateOnGrid state;
            int status;
            if (march.Type == (int)MarchType.PURPOSE_TYPE_COLLECT)
            {
                state = ArmyStateOnGrid.GRID_STATUS_COLLECT;
                status = (int)ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_COLLECT;
            }
            else if (march.Type == (int)MarchType.PURPOSE_TYPE_Defend)
            {
                state = ArmyStateOnGrid.GRID_STATUS_DEFEND;
                status = (int)ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_DEFEND;
            }
            else if (march.Type == (int)MarchType.PURPOSE_TYPE_STUDY_SINGULARTIY)
            {
                // A study march studies the site there (Treasure.cs), or turns home.
                if (!StudyArrival(march))
                {
                    Return(march);
                    return;
                }
                state = ArmyStateOnGrid.GRID_STATUS_SEC_SINGULARITY;
                status = (int)ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_SINGULARITY;
            }
            else if (HostileStanding(march.Owner, march.To[0], march.To[1]).Count > 0)
            {
                // Armies of others stand there: the army stands fighting them (AllianceWar.cs).
                state = ArmyStateOnGrid.GRID_STATUS_BATTLE;
                status = (int)ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_FIGHT;
            }
            else if (!TradeArrival(march, out state, out status))
            {
                if (AttackFamousCity(march))
                    return;
                if (!TakeSmallTreasure(march) && TileOwner(march.To[0], march.To[1]) == null)
                    OccupyTile(march.Owner, march.To[0], march.To[1]);
                Return(march);
                return;
            }
            ServerTable table = ArmyPosTable(march.Owner);
            VarStore row = VarStore.CreateVarStore();
            row.AddString(march.Army.GetString("UniqueID"));
            row.AddString(march.Owner.Ident.ToString());
            row.AddWideStr(march.Owner.Name);
            row.AddWideStr(PropString(march.Owner, "GuildName"));
            row.AddInt(march.To[0]);
            row.AddInt(march.To[1]);
            row.AddInt((int)state);
            row.AddInt64(Now());
            row.AddInt(0);
            row.AddInt(0);
            row.AddInt(0);
            row.AddInt(0);
            row.AddInt64(0);
            AddRow(march.Owner, RecordNameDefine.RECORDNAME_ARMY_POS, row);
            SetArmy(march.Owner, march.Army, "CurPosX", march.To[0]);
            SetArmy(march.Owner, march.Army, "CurPosZ", march.To[1]);
            SetArmy(march.Owner, march.Army, "MoveStatus", status);
        }

        private static ServerTable ArmyPosTable(ServerRole role)
        {
            ServerTable table;
            if (!role.Tables.TryGetValue(RecordNameDefine.RECORDNAME_ARMY_POS, out table))
                role.Tables[RecordNameDefine.RECORDNAME_ARMY_POS] = table = new ServerTable { Cols = ARMY_POS_COLS };
            return table;
        }

        /// <summary>The army stands out on a tile (a row of its role's army_pos_rec).</summary>
        private bool Standing(ServerRole role, ServerViewObj army)
        {
            return ArmyPosTable(role).Rows.Exists(r => r.GetString(0) == army.GetString("UniqueID"));
        }

        /// <summary>The army leaves the tile it stood on.</summary>
        private void StandDown(ServerRole role, ServerViewObj army)
        {
            int row = ArmyPosTable(role).Rows.FindIndex(r => r.GetString(0) == army.GetString("UniqueID"));
            if (row >= 0)
                RemoveRow(role, RecordNameDefine.RECORDNAME_ARMY_POS, row);
            StudyLeft(army);
        }

        /// <summary>The armies of the role standing out on tiles, by their army_pos_rec rows.</summary>
        public List<string> StandingArmies(ServerRole role)
        {
            lock (mLock)
            {
                return ArmyPosTable(role).Rows.ConvertAll(r => r.GetString(0));
            }
        }
    }
}
