/*
 * Connects the player's chat to two servers and passes chat traffic between them and the UI event
 * bus. Game-server custom messages on the chat-room channel hand out login and room keys, resolve
 * names to uids, and grant or refuse world and region sends. The chat connection in ChatNet
 * carries room, private and translation traffic. Init registers the handlers, per-frame pumping
 * and role-property bindings. A connect event or any bound property change leaves the rooms, sends
 * a fresh login request and repeats this after three seconds. The game server then returns the
 * login string, which turns on chat callbacks. Stored room keys are entered once chat login
 * succeeds, and Rest undoes the registrations.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Language;
using Civilization.Lanuch.Utils;
using Civilization.GameLogic.UI;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.Chat
{
    using NetChatConnect = Fm_ChatNet.NetChatConnect;
    using ChatSock = Fm_ChatNet.ChatSock;
    using C2SChatMsgType = Fm_ChatNet.C2SChatMsgType;
    using S2CChatMsgType = Fm_ChatNet.S2CChatMsgType;
    using ObjectEvent = Civilization.GameLogic.Event.ObjectEvent;
    public class ChatLogic
    {
        #region 富文本和属性绑定
        /// <summary>
        /// Holds the last instance built by RoleInfo.
        /// </summary>
        private ChatContentInfo mRoleInfo = null;
        public ChatContentInfo RoleInfo
        {
            // Each read builds a new ChatContentInfo while API.Role exists and returns null
            // otherwise, so callers that use ExtraData need a role to be present.
            get
            {
                if (API.Role == null)
                {
                    return null;
                }
                mRoleInfo = new ChatContentInfo();
                return mRoleInfo;
            }
        }

        public String SysExtraData
        {
            get
            {
                // Both branches build the same eleven comma-separated fields, e.g.
                // ",0,0,0,0,,,,-1,0,0". Only the ninth field differs, -1 or -2, chosen by
                // InnerCityStyle. UIChatSysName uses the same test.
                if (API.Role.InnerCityStyle == 0)
                {
                    return API.StringHelper.StringBuilder(string.Empty, ",", 0, ",",
                    0, ",", 0, ",", 0, ",", string.Empty, ",", string.Empty, ",", string.Empty, ",", -1, ",", 0, ",", 0);
                }
                else
                {
                    return API.StringHelper.StringBuilder(string.Empty, ",", 0, ",",
                    0, ",", 0, ",", 0, ",", string.Empty, ",", string.Empty, ",", string.Empty, ",", -2, ",", 0, ",", 0);
                }
            }
        }

        private bool mBeOpenReconnect = false;
        public bool BeOpenReconnect
        {
            get
            {
                // OnUpdate reads this every frame and passes it to PersistentConnectProtect, so a
                // change takes effect on the next frame.
                return mBeOpenReconnect;
            }

            set
            {
                mBeOpenReconnect = value;
            }
        }
        #endregion

        /// <summary>
        /// All chat-server sends and receive callbacks in this class go through this one
        /// connection.
        /// </summary>
        private NetChatConnect ChatNet = AllocHelper.CreateVar<NetChatConnect>();
        /// <summary>
        /// Used as the key for the per-frame update registration. Rest removes it by this key and
        /// then clears its listeners.
        /// </summary>
        private EventDispatcher dispatcher = new EventDispatcher();

        public void Init()
        {
            // Init does not connect by itself. Login starts only on the ConnetChatServer event or
            // on a change to one of the role properties bound in BindRole.
            ChatHistoryDataManager.Init();
            TranslationDataManager.Init();
            //注册GameProxyServer的消息回调()
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_CHATROOM, OnGameServerChatMsg);

            //注册ChatServer回调
            ChatNet.RegisterLoginChat(LoginSuccessRecv);

            // Each frame OnUpdate pumps ChatNet; without this, chat traffic and reconnect handling
            // would not advance.
            API.UpdateFrame.Add(dispatcher, OnUpdate);

            API.Event.Add(EventDefine.ConnetChatServer, OnConnetChatServer);

            // Bound last, so a property change can only reach OnPropChange after the callbacks and
            // update hook above are in place.
            BindRole();
        }

        void OnConnetChatServer(ObjectEvent oEvent)
        {
            // A connect event takes the same full re-login path as a role property change.
            OnPropChange();
        }

        void OnPropChange()
        {
            // Leaves the rooms first, so the server is told about old room ids before a new login
            // request is sent. Stored entries stay, so LoginSuccessRecv can enter them again.
            LeaveAllRoom();
            RoleInfo.UpdateInfo();
            Connect();
            // After three seconds the same leave, refresh and connect sequence runs again, but
            // only if ChatDataService can be fetched at that point.
            Core.Helpers.Helper.Timer.CreateNormalTimer("LoginChatServerSecond2", 3f, varStore =>
            {
                var ChatDataService = API.DataService.Get<ChatDataService>();
                if (ChatDataService != null)
                {
                    LeaveAllRoom();
                    RoleInfo.UpdateInfo();
                    Connect();
                }
            }, null);
        }

        /// <summary>
        /// Reverses Init. It detaches events, bindings and callbacks, shuts down ChatNet and clears
        /// the cached names, rooms, pending sends and translation data.
        /// </summary>
        public void Rest()
        {
            mName_UidDic.Clear();
            // Must run before the room table is cleared, because LeaveAllRoom reads room ids from
            // it.
            LeaveAllRoom();
            mChatRoomDataDic.Clear();
            API.Event.Remove(EventDefine.ConnetChatServer, OnConnetChatServer);
            UnBindRole();
            //反注册GameProxyServer的消息回调()
            API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_CHATROOM, OnGameServerChatMsg);
            UnRegistCallback();
            if (ChatNet != null)
            {
                ChatNet.UnInitNetWork();
                // Drops the login callback so a later login success cannot reach this instance.
                ChatNet.RegisterLoginChat(null);
            }
            if (sendContents != null)
            {
                sendContents.Clear();
            }

            API.UpdateFrame.Remove(dispatcher);
            TranslationDataManager.Clear();

            dispatcher.RemoveEventListeners();
        }
        public void TryGetChatRoomKey(int channelID, string uid)
        {
        }

        /// <summary>
        /// Sends the login request to the game server: an int labelled os, then the role extra
        /// data. The reply comes back as sub-type 0 in OnGameServerChatMsg, and the send result is
        /// only logged.
        /// </summary>
        public void Connect()
        {
            VarStore loginInfo = VarStore.CreateVarStore();
            loginInfo.AddInt(0);//os
            // RoleInfo is null without a role, so this line requires API.Role to be set.
            loginInfo.AddUTF8Str(RoleInfo.ExtraData);
            bool sucess = Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CHAT_ROOM, loginInfo);
            LogHelper.Log("Clinet Connect To GameServer ! result= " + sucess);

            TryGetChatRoomKey();
        }

        public void TryGetChatRoomKey()
        {
            TryGetChatRoomKey(30, "TTTTTTTT");
        }

        public long getRoomId(ChatTypeData type)
        {
            // Returns 0 when no entry exists for the channel, and callers pass that 0 on as the
            // room id.
            long roomId = 0;
            ChatRoomInfo chatRoomInfo = null;
            mChatRoomDataDic.TryGetValue(type, out chatRoomInfo);
            if (chatRoomInfo != null)
            {
                roomId = chatRoomInfo.roomId;
            }
            return roomId;
        }

        public void SendSecretChat(string name, string uid, string content)
        {
            // An empty or null uid sends nothing, saves nothing and leaves the mail panel
            // unchanged.
            if (string.IsNullOrEmpty(uid))
            {
                return;
            }
            // Goes through SecretChat, which picks between the game-server route and the direct
            // chat-server route.
            SecretChat(25, string.Empty, uid, name, content);
            SaveLoaclData(name, uid, content);

            // 同屏添加这条聊天
            if (API.UIService.StateRunning<MailPanelService>())
            {
                API.UIService.Get<MailPanelService>().SentSecretMsg(name, uid, content);
                API.UIService.Get<MailPanelService>().QueryChat(null);
            }
        }

        /// <summary>
        /// 保存本地数据
        /// </summary>
        /// <param name="strName">名字</param>
        /// <param name="strPlayerUID">uid</param>
        /// <param name="strContent">数据</param>
        private void SaveLoaclData(string strName, string strPlayerUID, string strContent)
        {
            // Wraps the sent message as a FriendChatData holding one record, stamped with the
            // server timestamp and marked with true. It is dropped if ChatDataService is not
            // running.
            FriendChatData friendChatData = new FriendChatData();
            friendChatData.PlayerUID = strPlayerUID;
            friendChatData.Name = strName;
            ChatData chatData = new ChatData(API.Role.Name, strContent, API.GameTime.GetServerTimestamp, true, API.Chat.RoleInfo.ExtraData);
            friendChatData.mChatRecordList.Add(chatData);

            if (API.DataService.StateRunning<ChatDataService>())
            { API.DataService.Get<ChatDataService>().SaveSecretMsg(friendChatData); }
        }

        /// <summary>
        /// Per-uid holder for a private message. The game-server uid reply with type 1 reads its
        /// sendContent from sendContents to send it.
        /// </summary>
        class SendTemp
        {
            public string name;
            public string uid;
            public string sendContent;
            public SendTemp(string n, string u, string s)
            {
                name = n;
                uid = u;
                sendContent = s;
            }
        }

        public void SendSignalRoomChat(long roomid, string content, bool needFilter = true)
        {
            // With bQQ and filtering on, the message goes to the game server with leading ints 5
            // and 1, the room id and the content. That field layout matches what sub-type 9 with
            // type 1 reads back, which then sends through SendSignalRoomChatBase. Otherwise it
            // goes straight to the chat server.
            if (LaunchInfo.bQQ && needFilter)
            {
                LogHelper.Log(API.StringHelper.StringBuilder("QQ SendSignalRoomChat, roomid: ", roomid, "  content: ", content));
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(5);
                varStore.AddInt(1);
                varStore.AddInt64(roomid);
                varStore.AddString(string.Empty);
                varStore.AddString(string.Empty);
                varStore.AddWideStr(string.Empty);
                varStore.AddWideStr(content);
                Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CHAT_ROOM, varStore);
            }
            else
            {
                LogHelper.Log(API.StringHelper.StringBuilder("SendSignalRoomChat, roomid: ", roomid, "  content: ", content));
                SendSignalRoomChatBase(roomid, content);
            }
        }

        void SendSignalRoomChatBase(long roomid, string content)
        {
                // Direct chat-server room message: room id, content and an empty trailing string,
                // with no gating.
                VarStore chat = VarStore.CreateVarStore();
                chat.AddInt64(roomid);
                chat.AddString(content);
                chat.AddString(string.Empty);
                ChatNet.Send(C2SChatMsgType.C2S_SignalRoomChat, chat);   
        }

        public void SendAreaRoomChat(long roomid, string content)
        {
            LogHelper.Log(API.StringHelper.StringBuilder("ChatLogic.SendAreaRoomChat, content: ", content));
            // Allows only one pending region message at a time. While content is pending, new
            // content is dropped, and it is cleared when sub-type 8 arrives.
            if (!string.IsNullOrEmpty(tmpContinetContent))
            { return; }
            VarStore varStore = VarStore.CreateVarStore();
            // Asks the game server for permission with request code 4. The content is stored and
            // only sent when sub-type 8 arrives.
            varStore.AddInt(4);
            Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CHAT_ROOM, varStore);
            tmpContinetContent = content;
        }

        /// <summary>
        /// needFilter=电信过滤
        /// </summary>
        /// <param name="content"></param>

        public void SendWorldRoomChat(string content, bool needFilter = true)
        {
            LogHelper.Log(API.StringHelper.StringBuilder("ChatLogic.SendWorldRoomChat, content: ", content));
            // A pending, unanswered world message blocks new ones, which are dropped without
            // notice.
            if (!string.IsNullOrEmpty(tmpWolrdContent))
            { return; }
            // Month-card holders send at once to the stored world room.
            if (API.Role.HasMonthCard)
            {
                long roomId = getRoomId(ChatTypeData.CHATROOMTYPE_WORLD);
                SendSignalRoomChat(roomId, content, needFilter);
            }
            else
            {
                // Others ask permission with request code 2 and park the content and filter flag.
                // Sub-type 6 sends it and sub-type 7 discards it, and both reset the pending
                // state.
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(2);
                Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CHAT_ROOM, varStore);
                tmpWolrdContent = content;
                tmpWorldNeedFilter = needFilter;
            }
        }
        /// <summary>
        /// Empty means no world message is waiting for the game server's answer.
        /// </summary>
        private string tmpWolrdContent = string.Empty;
        private bool tmpWorldNeedFilter = true;
        private string tmpContinetContent = string.Empty;
        /// <summary>
        /// Keyed by uid and read by the game-server uid reply with type 1.
        /// </summary>
        private Dictionary<string, SendTemp> sendContents = new Dictionary<string, SendTemp>();
        /// <summary>
        /// Reused buffer for the format arguments of game-server error sub-type 5, cleared before
        /// each use.
        /// </summary>
        private List<object> datas = AllocHelper.CreateList<object>(0);

        /// <summary>
        /// A bare request with code 10 and no other fields.
        /// </summary>
        public void SendAddTranslationCount()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(10);
            Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CHAT_ROOM, varStore);
        }

        /// <summary>
        /// Pulls the number after "time": out of a JSON-like string. For {"time":5000} there is no
        /// comma, so it reads up to '}' and gets 5000. For {"time":"12","a":1} it reads up to the
        /// first comma and strips the quotes, giving 12.
        /// </summary>
        public long StrToLongTime(string timer)
        {
            long result = 0;
            if (!string.IsNullOrEmpty(timer))
            {
                bool isEnd = false;
                const string seek = "\"time\":";
                int posIndex = timer.IndexOf(seek);
                // Returns 0 for an empty input, a missing "time": key, or a value with neither ','
                // nor '}' after it.
                if (posIndex == -1)
                {
                    return 0;
                }
                string target = timer.Substring(posIndex + seek.Length);
                posIndex = target.IndexOf(',');
                if (posIndex == -1)
                {
                    posIndex = target.IndexOf('}');
                    isEnd = true;
                }
                if (posIndex == -1)
                {
                    return 0;
                }
                string st = target.Substring(0, posIndex);
                st = st.Replace("\"", string.Empty);
                // A value that LongParse cannot read yields the 0 passed as its second argument.
                result = API.StringHelper.LongParse(st, 0);
                if (isEnd)
                {
                    return result;
                }
            }
            return result;
        }

        #region ChatData to JSON

        public string ToJson(BattleReprotChatData data)
        {
            // LitJson serializes the public members of the data object. ToChatData is the inverse.
            string result = LitJson.JsonMapper.ToJson(data);

            int len = result.Length;
            return result;
        }

        public BattleReprotChatData ToChatData(string json)
        {
            return LitJson.JsonMapper.ToObject<BattleReprotChatData>(json);
        }

        public string ToJson(GiftChatData data)
        {
            // Same LitJson round trip for gift messages, with ToGiftChatData as the inverse.
            return LitJson.JsonMapper.ToJson(data);
        }

        public GiftChatData ToGiftChatData(string json)
        {
            return LitJson.JsonMapper.ToObject<GiftChatData>(json);
        }

        #endregion
        //如果没有uid就返回空字符串，并且申请uid，如果申请了uid，把action缓存起来，直到申请回来调用action
        public string GetUIDByName(string name, Action<string, string> action)
        {
            // Looks up the uid in the name cache first, then in the friend list. A uid found among
            // friends is returned but not added to the name cache.
            string uid = string.Empty;
            mName_UidDic.TryGetValue(name, out uid);
            if (string.IsNullOrEmpty(uid) && mName_UidDic.ContainsKey(name))
            {
                uid = mName_UidDic[name];
            }
            if (string.IsNullOrEmpty(uid))
            {
                var dataService = API.DataService.Get<FriendsDataService>();
                if (dataService != null)
                {
                    FriendsData fData = dataService.GetFriendByName(name);
                    if (fData != null)
                    {
                        uid = fData.uID;
                    }
                }
            }

            if (string.IsNullOrEmpty(uid))
            {
                // Callbacks for the same name are queued in call order and run together by
                // Dispatch when the game server returns sub-type 4 with type 0.
                if (!mUIDCall.ContainsKey(name))
                {
                    List<Action<string, string>> callList = new List<Action<string, string>>();
                    callList.Add(action);
                    mUIDCall.Add(name, callList);
                }
                else
                {
                    mUIDCall[name].Add(action);
                }

                // A request with code 1 and the name is sent on every call while the uid is
                // unknown, even when one is already pending for that name.
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(1);
                varStore.AddWideStr(name);
                varStore.AddInt(0);

                Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CHAT_ROOM, varStore);
            }
            else if (action != null)
            {
                // When the uid is already known, the callback runs at once and nothing is queued.
                action(name, uid);
            }

            return uid;
        }

        #region 聊天数据

        /// <summary>
        /// Room state per channel. Sub-type 1 sets the login string, EnterRoomRecv sets the room id
        /// and isInRoom, and sub-types 2 and 3 remove entries.
        /// </summary>
        private DictionaryEx<ChatTypeData, ChatRoomInfo> mChatRoomDataDic = new DictionaryEx<ChatTypeData, ChatRoomInfo>();
        //名字 UID 本地缓存
        private DictionaryEx<string, string> mName_UidDic = new DictionaryEx<string, string>();
        //按名字缓存等待UID返回的回调
        private DictionaryEx<string, List<Action<string, string>>> mUIDCall = new DictionaryEx<string, List<Action<string, string>>>();

        public void AddSystemChat(string strConnext, long time)
        {
            // Builds a local message in the same layout as a chat-server room message and raises
            // OnReceiveNormalChatMsg without sending anything over the network.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt64(0);
            varStore.AddInt(26);
            varStore.AddString(UIChatSysName);
            varStore.AddString(SysExtraData);
            varStore.AddString(strConnext);
            // The time is multiplied by 1000, so time 5 becomes {"time":5000}, the format
            // StrToLongTime reads.
            varStore.AddString(API.StringHelper.StringBuilder("{\"time\":", time * 1000, "}"));
            // The trailing 0 matches the flag that SignalMsgChatRecv appends; MultiMsgChatRecv
            // appends 1 instead.
            varStore.AddInt(0);
            API.Event.Send(EventDefine.OnReceiveNormalChatMsg, varStore);
        }

        public string UIChatSysName
        {
            get
            {
                // The sender name's text key is chosen by the same InnerCityStyle test as
                // SysExtraData.
                if (API.Role.InnerCityStyle == 0)
                {
                    return API.Text.GetTaskString("yind");
                }
                else
                {
                    return API.Text.GetTaskString("waner");
                }
            }
        }
        public void AddSystemWorldChat(string strConnext)
        {
            // Like AddSystemChat but for channel 1. It uses the UIChatSys text as the sender name
            // and unscaled server UTC time, and also records the message in the world history.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt64(0);
            varStore.AddInt(1);
            varStore.AddString(API.Text.GetUIString("UIChatSys"));
            varStore.AddString(API.Chat.SysExtraData);
            varStore.AddString(strConnext);
            varStore.AddString(GetGameServerTime());
            varStore.AddInt(0);
            API.Event.Send(EventDefine.OnReceiveNormalChatMsg, varStore);
            ChatHistoryDataManager.AddSystemtoWorld(varStore);
        }

        private string GetGameServerTime()
        {
            // Produces the {"time":...} wrapper that StrToLongTime parses.
            return API.StringHelper.StringBuilder("{\"time\":", API.GameTime.ServerUtcTime, "}");
        }

        public void LogSystemChat(string strContent)
        {
            // A time of 0 gives {"time":0} in the message.
            AddSystemChat(strContent, 0);
        }

        void OnUpdate(BubbleEventBase bEvent)
        {
            if (ChatNet != null)
            {
                // Runs reconnect protection before the chat system update on each frame.
                ChatNet.PersistentConnectProtect(mBeOpenReconnect);//true是打开重联,false是关闭重联
                ChatNet.UpdateChatSys();
            }
        }
        #endregion

        #region 角色信息变更监听接口

        void BindRole()
        {
            // Every one of these properties leads to a full leave-and-reconnect through
            // OnPropChange, so the chat server receives fresh role data.
            API.Role.BindProp("Name", OnPropChange);
            API.Role.BindProp("Uid", OnPropChange);
            API.Role.BindProp("Level", OnPropChange);
            API.Role.BindProp("MainCityLevel", OnPropChange);
            API.Role.BindProp("MainCityPos", OnPropChange);
            API.Role.BindProp("GuildName", OnPropChange);
            API.Role.BindProp("GuildPosition", OnPropChange);
            API.Role.BindProp("GroupName", OnPropChange);
            API.Role.BindProp("SuperRegionUID  ", OnPropChange);
            API.Role.BindProp("PlayerNobility", OnPropChange);
            API.Role.BindProp("PhotoID", OnPropChange);
            API.Role.BindProp("GuildPositionStr", OnPropChange);
            API.Role.BindProp("GuildState", OnPropChange);
            API.Role.BindProp("HeadFrameID", OnPropChange);
        }

        void UnBindRole()
        {
            // Each unbind must repeat the exact name and handler used in BindRole to detach the
            // binding.
            API.Role.UnBindProp("Name", OnPropChange);
            API.Role.UnBindProp("Uid", OnPropChange);
            API.Role.UnBindProp("Level", OnPropChange);
            API.Role.UnBindProp("MainCityLevel", OnPropChange);
            API.Role.UnBindProp("MainCityPos", OnPropChange);
            API.Role.UnBindProp("GuildName", OnPropChange);
            API.Role.UnBindProp("GuildPosition", OnPropChange);
            API.Role.UnBindProp("GroupName", OnPropChange);
            API.Role.UnBindProp("SuperRegionUID  ", OnPropChange);
            API.Role.UnBindProp("PlayerNobility", OnPropChange);
            API.Role.UnBindProp("PhotoID", OnPropChange);
            API.Role.UnBindProp("GuildPositionStr", OnPropChange);
            API.Role.UnBindProp("GuildState", OnPropChange);
            API.Role.UnBindProp("HeadFrameID", OnPropChange);
        }
        #endregion
        #region 数据包回调

        void RegistCallback()
        {
            // Runs when the game server delivers a login string with sub-type 0. Each such
            // delivery registers these handlers again.
            ChatNet.RegistCallback(S2CChatMsgType.S2C_EnterRoom, new ChatSock.ChatCallBack(EnterRoomRecv));
            ChatNet.RegistCallback(S2CChatMsgType.S2C_LeaveRoom, new ChatSock.ChatCallBack(LeaveRoomRecv));
            ChatNet.RegistCallback(S2CChatMsgType.S2C_OnLineSecretChat, new ChatSock.ChatCallBack(OnLineSecretChatRecv));
            ChatNet.RegistCallback(S2CChatMsgType.S2C_SignalMsgChat, new ChatSock.ChatCallBack(SignalMsgChatRecv));
            ChatNet.RegistCallback(S2CChatMsgType.S2C_MultiMsgChat, new ChatSock.ChatCallBack(MultiMsgChatRecv));
            ChatNet.RegistCallback(S2CChatMsgType.S2C_UploadRoleInfo, new ChatSock.ChatCallBack(UploadRoleInfoRecv));
            ChatNet.RegistCallback(S2CChatMsgType.S2C_OffLineSecretChat, new ChatSock.ChatCallBack(OffLineSecretChatRecv));
            ChatNet.RegistCallback(S2CChatMsgType.S2C_Logout, new ChatSock.ChatCallBack(LogoutSuccessRecv));
            ChatNet.RegistCallback(S2CChatMsgType.S2C_Translate, new ChatSock.ChatCallBack(TranslationRecv));
        }

        void UnRegistCallback()
        {
            // Called only from Rest.
            ChatNet.UnRegistCallback(S2CChatMsgType.S2C_EnterRoom);
            ChatNet.UnRegistCallback(S2CChatMsgType.S2C_LeaveRoom);
            ChatNet.UnRegistCallback(S2CChatMsgType.S2C_OnLineSecretChat);
            ChatNet.UnRegistCallback(S2CChatMsgType.S2C_SignalMsgChat);
            ChatNet.UnRegistCallback(S2CChatMsgType.S2C_MultiMsgChat);
            ChatNet.UnRegistCallback(S2CChatMsgType.S2C_UploadRoleInfo);
            ChatNet.UnRegistCallback(S2CChatMsgType.S2C_OffLineSecretChat);
            ChatNet.UnRegistCallback(S2CChatMsgType.S2C_Logout);
        }
        #endregion

        #region GameServer收到消息的回调

        void OnGameServerChatMsg(VarStore args)
        {
            // The int at index 2 selects the sub-type: 0 login string, 1 room key, 2 leave one
            // channel, 3 leave all, 4 name-to-uid reply, 5 error text, 6 and 7 world send allowed
            // or refused, 8 region send allowed, 9 chat to forward.
            if (args.GetInt(2) == 0)
            {
                string loginStr = args.GetString(3);
                LogHelper.LogWarning("S2C_GameServer.SERVER_SUB_MSG_LOGIN_ROOM");
                // An empty login string is logged and ignored, so ChatNet keeps its previous login
                // string and no callbacks are registered.
                if (string.IsNullOrEmpty(loginStr))
                {
                    LogHelper.LogWarning("LoginStr IsNullOrEmpty");
                    return;
                }

                ChatNet.SetLoginStr(loginStr);

                RegistCallback();
            }
            else if (args.GetInt(2) == 1)
            {
                ChatTypeData channel = (ChatTypeData)args.GetInt(3);
                
                ChatRoomInfo chatRoomInfo = new ChatRoomInfo();
                chatRoomInfo.LoginStr = args.GetString(4);
                chatRoomInfo.isInRoom = false;
                LogHelper.LogWarning("S2C_GameServer.SERVER_SUB_MSG_ENTER_ROOM: " + channel.ToString());
                // A repeated key for the same channel replaces the whole entry, resetting isInRoom
                // to false until EnterRoomRecv fills in the new room id.
                if (!mChatRoomDataDic.ContainsKey(channel))
                {
                    mChatRoomDataDic.Add(channel, chatRoomInfo);
                }
                else
                {
                    mChatRoomDataDic[channel] = chatRoomInfo;
                }

                // Before chat login, the room is only stored here. LoginSuccessRecv enters it
                // later.
                if (ChatNet.bLoginSuccess)
                {
                    SendEnterRoom(chatRoomInfo.LoginStr);
                }
            }
            else if (args.GetInt(2) == 2)
            {
                ChatTypeData channel = (ChatTypeData)args.GetInt(3);
                ChatRoomInfo chatRoomInfo = null;
                mChatRoomDataDic.TryGetValue(channel, out chatRoomInfo);
                // The leave is sent and the entry removed only if the channel is stored.
                if (chatRoomInfo != null)
                {
                    SendLeaveRoom(chatRoomInfo.roomId);
                    mChatRoomDataDic.Remove(channel);
                }
                LogHelper.LogWarning("S2C_GameServer.SERVER_SUB_MSG_LEAVE_ROOM: " + channel.ToString());
            }
            else if (args.GetInt(2) == 3)
            {
                // Walks the table by index through DictionaryEx and then clears it after all
                // leaves are sent.
                for (int roomIndex = 0; roomIndex < mChatRoomDataDic.Count; roomIndex++)
                {
                    ChatRoomInfo chatRoomInfo = null;

                    mChatRoomDataDic.GetTryValue(roomIndex, out chatRoomInfo);
                    if (chatRoomInfo != null)
                    {
                        SendLeaveRoom(chatRoomInfo.roomId);
                    }
                }

                mChatRoomDataDic.Clear();
            }
            else if (args.GetInt(2) == 4)
            {
                string name = args.GetWideStr(3);
                string Uid = args.GetString(4);
                int type = args.GetInt(5);

                LogHelper.LogWarning(API.StringHelper.StringBuilder("S2C_GameServer.SERVER_SUB_MSG_PLAY_UID, name: ", name, "  Uid: ", Uid, "  Type: ", type.ToString()));

                // Inserts or overwrites, so the latest uid reply for a name wins.
                if (!mName_UidDic.ContainsKey(name))
                {
                    mName_UidDic.Add(name, Uid);
                }
                else
                {
                    mName_UidDic[name] = Uid;
                }

                // Type 1 sends the message parked for that uid. Type 0 runs the callbacks queued
                // by GetUIDByName.
                if (type == 1)
                {
                    if (sendContents != null && sendContents.ContainsKey(Uid))
                    {
                        SecretChat(25, string.Empty, Uid, name, sendContents[Uid].sendContent);
                    }
                }
                else if (type == 0)
                {
                    Dispatch(name, Uid);
                }
            }
            else if (args.GetInt(2) == 5)
            {
                int errId = args.GetInt(3);
                int offSetCol = 4;
                string errorKey = args.GetString(offSetCol++);
                datas.Clear();
                // Fields after the error key become format arguments. For a reply with 7 fields,
                // indices 5 and 6 are collected.
                for (; offSetCol < args.GetCount(); offSetCol++)
                {
                    datas.Add(API.Tools.GetVarList(args, offSetCol));
                }
                string logStr = API.Text.GetSysString(errorKey, datas.ToArray());
            }
            //info add 世界消息请求状态
            else if (args.GetInt(2) == 6)
            {
                // If no world room is stored, the room id is 0 and the parked content is still
                // sent with it.
                long roomId = getRoomId(ChatTypeData.CHATROOMTYPE_WORLD);
                LogHelper.LogWarning(API.StringHelper.StringBuilder("S2C_GameServer.SERVER_SUB_MSG_CAN_WORLD_CHAT, roomid: ", roomId));
                SendSignalRoomChat(roomId, tmpWolrdContent, tmpWorldNeedFilter);

                tmpWolrdContent = string.Empty;
                tmpWorldNeedFilter = true;
            }
            //info add 世界消息请求状态
            else if (args.GetInt(2) == 7)
            {
                LogHelper.LogError("can't Chat in WorldType  !");
                tmpWolrdContent = string.Empty;
                tmpWorldNeedFilter = true;
            }
            //洲际
            else if (args.GetInt(2) == 8)
            {
                long roomId = getRoomId(ChatTypeData.CHATROOMTYPE_REGION);
                LogHelper.LogWarning(API.StringHelper.StringBuilder("S2C_GameServer.SERVER_SUB_MSG_CONTINENT_CHAT_SUC, roomid: ", roomId));
                // Region content is always sent with filtering on.
                SendSignalRoomChat(roomId, tmpContinetContent, true);
                tmpContinetContent = string.Empty;
            }
            else if (args.GetInt(2) == 9)
            {
                // Private chat reads the target type at 4, narrowed to int, then server, uid, name
                // and content at 5 to 8. Room chat reads the room id at 4 and the content at 8.
                // Other types are ignored.
                int type = args.GetInt(3); //聊天内容的类型
                if (type == 0)//私聊
                {
                    int targetType = (int)args.GetInt64(4);
                    string targetServer = args.GetString(5);
                    string Uid = args.GetString(6);
                    string targetName = args.GetWideStr(7);
                    string content = args.GetWideStr(8);
                    SecretChatBase(targetType, targetServer, Uid, targetName, content);
                }
                else if (type == 1)
                {
                    //公共聊天
                    long roomId = args.GetInt64(4);
                    string content = args.GetWideStr(8);
                    SendSignalRoomChatBase(roomId, content);
                }
            }
        }
        #endregion
        void Dispatch(string name, string uid)
        {
            // Runs every queued callback for the name in order, then drops the queue. A name with
            // no queue is ignored.
            if (mUIDCall.ContainsKey(name))
            {
                List<Action<string, string>> callList;
                mUIDCall.TryGetValue(name, out callList);
                if (callList != null && callList.Count > 0)
                {
                    for (int i = 0; i < callList.Count; i++)
                    {
                        callList[i](name, uid);
                    }
                }
                //任务完成清除缓存
                mUIDCall.Remove(name);
            }
        }

        void LeaveAllRoom()
        {
            // Sends a leave only for entries that already have a nonzero room id and keeps all
            // entries for later re-entry.
            if (mChatRoomDataDic != null && mChatRoomDataDic.Count > 0)
            {
                foreach (var v in mChatRoomDataDic)
                {
                    if (v.Value.roomId != 0)
                    {
                        SendLeaveRoom(v.Value.roomId);
                    }
                }
            }
        }

        #region Chat Server收包处理
        void LoginSuccessRecv(VarStore args)
        {
            LogHelper.Log("Chat server login success");
            // After login, every stored room key is used to enter its room, including keys that
            // arrived before login.
            API.Event.Send(EventDefine.LoginChatServerSuccess, null);

            foreach (var v in mChatRoomDataDic)
            {
                SendEnterRoom(v.Value.LoginStr);
            }
        }

        void EnterRoomRecv(VarStore args)
        {
            LogHelper.Log("EnterRoom success");
            // The channel is read at index 1 and the room id at index 2.
            int channel = args.GetInt(1);
            long roomId = args.GetInt64(2);

            int tempChannelnew = RefreshRoomCacheData(channel, roomId);
            
        }

        ///  <summary>
        ///  等RoomId确定时调用
        ///  </summary>
        ///  <param name="channel"></param>
        ///  <param name="roomId"></param>
        ///  <returns></returns>
        int RefreshRoomCacheData(int channel, long roomId)
        {
            // Fills in the room id for a stored channel and raises OnEnterChatRoom with the
            // channel. It returns the channel, or -1 when the channel has no entry.
            ChatRoomInfo chatRoomInfo = null;
            mChatRoomDataDic.TryGetValue((ChatTypeData)channel, out chatRoomInfo);
            if (chatRoomInfo != null)
            {
                chatRoomInfo.channel = channel;
                chatRoomInfo.roomId = roomId;
                chatRoomInfo.isInRoom = true;

                LogHelper.Log(API.StringHelper.StringBuilder("EnterRoom success ChatTypeData=", (ChatTypeData)channel, " RoomID=", roomId));

                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(channel);
                API.Event.Send(EventDefine.OnEnterChatRoom, varStore);
                return channel;
            }
            return -1;
        }

        void LeaveRoomRecv(VarStore args)
        {
            LogHelper.Log("LeaveRoom success");
        }

        void OnLineSecretChatRecv(VarStore args)
        {
            API.Event.Send(EventDefine.OnReceiveSecretMsg, args);
        }

        void SignalMsgChatRecv(VarStore args)
        {
            // A message on channel 1 also sends request code 3 to the game server. Messages with
            // six or more fields are logged.
            if (args != null && args.GetCount() > 1)
            {
                int channel = args.GetInt(1);
                if (channel == 1)
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddInt(3);
                    Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CHAT_ROOM, varStore);
                    LogHelper.LogWarning("SignalMsgChatRecv===    Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CHAT_ROOM, varStore);");
                }
                if (args.GetCount() >= 6)
                {
                    long roomId = args.GetInt64(0);
                    int chatChannel = args.GetInt(1);
                    string name = args.GetString(2);
                    string playerUid = args.GetString(3);
                    string content = args.GetString(4);
                    string time = args.GetString(5);
                    string c = API.StringHelper.StringBuilder("SignalMsgChatRecv===", channel, ":", name, ":", content);
                    LogHelper.LogWarning(c);
                }
            }
            // Appends the 0 flag that tells this single message apart from the batched messages in
            // MultiMsgChatRecv.
            args.AddInt(0);
            API.Event.Send(EventDefine.OnReceiveNormalChatMsg, args);
        }
        void MultiMsgChatRecv(VarStore args)
        {
            LogHelper.LogWarning("MultiMsgChatRecv");
            // The first int is the message count, followed by blocks of six fields. With count 2,
            // fields 1 to 6 form the first message and 7 to 12 the second.
            int count = args.GetInt(0);
            int index = 1;
            for (int i = 0; i < count; i++)
            {
                VarStore va = VarStore.CreateVarStore();
                va.Copy(args, index, 6);
                // Each copied message gets the flag 1 before it is raised.
                va.AddInt(1);
                index += 6;
                API.Event.Send(EventDefine.OnReceiveNormalChatMsg, va);
            }
            // The world history is synced once, after the whole batch.
            ChatHistoryDataManager.SyncSystemtoWorld();
        }

        void UploadRoleInfoRecv(VarStore args)
        {
            // Passes the role-info payload on unchanged.
            API.Event.Send(EventDefine.OnChatPlayerInfoChange, args);
        }

        void OffLineSecretChatRecv(VarStore args)
        {
            LogHelper.LogWarning("OffLineSecretChatRecv");
            // Passes the offline private messages on unchanged.
            API.Event.Send(EventDefine.OnReceiveOffLineSecretMsg, args);
        }

        void LogoutSuccessRecv(VarStore args)
        {
            LogHelper.Log("LogoutSuccessRecv");
        }

        void ErrorCodeRecv(VarStore args)
        {
            // The error code is read from index 0.
            int errorCode = args.GetInt(0);
            LogHelper.Log(string.Concat("Chat error! errorCode is "), errorCode.ToString());
        }
        void TranslationRecv(VarStore args)
        {
            // The key at index 0 matches the key sent by SendTranslate, so receivers can pair each
            // result with its source text. The whole payload is forwarded.
            string key = args.GetString(0);
            string result = args.GetString(1);
            LogHelper.Log(API.StringHelper.StringBuilder("TranslationResult, Key:", key, "\tContent:", result));
            API.Event.Send(EventDefine.Reserved_Message_Define_25, args);
        }
        #endregion
        #region Chat Server发包处理
        void SendEnterRoom(string roomLogId)
        {
            VarStore varStore = VarStore.CreateVarStore();
            // The room login string from game-server sub-type 1 is the only field.
            varStore.AddString(roomLogId);
            ChatNet.Send(C2SChatMsgType.C2S_EnterRoom, varStore);
        }

        void SendLeaveRoom(long roomId)
        {
            VarStore varStore = VarStore.CreateVarStore();
            // Identifies the room only by the id stored from EnterRoomRecv.
            varStore.AddInt64(roomId);
            ChatNet.Send(C2SChatMsgType.C2S_LeaveRoom, varStore);
        }

        /// <summary>
        /// 私聊
        /// </summary>
        void SecretChat(int channel, string targetServer, string Uid, string name, string content)
        {
            // With bQQ, the message goes to the game server with leading ints 5 and 0 in the
            // layout that sub-type 9 with type 0 reads back. Otherwise it goes straight to the
            // chat server.
            LogHelper.LogWarning(API.StringHelper.StringBuilder("SecretChat, channel: ", channel, " targetServer:", targetServer, "  Uid:", Uid, "  Name:", name, "  content: ", content));
            if (LaunchInfo.bQQ)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(5);
                varStore.AddInt(0);//私聊
                varStore.AddInt64(channel);
                varStore.AddString(targetServer);
                varStore.AddString(Uid);
                varStore.AddWideStr(name);
                varStore.AddWideStr(content);
                Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_CHAT_ROOM, varStore);
            }
            else
            {
                SecretChatBase(channel, targetServer, Uid, name, content);
            }
        }

        void SecretChatBase(int channel, string targetServer, string Uid, string name, string content)
        {
            // Field order is channel, server, uid, name, content, then role extra data, which
            // needs a current role.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(channel);
            varStore.AddString(targetServer);
            varStore.AddString(Uid);
            varStore.AddString(name);
            varStore.AddString(content);
            varStore.AddString(RoleInfo.ExtraData);

            ChatNet.Send(Fm_ChatNet.C2SChatMsgType.C2S_SecretChat, varStore);
        }

        void SendChatVersion(string version)
        {
            // Single-field message carrying the version string.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(version);
            ChatNet.Send(C2SChatMsgType.C2S_ChatVersion, varStore);
        }

        void SendUploadRoleInfo(string info)
        {
            // Single-field message carrying the role info string.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(info);
            ChatNet.Send(C2SChatMsgType.C2S_UpRoleInfo, varStore);
        }

        void SendCreateChatRoom(string key)
        {
            // Single-field message carrying the key, sent with the C2S_VipChat type.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(key);
            ChatNet.Send(C2SChatMsgType.C2S_VipChat, varStore);
        }

        public void SendTranslate(string contentValue)
        {
            // The key is derived from the text itself, and the room id defaults to 0.
            string key = API.UITools.GetTranslationKey(contentValue);
            SendTranslate(key, contentValue);
        }
        public void SendTranslate(string key, string contentValue)
        {
            SendTranslate(0, key, contentValue);
        }

        public void SendTranslate(long roomId, string key, string contentValue)
        {
            // Without a month card, a translation count of 100 or more sends nothing: 99 is sent,
            // 100 is not.
            if (API.Role.TranslationCount >= 100 && !API.Role.HasMonthCard)
            {
                return;
            }
            // The source language is left to auto-detection, and the target comes from the current
            // language version.
            var from = "auto";
            var to = Language.GetTranslateShortName(Language.LanguageVersion);
            SendTranslate(roomId, from, to, key, contentValue);
        }

        public void SendTranslate(long roomId, string from, string to, string key, string contentValue)
        {
            // Nothing is sent if the target, key or content is empty; the source is not checked.
            if (string.IsNullOrEmpty(to) || string.IsNullOrEmpty(key) || string.IsNullOrEmpty(contentValue))
            {
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt64(roomId);
            varStore.AddString(from);
            varStore.AddString(to);
            varStore.AddString(key);
            varStore.AddString(contentValue);
            ChatNet.Send(C2SChatMsgType.C2S_Translate, varStore);
            LogHelper.Log(API.StringHelper.StringBuilder(" SendTranslate\t", contentValue.ToString()));
        }
        #endregion
    }
}
