using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Requests of the alliance activity service, as ClientMsgDefine numbers them. The alliance
    /// level rank request, which no define numbers, takes the first value.
    /// </summary>
    public enum SendProtoType
    {
        sendRankAllianceInLevel,
        sendHegemonyInfo = ClientMsgDefine.CLIENT_CUSTOMMSG_HEGEMONY,
        sendWonderRank = ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_WONDERWAR_RANK,
        /// <summary>
        /// The alliance message; the service asks for the activity info (sub message 57).
        /// </summary>
        sendJumpInfo = ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD,
        sendGuildProInt = ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_GUILD_PRO,
        sendActivityInfo = ClientMsgDefine.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY,
    }

    /// <summary>
    /// Replies the alliance activity service reads, as ServerMsgDefine numbers them.
    /// </summary>
    public enum RecvProtoType
    {
        recvHegemonySync000 = ServerMsgDefine.SERVER_CUSTOMMSG_HEGEMONY,
        recvTellWWGuildRank000 = ServerMsgDefine.SERVER_CUSTOMMSG_WONDERWAR_RANKINFO,
        recvSyncGuildInfo000 = ServerMsgDefine.SERVER_CUSTOMMSG_GUILD,
        recvTellGuildProInt000 = ServerMsgDefine.SERVER_CUSTOMMSG_GUILD_PRO,
    }
}
