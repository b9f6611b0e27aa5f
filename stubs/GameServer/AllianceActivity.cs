// Stand-in for the game's server: the alliance activities that the world runs and the figures of
// an alliance that the activity panel weighs.
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // The role's table of the activities running (AllianceActivityRecord): the activity, when
        // it ends, 1 while the role has not looked at it.
        public const string DYNAMIC_ACTIVITY_REC = RecordNameDefine.DYNAMICACTIVITYREC;
        // 301's request of the alliance's figures (AllianceActivityPanelService), and 401's answer.
        private const int GUILD_ACTIVITY_FIGURES = 57;
        private const int GUILD_ACTIVITY_FIGURES_RESULT = 72;
        // 118's sub-command of a look at one activity.
        private const int ACTIVITY_LOOK = 1;

        /// <summary>
        /// The alliance activities this world runs, by the id of Config/ExtendsXml's
        /// AllianceActivityMain, with when each ends: the first, a week from the world's start.
        /// </summary>
        public readonly Dictionary<int, long> AllianceActivities = new Dictionary<int, long>
        {
            { 1, Now() + 7 * 24 * 3600 },
        };

        /// <summary>Each activity running that the role's table lacks comes in unseen.</summary>
        partial void AllianceActivityEntering(ServerRole role)
        {
            ServerTable table = Table(role, DYNAMIC_ACTIVITY_REC, 3);
            foreach (KeyValuePair<int, long> activity in AllianceActivities)
            {
                if (table.Rows.Exists(r => r.GetInt(0) == activity.Key))
                    continue;
                VarStore row = VarStore.CreateVarStore();
                row.AddInt(activity.Key);
                row.AddInt64(activity.Value);
                row.AddInt(1);
                table.Rows.Add(row);
            }
        }

        /// <summary>118, 1 (activity): the role has looked at the activity, which is no longer new to it.</summary>
        private void LookAtActivity(GameSession session, int id)
        {
            ServerRole role = session.Role;
            ServerTable table = Table(role, DYNAMIC_ACTIVITY_REC, 3);
            int row = table.Rows.FindIndex(r => r.GetInt(0) == id);
            if (row >= 0 && table.Rows[row].GetInt(2) == 1)
                SetCell(role, DYNAMIC_ACTIVITY_REC, row, 2, VAR_TYPE.VAR_TYPE_INT, 0);
        }

        /// <summary>
        /// 301, 57: the alliance's figures (401, 72): its nation rank, the super region of the
        /// role's start, its rank again as the level shown, the exploit its members have won, its gold mines, the alliance
        /// that holds the world's wonder, then the world's cities held (none here).
        /// </summary>
        private bool OnAllianceActivity(GameSession session, ServerAlliance own, VarStore args)
        {
            if (args.GetInt(0) != GUILD_ACTIVITY_FIGURES)
                return false;
            if (own == null)
                return true;
            long exploit = 0;
            foreach (ServerRole member in own.Members)
            {
                IVar value;
                if (member.Props.TryGetValue("ExploitTotal", out value))
                    exploit += value.GetInt64();
            }
            VarStore answer = Answer(GUILD_ACTIVITY_FIGURES_RESULT);
            answer.AddInt(own.State);
            answer.AddInt(PropInt(session.Role, "BornSuperRegion"));
            answer.AddInt(own.State);
            answer.AddInt64(exploit);
            answer.AddInt(0);
            answer.AddWideStr(string.Empty);
            answer.AddInt(0);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
            return true;
        }
    }
}
