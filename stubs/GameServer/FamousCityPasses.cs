// Stand-in for the game's server: the passage an alliance holds through the famous cities it
// holds (see Program.cs). The provinces beside a famous city's area are open to the marches of its
// holder's members; the client asks for them (124, 2) and is told of each change (225: 2 the
// provinces open to the role, 3 those opened, 4 those closed).
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        private const int GUILD_PASS_INFO = (int)MarchingRecordService.SC_SUB_MSG.SC_MSG_GUILD_PASS_INFO;
        private const int GUILD_ADD_PASS = (int)MarchingRecordService.SC_SUB_MSG.SC_MSG_GUILD_ADD_PASS;
        private const int GUILD_DEL_PASS = (int)MarchingRecordService.SC_SUB_MSG.SC_MSG_GUILD_DEL_PASS;

        /// <summary>The query of the passes, ahead of the rest of the march message (registered before this).</summary>
        private void ServeFamousCityPasses()
        {
            System.Action<GameSession, VarStore> march = mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_MARCH];
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_MARCH] = (session, args) =>
            {
                if (args.GetInt(0) == (int)MarchingRecordService.CS_SUB_MSG.CS_MSG_GUILD_PASS_INFO)
                    SendPasses(session.Role, GUILD_PASS_INFO, FamousPasses(PropString(session.Role, "GuildName")));
                else
                    march(session, args);
            };
        }

        /// <summary>The provinces beside the famous cities the alliance holds (none for no alliance).</summary>
        private List<int> FamousPasses(string alliance)
        {
            List<int> provinces = new List<int>();
            foreach (FamousCity city in FamousCities)
            {
                if (alliance.Length == 0 || city.Holder != alliance)
                    continue;
                foreach (int province in city.Neighbours)
                    if (!provinces.Contains(province))
                        provinces.Add(province);
            }
            return provinces;
        }

        /// <summary>225 with the sub-message and the provinces, to each client of the role.</summary>
        private void SendPasses(ServerRole role, int sub, List<int> provinces)
        {
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(sub);
            answer.AddInt(provinces.Count);
            foreach (int province in provinces)
                answer.AddInt(province);
            foreach (GameSession session in SessionsOf(role))
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_MARCH, answer);
        }

        /// <summary>
        /// The city has passed from the alliance before to its holder now: the members of the one
        /// before are told the provinces it no longer opens to them, those of the holder the
        /// provinces it opens.
        /// </summary>
        private void PassesChanged(FamousCity city, string before)
        {
            if (before == city.Holder)
                return;
            ServerAlliance lost = before.Length > 0 ? FindAlliance(before) : null;
            if (lost != null)
            {
                List<int> closed = new List<int>(city.Neighbours);
                closed.RemoveAll(FamousPasses(before).Contains);
                foreach (ServerRole member in lost.Members)
                    SendPasses(member, GUILD_DEL_PASS, closed);
            }
            ServerAlliance taken = city.Holder.Length > 0 ? FindAlliance(city.Holder) : null;
            if (taken != null)
                foreach (ServerRole member in taken.Members)
                    SendPasses(member, GUILD_ADD_PASS, new List<int>(city.Neighbours));
        }

        /// <summary>The role is told the passes of the alliance as opened to it (joining) or closed (leaving).</summary>
        private void SendMemberPasses(ServerRole role, int sub, string alliance)
        {
            List<int> provinces = FamousPasses(alliance);
            if (provinces.Count > 0)
                SendPasses(role, sub, provinces);
        }
    }
}
