using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Replies of the gate under the names the alliance notice service uses: the friends reply,
    /// which also brings the alliance notices.
    /// </summary>
    public static class S2CGateMsg
    {
        public const int S2C_FRIEND = ServerMsgDefine.SERVER_CUSTOMMSG_FRIEND;
    }

    /// <summary>
    /// Sub-messages of the march request (NetCProtoType.CS_BATTLE) besides the march query (1)
    /// and the pass info (2): a march to a fort along its path.
    /// </summary>
    public enum C2SWarMsg
    {
        WC_START_MARCH = 3,
    }
}
