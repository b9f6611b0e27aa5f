/*
 * Server-to-client chat sub-message ids, and the two modes of a player UID lookup.
 */
namespace Civilization.GameLogic.Chat
{
    internal enum S2C_GameServer
    {
        SERVER_SUB_MSG_LOGIN_ROOM = 0,              // LoginChatServer返回
        SERVER_SUB_MSG_ENTER_ROOM = 1,              // JoinChatServerRoom返回
        SERVER_SUB_MSG_LEAVE_ROOM = 2,              // 离开房间
        SERVER_SUB_MSG_EXIT_GAME = 3,               // 离开游戏
        SERVER_SUB_MSG_PLAY_UID = 4,                // 房间内角色UID
        SERVER_SUB_MSG_SYSTEM = 5,                  // 系统消息
        SERVER_SUB_MSG_CAN_WORLD_CHAT = 6,          // 检测世界频道聊天人数返回
        SERVER_SUB_MSG_NOT_WORLD_CHAT = 7,          // 禁言通知
        SERVER_SUB_MSG_CONTINENT_CHAT_SUC = 8,      // 大洲频道聊天成功
        /// <summary>
        /// FILTER is 9 in this direction but 5 in the client-to-server enum, so ids from the two
        /// enums must not be mixed.
        /// </summary>
        SERVER_SUB_MSG_FILTER = 9 //聊天过滤 NetStruct.ServerRoomChatMsgFilter
    }

    internal enum PLAY_UID_TYPE
    {
        QUERYUID = 0,           //只查询UID是否正确
        QUERYUID_SEND_CHAT = 1, //查询UID并发送聊天消息
    }
}
