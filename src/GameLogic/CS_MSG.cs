using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Custom messages under the names the treasure panel and hero training use, as ClientMsgDefine
    /// and ServerMsgDefine number them.
    /// </summary>
    public enum CS_MSG
    {
        HERO = ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE,
        CS_MSG_ARMY = ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT,
        SC_MSG_ARMY = ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT,
        /// <summary>
        /// Bookmarks: action, index, x, y on the region message.
        /// </summary>
        CS_MSG_COLLECTION = ClientMsgDefine.CLIENT_CUSTOMMSG_REGION,
    }

    /// <summary>
    /// Server replies under the names hero training reads them by.
    /// </summary>
    public enum SC_MSG
    {
        HERO = ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CULTIVATE,
    }
}
