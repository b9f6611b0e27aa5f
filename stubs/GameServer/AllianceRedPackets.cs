// Stand-in for the game's server: an alliance's red packets (sub-commands 64 and 65 of custom
// message 301, answered on 401), see Alliance.cs.
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public class ServerRedPacket
    {
        public long Id;
        // When it was given (seconds since 1970).
        public long Time = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        public string Sender;
        public int Shares;
        public readonly List<ServerRole> Claimed = new List<ServerRole>();
    }

    public partial class ServerAlliance
    {
        public readonly List<ServerRedPacket> RedPackets = new List<ServerRedPacket>();
        // The paid orders that have given their packet.
        public readonly HashSet<string> PacketOrders = new HashSet<string>();
    }

    /// <summary>
    /// Each order a member has paid for gives its alliance a red packet of a few shares; each
    /// member claims one share of a packet once (what a share holds the client draws from the
    /// packet's own table).
    /// </summary>
    public partial class ServerWorld
    {
        private const int GUILD_PACKET_LIST = 64;
        private const int GUILD_PACKET_CLAIM = 65;
        private const int GUILD_PACKET_LIST_RESULT = 75;
        private const int GUILD_PACKET_CLAIM_RESULT = 76;
        public const int RED_PACKET_SHARES = 5;
        // The red point notice of the alliance's packets (HongBaoRedPoint).
        private const int RED_POINT_PACKETS = 8;
        private long mNextPacket = 1;

        private bool OnAllianceRedPackets(GameSession session, ServerAlliance own, VarStore args)
        {
            int sub = args.GetInt(0);
            if (sub != GUILD_PACKET_LIST && sub != GUILD_PACKET_CLAIM)
                return false;
            if (own == null)
            {
                if (sub == GUILD_PACKET_CLAIM)
                    SendPacketClaim(session, 0, args.GetString(1), 0, 0, 0);
                return true;
            }
            PacketsOfPaidOrders(own);
            if (sub == GUILD_PACKET_LIST)
            {
                VarStore answer = Answer(GUILD_PACKET_LIST_RESULT);
                answer.AddInt(own.RedPackets.Count);
                foreach (ServerRedPacket packet in own.RedPackets)
                {
                    answer.AddInt64(packet.Time);
                    answer.AddString(packet.Id.ToString());
                    answer.AddWideStr(packet.Sender);
                    answer.AddInt(0);
                    answer.AddInt(packet.Claimed.Count);
                    answer.AddInt(packet.Shares);
                    answer.AddInt(packet.Claimed.Contains(session.Role) ? 1 : 0);
                }
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
                return true;
            }
            string id = args.GetString(1);
            ServerRedPacket claimed = own.RedPackets.Find(p => p.Id.ToString() == id);
            bool ok = claimed != null && claimed.Claimed.Count < claimed.Shares && !claimed.Claimed.Contains(session.Role);
            if (ok)
            {
                claimed.Claimed.Add(session.Role);
                SendPacketPoint(own, session.Role);
            }
            if (claimed == null)
                SendPacketClaim(session, 0, id, 0, 0, 0);
            else
                SendPacketClaim(session, ok ? 1 : 0, id, claimed.Claimed.Count, claimed.Shares, claimed.Claimed.Contains(session.Role) ? 1 : 0);
            return true;
        }

        /// <summary>
        /// The order is paid (billing completes none here: only a test marks one): the payer's
        /// alliance gains its packet and its members hear of the packets they may claim.
        /// </summary>
        public void OrderPaid(ServerRole role, ServerOrder order)
        {
            lock (mLock)
            {
                order.Paid = true;
                if (!role.Orders.Contains(order))
                    role.Orders.Add(order);
                ServerAlliance alliance = AllianceOf(role);
                if (alliance != null)
                    PacketsOfPaidOrders(alliance);
            }
        }

        /// <summary>A packet for each order a member paid for that has given none yet.</summary>
        private void PacketsOfPaidOrders(ServerAlliance alliance)
        {
            bool added = false;
            foreach (ServerRole member in alliance.Members)
            {
                foreach (ServerOrder order in member.Orders)
                {
                    if (order.Paid && alliance.PacketOrders.Add(order.OrderId))
                    {
                        alliance.RedPackets.Add(new ServerRedPacket { Id = mNextPacket++, Sender = member.Name, Shares = RED_PACKET_SHARES });
                        added = true;
                    }
                }
            }
            if (added)
            {
                foreach (ServerRole member in alliance.Members)
                    SendPacketPoint(alliance, member);
            }
        }

        /// <summary>The HUD's red packet point (notice 8): whether the member has packets to claim, and how many.</summary>
        private void SendPacketPoint(ServerAlliance alliance, ServerRole member)
        {
            int open = alliance.RedPackets.FindAll(p => p.Claimed.Count < p.Shares && !p.Claimed.Contains(member)).Count;
            VarStore notice = VarStore.CreateVarStore();
            notice.AddInt(RED_POINT_PACKETS);
            notice.AddInt(open > 0 ? 1 : 0);
            notice.AddInt(open);
            foreach (GameSession session in SessionsOf(member))
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_NEW_NOTIFY, notice);
        }

        /// <summary>76: result, packet, shares claimed, shares, whether the role claimed one.</summary>
        private static void SendPacketClaim(GameSession session, int result, string id, int claimed, int shares, int mine)
        {
            VarStore answer = Answer(GUILD_PACKET_CLAIM_RESULT);
            answer.AddInt(result);
            answer.AddString(id ?? string.Empty);
            answer.AddInt(claimed);
            answer.AddInt(shares);
            answer.AddInt(mine);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
        }
    }
}
