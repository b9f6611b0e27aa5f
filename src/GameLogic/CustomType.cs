using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Custom messages and sub-types under the names the buff system and the treasure panel use.
    /// </summary>
    public static class CustomType
    {
        public const int CT_BUFFSYN = ServerMsgDefine.SERVER_CUSTOMMSG_BUFFER;
        /// <summary>
        /// Army information query, answered on the army message.
        /// </summary>
        public const int e_Custom_City_Hero_Query = ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT;
        /// <summary>
        /// Bookmarks are kept through the region message; 3 is the delete sub-type the bookmark
        /// list sends too.
        /// </summary>
        public const int e_Custom_Collect_Index = ClientMsgDefine.CLIENT_CUSTOMMSG_REGION;
        public const int e_Custom_Collect_Pos_Del = 3;
    }
}
