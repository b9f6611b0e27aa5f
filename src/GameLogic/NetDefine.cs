using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Custom messages under the names the hero card and wild building services use, as
    /// ClientMsgDefine and ServerMsgDefine number them.
    /// </summary>
    public static class NetDefine
    {
        public enum CS_MSG_TYPE
        {
            CS_MSG_GENERAIL = ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE,
            CS_MSG_TALENT_TREE = ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_TREE,
        }

        public enum SC_MSG_TYPE
        {
            SC_MSG_GENERAIL_INFO = ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CULTIVATE,
            SC_MSG_TALENT_TREE_DATA = ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_TREE,
        }

        public enum SC_MAIN_MSG_ID
        {
            /// <summary>
            /// The world map message, which the world scene service also reads.
            /// </summary>
            SC_NEW_CUSTOM_START = ServerMsgDefine.SERVER_CUSTOMMSG_MAP,
        }
    }
}
