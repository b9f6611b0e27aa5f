/*
 * Client-to-chat-server sub-message ids; the trailing comments name the payload structure each one
 * uses.
 */
namespace Civilization.GameLogic.Chat
{
    internal enum C2S_GameServer
    {
        CLIENT_SUB_MSG_REQUEST_ROOM_ID = 0,           // 请求加入房间	NetStruct.CSServerRoomChatRequestRoomID
        CLIENT_SUB_MSG_REQUEST_PLAY_UID = 1,          // 请求名字	NetStruct.CSServerRoomChatRequestPlayUID
        CLIENT_SUB_MSG_CAN_WORLD_CHAT = 2,            // 请求世界聊天标记	NetStruct.CSServerRoomChatSubMsgCheckWorldID
        CLIENT_SUB_MSG_WORLD_CHAT_SUC = 3,            // 发送聊天成功	NetStruct.CSServerRoomChatSubMsChatID
        CLIENT_SUB_MSG_CONTINENT_CHAT_SUC = 4,        // 发送大洲聊天成功	NetStruct.CSServerRoomChatSubMsChatID
        CLIENT_SUB_MSG_FILTER = 5, //聊天过滤 NetStruct.ServerRoomChatMsgFilter
        CLIENT_SUB_MSG_CHANNEL_TEST = 6, //通道测试，不发消息服务器
        /// <summary>
        /// The numbering jumps from 6 to 10 here, so this enum leaves values 7 to 9 unused.
        /// </summary>
        CLIENT_SUB_MSG_ADD_CHANSLATION_COUNT = 10,    //机型翻译次数
    }
}
