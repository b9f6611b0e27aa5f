namespace Civilization.GameLogic.Chat
{
    public enum ChatTypeData
    {
        CHATROOMTYPE_INVALID = 0,

         
        /// <summary>
        /// The implicit members run from WORLD at 1 to NATION at 11. Inserting one shifts every
        /// later value.
        /// </summary>
        CHATROOMTYPE_WORLD,	//世界聊天

        CHATROOMTYPE_GROUP,	//土豪区域聊天

        CHATROOMTYPE_GUILD,	//公会聊天

        CHATROOMTYPE_REGION,	//战区聊天

        CHATROOMTYPE_NEWWORLD,	//跨服世界聊天

        CHATROOMTYPE_ANCIENT,	//远古聊天

        CHATROOMTYPE_TEAM,		//队伍聊天

        CHATROOMTYPE_NEAR,		//附近聊天

        CHATROOMTYPE_GM,		//GM聊天，数据废弃

        CHATROOMTYPE_PRESENT,	//即时聊天

        CHATROOMTYPE_NATION,	//国家聊天

        /// <summary>
        /// Values 12 to 23 are unused before the explicit whisper values.
        /// </summary>
        CHATROOMTYPE_WHISPER_SHOWBACK = 24,   //私聊，接收消息

        CHATROOMTYPE_WHISPER = 25,//私聊，发送消息

        CHATROOMTYPE_SYSTEM = 26,	//系统聊天

        CHATROOMTYPE_MAX = 31,	//留一个最大值,一个字节

        /// <summary>
        /// This group range of 40 to 60 lies above CHATROOMTYPE_MAX (31).
        /// </summary>
        CHATROOMTYPE_NEW_GROUP_BEGIN = 40, //分组的开始
        CHATROOMTYPE_GROUP_BASE = CHATROOMTYPE_NEW_GROUP_BEGIN,
        CHATROOMTYPE_NEW_GROUP_END = 60, //分组的结束
    }
}
