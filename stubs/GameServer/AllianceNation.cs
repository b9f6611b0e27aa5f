// Stand-in for the game's server: an alliance founding a nation and promoting it (sub-commands of
// custom message 301, answered on 401), see Alliance.cs.
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerAlliance
    {
        // The alliance's state (GuildState: 1 an alliance, 2 to 6 the ranks of a nation) and its
        // nation's colour (a row of the NationColor table), -1 before it has one.
        public int State = 1;
        public int Colour = -1;
    }

    /// <summary>
    /// The leader of an alliance claims a colour no other nation holds, founds its nation on it
    /// (state 2) and promotes it one rank at a time up to the sixth; every member's GuildState says
    /// where the alliance stands.
    /// </summary>
    public partial class ServerWorld
    {
        private const int GUILD_NATION_COND = 46;
        private const int GUILD_NATION_FOUND = 47;
        private const int GUILD_NATION_PROMOTE_COND = 48;
        private const int GUILD_NATION_PROMOTE = 49;
        private const int GUILD_NATION_COLOUR = 51;
        private const int GUILD_NATION_USED_COLOURS = 52;

        private const int GUILD_NATION_COND_RESULT = 60;
        private const int GUILD_NATION_FOUND_RESULT = 61;
        private const int GUILD_NATION_PROMOTE_COND_RESULT = 62;
        private const int GUILD_NATION_PROMOTE_RESULT = 63;
        private const int GUILD_NATION_COLOUR_RESULT = 65;
        private const int GUILD_NATION_USED_COLOURS_RESULT = 66;

        // Conditions of founding (AllianceService.BuildNationCondition): the cities held, the
        // alliance's level, the leader asking, the era.
        private const int NATION_COND_CITY = 1;
        private const int NATION_COND_LEVEL = 2;
        private const int NATION_COND_HEADER = 3;
        private const int NATION_COND_ERA = 4;
        private const int NATION_STATE_FIRST = 2;
        private const int NATION_STATE_LAST = 6;
        // The rows of the NationColor table.
        private const int NATION_COLOURS = 8;

        private bool OnAllianceNation(GameSession session, ServerAlliance own, VarStore args)
        {
            ServerRole role = session.Role;
            int sub = args.GetInt(0);
            switch (sub)
            {
                case GUILD_NATION_USED_COLOURS:
                    {
                        List<ServerAlliance> nations = new List<ServerAlliance>(mAlliances.Values).FindAll(a => a.Colour >= 0);
                        VarStore answer = Answer(GUILD_NATION_USED_COLOURS_RESULT);
                        answer.AddInt(nations.Count);
                        foreach (ServerAlliance nation in nations)
                        {
                            answer.AddWideStr(nation.Name);
                            answer.AddInt(nation.Colour);
                        }
                        SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
                    }
                    return true;
                case GUILD_NATION_COLOUR:
                    {
                        int colour = args.GetInt(1);
                        bool ok = own != null && own.Leader == role && own.State < NATION_STATE_FIRST && colour >= 0 && colour < NATION_COLOURS
                            && !new List<ServerAlliance>(mAlliances.Values).Exists(a => a != own && a.Colour == colour);
                        if (ok)
                            own.Colour = colour;
                        VarStore answer = Answer(GUILD_NATION_COLOUR_RESULT);
                        answer.AddInt(ok ? 1 : 0);
                        answer.AddWideStr(own != null ? own.Name : string.Empty);
                        answer.AddInt(colour);
                        SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
                    }
                    return true;
                case GUILD_NATION_COND:
                    if (own != null)
                    {
                        VarStore answer = Answer(GUILD_NATION_COND_RESULT);
                        foreach (int[] condition in NationConditions(own, role))
                        {
                            answer.AddInt(condition[0]);
                            answer.AddInt(condition[1]);
                        }
                        SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
                    }
                    return true;
                case GUILD_NATION_FOUND:
                    {
                        // Every condition met and a colour claimed, the alliance becomes a nation.
                        bool ok = own != null && own.State < NATION_STATE_FIRST && own.Colour >= 0
                            && NationConditions(own, role).TrueForAll(c => c[1] == 1);
                        if (ok)
                            SetNationState(own, NATION_STATE_FIRST);
                        SendAllianceAnswer(session, GUILD_NATION_FOUND_RESULT, ok ? 1 : 0);
                    }
                    return true;
                case GUILD_NATION_PROMOTE_COND:
                    if (own != null)
                    {
                        // Cities, nations of each rank overcome, the rank limit, the era, cities of
                        // the level asked: none is asked of a nation here beyond its era.
                        VarStore answer = Answer(GUILD_NATION_PROMOTE_COND_RESULT);
                        answer.AddInt(0);
                        answer.AddInt(0);
                        for (int i = 0; i < 6; i++)
                            answer.AddString("0");
                        answer.AddInt(1);
                        answer.AddInt(1);
                        answer.AddInt(0);
                        SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
                    }
                    return true;
                case GUILD_NATION_PROMOTE:
                    {
                        // The leader of a nation asks for the rank above its own.
                        bool ok = own != null && own.Leader == role && own.State >= NATION_STATE_FIRST
                            && own.State < NATION_STATE_LAST && args.GetInt(1) == own.State + 1;
                        if (ok)
                            SetNationState(own, own.State + 1);
                        SendAllianceAnswer(session, GUILD_NATION_PROMOTE_RESULT, ok ? 1 : 0);
                    }
                    return true;
            }
            return false;
        }

        /// <summary>The founding's conditions for this role, each (condition, 1 when met).</summary>
        private static List<int[]> NationConditions(ServerAlliance alliance, ServerRole role)
        {
            return new List<int[]>
            {
                new[] { NATION_COND_CITY, 1 },
                new[] { NATION_COND_LEVEL, 1 },
                new[] { NATION_COND_HEADER, alliance.Leader == role ? 1 : 0 },
                new[] { NATION_COND_ERA, 1 },
            };
        }

        private void SetNationState(ServerAlliance alliance, int state)
        {
            alliance.State = state;
            foreach (ServerRole member in alliance.Members)
                SetRoleProp(member, "GuildState", VAR_TYPE.VAR_TYPE_INT, state);
        }
    }
}
